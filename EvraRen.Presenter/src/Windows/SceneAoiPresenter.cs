/*
 * Manages area-of-interest selection for a scene and keeps one rectangle per camera storage in
 * _AOIs. ActivateAoiSelection may reinitialize the project after asking the user, clears
 * non-calibration reference data, resets every rectangle to the full sensor and restarts the
 * cameras with that AOI. While selection is active, UpdateCameraAoiSize and UpdateCameraAoi edit
 * the rectangles. RefreshAoiInUi mirrors them to the camera panel, the canvases and the main scene
 * view. ApplyAoiSelection runs directly or when a test stops or starts; it writes each rectangle
 * to its camera, resets the calibration probe, stores the rectangles in scene storage and ends
 * selection mode. The mono, stereo and stitched subclasses differ only in the scene view type they
 * pass to the base constructor.
 */
using System;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Cameras.Devices;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Windows.Views;
using JetBrains.Annotations;

namespace EvraRen.Presenter.Windows
{
    public class SceneAoiPresenter : SceneProjectPresenter<IGLCanvasWithToolsView>
    {
        #region ctor

        /// <summary>
        /// Its selection button state and AOI size display are kept in sync by RefreshAoiInUi.
        /// </summary>
        private readonly ICameraPanelView _cameraPanelView;
        /// <summary>
        /// Its reference data entry is disabled while selection is active.
        /// </summary>
        private readonly IMainSceneView _mainSceneView;

        protected SceneAoiPresenter([NotNull] ApplicationUiServices appServices,
                                     [NotNull] ICameraPanelView cameraPanelView,
                                     [NotNull] IMainSceneView mainSceneView,
                                     [NotNull] IGLCanvasWithToolsView[] canvasViews)
            : base(appServices, canvasViews)
        {
            _cameraPanelView = cameraPanelView;
            _mainSceneView = mainSceneView;
        }

        #endregion

        /// <summary>
        /// Allocated in OnWindowOpen with one entry per camera storage; entry i goes to camera i in
        /// ApplyAoiSelection and to view i in RefreshAoiInUi.
        /// </summary>
        private Rectangle[] _AOIs = null;
        /// <summary>
        /// True from ActivateAoiSelection until ApplyAoiSelection succeeds; both UpdateCameraAoi
        /// overloads and UpdateCameraAoiSize throw while it is false.
        /// </summary>
        private bool _isAoiSelectionActive;
        /// <summary>
        /// When true, UpdateCameraAoi copies any camera's new rectangle to every camera instead of
        /// moving only that one.
        /// </summary>
        private bool _isAoiSelectionCentered;

        private ReferenceTrackedData RefDataPx
        {
            // Always reads the first camera storage's reference data.
            get { return _sceneStorage.CameraStorages[0].ReferenceData; }
        }


        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            var storagesCount = _sceneStorage.CameraStorages.Count;
            // The new rectangles are empty, so the following refresh leaves the camera panel's
            // size unchanged.
            _AOIs = new Rectangle[storagesCount];

            // init AOI
            RefreshAoiInUi(false);
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            // A pending selection is committed whenever a test stops or starts; ApplyAoiSelection
            // returns at once if none is active.
            if (e.TestState == DomainTestState.TestStopped || e.TestState == DomainTestState.TestStarting)
            {
                ApplyAoiSelection();
            }
        }

