using System;
using System.Threading;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Specialized event args that declare whether the notice is the last in a batch.
    /// </summary>
    public class BatchedEventArgs<EventArgsT> : EventArgs where EventArgsT : EventArgs
    {
        public BatchedEventArgs(EventArgsT args, bool batchFinished)
        {
            Args = args;
            BatchFinished = batchFinished;
        }

        public EventArgsT Args { get; private set; }
        
        public bool BatchFinished { get; private set; }
    }

    /// <summary>
    /// Helps manage publishing events in batches:
    /// Executes a C# event handler start/stop mechanism on demand with the option to run only once.
    /// <para />
    /// Time-spreads the handler's invocations.
    /// <para /> <b>Thread-safe</b>. Time-precise.
    /// </summary>
    public sealed class BatchEventPublisher<EventArgsT> : IDisposable where EventArgsT : EventArgs
    {
        /// <summary>
        /// After StopAsync the timer ticks at this period. A stop that PublishEvent has not handled
        /// is forced on the second idle tick.
        /// </summary>
        private const int _inactivityPeriodMs = 1000;

        private readonly PeriodicThreadTimer _inactivityTimer;
        private readonly object _lock = new object();

        /// <summary>
        /// Remembers the requested count so ResumeAsync can restore it; a negative value means no
        /// limit.
        /// </summary>
        private int _batchEventCount;
        /// <summary>
        /// Holds 0 or 1 and is changed only with Interlocked, acting as a non-blocking re-entry
        /// guard.
        /// </summary>
        private int _handlerIsRunning;
        private int _remainingEventCount;
        private bool _stopRequested;
        private bool _stopRequestPending;

        private uint _idleExecutionState;

        public BatchEventPublisher()
        {
            _inactivityTimer = new PeriodicThreadTimer(_inactivityPeriodMs);
            _inactivityTimer.NextTick += InactivityTimer_NextTick;
        }

        public void Dispose()
        {
            _inactivityTimer.Dispose();
        }

        /// <summary>
        /// Starts an async timer that will regularly invoke the NewEvent event, until it is stopped.
        /// </summary>
        /// <param name="batchEventCount">The number of events to generate (<i>at most, since the last call to <see cref="ResumeAsync"/></i>).
        ///      Negative numbers mean infinite repetition. If omitted, means infinite.</param>
        public void StartAsync(int batchEventCount = -1)
        {
            // Zero is rejected; negative values, including the default -1, mean no limit.
            if (batchEventCount == 0)
                throw new ArgumentException("The event count must be specified. A negative number means infinity. Zero is not allowed.");

            lock (_lock)
            {
                _batchEventCount = batchEventCount;
                _stopRequested = false;
                // Takes effect on the next PublishEvent call; nothing is published from here.
                _remainingEventCount = batchEventCount; 
            }
        }

        /// <summary>
        /// Resumes an async timer that will regularly invoke the NewEvent event, until it is stopped.
        /// </summary>
        /// <remarks>Resets the event count</remarks>
        public void ResumeAsync()
        {
            lock (_lock)
            {
                _stopRequested = false;
                _remainingEventCount = _batchEventCount; 
            }
        }

        /// <summary>
        /// Stops publishing new events. Resumable; Returns immediately.
        /// </summary>
        public void StopAsync()
        {
            lock (_lock)
            {
                _stopRequested = true;
            }
            // The timer resolves the stop even if PublishEvent stops being called, e.g. when
            // Application.Idle no longer fires.
            _inactivityTimer.Start();
        }

        /// <summary>
        /// This method is public so that its delegate can be given to an <c>Application.Idle</c> event straight away.
        /// </summary>
        public void PublishEvent(object sender, EventArgsT e)
        {
            // Deal with re-entrancy
            if (Interlocked.CompareExchange(ref _handlerIsRunning, 1, 0) == 1)
            {
                // Nested or concurrent calls are dropped, not queued, so no event is published for
                // them.
                return;
            }

            bool sendEvent = false;
            bool stopNow = false;
            bool batchFinished;
            lock (_lock)
            {
                // Check for stop/suspend request
                if (_stopRequested)
                {
                    // Restores the state saved when publishing began, then clears it so the next
                    // batch saves it again.
                    if (_idleExecutionState != 0)
                    {
                        if (NativeMethods.SetThreadExecutionState(_idleExecutionState) == 0)
                            throw new InvalidOperationException("SetThreadExecutionState failed!");
                        _idleExecutionState = 0;
                    }

                    stopNow = true;
                    // A zero count makes batchFinished true for this call.
                    _remainingEventCount = 0;
                    _stopRequested = false;
                }
                else if (_remainingEventCount != 0)
                {
                    if (_idleExecutionState == 0)
                    {
                        // Keeps the system awake while events are published; the previous state is
                        // stored for restoring on stop.
                        _idleExecutionState = NativeMethods.SetThreadExecutionState(NativeMethods.ES_CONTINUOUS | NativeMethods.ES_SYSTEM_REQUIRED);
                        if (_idleExecutionState == 0)
                            throw new InvalidOperationException("SetThreadExecutionState failed!");
                    }

                    sendEvent = true;

                    // Negative counts are never decremented, so an unlimited batch never finishes
                    // by itself.
                    if (_remainingEventCount > 0)
                        --_remainingEventCount;
                }

                // With a count of 3, the first two events carry BatchFinished false and the third
                // carries true.
                batchFinished = _remainingEventCount == 0;
            }

            // We do it here outside the lock because we have to avoid a deadlock
            if (sendEvent)
            {
                BatchedEventArgs<EventArgsT> args = new BatchedEventArgs<EventArgsT>(e, batchFinished);
                NewEvent.SafeInvoke(sender, args);
            }

            if (stopNow)
            {
                _inactivityTimer.Stop();
                Finished.SafeInvoke(sender);
            }

            Interlocked.Exchange(ref _handlerIsRunning, 0);
        }

        public event EventHandler<BatchedEventArgs<EventArgsT>> NewEvent;

        public event EventHandler Finished;

        private void InactivityTimer_NextTick(object sender, EventArgs e)
        {
            // Skips this tick while PublishEvent is running; a later tick tries again.
            if (Thread.VolatileRead(ref _handlerIsRunning) == 1)
            {
                return;
            }

            lock (_lock)
            {
                if (_stopRequested)
                {
                    // We can only exit when both sides are ready.
                    if (!_stopRequestPending)
                    {
                        // The first idle tick after a stop only arms it, which gives PublishEvent
                        // one timer period to handle the stop itself.
                        _stopRequestPending = true;
                        return;
                    }
                }
                else
                {
                    // A resume, or a stop that has already been handled, cancels an armed stop.
                    _stopRequestPending = false;
                }
            }

            // Both sides are ready - resolve the pending situation
            if (_stopRequestPending)
            {
                _stopRequestPending = false;
                // Runs on the timer thread with default args. With the stop flag set, this call
                // publishes nothing; it only ends the batch and raises Finished.
                PublishEvent(this, default(EventArgsT));
            }
        }
    }
}
