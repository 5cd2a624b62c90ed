/*
 * Presents the stereo scene setup panel: coordinate system switches, stereo camera calibration,
 * and extensometer calibration loading and unloading. On window open it casts the scene storage to
 * StereoSceneStorage, takes a counted reference to its coordinate system and subscribes to
 * calibration and coordinate-system events. It also creates the camera calibration window and
 * primes the view's controls. OnWindowClose undoes each of these steps before calling the base.
 * The property setters change the coordinate system, and its PropertyChanged event then refreshes
 * the controls.
 */
using System;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Panels
{
    public class StereoSceneSetupPanelPresenter : CameraSingleViewSceneProjectPresenter<IStereoSceneSetupPanelView>
    {
        private readonly IViewFactory _viewFactory;
        private ICameraCalibrationView _caView;
        /// <summary>
        /// Obtained in OnWindowOpen from CoordinateSystem.Copy() and disposed in OnWindowClose;
        /// every access goes through Value.
        /// </summary>
        private CountedRef<CoordinateSystem3D> _coordinateSystem3D;
        /// <summary>
        /// Just for faster and safer type casting.
        /// </summary>
        private StereoSceneStorage _stereoSceneStorage;

        protected StereoSceneSetupPanelPresenter(ApplicationUiServices appServices,
            IStereoSceneSetupPanelView view)
            : base(appServices, view)
        {
            _viewFactory = appServices.ViewFactory;
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            // The cast throws InvalidCastException if the scene storage is not a
            // StereoSceneStorage.
            _stereoSceneStorage = (StereoSceneStorage)_sceneStorage;

            _coordinateSystem3D = _stereoSceneStorage.CoordinateSystem.Copy();

            _sceneStorage.ExtensometerCalibrationChanged += SceneStorage_ExtensometerCalibrationChanged;
            _stereoSceneStorage.CameraCalibrationChanged += StereoSceneStorage_CameraCalibrationChanged;

            CoordinateSystem3D coordSys = _coordinateSystem3D.Value;
            coordSys.PropertyChanged += CoordinateSystem3D_PropertyChanged;

            View.SetStateOfControls(coordSys.IsEnabled, coordSys.IsMotionRemovalActive,
                coordSys.IsDefinedByCustomPoints);

            // One calibration window is created per open, owned by this view. CalibrateCamera only
            // shows and activates it, and OnWindowClose closes it.
            _caView = _viewFactory.CreateWindow<ICameraCalibrationView>(View.Id);

            // Both calibration indicators are primed here; afterwards the two calibration-changed
            // handlers keep them current.
            View.StereoCameraCalibrated = _stereoSceneStorage.CameraCalibration != null;
            View.SetExtensometerCalibrationActive(ProjectStorage.IsCalibrationProject,
                _sceneStorage.ExtensometerCalibration != null);
        }

        protected override void OnWindowClose()
        {
            _sceneStorage.ExtensometerCalibrationChanged -= SceneStorage_ExtensometerCalibrationChanged;
            _stereoSceneStorage.CameraCalibrationChanged -= StereoSceneStorage_CameraCalibrationChanged;

            _caView.CloseNotHide = true;
            _caView.Close();
            _caView = null;

            // The handler is removed before Dispose, while Value is still reached through the
            // counted reference.
            _coordinateSystem3D.Value.PropertyChanged -= CoordinateSystem3D_PropertyChanged;
            _coordinateSystem3D.Dispose();

            base.OnWindowClose();
        }

        public void CalibrateCamera()
        {
            // Camera calibration is refused with a warning when an AOI offset is applied, or when
            // a non-calibration project has an extensometer calibration loaded. Only otherwise is
            // the window shown.
            if (_coordinateSystem3D.Value.AoiOffsetApplied)
            {
                MessageReporter.ReportWarning(string.Format(
                    PresenterStrings.aoiModifiedWarning,
                    PresenterStrings.stereoCameraCalibrationStr));
                return;
            }

            if (!ProjectStorage.IsCalibrationProject && _sceneStorage.ExtensometerCalibration != null)
            {
                MessageReporter.ReportWarning(string.Format(
                    PresenterStrings.calibrationActiveWarning,
                    PresenterStrings.stereoCameraCalibrationStr));
                return;
            }

            _caView.Show();
            _caView.Activate();
        }

        public void CalibrateCameraForLargeObjects()
        {
            // The large-object calibration runs as a standalone modal window and is disposed once
            // it closes; its dialog result is not read here.
            using (var largeCalibForm = _viewFactory
                .CreateStandaloneWindow<IStereoCalibrationForLargeObjectView>(View.Id))
            {
                largeCalibForm.ShowModal();
            }
        }

        public bool EnableCoordinateSystem
        {
            set
            {
                if (value)
                {
                    _coordinateSystem3D.Value.ActivateCoordinateSystem();
                }
                else
                {
                    _coordinateSystem3D.Value.DeactivateCoordinateSystem();
                }
                // IsEnabled is assigned after the activate or deactivate call, for both true and
                // false.
                _coordinateSystem3D.Value.IsEnabled = value;
            }
        }

        public bool MotionRemoval
        {
            set
            {
                _coordinateSystem3D.Value.IsMotionRemovalActive = value;
            }
        }

        public bool DetectCoordSystemFromCalibrationGrid()
        {
            // Returns false with no message when the grid parameters are not confirmed. A
            // detection success is reported silently, while a failure produces a visible info
            // message.
            if (!ProjectManager.AskForCalibrationGridParameters(View.Id))
                return false;

            if (_coordinateSystem3D.Value.DetectFromCalibrationGrid())
            {
                MessageReporter.ReportInfoSilent(PresenterStrings.calibrationGridDetectionSuccessInfo);
                return true;
            }

            MessageReporter.ReportInfo(PresenterStrings.calibrationGridDetectionFailureInfo);
            return false;
        }

        public void LoadCalibrationFile(string filePath)
        {
            try
            {
                // Any exception is reported as an error and skips the success message. The view's
                // calibration flag is refreshed by the ExtensometerCalibrationChanged handler
                // rather than here.
                _sceneStorage.LoadExtensometerCalibration(filePath);
            }
            catch (Exception ex)
            {
                MessageReporter.ReportError(string.Format(
                    PresenterStrings.failedToLoadExtensometerCalibrationError, filePath), ex);
                return;
            }

            MessageReporter.ReportInfoSilent(string.Format(
                PresenterStrings.extensometerCalibrationLoadedInfo, filePath));
        }

        public void UnloadCalibration()
        {
            // Result waits for the answer; only an explicit No keeps the calibration, and any
            // other result clears it.
            if (MessageReporter.AskYesNoQuestion(PresenterStrings.unloadCalibrationQuestion, false).Result
                == EnhancedDialogResult.No)
            {
                return;
            }

            _sceneStorage.ClearExtensometerCalibration();
        }

        private void SceneStorage_ExtensometerCalibrationChanged(object sender, EventArgs e)
        {
            View.SetExtensometerCalibrationActive(ProjectStorage.IsCalibrationProject,
                _sceneStorage.ExtensometerCalibration != null);
        }

        private void StereoSceneStorage_CameraCalibrationChanged(object sender, EventArgs e)
        {
            View.StereoCameraCalibrated = _stereoSceneStorage.CameraCalibration != null;
        }

        private void CoordinateSystem3D_PropertyChanged(object sender, CoordSystem3DPropertyName name)
        {
            // Only IsEnabled and IsMotionRemovalActive notifications refresh the controls,
            // although IsDefinedByCustomPoints is passed along with them.
            if (name == CoordSystem3DPropertyName.IsEnabled || name == CoordSystem3DPropertyName.IsMotionRemovalActive)
            {
                CoordinateSystem3D coordSys = _coordinateSystem3D.Value;
                View.SetStateOfControls(coordSys.IsEnabled, coordSys.IsMotionRemovalActive,
                    coordSys.IsDefinedByCustomPoints);
            }
        }
    }
}
