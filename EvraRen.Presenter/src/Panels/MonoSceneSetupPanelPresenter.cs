/*
 * Drives the setup panel of a mono scene. On open it requires the scene storage to be an
 * IMonoStorage, takes a disposable copy of its coordinate systems and subscribes to the first
 * system's property changes and to the scene's extensometer calibration changes, pushing both
 * states to the view. The coordinate system and camera calibration actions open child windows
 * lazily, but first refuse with a warning when any system has an AOI applied or, outside a
 * calibration project, an extensometer calibration is loaded. On close it unsubscribes, disposes
 * the copy and closes any child windows.
 */
using System;
using System.Linq;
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
    public class MonoSceneSetupPanelPresenter : CameraSingleViewSceneProjectPresenter<IMonoSceneSetupPanelView>
    {

        #region Members

        private readonly IViewFactory _viewFactory;
        /// <summary>
        /// Child windows are created on first request and reused until the panel closes.
        /// </summary>
        private ICameraCalibrationView _caView;
        /// <summary>
        /// Exists only between OnWindowOpen and OnWindowClose. Element 0 is the primary system
        /// whose events drive the view, so the list must be non-empty.
        /// </summary>
        private DisposableIList<CountedRef<CoordinateSystem2D>> _coordinateSystems;
        private ICoordinateSystemView _csView;

        #endregion Members

        #region Constructors

        protected MonoSceneSetupPanelPresenter(ApplicationUiServices appServices, IMonoSceneSetupPanelView view)
            : base(appServices, view)
        {
            _viewFactory = appServices.ViewFactory;
        }

        #endregion Constructors



        #region Methods

        #region WindowPresenter overrides

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            // Any other storage kind stops the open with an exception, before any copy or
            // subscription is made.
            IMonoStorage monoStorage = _sceneStorage as IMonoStorage;
            if (monoStorage == null)
            {
                throw new InvalidOperationException("Coordinates panel can only be assigned to a mono scene!");
            }

            _coordinateSystems = monoStorage.CoordinateSystems.Copy().AsDisposable();
            // Only the primary system is subscribed, so property changes on the other systems do
            // not reach this presenter.
            _coordinateSystems[0].Value.PropertyChanged += PrimaryCoordinateSystem_PropertyChanged;

            _sceneStorage.ExtensometerCalibrationChanged += SceneStorage_ExtensometerCalibrationChanged;

            // Calls the handler directly so the view shows the current state before any real
            // change event arrives.
            UpdateAllCoordinateSystemStates();
            View.SetExtensometerCalibrationActive(ProjectStorage.IsCalibrationProject, _sceneStorage.ExtensometerCalibration != null);
        }

        protected override void OnWindowClose()
        {
            // Unsubscribes from the same element 0 that OnWindowOpen subscribed to, and does so
            // before the list is disposed.
            _coordinateSystems[0].Value.PropertyChanged -= PrimaryCoordinateSystem_PropertyChanged;
            _coordinateSystems.Dispose();

            _sceneStorage.ExtensometerCalibrationChanged -= SceneStorage_ExtensometerCalibrationChanged;

            if (_csView != null)
            {
                // CloseNotHide is set before Close. Clearing the reference means a later Define
                // call would create a new window.
                _csView.CloseNotHide = true;
                _csView.Close();
                _csView = null;
            }

            if (_caView != null)
            {
                _caView.CloseNotHide = true;
                _caView.Close();
                _caView = null;
            }

            // Base cleanup runs last, the reverse of OnWindowOpen, where base setup runs first.
            base.OnWindowClose();
        }

        #endregion WindowPresenter overrides

        #region IMonoSceneSetupPanelPresenter

        public bool DistortionsShown
        {
            set
            {
                // Applies the value to every copied system. The view is updated only through the
                // primary system's DistortionsMapShown event, if that system raises one.
                _coordinateSystems.ForEach(item => item.Value.DistortionsMapShown = value);
            }
        }

        public void DefineCoordinateSystem()
        {
            // The AOI warning is checked before the calibration warning, so only one message is
            // shown. Cancelling the grid parameters dialog aborts silently.
            if (_coordinateSystems.Any(item => item.Value.AoiApplied))
            {
                MessageReporter.ReportWarning(string.Format(PresenterStrings.aoiModifiedWarning, PresenterStrings.coordinateSystemStr), true);
                return;
            }

            if (!ProjectStorage.IsCalibrationProject && _sceneStorage.ExtensometerCalibration != null)
            {
                MessageReporter.ReportWarning(string.Format(PresenterStrings.calibrationActiveWarning, PresenterStrings.coordinateSystemStr), true);
                return;
            }

            if (!ProjectManager.AskForCalibrationGridParameters(View.Id))
            {
                return;
            }

            // Repeated calls reuse the existing window and only show and activate it again.
            if (_csView == null)
            {
                _csView = _viewFactory.CreateWindow<ICoordinateSystemView>(View.Id);
            }

            _csView.Show();
            _csView.Activate();
        }

        public void DefineCameraCalibration()
        {
            // Same guards as DefineCoordinateSystem, but no grid parameters dialog is requested.
            if (_coordinateSystems.Any(item => item.Value.AoiApplied))
            {
                MessageReporter.ReportWarning(string.Format(PresenterStrings.aoiModifiedWarning, PresenterStrings.cameraCalibrationStr), true);
                return;
            }

            if (!ProjectStorage.IsCalibrationProject && _sceneStorage.ExtensometerCalibration != null)
            {
                MessageReporter.ReportWarning(string.Format(PresenterStrings.calibrationActiveWarning, PresenterStrings.cameraCalibrationStr), true);
                return;
            }

            if (_caView == null)
            {
                _caView = _viewFactory.CreateWindow<ICameraCalibrationView>(View.Id);
            }

            _caView.Show();
            _caView.Activate();
        }

        public void LoadCalibrationFile(string filePath)
        {
            try
            {
                // Any exception from loading is reported as an error with the file path, and the
                // success info is skipped.
                _sceneStorage.LoadExtensometerCalibration(filePath);

            }
            catch (Exception exc)
            {
                MessageReporter.ReportError(string.Format(PresenterStrings.failedToLoadExtensometerCalibrationError, filePath), exc);
                return;
            }

            MessageReporter.ReportInfoSilent(string.Format(PresenterStrings.extensometerCalibrationLoadedInfo, filePath), true);

        }

        public void UnloadCalibration()
        {
            var resp = MessageReporter.AskYesNoQuestion(PresenterStrings.unloadCalibrationQuestion, false);
            // Only an explicit No aborts; any other answer clears the calibration.
            if (resp.Result == EnhancedDialogResult.No)
            {
                return;
            }

            _sceneStorage.ClearExtensometerCalibration();
        }

        #endregion IMonoSceneSetupPanelPresenter

        #region CoordinateSystem handlers

        private void UpdateAllCoordinateSystemStates()
        {
            // The primary system is passed as sender. The calibration status is pushed first, then
            // the distortions map flag.
            PrimaryCoordinateSystem_PropertyChanged(_coordinateSystems[0], PerspCoordSystemPropertyName.CameraCalibration);
            PrimaryCoordinateSystem_PropertyChanged(_coordinateSystems[0], PerspCoordSystemPropertyName.DistortionsMapShown);
        }

        private void PrimaryCoordinateSystem_PropertyChanged(object sender, PerspCoordSystemPropertyName name)
        {
            switch (name)
            {
                case PerspCoordSystemPropertyName.DistortionsMapShown:

                    View.DistortionsMapShown = _coordinateSystems[0].Value.DistortionsMapShown;
                    break;


                case PerspCoordSystemPropertyName.CameraCalibration:

                    // The first argument is true only if every system has a calibration. For
                    // example, with two systems where the second lacks one, it is false. The
                    // active flag comes from the primary system alone.
                    View.SetCameraCalibrationStatus(_coordinateSystems.All(item => item.Value.CameraCalibration != null),
                                                    _coordinateSystems[0].Value.CameraCalibrationActive);
                    break;

                // Other property names do not affect this panel.
                default:
                    break;
            }
        }

        #endregion CoordinateSystem handlers

        private void SceneStorage_ExtensometerCalibrationChanged(object sender, EventArgs e)
        {
            // Uses the same computation as OnWindowOpen, so the view matches whether the
            // calibration was loaded, cleared or changed elsewhere.
            View.SetExtensometerCalibrationActive(ProjectStorage.IsCalibrationProject, _sceneStorage.ExtensometerCalibration != null);
        }

        #endregion Methods
    }
}
