using System.Collections.Generic;
using System.Diagnostics;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Counts events over a sliding interval and gives their frequency.
    /// </summary>
    public sealed class EventFrequencyCounter
    {
        private readonly double _averagingIntervalS;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Queue<KeyValuePair<double, int>> _events = new Queue<KeyValuePair<double, int>>();
        private int _countInInterval;
        private double _firstEventS = -1;

        public EventFrequencyCounter(double averagingIntervalS)
        {
            _averagingIntervalS = averagingIntervalS;
        }

        public void NextEventsOccured(int count)
        {
            lock (_events)
            {
                var now = _clock.Elapsed.TotalSeconds;
                if (_firstEventS < 0) _firstEventS = now;
                _events.Enqueue(new KeyValuePair<double, int>(now, count));
                _countInInterval += count;
                DropOldEvents();
            }
        }

        /// <summary>
        /// Events per second over the last interval (over the time since the first event while
        /// the interval has not yet passed); 0 without events.
        /// </summary>
        public double GetFps()
        {
            lock (_events)
            {
                DropOldEvents();
                var span = _firstEventS < 0 ? 0 : System.Math.Min(_averagingIntervalS, _clock.Elapsed.TotalSeconds - _firstEventS);
                return span > 0 ? _countInInterval / span : 0;
            }
        }

        private void DropOldEvents()
        {
            var oldest = _clock.Elapsed.TotalSeconds - _averagingIntervalS;
            while (_events.Count > 0 && _events.Peek().Key < oldest)
                _countInInterval -= _events.Dequeue().Value;
        }
    }
}
