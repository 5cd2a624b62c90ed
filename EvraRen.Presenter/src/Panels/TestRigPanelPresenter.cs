/*
 * Shows the test rig's live sensor readings and forwards tare requests to it. The rig is taken
 * once from TestRigManager.TestRig in the constructor. On each UI heartbeat, the rig's last sensor
 * data is sent to the view, but only while it is connected. The UI follows the connection on
 * window open and when a test pauses or stops, and it is locked while a test starts or resumes.
 * The tare methods call the rig without checking the connection.
 */
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.DataTypes.Settings;

namespace EvraRen.Presenter.Panels
{
    /// <summary>
    /// Presenter for the test rig panel. Here, the sensor data of the testing machine are shown and its sensors are tared.
    /// </summary>
    public class TestRigPanelPresenter : MasterViewProjectLifetimeAwarePresenter<ITestRigPanelView> {
        private readonly ITestRig _testRig;
        private readonly SystemSettings _systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
     
        protected TestRigPanelPresenter(ApplicationUiServices appServices, ITestRigPanelView view)
            : base(appServices, view) {
            _testRig = appServices.TestRigManager.TestRig;
        }

        #region Tare methods

        /// <summary>
        /// Tares every sensor in one call, while the methods below each tare one sensor chosen by
        /// its SensorType.
        /// </summary>
        public void TareAllTestingMachineSensors() {
            _testRig.TareAll();
        }

        public void TareForceSensor() {
            _testRig.TareSensor(SensorType.ForceN);
        }

        public void TarePositionSensor() {
            _testRig.TareSensor(SensorType.PositionMm);
        }

        public void TareExtensionSensor() {
            _testRig.TareSensor(SensorType.ExtensionMm);
        }

        #endregion

        #region Event handling & window opener / closer functions
        private bool IsConnected {
            get {
                return _testRig.GetIsConnected();
            }
        }

        protected override void OnWindowOpen() {
            base.OnWindowOpen();
            _masterView.EnableUi(IsConnected);
            // The displayed name comes from the active rig setting in system settings, not from
            // the _testRig instance.
            _masterView.TestRigName = _systemSettings.TestRigParameters.ActiveTestRig.GetDescription();
        }

        protected override void OnProjectOpened() {
        }

        protected override void OnProjectClosing() {
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e) {
            base.OnTestStateChanged(sender, e);
            switch (e.TestState) {
                // Sensor UI is locked during a live test; otherwise it
                // follows the connection.
                case DomainTestState.TestStarting: 
                case DomainTestState.TestResuming:
                    // Test states other than the four listed leave the UI as it is.
                    _masterView.UIEnabled(false);
                    break;
                case DomainTestState.TestPaused:
                case DomainTestState.TestStopped:
                    _masterView.UIEnabled(IsConnected);
                    break;
            }
        }

        protected override void OnUiHeartBeat() {
            base.OnUiHeartBeat();
            // Readings are polled on every heartbeat; while the rig is disconnected the view is
            // not updated.
            if (IsConnected) {
                _masterView.ShowSensorData(_testRig.GetLastSensorData());
            }
        }
        #endregion
    }
}
