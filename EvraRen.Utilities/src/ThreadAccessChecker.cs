using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Object which should be instantiated in the constructor of an object which
    /// can only be called in a specific thread.
    /// </summary>
    public sealed class ThreadAccessChecker
    {
        /// <summary>
        /// Process-wide; -1 until SetCurrentThreadAsMainUiThread is called.
        /// </summary>
        static int _mainUiManagedThreadId = -1;
        const int NotDefinedUiThreadId = -1;

        private readonly int _creationManagedThreadId;
        /// <summary>
        /// Volatile so a change from TurnCheckOff on one thread is seen by Check on other threads.
        /// </summary>
        private volatile bool _isActive = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ThreadAccessChecker(ThreadAccessCheckerMode mode)
        {

            // The mode is only validated here; no instance state depends on it.
            switch (mode)
            {
                case ThreadAccessCheckerMode.IgnoreAccess:
                case ThreadAccessCheckerMode.RequireMainUiThread:
                    break;
                default:
                    // Any unknown mode value is rejected.
                    throw new InvalidEnumArgumentException();
            }

            // This may also be the UI thread in a 'mock' test situation, where objects
            // are self-contained and do not declare a seperate UI thread.
            _creationManagedThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        #region Instance methods

        /// <summary>
        /// Allow this object to turn off checking.
        /// Note: checking is turned off on the initialising thread (therefore the instance cannot set
        /// the isActive field directly since this will be cached in thread-local-storage on the thread.
        /// See Joe Duffy's book 'Concurrent programming on Windows', pp 57-62.
        /// </summary>
        [Conditional("DEBUG")]
        public void TurnCheckOff()
        {
            // Build-dependent: with DEBUG undefined, calls to this method are removed and checking
            // is never turned off.
            _isActive = false;
        }

        /// <summary>
        /// Set the static Managed Thread ID which represents the UI thread.
        /// </summary>
        public static void SetCurrentThreadAsMainUiThread()
        {
            _mainUiManagedThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Debug builds only; it throws when no UI thread was registered or when called off it.
        /// </summary>
        [Conditional("DEBUG")]
        void CheckUiThread()
        {
            if (_mainUiManagedThreadId == NotDefinedUiThreadId)
            {
                // As we can determine a ui thread declaration, we want to pull this up
                // in UT rather than ignoring this scenario.
                throw new InvalidOperationException(
                    "When requiring UI thread, SetCurrentThreadAsMainUiThread() must be called first.");
            }

            var currentThread = Thread.CurrentThread;
            if (currentThread.ManagedThreadId != _mainUiManagedThreadId)
            {
                throw new InvalidOperationException("Must run on UI thread.");
            }
        }

        /// <summary>
        /// Cause an exception to be raised if checking is active and the calling
        /// thread is not the thread which created this object.
        /// </summary>
        [Conditional("DEBUG")]
        public void Check()
        {
            // Compiled away without DEBUG, so release builds never check.
            if (!_isActive)
                return;

            // Not all objects are attached to the UI thread.
            if (Thread.CurrentThread.ManagedThreadId != _creationManagedThreadId)
            {
                throw new InvalidOperationException("Can only be called on the thread which originally created the object.");
            }

        }

        #endregion

        #region Debug method

        private string GetUiStringInfo(int threadId)
        {
            return threadId != _mainUiManagedThreadId ? "" : "UI";
        }

        /// <summary>
        /// Generates a debug string with thread parameters
        /// </summary>
        private string GetThreadInfoString(string label, Thread thread)
        {
            if (thread == null)
                throw new ArgumentNullException("thread");

            // Argument {8} is the UI marker, placed after the thread name, which is why the
            // indices are out of order.
            return String.Format(
                "{0}[{1}]{2}({8}): Apartment={3} Background={4} ThreadPool={5} Priority={6} State={7}",
                label,
                thread.ManagedThreadId,
                thread.Name,
                thread.GetApartmentState(),
                thread.IsBackground,
                thread.IsThreadPoolThread,
                thread.Priority,
                thread.ThreadState,
                GetUiStringInfo(thread.ManagedThreadId));
        }

        #endregion
    }
}
