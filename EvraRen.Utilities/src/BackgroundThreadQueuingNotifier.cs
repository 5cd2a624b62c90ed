/*
 * Hands items from calling threads to one dedicated thread through a bounded blocking queue, so
 * BackgroundNotice handlers run off the caller's thread and in the order items were added. The
 * worker takes each item and raises BackgroundNotice only while adding is still open. It then
 * always passes the item to the finished delegate. Dispose only closes the queue for adding and
 * returns without waiting for the worker. Items still queued are then drained through the finished
 * delegate with no notice, and the worker disposes the queue and ends.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace EvraRen.Utilities
{
    public sealed class BackgroundThreadQueuingNotifier<T> : IDisposable
    {
        public delegate void FinishedDelegate(T item);

        private readonly FinishedDelegate _itemFinishedAction;

        private readonly Thread _notifierThread;
        
        private BlockingCollection<T> _queue;

        public BackgroundThreadQueuingNotifier(string description, int queueMaxLength, FinishedDelegate itemFinishedAction)
        {
            // The capacity must be at least 1. It is how many items can wait before NotifyBlocking
            // blocks and NotifyNonBlocking fails.
            EvraRen.Utilities.Contracts.LegacyContract.Requires<ArgumentOutOfRangeException>(queueMaxLength >= 1);

            _itemFinishedAction = itemFinishedAction;
            Description = description;

            _queue = new BlockingCollection<T>(queueMaxLength);
            _notifierThread = new Thread(NotifierEventLoop) {Name = "QueuingNotifierEventLoop: " + description};
            _notifierThread.Start();
        }

        public string Description { get; private set; }

        public int Capacity
        {
            get { return _queue.BoundedCapacity; }
        }

        public int Count
        {
            get { return _queue.Count; }
        }

        public event EventHandler<T> BackgroundNotice;

        public void Dispose()
        {
            CheckNonWorkerThreadAccess();

            _queue.CompleteAdding();
        }

        public void NotifyBlocking(T item)
        {
            CheckNonWorkerThreadAccess();

            _queue.Add(item);
        }

        /// <summary>
        /// Returns false instead of waiting when the queue already holds Capacity items.
        /// </summary>
        public bool NotifyNonBlocking(T item)
        {
            CheckNonWorkerThreadAccess();

            return _queue.TryAdd(item);
        }

        [DebuggerHidden]
        private void NotifierEventLoop()
        {
            try
            {
                while (!_queue.IsCompleted)
                {
                    T item = _queue.Take();

                    if (!_queue.IsAddingCompleted)
                    {
                        OnBackgroundNotice(item);
                    }

                    OnNotificationFinished(item);
                }
            }
            catch (InvalidOperationException)
            {
                // IOE means that Take() was called on a completed collection.
                // We should ignore it, because this is a normal scenario
            }
            finally
            {
                _queue.Dispose();
                _queue = null;
            }
        }

        private void OnBackgroundNotice(T item)
        {
            if (BackgroundNotice != null)
                BackgroundNotice(this, item);
        }

        private void OnNotificationFinished(T item)
        {
            if (_itemFinishedAction != null)
            {
                _itemFinishedAction(item);
            }
        }

        /// <summary>
        /// Called from the worker, a blocking add to a full queue would wait on the only thread
        /// that empties it, so every public entry point rejects that thread.
        /// </summary>
        private void CheckNonWorkerThreadAccess()
        {
            if (Thread.CurrentThread.ManagedThreadId == _notifierThread.ManagedThreadId)
            {
                throw new InvalidOperationException("Method cannot be called from the worker thread.");
            }
        }
    }
}
