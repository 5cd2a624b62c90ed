/*
 * Shows camera frames on a 2D OpenGL canvas, with a vertical toolbar and a stack of overlays and
 * HUDs (image, distortion map, grid targeter, AOI rectangle, focus mask, caliper, coordinate
 * systems, result fields, probes and gauges), and serves as the IGLCanvasWithToolsView of a
 * presenter. The constructor builds and registers the overlays, and gathers the primitive overlays
 * into one list that most view methods apply the same change to. Reinitialize must run before any
 * handler that touches Presenter or AoiPresenter, because both Lazy fields are only assigned
 * there. Toolbar handlers run through Link.RunEventHandler and most public members through
 * Link.RunBlocking. DisplaySceneImage keeps the last frame size and re-seeds the caliper, targeter
 * and AOI lines whenever the resolution changes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Windows;
using EvraRen.UI.Base;
using EvraRen.UI.Base.Controls.Overlays;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Controls;
using EvraRen.UI.Controls.Overlays;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.HUDs;
using OpenGLCanvas2DProps.Overlays;
using OpenGLCanvasBase;

namespace EvraRen.UI.Panels
{
    public partial class GLCanvasWithToolsPanel : UserControl, IGLCanvasWithToolsView
    {
        /// <summary>
        /// The caliper end markers use this color when the presenter reports the point as found,
        /// and NotFoundCaliperColor otherwise; both UpdateCaliperLength and SetCaliperParameters
        /// apply this pair.
        /// </summary>
        private static readonly Color DefaultCaliperColor = Color.SaddleBrown;
        private static readonly Color NotFoundCaliperColor = Color.Crimson;

        /// <summary>
        /// Read once in the constructor; its debugging flags choose the GL debug context and are
        /// passed to every texture upload made by this panel.
        /// </summary>
        private readonly SystemSettings _systemSettings;
        /// <summary>
        /// The primitive overlays (surfaces, input areas and fields, gauges, probes, point groups,
        /// crack data), filled in the constructor; view methods loop over this list so each overlay
        /// gets the same state change, and ReleaseResources disposes every entry.
        /// </summary>
        private readonly System.Collections.Generic.List<PrimitivesOverlayBase> _allPrimitivesOverlays = new System.Collections.Generic.List<PrimitivesOverlayBase>();
        private readonly ImageOverlay _imageOverlay;
        private readonly ColorMapOverlay _distortionsMapOverlay;
        private readonly TargeterOverlay _targeterOverlay;
        /// <summary>
        /// A second TargeterOverlay used as the AOI editor: its two vertical line origins give the
        /// left and right edges and its two horizontal line origins give the top and bottom edges.
        /// </summary>
        private readonly TargeterOverlay _AOIOverlay;
        private readonly MaskOverlay _focusToolOverlay;
        private readonly ResultingAreaOverlay _resultingAreaOverlay;
        private readonly ResultingFieldOverlay _resultingFieldOverlay;
        private readonly InputAreaOverlay _inputAreaOverlay;
        private readonly InputFieldOverlay _inputFieldOverlay;
        private readonly CrackDetectionConstraintOverlay _crackDetectionConstraintOverlay;
        private readonly CoordinateSystem2DOverlay _coordinateSystem2DOverlay;
        private readonly CoordinateSystem3DOverlay _coordinateSystem3DOverlay;
        private readonly CalibrationProbesOverlay _calibrationProbesOverlay;
        /// <summary>
        /// Holds exactly one MarkerLine, added in the constructor; the code reads it with
        /// Lines.Single(), which throws if the overlay holds any other number of lines.
        /// </summary>
        private readonly LinesOverlay _caliperToolOverlay;
        private readonly LinearColorScaleHud _distortionsMapScale;
        private readonly HistogramHud _histogramHud;
        private readonly MessageHud _messageHud;
        /// <summary>
        /// Both Lazy presenters stay null until Reinitialize assigns them, so any handler or view
        /// member that reads Presenter.Value or AoiPresenter.Value needs Reinitialize to have run
        /// first.
        /// </summary>
        private Lazy<GLCanvasWithToolsPresenter> Presenter;
        private Lazy<SceneAoiPresenter> AoiPresenter;
        /// <summary>
        /// Size of the last valid frame shown; 0 x 0 means no frame since the last Reinitialize,
        /// and DisplaySceneImage treats that as the first image.
        /// </summary>
        private int _lastImageWidth, _lastImageHeight;
        /// <summary>
        /// Makes the camera-dependent setup in Reinitialize run once, so later calls only refresh
        /// the presenters and the frame-size memory.
        /// </summary>
        private bool _uiInitialized;
        /// <summary>
        /// Two cursor requests that UpdateCustomCursor resolves: the unavailable-interactivity
        /// cursor wins over the primitives-added cursor.
        /// </summary>
        private bool _interactivityUnavailableCursor, _primitivesAddedCursor;
        /// <summary>
        /// Combined with _showCoordSystem.Checked in both IsCoordinateSystemBtnChecked and
        /// SetImageToolsEnabled, so the metrology button ends up in the same Enabled state
        /// whichever of the two is called last.
        /// </summary>
        private bool _metrologyToolEnabled = true; // when coord. system shown and this disabled, the Metrology button is disabled

        /// <summary>
        /// Builds the overlay stack in a fixed order and wires events last, so every overlay field
        /// exists before a handler can use it.
        /// </summary>
        public GLCanvasWithToolsPanel()
        {
            InitializeComponent();
            // In the designer the constructor stops here, which leaves every overlay field and the
            // settings field null; only the designer-made controls exist.
            if (FormExtensions.IsInDesignMode()) return;

            // The educational label is visible only for an educational license.
            _educationLabel.Visible = (RegistrationManager.Instance.CurrentLicense.LicenseDesignation == LicenseDesignation.Educational);
            _toolStrip.Renderer = new MyToolStripRenderer();

            _systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

            // The GL context is created first and the view is fitted once while auto refresh is
            // still on; auto refresh is then switched off, and from here on the code redraws by
            // calling RefreshWindow after each change.
            _openGLCanvas.InitGL(_systemSettings.DebuggingParameters.UseOpenGlDebugContext);
            _openGLCanvas.FitToWindow();
            _openGLCanvas.AutoRefresh = false;

            // The image overlay gets its pseudo-color lookup texture once here; the toolbar only
            // switches PseudoColors on and off.
            _imageOverlay = new ImageOverlay(_openGLCanvas, false)
            {
                PseudoColorsTexture = OpenGLCanvasHelper.GetPseudoColorsTexture()
            };
            // Changes made to the image overlay from outside the toolbar are mirrored back into
            // the buttons by ImageOverlay_PropertyChanged.
            _imageOverlay.PropertyChanged += ImageOverlay_PropertyChanged;
            _openGLCanvas.RegisterOverlay(_imageOverlay);

            // Hidden until ShowOrHideDistortionsMap uploads a map and its range.
            _distortionsMapOverlay = new ColorMapOverlay(_openGLCanvas, false)
            {
                Visible = false
            };
            _openGLCanvas.RegisterOverlay(_distortionsMapOverlay);

            // The grid targeter stays hidden until the grid button is checked or
            // RestoreCameraParameters makes it visible; its lines are seeded by ReinitTargeter.
            _targeterOverlay = new TargeterOverlay(_openGLCanvas, false)
            {
                Visible = false
            };
            _openGLCanvas.RegisterOverlay(_targeterOverlay);

            // Styled with a thicker green-yellow line so the AOI rectangle is easy to tell apart
            // from the grid targeter, which uses the same overlay type.
            _AOIOverlay = new TargeterOverlay(_openGLCanvas, false)
            {
                Visible = false,
                LineWidth = 2f,
                LineColor = Color.GreenYellow,
            };
            _openGLCanvas.RegisterOverlay(_AOIOverlay);

            // The focus mask is drawn in semi-transparent green (alpha 120 of 255) over the
            // focused pixels, whose texture comes from the presenter.
            _focusToolOverlay = new MaskOverlay(_openGLCanvas, false)
            {
                Visible = false,
                Color = Color.FromArgb(120, 0, 255, 0)
            };
            _openGLCanvas.RegisterOverlay(_focusToolOverlay);

            // The result area and field overlays are kept in their own fields rather than in the
            // list, because they take calls the primitives do not, such as FrameResolution,
            // SetColorScale and a single-argument ReinitCameraStatus.
            _resultingAreaOverlay = new ResultingAreaOverlay(_openGLCanvas);
            _resultingFieldOverlay = new ResultingFieldOverlay(_openGLCanvas);
            // Kept only as a local; from here on the surfaces overlay is reached through the list.
            var surfacesOverlay = new SurfacesOverlay(_openGLCanvas);
            // The input area and field overlays are in the list and also kept in fields, because
            // AreFullfieldResultsShown toggles their visibility against the result overlays.
            _inputAreaOverlay = new InputAreaOverlay(_openGLCanvas);
            _inputFieldOverlay = new InputFieldOverlay(_openGLCanvas);
            _crackDetectionConstraintOverlay = new CrackDetectionConstraintOverlay(_openGLCanvas);
            _allPrimitivesOverlays.Add(surfacesOverlay);
            _allPrimitivesOverlays.Add(_inputAreaOverlay);
            _allPrimitivesOverlays.Add(_inputFieldOverlay);
            _allPrimitivesOverlays.Add(_crackDetectionConstraintOverlay);

            // Strain and neck gauges join the list like the other primitives.
            var strainGaugesOverlay = new StrainGaugesOverlay(_openGLCanvas);
            var neckGaugesOverlay = new NeckGaugesOverlay(_openGLCanvas);
            _allPrimitivesOverlays.Add(strainGaugesOverlay);
            _allPrimitivesOverlays.Add(neckGaugesOverlay);

            // The 2D and 3D coordinate system overlays are handled separately:
            // SetCoordinateSystem2D/3D, the interactivity setter and
            // SetExtensometerCalibrationActive address them directly.
            _coordinateSystem2DOverlay = new CoordinateSystem2DOverlay(_openGLCanvas, true);
            _coordinateSystem3DOverlay = new CoordinateSystem3DOverlay(_openGLCanvas);

            // Probe overlays; the calibration probes overlay is also kept in a field so
            // DisplaySceneImage can call InitCalibrationProbeIfNecessary on it.
            var pointProbesOverlay = new PointProbesOverlay(_openGLCanvas);
            var rigidProbesOverlay = new RigidPlaneProbesOverlay(_openGLCanvas);
            _calibrationProbesOverlay = new CalibrationProbesOverlay(_openGLCanvas);
            var lineProbesOverlay = new LineProbesOverlay(_openGLCanvas);
            var chainProbesOverlay = new ChainProbesOverlay(_openGLCanvas);
            var polylineProbesOverlay = new PolylineProbesOverlay(_openGLCanvas);
            var forceGaugesOverlay = new ForceGaugesOverlay(_openGLCanvas);
            var pointGroupsOverlay = new PointGroupsOverlay(_openGLCanvas);
            var crackProbeOverlay = new CrackProbeOverlay(_openGLCanvas);
            _allPrimitivesOverlays.Add(pointProbesOverlay);
            _allPrimitivesOverlays.Add(rigidProbesOverlay);
            _allPrimitivesOverlays.Add(_calibrationProbesOverlay);
            _allPrimitivesOverlays.Add(lineProbesOverlay);
            _allPrimitivesOverlays.Add(chainProbesOverlay);
            _allPrimitivesOverlays.Add(polylineProbesOverlay);
            _allPrimitivesOverlays.Add(forceGaugesOverlay);
            _allPrimitivesOverlays.Add(pointGroupsOverlay);
            _allPrimitivesOverlays.Add(crackProbeOverlay);

            // The caliper starts hidden; its single marker line has arrows at both ends and always
            // shows its labels, so the length text set later stays on screen.
            _caliperToolOverlay = new LinesOverlay(_openGLCanvas, false) { Visible = false };
            var markerLine = new MarkerLine(new CompositeMarker { Color = DefaultCaliperColor }, new CompositeMarker { Color = DefaultCaliperColor })
            {
                StartsWithArrow = true,
                EndsWithArrow = true,
                AlwaysShowLabels = true,
                LineColor = DefaultCaliperColor,
            };
            _caliperToolOverlay.Lines.Add(markerLine);
            // Dragging either caliper marker recomputes the length label and redraws.
            _caliperToolOverlay.MarkerMoved += CaliperToolOverlay_MarkerMoved;
            _openGLCanvas.RegisterOverlay(_caliperToolOverlay);

            // The color scale HUD starts at 0 and is hidden; ShowOrHideDistortionsMap sets the
            // real minimum and maximum.
            _distortionsMapScale = new LinearColorScaleHud(_openGLCanvas, false)
            {
                MinValue = 0,
                Visible = false
            };
            _openGLCanvas.RegisterOverlay(_distortionsMapScale);

            _histogramHud = new HistogramHud(_openGLCanvas, false) { Visible = false };
            _openGLCanvas.RegisterOverlay(_histogramHud);

            // Shows the image-not-found and motion-removal-failed texts from DisplaySceneImage; an
            // empty message is set when a frame displays normally.
            _messageHud = new MessageHud(_openGLCanvas, false) { EmSize = 40, TextColor = Color.LightGray };
            _openGLCanvas.RegisterOverlay(_messageHud);

            // The large italic banner, three-quarters transparent, is not kept in a field; it is
            // visible only when the current license is a trial.
            var trialBanner = new MessageHud(_openGLCanvas, false)
            {
                Message = "Trial",
                EmSize = 240,
                FontStyle = FontStyle.Italic,
                Transparency = 0.75f,
                Visible = (RegistrationManager.Instance.CurrentLicense.LicenseDesignation == LicenseDesignation.Trial)
            };
            _openGLCanvas.RegisterOverlay(trialBanner);

            // Called once every overlay has been registered with the canvas.
            _openGLCanvas.RegisterEvents();
            // Reads the license mapper that is current at construction; only the reference-lock
            // button depends on it.
            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);

            // Toolbar events are wired last; their handlers reach the presenter through Link and
            // Presenter, which are set after construction.
            RegisterUIEvents();
        }

        /// <summary>
        /// Shows or hides the reference-lock button according to a licensed boolean feature.
        /// </summary>
        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            _lockReference.Visible = mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_ReferenceLock);
        }

        // Presenter.Base.IView implementation
        public WindowId Id { get; set; }
        /// <summary>
        /// Used to marshal work: RunEventHandler for toolbar and canvas events, RunBlocking for the
        /// view interface members; several setters do nothing while it is null.
        /// </summary>
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        /// <summary>
        /// Picks the presenter pair for the scene type, reusing presenters the factory already
        /// holds and otherwise creating the mono, stereo or stitched-mono variant; any other scene
        /// type throws before any state is changed.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
            var sceneType = Id.SceneType;
            switch (sceneType)
            {
                case SceneGroupConfigType.Mono:
                    Presenter = factory.GetPresenter<GLCanvasWithToolsPresenter>()
                        ?? factory.CreatePresenter<GLCanvasWithToolsMonoPresenter, GLCanvasWithToolsPresenter>();
                    AoiPresenter = factory.GetPresenter<SceneAoiPresenter>()
                        ?? factory.CreatePresenter<MonoSceneAoiPresenter, SceneAoiPresenter>();
                    break;
                case SceneGroupConfigType.Stereo:
                    Presenter = factory.GetPresenter<GLCanvasWithToolsPresenter>()
                        ?? factory.CreatePresenter<GLCanvasWithToolsStereoPresenter, GLCanvasWithToolsPresenter>();
                    AoiPresenter = factory.GetPresenter<SceneAoiPresenter>()
                    ?? factory.CreatePresenter<StereoSceneAoiPresenter, SceneAoiPresenter>();
                    break;
                case SceneGroupConfigType.StitchedMono:
                    Presenter = factory.GetPresenter<GLCanvasWithToolsPresenter>()
                        ?? factory.CreatePresenter<GLCanvasWithToolsStitchedMonoPresenter, GLCanvasWithToolsPresenter>();
                    AoiPresenter = factory.GetPresenter<SceneAoiPresenter>()
                        ?? factory.CreatePresenter<StitchedMonoSceneAoiPresenter, SceneAoiPresenter>();
                    break;
                default:
                    throw new NotSupportedException("Specified scene type is not supported by the GLCanvasWithToolsPanel.");
            }

            // The camera-dependent setup below runs only on the first call.
            if (!_uiInitialized)
            {
                // Mono and StitchedMono count as 2D and only Mono supports widths; the primary
                // camera is any non-stereo scene or stereo camera index 0. Example: Stereo with
                // CamStorageIndex 1 gives isPrimaryCamera false, so the caliper button is hidden
                // and its markers can be neither moved nor selected.
                bool is2D = Id.SceneType == SceneGroupConfigType.Mono || Id.SceneType == SceneGroupConfigType.StitchedMono;
                bool isWidthSupported = Id.SceneType == SceneGroupConfigType.Mono;
                bool isPrimaryCamera = Id.SceneType != SceneGroupConfigType.Stereo || Id.CamStorageIndex == 0;
                _caliperTool.Visible = isPrimaryCamera; // at the moment (17 Jan 2013) this can not be filled for the second camera
                // The chained assignment sets movement and selection to the same value.
                _caliperToolOverlay.MovementEnabled = _caliperToolOverlay.SelectionEnabled = isPrimaryCamera;
                // The metrology button is offered only in 2D scenes.
                _showMetrologyTool.Visible = is2D;
                // The 3D coordinate system overlay is told whether this view shows camera index 0.
                _coordinateSystem3DOverlay.InitCameraStatus(Id.CamStorageIndex == 0);
                _resultingAreaOverlay.ReinitCameraStatus(is2D);
                _resultingFieldOverlay.ReinitCameraStatus(is2D);
                // Every primitive overlay gets the same three flags, so probes and gauges share
                // the view's camera setup.
                _allPrimitivesOverlays.ForEach(item => item.ReinitCameraStatus(is2D, isWidthSupported, isPrimaryCamera));

                // For stitched-mono scenes the coordinate systems cannot be manipulated or
                // selected; the &= can only switch the flag off, never on.
                bool isMetrologyTool = Id.SceneType == SceneGroupConfigType.StitchedMono;
                _coordinateSystem2DOverlay.ManipulationAndSelectionEnabled &= !isMetrologyTool;
                _coordinateSystem3DOverlay.ManipulationAndSelectionEnabled &= !isMetrologyTool;

                _uiInitialized = true;
            }

            // Forgetting the frame size makes the next DisplaySceneImage treat its frame as the
            // first and re-seed the size-dependent tools.
            _lastImageWidth = _lastImageHeight = 0;
        }

        /// <summary>
        /// Disposes the primitive and result overlays before the canvas they were built on.
        /// </summary>
        public void ReleaseResources()
        {
            _allPrimitivesOverlays.ForEach(item => item.Dispose());
            _resultingAreaOverlay.Dispose();
            _resultingFieldOverlay.Dispose();
            _openGLCanvas.Dispose();
        }

        /// <summary>
        /// Wires every toolbar button and canvas event; each handler does its work inside
        /// Link.RunEventHandler.
        /// </summary>
        private void RegisterUIEvents()
        {
            // The lock button cannot be locked from the toolbar: a manual check is reverted at
            // once, and a manual uncheck is reverted when the presenter's UnlockReference returns
            // false. Locking is shown through IsReferenceFrameLocked.
            _lockReference.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        if (_lockReference.Checked || !Presenter.Value.UnlockReference())
                        {
                            Link.RunBlocking
                            (
                                new Action(() =>
                                {
                                    _lockReference.Checked = !_lockReference.Checked;
                                })
                            );
                        }
                    })
                );
            };

            // The presenter may refuse to show or hide the coordinate system; in that case the
            // button's check is flipped back.
            _showCoordSystem.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        if (!Presenter.Value.SetCoordSystemShown(_showCoordSystem.Checked))
                            _showCoordSystem.Checked = !_showCoordSystem.Checked;
                    })
                );
            };

            // Same veto pattern for the metrology tool: a false result from the presenter restores
            // the previous check.
            _showMetrologyTool.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        if (!Presenter.Value.SetMetrologyToolShown(_showMetrologyTool.Checked))
                            _showMetrologyTool.Checked = !_showMetrologyTool.Checked;
                    })
                );
            };

            // Fit and 1:1 zoom change only the canvas view, so each is followed by an explicit
            // redraw.
            _fitToWindow.Click += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _openGLCanvas.FitToWindow();
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };
            _zoomOneToOne.Click += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _openGLCanvas.SetZoomOneToOne();
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            // Inversion, clippings and pseudo colors are view-only settings of the image overlay
            // and are not reported to the presenter.
            _invertColors.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _imageOverlay.Inverted = _invertColors.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            // The clippings display and the histogram HUD are switched together.
            _clippingsAndHistogram.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _imageOverlay.Clippings = _clippingsAndHistogram.Checked;
                        _histogramHud.Visible = _clippingsAndHistogram.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            _pseudoColors.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _imageOverlay.PseudoColors = _pseudoColors.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            // Flip, rotate and hide-label changes are first reported to the presenter with this
            // view, then applied to the canvas, then redrawn.
            _flipVertically.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.SetFlipV(this, _flipVertically.Checked);
                        _openGLCanvas.FlipVertically = _flipVertically.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };
            _flipHorizontally.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.SetFlipH(this, _flipHorizontally.Checked);
                        _openGLCanvas.FlipHorizontally = _flipHorizontally.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };
            _rotateRight.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.SetRotateR(this, _rotateRight.Checked);
                        _openGLCanvas.RotateRight = _rotateRight.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };
            _rotateLeft.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.SetRotateL(this, _rotateLeft.Checked);
                        _openGLCanvas.RotateLeft = _rotateLeft.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            _hideLabels.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.SetLabelsHidden(this, _hideLabels.Checked);
                        _openGLCanvas.HideLabels = _hideLabels.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            // Showing the caliper recomputes its length first. Hiding it in a stereo scene goes
            // through the presenter so the caliper is hidden in every view; otherwise only this
            // canvas is redrawn.
            _caliperTool.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _caliperToolOverlay.Visible = _caliperTool.Checked;
                        UpdateCaliperLength();
                        if (!_caliperTool.Checked && Id.SceneType == SceneGroupConfigType.Stereo) // for Stereo one must hide caliper lines in both overlays
                            Presenter.Value.HideCaliperInAllViews();
                        else
                            _openGLCanvas.RefreshWindow();
                    })
                );
            };

            // When the focus tool is switched on, the mask for this camera is uploaded into the
            // overlay's texture; if the presenter returns null, the texture uploaded earlier stays
            // in use.
            _focusTool.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _focusToolOverlay.Visible = _focusTool.Checked;
                        if (_focusToolOverlay.Visible)
                        {
                            var mask = Presenter.Value.GetFocusedPixels(Id.CamStorageIndex);
                            if (mask != null)
                            {
                                using (var texture = GLResourceManager.Instance.CreateOrUpdateTexture(_focusToolOverlay.MaskTexture, textureData: mask, noAnisotropicFiltering: true, doNotUseImmutableTextureStorage: _systemSettings.DebuggingParameters.DoNotUseImmutableTextureStorage))
                                {
                                    _focusToolOverlay.MaskTexture = texture;
                                }
                            }
                        }
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            // The grid is reported to the presenter and shown or hidden locally.
            _gridTool.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.SetTargeterVisible(this, _gridTool.Checked);
                        _targeterOverlay.Visible = _gridTool.Checked;
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            // After a drag, the presenter gets the x of both vertical lines and the y of both
            // horizontal lines; this needs two entries in each list, as ReinitTargeter and
            // RestoreCameraParameters always leave.
            _targeterOverlay.TargeterMoved += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.SetTargeterLines(this,
                                                            _targeterOverlay.VerticalLineOrigins[0].X,
                                                            _targeterOverlay.VerticalLineOrigins[1].X,
                                                            _targeterOverlay.HorizontalLineOrigins[0].Y,
                                                            _targeterOverlay.HorizontalLineOrigins[1].Y);
                        _openGLCanvas.RefreshWindow();
                    })
                );
            };

            // Each AOI drag sends the normalized rectangle from GetAoiSelection to the AOI
            // presenter for this camera.
            _AOIOverlay.TargeterMoved += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        AoiPresenter.Value.UpdateCameraAoi(Id.CamStorageIndex, GetAoiSelection());
                    })
                );
            };

            // When the canvas changes its own flip, rotate or label state, the buttons follow;
            // setting Checked raises CheckedChanged only when the value actually changes, so
            // matching values do not call the presenter again.
            _openGLCanvas.PropertyChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _flipVertically.Checked = _openGLCanvas.FlipVertically;
                        _flipHorizontally.Checked = _openGLCanvas.FlipHorizontally;
                        _rotateRight.Checked = _openGLCanvas.RotateRight;
                        _rotateLeft.Checked = _openGLCanvas.RotateLeft;
                        _hideLabels.Checked = _openGLCanvas.HideLabels;
                    })
                );
            };

            // Captures the displayed image including alpha and puts a copy on the clipboard; the
            // bitmap can be disposed right away because SetDataObject is called with copy set to
            // true. Nothing happens when no image is returned.
            _copyToClipboard.Click += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        using (Bitmap frame = AcquireDisplayedImage(true))
                        {
                            if (frame != null) Clipboard.SetDataObject(frame, true);
                        }
                    })
                );
            };

            // Asks for a file name first and captures the image only after OK, so cancelling does
            // no GL readback.
            _saveImageAs.Click += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        if (_saveAs.ShowDialog() == DialogResult.OK)
                        {
                            using (Bitmap frame = AcquireDisplayedImage(true))
                            {
                                if (frame != null) frame.Save(_saveAs.FileName);
                            }
                        }
                    })
                );
            };

            // Saving and stopping a video sequence are left to the presenter; SetStopVideoVisible
            // swaps which of the two buttons is shown.
            _saveVideoSequence.Click += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.SaveVideoSequence(this);
                    })
                );
            };

            _stopVideoSequence.Click += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        Presenter.Value.StopVideoSequence();
                    })
                );
            };

            // Background clipping is set on the canvas only, with no explicit redraw here.
            _clipBackground.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler
                (
                    new Action(() =>
                    {
                        _openGLCanvas.ClipBackground = _clipBackground.Checked;
                    })
                );
            };

            // A right mouse button release on the canvas asks the presenter to uncheck its
            // reference data modifiers; the null check covers events raised before Link is set.
            _openGLCanvas.MouseUp += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    if (Link == null)
                        return;

                    if (e.Button == MouseButtons.Right)
                    {
                        Presenter.Value.UncheckRefDataModifiers();
                    }
                });
            };
        }

        /// <summary>
        /// Mirrors the overlay's state into the buttons and the histogram HUD, then redraws;
        /// setting Checked to a value that differs runs the toolbar handler, which writes the same
        /// value back to the overlay.
        /// </summary>
        private void ImageOverlay_PropertyChanged(object sender, EventArgs e)
        {
            _invertColors.Checked = _imageOverlay.Inverted;
            _clippingsAndHistogram.Checked = _imageOverlay.Clippings;
            _histogramHud.Visible = _imageOverlay.Clippings;
            _pseudoColors.Checked = _imageOverlay.PseudoColors;
            _openGLCanvas.RefreshWindow();
        }

        /// <summary>
        /// Recomputes the caliper length after either marker moves and redraws.
        /// </summary>
        private void CaliperToolOverlay_MarkerMoved(object sender, LineChangedEventArgs e)
        {
            UpdateCaliperLength();
            _openGLCanvas.RefreshWindow();
        }

        #region IGLCanvasWithToolsView Members

        public void RefreshCanvas()
        {
            _openGLCanvas.RefreshWindow();
        }

        /// <summary>
        /// Presenter.Value is read when the delegate is created, on the calling thread; the call
        /// itself runs through RunBlocking.
        /// </summary>
        public void UncheckRefDataModifiers()
        {
            Link.RunBlocking
            (
                new Action(Presenter.Value.UncheckRefDataModifiers)
            );
        }

        /// <summary>
        /// Passes the frame offset straight to the presenter.
        /// </summary>
        public void AdvanceFrame(int frameOffset)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    Presenter.Value.AdvanceFrame(frameOffset);
                })
            );
        }

        /// <summary>
        /// Redraws only if the 2D coordinate system was or now is visible, or the caliper is
        /// visible, since the caliper length is recomputed here from the new system. Example:
        /// hidden before and after with the caliper hidden, so no redraw. Setting the metrology
        /// check can run its CheckedChanged handler and call the presenter.
        /// </summary>
        public void SetCoordinateSystem2D(CoordinateSystem2D coordinateSystem, bool refreshCanvas)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    bool oldVisibility = _coordinateSystem2DOverlay.Visible;
                    _coordinateSystem2DOverlay.SetCoordinateSystem(coordinateSystem);

                    UpdateCaliperLength();

                    if (refreshCanvas && _imageOverlay.Visible
                            && (oldVisibility || _coordinateSystem2DOverlay.Visible || _caliperToolOverlay.Visible))
                    {
                        _openGLCanvas.RefreshWindow();
                    }

                    _showMetrologyTool.Checked = coordinateSystem.MetrologyToolShown;
                })
            );
        }

        /// <summary>
        /// Same rule for the 3D coordinate system: a redraw is needed only if it was or now is
        /// visible and an image is shown.
        /// </summary>
        public void SetCoordinateSystem3D(CoordinateSystem3D coordinateSystem, bool refreshCanvas)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    bool oldVisibility = _coordinateSystem3DOverlay.Visible;
                    _coordinateSystem3DOverlay.SetCoordinateSystem3D(coordinateSystem);

                    if (refreshCanvas && _imageOverlay.Visible
                            && (oldVisibility || _coordinateSystem3DOverlay.Visible))
                    {
                        _openGLCanvas.RefreshWindow();
                    }
                })
            );
        }

        /// <summary>
        /// The getter reports Enabled, not Checked, because the button is enabled only while
        /// locked. The setter does nothing when Link is null or the state is unchanged.
        /// </summary>
        public bool IsReferenceFrameLocked
        {
            get { return _lockReference.Enabled; }
            set
            {
                if (Link == null) return;
                if (_lockReference.Enabled == value) return;

                Link.RunBlocking
                (
                    new Action(() =>
                    {
                        // The red back color is painted by MyToolStripRenderer because the button
                        // is checked and has a custom color; the control color makes it fall back
                        // to normal drawing.
                        _lockReference.BackColor = value ? Color.Red : SystemColors.Control;
                        _lockReference.Checked = value;
                        _lockReference.Enabled = value;
                        _lockReference.Image = (value ? UIBaseResources.lockedIcon.ToBitmap() : UIBaseResources.unlockIcon.ToBitmap());
                    })
                );
            }
        }

        /// <summary>
        /// Ignored while Link is null.
        /// </summary>
        public bool IsCoordinateSystemBtnEnabled
        {
            get { return _showCoordSystem.Enabled; }
            set
            {
                if (Link != null)
                {
                    Link.RunBlocking
                    (
                        new Action(() =>
                        {
                            _showCoordSystem.Enabled = value;
                        })
                    );
                }
            }
        }

        /// <summary>
        /// Checking the coordinate system button also enables the metrology button, but only while
        /// image tools are enabled; ignored while Link is null.
        /// </summary>
        public bool IsCoordinateSystemBtnChecked
        {
            get { return _showCoordSystem.Checked; }
            set
            {
                if (Link == null)
                    return;

                Link.RunBlocking
                (
                    new Action(() =>
                    {
                        _showCoordSystem.Checked = value;
                        _showMetrologyTool.Enabled = (value && _metrologyToolEnabled);
                    })
                );
            }
        }

        /// <summary>
        /// The caliper can only be used once the stereo cameras are calibrated; if the caliper is
        /// active, its length is recomputed with the new state.
        /// </summary>
        public void SetStereoCameraCalibrated(bool value)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _caliperTool.Enabled = value;

                    if (_caliperTool.Checked && _caliperTool.Visible)
                    {
                        UpdateCaliperLength();
                        _openGLCanvas.RefreshWindow();
                    }
                })
            );
        }

        /// <summary>
        /// Disabling image tools disables the metrology and focus buttons and hides the focus mask,
        /// while the focus check is kept, so the mask comes back once tools are enabled again.
        /// </summary>
        public void SetImageToolsEnabled(bool value)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _metrologyToolEnabled = value;
                    _showMetrologyTool.Enabled = (value && _showCoordSystem.Checked);

                    _focusTool.Enabled = value;
                    _focusToolOverlay.Visible = value && _focusTool.Checked;
                })
            );
        }

        public void SetVideoSavingEnabled(bool value)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _saveVideoSequence.Enabled = value;
                })
            );
        }

        /// <summary>
        /// Exactly one of the save and stop video buttons is visible at a time.
        /// </summary>
        public void SetStopVideoVisible(bool visible)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _saveVideoSequence.Visible = !visible;
                    _stopVideoSequence.Visible = visible;
                })
            );
        }

        /// <summary>
        /// Write-only. While disabled, the canvas shows the AppStarting cursor and every overlay,
        /// primitives included, ignores user interaction.
        /// </summary>
        public bool OverlayInteractivityEnabled
        {
            set
            {
                Link.RunBlocking
                (
                    new Action(() =>
                    {
                        _interactivityUnavailableCursor = !value;
                        UpdateCustomCursor();
                        _coordinateSystem2DOverlay.InteractivityEnabled = value;
                        _coordinateSystem3DOverlay.InteractivityEnabled = value;
                        _resultingAreaOverlay.InteractivityEnabled = value;
                        _resultingFieldOverlay.InteractivityEnabled = value;
                        _allPrimitivesOverlays.ForEach(item => item.InteractivityEnabled = value);
                    })
                );
            }
        }

        /// <summary>
        /// Redraws only when the overlay's own update actually changed its visibility.
        /// </summary>
        public void UpdateCoordinateSystem3DVisibilityAndInteractivity()
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    bool oldVisibility = _coordinateSystem3DOverlay.Visible;
                    _coordinateSystem3DOverlay.UpdateVisibilityAndInteractivity();

                    if (oldVisibility != _coordinateSystem3DOverlay.Visible)
                    {
                        _openGLCanvas.RefreshWindow();
                    }
                })
            );
        }

        /// <summary>
        /// Shows or hides the AOI, and writes the rectangle edges only once ReinitAOITool has
        /// filled the line lists, that is after the first frame. Example: X=10, Width=100, Y=20,
        /// Height=50 gives vertical lines at 10 and 110 and horizontal lines at 20 and 70.
        /// </summary>
        public void SetAoiProperties(bool activeAoi, Rectangle aoi, bool centeredAoi, bool refreshCanvas)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _AOIOverlay.Visible = activeAoi;
                    _AOIOverlay.AreLinesEquidistantFromCenter = centeredAoi;
                    if (_AOIOverlay.VerticalLineOrigins.Count != 0 && _AOIOverlay.HorizontalLineOrigins.Count != 0)
                    {
                        _AOIOverlay.VerticalLineOrigins[0] = new PointF(aoi.X, 0);
                        _AOIOverlay.VerticalLineOrigins[1] = new PointF(aoi.X + aoi.Width, 0);
                        _AOIOverlay.HorizontalLineOrigins[0] = new PointF(0, aoi.Y);
                        _AOIOverlay.HorizontalLineOrigins[1] = new PointF(0, aoi.Y + aoi.Height);
                    }
                    if (refreshCanvas)
                    {
                        _openGLCanvas.RefreshWindow();
                    }
                })
            );
        }

        /// <summary>
        /// Turns the four AOI lines back into a rectangle, truncating each to int and ordering
        /// them, because the user may drag a line past its partner. Example: x values 300.7 and
        /// 50.2 become 300 and 50, giving X=50 and Width=250.
        /// </summary>
        private Rectangle GetAoiSelection()
        {
            var x1 = (int)_AOIOverlay.VerticalLineOrigins[0].X;
            var x2 = (int)_AOIOverlay.VerticalLineOrigins[1].X;
            var y1 = (int)_AOIOverlay.HorizontalLineOrigins[0].Y;
            var y2 = (int)_AOIOverlay.HorizontalLineOrigins[1].Y;

            return new Rectangle
            {
                X = Math.Min(x1, x2),
                Y = Math.Min(y1, y2),
                Width = Math.Max(x1, x2) - Math.Min(x1, x2),
                Height = Math.Max(y1, y2) - Math.Min(y1, y2),
            };
        }

        /// <summary>
        /// Write-only and applied directly, not through Link: while primitives are being added, the
        /// canvas stops its own event handling and the cursor becomes a cross unless interactivity
        /// is unavailable.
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
        /// One texture built from the color scale is shared by the distortion map, its scale HUD
        /// and both result overlays; a redraw happens only if one of the image-level overlays is
        /// visible.
        /// </summary>
        public void SetColorScheme(uint[] colorScale)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    var tex = OpenGLCanvasHelper.GetColorScaleTexture(colorScale);
                    _distortionsMapOverlay.ColorScaleTexture = tex;
                    _distortionsMapScale.ColorScaleTexture = tex;
                    _resultingAreaOverlay.SetColorScale(tex);
                    _resultingFieldOverlay.SetColorScale(tex);
                    if (_resultingAreaOverlay.Visible || _resultingFieldOverlay.Visible || _distortionsMapOverlay.Visible)
                        _openGLCanvas.RefreshWindow();
                })
            );
        }

        /// <summary>
        /// Uploads the float map as a texture; when no texture can be created, the presenter is
        /// asked to hide the map and the method returns without changing visibility or redrawing.
        /// </summary>
        public void ShowOrHideDistortionsMap(bool showNotHide, float[,] map, double min, double max)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    if (showNotHide)
                    {
                        using (var tex = GLResourceManager.Instance.CreateOrUpdateTexture(_distortionsMapOverlay.FloatArrayTexture, textureData: map, noAnisotropicFiltering: true, doNotUseImmutableTextureStorage: _systemSettings.DebuggingParameters.DoNotUseImmutableTextureStorage))
                        {
                            if (tex == null)
                            {
                                Presenter.Value.HideDistortionMapForLackingSupport();
                                return;
                            }
                            _distortionsMapOverlay.FloatArrayTexture = tex;
                        }
                        // The overlay and the scale HUD get the same min and max, so the colors
                        // and the scale labels agree.
                        _distortionsMapOverlay.SetRange((float)min, (float)max);
                        _distortionsMapOverlay.Visible = true;

                        _distortionsMapScale.MinValue = (float)min;
                        _distortionsMapScale.MaxValue = (float)max;
                        _distortionsMapScale.Visible = true;
                    }
                    else
                    {
                        _distortionsMapOverlay.Visible = false;
                        _distortionsMapScale.Visible = false;
                    }

                    _openGLCanvas.RefreshWindow();
                })
            );
        }

        /// <summary>
        /// Each chained assignment sets the button check and the canvas property together; a check
        /// that changes also runs the toolbar handler, which reports to the presenter and redraws.
        /// </summary>
        public void RestoreCameraParameters(CameraUIParameters cameraParams)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _openGLCanvas.FlipVertically = _flipVertically.Checked = cameraParams.FlippedV;
                    _openGLCanvas.FlipHorizontally = _flipHorizontally.Checked = cameraParams.FlippedH;
                    _openGLCanvas.RotateRight = _rotateRight.Checked = cameraParams.RotatedR;
                    _openGLCanvas.RotateLeft = _rotateLeft.Checked = cameraParams.RotatedL;
                    _openGLCanvas.HideLabels = _hideLabels.Checked = cameraParams.LabelsHidden;
                    _targeterOverlay.Visible = _gridTool.Checked = cameraParams.TargeterVisible;
                    // Targeter lines are replaced only when both values of a pair are present, so
                    // each list keeps exactly two origins.
                    if (cameraParams.TargeterFirstVerticalLine.HasValue && cameraParams.TargeterSecondVerticalLine.HasValue)
                    {
                        _targeterOverlay.VerticalLineOrigins.Clear();
                        _targeterOverlay.VerticalLineOrigins.Add(new PointF(cameraParams.TargeterFirstVerticalLine.Value, 0));
                        _targeterOverlay.VerticalLineOrigins.Add(new PointF(cameraParams.TargeterSecondVerticalLine.Value, 0));
                    }
                    if (cameraParams.TargeterFirstHorizontalLine.HasValue && cameraParams.TargeterSecondHorizontalLine.HasValue)
                    {
                        _targeterOverlay.HorizontalLineOrigins.Clear();
                        _targeterOverlay.HorizontalLineOrigins.Add(new PointF(0, cameraParams.TargeterFirstHorizontalLine.Value));
                        _targeterOverlay.HorizontalLineOrigins.Add(new PointF(0, cameraParams.TargeterSecondHorizontalLine.Value));
                    }
                })
            );
        }

        /// <summary>
        /// Called directly rather than through Link. Handles a missing frame, then an invalid
        /// transform, then shows the image and, when the resolution changed, re-seeds the tools
        /// that depend on size.
        /// </summary>
        public void DisplaySceneImage(CameraFrameData frame, PerspectiveTransformMatrix t, DoubleCoordinateSystem? motionRemovalSystem)
        {
            var frameValid = frame != null && frame.Data != null;

            bool[,] maskData = null;
            // The focus mask is computed before the validity checks so it is ready to upload once
            // the frame passes them.
            if (frameValid && _focusToolOverlay.Visible)
            {
                maskData = Presenter.Value.GetFocusedPixels(frame);
            }

            // Without a valid frame, primitives cannot be entered and the image cannot be copied
            // or saved.
            _allPrimitivesOverlays.ForEach(item => item.PrimitiveEntryEnabled = frameValid);
            _copyToClipboard.Enabled = _saveImageAs.Enabled = frameValid;
            // A missing frame shows the not-found message, drops the image texture and clears the
            // histogram data.
            if (!frameValid)
            {
                _messageHud.Message = UIBaseResources.imageNotFound;
                _imageOverlay.ImageTexture = null;
                _imageOverlay.Visible = false;
                _histogramHud.ImageData = null;
                return;
            }

            // The result overlays learn the frame size even when the transform check below fails.
            _resultingAreaOverlay.FrameResolution = new Size(frame.Width, frame.Height);
            _resultingFieldOverlay.FrameResolution = new Size(frame.Width, frame.Height);

            // An invalid perspective transform, or a motion removal system that is present but
            // invalid, shows the failure message and hides the image only if it was visible.
            if (!t.IsValid || (motionRemovalSystem.HasValue && !motionRemovalSystem.Value.IsValid))
            {
                _messageHud.Message = UiStrings.motionRemovalFailed;

                if (_imageOverlay.Visible)
                {
                    _imageOverlay.ImageTexture = null;
                    _imageOverlay.Visible = false;
                    _histogramHud.ImageData = null;
                }
                return;
            }

            _messageHud.Message = string.Empty;

            // The image, the focus mask and the grid targeter get the same perspective warp, so
            // the mask and the grid stay aligned with the warped image.
            foreach (GLSceneOverlayBase item in new GLSceneOverlayBase[] { _imageOverlay, _focusToolOverlay, _targeterOverlay })
            {
                item.SetPerspectiveWarp((float)t.Sxx, (float)t.Sxy, (float)t.Syx, (float)t.Syy, (float)t.Tx, (float)t.Ty, (float)t.Px, (float)t.Py);
            }

            if (maskData != null)
            {
                using (var texture = GLResourceManager.Instance.CreateOrUpdateTexture(_focusToolOverlay.MaskTexture, textureData: maskData, noAnisotropicFiltering: true, doNotUseImmutableTextureStorage: _systemSettings.DebuggingParameters.DoNotUseImmutableTextureStorage))
                {
                    _focusToolOverlay.MaskTexture = texture;
                }
            }

            // The subpixel setting is read from the presentation settings on every frame, so a
            // change applies from the next frame on.
            var subpixelModeEnabled = SettingsLocator.Instance.GetSettings<PresentationSettings>().MetrologyToolParameters.SubpixelModeEnabled;
            _openGLCanvas.SubpixelModeEnabled = subpixelModeEnabled;
            // The existing texture is passed in so the helper can update it instead of making a
            // new one.
            _imageOverlay.ImageTexture = OpenGLCanvasHelper.GetOrUpdateTexture(frame, _imageOverlay.ImageTexture);
            _imageOverlay.Visible = true;
            _histogramHud.ImageData = frame.Data;

            // Every primitive overlay first gets the call with false, and only after all of them
            // have run does each get it again with true.
            _allPrimitivesOverlays.ForEach(item => item.RefreshTemplateEvalutions(false));
            _allPrimitivesOverlays.ForEach(item => item.RefreshTemplateEvalutions(true));

            // Size-dependent tools are re-seeded only when the resolution differs from the last
            // frame; the first frame after Reinitialize always counts as different, since the
            // stored size is 0 x 0.
            if (_lastImageWidth != frame.Width || _lastImageHeight != frame.Height)
            {
                bool firstImage = (_lastImageWidth == 0 && _lastImageHeight == 0);

                // The canvas metrics run half a pixel before the first pixel to one past the frame
                // size. Example: 640 x 480 gives (-0.5, -0.5) and (641, 481).
                _coordinateSystem2DOverlay.SetCanvasMetrics(new DoublePoint(-0.5, -0.5), new DoublePoint(frame.Width + 1, frame.Height + 1));
                ReinitCaliper(frame.Width, frame.Height);
                ReinitTargeter(frame.Width, frame.Height, firstImage);
                ReinitAOITool(frame.Width, frame.Height);

                // A visible distortion map was made for the old size, so the presenter is asked to
                // provide it again for the new size.
                if (_distortionsMapOverlay.Visible)
                    Presenter.Value.ShowOrHideDistortionsMap(Id.CamStorageIndex, new Size(frame.Width, frame.Height));

                // Only camera index 0 may set up the calibration probe, and only while the AOI
                // tool is hidden; it also rescales the coordinate system.
                if (Id.CamStorageIndex == 0)
                {
                    if (Presenter.Value.IsCalibrationProjectOpen && !_AOIOverlay.Visible)
                    {
                        _calibrationProbesOverlay.InitCalibrationProbeIfNecessary(frame.Width, frame.Height);
                    }

                    Presenter.Value.RescaleCoordSystem(frame.Width, frame.Height);
                }
            }

            // Stored only after a valid frame, so failed frames do not change the size the next
            // frame is compared against.
            _lastImageWidth = frame.Width;
            _lastImageHeight = frame.Height;
        }

        /// <summary>
        /// Applied directly, not through Link; every primitive overlay gets both template sizes.
        /// </summary>
        public void SetTemplateSize(Size templateSize, Size widthTemplateSize)
        {
            foreach (var item in _allPrimitivesOverlays)
            {
                item.TemplateSize = templateSize;
                item.WidthTemplateSize = widthTemplateSize;
            }
        }

        public void SetVectorMultiplier(float vectorMultiplier, bool refreshCanvas)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _openGLCanvas.VectorMultiplier = vectorMultiplier;
                    if (refreshCanvas) _openGLCanvas.RefreshWindow();
                })
            );
        }

        /// <summary>
        /// Every primitive overlay gets the reference data as a one-element array, and the result
        /// overlays get it directly.
        /// </summary>
        public void InitReferenceData(ReferenceTrackedData trackedDataPx)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _allPrimitivesOverlays.ForEach(item => item.ReinitReferenceData(new ReferenceTrackedData[] { trackedDataPx }));
                    _resultingAreaOverlay.ReinitReferenceData(trackedDataPx);
                    _resultingFieldOverlay.ReinitReferenceData(trackedDataPx);
                })
            );
        }

        /// <summary>
        /// In the reference frame primitives can be edited and are drawn opaque, the input overlays
        /// are shown instead of the results, and the 3D coordinate system is opaque.
        /// </summary>
        public void ShowReferenceTrackedData(ReferenceTrackedData trackedDataPx, GraphFrameData graphDataMm)
        {
            foreach (var item in _allPrimitivesOverlays)
            {
                item.ManipulationEnabled = true;
                item.SetTransparency(false);
                item.SetTrackedData(trackedDataPx, graphDataMm);
            }
            AreFullfieldResultsShown = false;

            _coordinateSystem3DOverlay.TransparencyEnabled = false;
            // The point-group warning appears only in stereo scenes, when any point group has an
            // angle change, angular velocity or angular acceleration among its selected value
            // types.
            _pointGroupWarningLabel.Visible =
                Id.SceneType == SceneGroupConfigType.Stereo &&
                trackedDataPx.GetPointGroups().Cast<ReferencePrimitiveBase>().Any(item => (GraphDataValueTypeExtensions.AngleChanges.Concat(GraphDataValueTypeExtensions.AngularVelocities).Concat(GraphDataValueTypeExtensions.AngularAccelerations).Intersect(item.SelectedValueTypes).Any()));
        }

        /// <summary>
        /// The input and result overlays are exclusive: setting true shows both result overlays and
        /// hides both input overlays, and false does the reverse.
        /// </summary>
        private bool AreFullfieldResultsShown
        {
            get
            {
                return _resultingAreaOverlay.Visible || _resultingFieldOverlay.Visible;
            }
            set
            {
                _inputAreaOverlay.Visible = !value;
                _inputFieldOverlay.Visible = !value;
                _resultingAreaOverlay.Visible = value;
                _resultingFieldOverlay.Visible = value;
            }
        }

        /// <summary>
        /// Clears template sizes and locks primitives against editing; a null dataPx makes them
        /// transparent. When data is present, dataPx must be a DeformedTrackedData, since the casts
        /// below throw otherwise.
        /// </summary>
        public void ShowDeformedTrackedData(ImageTrackedData dataPx, GraphFrameData graphDataMm)
        {
            foreach (var item in _allPrimitivesOverlays)
            {
                item.TemplateSize = Size.Empty; // needed so wrong template is not shown during reading of new frame (e.g. for distance measurement)
                item.WidthTemplateSize = Size.Empty;
                item.ManipulationEnabled = false;
                item.SetTransparency(dataPx == null);
            }
            if (dataPx != null && graphDataMm != null)
            {
                // The 3D coordinate system follows the frame's motion removal system only when the
                // frame has one.
                if (dataPx.MotionRemovalSystem.HasValue)
                {
                    _coordinateSystem3DOverlay.SetCoordinateSystem3D(dataPx.MotionRemovalSystem.Value);
                }
                AreFullfieldResultsShown = ((DeformedTrackedData)dataPx).FullfieldResultsAvailable;

                _allPrimitivesOverlays.ForEach(item => item.SetTrackedData(dataPx, graphDataMm));
                _resultingAreaOverlay.SetTrackedData((DeformedTrackedData)dataPx);
                _resultingFieldOverlay.SetTrackedData((DeformedTrackedData)dataPx);
            }
            else
            {
                _allPrimitivesOverlays.ForEach(item => item.UpdateRenderables());
                if (AreFullfieldResultsShown)
                {
                    _resultingAreaOverlay.UpdateRenderables();
                    _resultingFieldOverlay.UpdateRenderables();
                }
            }
            // Transparency marks a frame with no data on the 3D coordinate system and both result
            // overlays as well, and the point-group warning is always hidden for deformed frames.
            _coordinateSystem3DOverlay.TransparencyEnabled = (dataPx == null);
            _resultingAreaOverlay.TransparencyEnabled = (dataPx == null);
            _resultingFieldOverlay.TransparencyEnabled = (dataPx == null);
            _pointGroupWarningLabel.Visible = false;
        }

        /// <summary>
        /// Resets the color scale of both result overlays.
        /// </summary>
        public void ResetScaleRange()
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _resultingAreaOverlay.ResetColorScale();
                    _resultingFieldOverlay.ResetColorScale();
                })
            );
        }

        /// <summary>
        /// Any primitive still being entered in any overlay is finalized.
        /// </summary>
        public void FinalizeProbeIfAny()
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _allPrimitivesOverlays.ForEach(item => item.FinalizeEnteredPrimitive());
                })
            );
        }

        /// <summary>
        /// Unlike Reinitialize, this assigns the flag outright, so ending calibration can enable
        /// manipulation again, except in stitched-mono scenes, where it stays off.
        /// </summary>
        public void SetExtensometerCalibrationActive(bool active)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    bool isMetrologyTool = Id.SceneType == SceneGroupConfigType.StitchedMono;
                    _coordinateSystem2DOverlay.ManipulationAndSelectionEnabled = !active && !isMetrologyTool;
                    _coordinateSystem3DOverlay.ManipulationAndSelectionEnabled = !active && !isMetrologyTool;
                })
            );
        }

        /// <summary>
        /// Shows a caliper result computed by the presenter: the check and overlay follow visible,
        /// each marker is colored by whether its point was found, and the label is the length from
        /// ToStringInUI followed by " mm", or empty when there is no length.
        /// </summary>
        public void SetCaliperParameters(bool visible, bool startPointFound, bool endPointFound, DoublePoint startPointPx, DoublePoint endPointPx, double? length)
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _caliperTool.Checked = visible;
                    _caliperToolOverlay.Visible = visible;

                    var markerLine = _caliperToolOverlay.Lines.Single();

                    markerLine.StartMarker.MarkerColor = startPointFound ? DefaultCaliperColor : NotFoundCaliperColor;
                    markerLine.StartMarker.Position = (PointF)startPointPx;
                    markerLine.EndMarker.MarkerColor = endPointFound ? DefaultCaliperColor : NotFoundCaliperColor;
                    markerLine.EndMarker.Position = (PointF)endPointPx;
                    markerLine.MiddleLabel = length.HasValue ? length.Value.ToStringInUI() + " mm" : string.Empty;
                    _openGLCanvas.RefreshWindow();
                })
            );
        }

        /// <summary>
        /// Unchecking here can run the caliper toolbar handler, which in stereo asks the presenter
        /// to hide the caliper in all views.
        /// </summary>
        public void HideCaliper()
        {
            Link.RunBlocking
            (
                new Action(() =>
                {
                    _caliperTool.Checked = false;
                    _caliperToolOverlay.Visible = false;
                    _openGLCanvas.RefreshWindow();
                })
            );
        }

        /// <summary>
        /// Size of the area the canvas reports as captured, read without going through Link.
        /// </summary>
        public Size GetDisplayedImageSize { get { return _openGLCanvas.GetCapturedAoi().Size; } }

        /// <summary>
        /// Reads the displayed image through RunBlocking and returns it; the result may be null,
        /// and the caller owns and disposes the bitmap.
        /// </summary>
        public Bitmap AcquireDisplayedImage(bool includeAlphaChannelToRGB)
        {
            Bitmap image = null;
            Link.RunBlocking
            (
                new Action(() =>
                {
                    image = _openGLCanvas.GetDisplayedImage(includeAlphaChannelToRGB);
                })
            );
            return image;
        }

        /// <summary>
        /// The unavailable-interactivity cursor wins, then the cross for primitives being added,
        /// otherwise the canvas picks its own cursor again.
        /// </summary>
        private void UpdateCustomCursor()
        {
            if (_interactivityUnavailableCursor)
            {
                _openGLCanvas.ReplaceCursor(Cursors.AppStarting);
            }
            else if (_primitivesAddedCursor)
            {
                _openGLCanvas.ReplaceCursor(Cursors.Cross);
            }
            else
            {
                _openGLCanvas.RestoreAutoCursor();
            }
        }

        /// <summary>
        /// Does nothing unless the caliper is both checked and visible, as on the secondary stereo
        /// camera where it is hidden. Otherwise it sends the marker positions to the presenter,
        /// which returns the length in mm and whether each point was found.
        /// </summary>
        private void UpdateCaliperLength()
        {
            if (!_caliperTool.Checked || !_caliperTool.Visible)
                return;

            var markerLine = _caliperToolOverlay.Lines.Single();

            var startPointPx = new DoublePoint(markerLine.StartMarker.Position);
            var endPointPx = new DoublePoint(markerLine.EndMarker.Position);
            bool startPointFound, endPointFound;
            var length = Presenter.Value.GetCaliperLengthMm(Id.CamStorageIndex, startPointPx, endPointPx, out startPointFound, out endPointFound);

            markerLine.MiddleLabel = length.HasValue ? length.Value.ToStringInUI() + " mm" : string.Empty;
            markerLine.StartMarker.MarkerColor = startPointFound ? DefaultCaliperColor : NotFoundCaliperColor;
            markerLine.EndMarker.MarkerColor = endPointFound ? DefaultCaliperColor : NotFoundCaliperColor;
        }

        /// <summary>
        /// Places the caliper as a vertical line in the middle column, from a quarter to three
        /// quarters of the height, using integer division. Example: 640 x 480 gives (320, 120) to
        /// (320, 360).
        /// </summary>
        private void ReinitCaliper(int frameWidth, int frameHeight)
        {
            var markerLine = _caliperToolOverlay.Lines.Single();

            markerLine.StartMarker.Position = new PointF(frameWidth / 2, frameHeight / 4);
            markerLine.EndMarker.Position = new PointF(frameWidth / 2, frameHeight * 3 / 4);
            UpdateCaliperLength();

            if (_caliperTool.Checked)
                _openGLCanvas.RefreshWindow();
        }

        /// <summary>
        /// On the first image, existing lines (for example restored by RestoreCameraParameters) are
        /// kept, and only empty lists are seeded; on later size changes, both pairs are reset to
        /// the thirds of the frame and the presenter is told. Example: width 640 gives 640/3 = 213
        /// and 213*2 = 426.
        /// </summary>
        private void ReinitTargeter(int frameWidth, int frameHeight, bool isFirstImage)
        {
            if (!isFirstImage || _targeterOverlay.VerticalLineOrigins.Count == 0)
            {
                _targeterOverlay.VerticalLineOrigins.Clear();
                _targeterOverlay.VerticalLineOrigins.Add(new PointF(frameWidth / 3, 0));
                _targeterOverlay.VerticalLineOrigins.Add(new PointF(frameWidth / 3 * 2, 0));
            }
            if (!isFirstImage || _targeterOverlay.HorizontalLineOrigins.Count == 0)
            {
                _targeterOverlay.HorizontalLineOrigins.Clear();
                _targeterOverlay.HorizontalLineOrigins.Add(new PointF(0, frameHeight / 3));
                _targeterOverlay.HorizontalLineOrigins.Add(new PointF(0, frameHeight / 3 * 2));
            }

            if (!isFirstImage)
                Presenter.Value.ResetTargeterLines(this);
        }

        /// <summary>
        /// The AOI lines are reset to the full frame edges on every size change, before any AOI
        /// from SetAoiProperties is applied.
        /// </summary>
        private void ReinitAOITool(int frameWidth, int frameHeight)
        {
            _AOIOverlay.VerticalLineOrigins.Clear();
            _AOIOverlay.VerticalLineOrigins.Add(new PointF(0, 0));
            _AOIOverlay.VerticalLineOrigins.Add(new PointF(frameWidth, 0));

            _AOIOverlay.HorizontalLineOrigins.Clear();
            _AOIOverlay.HorizontalLineOrigins.Add(new PointF(0, 0));
            _AOIOverlay.HorizontalLineOrigins.Add(new PointF(0, frameHeight));
        }

        #endregion IGLCanvasWithToolsView Members

        #region IView interface implementation

        /// <summary>
        /// Forwards to the control's own Enabled.
        /// </summary>
        bool IView.Enabled
        {
            set { Enabled = value; }
            get { return Enabled; }
        }

        #endregion IView interface implementation

        #region Protected methods

        /// <summary>
        /// Disposes only the designer's components; the GL overlays and canvas are released by
        /// ReleaseResources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected methods

        #region MyToolStripRenderer class

        /// <summary>
        /// Fills checked, check-on-click buttons with their own BackColor when it is neither the
        /// control color nor transparent, as for the red reference-lock button; every other button
        /// is drawn by the system renderer.
        /// </summary>
        private class MyToolStripRenderer : ToolStripSystemRenderer
        {
            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                var tsb = e.Item as ToolStripButton;
                if (tsb != null && tsb.CheckOnClick && tsb.Checked && tsb.BackColor != SystemColors.Control && tsb.BackColor != Color.Transparent)
                {
                    Rectangle bounds = new Rectangle(Point.Empty, e.Item.Size);
                    e.Graphics.FillRectangle(new SolidBrush(tsb.BackColor), bounds);
                }
                else
                {
                    base.OnRenderButtonBackground(e);
                }
            }
        }

        #endregion MyToolStripRenderer class
    }
}
