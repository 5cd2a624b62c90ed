/*
 * Binds the synchronization panel to the digital sync box device. It shows the input frequency the
 * box detects, sets the box's MaxCameraFps from the synced cameras, and reconnects or disconnects
 * the box when the connection settings change. Opening the window subscribes to device and
 * settings events, and closing it removes them. Opening and closing a project adds and removes a
 * PropertyChanged handler on each synced camera and enables or disables the UI. A clone of the
 * last seen sync box parameters acts as the baseline, so the connection is touched only when the
 * connection parameters really differ.
 */
using System;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    public class SynchronizationBoxPresenter : MasterViewProjectLifetimeAwarePresenter<ISynchronizationBoxView> {
        private readonly DigitalSyncBox _digitalSyncBox; 
        private readonly SystemSettings _systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
        /// <summary>
        /// The first baseline is cloned from the device's own SyncParameters; after that it is
        /// refreshed from the system settings on each SyncBoxParameters change.
        /// </summary>
        private SyncBoxParameters _syncBoxParamsLastStateClone;

        protected SynchronizationBoxPresenter(ApplicationUiServices appServices, ISynchronizationBoxView view) : base(appServices, view)
        {
            _digitalSyncBox = appServices.DeviceManager.FindDeviceOfType<DigitalSyncBox>();
            _syncBoxParamsLastStateClone = (_digitalSyncBox.SyncParameters).Clone() as SyncBoxParameters;
        }

        /// <summary>
        /// Null when no project is open or the project has no camera set; every caller checks for
        /// this before use.
        /// </summary>
        private SyncedCameraSet SyncSet
        {
            get
            {
                if (!IsProjectOpen || ProjectStorageOrNull.CameraSet == null) {
                    return null;
                }
                return ProjectStorageOrNull.CameraSet.SyncedCameras;
            }
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            _digitalSyncBox.InputFrequencyDetected += DigitalSyncBox_SyncBoxEvent;
            _systemSettings.PropertyChanged += SystemSettings_PropertyChanged;

            // The frequency display is cleared until the device reports one, and the UI stays
            // disabled until a project opens.
            _masterView.SetDetectedInputSignalFreqHz(null);
            _masterView.EnableUi(false);
        }

        protected override void OnWindowClose()
        {
            _digitalSyncBox.InputFrequencyDetected -= DigitalSyncBox_SyncBoxEvent;
            _systemSettings.PropertyChanged -= SystemSettings_PropertyChanged;
            base.OnWindowClose();
        }

        protected override void OnProjectOpened() {
            if (SyncSet != null) {
                // After subscribing to every synced camera, the fps value is pushed at once, so
                // the box matches the current cameras without waiting for a change.
                SyncSet.Cameras.Cast<IPropertyCamera>().ForEach(cam => cam.PropertyChanged += SyncedCamera_PropertyChanged);
                UpdateCameraFpsForSyncBox();
            }
            _masterView.EnableUi(true);
        }

        protected override void OnProjectClosing() {
            if (SyncSet != null) {
                // Unsubscribes from the same camera set during closing, while SyncSet is still
                // available.
                SyncSet.Cameras.Cast<IPropertyCamera>().ForEach(cam => cam.PropertyChanged -= SyncedCamera_PropertyChanged);
            }
            _masterView.EnableUi(false);
        }

        private void UpdateCameraFpsForSyncBox()
        {
            double maxCameraFpsSynced = SyncSet.GetCurrentFpsOfSlowestSyncCamera();
            // The value from the camera set is written directly into the device's SyncParameters.
            _digitalSyncBox.SyncParameters.MaxCameraFps = maxCameraFpsSynced;            
        }

        private void SystemSettings_PropertyChanged(object sender, SystemSettingPropertyName args)
        {
            // Only SyncBoxParameters changes are handled; every other setting is ignored.
            switch (args) {
                case SystemSettingPropertyName.SyncBoxParameters:
                    var parameters = _systemSettings.SyncBoxParameters.ConnectionParameters;
                    // A blank or whitespace port name disconnects the box, and any other changed
                    // connection reconnects it with the new parameters. If nothing changed,
                    // neither call is made.
                    if (!parameters.Equals(_syncBoxParamsLastStateClone.ConnectionParameters)) {
                         if (!string.IsNullOrWhiteSpace(parameters.PortName)) {
                            _digitalSyncBox.Reconnect(_systemSettings.SyncBoxParameters.ConnectionParameters);
                        }
                        else {
                            _digitalSyncBox.Disconnect();
                        }
                    }
                    // The baseline is refreshed on every change, even when the connection stayed
                    // the same, so the next comparison uses the latest values.
                    _syncBoxParamsLastStateClone = (_systemSettings.SyncBoxParameters).Clone() as SyncBoxParameters;
                    break;
            }
        }

        private void DigitalSyncBox_SyncBoxEvent(object sender, DigitalSyncBoxInputFreqArgs e)
        {
            _masterView.SetDetectedInputSignalFreqHz(e.DetectedInputSignalFreqHz);
        }

        private void SyncedCamera_PropertyChanged(object sender, LiveCameraPropertyName propertyName)
        {
            // Camera events that arrive after the project is closed are ignored; among camera
            // properties, only FPS triggers an update.
            if (!IsProjectOpen) {
                return;
            }
            switch (propertyName) {
                case LiveCameraPropertyName.FPS:
                    UpdateCameraFpsForSyncBox();
                    break;
            }
        }
    }
}
