/*
 * Presents a single-camera scene and its camera calibration. On open it casts the scene storage to
 * mono storage, takes a counted copy of its coordinate system, listens for property changes and
 * shows whether a calibration exists and is active. On close it detaches the handler and disposes
 * the copy. Loading a calibration file or toggling the active flag first asks the distortions
 * question when the coordinate system is user defined, and a "no" answer cancels the action.
 */
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Windows
{
    public class MonoScenePresenter : MainScenePresenter
    {
        readonly IMonoSceneView _monoSceneView;
        /// <summary>
        /// Created in OnWindowOpen and disposed in OnWindowClose; it is null until the window first
        /// opens, so a close must follow an open.
        /// </summary>
        CountedRef<CoordinateSystem2D> _coordinateSystem;
        MonoSceneStorage _monoSceneStorage;


        protected MonoScenePresenter(ApplicationUiServices appServices, IMonoSceneView view)
            : base(appServices, view)
        {
            _monoSceneView = view;
        }


        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            
            // A scene storage of any other type makes this cast throw InvalidCastException.
            _monoSceneStorage  = (MonoSceneStorage)_sceneStorage;

            _coordinateSystem = _monoSceneStorage.CoordinateSystem.Copy();
            _coordinateSystem.Value.PropertyChanged += CoordinateSystem_PropertyChanged;
            
            _monoSceneView.SetCameraCalibrationStatus(_coordinateSystem.Value.CameraCalibration != null,
                                                      _coordinateSystem.Value.CameraCalibrationActive);
        }

        protected override void OnWindowClose()
        {
            _coordinateSystem.Value.PropertyChanged -= CoordinateSystem_PropertyChanged;

            _coordinateSystem.Dispose();
            
            base.OnWindowClose();
        }


        public override void LoadCalibration(string calibrationFilePath)
        {
            var settings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            
            // The user-defined check reads the storage's coordinate system, while
            // ToggleCalibration reads the local copy. The dialog can be skipped through the
            // DoNotShowApplyCameraCalibrationDialog debugging setting.
            if (_monoSceneStorage.CoordinateSystem.Value.UserDefined)
            {
                if (!MessageReporter.ShowYesNoDialogIfNecessary(PresenterStrings.modifyDistortionsQuestion, 
                                                                settings.DebuggingParameters, 
                                                                pars => pars.DoNotShowApplyCameraCalibrationDialog))
                {
                    return;
                }
            }

            // The false argument here differs from the true used for stereo scenes. A null result
            // leaves the stored calibration unchanged.
            var calibration = ProjectManager.LoadCameraCalibration(calibrationFilePath, false);

            if (calibration != null)
            {
                _monoSceneStorage.CoordinateSystem.Value.CameraCalibration = (MonoCameraCalibration)calibration;
                // The calibration is written to the storage's own system, not the local copy, then
                // saved.
                _monoSceneStorage.SaveCameraCalibrationIfAny(cameraIndex: 0);
            }
        }

        public override void ToggleCalibration()
        {
            var settings = SettingsLocator.Instance.GetSettings<SystemSettings>();

            // The || short-circuits, so no dialog appears when the system is not user defined;
            // otherwise the flag flips only if the answer is yes.
            if (!_coordinateSystem.Value.UserDefined ||
                MessageReporter.ShowYesNoDialogIfNecessary(PresenterStrings.modifyDistortionsQuestion,
                                                           settings.DebuggingParameters,
                                                           pars => pars.DoNotShowApplyCameraCalibrationDialog))
            {
                var csys = _coordinateSystem.Value;
                csys.CameraCalibrationActive = !csys.CameraCalibrationActive;
            }
        }


        protected override string GetWindowHeaderPrefix(string cameraName)
        {
            // The bracketed camera name is omitted when it is null, which leaves a trailing space
            // after the scene index.
            var cameraNameStr = cameraName != null ? string.Format("[{0}]", cameraName) : "";

            return string.Format("{0} {1} {2}",
                                 PresenterStrings.monoCameraStr,
                                 _sceneIndex,
                                 cameraNameStr);
        }


        /// <summary>
        /// Only CameraCalibration changes refresh the view; every other property name is ignored
        /// here.
        /// </summary>
        private void CoordinateSystem_PropertyChanged(object sender, PerspCoordSystemPropertyName name)
        {
            // Raised both for the active flag and for a new calibration; the local copy refers to
            // the storage's system, so a calibration set by LoadCalibration passes through here.
            if (name == PerspCoordSystemPropertyName.CameraCalibration)
            {
                _monoSceneView.SetCameraCalibrationStatus(_coordinateSystem.Value.CameraCalibration != null, 
                                                          _coordinateSystem.Value.CameraCalibrationActive); 
            }
        }
    }
}