        public void ActivateAoiSelection(bool centeredAoi)
        {
            if (_isAoiSelectionActive)
                return; // nothing to do

            // The user is asked when the project holds data, or, in a non-calibration project,
            // when reference data exists; No unchecks the panel button and leaves selection off.
            if (!ProjectStorage.IsEmpty || (!ProjectStorage.IsCalibrationProject && !RefDataPx.IsEmpty))
            {
                if (ActivateAoiAskQuestion() == EnhancedDialogResult.Yes)
                {
                    ProjectStorage.ReInitialize();
                }
                else
                {
                    _cameraPanelView.AoiSelectionActiveButtonChecked = false;
                    return;
                }
            }

            // Remove probe because workspace will be completely changed
            if (!ProjectStorage.IsCalibrationProject && !RefDataPx.IsEmpty)
            {
                RefDataPx.RemoveEverything();
            }

            _isAoiSelectionActive = true;
            _isAoiSelectionCentered = centeredAoi;

            // by default to full size
            var aoi = new Rectangle(new Point(0, 0), SceneCameraOrNull.MaxFrameSize);
            // Index 0 takes the copy-to-all path, so every entry gets the full-sensor rectangle;
            // the canvas is not refreshed here.
            UpdateCameraAoi(0, aoi, false);
            _sceneStorage.SetAoi(_AOIs);

            // the best way to force camera to pick up AOI changes is to reset all measurements
            TestManager.StopAllCameras();
            SceneCameraOrNull.AOI = aoi; // sets the AOI of all camera sensors simultaneously, including the global DefaultAOI
            TestManager.StartAllCameras();
        }

        public void UpdateCameraAoiSize(Size aoiFrameSize)
        {
            if (!_isAoiSelectionActive)
            {
                throw new ApplicationException("Cannot update AOI as it has not been activated.");
            }

            var camSensorSize = SceneCameraOrNull.MaxFrameSize;
            for (int i = 0; i < _AOIs.Length; i++)
            {
                _AOIs[i].Size = aoiFrameSize;
                // Every rectangle receives the same size and then has its location adjusted
                // against the sensor size.
                _AOIs[i] = _AOIs[i].CreateWithAdjustedLocation(camSensorSize);
            }

            RefreshAoiInUi(true);
        }

        public void UpdateCameraAoi(int camStorageId, Rectangle newCamAoi)
        {
            UpdateCameraAoi(camStorageId, newCamAoi, true);
        }

        private void UpdateCameraAoi(int camStorageId, Rectangle newCamAoi, bool refreshCanvas)
        {
            if (!_isAoiSelectionActive)
            {
                throw new ApplicationException("Cannot update AOI as it has not been activated.");
            }

            var camSensorSize = SceneCameraOrNull.MaxFrameSize;
            // Storage 0 or centered mode: the adjusted rectangle replaces every entry, so all
            // cameras share one AOI.
            if (camStorageId == 0 || _isAoiSelectionCentered)
            {
                for (int i = 0; i < _AOIs.Length; i++)
                {
                    _AOIs[i] = newCamAoi.CreateWithAdjustedSize(camSensorSize);
                }
            }
            else
            {
                // Other cameras can only be moved, not resized. If the previous AOI is X=100,
                // W=200 and the new one is X=100, W=150 (right edge dragged in), X becomes
                // 100-(200-150)=50 and W goes back to 200, so the right edge follows the drag.
                var prevActiveAoi = _AOIs[camStorageId];
                if (newCamAoi.X == prevActiveAoi.X)
                {
                    newCamAoi.X -= prevActiveAoi.Width - newCamAoi.Width;
                }
                if (newCamAoi.Y == prevActiveAoi.Y)
                {
                    newCamAoi.Y -= prevActiveAoi.Height - newCamAoi.Height;
                }
                newCamAoi.Width = prevActiveAoi.Width;
                newCamAoi.Height = prevActiveAoi.Height;
                _AOIs[camStorageId] = newCamAoi.CreateWithAdjustedLocation(camSensorSize);
            }

            RefreshAoiInUi(refreshCanvas);
        }

