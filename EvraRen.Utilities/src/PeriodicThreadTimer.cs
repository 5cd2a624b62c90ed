using System;
using System.Diagnostics;
using System.Threading;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Raises <see cref="NextTick"/> periodically on a thread of its own. Ticks are kept on a
    /// fixed schedule; ticks missed while a handler runs long are skipped.
    /// </summary>
    public sealed class PeriodicThreadTimer : IDisposable
    {
        private readonly object _lock = new object();
        private double _periodMs;
        private bool _running;
        private bool _disposed;
        private int _generation;
        private Thread _thread;

        public PeriodicThreadTimer(int periodMs)
        {
            _periodMs = periodMs;
        }

        public event EventHandler NextTick;

        public bool IsRunning
        {
            get { lock (_lock) { return _running; } }
        }

        public double TimerPeriodMs
        {
            get { lock (_lock) { return _periodMs; } }
        }

        public double TimerFrequencyHz
        {
            get { lock (_lock) { return 1000.0 / _periodMs; } }
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_disposed) throw new ObjectDisposedException(GetType().Name);
                if (_running) return;

                _running = true;
                _generation++;
                if (_thread == null)
                {
                    _thread = new Thread(Run) { IsBackground = true, Name = "PeriodicThreadTimer" };
                    _thread.Start();
                }
                Monitor.PulseAll(_lock);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _running = false;
                _generation++;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Sets the period; a running timer ticks next one period from now.
        /// </summary>
        public void ChangeInterval(int periodMs)
        {
            ChangePeriod(periodMs);
        }

        public void ChangeFrequency(double frequencyHz)
        {
            ChangePeriod(1000.0 / frequencyHz);
        }

        public void Dispose()
        {
            Thread thread;
            lock (_lock)
            {
                if (_disposed) return;
                _disposed = true;
                _running = false;
                thread = _thread;
                Monitor.PulseAll(_lock);
            }

            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        private void ChangePeriod(double periodMs)
        {
            lock (_lock)
            {
                _periodMs = periodMs;
                _generation++;
                Monitor.PulseAll(_lock);
            }
        }

        private void Run()
        {
            var clock = Stopwatch.StartNew();
            var seenGeneration = -1;
            double dueMs = 0;
            while (true)
            {
                lock (_lock)
                {
                    while (true)
                    {
                        if (_disposed) return;
                        if (!_running)
                        {
                            Monitor.Wait(_lock);
                            continue;
                        }
                        if (seenGeneration != _generation)
                        {
                            seenGeneration = _generation;
                            dueMs = clock.Elapsed.TotalMilliseconds + _periodMs;
                        }
                        var waitMs = dueMs - clock.Elapsed.TotalMilliseconds;
                        if (waitMs <= 0) break;
                        Monitor.Wait(_lock, TimeSpan.FromMilliseconds(waitMs));
                    }

                    var nowMs = clock.Elapsed.TotalMilliseconds;
                    var stepMs = Math.Max(_periodMs, 1);
                    while (dueMs <= nowMs) dueMs += stepMs;
                }

                NextTick.SafeInvoke(this);
            }
        }
    }

    public static class TimerFactory
    {
        public static PeriodicThreadTimer CreateTimerWithTickInterval(int periodMs)
        {
            return new PeriodicThreadTimer(periodMs);
        }

        public static PeriodicThreadTimer CreateTimerWithRequestedFrequency(double frequencyHz)
        {
            var timer = new PeriodicThreadTimer(1000);
            timer.ChangeFrequency(frequencyHz);
            return timer;
        }
    }
}
