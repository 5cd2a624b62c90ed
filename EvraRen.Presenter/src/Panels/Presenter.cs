/*
 * Two presenters adapt the canvas-with-tools presenter to multi-camera scenes. The stereo
 * presenter drives a left and a right view that share one 3D coordinate system. The stitched mono
 * presenter drives several views, each with its own 2D coordinate system, plus a merged canvas. On
 * window open each presenter takes counted copies of the scene storage's coordinate systems,
 * subscribes to their change events and pushes their state into the views. On window close it
 * unsubscribes and disposes those copies, so every other member that touches them relies on
 * OnWindowOpen having run first.
 */
namespace EvraRen.Presenter.Panels
{
    using EvraRen.Domain.Cameras;
    using EvraRen.Domain.Computation;
    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.DataTypes.Settings;
    using EvraRen.Domain.Repository.Scenes;
    using EvraRen.Presenter.Base;
    using EvraRen.Presenter.Base.DataTypes;
    using EvraRen.Presenter.Base.Panels.Views;
    using EvraRen.Presenter.Base.Properties;
    using EvraRen.Presenter.Panels.Views;
    using EvraRen.Presenter.Properties;
    using EvraRen.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Stereo presenter: view 0 is treated as the left camera and view 1 as the right camera.
    /// Caliper points picked in the left view are matched into the right camera to obtain
    /// millimetre lengths.
    /// </summary>
    public class GLCanvasWithToolsStereoPresenter : GLCanvasWithToolsPresenter
    {
        private readonly IGLCanvasWithToolsView _leftView;
        private readonly IGraph3DPanelView _graph3DPanel;
        private readonly IGLCanvasWithToolsView _rightView;
        /// <summary>
        /// Counted reference returned by Copy of the storage's coordinate system. It is assigned in
        /// OnWindowOpen and disposed in OnWindowClose.
        /// </summary>
        private CountedRef<CoordinateSystem3D> _coordinateSystem3D;
        /// <summary>
        /// Set in OnWindowOpen from the base scene storage. It is null until then.
        /// </summary>
        private StereoSceneStorage _stereoStorage;

        /// <summary>
        /// All views go to the base class. Here only the exact count of two is enforced before they
        /// are split into left and right.
        /// </summary>
        protected GLCanvasWithToolsStereoPresenter(ApplicationUiServices appServices, IGLCanvasWithToolsView[] views, IGraph3DPanelView graph3DPanel) : base(appServices, views)
        {
            if (views.Length != 2)
            {
                throw new ArgumentException("Stereo scene must contain exactly 2 OpenGL Canvas views.");
            }
            this._leftView = views[0];
            this._rightView = views[1];
            this._graph3DPanel = graph3DPanel;
        }

