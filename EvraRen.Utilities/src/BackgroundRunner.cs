using System;
using System.Diagnostics;
using System.Threading;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Utilities
{
    /// <summary>
    /// A worker that can run a job in a separate thread.
    /// <para />
    /// The derived class is challenged to implement <see cref="DoRunnerJob"/>.
    /// </summary>
    public abstract class BackgroundRunner : IDisposable
    {
        /// <summary>
        /// A single long-lived worker thread per instance. It waits on this object's monitor
        /// between jobs and ends only through Dispose.
        /// </summary>
        private readonly Thread _thread;
        private readonly bool _requiresSystemWorkingState;

        volatile bool _exitRequested;
        protected volatile bool _interruptRequested;
        volatile bool _startRequested;
        volatile bool _taskFinished = true;

        private uint _idleExecutionState;

        private readonly Stopwatch _stopwatch = new Stopwatch();

        protected BackgroundRunner(string runnerDescription, bool requiresSystemWorkingState = false)
        {
            _thread = new Thread(ThreadLoop) {Name = "BackgroundRunner: " + runnerDescription};
            _thread.Start();
            _requiresSystemWorkingState = requiresSystemWorkingState;
        }

        /// <summary>
        /// Is the last job still running? See <see cref="TaskFinished"/>.
        /// </summary>
        public bool IsTaskRunning { get { return !_taskFinished; } }

        public event EventHandler<IdentifiedProgressEventArgs> IdentifiedProgressChanged;

        public event EventHandler TaskFinished;

        protected abstract void DoRunnerJob();

        public virtual void Dispose()
        {
            // Joining from the worker thread would make it wait on itself forever.
            if (Thread.CurrentThread.ManagedThreadId == _thread.ManagedThreadId)
            {
                throw new InvalidOperationException("Dispose cannot be called from the worker thread.");
            }

            // Request exit and wait for the thread to end
            lock (this)
            {
                _exitRequested = true;
                Monitor.Pulse(this);
            }
            // Exit is checked only between jobs, so Join waits for a running DoRunnerJob to
            // return. Dispose does not raise the interrupt flag.
            _thread.Join();
        }

        /// <summary>
        /// Calls <see cref="DoRunnerJob"/> asynchronously. Returns immediately.
        /// </summary>
        protected void StartAsync()
        {
            lock (this)
            {
                // _taskFinished starts true so the first start is allowed; the worker sets it
                // false when it takes the request.
                if (!_taskFinished || _startRequested)
                {
                    throw new NotSupportedException("Cannot start another job as the previous one has not finished.");
                }

                // Timed from the request so ReportIdentifiedProgress can estimate the remaining
                // time.
                _stopwatch.Restart();

                // Notify the worker thread
                _startRequested = true;
                Monitor.Pulse(this);
            }
        }

        /// <summary>
        /// Raises the interrupt flag for derived classes to use.
        /// Not using this flag in any way by itself.
        /// </summary>
        protected void InterruptJob()
        {
            _interruptRequested = true;
        }

        // Thread that runs in the background - waiting for new job requests
        private void ThreadLoop()
        {
            for (;;)
            {
                lock (this)
                {
                    // Keep waiting until exit or start was requested
                    while (!_startRequested && !_exitRequested)
                    {
                        // Waits in a loop because Wait can return without the flag it needs. Every
                        // Pulse is sent under this lock after setting a flag.
                        Monitor.Wait(this);
                    }

                    // requested to exit - return to end the thread
                    if (_exitRequested)
                        break;

                    // Consumes the request so each start runs DoRunnerJob exactly once.
                    _startRequested = false;
                    _taskFinished = false;
                }

                if (_requiresSystemWorkingState)
                {
                    // Keeps the system from sleeping while the job runs. The returned previous
                    // state is stored so it can be restored afterwards; 0 means the call failed.
                    _idleExecutionState = NativeMethods.SetThreadExecutionState(NativeMethods.ES_CONTINUOUS | NativeMethods.ES_SYSTEM_REQUIRED);
                    if (_idleExecutionState == 0)
                        throw new InvalidOperationException("SetThreadExecutionState failed!");
                }

                // do the actual job
                DoRunnerJob();

                if (_requiresSystemWorkingState)
                {
                    // Restored on the same worker thread, because the execution state is set per
                    // thread.
                    if (NativeMethods.SetThreadExecutionState(_idleExecutionState) == 0)
                        throw new InvalidOperationException("SetThreadExecutionState failed!");
                }

                _taskFinished = true;
                // Cleared after each job so an interrupt aimed at one job does not cancel the
                // next.
                _interruptRequested = false;

                // notify job is finished
                if (TaskFinished != null)
                    TaskFinished(this, EventArgs.Empty);
            }
        }

        protected void ReportIdentifiedProgress(double percentageCompleted)
        {
            // The cast below truncates, so 99.9 percent is reported as 99.
            int remainingTimeSeconds = _stopwatch.GetRemainingTimeSeconds(percentageCompleted);
            IdentifiedProgressChanged.SafeInvoke(this, new IdentifiedProgressEventArgs((int)percentageCompleted, remainingTimeSeconds));
        }
    }
}
