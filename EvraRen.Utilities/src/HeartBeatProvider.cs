using System;

namespace EvraRen.Utilities
{
    /// <summary>
    /// A timer that beats at a set interval.
    /// </summary>
    public interface IHeartBeatTimer
    {
        int AccuracyMs { get; }
        int IntervalMs { get; set; }
        void Start();
        void Stop();
        event EventHandler Tick;
    }

    /// <summary>
    /// Notifies its subscribers about regular intervals: the domain on every beat, the UI on every
    /// n-th beat.
    /// </summary>
    public interface IHeartBeatProvider
    {
        event EventHandler<HeartBeatEventArgs> DomainHeartBeat;
        event EventHandler<HeartBeatEventArgs> UiHeartBeat;

        /// <summary>
        /// The UI beat is raised on every n-th beat only (1: every beat).
        /// </summary>
        void UseEveryNthBeat(int n);

        void SetBeatTimerInterval(int intervalMs);
    }

    /// <summary>
    /// Heart beat provider driven by a timer made by the given factory.
    /// </summary>
    public sealed class HeartBeatProvider : IHeartBeatProvider, IDisposable
    {
        private readonly IHeartBeatTimer _timer;
        private readonly HeartBeatEventArgs _args = new HeartBeatEventArgs();
        private int _everyNthBeat = 1;
        private int _beatCount;

        public HeartBeatProvider(Func<IHeartBeatTimer> timerFactory)
        {
            if (timerFactory == null) throw new ArgumentNullException("timerFactory");

            _timer = timerFactory();
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        public event EventHandler<HeartBeatEventArgs> DomainHeartBeat;
        public event EventHandler<HeartBeatEventArgs> UiHeartBeat;

        public void UseEveryNthBeat(int n)
        {
            if (n < 1) throw new ArgumentOutOfRangeException("n");
            _everyNthBeat = n;
        }

        public void SetBeatTimerInterval(int intervalMs)
        {
            _timer.IntervalMs = intervalMs;
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Tick -= Timer_Tick;
            var disposable = _timer as IDisposable;
            if (disposable != null) disposable.Dispose();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            DomainHeartBeat.SafeInvoke(this, _args);

            if (++_beatCount >= _everyNthBeat)
            {
                _beatCount = 0;
                UiHeartBeat.SafeInvoke(this, _args);
            }
        }
    }
}