        /// <summary>
        /// Keeps both views and their toolbar buttons in step with the shared 3D system. Names not
        /// listed fall through to default and change nothing.
        /// </summary>
        private void CoordinateSystem3D_PropertyChanged(object sender, CoordSystem3DPropertyName name)
        {
            switch (name)
            {
                // Shown or enabled changes resend the system to both views with the flag set to
                // true. They then copy IsEnabled and IsShown onto each view's coordinate-system
                // button.
                case CoordSystem3DPropertyName.IsShown:
                case CoordSystem3DPropertyName.IsEnabled:
                    this._leftView.SetCoordinateSystem3D(this._coordinateSystem3D.Value, true);
                    this._leftView.IsCoordinateSystemBtnEnabled = this._coordinateSystem3D.Value.IsEnabled;
                    this._leftView.IsCoordinateSystemBtnChecked = this._coordinateSystem3D.Value.IsShown;
                    this._rightView.SetCoordinateSystem3D(this._coordinateSystem3D.Value, true);
                    this._rightView.IsCoordinateSystemBtnEnabled = this._coordinateSystem3D.Value.IsEnabled;
                    this._rightView.IsCoordinateSystemBtnChecked = this._coordinateSystem3D.Value.IsShown;
                    break;

                // Fixed or motion-removal changes only ask each view to re-evaluate visibility and
                // interactivity. The button's checked state is then re-read from IsShown.
                case CoordSystem3DPropertyName.IsFixed:
                case CoordSystem3DPropertyName.IsMotionRemovalActive:
                    this._leftView.UpdateCoordinateSystem3DVisibilityAndInteractivity();
                    this._leftView.IsCoordinateSystemBtnChecked = this._coordinateSystem3D.Value.IsShown;
                    this._rightView.UpdateCoordinateSystem3DVisibilityAndInteractivity();
                    this._rightView.IsCoordinateSystemBtnChecked = this._coordinateSystem3D.Value.IsShown;
                    break;

                // Moved points resend the system with the flag set to false, leaving the button
                // state untouched.
                case CoordSystem3DPropertyName.PointCoordinates:
                    this._leftView.SetCoordinateSystem3D(this._coordinateSystem3D.Value, false);
                    this._rightView.SetCoordinateSystem3D(this._coordinateSystem3D.Value, false);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Three providers in a fixed order: left view, right view, then the 3D graph panel.
        /// </summary>
        protected override IReadOnlyCollection<IDisplayedCanvasImageProvider> GetImageProviders()
        {
            return new IDisplayedCanvasImageProvider[] { this._leftView, this._rightView, this._graph3DPanel };
        }

        /// <summary>
        /// Measures only from the left view: any index above 0 throws. Negative indices are not
        /// rejected here. Each left point is matched in the right camera, and GetPointMm combines
        /// each left/right pair into a millimetre point.
        /// </summary>
        public override double? GetCaliperLengthMm(int viewIndex, DoublePoint startPointPx, DoublePoint endPointPx, out bool startPointFound, out bool endPointFound)
        {
            bool[] found;
            if (viewIndex > 0)
            {
                throw new NotSupportedException();
            }
            // Camera project images are used only when the shown frame index equals the reference
            // frame index. Two negative values compare equal as well.
            bool useProjectImagesOfCameras = base.ShownFramesManager.FrameIndexOrNegative == base.ProjectStorage.ReferenceFrameIndexOrNegative;
            // The found flags are parallel to the input array: found[0] is for the start point and
            // found[1] for the end point.
            DoublePoint[] pointsRight = this._stereoStorage.ReferenceDataAggregator.FindPointsInRightCamera(new DoublePoint[] { startPointPx, endPointPx }, useProjectImagesOfCameras, out found);
            DoublePoint pointMm = this._stereoStorage.ReferenceDataAggregator.GetPointMm(startPointPx, pointsRight[0]);
            DoublePoint point2 = this._stereoStorage.ReferenceDataAggregator.GetPointMm(endPointPx, pointsRight[1]);
            // A point is reported as found only when it was matched in the right camera and its
            // millimetre point is valid.
            startPointFound = found[0] && pointMm.IsValid;
            endPointFound = found[1] && point2.IsValid;
            // Null when either millimetre point is invalid. Otherwise it is the Length of the
            // end-minus-start difference.
            double? lengthMm = (!pointMm.IsValid || !point2.IsValid) ? null : new double?((point2 - pointMm).Length);
            // Mirrors the caliper in the right view with the matched points and the same length,
            // so both canvases show the measurement.
            this._rightView.SetCaliperParameters(true, startPointFound, endPointFound, pointsRight[0], pointsRight[1], lengthMm);
            return lengthMm;
        }

        public override void HideDistortionMapForLackingSupport()
        {
        }

        /// <summary>
        /// Pushes the initial system with the flag set to false and sets the button's enabled and
        /// checked state, as the property handler does later.
        /// </summary>
        private void InitializeView(IGLCanvasWithToolsView view)
        {
            view.SetCoordinateSystem3D(this._coordinateSystem3D.Value, false);
            view.IsCoordinateSystemBtnEnabled = this._coordinateSystem3D.Value.IsEnabled;
            view.IsCoordinateSystemBtnChecked = this._coordinateSystem3D.Value.IsShown;
        }

        /// <summary>
        /// Teardown runs in reverse order of OnWindowOpen. Both handlers are detached, then the
        /// coordinate-system copy is released, and only then does the base close.
        /// </summary>
        protected override void OnWindowClose()
        {
            this._coordinateSystem3D.Value.PropertyChanged -= new TypeSafePropertyChangedEventHandler<CoordSystem3DPropertyName>(this.CoordinateSystem3D_PropertyChanged);
            this._stereoStorage.CameraCalibrationChanged -= new EventHandler(this.StereoStorage_CameraCalibrationChanged);
            this._coordinateSystem3D.Dispose();
            base.OnWindowClose();
        }

        /// <summary>
        /// The base open runs first, and the scene storage is read only after it.
        /// </summary>
        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            // The as-cast yields null for any non-stereo storage, which is turned into an
            // InvalidOperationException before any view is touched.
            this._stereoStorage = (object) base._sceneStorage as StereoSceneStorage;
            if (this._stereoStorage == null)
            {
                throw new InvalidOperationException("Stereo storage is not available.");
            }
            // Calibration counts as present whenever CameraCalibration is non-null. The same rule
            // is reapplied in StereoStorage_CameraCalibrationChanged.
            bool flag = this._stereoStorage.CameraCalibration != null;
            this._leftView.SetStereoCameraCalibrated(flag);
            this._rightView.SetStereoCameraCalibrated(flag);
            this._stereoStorage.CameraCalibrationChanged += new EventHandler(this.StereoStorage_CameraCalibrationChanged);
            // The presenter works on its own copy. Its PropertyChanged subscription must be made
            // before InitializeView, so later edits reach both views.
            this._coordinateSystem3D = this._stereoStorage.CoordinateSystem.Copy();
            this._coordinateSystem3D.Value.PropertyChanged += new TypeSafePropertyChangedEventHandler<CoordSystem3DPropertyName>(this.CoordinateSystem3D_PropertyChanged);
            this.InitializeView(this._leftView);
            this.InitializeView(this._rightView);
            // With an empty project, reference data is displayed right away.
            if (base.ProjectStorage.IsEmpty)
            {
                base.ShowReferenceDataOnUiThreadAndRefreshCanvas();
            }
        }

        /// <summary>
        /// Only a system still in its default state is fitted to the new frame size. A
        /// user-adjusted system keeps its geometry.
        /// </summary>
        public override void RescaleCoordSystem(int frameWidth, int frameHeight)
        {
            if (this._coordinateSystem3D.Value.IsDefault)
            {
                this._coordinateSystem3D.Value.RescaleToFrameAndReset(frameWidth, frameHeight);
            }
        }

        /// <summary>
        /// Setting IsShown raises the change handled above. This method always reports success.
        /// </summary>
        public override bool SetCoordSystemShown(bool value)
        {
            this._coordinateSystem3D.Value.IsShown = value;
            return true;
        }

        /// <summary>
        /// The metrology tool is not available for stereo scenes.
        /// </summary>
        public override bool SetMetrologyToolShown(bool value)
        {
            throw new NotSupportedException();
        }

        public override void ShowOrHideDistortionsMap(int viewIndex, System.Drawing.Size frameResolution)
        {
        }

        /// <summary>
        /// Recomputes the calibrated flag from the storage and sends it to both views.
        /// </summary>
        private void StereoStorage_CameraCalibrationChanged(object sender, EventArgs e)
        {
            bool flag = this._stereoStorage.CameraCalibration != null;
            this._leftView.SetStereoCameraCalibrated(flag);
            this._rightView.SetStereoCameraCalibrated(flag);
        }
    }

