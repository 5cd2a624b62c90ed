/*
 * Drives a set of canvas views that show camera frames with tracked-data overlays for one scene,
 * one view per camera storage. Frame events from ShownFramesManager choose between drawing raw
 * frames, editable reference data, or deformed data for a computed moment. While drawing, the
 * motion-removal matrix and coordinate system of each shown frame are saved into per-view arrays
 * that derived presenters can read. Settings, reference-data, data-cleared, test-state and capture
 * events are subscribed in OnWindowOpen and removed in OnWindowClose, so the handlers run only
 * while the window is open. Derived classes supply the caliper, coordinate-system, metrology and
 * distortion-map behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;

using log4net;

using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Base.Dialogs.Views;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Misc;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Workflow;

using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.DomainTools;

using DigitalImageCorrelation;


namespace EvraRen.Presenter.Panels {
    /// <summary>
    /// Views are indexed in parallel with the scene's camera storages and the per-view motion
    /// arrays, so an index found in one is used directly in the others.
    /// </summary>
    public abstract class GLCanvasWithToolsPresenter : SceneProjectPresenter<IGLCanvasWithToolsView> {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Both settings objects are shared application-wide singletons; their PropertyChanged
        /// events are subscribed only while the window is open.
        /// </summary>
        private readonly ComputationSettings _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
        private readonly PresentationSettings _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();

        private readonly IViewFactory _viewFactory;

        // When ReferenceData change event is handled, we don't know the precise type of the added or removed primitive. We know the changed primitive
        // index and type only in the change event handler. Last changed primitive is recorded to avoid repeated info reporting.
        private int _lastChangedPrimitiveIndex;
        private PrimitiveType _lastChangedPrimitiveType;

        // Store the matrices of current frames, so they can be used for motion removal purposes
        protected readonly PerspectiveTransformMatrix[] _shownFrameMotionMatrices;
        /// <summary>
        /// Both arrays have one slot per view, indexed like _views; an identity matrix with a null
        /// system means no motion removal is applied to that view's image.
        /// </summary>
        protected readonly DoubleCoordinateSystem?[] _shownFrameMotionSystems;


        /// <summary>
        /// The arrays are sized from the views passed in, so the view count must not change after
        /// construction.
        /// </summary>
        protected GLCanvasWithToolsPresenter(ApplicationUiServices appServices, IGLCanvasWithToolsView[] views)
            : base(appServices, views) {

            _viewFactory = appServices.ViewFactory;

            // Each slot starts at the identity matrix and a null system, matching what
            // DisplayCameraFrameAndSaveMatrices stores when a frame has no computed data.
            _shownFrameMotionMatrices = new PerspectiveTransformMatrix[views.Length];
            _shownFrameMotionSystems = new DoubleCoordinateSystem?[views.Length];

            for (int i = 0; i < views.Length; i++) {
                _shownFrameMotionMatrices[i] = PerspectiveTransformMatrix.Identity();
                _shownFrameMotionSystems[i] = default(DoubleCoordinateSystem?);
            }
        }

        /// <summary>
        /// Read-only pass-through used by views to adapt their tools to calibration projects.
        /// </summary>
        public bool IsCalibrationProjectOpen {
            get { return ProjectStorage.IsCalibrationProject; }
        }

        /// <summary>
        /// The frame reference is held only while the mask is computed and released when the using
        /// block ends; when no frame is shown for this camera, null is returned instead of a mask.
        /// </summary>
        public bool[,] GetFocusedPixels(int cameraStorageIndex) {
            using (CountedRef<CameraFrameData> cameraFrame = ShownFramesManager.GetShownFrame(_sceneIndex, cameraStorageIndex)) {
                return cameraFrame != null ? GetFocusedPixels(cameraFrame.Value) : null;
            }
        }

        /// <summary>
        /// Builds the mask from the frame's DIC image through BlurMetricComputer; a null frame
        /// fails the contract check before any work is done.
        /// </summary>
        public bool[,] GetFocusedPixels(CameraFrameData frame) {
            LegacyContract.Requires<ArgumentNullException>(frame != null, "frame");

            return BlurMetricComputer.ComputeFocusedPixelsMask(frame.GetDicImage());
        }

        /// <summary>
        /// The dialog is parented to the first view's Id and disposed after closing; saving starts
        /// only when the user confirms with OK.
        /// </summary>
        public void SaveVideoSequence(IDisplayedCanvasImageProvider imageProvider) {
            using (ISaveVideoDialogView view = _viewFactory.CreateWindow<ISaveVideoDialogView>(_views[0].Id)) {
                if(view.ShowModal() == EnhancedDialogResult.OK) {
                    TestManager.SaveVideoSequence(view.ModalData, imageProvider);
                }
            }
        }

        public void StopVideoSequence() {
            TestManager.StopVideoSequence();
        }

        /// <summary>
        /// Returns false without side effects while a live test or recomputation is running, or
        /// when the user declines the confirmation; true only after the data were cleared.
        /// </summary>
        public bool UnlockReference() {
            if (TestManager.LiveTestRunning || TestManager.RecomputationRunning) {
                return false;
            }

            // Confirm with user the dangerous act of deleting all previously computed data.
            SystemSettings systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            // The last argument names the settings flag that can suppress this question.
            if (!MessageReporter.ShowYesNoDialogIfNecessary(
                                                    PresenterBaseStrings.clearComputedDataQuestion,
                                                    systemSettings.DebuggingParameters,
                                                    x => x.DoNotShowClearComputedDataDialog)) {
                return false;
            }

            ProjectStorage.ClearAllData(false, false);   // this will unlock reference

            // Reported silently once the clear has finished, so the info only appears after the
            // data are gone.
            MessageReporter.ReportInfoSilent(PresenterBaseStrings.referenceUnlockedInfo, true);
            return true;
        }

        /// <summary>
        /// Each setter below follows the same pattern: the UIParameters value returned by the
        /// modifier is assigned back to the camera storage, since only that assignment stores the
        /// change.
        /// </summary>
        public void SetFlipV(IView view, bool isFlipped) {
            ICameraStorage cameraStorage = GetCameraStorage(view);
            cameraStorage.UIParameters = cameraStorage.UIParameters.FlipV(isFlipped);
        }

        public void SetFlipH(IView view, bool isFlipped) {
            ICameraStorage cameraStorage = GetCameraStorage(view);
            cameraStorage.UIParameters = cameraStorage.UIParameters.FlipH(isFlipped);
        }

        public void SetRotateL(IView view, bool isRotated) {
            ICameraStorage cameraStorage = GetCameraStorage(view);
            cameraStorage.UIParameters = cameraStorage.UIParameters.RotateL(isRotated);
        }

        public void SetRotateR(IView view, bool isRotated) {
            ICameraStorage cameraStorage = GetCameraStorage(view);
            cameraStorage.UIParameters = cameraStorage.UIParameters.RotateR(isRotated);
        }

        public void SetLabelsHidden(IView view, bool areHidden) {
            ICameraStorage cameraStorage = GetCameraStorage(view);
            cameraStorage.UIParameters = cameraStorage.UIParameters.ShowOrHideLabels(areHidden);
        }

        public void SetTargeterVisible(IView view, bool isVisible) {
            ICameraStorage cameraStorage = GetCameraStorage(view);
            cameraStorage.UIParameters = cameraStorage.UIParameters.ShowOrHideTargeter(isVisible);
        }

        public void ResetTargeterLines(IView view) {
            ICameraStorage cameraStorage = GetCameraStorage(view);
            cameraStorage.UIParameters = cameraStorage.UIParameters.ResetTargeter();
        }

        /// <summary>
        /// The four positions are passed straight to MoveTargeter in the order two vertical lines,
        /// then two horizontal lines.
        /// </summary>
        public void SetTargeterLines(IView view, float firstVerticalLine, float secondVerticalLine, float firstHorizontalLine, float secondHorizontalLine) {
            ICameraStorage cameraStorage = GetCameraStorage(view);
            cameraStorage.UIParameters = cameraStorage.UIParameters.MoveTargeter(firstVerticalLine, secondVerticalLine, firstHorizontalLine, secondHorizontalLine);
        }

        public void UncheckRefDataModifiers() {
            TestManager.UncheckRefDataModifiersForAllScenes();
        }

        /// <summary>
        /// Implemented by each derived presenter; the out flags tell the caller whether the start
        /// and end points were found, alongside the nullable length.
        /// </summary>
        public abstract double? GetCaliperLengthMm(int viewIndex, DoublePoint startPointPx, DoublePoint endPointPx,
                                                                      out bool startPointFound, out bool endPointFound);
        /// <summary> Sets the Coordinates System Shown or Hidden. </summary>
        /// <param name="value">When true, Coordinate System is Shown, otherwise it is Hidden.</param>
        /// <returns>True if a Coordinate System Point can be shown or false otherwise.</returns>
        public abstract bool SetCoordSystemShown(bool value);

        /// <summary>
        /// Implemented by derived presenters, like SetCoordSystemShown above.
        /// </summary>
        public abstract bool SetMetrologyToolShown(bool value);

        /// <summary>
        /// The offset is forwarded unchanged; ShownFramesManager decides whether the move is
        /// possible.
        /// </summary>
        public void AdvanceFrame(int frameOffset) {
            ShownFramesManager.AdvanceFrameIfPossible(frameOffset);
        }

        /// <summary>
        /// Implemented by derived presenters to adjust the coordinate system to a frame of the
        /// given size.
        /// </summary>
        public abstract void RescaleCoordSystem(int frameWidth, int frameHeight);

        public void HideCaliperInAllViews() {
            _views.ForEach(item => item.HideCaliper());
        }

        /// <exception cref="InvalidOperationException">Thrown when the reference data are locked. Showing reference data
        /// then would have no meaning.</exception>
        protected void ShowReferenceDataOnUiThreadAndRefreshCanvas() {
            // Reference data can only be edited and shown while unlocked, so callers must check
            // ReferenceDataLocked first or handle this exception.
            if (ProjectStorage.ReferenceDataLocked) {
                throw new InvalidOperationException("Cannot show reference data when the lock is on!");
            }

            foreach (IGLCanvasWithToolsView view in _views) {
                // The loop variable is copied into a local before being captured by the lambda
                // that runs later on the UI thread.
                IGLCanvasWithToolsView viewLocal = view;
                ICameraStorage cameraStorage = GetCameraStorage(view);

                // The reference graph data is read inside the lambda, so its value is taken on the
                // UI thread when the action runs, not when it is queued.
                view.RunOnUiThread(() => viewLocal.ShowReferenceTrackedData(cameraStorage.ReferenceData, _sceneStorage.GetReferenceGraphData()));
            }

            // Templates and the canvas refresh are queued in a second loop after all reference
            // data actions have been queued.
            RefreshTemplatesInAllViewsOnUiThreadAndRefreshCanvas();
        }

        /// <summary>
        /// Builds the color scheme from the current LevelCount and HueRange, with a fixed 0.5
        /// argument, and applies the same scheme to every view.
        /// </summary>
        private void RefreshColorScale() {
            var colorScaleParams = _presentationSettings.ColorScaleParameters;

            _views.ForEach(view => view.SetColorScheme(CommonUtils.GetSimpleColorScheme(
                                                                            colorScaleParams.LevelCount, 0.5,
                                                                            colorScaleParams.HueRange)));
        }

        /// <summary>
        /// Queues one action per view that updates the template sizes and then redraws, so the
        /// redraw always sees the new sizes.
        /// </summary>
        private void RefreshTemplatesInAllViewsOnUiThreadAndRefreshCanvas() {
            foreach (IGLCanvasWithToolsView view in _views) {
                IGLCanvasWithToolsView viewLocal = view;

                view.RunOnUiThread(() => {
                    RefreshTemplatesInView(viewLocal);

                    viewLocal.RefreshCanvas();
                });
            }
        }

        /// <summary>
        /// The large template depends on the scene type: a stereo scene uses the left-to-right
        /// camera template, and any other scene uses the single-camera template. The small template
        /// is always the width-measurement template.
        /// </summary>
        private void RefreshTemplatesInView(IGLCanvasWithToolsView view) {
            var ps = _computationSettings.CorrelationParameters;

            Size largeSize = (_sceneStorage is StereoSceneStorage) ? ps.LeftToRightCameraCorrelationTemplate :
                                                                                ps.SingleCameraCorrelationTemplate;

            Size smallSize = _computationSettings.WidthMeasurementParameters.WidthCorrelationTemplate;
            view.SetTemplateSize(largeSize, smallSize);
        }

        #region Event Handling
        /// <summary>
        /// Only color scale and post-processing changes are handled; other property names are
        /// ignored.
        /// </summary>
        protected virtual void PresentationSettings_PropertyChanged(
                                    object sender,
                                    PresentationSettingPropertyName name) {
            switch (name) {
                case PresentationSettingPropertyName.ColorScaleParameters:
                    RefreshColorScale();
                    break;
                case PresentationSettingPropertyName.PostProcessingParameters:
                    // Unlike InitializeView, which passes false, the current reference lock state
                    // is passed along with the new multiplier.
                    _views.ForEach(view => view.SetVectorMultiplier(_presentationSettings.PostProcessingParameters.VectorMultiplier, ProjectStorage.ReferenceDataLocked));
                    break;
            }
        }

        /// <summary>
        /// The condition relies on enum order: only names declared up to and including
        /// WidthMeasurementParameters count. Templates are redrawn only when the shown frame index
        /// equals the reference frame index and the reference is unlocked, because template
        /// outlines are drawn only while reference data are being edited.
        /// </summary>
        private void ComputationSettings_PropertyChanged(
                                    object sender,
                                    ComputationSettingPropertyName name) {
            // We do not need to worry about the correlation parameters source changing
            // Because if this presenter is active, all windows are open and live for the duration (they should not change via command APIs)
            if (name <= ComputationSettingPropertyName.WidthMeasurementParameters &&
                ShownFramesManager.FrameIndexOrNegative == ProjectStorage.ReferenceFrameIndexOrNegative &&
                !ProjectStorage.ReferenceDataLocked) {

                RefreshTemplatesInAllViewsOnUiThreadAndRefreshCanvas();
            }
        }

        /// <summary>
        /// Skipped during recomputation. Otherwise each view's scale range is reset and its lock
        /// flag cleared, and the reference data are shown again unless a live test is running.
        /// </summary>
        private void ProjectStorage_DataCleared(object sender, EventArgs e) {
            if (TestManager.RecomputationRunning) {
                return;
            }

            foreach (IGLCanvasWithToolsView view in _views) {
                view.ResetScaleRange();
                view.IsReferenceFrameLocked = false;
            }

            if (!TestManager.LiveTestRunning) {
                ShowReferenceDataOnUiThreadAndRefreshCanvas();
            }
        }

        /// <summary>
        /// Draws plain frames with no overlay data, so every view's motion matrix is reset to
        /// identity.
        /// </summary>
        private void DisplayCameraFramesWithoutData(IReadOnlyList<CountedRef<CameraFrameData>> frames) {
            // Both storages are read once into locals so the null check and the loop use the same
            // references.
            ProjectStorage projectStorage = ProjectStorage;
            ISceneStorage sceneStorage = _sceneStorage;

            if (projectStorage == null || sceneStorage == null) {
                return;
            }

            for (int i = 0; i < _views.Count; i++) {
                // Frames are indexed by camera index, not view index; when no frame list is given,
                // a null frame is passed for each view.
                CountedRef<CameraFrameData> frame = (frames != null) ? frames[GetCameraIndex(projectStorage, _views[i])] : null;
                DisplayCameraFrameAndSaveMatrices(i, null, frame);
            }
        }

        /// <summary>
        /// Draws frames together with the data computed for momentIndex; nothing is drawn when
        /// either storage is missing or the index is outside ComputedData, for example -1 or any
        /// value equal to or above the count.
        /// </summary>
        private void DisplayFramesAndComputedData(int momentIndex, IReadOnlyList<CountedRef<CameraFrameData>> frames) {
            if (ProjectStorage == null || _sceneStorage == null) {
                return;
            }

            if (!(0 <= momentIndex && momentIndex < _sceneStorage.ComputedData.Count)) {
                return;
            }

            // The millimetre graph data is read once for the moment and shared by all views, while
            // pixel data are read per camera storage.
            GraphFrameData dataMm = _sceneStorage.GetGraphData(momentIndex);

            for (int i = 0; i < _views.Count; i++) {
                IGLCanvasWithToolsView view = _views[i];

                CountedRef<CameraFrameData> frame = (frames != null) ? frames[GetCameraIndex(ProjectStorage, view)] : null;

                ICameraStorage cameraStorage = GetCameraStorage(ProjectStorage, view);
                ImageTrackedData dataPx = cameraStorage.ComputedImageData[momentIndex];

                // With a running scene camera and no frame supplied, the image is not redrawn and
                // the previous one stays on screen; otherwise the frame, or null, is drawn with
                // the moment's motion matrices.
                if (SceneCameraOrNull == null || !SceneCameraOrNull.IsRunning || frame != null) {
                    DisplayCameraFrameAndSaveMatrices(i, dataPx, frame);
                }

                // Since && binds tighter than ||, reference data are shown when this is the
                // unlocked reference moment, or whenever the camera's reference data are empty;
                // all other cases show deformed data.
                if (momentIndex == ProjectStorage.ReferenceFrameIndexOrNegative && !ProjectStorage.ReferenceDataLocked ||
                        cameraStorage.ReferenceData.IsEmpty) {

                    view.ShowReferenceTrackedData(cameraStorage.ReferenceData, _sceneStorage.GetReferenceGraphData());
                    RefreshTemplatesInView(view);
                } else {
                    view.ShowDeformedTrackedData(dataPx, dataMm);
                }
            }
        }

        /// <summary>
        /// Stores the motion matrix and system of the frame being shown in the protected arrays
        /// before drawing, so derived presenters read values that match the displayed image.
        /// </summary>
        private void DisplayCameraFrameAndSaveMatrices(int viewIndex, ImageTrackedData dataPx, CountedRef<CameraFrameData> frame) {
            if (dataPx == null) {
                _shownFrameMotionMatrices[viewIndex] = PerspectiveTransformMatrix.Identity();
                _shownFrameMotionSystems[viewIndex] = default(DoubleCoordinateSystem?);
            } else {
                _shownFrameMotionMatrices[viewIndex] = dataPx.MotionRemovalMatrix;
                _shownFrameMotionSystems[viewIndex] = dataPx.MotionRemovalSystem;
            }
            // The frame can be null here when no frames were delivered.
            _views[viewIndex].DisplaySceneImage(frame.GetValueOrNull(), _shownFrameMotionMatrices[viewIndex], _shownFrameMotionSystems[viewIndex]);
        }

        private void TestManager_CaptureRequested(object sender, CaptureRequestedEventArgs e) {
            // A request is ignored when it targets another scene group or a camera id with no
            // view; otherwise the camera id is used directly as the view index.
            if (_views[0].Id.SceneGroupIndex != e.SceneId || e.CameraId >= _views.Count)
                return;

            IGLCanvasWithToolsView view = _views[e.CameraId];

            // ImageOrVideo true means a single image of the displayed canvas; false starts a video
            // sequence from this view.
            if (e.ImageOrVideo) {
                try {
                    // The acquired bitmap is disposed after saving, and a null bitmap saves
                    // nothing.
                    using (Bitmap bitmap = view.AcquireDisplayedImage(true)) {
                        if (bitmap != null) {
                            bitmap.Save(e.FilePath);
                        }
                    }
                } catch (System.Runtime.InteropServices.ExternalException exc) {
                    _log.Error("Failed to save image via API command!", exc);
                }
            } else {
                try {
                    // In the video branch every exception is caught and logged, so a failed API
                    // request never reaches the caller.
                    SaveVideoInfo saveInfo = new SaveVideoInfo(e.FilePath, ProjectStorage);
                    TestManager.SaveVideoSequence(saveInfo, view);
                } catch (Exception ex) {
                    _log.Error("Failed to save video via API command!", ex);
                }
            }
        }

        /// <summary>
        /// The sender is the ReferenceTrackedData of one camera storage; its position among the
        /// scene's camera storages is used as the view index.
        /// </summary>
        private void ReferenceDataPx_PropertyChanged(object sender, ReferenceTrackedDataPropertyName name) {
            var refDataPx = (ReferenceTrackedData)sender;
            int cameraStorageIndex = _sceneStorage.CameraStorages.IndexOfFirst(item => item.ReferenceData == sender, 0);

            switch (name) {
                case ReferenceTrackedDataPropertyName.ActivePrimitiveType:
                    // A view is marked as having primitives added while any primitive type other
                    // than None is active.
                    _views[cameraStorageIndex].ArePrimitivesAdded = refDataPx.ActivePrimitiveType != PrimitiveType.None;
                    break;
                case ReferenceTrackedDataPropertyName.EnteringPrimitive:
                    // Probe is finalized here, if the check for it being complete was previously postponed.
                    if (!refDataPx.EnteringPrimitive && cameraStorageIndex == 0) {
                        // Only the first view handles probes, so the check runs only for camera
                        // storage index 0.
                        _views[0].FinalizeProbeIfAny();
                    }
                    break;
            }
        }

        /// <summary>
        /// Every warning is shown through MessageReporter, whichever camera's reference data raised
        /// it.
        /// </summary>
        private void ReferenceDataPx_LicensingLimitsExceeded(object sender, EventArgs e) {
            MessageReporter.ReportWarning(PresenterStrings.licensePolicyWarning, false);
        }

        /// <summary>
        /// Calibration projects never change the extensometer indicator; otherwise each view is
        /// told whether a calibration is now present.
        /// </summary>
        private void SceneStorage_ExtensometerCalibrationChanged(object sender, EventArgs e) {
            if (!ProjectStorage.IsCalibrationProject) {
                _views.ForEach(view => view.SetExtensometerCalibrationActive(_sceneStorage.ExtensometerCalibration != null));
            }
        }

        /// <summary>
        /// Reports the change once, then redraws either the reference data or the computed data of
        /// the moment currently shown.
        /// </summary>
        private void SceneStorage_ReferenceDataChanged(object sender, ReferenceTrackedDataChangedEventArgs e) {
            // Find a moment index that is being displayed.
            int momentIndex = ShownFramesManager.FrameIndexOrNegative;

            // Added, Removed and RemovedEverything reset the last-moved record, so the next Moved
            // event is always reported again.
            switch (e.Reason) {
                case DataChangeReason.Added:
                    _lastChangedPrimitiveType = PrimitiveType.None;
                    MessageReporter.ReportInfoSilent(string.Format(PresenterStrings.primitiveAddedInfo, e.PrimitiveType.GetDescription(), _views[0].Id.SceneGroupIndex), true);
                    break;
                case DataChangeReason.Removed:
                    _lastChangedPrimitiveType = PrimitiveType.None;
                    MessageReporter.ReportInfoSilent(string.Format(PresenterStrings.primitiveRemovedInfo, e.PrimitiveType.GetDescription(), _views[0].Id.SceneGroupIndex), true);
                    break;
                case DataChangeReason.RemovedEverything:
                    _lastChangedPrimitiveType = PrimitiveType.None;
                    MessageReporter.ReportInfoSilent(string.Format(PresenterStrings.allPrimitivesClearedInfo, _views[0].Id.SceneGroupIndex), true);
                    break;
                case DataChangeReason.Moved:
                    // Moved events repeat while a primitive is dragged; they are reported only
                    // when the type or index differs from the last one, e.g. moving primitive 3
                    // ten times gives one message.
                    if (_lastChangedPrimitiveType != e.PrimitiveType || _lastChangedPrimitiveIndex != e.PrimitiveOrPolygonIndex) {
                        _lastChangedPrimitiveType = e.PrimitiveType;
                        _lastChangedPrimitiveIndex = e.PrimitiveOrPolygonIndex;
                        MessageReporter.ReportInfoSilent(string.Format(PresenterStrings.primitiveChangedInfo, e.PrimitiveType.GetDescription(), _views[0].Id.SceneGroupIndex), true);
                    }
                    break;
                default:
                    _lastChangedPrimitiveType = PrimitiveType.None;
                    break;
            }

            // When no frame is shown or the reference frame is shown, unlocked reference data are
            // drawn and the method returns early.
            if (momentIndex < 0 || momentIndex == ProjectStorage.ReferenceFrameIndexOrNegative) {
                if (!ProjectStorage.ReferenceDataLocked) {  // show reference data
                    ShowReferenceDataOnUiThreadAndRefreshCanvas();
                    return;
                }
            }

            // Graph and pixel data are read on the calling thread; only the drawing is queued on
            // each view's UI thread.
            GraphFrameData dataMm = _sceneStorage.GetGraphData(momentIndex);
            // show computed data

            _views.ForEach(view => {
                IGLCanvasWithToolsView viewLocal = view;
                ICameraStorage cameraStorage = GetCameraStorage(view);
                ImageTrackedData dataPx = cameraStorage.ComputedImageData[momentIndex];

                view.RunOnUiThread(() => {
                    viewLocal.ShowDeformedTrackedData(dataPx, dataMm);
                    viewLocal.RefreshCanvas();
                });
            });
        }

        #endregion Event Handling


        /// <summary>
        /// Derived presenters return the providers that TestManager uses to capture canvas images.
        /// </summary>
        protected abstract IReadOnlyCollection<IDisplayedCanvasImageProvider> GetImageProviders();


        #region SmartForm Event Handlers
        /// <summary>
        /// Every subscription made here has a matching removal in OnWindowClose; base.OnWindowOpen
        /// runs first.
        /// </summary>
        protected override void OnWindowOpen() {
            base.OnWindowOpen();

            TestManager.CaptureRequested += TestManager_CaptureRequested;
            ShownFramesManager.ShownFrames += ShownFramesManager_ShownFrames;
            // Providers are handed to TestManager while the window is open and replaced with null
            // on close.
            TestManager.SetCanvasImageProviders(GetImageProviders());

            // Views are initialized before the settings and storage events are subscribed.
            _views.ForEach(InitializeView);

            _presentationSettings.PropertyChanged += PresentationSettings_PropertyChanged;
            _computationSettings.PropertyChanged += ComputationSettings_PropertyChanged;
            _sceneStorage.ExtensometerCalibrationChanged += SceneStorage_ExtensometerCalibrationChanged;
            _sceneStorage.ReferenceDataChanged += SceneStorage_ReferenceDataChanged;
            ProjectStorage.DataCleared += ProjectStorage_DataCleared;

            // Each camera storage's reference data raises its own events, so the handlers are
            // attached per storage.
            foreach (ICameraStorage cameraStorage in _sceneStorage.CameraStorages) {
                ReferenceTrackedData referenceDataPx = cameraStorage.ReferenceData;
                referenceDataPx.LicensingLimitsExceeded += ReferenceDataPx_LicensingLimitsExceeded;
                referenceDataPx.PropertyChanged += ReferenceDataPx_PropertyChanged;
            }

            // The color scale is applied once at opening; later changes arrive through
            // PresentationSettings_PropertyChanged.
            RefreshColorScale();
        }

        /// <summary>
        /// Unsubscribes in roughly the reverse of OnWindowOpen, then calls the base last, so no
        /// handler fires once the window has closed.
        /// </summary>
        protected override void OnWindowClose() {
            _presentationSettings.PropertyChanged -= PresentationSettings_PropertyChanged;
            _computationSettings.PropertyChanged -= ComputationSettings_PropertyChanged;
            _sceneStorage.ExtensometerCalibrationChanged -= SceneStorage_ExtensometerCalibrationChanged;
            _sceneStorage.ReferenceDataChanged -= SceneStorage_ReferenceDataChanged;
            ProjectStorage.DataCleared -= ProjectStorage_DataCleared;

            foreach (ICameraStorage cameraStorage in _sceneStorage.CameraStorages) {
                ReferenceTrackedData referenceDataPx = cameraStorage.ReferenceData;
                referenceDataPx.LicensingLimitsExceeded -= ReferenceDataPx_LicensingLimitsExceeded;
                referenceDataPx.PropertyChanged -= ReferenceDataPx_PropertyChanged;
            }

            TestManager.CaptureRequested -= TestManager_CaptureRequested;
            ShownFramesManager.ShownFrames -= ShownFramesManager_ShownFrames;
            TestManager.SetCanvasImageProviders(null);

            base.OnWindowClose();
        }

        /// <summary>
        /// Pushes the stored reference data, camera UI parameters and lock state into a view;
        /// primitives start as not added until an active type is reported.
        /// </summary>
        private void InitializeView(IGLCanvasWithToolsView view) {
            ICameraStorage cameraStorage = GetCameraStorage(view);

            view.ArePrimitivesAdded = false;
            view.IsReferenceFrameLocked = ProjectStorage.ReferenceDataLocked;
            view.IsCoordinateSystemBtnEnabled = true;
            view.InitReferenceData(cameraStorage.ReferenceData);
            view.RestoreCameraParameters(cameraStorage.UIParameters);
            view.SetVideoSavingEnabled(true);

            // The initial vector multiplier is set with false as the second argument, regardless
            // of the lock state.
            view.SetVectorMultiplier(_presentationSettings.PostProcessingParameters.VectorMultiplier, false);

            if (!ProjectStorage.IsCalibrationProject) {
                view.SetExtensometerCalibrationActive(_sceneStorage.ExtensometerCalibration != null);
            }
        }

        /// <summary>
        /// Updates the state of all test-related controls.
        /// </summary>
        protected override void OnTestStateChanged(object sender, TestStateEventArgs e) {
            base.OnTestStateChanged(sender, e);

            // Starting or resuming a test disables image tools, video saving and overlay
            // interaction; stopping a test or recomputation enables them again and syncs the lock
            // flag. Other states leave the views unchanged.
            switch (e.TestState) { // depending on the new state
                case DomainTestState.TestStarting:
                case DomainTestState.TestResuming:
                    foreach (IGLCanvasWithToolsView view in _views) {
                        view.SetImageToolsEnabled(false);
                        view.SetVideoSavingEnabled(false);
                        view.OverlayInteractivityEnabled = false;
                    }
                    break;
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    foreach (IGLCanvasWithToolsView view in _views) {
                        view.SetImageToolsEnabled(true);
                        view.SetVideoSavingEnabled(true);
                        view.OverlayInteractivityEnabled = true;
                        view.IsReferenceFrameLocked = ProjectStorage.ReferenceDataLocked;
                    }
                    break;
            }
        }

        /// <summary>
        /// Player states toggle video saving, and save-video states toggle the stop button, on
        /// every view.
        /// </summary>
        protected override void OnApplicationStateChanging(UiTestManager.WorkflowState state) {
            base.OnApplicationStateChanging(state);

            switch (state) {
                case UiTestManager.WorkflowState.PlayerStarting:
                    _views.ForEach(view => {
                        view.SetVideoSavingEnabled(false);
                    });
                    break;
                case UiTestManager.WorkflowState.PlayerStopped:
                    _views.ForEach(view => {
                        view.SetVideoSavingEnabled(true);
                    });
                    break;
                case UiTestManager.WorkflowState.SaveVideoStarting:
                    _views.ForEach(view => {
                        view.SetStopVideoVisible(true);
                    });
                    break;
                case UiTestManager.WorkflowState.SaveVideoStopped:
                    _views.ForEach(view => {
                        view.SetStopVideoVisible(false);
                    });
                    break;
            }
        }

        /// <summary>
        /// Raw frame arrivals are drawn without data, while computed frames and seeks are drawn
        /// with that moment's data; both cases then redraw every canvas.
        /// </summary>
        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e) {
            switch (e.EventType) {
                case ShownFramesEventType.CameraFramesArrived:
                    DisplayCameraFramesWithoutData(e.Frames);
                    RefreshAllCanvases();
                    break;
                case ShownFramesEventType.FrameDataComputed:
                case ShownFramesEventType.SeekPerformed:
                    DisplayFramesAndComputedData(e.FrameIndexOrNegative, e.Frames);
                    RefreshAllCanvases();
                    break;
                case ShownFramesEventType.None:
                    break; // nothing to do here
                default:
                    // Unlisted event types fail loudly instead of being silently ignored.
                    throw new InvalidOperationException("Unknown ShownFramesEventType.");
            }
        }

        /// <summary>
        /// Calls RefreshCanvas directly on each view, without RunOnUiThread.
        /// </summary>
        private void RefreshAllCanvases() {
            foreach (IGLCanvasWithToolsView view in _views) {
                view.RefreshCanvas();
            }
        }
        #endregion SmartForm Event Handlers


        /// <summary>
        /// Implemented by derived presenters to handle frame sizes and views for which distortion
        /// maps are hidden or shown.
        /// </summary>
        public abstract void HideDistortionMapForLackingSupport();
        public abstract void ShowOrHideDistortionsMap(int viewIndex, Size frameResolution);
    }
}
