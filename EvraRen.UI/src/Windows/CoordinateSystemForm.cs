/*
 * A calibration window for coordinate systems. It shows one camera frame on an OpenGL canvas and
 * keeps one marker overlay per camera, where the user adds, moves and deletes points. It hands the
 * pixel and millimetre point sets to a presenter. For each camera, three stores stay
 * index-aligned: the overlay's markers, the reference pixel list and the millimetre list, plus one
 * origin position. The constructor builds the canvas, the image overlay and the toolbar handlers.
 * Reinitialize must run before the per-camera arrays and the canvas handlers exist. The presenter
 * calls back through SetKeypoints, DisplayImage and SetGridImagesFound, and each of these runs its
 * work through Link.RunBlocking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Cameras;
using EvraRen.LicenseManager;
using EvraRen.UI.Base;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvasBase;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;

namespace EvraRen.UI.Windows
{
    /// <summary>
    /// UI window for coordinate system calibration
    /// </summary>
    public class CoordinateSystemForm : Form, ICoordinateSystemView
    {
        #region Fields

        /// <summary>
        /// Background of a camera's status button when the grid was not found for that camera.
        /// </summary>
        private static readonly Color NotDetectedColor = Color.LightCoral;

        /// <summary>
        /// Background of status buttons for cameras whose grid was found.
        /// </summary>
        private static readonly Color DetectedColor = Color.LightSeaGreen;

        /// <summary>
        /// Color of every marker, whether the user placed it or SetKeypoints loaded it.
        /// </summary>
        private static readonly Color MarkerColor = Color.GreenYellow;

        private readonly ImageOverlay _imageOverlay;

        /// <summary>
        /// Status buttons in camera order, so a button's position in this list equals its camera
        /// index; the click handlers rely on that through IndexOf.
        /// </summary>
        private readonly List<Button> _detectionStatuses = new List<Button>();

        /// <summary>
        /// Index of the camera whose frame and overlay are shown; it starts at 0, and every
        /// per-camera edit handler writes to this slot.
        /// </summary>
        private int _currentCameraIndex;

        /// <summary>
        /// One overlay per camera, created in Reinitialize; only the overlay at _currentCameraIndex
        /// is visible.
        /// </summary>
        private CompositeMarkersOverlay[] _markersOverlays;

        /// <summary>
        /// Reference pixel position of each marker per camera, aligned by index with the overlay's
        /// markers; marker drags and reference loads update it, and plane offsets are computed from
        /// it.
        /// </summary>
        private List<DoublePoint>[] _origCoordinates;

        /// <summary>
        /// Origin in millimetres per camera, edited through the two origin spinners and copied into
        /// the keypoints that GetKeypoints returns.
        /// </summary>
        private DoublePoint[] _originPositions;

        /// <summary>
        /// User recieved messgae about that a plane offset doesn't make much sense; we don't want to repeat it.
        /// </summary>
        private bool _planeOffsetDisabled;

        /// <summary>
        /// Millimetre coordinate per marker and camera, aligned with the markers; points added by
        /// clicking get a default DoublePoint.
        /// </summary>
        private List<DoublePoint>[] _realCoordinates;

        /// <summary>
        /// Ensures Reinitialize builds the per-camera overlays, lists and status buttons only once,
        /// even though it swaps in a new presenter on every call.
        /// </summary>
        private bool _uiInitialized;

        /// <summary>
        /// Created by the factory on each Reinitialize call; every handler uses it through Value.
        /// </summary>
        private Lazy<CoordinateSystemPresenter> Presenter;

        #endregion

        #region Designer Fields

        private IContainer components;
        private OpenGLCanvas2D _openGLCanvas;
        private Button _applyBtn;
        private NumericUpDownEx _originXmm;
        private NumericUpDownEx _originYmm;
        private OpenFileDialog _openImageDialog;
        private OpenFileDialog _openDataDialog;
        private SaveFileDialog _saveDataDialog;
        private ToolStripButton _addPoint;
        private ToolStripButton _loadDataFromFile;
        private ToolStripButton _saveToFile;
        private ToolStripButton _loadImageFromFile;
        private ToolStripNumericUpDown _planeOffsetMm;
        private ToolStripButton _detectGrid;
        private Button _resetBtn;
        private ErrorProvider _errorProvider;
        private ToolStripButton _refreshAndDetectFrame;
        private ToolStripSeparator _loadSaveSeparator;
        private ToolStripSeparator _customImageSeparator;
        private ToolStripSeparator _pointSeparator;
        private ToolStripLabel _planeOffsetLbl;
        private ToolStripSeparator _planeOffsetSeparator;
        private NumericUpDownEx _coordXmm;
        private Label _originPosLbl;
        private NumericUpDownEx _coordYmm;
        private Button _applyButton;
        private Button _cancelBtn;
        private FlowLayoutPanel _originPosPanel;
        private FlowLayoutPanel _statusLayoutPanel;
        private Button _detectionStatusBtn;
        private ToolStripButton _clearAll;

        #endregion

        #region Constructors & Destructor

        public CoordinateSystemForm()
        {
            InitializeComponent();
            var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

            // InitGL must run before the image overlay is created and registered on the canvas.
            _openGLCanvas.InitGL(systemSettings.DebuggingParameters.UseOpenGlDebugContext);
            _openGLCanvas.FitToWindow();

            _imageOverlay = new ImageOverlay(_openGLCanvas, true)
            {
                PseudoColorsTexture = OpenGLCanvasHelper.GetPseudoColorsTexture()
            };
            _openGLCanvas.RegisterOverlay(_imageOverlay);

            // Only form-level handlers are wired here; canvas and marker handlers need
            // _markersOverlays, which Reinitialize creates.
            RegisterUIEvents();

            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
        }

        /// <summary>
        /// Shows or hides three toolbar groups, each with its separator, according to boolean
        /// license features, and takes the window icon from the license mapper.
        /// </summary>
        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            Icon = mapper.CoordinateSystemWinIcon;

            bool loadFromFileEnabled = mapper.GetFeatureBool(LicensedBoolFeature.CoordForm_LoadSave);
            bool addPointEnabled = mapper.GetFeatureBool(LicensedBoolFeature.CoordForm_PointEdit);
            bool offsetEnabled = mapper.GetFeatureBool(LicensedBoolFeature.CoordForm_PlaneOffset);

            _loadDataFromFile.Visible = loadFromFileEnabled;
            _saveToFile.Visible = loadFromFileEnabled;
            _loadSaveSeparator.Visible = loadFromFileEnabled;

            _addPoint.Visible = addPointEnabled;
            _clearAll.Visible = addPointEnabled;
            _pointSeparator.Visible = addPointEnabled;

            _planeOffsetMm.Visible = offsetEnabled;
            _planeOffsetLbl.Visible = offsetEnabled;
            _planeOffsetSeparator.Visible = offsetEnabled;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes only the designer container; ReleaseResources disposes the canvas
            // separately.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Wires mouse handling for adding, deleting and dragging markers. Every change is applied
        /// to the overlay, _origCoordinates and _realCoordinates at the same index so the three
        /// stay aligned. It iterates _markersOverlays, so it can only run after Reinitialize has
        /// filled that array.
        /// </summary>
        private void RegisterCanvasEvents()
        {
            _openGLCanvas.CanvasMouseDown += (s, e) => Link.RunEventHandler(delegate
            {
                // A point is added only in add-point mode, with the left button and without Shift,
                // so Shift+click stays free for deletion.
                if (_addPoint.Checked && (e.Button == MouseButtons.Left) && !ModifierKeys.HasFlag(Keys.Shift))
                {
                    // The marker name is "p" plus a project-wide marker id; for example, id 7
                    // gives "p7".
                    int id = UniqueIdService.Instance.ProjectIdProvider.GetId(ProjectUniqueIdType.Marker);
                    var position = e.Location;
                    _markersOverlays[_currentCameraIndex].CompositeMarkers.Add(
                        new CompositeMarker("p" + id, position, MarkerColor));
                    _origCoordinates[_currentCameraIndex].Add(new DoublePoint(position));
                    // The new point has no millimetre value yet, only an empty DoublePoint
                    // placeholder that keeps the index aligned.
                    _realCoordinates[_currentCameraIndex].Add(new DoublePoint());
                    _openGLCanvas.Refresh();
                }
            });
            foreach (var item in _markersOverlays)
            {
                item.MarkerSelected += (s, e) => Link.RunEventHandler(delegate
                {
                    // Deletion needs a Shift+left click on a marker. The check is on the button's
                    // visibility, which the license sets, not on add-point mode; selection itself
                    // is switched off in point or offset mode by UpdateControlsEnabled.
                    if (_addPoint.Visible && (e.Button == MouseButtons.Left) && ModifierKeys.HasFlag(Keys.Shift))
                    {
                        ((CompositeMarkersOverlay) s).CompositeMarkers.RemoveAt(e.MarkerId);
                        // The event's marker id is used as the list index, so the same position is
                        // removed from all three stores.
                        _origCoordinates[_currentCameraIndex].RemoveAt(e.MarkerId);
                        _realCoordinates[_currentCameraIndex].RemoveAt(e.MarkerId);
                        _openGLCanvas.Refresh();
                    }
                });
                item.MarkerMoved += (s, e) => Link.RunEventHandler(delegate
                {
                    // A drag overwrites the reference pixel position, so later plane offsets start
                    // from where the user left the marker.
                    _origCoordinates[_currentCameraIndex][e.MarkerId] = (DoublePoint) e.MarkerPosition;
                });
            }
            //unselects button ("push" on right click)
            _openGLCanvas.MouseUp += (s, e) => Link.RunEventHandler(delegate
            {
                // A right-button release leaves add-point mode and restores the cursor through the
                // CheckedChanged handler.
                if (e.Button == MouseButtons.Right)
                {
                    _addPoint.Checked = false;
                }
            });
        }

        /// <summary>
        /// Wires the toolbar, the buttons, the origin spinners and the keyboard; each handler runs
        /// inside Link.RunEventHandler.
        /// </summary>
        private void RegisterUIEvents()
        {
            _applyBtn.Click += (s, e) => Link.RunEventHandler(delegate
            {
                var coordinates = new List<CoordinateSystemKeypoints>();
                // Builds keypoints from the current marker positions for every camera, including
                // cameras without points.
                for (int i = 0; i < Id.CameraCount; i++)
                {
                    var keypoints = GetKeypoints(i, false);
                    // Only cameras that have points get their data and displayed frame saved;
                    // empty keypoints still go into the array passed to ApplyCoordinateSystems.
                    if (!keypoints.AreEmpty)
                    {
                        Presenter.Value.SaveCoordinateDataToFile(i, keypoints);
                        Presenter.Value.SaveDisplayedFrameToFile(i);
                    }
                    coordinates.Add(keypoints);
                }
                // The window hides only when the presenter reports success; otherwise it stays
                // open for correction.
                if (Presenter.Value.ApplyCoordinateSystems(coordinates.ToArray()))
                {
                    Hide();
                }
            });

            _resetBtn.Click += (s, e) => Link.RunEventHandler(delegate
            {
                if (Presenter.Value.ResetCoordinateSystems())
                {
                    Hide();
                }
            });

            // Cancel only hides the window; markers and origins stay in memory for the next Show.
            _cancelBtn.Click += (s, e) => Link.RunEventHandler(Hide);

            _loadImageFromFile.Click += (s, e) => Link.RunEventHandler(delegate
            {
                if (_openImageDialog.ShowDialog(this) == DialogResult.OK)
                {
                    Presenter.Value.LoadImageFromFile(_currentCameraIndex, _openImageDialog.FileName);
                }
            });

            _loadDataFromFile.Click += (s, e) => Link.RunEventHandler(delegate
            {
                if (_openDataDialog.ShowDialog(this) == DialogResult.OK)
                {
                    Presenter.Value.LoadCoordinateDataFromFile(_currentCameraIndex, _openDataDialog.FileName, false);
                }
            });

            _saveToFile.Click += (s, e) => Link.RunEventHandler(delegate
            {
                if (_saveDataDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Saves only the camera currently shown, using marker positions rather than
                    // reference positions.
                    Presenter.Value.SaveCoordinateDataToFile(GetKeypoints(_currentCameraIndex, false),
                        _saveDataDialog.FileName);
                }
            });

            // Changes the cursor for add-point mode, then rechecks which modes and marker
            // interactions are allowed.
            _addPoint.CheckedChanged += (s, e) => Link.RunEventHandler(delegate
            {
                if (_addPoint.Checked)
                {
                    _openGLCanvas.ReplaceCursor(Cursors.Cross);
                }
                else
                {
                    _openGLCanvas.RestoreAutoCursor();
                }
                UpdateControlsEnabled();
            });

            _clearAll.Click += (s, e) => Link.RunEventHandler(delegate
            {
                // Clearing runs only when the current camera has markers and the presenter's
                // dialog returns true; all three stores for that camera are emptied together.
                if ((_markersOverlays[_currentCameraIndex].CompositeMarkers.Count != 0) && Presenter.Value.ShowClearAllDialogIfNecessary())
                {
                    _markersOverlays[_currentCameraIndex].CompositeMarkers.Clear();
                    _origCoordinates[_currentCameraIndex].Clear();
                    _realCoordinates[_currentCameraIndex].Clear();
                    _openGLCanvas.Refresh();
                }
            });

            _planeOffsetMm.ValueChanged += (s, e) => Link.RunEventHandler(delegate
            {
                // The spinner's decimal value, limited to ±1000 with two decimals, is converted to
                // double for the presenter.
                double offsetValue = (double) _planeOffsetMm.Value;
                for (int i = 0; i < Id.CameraCount; i++)
                {
                    // Keypoints are built from the stored reference pixels, not the shifted
                    // markers, so each new offset value starts from the reference positions for
                    // every camera.
                    var keypoints = GetKeypoints(i, true);
                    Presenter.Value.ApplyPlaneOffset(i, keypoints, offsetValue);
                    SetKeypoints(i, keypoints);
                }
                UpdateControlsEnabled();
            });

            _detectGrid.Click += (s, e) => Link.RunEventHandler(delegate
            {
                Presenter.Value.DetectCalibrationGrid();
            });

            _refreshAndDetectFrame.Click += (s, e) => Link.RunEventHandler(delegate
            {
                // Old detection colors are cleared first so they do not linger while a new
                // detection runs.
                ResetDetectionStatusColors();
                Presenter.Value.RefreshFramesForDetection(_currentCameraIndex);
                Presenter.Value.DetectCalibrationGrid();
            });

            _detectionStatusBtn.Click += (s, e) => Link.RunEventHandler(delegate
            {
                // The designer's status button is camera 0; its position in _detectionStatuses
                // gives the camera to switch to.
                SwitchCurrentCamera(_detectionStatuses.IndexOf((Button) s));
            });

            _originXmm.ValueChanged += (s, e) => Link.RunEventHandler(delegate
            {
                // The X spinner replaces only the X part of the current camera's origin and keeps
                // Y.
                _originPositions[_currentCameraIndex] = new DoublePoint((double) _originXmm.Value,
                    _originPositions[_currentCameraIndex].Y);
            });

            _originYmm.ValueChanged += (s, e) => Link.RunEventHandler(delegate
            {
                // The Y spinner replaces only the Y part and keeps X.
                _originPositions[_currentCameraIndex] = new DoublePoint(_originPositions[_currentCameraIndex].X,
                    (double) _originYmm.Value);
            });
            //for detecting on different views
            this.KeyDown += (s, e) => Link.RunEventHandler(delegate
            {
                // The presenter decides which key starts detection; the key then does the same as
                // the refresh-and-detect button. KeyPreview on the form lets this handler see keys
                // before the focused control does.
                if (Presenter.Value.IsActivationKeyPressed((Domain.DataTypes.PresenterKeyCode)e.KeyCode))
                {
                    ResetDetectionStatusColors();
                    Presenter.Value.RefreshFramesForDetection(_currentCameraIndex);
                    Presenter.Value.DetectCalibrationGrid();
                }
            });
            this.KeyDown += (s, e) => Link.RunEventHandler(delegate
            {
                // The first Escape leaves add-point mode; Escape outside that mode acts like
                // Cancel and hides the window.
                if (e.KeyCode == Keys.Escape)
                {
                    if (_addPoint.Checked)
                    {
                        _addPoint.Checked = false;
                    }
                    else
                    {
                        _cancelBtn.PerformClick();
                    }
                }
            });
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.DragEnter" /> event.
        /// </summary>
        /// <param name="drgevent">A <see cref="T:System.Windows.Forms.DragEventArgs" /> that contains the event data.</param>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            // Drag effects are allowed only for file drops, so other kinds of data show the
            // no-drop cursor.
            drgevent.Effect = drgevent.Data.GetDataPresent(DataFormats.FileDrop)
                ? DragDropEffects.Copy
                : DragDropEffects.None;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.DragDrop" /> event.
        /// </summary>
        /// <param name="drgevent">A <see cref="T:System.Windows.Forms.DragEventArgs" /> that contains the event data.</param>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            // Only the first dropped file is used, and only for the current camera.
            var files = (string[]) drgevent.Data.GetData(DataFormats.FileDrop, false);
            if (files.Length > 0)
            {
                Link.RunBlocking(delegate
                {
                    // Supported image formats are checked first, then a .csv extension in any
                    // letter case. For example, "grid.CSV" loads as coordinate data, and anything
                    // else shows an info message.
                    if (CameraFrameData.IsImageFormatSupported(files[0]))
                    {
                        Presenter.Value.LoadImageFromFile(_currentCameraIndex, files[0]);
                    }
                    else if (Path.GetExtension(files[0]).ToLower() == ".csv")
                    {
                        Presenter.Value.LoadCoordinateDataFromFile(_currentCameraIndex, files[0], false);
                    }
                    else
                    {
                        MessageReporter.ShowInfoMessage(UiStrings.unsupportedCoordinateSystemWindowFileFormat,
                            UiStrings.unsupportedCoordinateSystemWindowFileFormatTitle);
                    }
                });
            }
        }

        /// <summary>
        /// Switching to the camera already shown does nothing. Otherwise the shown frame changes,
        /// only the new camera's overlay becomes visible, and its status button is disabled so it
        /// cannot be picked again. The origin spinners then show that camera's origin.
        /// </summary>
        private void SwitchCurrentCamera(int cameraIndex)
        {
            if (_currentCameraIndex == cameraIndex)
            {
                return;
            }

            _currentCameraIndex = cameraIndex;
            Presenter.Value.SwitchDisplayedFrame(_currentCameraIndex);
            _markersOverlays.ForEach((item, id) => item.Visible = id == _currentCameraIndex);
            _detectionStatuses.ForEach((item, id) => item.Enabled = id != _currentCameraIndex);

            var position = _originPositions[_currentCameraIndex];
            _originXmm.SetValueSafely((decimal) position.X);
            _originYmm.SetValueSafely((decimal) position.Y);
        }

        /// <summary>
        /// Add-point mode and plane-offset mode exclude each other. For example, an offset of 2.50
        /// disables add-point mode and locks markers against moving and selection. With add-point
        /// mode checked, the offset spinner is disabled, and it stays disabled while the presenter
        /// has flagged offsets as disabled.
        /// </summary>
        private void UpdateControlsEnabled()
        {
            bool isInPointMode = _addPoint.Checked;
            bool isInOffsetMode = (_planeOffsetMm.Value != 0.0M);
            _addPoint.Enabled = !isInOffsetMode;
            _planeOffsetMm.Enabled = !_planeOffsetDisabled && !isInPointMode;
            foreach (var item in _markersOverlays)
            {
                item.MovementEnabled = !isInOffsetMode && !isInPointMode;
                item.SelectionEnabled = !isInOffsetMode && !isInPointMode;
            }
        }

        /// <summary>
        /// Returns one camera's markers as keypoints. If areReference is true, the pixel positions
        /// come from _origCoordinates; otherwise they come from the markers' current positions.
        /// Tags are the marker names. The camera's origin and areReference are copied into the
        /// result.
        /// </summary>
        private CoordinateSystemKeypoints GetKeypoints(int cameraIndex, bool areReference)
        {
            var result = new CoordinateSystemKeypoints();
            var markers = _markersOverlays[cameraIndex].CompositeMarkers;
            int numberOfPoints = markers.Count;
            result.PointCoordinatesPx = new DoublePoint[numberOfPoints];
            result.PointCoordinatesMm = new DoublePoint[numberOfPoints];
            result.PointTags = new string[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                PointF position = markers[i].Position;
                // For example, a marker dragged to (120, 80) with reference (118, 79) gives (118,
                // 79) when areReference is true and (120, 80) otherwise.
                result.PointCoordinatesPx[i] = areReference ?_origCoordinates[cameraIndex][i] : new DoublePoint(position.X, position.Y);
                result.PointCoordinatesMm[i] = _realCoordinates[cameraIndex][i];
                result.PointTags[i] = markers[i].Name;
            }
            result.OriginPosition = _originPositions[cameraIndex];
            result.AreReference = areReference;

            return result;
        }

        private void ResetDetectionStatusColors()
        {
            // Resets every status button to the default control color, the state shown before any
            // detection.
            _detectionStatuses.ForEach(btn => btn.BackColor = SystemColors.Control);
        }

        #endregion

        #region ICoordinateSystemView Interface

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        /// <summary>
        /// Every call swaps in a new presenter, but the per-camera UI is built only on the first
        /// call. One overlay and two empty lists are created per camera, the designer button stands
        /// for camera 0, and buttons 1 to n-1 are generated. The canvas events are registered last,
        /// once the overlays exist.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<CoordinateSystemPresenter>();

            if (!_uiInitialized)
            {
                // The origin row is shown only when there is more than one camera.
                bool multipleCameras = Id.CameraCount > 1;
                _originPosLbl.Visible = multipleCameras;
                _originPosPanel.Visible = multipleCameras;
                _markersOverlays = new CompositeMarkersOverlay[Id.CameraCount];
                _origCoordinates = new List<DoublePoint>[Id.CameraCount];
                _realCoordinates = new List<DoublePoint>[Id.CameraCount];
                _originPositions = new DoublePoint[Id.CameraCount];
                // The designer button is added even when CameraCount is 0; it then just keeps its
                // resource text.
                _detectionStatuses.Add(_detectionStatusBtn);
                if (Id.CameraCount > 0)
                {
                    _detectionStatusBtn.Text = "0";
                }
                for (int i = 0; i < Id.CameraCount; i++)
                {
                    // Overlays are added in camera order and only the current camera's overlay
                    // starts visible.
                    _markersOverlays[i] = new CompositeMarkersOverlay(_openGLCanvas, true)
                    {
                        Visible = (i == _currentCameraIndex)
                    };
                    _openGLCanvas.RegisterOverlay(_markersOverlays[i]);
                    _origCoordinates[i] = new List<DoublePoint>();
                    _realCoordinates[i] = new List<DoublePoint>();
                    if (i > 0)
                    {
                        var btn = GenerateStatusButton(i);
                        btn.Click += (s, e) => Link.RunEventHandler(delegate
                        {
                            SwitchCurrentCamera(_detectionStatuses.IndexOf((Button) s));
                        });
                        _statusLayoutPanel.Controls.Add(btn);
                        _detectionStatuses.Add(btn);
                    }
                }
                _openGLCanvas.RegisterEvents();
                RegisterCanvasEvents();

                _uiInitialized = true;
            }
        }

        /// <summary>
        /// Disposes the OpenGL canvas; any use of the canvas afterwards would touch a disposed
        /// control.
        /// </summary>
        public void ReleaseResources()
        {
            _openGLCanvas.Dispose();
        }

        public bool CloseNotHide { get; set; }

        /// <summary>
        /// Displays the frame.
        /// </summary>
        /// <param name="frameRef">The frame.</param>
        public void DisplayImage(CountedRef<CameraFrameData> frameRef)
        {
            // A missing frame, or one without pixel data, is ignored and the previous image stays
            // on screen.
            var frame = frameRef.GetValueOrNull();
            if (frame != null && (frame.Data != null))
            {
                Link.RunBlocking(delegate
                {
                    // The texture reference returned for this frame is assigned to the overlay,
                    // and the local reference is disposed when the using block ends.
                    using (var texRef = OpenGLCanvasHelper.GetOrUpdateStandaloneTexture(frame, _imageOverlay.ImageTexture))
                    {
                        _imageOverlay.ImageTexture = texRef;
                    }
                    _openGLCanvas.RefreshWindow();
                });
            }
        }

        /// <summary>
        /// Stores the presenter's flag and rechecks the controls; UpdateControlsEnabled reads the
        /// flag for the offset spinner.
        /// </summary>
        public void SetPlaneOffsetDisabled(bool disabled)
        {
            Link.RunBlocking(delegate
            {
                _planeOffsetDisabled = disabled;
                UpdateControlsEnabled();
            });
        }

        public void SetGridImagesFound(bool gridFound, int badCameraIndex)
        {
            Link.RunBlocking(delegate
            {
                // Any previous grid error is cleared before the new result is applied.
                _errorProvider.SetError(_statusLayoutPanel, String.Empty);
                if (gridFound)
                {
                    _detectionStatuses.ForEach(btn => btn.BackColor = DetectedColor);
                }
                else
                {
                    _errorProvider.SetError(_statusLayoutPanel, UiStrings.gridNotFoundForCoordinateCalibrationStr);
                    // Cameras before the failing one are marked found, the failing one not found,
                    // and later ones keep their colors. For example, with three cameras and
                    // badCameraIndex 1, button 0 turns green, button 1 turns coral and button 2 is
                    // unchanged. The view then switches to camera 1.
                    for (int i = 0; i < badCameraIndex; i++)
                    {
                        _detectionStatuses[i].BackColor = DetectedColor;
                    }
                    _detectionStatuses[badCameraIndex].BackColor = NotDetectedColor;
                    SwitchCurrentCamera(badCameraIndex);
                }
            });
        }

        /// <summary>
        /// Replaces one camera's markers with the given keypoints. Markers, tags and millimetre
        /// values are used by the same index, so the Px, Mm and Tags arrays are expected to have
        /// equal lengths. Reference pixels are replaced only when the keypoints are marked as
        /// reference.
        /// </summary>
        public void SetKeypoints(int cameraIndex, CoordinateSystemKeypoints keypoints)
        {
            Link.RunBlocking(delegate
            {
                _markersOverlays[cameraIndex].CompositeMarkers.Clear();
                foreach (DoublePoint point in keypoints.PointCoordinatesPx)
                {
                    _markersOverlays[cameraIndex].CompositeMarkers.Add(
                        new CompositeMarker("", new PointF((float) point.X, (float) point.Y), MarkerColor));
                }
                if (keypoints.AreReference)
                {
                    _origCoordinates[cameraIndex].Clear();
                }
                // The millimetre list is always rebuilt, so it stays aligned with the recreated
                // markers.
                _realCoordinates[cameraIndex].Clear();
                for (int i = 0; i < keypoints.PointCoordinatesMm.Length; i++)
                {
                    if (keypoints.AreReference)
                    {
                        _origCoordinates[cameraIndex].Add(keypoints.PointCoordinatesPx[i]);
                    }
                    var coordinate = keypoints.PointCoordinatesMm[i];
                    _realCoordinates[cameraIndex].Add(coordinate);
                    // Only valid millimetre values get an on-screen label with three decimals; for
                    // example, (12.5, -3.25) shows "12.500; -3.250".
                    if (coordinate.IsValid)
                    {
                        _markersOverlays[cameraIndex].CompositeMarkers[i].Info =
                            $"{coordinate.X:0.000}; {coordinate.Y:0.000}";
                    }
                    _markersOverlays[cameraIndex].CompositeMarkers[i].Name = keypoints.PointTags[i];
                }
                var position = keypoints.OriginPosition;
                // An invalid origin leaves the stored origin unchanged. The spinners are updated
                // only when this is the camera being shown.
                if (position.IsValid)
                {
                    _originPositions[cameraIndex] = position;
                    if (cameraIndex == _currentCameraIndex)
                    {
                        _originXmm.SetValueSafely((decimal) position.X);
                        _originYmm.SetValueSafely((decimal) position.Y);
                    }
                }
                if (keypoints.AreReference)
                {
                    // Loading reference data resets the offset to zero, which also enables the
                    // point tools again through UpdateControlsEnabled.
                    _planeOffsetMm.Value = 0.0M;
                    UpdateControlsEnabled();
                }
                _openGLCanvas.Refresh();
            });
        }

        /// <summary>
        /// Creates a 24×24 status button labelled with its camera index, matching its position in
        /// _detectionStatuses.
        /// </summary>
        private static Button GenerateStatusButton(int cameraIndex)
        {
            return new Button
            {
                Size = new Size(24, 24),
                Text = cameraIndex.ToString()
            };
        }

        #endregion

        #region IHideableWindowView Implementation

        /// <summary>
        /// Shows this window.
        /// </summary>
        void IHideableWindowView.Show()
        {
            // Forwards to Form.Show for the hideable-view interface.
            base.Show();
        }

        #endregion

        #region IWindowView Implementation

        /// <summary>
        /// Closes this window.
        /// </summary>
        void IWindowView.Close()
        {
            Close();
        }

        /// <summary>
        /// Hides this window.
        /// </summary>
        void IWindowView.Hide()
        {
            Hide();
        }

        /// <summary>
        /// Try to arange this instance in Z-order.
        /// </summary>
        void IWindowView.Activate()
        {
            Activate();
        }

        /// <summary>
        /// Maps the view's Enabled to the form's Enabled, which in WinForms also disables all child
        /// controls.
        /// </summary>
        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label label2;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoordinateSystemForm));
            this._loadDataFromFile = new System.Windows.Forms.ToolStripButton();
            this._saveToFile = new System.Windows.Forms.ToolStripButton();
            this._loadSaveSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._loadImageFromFile = new System.Windows.Forms.ToolStripButton();
            this._customImageSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._addPoint = new System.Windows.Forms.ToolStripButton();
            this._clearAll = new System.Windows.Forms.ToolStripButton();
            this._pointSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._planeOffsetLbl = new System.Windows.Forms.ToolStripLabel();
            this._planeOffsetMm = new EvraRen.UI.Controls.ToolStripNumericUpDown();
            this._planeOffsetSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._detectGrid = new System.Windows.Forms.ToolStripButton();
            this._refreshAndDetectFrame = new System.Windows.Forms.ToolStripButton();
            this._originPosPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._originXmm = new EvraRen.UI.Controls.NumericUpDownEx();
            this._originYmm = new EvraRen.UI.Controls.NumericUpDownEx();
            this._openGLCanvas = new OpenGLCanvas2DLib.OpenGLCanvas2D();
            this._applyBtn = new System.Windows.Forms.Button();
            this._openImageDialog = new System.Windows.Forms.OpenFileDialog();
            this._openDataDialog = new System.Windows.Forms.OpenFileDialog();
            this._saveDataDialog = new System.Windows.Forms.SaveFileDialog();
            this._resetBtn = new System.Windows.Forms.Button();
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._coordXmm = new EvraRen.UI.Controls.NumericUpDownEx();
            this._originPosLbl = new System.Windows.Forms.Label();
            this._coordYmm = new EvraRen.UI.Controls.NumericUpDownEx();
            this._applyButton = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._statusLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._detectionStatusBtn = new System.Windows.Forms.Button();
            label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            EvraRen.UI.Controls.ToolStripEx toolStrip1 = new EvraRen.UI.Controls.ToolStripEx();
            toolStrip1.SuspendLayout();
            this._originPosPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._originXmm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._originYmm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._coordXmm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._coordYmm)).BeginInit();
            this._statusLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // toolStrip1
            // 
            toolStrip1.ClickThrough = true;
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._loadDataFromFile,
            this._saveToFile,
            this._loadSaveSeparator,
            this._loadImageFromFile,
            this._customImageSeparator,
            this._addPoint,
            this._clearAll,
            this._pointSeparator,
            this._planeOffsetLbl,
            this._planeOffsetMm,
            this._planeOffsetSeparator,
            this._detectGrid,
            this._refreshAndDetectFrame});
            toolStrip1.Name = "toolStrip1";
            toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // _loadDataFromFile
            // 
            this._loadDataFromFile.AutoToolTip = false;
            resources.ApplyResources(this._loadDataFromFile, "_loadDataFromFile");
            this._loadDataFromFile.Name = "_loadDataFromFile";
            // 
            // _saveToFile
            // 
            this._saveToFile.AutoToolTip = false;
            resources.ApplyResources(this._saveToFile, "_saveToFile");
            this._saveToFile.Name = "_saveToFile";
            // 
            // _loadSaveSeparator
            // 
            this._loadSaveSeparator.Name = "_loadSaveSeparator";
            resources.ApplyResources(this._loadSaveSeparator, "_loadSaveSeparator");
            // 
            // _loadImageFromFile
            // 
            this._loadImageFromFile.AutoToolTip = false;
            resources.ApplyResources(this._loadImageFromFile, "_loadImageFromFile");
            this._loadImageFromFile.Name = "_loadImageFromFile";
            // 
            // _customImageSeparator
            // 
            this._customImageSeparator.Name = "_customImageSeparator";
            resources.ApplyResources(this._customImageSeparator, "_customImageSeparator");
            // 
            // _addPoint
            // 
            this._addPoint.AutoToolTip = false;
            this._addPoint.CheckOnClick = true;
            resources.ApplyResources(this._addPoint, "_addPoint");
            this._addPoint.Name = "_addPoint";
            // 
            // _clearAll
            // 
            this._clearAll.AutoToolTip = false;
            resources.ApplyResources(this._clearAll, "_clearAll");
            this._clearAll.Name = "_clearAll";
            // 
            // _pointSeparator
            // 
            this._pointSeparator.Name = "_pointSeparator";
            resources.ApplyResources(this._pointSeparator, "_pointSeparator");
            // 
            // _planeOffsetLbl
            // 
            this._planeOffsetLbl.Name = "_planeOffsetLbl";
            resources.ApplyResources(this._planeOffsetLbl, "_planeOffsetLbl");
            // 
            // _planeOffsetMm
            // 
            this._planeOffsetMm.DecimalPlaces = 2;
            this._planeOffsetMm.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._planeOffsetMm.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this._planeOffsetMm.Name = "_planeOffsetMm";
            resources.ApplyResources(this._planeOffsetMm, "_planeOffsetMm");
            this._planeOffsetMm.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            // 
            // _planeOffsetSeparator
            // 
            this._planeOffsetSeparator.Name = "_planeOffsetSeparator";
            resources.ApplyResources(this._planeOffsetSeparator, "_planeOffsetSeparator");
            // 
            // _detectGrid
            // 
            this._detectGrid.AutoToolTip = false;
            resources.ApplyResources(this._detectGrid, "_detectGrid");
            this._detectGrid.Name = "_detectGrid";
            // 
            // _refreshAndDetectFrame
            // 
            this._refreshAndDetectFrame.AutoToolTip = false;
            resources.ApplyResources(this._refreshAndDetectFrame, "_refreshAndDetectFrame");
            this._refreshAndDetectFrame.Name = "_refreshAndDetectFrame";
            // 
            // _originPosPanel
            // 
            resources.ApplyResources(this._originPosPanel, "_originPosPanel");
            this._originPosPanel.Controls.Add(label2);
            this._originPosPanel.Controls.Add(this._originXmm);
            this._originPosPanel.Controls.Add(label3);
            this._originPosPanel.Controls.Add(this._originYmm);
            this._originPosPanel.Name = "_originPosPanel";
            // 
            // _originXmm
            // 
            resources.ApplyResources(this._originXmm, "_originXmm");
            this._originXmm.DecimalPlaces = 3;
            this._originXmm.IgnoreMouseWheelWhenNotFocused = false;
            this._originXmm.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._originXmm.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this._originXmm.Name = "_originXmm";
            // 
            // _originYmm
            // 
            resources.ApplyResources(this._originYmm, "_originYmm");
            this._originYmm.DecimalPlaces = 3;
            this._originYmm.IgnoreMouseWheelWhenNotFocused = false;
            this._originYmm.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._originYmm.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this._originYmm.Name = "_originYmm";
            // 
            // _openGLCanvas
            // 
            resources.ApplyResources(this._openGLCanvas, "_openGLCanvas");
            this._openGLCanvas.AutoRefresh = true;
            this._openGLCanvas.BackgroundColor = System.Drawing.Color.DarkGray;
            this._openGLCanvas.BorderRelativeSize = 0.02F;
            this._openGLCanvas.Cursor = System.Windows.Forms.Cursors.Hand;
            this._openGLCanvas.EventHandlingDisabled = false;
            this._openGLCanvas.FlipHorizontally = false;
            this._openGLCanvas.FlipVertically = false;
            this._openGLCanvas.HideLabels = false;
            this._openGLCanvas.Name = "_openGLCanvas";
            this._openGLCanvas.RotateLeft = false;
            this._openGLCanvas.RotateRight = false;
            this._openGLCanvas.SubpixelModeEnabled = false;
            this._openGLCanvas.TemplateOrientation = ((System.Drawing.PointF)(resources.GetObject("_openGLCanvas.TemplateOrientation")));
            this._openGLCanvas.VectorMultiplier = 1F;
            // 
            // _applyBtn
            // 
            resources.ApplyResources(this._applyBtn, "_applyBtn");
            this._applyBtn.Name = "_applyBtn";
            this._applyBtn.UseVisualStyleBackColor = true;
            // 
            // _openImageDialog
            // 
            resources.ApplyResources(this._openImageDialog, "_openImageDialog");
            // 
            // _openDataDialog
            // 
            this._openDataDialog.DefaultExt = "csv";
            resources.ApplyResources(this._openDataDialog, "_openDataDialog");
            // 
            // _saveDataDialog
            // 
            this._saveDataDialog.DefaultExt = "csv";
            resources.ApplyResources(this._saveDataDialog, "_saveDataDialog");
            // 
            // _resetBtn
            // 
            resources.ApplyResources(this._resetBtn, "_resetBtn");
            this._resetBtn.Name = "_resetBtn";
            this._resetBtn.UseVisualStyleBackColor = true;
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // _coordXmm
            // 
            resources.ApplyResources(this._coordXmm, "_coordXmm");
            this._coordXmm.DecimalPlaces = 3;
            this._coordXmm.IgnoreMouseWheelWhenNotFocused = false;
            this._coordXmm.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._coordXmm.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this._coordXmm.Name = "_coordXmm";
            // 
            // _originPosLbl
            // 
            resources.ApplyResources(this._originPosLbl, "_originPosLbl");
            this._originPosLbl.Name = "_originPosLbl";
            // 
            // _coordYmm
            // 
            resources.ApplyResources(this._coordYmm, "_coordYmm");
            this._coordYmm.DecimalPlaces = 3;
            this._coordYmm.IgnoreMouseWheelWhenNotFocused = false;
            this._coordYmm.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._coordYmm.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this._coordYmm.Name = "_coordYmm";
            // 
            // _applyButton
            // 
            resources.ApplyResources(this._applyButton, "_applyButton");
            this._applyButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._applyButton.Name = "_applyButton";
            this._applyButton.UseVisualStyleBackColor = true;
            // 
            // _cancelBtn
            // 
            resources.ApplyResources(this._cancelBtn, "_cancelBtn");
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _statusLayoutPanel
            // 
            resources.ApplyResources(this._statusLayoutPanel, "_statusLayoutPanel");
            this._statusLayoutPanel.Controls.Add(this._detectionStatusBtn);
            this._statusLayoutPanel.Name = "_statusLayoutPanel";
            // 
            // _detectionStatusBtn
            // 
            this._detectionStatusBtn.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._detectionStatusBtn, "_detectionStatusBtn");
            this._detectionStatusBtn.Name = "_detectionStatusBtn";
            this._detectionStatusBtn.UseVisualStyleBackColor = false;
            // 
            // CoordinateSystemForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._originPosLbl);
            this.Controls.Add(this._originPosPanel);
            this.Controls.Add(this._statusLayoutPanel);
            this.Controls.Add(this._resetBtn);
            this.Controls.Add(toolStrip1);
            this.Controls.Add(this._applyBtn);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._openGLCanvas);
            this.KeyPreview = true;
            this.Name = "CoordinateSystemForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            this._originPosPanel.ResumeLayout(false);
            this._originPosPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._originXmm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._originYmm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._coordXmm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._coordYmm)).EndInit();
            this._statusLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