    /// <summary>
    /// Stitched mono presenter: one 2D coordinate system per camera view, laid out along x, plus a
    /// merged canvas of all views.
    /// </summary>
    public class GLCanvasWithToolsStitchedMonoPresenter : GLCanvasWithToolsPresenter
    {
        private readonly IMergedGLCanvasPanelView _mergedCanvasView;
        /// <summary>
        /// Index i here corresponds to view index i. Several methods index both lists with the same
        /// number.
        /// </summary>
        private DisposableIList<CountedRef<CoordinateSystem2D>> _coordinateSystems2D;

        /// <summary>
        /// Requires two or more views. The merged canvas view is stored for GetImageProviders.
        /// </summary>
        protected GLCanvasWithToolsStitchedMonoPresenter(ApplicationUiServices appServices, IGLCanvasWithToolsView[] views, IMergedGLCanvasPanelView mergedCanvasView) : base(appServices, views)
        {
            if (views.Length < 2)
            {
                throw new ArgumentException("Stitched mono scene must contain at least 2 OpenGL Canvas views.");
            }
            this._mergedCanvasView = mergedCanvasView;
        }

        /// <summary>
        /// Finds which view the sender belongs to by reference identity against the copies. The id
        /// stays -1 if no copy matches.
        /// </summary>
        private void CoordinateSystem_PropertyChanged(object sender, PerspCoordSystemPropertyName name)
        {
            CoordinateSystem2D systems = (CoordinateSystem2D) sender;
            int id = -1;
            for (int i = 0; i < this._coordinateSystems2D.Count; i++)
            {
                if ((object) systems == (object) this._coordinateSystems2D[i].Value)
                {
                    id = i;
                    break;
                }
            }
            switch (name)
            {
                case PerspCoordSystemPropertyName.Shown:
                {
                    IGLCanvasWithToolsView view = base._views[id];
                    view.SetCoordinateSystem2D(systems, true);
                    view.IsCoordinateSystemBtnChecked = systems.Shown;
                    break;
                }
                // The lock state doubles as the view's flag. When reference data is unlocked, it
                // is redrawn after the points move.
                case PerspCoordSystemPropertyName.PointCoordinates:
                {
                    bool areLocked = base.ProjectStorage.ReferenceDataLocked;
                    base._views[id].SetCoordinateSystem2D(systems, areLocked);
                    if (!areLocked)
                    {
                        base.ShowReferenceDataOnUiThreadAndRefreshCanvas();
                    }
                    break;
                }
                case PerspCoordSystemPropertyName.AOI:
                    base._views[id].SetCoordinateSystem2D(systems, false);
                    break;

                // An empty size tells ShowOrHideDistortionsMap to look up the shown frame's
                // resolution itself.
                case PerspCoordSystemPropertyName.DistortionsMapShown:
                    this.ShowOrHideDistortionsMap(id, System.Drawing.Size.Empty);
                    break;

                case PerspCoordSystemPropertyName.MetrologyToolShown:
                    base._views[id].SetCoordinateSystem2D(systems, true);
                    break;
            }
        }

