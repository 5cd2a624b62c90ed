using System;
using System.Collections.Generic;
using System.Threading;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Runs tasks one after another, in the order scheduled, on a background thread. The queue
    /// holds at most a given number of pending tasks: beyond it an optional task is refused.
    /// </summary>
    public sealed class LimitedQueueOfOptionalTasks
    {
        private readonly int _maximumSize;
        private readonly Queue<Action> _tasks = new Queue<Action>();
        private readonly object _lock = new object();
        private bool _workerRunning;
        private volatile bool _previousTaskSucceeded = true;

        public LimitedQueueOfOptionalTasks(int maximumSize)
        {
            _maximumSize = maximumSize;
        }

        /// <summary>
        /// Raised on the worker thread when a task throws.
        /// </summary>
        public event EventHandler<FailedEventArgs> TaskFailedAsync;

        /// <summary>
        /// Number of tasks scheduled and not yet finished.
        /// </summary>
        public int Size
        {
            get { lock (_lock) { return _tasks.Count; } }
        }

        /// <summary>
        /// Schedules the task unless the queue is full; a forced task is scheduled anyway.
        /// </summary>
        public bool TryCreateAndScheduleTask(Action task, bool forceScheduling)
        {
            if (task == null) throw new ArgumentNullException("task");

            lock (_lock)
            {
                if (!forceScheduling && _tasks.Count >= _maximumSize)
                    return false;

                _tasks.Enqueue(task);
                if (!_workerRunning)
                {
                    _workerRunning = true;
                    ThreadPool.QueueUserWorkItem(RunTasks);
                }
                return true;
            }
        }

        /// <summary>
        /// As above, for a task told whether the task run before it finished without throwing.
        /// </summary>
        public bool TryCreateAndScheduleTask(Action<bool> task, bool forceScheduling)
        {
            if (task == null) throw new ArgumentNullException("task");
            return TryCreateAndScheduleTask(() => task(_previousTaskSucceeded), forceScheduling);
        }

        /// <summary>
        /// Blocks until a task finishes (returns at once when none is pending).
        /// </summary>
        public void WaitOne()
        {
            lock (_lock)
            {
                if (_tasks.Count > 0)
                    Monitor.Wait(_lock);
            }
        }

        /// <summary>
        /// Blocks until every scheduled task has finished.
        /// </summary>
        public void Wait()
        {
            lock (_lock)
            {
                while (_tasks.Count > 0)
                    Monitor.Wait(_lock);
            }
        }

        private void RunTasks(object state)
        {
            while (true)
            {
                Action task;
                lock (_lock)
                {
                    if (_tasks.Count == 0)
                    {
                        _workerRunning = false;
                        return;
                    }
                    task = _tasks.Peek();
                }

                try
                {
                    task();
                    _previousTaskSucceeded = true;
                }
                catch (Exception ex)
                {
                    _previousTaskSucceeded = false;
                    TaskFailedAsync.SafeInvoke(this, new FailedEventArgs(ex));
                }

                lock (_lock)
                {
                    // Dequeued only when done, so Size counts the running task too.
                    _tasks.Dequeue();
                    Monitor.PulseAll(_lock);
                }
            }
        }
    }
}
