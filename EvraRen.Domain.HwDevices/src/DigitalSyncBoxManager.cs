using System;

namespace EvraRen.Domain.HwDevices
{
    /// <summary>
    /// Provides methods for communication between the sync box device and the system including start/stop behaviors.
    /// </summary>
    public sealed class DigitalSyncBoxManager : IDeviceHandler
    {
        /// <summary>
        /// Initializes a new DigitalSyncBoxManager instance.
        /// </summary>
        /// <param name="syncBox">A DigitalSyncBox instance.</param>
        public DigitalSyncBoxManager(DigitalSyncBox syncBox)
        {
            // Throws without a parameter name.
            if (syncBox == null)
            {
                throw new ArgumentNullException();
            }

            SyncBox = syncBox;
            // On by default, so every new test prepares the sync box unless this is switched off.
            StartStopAuto = true;
        }

        private DigitalSyncBox SyncBox { get; set; }

        /// <summary>
        /// Determines whether the device is automatically started with every new test or if the device operation should be started manually.
        /// </summary>
        public bool StartStopAuto { get; set; }

        /// <summary>
        /// Returns the DigitalSyncBox instance.
        /// </summary>
        public IHwDevice Device
        {
            get
            {
                return SyncBox;
            }
        }

        /// <summary>
        /// Prepares the sync box for a new measurement if it is connected.
        /// </summary>
        public void Start()
        {
            // A disconnected box is skipped silently rather than raising an error.
            if (SyncBox.IsConnected)
            {
                // Re-reads the phase step and raises InputFrequencyDetected for the new test.
                SyncBox.PerpareForStart();
            }
        }

        /// <summary>
        /// Not supported for the digital sync box device.
        /// </summary>
        public void Stop()
        {
        }

        /// <summary>
        /// Triggers starting a new test. Prepares devices for the test.
        /// </summary>
        public void OnTestStartRequest()
        {
            if (StartStopAuto)
            {
                // This runs only when StartStopAuto is set. Pause and resume leave the sync box
                // untouched.
                Start();
            }
        }

        /// <summary>
        /// Triggers pausing the current test. Pauses the measuring.
        /// </summary>
        public void OnTestPaused()
        {
        }

        /// <summary>
        /// Resumes a paused test.
        /// </summary>
        public void OnResumePausedTest()
        {
        }

        /// <summary>
        /// Interrupts the current test and prepares devices to for the finishing.
        /// </summary>
        public void OnTestStopRequest()
        {
            if (StartStopAuto)
            {
                // Stop does nothing here, so a stop request has no effect on the sync box.
                Stop();
            }
        }

        /// <summary>
        /// Finalizes finishing the current test.
        /// </summary>
        public void OnTestStoped()
        {
        }

        #region IDisposable

        public void Dispose()
        {
            if (SyncBox != null)
            {
                SyncBox.Dispose();
                // Nulled so a second Dispose does nothing.
                SyncBox = null;
            }
        }

        #endregion
    }
}