        public void ApplyAoiSelection()
        {
            if (!_isAoiSelectionActive)
                return; // nothing to do

            // If the coordinate system falls outside the rectangles, the user is asked (or not,
            // per the debugging setting); a refusal keeps selection active and the panel button
            // checked.
            if (!_sceneStorage.IsCoordinateSystemInAoi(_AOIs))
            {
                var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
                if (!MessageReporter.ShowYesNoDialogIfNecessary(PresenterStrings.coordSystemOutsideAoiQuestion,
                     systemSettings.DebuggingParameters, dp => dp.DoNotShowCoordinateSystemOutsideAoiDialog))
                {
                    _cameraPanelView.AoiSelectionActiveButtonChecked = true;
                    return;
                }
            }

            // Cameras stay stopped while each sensor AOI is written and are restarted only after
            // scene storage and the UI are updated.
            TestManager.StopAllCameras();

            // update sensor AOI
            for (int i = 0; i < _AOIs.Length; i++)
            {
                SceneCameraOrNull.Cameras[i].AOI = _AOIs[i];
            }

            // reset reference probe
            if (ProjectStorage.IsCalibrationProject)
            {
                var firstAoi = _AOIs.First();
                // Integer division before conversion: a width of 641 puts the probe at x = 320.
                var defaultProbeLocation = new DoublePoint(firstAoi.Width / 2, firstAoi.Height / 2);
                RefDataPx.ChangeProbe(PrimitiveType.CalibrationProbe, -1, defaultProbeLocation);
            }

            _sceneStorage.SetAoi(_AOIs);
            // Cleared before the refresh so the canvases and panels leave selection mode.
            _isAoiSelectionActive = false;
            RefreshAoiInUi(false);

            TestManager.StartAllCameras();
        }

        private void RefreshAoiInUi(bool refreshCanvas)
        {
            // update AOI size in Camera panel
            var size = _AOIs[0].Size;
            // An empty size, as right after OnWindowOpen, is skipped so the panel keeps its
            // previous value.
            if (!size.IsEmpty)
            {
                _cameraPanelView.AoiFrameSize = size;
            }

            // update AOI rectangle in Canvas
            for (int i = 0; i < _views.Count; i++)
            {
                // Views and rectangles are indexed together, so view i shows the AOI of camera
                // storage i.
                _views[i].SetAoiProperties(_isAoiSelectionActive, _AOIs[i], _isAoiSelectionCentered, refreshCanvas);
            }

            // update CameraPanel UI
            _cameraPanelView.AoiSelectionActiveButtonChecked = _isAoiSelectionActive;

            // enable / disable probe changing in MainSceneView
            _mainSceneView.ReferenceDataEntryEnabled = !_isAoiSelectionActive;
        }

        private EnhancedDialogResult ActivateAoiAskQuestion()
        {
            return MessageReporter.AskYesNoQuestion(PresenterStrings.activateAoiSelectionWarning).Result;
        }
    }

    /// <summary>
    /// Passes the mono scene view as the main scene view; all AOI behaviour comes from
    /// SceneAoiPresenter.
    /// </summary>
    public class MonoSceneAoiPresenter : SceneAoiPresenter
    {
        protected MonoSceneAoiPresenter([NotNull] ApplicationUiServices appServices,
                                         [NotNull] ICameraPanelView cameraPanelView,
                                         [NotNull] IMonoSceneView monoSceneView,
                                         [NotNull] IGLCanvasWithToolsView[] canvasViews)
            : base(appServices, cameraPanelView, monoSceneView, canvasViews)
        {
        }
    }

    public class StereoSceneAoiPresenter : SceneAoiPresenter
    {
        protected StereoSceneAoiPresenter([NotNull] ApplicationUiServices appServices,
                                           [NotNull] ICameraPanelView cameraPanelView,
                                           [NotNull] IStereoSceneView stereoSceneView,
                                           [NotNull] IGLCanvasWithToolsView[] canvasViews)
            : base(appServices, cameraPanelView, stereoSceneView, canvasViews)
        {
        }
    }
    
    public class StitchedMonoSceneAoiPresenter : SceneAoiPresenter
    {
        protected StitchedMonoSceneAoiPresenter([NotNull] ApplicationUiServices appServices,
                                                 [NotNull] ICameraPanelView cameraPanelView,
                                                 [NotNull] IStitchedMonoSceneView stitchedMonoSceneView,
                                                 [NotNull] IGLCanvasWithToolsView[] canvasViews)
            : base(appServices, cameraPanelView, stitchedMonoSceneView, canvasViews)
        {
        }
    }
}
