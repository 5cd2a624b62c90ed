/*
 * Wraps the Winmm multimedia timer so that managed code receives Tick events at millisecond
 * intervals, either repeating or once. Start kills any running native timer, resets the tick
 * counter and user data, then registers a callback delegate that is kept in a field for the
 * object's lifetime. Each native callback raises Tick with the timer id, a running tick number and
 * the user data. Stop, Dispose and the finalizer all end in timeKillEvent under the same lock.
 */
using System;
using System.Runtime.InteropServices;

namespace EvraRen.Utilities
{
    public class HighResolutionTimerEventArgs : EventArgs
    {
        public HighResolutionTimerEventArgs(uint nativeTimerId, int tickId, object userData)
        {
            NativeTimerId = nativeTimerId;
            TickId = tickId;
            UserData = userData;
        }

        public uint NativeTimerId { get; private set; }
        public int TickId { get; private set; }
        public object UserData { get; private set; }
    }

    public class HighResolutionTimer : IDisposable
    {
        public delegate void HighResolutionTimerEventHandler(object sender, HighResolutionTimerEventArgs e);

        /// <summary>
        /// Holding the delegate in a readonly field keeps it reachable while native code calls it;
        /// a delegate created inline at the call site could be collected.
        /// </summary>
        private readonly TimerCallback _managedCallback;
        private readonly object _lock = new object();
        private uint _nativeTimerId;
        private int _tickId;
        private object _userData;
        private bool _disposed;

        public HighResolutionTimer()
        {
            _managedCallback = TimerCallbackFunction;
            _nativeTimerId = 0;
        }

        ~HighResolutionTimer()
        {
            Dispose(false);
        }

        public void Start(uint ms, bool repeat = true, object userData = null)
        {
            Stop();
            _userData = userData;
            _tickId = 0;

            // TIME_ONESHOT and TIME_CALLBACK_FUNCTION are both 0, so the flags come to 1 when
            // repeating and 0 for a single shot.
            fuEvent flags = fuEvent.TIME_CALLBACK_FUNCTION | (repeat ? fuEvent.TIME_PERIODIC : fuEvent.TIME_ONESHOT);

            lock (_lock)
            {
                // A resolution of 0 asks for the greatest accuracy the system offers. User data
                // travels in a managed field rather than through dwUser, and a returned id of 0
                // means the timer was not created.
                _nativeTimerId = timeSetEvent(ms, 0, _managedCallback, UIntPtr.Zero, (uint) flags);
                if (_nativeTimerId == 0)
                    throw new Exception("Failed to create native high-resolution timer.");
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_nativeTimerId != 0)
                {
                    timeKillEvent(_nativeTimerId);
                    _nativeTimerId = 0;
                }
            }
        }

        private void TimerCallbackFunction(uint uTimerID, uint uMsg, UIntPtr dwUser, UIntPtr dw1, UIntPtr dw2)
        {
            // The post-increment gives the first tick the number 0, then 1, 2 and so on until the
            // next Start resets the count.
            OnTick(new HighResolutionTimerEventArgs(_nativeTimerId, _tickId++, _userData));
        }

        private void OnTick(HighResolutionTimerEventArgs e)
        {
            // Copying the event into a local keeps the null check and the call on the same
            // delegate if a handler unsubscribes in between.
            var handler = Tick;
            if (handler != null)
                handler(this, e);
        }

        public event HighResolutionTimerEventHandler Tick;

        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // Stop runs from the finalizer too: a timer left running would call the collected
            // callback.
            Stop();

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // The timer has already been killed, so the finalizer has nothing more to do.
            GC.SuppressFinalize(this);
        }

        #region Nested type: fuEvent

        [Flags]
        private enum fuEvent : uint
        {
            TIME_ONESHOT = 0x0000,
            TIME_PERIODIC = 0x0001,
            TIME_CALLBACK_FUNCTION = 0x0000,
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Its signature matches the native timer callback, so the marshaller can pass it to
        /// timeSetEvent as a function pointer.
        /// </summary>
        private delegate void TimerCallback(uint uTimerID, uint uMsg, UIntPtr dwUser, UIntPtr dw1, UIntPtr dw2);

        #endregion

        #region Native methods

        //http://msdn.microsoft.com/en-us/library/dd757634%28v=vs.85%29.aspx
        [DllImport("Winmm.dll", EntryPoint = "timeSetEvent", CharSet = CharSet.Auto)]
        private static extern uint timeSetEvent(
            uint uDelay,
            uint uResolution,
            TimerCallback lpTimeProc,
            UIntPtr dwUser,
            uint fuEvent);

        [DllImport("Winmm.dll", EntryPoint = "timeKillEvent", CharSet = CharSet.Auto)]
        private static extern uint timeKillEvent(uint uTimerID);

        #endregion
    }
}
