/*
 * Coordinates live tests and recomputations for one project. It owns a ProcessingManager built
 * from the project storage, the rig and the sync box, and drives devices, cameras and the rig
 * around it. The current phase is a DomainTestState set by ChangeTestState, which raises
 * TestStateChanging before and TestStateChanged after storing it. Start requests are ignored
 * unless the state is TestStopped or RecomputeStopped. Completion arrives through
 * processing-manager events that set the stopped states, rig events stop the live test silently,
 * and progress and asynchronous failures are forwarded as this class's own events.
 */
using System;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow.Processing;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Workflow
{
    public class DomainTestManager : SingleDisposeObject
    {
        /// <summary>
        /// Null when the project has no camera set. Starting and stopping cameras then does
        /// nothing, while SetCameraSynchronization throws.
        /// </summary>
        private readonly OpenedCameraSet _cameraSetOrNull;
        private readonly DeviceManager _deviceManager;
        private readonly ProcessingManager _processingManager;
        private readonly ProjectStorage _projectStorage;
        private readonly DigitalSyncBox _syncBox;
        private readonly TestRigManager _testRigManager;

        private readonly object _thisLock = new object();
        /// <summary>
        /// Starts as TestStopped, so the first start request passes the readiness check.
        /// </summary>
        private DomainTestState _lastTestLifetimeEvent = DomainTestState.TestStopped;
        /// <summary>
        /// Holds the silent flag of the last start. The asynchronous pause, finish and
        /// recompute-finish handlers reuse it when they report state changes.
        /// </summary>
        private bool _runOrRecomputeSilent;

        internal DomainTestManager(ProjectStorage projectStorage, TestRigManager testRigManager, DeviceManager deviceManager, OpenedCameraSet cameraSetOrNull)
        {
            if (projectStorage == null)
            {
                throw new ArgumentNullException("projectStorage");
            }
            if (testRigManager == null)
            {
                throw new ArgumentNullException("testRigManager");
            }
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }

            _projectStorage = projectStorage;
            _testRigManager = testRigManager;
            _deviceManager = deviceManager;
            _cameraSetOrNull = cameraSetOrNull;

            // The sync box is looked up once here and handed to the processing manager.
            _syncBox = _deviceManager.FindDeviceOfType<DigitalSyncBox>();

            // These rig subscriptions are removed in DisposeManagedResources because the rig
            // manager is shared at application level.
            _testRigManager.TestRigStartOrStopButtonPressed += TestRigManager_TestRigStartOrStopButtonPressed;
            _testRigManager.TestRigTestFinished += TestRigManager_TestRigTestFinished;

            _processingManager = new ProcessingManager(_projectStorage, _testRigManager.TestRig, _syncBox);
            _processingManager.LiveTestPaused += ProcessingManager_LiveTestPaused;
            _processingManager.LiveTestFinished += ProcessingManager_LiveTestFinished;
            _processingManager.RecomputationProgressed += LongOperation_ProgressChanged;
            _processingManager.RecomputationFinished += ProcessingManager_RecomputationFinished;
            _processingManager.ComputationFailedAsync += ProcessingManager_ComputationFailedAsync;
        }

        public bool LiveTestRunning
        {
            get { return _processingManager.LiveTestRunning; }
        }

        public bool RecomputationRunning
        {
            get { return _processingManager.RecomputationRunning; }
        }

        private bool ProcessingReady
        {
            // Ready only in a fully stopped state. After StopLiveTest the state stays TestStopping
            // until LiveTestFinished sets TestStopped, so a start in between is ignored.
            get { return _lastTestLifetimeEvent == DomainTestState.TestStopped || _lastTestLifetimeEvent == DomainTestState.RecomputeStopped; }
        }

        public event EventHandler<TestStateEventArgs> TestStateChanging;

        public event EventHandler<TestStateEventArgs> TestStateChanged;

        public event EventHandler<FailedEventArgs> ComputationFailedAsync;

        public event EventHandler<IdentifiedProgressEventArgs> LongOperationProgressed;

        public void StartLiveTest(bool startTestRig, bool silentReport)
        {
            lock (_thisLock)
            {
                if (!ProcessingReady)
                {
                    return;
                }

                // TestStarting is announced before any hardware is touched. Devices start before
                // processing, and the rig starts last only when requested.
                ChangeTestState(DomainTestState.TestStarting, silentReport);

                // Start all devices and cameras. Do not allow to assign cameras in DeviceManager!
                _deviceManager.OnTestStartRequest();

                // Start Processing and TestRig.
                _processingManager.StartLiveTest();
                if (startTestRig)
                {
                    _testRigManager.StartTestRig();
                }

                _runOrRecomputeSilent = silentReport;
            }
        }

        public void ResumePausedLiveTest()
        {
            lock (_thisLock)
            {
                // Only a paused test can resume; otherwise the call is ignored. Resuming is always
                // reported non-silently.
                if (_lastTestLifetimeEvent != DomainTestState.TestPaused)
                {
                    return;
                }

                ChangeTestState(DomainTestState.TestResuming, false);

                _deviceManager.OnResumePausedTest();
                _processingManager.ResumePausedLiveTest();
            }
        }

        public void StopLiveTest(bool stopTestRig, bool silentReport)
        {
            lock (_thisLock)
            {
                // Ignored when no live test runs or a stop is already under way, so repeated rig
                // events do not trigger a second stop.
                if (!LiveTestRunning || _lastTestLifetimeEvent == DomainTestState.TestStopping)
                {
                    return;
                }

                // Shutdown runs in reverse of start: processing stops first, then the rig returns
                // to origin if asked, then the devices. TestStopped is set later in
                // ProcessingManager_LiveTestFinished.
                ChangeTestState(DomainTestState.TestStopping, silentReport);

                // Stop processing and testrig.
                _processingManager.StopLiveTest();
                if (stopTestRig)
                {
                    _testRigManager.StopTestRigAndReturnToOrigin();
                }

                // Stop all devices and cameras.
                _deviceManager.OnTestStopRequest();
            }
        }

        public void WaitForLiveData()
        {
            _processingManager.WaitForLiveData();
        }

        /// <summary>
        /// Blocks until the frame storage buffer empties. Saving progress is relayed through
        /// LongOperationProgressed only for the duration of the wait.
        /// </summary>
        public void SaveCurrentlyBufferedFrames()
        {
            IFrameStorage frameStorage = _projectStorage.FrameStorage;
            frameStorage.SavingProgressChanged += LongOperation_ProgressChanged;
            frameStorage.WaitForBufferToEmpty();
            frameStorage.SavingProgressChanged -= LongOperation_ProgressChanged;
        }

        public void StartRecomputation(bool postProcessOnly, bool silentReport)
        {
            lock (_thisLock)
            {
                // Uses the same readiness check as live tests, so a recomputation cannot start
                // while a live test is in any non-stopped state.
                if (!ProcessingReady)
                {
                    return;
                }

                ChangeTestState(DomainTestState.RecomputeStarting, silentReport);

                // Start Processing.
                _processingManager.StartRecomputation(postProcessOnly);
                _runOrRecomputeSilent = silentReport;
            }
        }

        public void StopRecomputation(bool silentReport)
        {
            lock (_thisLock)
            {
                if (!RecomputationRunning || _lastTestLifetimeEvent == DomainTestState.RecomputeStopping)
                {
                    return;
                }

                // RecomputeStopping is set here, and RecomputeStopped follows only when
                // RecomputationFinished fires.
                ChangeTestState(DomainTestState.RecomputeStopping, silentReport);

                // Recomputation stop can take a while.
                _processingManager.StopRecomputation();
            }
        }

        public void StartAllCameras()
        {
            if (_cameraSetOrNull != null)
            {
                _cameraSetOrNull.StartAll();
            }
        }

        public void StopAllCameras()
        {
            if (_cameraSetOrNull != null)
            {
                _cameraSetOrNull.StopAll();
            }
        }

        public void SetCameraSynchronization(bool enableSync, CameraSyncParameters syncParameters)
        {
            if (_cameraSetOrNull == null)
            {
                throw new InvalidOperationException("_cameraSetOrNull");
            }

            // The running state is read before the storage change, so it reflects the cameras as
            // they were before synchronization was applied.
            bool running = _cameraSetOrNull.IsRunning;
            _projectStorage.SetCameraSynchronization(enableSync, syncParameters);
            if (running)
            {
                StartAllCameras(); // Restart the cameras if they were already running.
            }
        }

        private void ProcessingManager_LiveTestPaused(object sender, EventArgs e)
        {
            // Pause all devices first.
            _deviceManager.OnTestPaused();
            // Devices pause before TestPaused is announced, so listeners see the paused state only
            // after the devices are told.
            ChangeTestState(DomainTestState.TestPaused, _runOrRecomputeSilent);
        }

        /// <summary>
        /// Final step of a live test. It waits for the notifier when data was not computed live and
        /// stops cameras only when every frame was kept and saved. Then it stops the devices and
        /// sets TestStopped. For example, a non-empty project with 3 discarded frames keeps its
        /// cameras running.
        /// </summary>
        private void ProcessingManager_LiveTestFinished(object sender, EventArgs e)
        {
            LiveTestParameters liveParameters = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
            if (!liveParameters.DataComputed)
            {
                _projectStorage.WaitForNotifierToFinishAfterTest();
            }

            // Stop the cameras if all frames were saved.
            if (!_projectStorage.IsEmpty && _projectStorage.NumberOfDiscardedFrames == 0 && liveParameters.FramesSaved)
            {
                StopAllCameras();
            }

            // Stop all devices.
            _deviceManager.OnTestStoped();
            ChangeTestState(DomainTestState.TestStopped, _runOrRecomputeSilent);
        }

        private void LongOperation_ProgressChanged(object sender, IdentifiedProgressEventArgs args)
        {
            LongOperationProgressed.SafeInvoke(sender, args);
        }

        private void ProcessingManager_RecomputationFinished(object sender, EventArgs e)
        {
            ChangeTestState(DomainTestState.RecomputeStopped, _runOrRecomputeSilent);
        }

        private void ProcessingManager_ComputationFailedAsync(object sender, FailedEventArgs e)
        {
            ComputationFailedAsync.SafeInvoke(sender, e);
        }

        private void TestRigManager_TestRigTestFinished(object sender, EventArgs e)
        {
            // Both rig events stop the live test with the rig returning to origin and silent
            // reporting; StopLiveTest ignores a repeat while stopping.
            StopLiveTest(true, true);
        }

        private void TestRigManager_TestRigStartOrStopButtonPressed(object sender, EventArgs e)
        {
            StopLiveTest(true, true);
        }

        /// <summary>
        /// Takes no lock itself. The public methods call it while holding _thisLock, while the
        /// processing-manager handlers call it on whichever thread raises those events.
        /// </summary>
        private void ChangeTestState(DomainTestState eventType, bool silentReport)
        {
            TestStateChanging.SafeInvoke(this, new TestStateEventArgs(eventType, silentReport));
            _lastTestLifetimeEvent = eventType;
            TestStateChanged.SafeInvoke(this, new TestStateEventArgs(eventType, silentReport));
        }

        protected override void DisposeManagedResources()
        {
            _testRigManager.TestRigStartOrStopButtonPressed -= TestRigManager_TestRigStartOrStopButtonPressed;
            _testRigManager.TestRigTestFinished -= TestRigManager_TestRigTestFinished;

            // Only the rig subscriptions are removed explicitly; the processing manager, which
            // this object created, is disposed.
            _processingManager.Dispose();
        }
    }

    /// <summary>
    /// Carries the state a test just entered and whether it should be reported silently; both
    /// values are fixed at construction.
    /// </summary>
    public class TestStateEventArgs : EventArgs
    {
        internal TestStateEventArgs(DomainTestState eventType, bool silentReport)
        {
            TestState = eventType;
            SilentReport = silentReport;
        }

        public DomainTestState TestState { get; private set; }

        /// <summary>
        ///   Events are connected to different parts of the UI. If something important/time-consuming happened
        ///   but requested automatically, then a notification bar should be shown.
        ///   If the user pressed a button to recompute something, he will not get upset about the effort required to
        ///   achieve that.
        /// </summary>
        public bool SilentReport { get; private set; }
    }
}
