/*
 * Drives the camera synchronization panel. It keeps the panel's sync checkbox, camera list and
 * sync parameters in step with the open project's synced camera set, and forwards the user's sync
 * requests to the test manager. The panel is disabled from window open until a project opens, and
 * again while a test starts or the project closes. Subscriptions come in pairs: system settings
 * for the window's lifetime, and the synced set's state event for the project's lifetime. A change
 * to camera parameters in system settings re-sends the current sync parameters while sync is
 * active, and the presenter also gates and launches the modal high-speed capture tool.
 */
using System;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Cameras;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    public class CameraSynchronizationPresenter : MasterViewProjectLifetimeAwarePresenter<ICameraSynchronizationView>
    {
        private readonly IViewFactory _viewFactory;
        /// <summary>
        /// Fetched once at construction, so the same settings instance is subscribed in
        /// OnWindowOpen and unsubscribed in OnWindowClose.
        /// </summary>
        private readonly SystemSettings _systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

        protected CameraSynchronizationPresenter(ApplicationUiServices appServices, ICameraSynchronizationView view)
            : base(appServices, view)
        {
            _viewFactory = appServices.ViewFactory;
        }

        /// <summary>
        /// Null when no project is open or the project has no camera set; callers check it before
        /// using it.
        /// </summary>
        private SyncedCameraSet SyncSet
        {
            get
            {
                return IsProjectOpen && ProjectStorageOrNull.CameraSet != null
                    ? ProjectStorageOrNull.CameraSet.SyncedCameras
                    : null;
            }
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            _systemSettings.PropertyChanged += SystemSettings_PropertyChanged;
            _masterView.EnableUi(false);
        }

        protected override void OnWindowClose()
        {
            _systemSettings.PropertyChanged -= SystemSettings_PropertyChanged;
            base.OnWindowClose();
        }

        protected override void OnProjectOpened()
        {
            if (SyncSet != null)
                SyncSet.SyncStateChanged += SyncedCameraSet_SyncStateChanged;
            if (ProjectStorageOrNull.CameraSet != null)
            {
                var syncSet = ProjectStorageOrNull.CameraSet.SyncedCameras;
                // Each synced camera is cast to IPropertyCamera to read its device info; a camera
                // that does not implement that interface would throw InvalidCastException here.
                var syncedCameraSets = syncSet.Cameras.Select(syncCam => ((IPropertyCamera)syncCam).DeviceCameraInfo).ToArray();
                _masterView.PopulateCameraIdsAndSyncFeatures(syncedCameraSets, syncSet.AvailableSyncModes);
                _masterView.CameraSyncParameters = syncSet.CurrentSyncParameters;
            }
            var anyHighSpeedCamera = ProjectStorageOrNull.CameraSet != null &&
                                     ProjectStorageOrNull.CameraSet.HighSpeedCameraCount > 0;
            _masterView.HighSpeedEnabled(anyHighSpeedCamera);
            // The UI is enabled only after the view has been filled, and then the checkbox is
            // synced to the current sync state.
            _masterView.EnableUi(true);
            UpdateUiControls();
        }

        protected override void OnProjectClosing()
        {
            if (SyncSet != null)
                SyncSet.SyncStateChanged -= SyncedCameraSet_SyncStateChanged;
            _masterView.EnableUi(false);
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);
            switch (e.TestState)
            {
                case DomainTestState.TestStarting:
                    _masterView.EnableUi(false);
                    break;
                case DomainTestState.TestStopped:
                    _masterView.EnableUi(true);
                    UpdateUiControls();
                    break;
            }
        }

        private void SyncedCameraSet_SyncStateChanged(object sender, EventArgs e)
        {
            UpdateUiControls();
        }

        private void SystemSettings_PropertyChanged(object sender, SystemSettingPropertyName args)
        {
            if (args == SystemSettingPropertyName.CameraParameters)
            {
                // Sync is re-applied only when it is already active, so a settings change never
                // turns sync on by itself.
                if (IsProjectOpen && ProjectStorageOrNull.CameraSet != null)
                    if (ProjectStorageOrNull.CameraSet.SyncedCameras.IsSyncActive)
                        TestManagerOrNull.SetCameraSynchronization(true, _masterView.CameraSyncParameters);
            }
        }

        private void UpdateUiControls()
        {
            _masterView.CameraSyncChecked = SyncSet != null && SyncSet.IsSyncActive;
        }

        public bool SetCameraSync(bool enableNotDisable, CameraSyncParameters parameters)
        {
            return TestManagerOrNull.SetCameraSynchronization(enableNotDisable, parameters);
        }

        public void RunHighSpeedCaptureTool()
        {
            if (!IsProjectOpen)
                throw new InvalidOperationException("High-speed capture tool cannot be used on closed project.");
            var cameraSet = ProjectStorageOrNull.CameraSet;
            // A missing camera set and a set with zero high-speed cameras are both rejected, which
            // is the same condition OnProjectOpened passes to HighSpeedEnabled.
            if (cameraSet == null || (cameraSet != null && cameraSet.HighSpeedCameraCount == 0))
                throw new InvalidOperationException("At least one high speed camera must be present in opened project.");
            if (ProjectStorageOrNull.IsCalibrationProject)
            {
                MessageReporter.ReportWarning(PresenterStrings.notAvailableInCalibrationProjectWarning);
                return;
            }
            // The window is parented to this panel's view by id and disposed when the modal loop
            // ends; only an OK result reports the high-speed download as complete.
            using (var newTestView = _viewFactory.CreateWindow<IHighSpeedCaptureToolView>(_masterView.Id))
            {
                var dialogResult = newTestView.ShowModal();
                if (dialogResult == EnhancedDialogResult.OK)
                    TestManagerOrNull.NotifyHighSpeedDownloadComplete();
            }
        }
    }
}