        /// <summary>
        /// All camera views in order, with the merged canvas appended last.
        /// </summary>
        protected override IReadOnlyCollection<IDisplayedCanvasImageProvider> GetImageProviders()
        {
            return base._views.ConcatOne<IDisplayedCanvasImageProvider>(this._mergedCanvasView).ToArray();
        }

        /// <summary>
        /// Converts both pixel points with that view's own system, so no cross-camera matching is
        /// involved. Both points are always reported as found, and the result is the Length of the
        /// end-minus-start millimetre difference.
        /// </summary>
        public override double? GetCaliperLengthMm(int viewIndex, DoublePoint startPointPx, DoublePoint endPointPx, out bool startPointFound, out bool endPointFound)
        {
            CoordinateSystem2D systems = (CoordinateSystem2D) this._coordinateSystems2D[viewIndex].Value;
            DoublePoint point = systems.ConvertPxToMm(startPointPx);
            DoublePoint point2 = systems.ConvertPxToMm(endPointPx);
            startPointFound = endPointFound = true;
            return new double?((point2 - point).Length);
        }

        /// <summary>
        /// Turns the distortion map off on every system, then shows a non-modal warning.
        /// </summary>
        public override void HideDistortionMapForLackingSupport()
        {
            this._coordinateSystems2D.ForEach(item => item.Value.DistortionsMapShown = false);
            base.MessageReporter.ReportWarning(PresenterStrings.notSupportedWarning, false);
        }

