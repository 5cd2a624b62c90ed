using System;
using EvraRen.Domain.HwDevices.UsbRelay;

namespace EvraRen.Domain.HwDevices
{
    /// <summary>
    /// Provides methods for communication between the UsbRelay and the system including the start/stop behaviors.
    /// </summary>
    public class UsbRelayManager : IDeviceHandler
    {
        private IUsbRelay _usbRelay;

        /// <summary>
        /// Initializes a new UsbRelayManager instance.
        /// </summary>
        /// <param name="usbRelay">A UsbRelay instance.</param>
        public UsbRelayManager(IUsbRelay usbRelay)
        {
            if (usbRelay == null)
            {
                throw new ArgumentNullException();
            }

            // Owned from here on. Dispose releases it.
            _usbRelay = usbRelay;
            // On by default: the relay follows the test state unless this is switched off.
            StartStopAuto = true;
        }

        /// <summary>
        /// Determines whether the device is automatically started with every new test or if the device operation should be started manually.
        /// </summary>
        public bool StartStopAuto { get; set; }

        /// <summary>
        /// Returns the UsbRelay instance.
        /// </summary>
        public IHwDevice Device { get { return _usbRelay; } }

        /// <summary>
        /// Switches the relay on.
        /// </summary>
        public void Start()
        {
            // The IsOpen check keeps a closed relay from throwing UsbRelayException. UsbRelay also
            // blocks for its configured switch delay after switching on.
            if (_usbRelay.IsOpen)
            {
                _usbRelay.SetStateToAllOutputs(true);
            }
        }

        /// <summary>
        /// Switches the relay off.
        /// </summary>
        public void Stop()
        {
            // Switching off has no delay.
            if (_usbRelay.IsOpen)
            {
                _usbRelay.SetStateToAllOutputs(false);
            }
        }

        /// <summary>
        /// Triggers starting a new test. Prepares devices for the test.
        /// </summary>
        public void OnTestStartRequest()
        {
            if (StartStopAuto)
            {
                // Relay on at test start and on resume; off on pause and at OnTestStoped.
                Start();
            }
        }

        /// <summary>
        /// Triggers pausing the current test. Pauses the measuring.
        /// </summary>
        public void OnTestPaused()
        {
            if (StartStopAuto)
            {
                Stop();
            }
        }

        /// <summary>
        /// Resumes a paused test.
        /// </summary>
        public void OnResumePausedTest()
        {
            if (StartStopAuto)
            {
                Start();
            }
        }

        /// <summary>
        /// Interrupts the current test and prepares devices to for the finishing.
        /// </summary>
        public void OnTestStopRequest()
        {
        }

        /// <summary>
        /// Finalizes finishing the current test.
        /// </summary>
        public void OnTestStoped()
        {
            // The relay switches off only once the test has stopped, not at the stop request.
            if (StartStopAuto)
            {
                Stop();
            }
        }

        #region IDisposable

        public void Dispose()
        {
            if (_usbRelay != null)
            {
                _usbRelay.Dispose();
                // Disposing UsbRelay switches its outputs off first if it is still open.
                _usbRelay = null;
            }
        }

        #endregion
    }
}
