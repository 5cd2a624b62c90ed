/*
 * A WinForms user control that shows camera frames merged on one OpenGL 2D canvas, with a vertical
 * toolbar beside it and a stack of overlays drawn on top: the merged image, the full-field result
 * area, the coordinate-system marker, the primitive and probe overlays, the caliper line and a
 * trial watermark. The constructor builds the overlays and wires the toolbar. Reinitialize must
 * run once Id is set, because it chooses the mono or stereo presenter and resets the overlays. The
 * presenter pushes data in through the view members. Toolbar changes go back to it through
 * Link.RunEventHandler, and some buttons are reverted when it refuses. The shared _is2D flag
 * decides how button states map to the canvas flip and rotate flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.TesterTypes;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Base.Panels;
using EvraRen.Presenter.Base.Panels.Views;
using EvraRen.UI.Base.Controls.Overlays;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvasBase;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps;
using OpenGLCanvas2DProps.HUDs;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;

namespace EvraRen.UI.Base.Panels
{
    public partial class MergedGLCanvasPanel : UserControl, IMergedGLCanvasPanelView
    {
        /// <summary>
        /// Assigned in Reinitialize, which reuses a presenter from the factory when there is one
        /// and creates it otherwise. It stays null until then, so any handler that reads
        /// Presenter.Value before Reinitialize throws.
        /// </summary>
        private Lazy<MergedGLCanvasPresenter> Presenter;

        /// <summary>
        /// Draws the camera frames. Its Size and TopLeft place the caliper and feed the
        /// coordinate-system metrics, and its Visible flag gates primitive entry and image export.
        /// </summary>
        private readonly MergedImageOverlay _mergedImageOverlay;
        /// <summary>
        /// Full-field result overlay. It is hidden for reference data and shown only when deformed
        /// data carries full-field results.
        /// </summary>
        private readonly ResultingAreaOverlay _resultingAreaOverlay;
        /// <summary>
        /// Coordinate-system marker. Reinitialize clears it to null, and it is set again only by
        /// SetCoordinateSystem2D with index 0.
        /// </summary>
        private readonly CoordinateSystem2DOverlay _coordinateSystem2DOverlay;
        /// <summary>
        /// Holds exactly one line, created in the constructor. The caliper methods read it with
        /// Lines.Single, which throws if that count ever changes.
        /// </summary>
        private readonly LinesOverlay _caliperToolOverlay;
        /// <summary>
        /// The nine primitive overlays created in the constructor. Reinitialize, ReleaseResources
        /// and the data and template setters treat them as one group.
        /// </summary>
        private readonly List<PrimitivesOverlayBase> _allPrimitivesOverlays = new List<PrimitivesOverlayBase>();
        /// <summary>
        /// Shows the word "Trial" over the canvas, visible only under a trial license.
        /// </summary>
        private MessageHud _watermarkHud;
        /// <summary>
        /// True for Mono and StitchedMono scenes, set in Reinitialize and false before it. It
        /// drives the swapped flip and rotate mapping and gates the caliper.
        /// </summary>
        private bool _is2D;
        /// <summary>
        /// Set when overlay interactivity is off. UpdateCustomCursor gives it priority over
        /// _primitivesAddedCursor.
        /// </summary>
        private bool _interactivityUnavailableCursor;
        private bool _primitivesAddedCursor;
        /// <summary>
        /// Combined with _showCoordSystem.Checked. The metrology button is enabled only when both
        /// are true.
        /// </summary>
        private bool _metrologyToolEnabled = true;
        private bool _probeSelectionEnabled = true;

        #region IView implementation

        /// <summary>
        /// Supplies SceneType, CameraCount and CamStorageIndex to Reinitialize,
        /// SetCoordinateSystem2D and SetCameraFrameData.
        /// </summary>
        public WindowId Id { get; set; }

        /// <summary>
        /// Most members route their work through this link. Some setters return early when it is
        /// null, while others dereference it directly.
        /// </summary>
        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        /// <summary>
        /// Explicit interface member that reads and writes the control's own Enabled property.
        /// </summary>
        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        /// <summary>
        /// Resets the panel for the scene described by Id. It picks a presenter, sets button
        /// visibility, clears the merged image and coordinate system, and passes the scene flags to
        /// every overlay.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
            // Mono and StitchedMono scenes are shown as 2D. Only plain Stereo uses the stereo
            // path, hides the coordinate system and metrology buttons, and rejects the caliper.
            _is2D = Id.SceneType == SceneGroupConfigType.Mono || Id.SceneType == SceneGroupConfigType.StitchedMono;
            // Width templates are reported as supported only for plain Mono, not for StitchedMono.
            bool isWidthSupported = Id.SceneType == SceneGroupConfigType.Mono;
            // False only for a Stereo scene whose CamStorageIndex is not 0. For example, Stereo
            // with index 1 gives false, while Mono with index 1 gives true.
            bool areConversionsSupported = (Id.SceneType != SceneGroupConfigType.Stereo || Id.CamStorageIndex == 0);
            // Both branches first try to reuse an existing MergedGLCanvasPresenter. The scene type
            // matters only when a new one has to be created.
            if (_is2D)
                Presenter = factory.GetPresenter<MergedGLCanvasPresenter>() ?? factory.CreatePresenter<MergedGLCanvasMonoPresenter, MergedGLCanvasPresenter>();
            else
                Presenter = factory.GetPresenter<MergedGLCanvasPresenter>() ?? factory.CreatePresenter<MergedGLCanvasStereoPresenter, MergedGLCanvasPresenter>();

            // Stereo scenes hide the coordinate-system and metrology buttons.
            _showCoordSystem.Visible = _is2D;
            _showMetrologyTool.Visible = _is2D;

            _mergedImageOverlay.Clear();
            if (Id.CameraCount > 0)
            {
                // Stereo counts one merged image per pair, so a stereo scene with 4 cameras gives
                // 2. A CameraCount of 0 leaves the overlay cleared with no count set.
                _mergedImageOverlay.SetCameraCount(_is2D ? Id.CameraCount : (Id.CameraCount / 2));
            }
            _coordinateSystem2DOverlay.SetCoordinateSystem(null);
            _resultingAreaOverlay.ReinitCameraStatus(_is2D);
            // Each primitive overlay gets the 2D, width and conversion flags computed above.
            _allPrimitivesOverlays.ForEach(item => item.ReinitCameraStatus(_is2D, isWidthSupported, areConversionsSupported));
        }

        /// <summary>
        /// Disposes the primitive overlays and the result overlay before the canvas they were
        /// created on.
        /// </summary>
        public void ReleaseResources()
        {
            _allPrimitivesOverlays.ForEach(item => item.Dispose());
            _resultingAreaOverlay.Dispose();
            _openGLCanvas.Dispose();
        }

        /// <summary>
        /// Redraws directly, without going through Link.
        /// </summary>
        public void RefreshCanvas()
        {
            _openGLCanvas.RefreshWindow();
        }

        /// <summary>
        /// Forwards to the presenter through Link.RunBlocking.
        /// </summary>
        public void UncheckRefDataModifiers()
        {
            Link.RunBlocking(() => Presenter.Value.UncheckRefDataModifiers());
        }

        /// <summary>
        /// Forwards the frame step to the presenter through Link.RunBlocking.
        /// </summary>
        public void AdvanceFrame(int frameOffset)
        {
            Link.RunBlocking(() => Presenter.Value.AdvanceFrame(frameOffset));
        }
        #endregion

        #region IMergedGLCanvasPanelView implementation

        [DefaultValue(true)]
        public bool ToolStripVisible
        {
            get { return _toolStrip.Visible; }
            set { _toolStrip.Visible = value; }
        }

        [DefaultValue(true)]
        public bool ProbeSelectionEnabled
        {
            get { return _probeSelectionEnabled; }
            set { _probeSelectionEnabled = value; }
        }

        /// <summary>
        /// The getter reads the button's Enabled state. The setter does nothing without a Link or
        /// when the value is unchanged. Locking paints the button red, checks and enables it and
        /// shows the locked icon. Unlocking restores the control color, unchecks and disables it
        /// and shows the unlock icon. The red fill relies on MyToolStripRenderer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsReferenceFrameLocked
        {
            get { return _lockReference.Enabled; }
            set
            {
                if (Link == null)
                    return;

                if (_lockReference.Enabled == value)
                    return;

                Link.RunBlocking(() =>
                                 {
                                     _lockReference.BackColor = value ? Color.Red : SystemColors.Control;
                                     _lockReference.Checked = value;
                                     _lockReference.Enabled = value;
                                     _lockReference.Image = (value ? UIBaseResources.lockedIcon : UIBaseResources.unlockIcon).ToBitmap();
                                 });
            }
        }

        /// <summary>
        /// Writes are silently dropped while Link is null.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsCoordinateSystemBtnEnabled
        {
            get { return _showCoordSystem.Enabled; }
            set
            {
                if (Link != null)
                {
                    Link.RunBlocking(() =>
                                     {
                                         _showCoordSystem.Enabled = value;
                                     });
                }
            }
        }

        /// <summary>
        /// Besides the check state, it re-enables the metrology button only when the coordinate
        /// system is shown and the metrology tool is allowed. Changing Checked raises the
        /// CheckedChanged event wired in RegisterUIEvents.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsCoordinateSystemBtnChecked
        {
            get { return _showCoordSystem.Checked; }
            set
            {
                if (Link == null)
                    return;

                Link.RunBlocking(() =>
                                 {
                                     _showCoordSystem.Checked = value;
                                     _showMetrologyTool.Enabled = value && _metrologyToolEnabled;
                                 });
            }
        }

        /// <summary>
        /// Write-only. False sets the busy cursor and turns off interactivity on the primitive
        /// overlays and the result overlay. The coordinate-system and caliper overlays are left as
        /// they are.
        /// </summary>
        public bool OverlayInteractivityEnabled
        {
            set
            {
                Link.RunBlocking(() =>
                                 {
                                     _interactivityUnavailableCursor = !value;
                                     UpdateCustomCursor();
                                     _allPrimitivesOverlays.ForEach(item => item.InteractivityEnabled = value);
                                     _resultingAreaOverlay.InteractivityEnabled = value;
                                 });
            }
        }

        /// <summary>
        /// Runs directly, without Link. True selects the cross cursor, unless the busy cursor takes
        /// precedence, and disables the canvas's own event handling.
        /// </summary>
        public bool ArePrimitivesAdded
        {
            set
            {
                _primitivesAddedCursor = value;
                UpdateCustomCursor();
                _openGLCanvas.EventHandlingDisabled = value;
            }
        }

        /// <summary>
        /// Stores the flag and applies the same rule as IsCoordinateSystemBtnChecked, so the
        /// metrology button needs both flags.
        /// </summary>
        public void SetMetrologyToolEnabled(bool value)
        {
            Link.RunBlocking(() =>
                             {
                                 _metrologyToolEnabled = value;
                                 _showMetrologyTool.Enabled = value && _showCoordSystem.Checked;
                             });
        }

        public void SetVideoSavingEnabled(bool value)
        {
            Link.RunBlocking(() =>
                             {
                                 _saveVideoSequence.Enabled = value;
                             });

        }

        /// <summary>
        /// Only one of the save and stop buttons is visible at a time.
        /// </summary>
        public void SetStopVideoVisible(bool visible)
        {
            Link.RunBlocking(() =>
                             {
                                 _saveVideoSequence.Visible = !visible;
                                 _stopVideoSequence.Visible = visible;
                             });
        }

        /// <summary>
        /// Applies both sizes to every primitive overlay and redraws, without going through Link.
        /// ShowDeformedTrackedData resets these sizes to Size.Empty for non-reference frames.
        /// </summary>
        public void SetTemplateSize(Size templateSize, Size widthTemplateSize)
        {
            foreach (var item in _allPrimitivesOverlays)
            {
                item.TemplateSize = templateSize;
                item.WidthTemplateSize = widthTemplateSize;
            }
            _openGLCanvas.RefreshWindow();
        }

        public void SetVectorMultiplier(float vectorMultiplier, bool refreshCanvas)
        {
            Link.RunBlocking(() =>
                             {
                                 _openGLCanvas.VectorMultiplier = vectorMultiplier;
                                 if (refreshCanvas)
                                 {
                                     _openGLCanvas.RefreshWindow();
                                 }
                             });
        }

        /// <summary>
        /// Turns the color array into a counted texture reference through OpenGLCanvasHelper and
        /// hands it to the result overlay.
        /// </summary>
        public void SetColorScheme(uint[] colorScale, bool refreshCanvas)
        {
            Link.RunBlocking(() =>
                             {
                                 CountedRef<ManagedTexture> texture = OpenGLCanvasHelper.GetColorScaleTexture(colorScale);
                                 _resultingAreaOverlay.SetColorScale(texture);
                                 if (refreshCanvas)
                                 {
                                     _openGLCanvas.RefreshWindow();
                                 }
                             });
        }

        /// <summary>
        /// The buttons mirror the stored parameters exactly. The canvas gets mapped values: in 2D
        /// the vertical flip is inverted and left and right rotation are swapped. For example,
        /// RotatedL true in 2D checks _rotateLeft but sets the canvas RotateRight.
        /// </summary>
        public void RestoreCameraParameters(CameraUIParameters cameraParams)
        {
            Link.RunBlocking(() =>
                             {
                                 _openGLCanvas.FlipVertically = _is2D ? !cameraParams.FlippedV : cameraParams.FlippedV;
                                 _flipVertically.Checked = cameraParams.FlippedV;
                                 // The horizontal flip and hidden labels use the same value for
                                 // the button and the canvas.
                                 _openGLCanvas.FlipHorizontally = _flipHorizontally.Checked = cameraParams.FlippedH;
                                 _openGLCanvas.RotateLeft = _is2D ? cameraParams.RotatedR : cameraParams.RotatedL;
                                 _rotateLeft.Checked = cameraParams.RotatedL;
                                 _openGLCanvas.RotateRight = _is2D ? cameraParams.RotatedL : cameraParams.RotatedR;
                                 _rotateRight.Checked = cameraParams.RotatedR;
                                 _openGLCanvas.HideLabels = _hideLabels.Checked = cameraParams.LabelsHidden;
                             });
        }

        /// <summary>
        /// Every primitive overlay receives the whole array, but the result overlay uses only
        /// element 0, so at least one element is required.
        /// </summary>
        public void InitReferenceData(params ReferenceTrackedData[] trackedDataPx)
        {
            Link.RunBlocking(
                () =>
                {
                    _allPrimitivesOverlays.ForEach(item => item.ReinitReferenceData(trackedDataPx));
                    _resultingAreaOverlay.ReinitReferenceData(trackedDataPx[0]);
                }
            );
        }

        /// <summary>
        /// Index 0 drives the canvas orientation, the marker, the metrology check state and the
        /// warning label. Other indexes only update the merged image mapping, and only when
        /// mappingChanged is true.
        /// </summary>
        public void SetCoordinateSystem2D(int index, CoordinateSystem2D coordSystem, bool mappingChanged, bool refreshCanvas)
        {
            Link.RunBlocking(() =>
                             {
                                 // Captured before the marker is replaced, so the redraw test
                                 // below covers a marker that was visible as well as one that is
                                 // visible now.
                                 bool markerVisible = _coordinateSystem2DOverlay.Visible;
                                 if (index == 0)
                                 {
                                     // A unit vector from the origin to the X point, scaled by
                                     // PxToMmRatio. For example, Point0Px (0,0), PointXPx (0,10)
                                     // and ratio 0.5 give (0,0.5), which becomes PointF(0,-0.5)
                                     // after the Y axis is negated.
                                     DoublePoint orientationPx = (coordSystem.PointXPx - coordSystem.Point0Px).GetNormalized() * coordSystem.PxToMmRatio;
                                     _openGLCanvas.TemplateOrientation = new PointF((float)orientationPx.X, (float)(-orientationPx.Y));
                                     _coordinateSystem2DOverlay.SetCoordinateSystem(coordSystem);
                                     // Setting Checked raises the metrology CheckedChanged event,
                                     // which goes to the presenter.
                                     _showMetrologyTool.Checked = coordSystem.MetrologyToolShown;
                                     // The warning shows only for StitchedMono when the
                                     // coordinate system is not user defined.
                                     _coordinateSystemWarningLabel.Visible = !coordSystem.UserDefined && Id.SceneType == SceneGroupConfigType.StitchedMono;
                                 }

                                 if (mappingChanged)
                                 {
                                     _mergedImageOverlay.UpdateCoordinateSystem(index, coordSystem);
                                 }

                                 if (refreshCanvas)
                                 {
                                     // Redraws when the mapping changed, or when the merged image
                                     // is visible and the marker was or is visible.
                                     if (mappingChanged || (_mergedImageOverlay.Visible && (markerVisible || _coordinateSystem2DOverlay.Visible)))
                                     {
                                         _openGLCanvas.RefreshWindow();
                                     }
                                 }
                             });
        }

        /// <summary>
        /// Updates the merged image with new frames, checks that they share one resolution,
        /// refreshes overlay metrics and export buttons, and re-centers the caliper in 2D when the
        /// image size changes.
        /// </summary>
        public void SetCameraFrameData(CameraFrameData[] frames)
        {
            var metrologySettings = SettingsLocator.Instance.GetSettings<PresentationSettings>().MetrologyToolParameters;
            bool isStereo = (Id.SceneType == SceneGroupConfigType.Stereo);
            // Subpixel mode needs both the metrology setting and a non-Stereo scene. It is
            // computed from SceneType directly rather than from _is2D.
            bool acceptSubpixel = metrologySettings.SubpixelModeEnabled && !isStereo;
            _openGLCanvas.SubpixelModeEnabled = acceptSubpixel;
            // The size before the update, compared afterwards to detect a change.
            DoublePoint currentSize = _mergedImageOverlay.Size;
            var firstFrame = frames.FirstOrDefault(frame => frame != null);
            // Taken from the first non-null frame. If every frame is null the resolution is
            // Size.Empty and the consistency check below is skipped.
            Size frameResolution = (firstFrame != null) ? new Size(firstFrame.Width, firstFrame.Height) : Size.Empty;
            // Any non-null frame that differs throws. For example, a 1920x1080 frame next to a
            // 1280x1024 frame throws NotSupportedException before either overlay is touched.
            if (!frameResolution.IsEmpty && frames.Any(frame => frame != null && (frame.Width != frameResolution.Width || frame.Height != frameResolution.Height)))
                throw new NotSupportedException("Different resolutions among related images are not supported by the merged canvas panel!");
            _mergedImageOverlay.FrameResolution = frameResolution;
            _resultingAreaOverlay.FrameResolution = frameResolution;
            // Each array position is passed as the image index, null entries included.
            frames.ForEach((item, id) => _mergedImageOverlay.UpdateDisplayedImage(id, item));
            // Must follow the image update, because TopLeft and Size come from the updated
            // overlay.
            _coordinateSystem2DOverlay.SetCanvasMetrics(_mergedImageOverlay.TopLeft, _mergedImageOverlay.Size);
            _allPrimitivesOverlays.ForEach(item => item.PrimitiveEntryEnabled = _mergedImageOverlay.Visible);
            // Copying and saving are available only while the merged image is visible.
            _copyToClipboard.Enabled = _saveImageAs.Enabled = _mergedImageOverlay.Visible;
            // Any difference in width or height counts as a change.
            if (Math.Abs(currentSize.X - _mergedImageOverlay.Size.X) > double.Epsilon
                || Math.Abs(currentSize.Y - _mergedImageOverlay.Size.Y) > double.Epsilon)
            {
                if (_is2D) // currently, the caliper is supposed to be 2D only
                    ReinitCaliper();
            }
        }

        /// <summary>
        /// Reference frames: every primitive overlay becomes editable and opaque and receives the
        /// data, and the full-field result overlay is hidden.
        /// </summary>
        public void ShowReferenceTrackedData(ReferenceTrackedData trackedDataPx, GraphFrameData graphDataMm)
        {
            foreach (var item in _allPrimitivesOverlays)
            {
                item.ManipulationEnabled = true;
                item.SelectionEnabled = ProbeSelectionEnabled;
                item.SetTransparency(false);
                item.SetTrackedData(trackedDataPx, graphDataMm);
            }
            _resultingAreaOverlay.Visible = false;
        }

        /// <summary>
        /// Deformed frames: primitives are editable only when isReference is true. Null data makes
        /// them transparent and redraws their existing renderables. Data without graph data also
        /// only redraws.
        /// </summary>
        public void ShowDeformedTrackedData(DeformedTrackedData trackedDataPxOrMm, GraphFrameData graphDataMm, bool isReference)
        {
            if (!isReference)
            {
                // Clears the template sizes from SetTemplateSize. Nothing in this method restores
                // them.
                foreach (var item in _allPrimitivesOverlays)
                {
                    item.TemplateSize = Size.Empty;
                    item.WidthTemplateSize = Size.Empty;
                }
            }
            foreach (var item in _allPrimitivesOverlays)
            {
                item.ManipulationEnabled = isReference;
                item.SelectionEnabled = ProbeSelectionEnabled;
                item.SetTransparency(trackedDataPxOrMm == null);
                if (trackedDataPxOrMm != null && graphDataMm != null)
                {
                    item.SetTrackedData(trackedDataPxOrMm, graphDataMm);
                }
                else
                {
                    item.UpdateRenderables();
                }
            }
            _resultingAreaOverlay.TransparencyEnabled = trackedDataPxOrMm == null;
            // Shown only when data exists and reports full-field results.
            _resultingAreaOverlay.Visible = trackedDataPxOrMm != null && trackedDataPxOrMm.FullfieldResultsAvailable;
            // With no data, the result overlay keeps its old data and is only redrawn.
            if (trackedDataPxOrMm != null)
            {
                _resultingAreaOverlay.SetTrackedData(trackedDataPxOrMm);
            }
            else
            {
                _resultingAreaOverlay.UpdateRenderables();
            }
        }

        public void ResetScaleRange()
        {
            Link.RunBlocking(() =>
                             {
                                 _resultingAreaOverlay.ResetColorScale();
                             });
        }

        /// <summary>
        /// The size of the canvas's captured area of interest, read directly without Link.
        /// </summary>
        public Size GetDisplayedImageSize
        {
            get
            {
                return _openGLCanvas.GetCapturedAoi().Size;
            }
        }

        /// <summary>
        /// The bitmap is handed out through the closure and stays null if the canvas returns none.
        /// The caller owns it, and both export handlers dispose it with using.
        /// </summary>
        public Bitmap AcquireDisplayedImage(bool includeAlphaChannelToRGB)
        {
            Bitmap image = null;
            Link.RunBlocking(() =>
                                 {
                                     image = _openGLCanvas.GetDisplayedImage(includeAlphaChannelToRGB);
                                 });
            return image;
        }

        #endregion

        /// <summary>
        /// Builds the canvas, overlays and toolbar wiring. In design mode it stops after
        /// InitializeComponent, so the overlay fields stay null and the runtime members must not be
        /// used.
        /// </summary>
        public MergedGLCanvasPanel()
        {
            InitializeComponent();

            if (FormExtensions.IsInDesignMode())
                return;

            // Needed for the red fill of the locked reference button.
            _toolStrip.Renderer = new MyToolStripRenderer();

            SystemSettings systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            _openGLCanvas.InitGL(systemSettings.DebuggingParameters.UseOpenGlDebugContext);
            _openGLCanvas.FitToWindow();
            // AutoRefresh is switched off after the first fit. From then on the class calls
            // RefreshWindow itself after each change.
            _openGLCanvas.AutoRefresh = false;

            _mergedImageOverlay = new MergedImageOverlay(_openGLCanvas);
            // Copies the overlay's inverted and clipping state onto the buttons whenever it
            // reports a change, then redraws. Setting those Checked values raises the buttons' own
            // CheckedChanged events.
            _mergedImageOverlay.PropertyChanged += (s, e) =>
                                                   Link.RunEventHandler(() =>
                                                                       {
                                                                           _invertColors.Checked = _mergedImageOverlay.Inverted;
                                                                           _showClippings.Checked = _mergedImageOverlay.Clippings;
                                                                           _openGLCanvas.RefreshWindow();
                                                                       });
            _resultingAreaOverlay = new ResultingAreaOverlay(_openGLCanvas);

            var surfaces = new SurfacesOverlay(_openGLCanvas);
            _allPrimitivesOverlays.Add(surfaces);
            var strainGauges = new StrainGaugesOverlay(_openGLCanvas);
            _allPrimitivesOverlays.Add(strainGauges);

            // Display-only marker: manipulation and selection are turned off.
            _coordinateSystem2DOverlay = new CoordinateSystem2DOverlay(_openGLCanvas, false)
                                         {
                                             ManipulationAndSelectionEnabled = false
                                         };

            var pointProbeOverlay = new PointProbesOverlay(_openGLCanvas);
            var calibProbesOverlay = new CalibrationProbesOverlay(_openGLCanvas);
            var lineProbesOverlay = new LineProbesOverlay(_openGLCanvas);
            var chainProbesOverlay = new ChainProbesOverlay(_openGLCanvas);
            var polylineProbesOverlay = new PolylineProbesOverlay(_openGLCanvas);
            var forceGaugesOverlay = new ForceGaugesOverlay(_openGLCanvas);
            var pointGroupsOverlay = new PointGroupsOverlay(_openGLCanvas);
            _allPrimitivesOverlays.Add(pointProbeOverlay);
            _allPrimitivesOverlays.Add(calibProbesOverlay);
            _allPrimitivesOverlays.Add(lineProbesOverlay);
            _allPrimitivesOverlays.Add(chainProbesOverlay);
            _allPrimitivesOverlays.Add(polylineProbesOverlay);
            _allPrimitivesOverlays.Add(forceGaugesOverlay);
            _allPrimitivesOverlays.Add(pointGroupsOverlay);

            // Starts hidden until the caliper button is checked. It is registered with the canvas
            // explicitly below.
            _caliperToolOverlay = new LinesOverlay(_openGLCanvas, false)
                                  {
                                      Visible = false,
                                  };
            // One brown line with arrows at both ends. Its two markers are what the user drags.
            var caliperLine = new MarkerLine(
                new CompositeMarker { Color = Color.SaddleBrown },
                new CompositeMarker { Color = Color.SaddleBrown })
            {
                StartsWithArrow = true,
                EndsWithArrow = true,
                LineColor = Color.SaddleBrown,
            };
            _caliperToolOverlay.Lines.Add(caliperLine);
            // Each drag recomputes the length label and redraws.
            _caliperToolOverlay.MarkerMoved += CaliperToolOverlay_MarkerMoved;
            _openGLCanvas.RegisterOverlay(_caliperToolOverlay);

            // Large, italic, semi-transparent text, visible only when the license designation is
            // Trial.
            _watermarkHud = new MessageHud(_openGLCanvas, false)
                            {
                                Message = "Trial",
                                EmSize = 240,
                                FontStyle = FontStyle.Italic,
                                Transparency = 0.75f,
                                Visible = RegistrationManager.Instance.CurrentLicense.LicenseDesignation == LicenseDesignation.Trial
                            };
            _openGLCanvas.RegisterOverlay(_watermarkHud);

            // Called once every overlay and the HUD above have been created.
            _openGLCanvas.RegisterEvents();

            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);

            RegisterUIEvents();
        }

        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            // The lock button is shown only when the license grants the reference-lock feature.
            _lockReference.Visible = mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_ReferenceLock);
        }

        /// <summary>
        /// Wires every toolbar button, plus canvas property and mouse changes, to handlers that run
        /// through Link.RunEventHandler.
        /// </summary>
        private void RegisterUIEvents()
        {
            _lockReference.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                           {
                                                                               // A check made by the user is always reverted, so
                                                                               // the button can only unlock. An uncheck asks the
                                                                               // presenter to unlock, and the check is restored
                                                                               // when the presenter returns false.
                                                                               if (_lockReference.Checked || !Presenter.Value.UnlockReference())
                                                                                   Link.RunBlocking(() => { _lockReference.Checked = !_lockReference.Checked; });
                                                                           });

            _showCoordSystem.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                             {
                                                                                 // When the presenter refuses, the button is flipped
                                                                                 // back, which raises CheckedChanged once more.
                                                                                 if (!Presenter.Value.SetCoordSystemShown(_showCoordSystem.Checked))
                                                                                     _showCoordSystem.Checked = !_showCoordSystem.Checked;
                                                                             });
            _showMetrologyTool.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                               {
                                                                                   if (!Presenter.Value.SetMetrologyToolShown(_showMetrologyTool.Checked))
                                                                                       _showMetrologyTool.Checked = !_showMetrologyTool.Checked;
                                                                               });

            _fitToWindow.Click += (s, e) => Link.RunEventHandler(() =>
                                                                 {
                                                                     _openGLCanvas.FitToWindow();
                                                                     _openGLCanvas.RefreshWindow();
                                                                 });
            _zoomOneToOne.Click += (s, e) => Link.RunEventHandler(() =>
                                                                 {
                                                                     _openGLCanvas.SetZoomOneToOne();
                                                                     _openGLCanvas.RefreshWindow();
                                                                 });
            _invertColors.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                          {
                                                                              // The overlay then raises PropertyChanged, and that
                                                                              // handler syncs the buttons and redraws.
                                                                              _mergedImageOverlay.Inverted = _invertColors.Checked;
                                                                              _openGLCanvas.RefreshWindow();
                                                                          });
            _showClippings.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                           {
                                                                               _mergedImageOverlay.Clippings = _showClippings.Checked;
                                                                               _openGLCanvas.RefreshWindow();
                                                                           });
            _flipVertically.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                            {
                                                                                Presenter.Value.SetFlipV(_flipVertically.Checked);
                                                                                // In 2D the canvas flag is the inverse of the
                                                                                // button, so an unchecked button gives a canvas
                                                                                // FlipVertically of true.
                                                                                _openGLCanvas.FlipVertically = _is2D ? !_flipVertically.Checked : _flipVertically.Checked;
                                                                                _openGLCanvas.RefreshWindow();
                                                                            });
            _flipHorizontally.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                              {
                                                                                  Presenter.Value.SetFlipH(_flipHorizontally.Checked);
                                                                                  _openGLCanvas.FlipHorizontally = _flipHorizontally.Checked;
                                                                                  _openGLCanvas.RefreshWindow();
                                                                              });
            _rotateLeft.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                        {
                                                                            Presenter.Value.SetRotateL(_rotateLeft.Checked);
                                                                            // In 2D the left-rotate button drives the canvas's
                                                                            // right rotation. _rotateRight below mirrors this.
                                                                            if (_is2D)
                                                                                _openGLCanvas.RotateRight = _rotateLeft.Checked;
                                                                            else
                                                                                _openGLCanvas.RotateLeft = _rotateLeft.Checked;
                                                                            _openGLCanvas.RefreshWindow();
                                                                        });
            _rotateRight.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                         {
                                                                             Presenter.Value.SetRotateR(_rotateRight.Checked);
                                                                             if (_is2D)
                                                                                 _openGLCanvas.RotateLeft = _rotateRight.Checked;
                                                                             else
                                                                                 _openGLCanvas.RotateRight = _rotateRight.Checked;
                                                                             _openGLCanvas.RefreshWindow();
                                                                         });
            _hideLabels.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                         {
                                                                             Presenter.Value.SetLabelsHidden(_hideLabels.Checked);
                                                                             _openGLCanvas.HideLabels = _hideLabels.Checked;
                                                                             _openGLCanvas.RefreshWindow();
                                                                         });
            _caliperTool.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                          {
                                                                              _caliperToolOverlay.Visible = _caliperTool.Checked;
                                                                              _openGLCanvas.RefreshWindow();
                                                                          });
            _copyToClipboard.Click += (s, e) => Link.RunEventHandler(() =>
                                                                     {
                                                                         // The clipboard keeps a copy of the bitmap, which is
                                                                         // disposed as soon as the using block ends.
                                                                         using (var image = AcquireDisplayedImage(true))
                                                                         {
                                                                             if (image != null)
                                                                                 Clipboard.SetDataObject(image, true);
                                                                         }
                                                                     });
            _saveImageAs.Click += (s, e) => Link.RunEventHandler(() =>
                                                                 {
                                                                     // The image is acquired only after the dialog
                                                                     // returns OK and is saved under the chosen file
                                                                     // name.
                                                                     if (_saveAs.ShowDialog() == DialogResult.OK)
                                                                     {
                                                                         using (var image = AcquireDisplayedImage(true))
                                                                         {
                                                                             if (image != null)
                                                                                 image.Save(_saveAs.FileName);
                                                                         }
                                                                     }
                                                                 });
            _saveVideoSequence.Click += (s, e) => Link.RunEventHandler(() =>
                     {
                         Presenter.Value.SaveVideoSequence();
                     });
            _stopVideoSequence.Click += (s, e) => Link.RunEventHandler(() =>
                     {
                         Presenter.Value.StopVideoSequence();
                     });
            _clipBackground.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
                                                                             {
                                                                                 // Only the canvas flag is set here, with no redraw.
                                                                                 _openGLCanvas.ClipBackground = _clipBackground.Checked;
                                                                             });
            // Copies canvas flip, rotate and label state back onto the buttons using the same
            // mapping as the toolbar handlers.
            _openGLCanvas.PropertyChanged += (s, e) => Link.RunEventHandler(() =>
                                                                            {
                                                                                _flipVertically.Checked = _is2D ? !_openGLCanvas.FlipVertically : _openGLCanvas.FlipVertically;
                                                                                _flipHorizontally.Checked = _openGLCanvas.FlipHorizontally;
                                                                                if (_is2D) // in 2D, rotation buttons are in switched mode
                                                                                {
                                                                                    // If the canvas's rotation no longer matches the
                                                                                    // swapped button state, both canvas rotation flags
                                                                                    // are toggled first. For example, with both buttons
                                                                                    // unchecked and the canvas turning RotateLeft on,
                                                                                    // the toggle gives RotateLeft false and RotateRight
                                                                                    // true, so _rotateLeft ends up checked.
                                                                                    if (_rotateLeft.Checked != _openGLCanvas.RotateRight || _rotateRight.Checked != _openGLCanvas.RotateLeft)
                                                                                    {
                                                                                        _openGLCanvas.RotateLeft = !_openGLCanvas.RotateLeft;
                                                                                        _openGLCanvas.RotateRight = !_openGLCanvas.RotateRight;
                                                                                    }
                                                                                }
                                                                                _rotateLeft.Checked = _is2D ? _openGLCanvas.RotateRight : _openGLCanvas.RotateLeft;
                                                                                _rotateRight.Checked = _is2D ? _openGLCanvas.RotateLeft : _openGLCanvas.RotateRight;
                                                                                _hideLabels.Checked = _openGLCanvas.HideLabels;
                                                                            });
            _openGLCanvas.MouseUp += (s, e) => Link.RunEventHandler(() =>
                                                                    {
                                                                        if (Link == null)
                                                                            return;
                                                                        // A right-button release asks the presenter to
                                                                        // uncheck the reference-data modifiers.
                                                                        if (e.Button == MouseButtons.Right)
                                                                        {
                                                                            Presenter.Value.UncheckRefDataModifiers();
                                                                        }
                                                                    });
        }

        /// <summary>
        /// Fills a checked check-on-click button with its own BackColor when that color is neither
        /// Control nor Transparent. Every other button uses the system rendering. In this class
        /// only the locked reference button gets such a color.
        /// </summary>
        private class MyToolStripRenderer: ToolStripSystemRenderer
        {
            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                var button = e.Item as ToolStripButton;
                if (button != null && button.CheckOnClick && button.Checked
                    && button.BackColor != SystemColors.Control
                    && button.BackColor != Color.Transparent)
                {
                    var bounds = new Rectangle(Point.Empty, e.Item.Size);
                    e.Graphics.FillRectangle(new SolidBrush(button.BackColor), bounds);
                }
                else
                {
                    base.OnRenderButtonBackground(e);
                }
            }
        }

        /// <summary>
        /// Priority: the busy cursor when interactivity is unavailable, then the cross cursor while
        /// primitives are being added, otherwise the canvas's automatic cursor.
        /// </summary>
        private void UpdateCustomCursor()
        {
            if (_interactivityUnavailableCursor)
            {
                _openGLCanvas.ReplaceCursor(Cursors.AppStarting);
            }
            else
            {
                if (_primitivesAddedCursor)
                {
                    _openGLCanvas.ReplaceCursor(Cursors.Cross);
                }
                else
                {
                    _openGLCanvas.RestoreAutoCursor();
                }
            }
        }

        /// <summary>
        /// Labels the caliper with the straight-line distance between its two marker positions,
        /// followed by " mm". For example, (320,120) to (320,360) gives 240. It throws in stereo.
        /// </summary>
        private void UpdateCaliperLength()
        {
            if (!_is2D)
                throw new NotSupportedException("Currently, this canvas does not support the caliper tool in stereo.");

            var caliperLine = _caliperToolOverlay.Lines.Single();
            DoublePoint caliperStart = new DoublePoint(caliperLine.StartMarker.Position);
            double caliperLength = (new DoublePoint(caliperLine.EndMarker.Position) - caliperStart).Length;
            caliperLine.MiddleLabel = (caliperLength).ToStringInUI() + " mm";
        }
        
        /// <summary>
        /// Places the caliper as a vertical line at the horizontal center, from one quarter to
        /// three quarters of the image height, with integer division. For example, a 641x481 image
        /// gives (320,120) to (320,360). It redraws only when the caliper is shown.
        /// </summary>
        private void ReinitCaliper()
        {
            if (!_is2D)
                throw new NotSupportedException("Currently, this canvas does not support the caliper tool in stereo.");

            var caliperLine = _caliperToolOverlay.Lines.Single();
            caliperLine.StartMarker.Position = new PointF((int)_mergedImageOverlay.Size.X / 2, (int) _mergedImageOverlay.Size.Y / 4);
            caliperLine.EndMarker.Position = new PointF((int)_mergedImageOverlay.Size.X / 2, ((int)_mergedImageOverlay.Size.Y * 3) / 4);
            UpdateCaliperLength();
            if (_caliperTool.Checked)
            {
                _openGLCanvas.RefreshWindow();
            }
        }

        /// <summary>
        /// Keeps the length label current while a marker is dragged.
        /// </summary>
        private void CaliperToolOverlay_MarkerMoved(object sender, LineChangedEventArgs e)
        {
            UpdateCaliperLength();
            _openGLCanvas.RefreshWindow();
        }
    }
}