        protected override void OnWindowClose()
        {
            // Handlers are detached before the list of counted copies is disposed, and both happen
            // before the base close.
            this._coordinateSystems2D.ForEach(item => item.Value.PropertyChanged -= new TypeSafePropertyChangedEventHandler<PerspCoordSystemPropertyName>(this.CoordinateSystem_PropertyChanged));
            this._coordinateSystems2D.Dispose();
            base.OnWindowClose();
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            // The direct cast throws InvalidCastException for any other storage type. The copies
            // are wrapped so one Dispose releases them all.
            this._coordinateSystems2D = ((StitchedMonoSceneStorage) base._sceneStorage).CoordinateSystems.Copy<CoordinateSystem2D>().AsDisposable<CountedRef<CoordinateSystem2D>>();
            // Subscribes first so that changes made in the following steps are handled.
            this._coordinateSystems2D.ForEach(item => item.Value.PropertyChanged += new TypeSafePropertyChangedEventHandler<PerspCoordSystemPropertyName>(this.CoordinateSystem_PropertyChanged));
            // Applies each system's current distortion-map state to the view with the same index,
            // resolving the frame size from the shown frame.
            this._coordinateSystems2D.ForEach((item, id) => this.ShowOrHideDistortionsMap(id, System.Drawing.Size.Empty));
            // Iterates over views and indexes the systems list with the same i, so there must be a
            // system for every view.
            for (int i = 0; i < base._views.Count; i++)
            {
                CoordinateSystem2D item = this._coordinateSystems2D[i].Value;
                base._views[i].SetCoordinateSystem2D(item, false);
                base._views[i].IsCoordinateSystemBtnChecked = item.Shown;
            }
            if (base.ProjectStorage.IsEmpty)
            {
                base.ShowReferenceDataOnUiThreadAndRefreshCanvas();
            }
        }

        public override void RescaleCoordSystem(int frameWidth, int frameHeight)
        {
            CoordinateSystem2D[] items = this._coordinateSystems2D.GetValues<CoordinateSystem2D>();
            for (int i = 0; i < items.Length; i++)
            {
                CoordinateSystem2D systems = items[i];
                if (systems.Default)
                {
                    // Each default system is offset along x by its index times the frame width.
                    // For example, with width 1920, system 2 gets offset 3840.
                    double? offsetX = new double?((double) (i * frameWidth));
                    systems.RescaleToFrameAndReset(frameWidth, frameHeight, offsetX);
                }
            }
        }

        /// <summary>
        /// Showing the systems while the metrology tool is on (as read from system 0) requires
        /// every shown frame in the scene group. A single missing frame produces a warning, returns
        /// false and changes nothing.
        /// </summary>
        public override bool SetCoordSystemShown(bool value)
        {
            if (value && this._coordinateSystems2D[0].Value.MetrologyToolShown)
            {
                using (DisposableIList<CountedRef<CameraFrameData>> list = base.ShownFramesManager.GetShownFrames(((IView) base._views[0]).Id.SceneGroupIndex))
                {
                    if (list.Any<CountedRef<CameraFrameData>>(item => item == null))
                    {
                        base.MessageReporter.ReportWarning(PresenterBaseStrings.metrologyToolWarning, false);
                        return false;
                    }
                }
            }
            // The new value is applied to every system inside the blocking runner. Each change
            // reaches CoordinateSystem_PropertyChanged through the subscriptions.
            base.MessageReporter.RunBlockingWithReporting(() => this._coordinateSystems2D.ForEach(item => item.Value.Shown = value), null);
            return true;
        }

