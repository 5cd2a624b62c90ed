/*
 * Presents a stitched mono scene made of several cameras. On open it copies the storage's
 * coordinate systems into a disposable list and listens for changes on the first one only. The
 * view shows the scene as calibrated only when every system has a calibration. Close detaches the
 * handler, disposes the list and clears it. Loading a calibration does nothing, and toggling
 * throws.
 */
using System.Linq;

using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Computation;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Windows
{
    public class StitchedMonoScenePresenter : MainScenePresenter
    {
        readonly IStitchedMonoSceneView _stitchedMonoSceneView;
        /// <summary>
        /// Owned by this presenter from open to close; element 0 is the primary system whose
        /// changes are watched.
        /// </summary>
        DisposableIList<CountedRef<CoordinateSystem2D>> _coordinateSystems;


        protected StitchedMonoScenePresenter(ApplicationUiServices appServices, IStitchedMonoSceneView view)
            : base(appServices, view)
        {
            _stitchedMonoSceneView = view;
        }


        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            
            var sceneStorage = (StitchedMonoSceneStorage)_sceneStorage;

            _coordinateSystems = sceneStorage.CoordinateSystems.Copy().AsDisposable();
            _coordinateSystems[0].Value.PropertyChanged += PrimaryCoordinateSystem_PropertyChanged;

            _stitchedMonoSceneView.SetCamerasCalibrated(_coordinateSystems
                .All(item => item.Value.CameraCalibration != null));
        }

        protected override void OnWindowClose()
        {
            _coordinateSystems[0].Value.PropertyChanged -= PrimaryCoordinateSystem_PropertyChanged;

            _coordinateSystems.Dispose();
            _coordinateSystems = null;
            
            base.OnWindowClose();
        }


        /// <summary>
        /// Has no body: the file path is ignored and nothing is stored.
        /// </summary>
        public override void LoadCalibration(string calibrationFilePath)
        {
        }

        public override void ToggleCalibration()
        {
            // Always throws InvalidOperationException; callers must not offer toggling for
            // stitched scenes.
            throw new System.InvalidOperationException("It is not allowed to toggle calibration of stitched cameras!");
        }


        protected override string GetWindowHeaderPrefix(string cameraName)
        {
            var cameraNameStr = cameraName != null ? string.Format("[{0}]", cameraName) : "";

            // The title always names camera 0, whichever camera's name is passed in.
            return string.Format("{0} {1}, {2} {3} {4}",
                                 PresenterStrings.monoStitchingStr,
                                 _sceneIndex,
                                 PresenterStrings.cameraStr,
                                 0,
                                 cameraNameStr);
        }
        
        
        /// <summary>
        /// Only the primary system's events trigger this, yet the check still covers all systems,
        /// so the flag is recomputed across every camera.
        /// </summary>
        void PrimaryCoordinateSystem_PropertyChanged(object sender, PerspCoordSystemPropertyName name)
        {
            if (name == PerspCoordSystemPropertyName.CameraCalibration)
            {
                _stitchedMonoSceneView.SetCamerasCalibrated(
                    _coordinateSystems.All(item => item.Value.CameraCalibration != null));
            }
        }
    }
}
