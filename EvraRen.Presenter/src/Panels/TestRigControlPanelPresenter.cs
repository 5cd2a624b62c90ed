/*
 * Manual rig commands are forwarded to the controllable rig that the constructor takes from
 * TestRigManager: motor, free run, crosshead move and step, preload and halt. Window open
 * subscribes to three rig manager events, and window close removes them. Control enabling follows
 * both the rig connection and the live test state. Tensoamp configuration saves the channel
 * configs into system settings, commits them, and then restarts the analog bridge rig in a fixed
 * order. The manual methods call _testRigOrNull directly, so they need a controllable rig to be
 * present.
 */
using System;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.DataTypes;
using EvraRen.LicenseManager;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Panels
{
    /// <summary>
    /// Presenter for the control panel of the Test Rig. Handles user input events from the UI and decides what to do depending on the current state of the machine and project
    /// </summary>
    public class TestRigControlPanelPresenter : MasterViewProjectLifetimeAwarePresenter<ITestRigControlPanelView>
    {
        private readonly TestRigManager _testRigManager;
        /// <summary>
        /// Read once in the constructor, while TensoampConnected and ConfigureTensoampChannels read
        /// the manager's TestRig again on every call.
        /// </summary>
        private readonly IControllableTestRig _testRigOrNull;
        private readonly SystemSettings _systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
        /// <summary>
        /// Together with the lock object, this flag allows only one warning report at a time;
        /// messages that arrive while one is being reported are dropped, not queued.
        /// </summary>
        private bool _isLimitReporting = false;
        private readonly object _limitReportLockObj = new object();

        protected TestRigControlPanelPresenter(ApplicationUiServices appServices, ITestRigControlPanelView view)
            : base(appServices, view)
        {
            _testRigManager = appServices.TestRigManager;
            _testRigOrNull = _testRigManager.ControlableTestRigOrNull;
        }

        #region Event handlers and window methods

        private void WM_TestRigLocalizedMessageReceived(object sender, MessageEventArgs e) {
            // The check and the set happen under the lock, so two threads cannot both start a
            // report; the flag is cleared after ReportWarning returns.
            lock (_limitReportLockObj) {
                if (_isLimitReporting) {
                    return;
                }
                _isLimitReporting = true;
            }
            MessageReporter.ReportWarning(e.Message);
            _isLimitReporting = false;
        }

        private void WM_TestRigTestFinished(object sender, EventArgs e) {
            _masterView.TestFinished();
            // After a test finishes, the controls come back only if the rig is still connected.
            _masterView.EnableUiControls(IsConnected);
        }

        private void WM_TestRigStartOrStopButtonPressed(object sender, System.EventArgs e) {
            // A press starts a live test only when a test manager exists and no live test is
            // running; a press during a running test does nothing.
            if (TestManagerOrNull != null && !TestManagerOrNull.LiveTestRunning) {
                TestManagerOrNull.StartLiveTest(true, false);
            }
        }

        private bool IsConnected {
            get {
                return _testRigOrNull != null && _testRigOrNull.GetIsConnected();
            }
        }

        public bool TensoampConnected {
            get {
                // A type check on the manager's current rig, done fresh on every read.
                return _appUiServices.TestRigManager.TestRig is IAnalogBridgeTestRig;
            }
        }

        public TestRigPresetManager PresetManager {
            get {
                return TestRigPresetManager.Instance;
            }
        }

        public AppFilePaths AppFilePaths {
            get {
                // Builds a new AppFilePaths from the current registration mapper on every read.
                return new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
            }
        }

        protected override void OnWindowOpen() {
            base.OnWindowOpen();
            _masterView.EnableUiControls(IsConnected);
            if (TensoampConnected) {
                // Settings are enabled only for a tensoamp rig; nothing here disables them for
                // other rigs.
                _masterView.EnableSettings();
            }
            _masterView.UpdatePresetListInUI(PresetManager.Presets, PresetManager.ActivePreset);
            _testRigManager.TestRigTestFinished += WM_TestRigTestFinished;
            _testRigManager.TestRigLocalizedMessageReceived += WM_TestRigLocalizedMessageReceived; ;
            _testRigManager.TestRigStartOrStopButtonPressed += WM_TestRigStartOrStopButtonPressed;
        }

        protected override void OnWindowClose()
        {
            _testRigManager.TestRigTestFinished -= WM_TestRigTestFinished;
            _testRigManager.TestRigLocalizedMessageReceived -= WM_TestRigLocalizedMessageReceived;
            _testRigManager.TestRigStartOrStopButtonPressed -= WM_TestRigStartOrStopButtonPressed;
            base.OnWindowClose();
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e) {
            base.OnTestStateChanged(sender, e);
            // Manual control is locked during a live test, and only freed
            // when free running or rewinding and the rig is connected.
            switch (e.TestState) {
                // Controls are locked when a test starts or resumes; states not listed here leave
                // them as they are.
                case DomainTestState.TestStarting:
                case DomainTestState.TestResuming:
                    _masterView.EnableUiControls(false);
                    break;
                case DomainTestState.TestPaused:
                case DomainTestState.TestStopped:
                    _masterView.EnableUiControls(IsConnected);
                    if (TensoampConnected) {
                        _masterView.EnableSettings();
                    }
                    break;
            }
        }

        protected override void OnProjectOpened()
        {             
        }

        protected override void OnProjectClosing()
        {
        }

        #endregion

        #region Testing machine manual control methods

        public void SetMotorState(bool onNotOff) {
            _testRigOrNull.SetMotorState(onNotOff);
        }

        public void StartFreeRun() {
            _testRigManager.StartTestRig();
            _masterView.EnableUiControls(false);
        }
        
        public void StopFreeRun() {
            _testRigManager.StopTestRigAndReturnToOrigin();
            // Controls come back only when the rig is connected and no live test is running; for
            // example, a connected rig during a live test stays locked.
            _masterView.EnableUiControls(IsConnected && (TestManagerOrNull == null || !TestManagerOrNull.LiveTestRunning));
        }

        public void HaltTheMachine() {
            _testRigOrNull.Stop();
        }

        public void MoveCrossHead(bool upNotDown, bool slowNotFast) {
            TestRigGeneralParams rigParams = PresetManager.ActivePreset.GeneralParameters;
            // The slow flag picks the slow or fast manual speed from the active preset.
            double speed = slowNotFast ? rigParams.ManualMovementSpeedSlowMmPerSec : rigParams.ManualMovementSpeedFastMmPerSec;
            _testRigOrNull.MoveContinuously(upNotDown, speed, null);
        }

        public void StepCrossHead(bool upNotDown, bool slowNotFast) {
            TestRigGeneralParams rigParams = PresetManager.ActivePreset.GeneralParameters;
            SensorData data = _testRigOrNull.GetLastSensorData();
            // Steps only when the rig reports a position. For example, position 12.0 with a slow
            // step of 0.5 gives a target of 12.5 going up and 11.5 going down, at the slow speed.
            if (data.PositionMm != null) {
                double start = data.PositionMm.Value;
                double speed = slowNotFast ? rigParams.ManualMovementSpeedSlowMmPerSec : rigParams.ManualMovementSpeedFastMmPerSec;
                double step = slowNotFast ? rigParams.MouseStepSlow : rigParams.MouseStepFast;
                double target = upNotDown ? start + step : start - step;
                _testRigOrNull.MoveToPos(target, speed);
            }
        }

        public void Preload()
        {
            TestRigPreloadParams preloadParams = PresetManager.ActivePreset.PreloadParameters;
            _testRigOrNull.Preload(preloadParams);
        }

        #endregion

        #region General settings methods

        public void SetActivePresetName(string presetName) {
            // Only sets the value in hidden system info; unlike ConfigureTensoampChannels, nothing
            // is committed here.
            _systemSettings.HiddenSystemInfo.LastPresetName = presetName;
        }

        #endregion

        #region Tensoamp methods
        public void ConfigureTensoampChannels(TensoampChannelConfigs channelConfigs) {
            // Throws when the manager's current rig is not an IAnalogBridgeTestRig.
            if (!TensoampConnected) {
                throw new InvalidOperationException("Tensoamp is not connected.");
            }
            _systemSettings.HiddenSystemInfo.TensoampChannelConfigs = channelConfigs;
            // The configs are committed before the rig is touched.
            SettingsLocator.Instance.CommitChangesInSettings<SystemSettings>();
            var tensoampRig = (IAnalogBridgeTestRig)_testRigManager.TestRig;
            // The order is stop, initialize with the new channels, set both DAC excitation
            // voltages, then start at the sampling rate from settings.
            tensoampRig.Stop();
            tensoampRig.Initialize(channelConfigs);
            tensoampRig.SetDacExcitationVoltage(channelConfigs.Dac1mV, channelConfigs.Dac2mV);
            tensoampRig.Start(_systemSettings.TestRigParameters.SamplingRateHz);
        }

        #endregion
    }
}