        /// <summary>
        /// Mirrors SetCoordSystemShown: enabling the tool while the systems are shown needs all
        /// frames present. Otherwise it warns and returns false.
        /// </summary>
        public override bool SetMetrologyToolShown(bool value)
        {
            if (value && this._coordinateSystems2D[0].Value.Shown)
            {
                using (DisposableIList<CountedRef<CameraFrameData>> list = base.ShownFramesManager.GetShownFrames(((IView) base._views[0]).Id.SceneGroupIndex))
                {
                    if (list.Any<CountedRef<CameraFrameData>>(item => item == null))
                    {
                        base.MessageReporter.ReportWarning(PresenterBaseStrings.metrologyToolWarning, false);
                        return false;
                    }
                }
            }
            base.MessageReporter.RunBlockingWithReporting(() => this._coordinateSystems2D.ForEach(item => item.Value.MetrologyToolShown = value), null);
            return true;
        }

        /// <summary>
        /// Builds or clears the distortion map for one view, using its coordinate system and shown
        /// frame.
        /// </summary>
        public override void ShowOrHideDistortionsMap(int viewIndex, System.Drawing.Size frameResolution)
        {
            CoordinateSystem2D systems = (CoordinateSystem2D) this._coordinateSystems2D[viewIndex].Value;
            IGLCanvasWithToolsView view = base._views[viewIndex];
            if (systems.DistortionsMapShown)
            {
                // A non-empty frameResolution argument wins. An empty one means the shown frame's
                // resolution for that view's camera is used.
                System.Drawing.Size size = frameResolution.IsEmpty ? base.ShownFramesManager.GetShownFrameResolution(base._sceneIndex, ((IView) view).Id.CamStorageIndex) : frameResolution;
                if (size.IsEmpty)
                {
                    // With no resolution available, the map flag is cleared on all systems, not
                    // only this one.
                    this._coordinateSystems2D.ForEach(item => item.Value.DistortionsMapShown = false);
                }
                else
                {
                    double xMapMm;
                    double yMapMm;
                    // The map is built at frame size. The out values carry its extent in
                    // millimetres to the view.
                    float[,] distortionsMap = systems.CreateDistortionsMap(size.Width, size.Height, out xMapMm, out yMapMm);
                    view.ShowOrHideDistortionsMap(true, distortionsMap, xMapMm, yMapMm);
                }
            }
            else
            {
                view.ShowOrHideDistortionsMap(false, null, 0.0, 0.0);
            }
        }

        /// <summary>
        /// A metrology parameter change redraws every view when all shown frames exist. Otherwise
        /// it switches the metrology tool off on all systems.
        /// </summary>
        protected override void PresentationSettings_PropertyChanged(object sender, PresentationSettingPropertyName name)
        {
            if (name == PresentationSettingPropertyName.MetrologyToolParameters)
            {
                using (DisposableIList<CountedRef<CameraFrameData>> list = base.ShownFramesManager.GetShownFrames(((IView) base._views[0]).Id.SceneGroupIndex))
                {
                    if (list.All<CountedRef<CameraFrameData>>(item => item != null))
                    {
                        base.MessageReporter.RunBlockingWithReporting(delegate {
                            for (int i = 0; i < base._views.Count; i++)
                            {
                                IGLCanvasWithToolsView view = base._views[i];
                                // System 0's flags decide for all views whether the coordinate
                                // system is resent before redrawing.
                                if (this._coordinateSystems2D[0].Value.Shown && this._coordinateSystems2D[0].Value.MetrologyToolShown)
                                {
                                    view.SetCoordinateSystem2D(this._coordinateSystems2D[i].Value, false);
                                }
                                view.RunOnUiThread(delegate {
                                    view.DisplaySceneImage(list[i].GetValueOrNull<CameraFrameData>(), this._shownFrameMotionMatrices[i], this._shownFrameMotionSystems[i]);
                                    view.RefreshCanvas();
                                });
                            }
                        }, null);
                    }
                    else
                    {
                        this._coordinateSystems2D.ForEach(item => item.Value.MetrologyToolShown = false);
                    }
                }
            }
            // The base handler runs after the metrology handling for every property name,
            // including this one.
            base.PresentationSettings_PropertyChanged(sender, name);
        }
    }
}
