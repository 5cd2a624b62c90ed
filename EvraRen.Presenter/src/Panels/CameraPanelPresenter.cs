/*
 * Connects the camera panel view to the scene's live camera. It pushes camera properties and
 * control enablement into the view, sends shutter, gain, FPS and high SNR edits back to the
 * camera, and drives the automatic shutter from incoming frames. Opening the window subscribes to
 * camera start/stop, camera property, shown-frame and camera sync events, and closing unsubscribes
 * them when a scene camera exists. Each of these events ends in a refresh of property values or
 * control states. The auto exposure computer is shared under one lock by the auto shutter setter,
 * the property refresh and the frame handler.
 */
using System.Drawing;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Domain.Cameras.Tools;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.HwDevices.UsbRelay;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.TestWorkflow;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Panels
{
    public class CameraPanelPresenter : SingleViewSceneProjectPresenter<ICameraPanelView>
    {
        /// <summary>
        /// Set when a test or recomputation starts and cleared when either stops. It turns off the
        /// AOI size and position controls and is passed to the view when control enablement is set.
        /// </summary>
        private bool _isTestRunning;

        /// <summary>
        /// Guards the creation, replacement and use of the auto exposure computer, which the auto
        /// shutter setter, the property refresh and the frame handler all touch.
        /// </summary>
        private readonly object _autoShutterLock = new object();
        /// <summary>
        /// Null while auto shutter is off. When it is built, the camera's shutter minimum and
        /// maximum become its bounds.
        /// </summary>
        private AutoExposureComputer _autoExposureComputer;

        protected CameraPanelPresenter(ApplicationUiServices appServices, ICameraPanelView view)
            : base(appServices, view)
        { }

        // PROTECTED

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            // The UI starts disabled and is re-enabled below only once a scene camera is found. A
            // panel without a camera stays inert, while the light toggle still reflects whether
            // the relay is open.
            View.EnableUi(false);

            var relay = _appUiServices.DeviceManager.FindDeviceOfType<UsbRelay>();
            View.EnableTurningLightsOnOff(relay.IsOpen);

            // Without a scene camera no events are subscribed, which is why OnWindowClose guards
            // its unsubscription with the same null check.
            if (SceneCameraOrNull == null)
                return;

            View.EnableUi(true);

            SceneCameraOrNull.StartingOrStopping += SceneCamera_StartingOrStopping;
            SceneCameraOrNull.PropertyChanged += SceneCamera_PropertyChanged;
            ShownFramesManager.ShownFrames += ShownFramesManager_ShownFrames;
            ProjectStorage.CameraSet.SyncedCameras.SyncStateChanged += SyncedCameras_SyncStateChanged;

            // Properties are loaded before control states. This refresh also builds the exposure
            // computer if auto shutter was stored as enabled.
            UpdateAllCameraProperties();
            UpdateUIControlsIfLiveCameraExists();
        }

        protected override void OnWindowClose()
        {
            if (SceneCameraOrNull != null)
            {
                View.EnableUi(false);

                SceneCameraOrNull.StartingOrStopping -= SceneCamera_StartingOrStopping;
                SceneCameraOrNull.PropertyChanged -= SceneCamera_PropertyChanged;
                ShownFramesManager.ShownFrames -= ShownFramesManager_ShownFrames;
                ProjectStorage.CameraSet.SyncedCameras.SyncStateChanged -= SyncedCameras_SyncStateChanged;
            }

            base.OnWindowClose();
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);
            // A test or recompute start marks the panel busy and a stop clears the flag. Other
            // states leave the flag as it was, but the controls are refreshed in every case.
            switch (e.TestState)
            {
            case DomainTestState.TestStarting:
            case DomainTestState.RecomputeStarting:
                _isTestRunning = true;
                break;

            case DomainTestState.TestStopped:
            case DomainTestState.RecomputeStopped:
                _isTestRunning = false;
                break;
            }

            UpdateUIControlsIfLiveCameraExists();
        }

        protected override void OnApplicationStateChanging(UiTestManager.WorkflowState state)
        {
            base.OnApplicationStateChanging(state);

            // Playback and video saving stop the cameras and disable the UI. When they end, the UI
            // comes back only if a scene camera exists.
            switch (state)
            {
            case UiTestManager.WorkflowState.PlayerStarting:
            case UiTestManager.WorkflowState.SaveVideoStarting:
                StopCamera();
                View.EnableUi(false);
                break;

            case UiTestManager.WorkflowState.PlayerStopped:
            case UiTestManager.WorkflowState.SaveVideoStopped:
                View.EnableUi(SceneCameraOrNull != null);
                break;
            }
        }

        // PRIVATE

        private CameraPropertiesDTO GetCameraProperties()
        {
            // A feature missing from the open camera's supported set is reported as a
            // default-constructed value instead of being read from the camera, so the view gets an
            // empty value and range for it.
            CameraSupportedFeature features = SceneCameraOrNull.SupportedFeaturesWhenOpen;

            return new CameraPropertiesDTO
            {
                ShutterMs = features.HasFlag(CameraSupportedFeature.ShutterMs) ? SceneCameraOrNull.ShutterMs : new DecimalValueAndRange(),
                GainISO = features.HasFlag(CameraSupportedFeature.GainISO) ? SceneCameraOrNull.GainISO : new DecimalValueAndRange(),
                FPS = features.HasFlag(CameraSupportedFeature.FPS) ? SceneCameraOrNull.FPS : new DecimalValueAndRange(),
                HighSNR = features.HasFlag(CameraSupportedFeature.HighSNR) ? SceneCameraOrNull.HighSNR : new DecimalValueAndRangeItems(),
                AOI = SceneCameraOrNull.AOI,
                MaxSize = SceneCameraOrNull.MaxFrameSize,
                IsHighSpeed = SceneCameraOrNull.Cameras.Any(item => item is IHighSpeedCamera),
            };
        }

        private void UpdateAllCameraProperties()
        {
            if (SceneCameraOrNull == null)
                return;

            var cameraProperties = GetCameraProperties();

            // Builds the computer lazily when auto shutter is stored as on but none exists yet,
            // for example on window open. An existing computer is kept, so a later change of the
            // shutter range does not rebuild it here.
            if (AutoShutterEnabled && _autoExposureComputer == null)
            {
                lock (_autoShutterLock)
                {
                    _autoExposureComputer = new AutoExposureComputer(
                        (double) cameraProperties.ShutterMs.Minimum,
                        (double) cameraProperties.ShutterMs.Maximum);
                }
            }

            View.SetCameraProperties(cameraProperties);
        }

        private void UpdateUIControlsIfLiveCameraExists()
        {
            if (SceneCameraOrNull == null)
                return;

            // If camera is running, show the current supported running properties,
            // and make sure that "fps" is among them.
            CameraSupportedFeature supportedFeatures = SceneCameraOrNull.IsRunning ? SceneCameraOrNull.SupportedFeaturesWhenRunning : SceneCameraOrNull.SupportedFeaturesWhenOpen;

            // While the camera runs, its running feature set is used, but FPS is added back if the
            // open camera supports it. Example: the running set lacks FPS and the open set has it,
            // so the result includes FPS.
            if (SceneCameraOrNull.IsRunning && SceneCameraOrNull.SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.FPS))
                supportedFeatures |= CameraSupportedFeature.FPS;

            // AOI controls follow the open-camera features and are off during any test or
            // recompute, whether or not the camera is running.
            bool aoiSizeSupported = !_isTestRunning && SceneCameraOrNull.SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.AoiSize);
            bool aoiPositionSupported = !_isTestRunning && SceneCameraOrNull.SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.AoiPosition);

            View.RunCameraButtonChecked = SceneCameraOrNull.IsRunning;
            View.EnableDisableCameraControls(
                supportedFeatures, 
                SceneCameraOrNull.IsRunning, 
                _isTestRunning, 
                AutoShutterEnabled,
                aoiSizeSupported,
                aoiPositionSupported);
        }

        /// <summary>
        /// Each setter sends a new value object with only Value set. The range fields keep their
        /// defaults.
        /// </summary>
        public decimal ShutterMs
        {
            set { SceneCameraOrNull.ShutterMs = new DecimalValueAndRange { Value = value }; }
        }

        public decimal GainISO
        {
            set { SceneCameraOrNull.GainISO = new DecimalValueAndRange { Value = value }; }
        }

        public decimal HighSNR
        {
            set { SceneCameraOrNull.HighSNR = new DecimalValueAndRangeItems { Value = value }; }
        }

        public decimal FPS
        {
            set { SceneCameraOrNull.FPS = new DecimalValueAndRange { Value = value }; }
        }

        /// <summary>
        /// Stored in the camera storage's UI parameters rather than in a field. Turning it on
        /// builds a fresh computer from the current shutter minimum and maximum, which drops any
        /// earlier computer. Turning it off clears the computer, so arriving frames stop adjusting
        /// the shutter.
        /// </summary>
        public bool AutoShutterEnabled
        {
            get { return GetCameraStorage(View).UIParameters.AutoShutterEnabled; }
            set
            {
                // Update in live story
                var storage = GetCameraStorage(View);
                // The parameters are replaced with the value EnableAutoShutter returns, not edited
                // in place.
                storage.UIParameters = storage.UIParameters.EnableAutoShutter(value);

                // Prepare Auto Exposure computer
                CameraPropertiesDTO cameraProperties = GetCameraProperties();
                lock (_autoShutterLock)
                {
                    if (value)
                    {
                        _autoExposureComputer = new AutoExposureComputer(
                            (double) cameraProperties.ShutterMs.Minimum,
                            (double) cameraProperties.ShutterMs.Maximum);
                    }
                    else
                    {
                        _autoExposureComputer = null;
                    }
                }
            }
        }

        public void ShowConfigDialog()
        {
            SceneCameraOrNull.ShowConfigDialog();
        }

        public void StartCamera()
        {
            // Goes through the test manager's all-cameras call rather than acting on this panel's
            // scene camera alone.
            TestManager.StartAllCameras();
        }

        public void StopCamera()
        {
            TestManager.StopAllCameras();
        }

        public void TurnLightsOnOff()
        {
            var relay = _appUiServices.DeviceManager.FindDeviceOfType<IUsbRelay>();

            // Toggles the lights by reading one combined state for all outputs and writing its
            // inverse to every output; when the state reads true, all outputs are set false.
            // Nothing happens if the relay is not open.
            if (relay.IsOpen)
            {
                bool lightOn = relay.GetStateOfAllOutputs();
                relay.SetStateToAllOutputs(!lightOn);
            }
        }

        // EVENTS

        private void SceneCamera_StartingOrStopping(object sender, System.EventArgs e)
        {
            UpdateUIControlsIfLiveCameraExists();
        }

        private void SceneCamera_PropertyChanged(object sender, LiveCameraPropertyName name)
        {
            UpdateAllCameraProperties();
        }

        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
        {
            // Live camera frames carry their info directly. For computed frame data the info is
            // looked up from stored measured data by frame index. Other event types are ignored.
            switch (e.EventType)
            {
            case ShownFramesEventType.CameraFramesArrived:
                UpdateAutoExposure(e.InfoOrNull, e.Frames);
                break;

            case ShownFramesEventType.FrameDataComputed:
                var shownData = ProjectStorage.FrameStorage.GetMeasuredData(e.FrameIndexOrNegative);
                UpdateAutoExposure(shownData.FrameInfo, e.Frames);
                break;
            }
        }

        private void UpdateAutoExposure(CameraFrameInfo info, System.Collections.Generic.IReadOnlyList<CountedRef<CameraFrameData>> multiData)
        {
            var sceneCamera = SceneCameraOrNull;

            // The camera is read once into a local so the null check and the final shutter write
            // use the same instance. No adjustment is made during recomputation.
            if (sceneCamera == null || TestManager.RecomputationRunning)
                return;

            // The frame list holds one entry per camera, and this panel's index selects its own
            // frame. A null list or a null entry leaves data null, so no exposure is computed.
            int idx = GetCameraIndex(View);

            CameraFrameData data = (multiData != null) && multiData[idx] != null ? multiData[idx].Value : null;

            // No region of interest is passed to the computer.
            Rectangle? roi = null;

            double? exposure = null;

            lock (_autoShutterLock)
            {
                if (data != null && _autoExposureComputer != null)
                {
                    CameraPropertiesDTO cameraProperties = GetCameraProperties();
                    // Frame time in seconds since DateTime.MinValue; a timestamp 90 minutes after
                    // MinValue gives 5400.0.
                    double elapsedSec = (info.DateTime - System.DateTime.MinValue).TotalMilliseconds / 1000.0;
                    // The current shutter value is read from the camera again for each frame.
                    exposure = _autoExposureComputer.ComputeNewExposure(elapsedSec, data, roi, (double) cameraProperties.ShutterMs.Value);
                }
            }

            // The new shutter is applied outside the lock, converted back to decimal.
            if (exposure.HasValue)
            {
                sceneCamera.ShutterMs = new DecimalValueAndRange { Value = (decimal) exposure.Value };
            }
        }

        /// Handler for sync state change event
        private void SyncedCameras_SyncStateChanged(object sender, System.EventArgs e)
        {
            // A sync change can alter both which controls apply and the property values, so both
            // refreshes run.
            UpdateUIControlsIfLiveCameraExists();
            UpdateAllCameraProperties();
        }
    }
}
