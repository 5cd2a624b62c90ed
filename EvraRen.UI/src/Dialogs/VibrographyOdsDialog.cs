/*
 * Animates an operational deflection shape as one polygon in an OpenGL canvas, moving each grid
 * point along one axis by a scaled sample and colouring it by that sample. SetupDisplay must run
 * before ShowModal: it checks the inputs, builds the polygon nodes and triangle indices, sets the
 * colour range and starts the timer. Each timer tick advances the shared _currentValueIndex and
 * redraws through UpdateDisplayedPolygon, which uses GetDisplacedPositions and
 * UpdateAxisLabelMultipliers. Saving stops the timer, renders every sample index once into a video
 * file and then restarts the timer. Event work goes through Link.
 */
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.UI.Base;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

using OpenGLCanvas3DLib;
using OpenGLCanvas3DProps.Components;
using OpenGLCanvas3DProps.HUDs;
using OpenGLCanvas3DProps.Overlays;

using OpenGLCanvasBase;

using SharedCvTypes;

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ManagedIO;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// Operational deflection shape results display dialog
    /// </summary>
    public partial class VibrographyOdsDialog : Form, IVibrographyOdsView
    {
        private readonly AxesOverlay _axesOverlay;
        private readonly ColorScaleHud _colorScaleHud;
        private readonly ComponentsOverlay _componentsOverlay;
        private readonly InnerPolygon _polygon;

        private readonly Timer _refreshTimer = new Timer();
        /// <summary>
        /// Index of the sample shown from each point's value row; the timer, the save loop and
        /// SetupDisplay all write it.
        /// </summary>
        private int _currentValueIndex;
        private bool _displayInitialized;

        private PointF3D[] _positions;
        /// <summary>
        /// Samples per loop, taken from the first non-empty value row; it sets the tick period, the
        /// video frame rate and where the index wraps.
        /// </summary>
        private int _valueResolution;
        private double[][] _values;
        private GraphDataValueType _valueType;
        /// <summary>
        /// Rest amplitude per grid point; a null entry hides the node and leaves that point without
        /// a computed displaced position.
        /// </summary>
        private double?[] _zeroFrequencyAmplitudes;

        public VibrographyOdsDialog()
        {
            InitializeComponent();

            // The designer has no GL context or settings, so setup stops after the controls exist.
            if (FormExtensions.IsInDesignMode()) return;

            var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            _openGLCanvas3D.InitGL(systemSettings.DebuggingParameters.UseOpenGlDebugContext);
            // After this, redraws come from the explicit RefreshWindow calls in
            // UpdateDisplayedPolygon and the PropertyChanged handler.
            _openGLCanvas3D.AutoRefresh = false;

            _axesOverlay = new AxesOverlay(_openGLCanvas3D, false) { AxisLineColor = Color.DarkSlateGray, TextColor = Color.Black };

            _openGLCanvas3D.RegisterOverlay(_axesOverlay);

            var presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            // One texture serves both the polygon overlay and the colour-scale HUD, so node
            // colours and the legend use the same scheme.
            var colorScaleTexture = OpenGLCanvasHelper.GetColorScaleTexture(
                CommonUtils.GetSimpleColorScheme(presentationSettings.ColorScaleParameters.LevelCount, 0.5, (double)presentationSettings.ColorScaleParameters.HueRange));

            _componentsOverlay = new ComponentsOverlay(_openGLCanvas3D, false) { ColorScaleTexture = colorScaleTexture };

            _openGLCanvas3D.RegisterOverlay(_componentsOverlay);

            _colorScaleHud = new ColorScaleHud(_openGLCanvas3D, false) { ColorScaleTexture = colorScaleTexture };

            _openGLCanvas3D.RegisterOverlay(_colorScaleHud);

            // The single polygon whose node positions and values are rewritten on every redraw.
            _polygon = new InnerPolygon();
            _componentsOverlay.InnerPolys.Add(_polygon);

            _openGLCanvas3D.RegisterEvents();

            RegisterUIEvents();
        }

        public void SetupDisplay(
            GraphDataValueType valueType,
            double frequencyHz,
            DoublePoint[] gridPoints,
            double?[] zeroFrequencyAmplitudes,
            double[][] values,
            Vec3I[] triangles,
            DoublePoint[] gridPointsOnFrame,
            CameraFrameData frame)
        {
            // The checks below throw inside the blocking call, before any field is changed.
            Link.RunBlocking(() =>
                {
                    if (gridPoints == null) throw new ArgumentNullException("gridPoints");
                    if (zeroFrequencyAmplitudes == null) throw new ArgumentNullException("zeroFrequencyAmplitudes");
                    if (values == null) throw new ArgumentNullException("values");
                    if (triangles == null) throw new ArgumentNullException("triangles");
                    if (gridPointsOnFrame == null) throw new ArgumentNullException("gridPointsOnFrame");
                    // Every per-point array is indexed by the same point index i, so all must
                    // match gridPoints in length; the triangles are not checked here.
                    if (gridPoints.Length != zeroFrequencyAmplitudes.Length)
                        throw new ArgumentException("Lengths of gridPoints and zeroFrequencyAmplitudes must match!");
                    if (gridPoints.Length != values.Length) throw new ArgumentException("Lengths of gridPoints and values must match!");
                    if (gridPoints.Length != gridPointsOnFrame.Length) throw new ArgumentException("Lengths of gridPoints and gridPointsOnFrame must match!");

                    _zeroFrequencyAmplitudes = zeroFrequencyAmplitudes;
                    _values = values;
                    _valueType = valueType;

                    _colorScaleHud.Title = valueType.GetDescription() + " " + valueType.GetValueQuantityDescription() + " (@ " + frequencyHz.ToStringInUI() + "Hz)";

                    _positions = new PointF3D[gridPoints.Length];
                    _polygon.Nodes.Clear();
                    for (var i = 0; i < gridPoints.Length; i++)
                    {
                        _positions[i] = new PointF3D((float)gridPoints[i].X, (float)gridPoints[i].Y, (float)gridPoints[i].Z);

                        // Texture coordinates are frame pixels divided by the frame size, e.g.
                        // (320, 240) on a 640x480 frame gives (0.5, 0.5); hidden nodes and a null
                        // frame get (0, 0).
                        var isVisible = gridPoints[i].IsValid && zeroFrequencyAmplitudes[i].HasValue;
                        var node = new NodeComponent
                                       {
                                           Position = _positions[i],
                                           Visible = isVisible,
                                           UVs = isVisible && frame != null
                                                     ? new PointF(
                                                           (float)(gridPointsOnFrame[i].X / frame.Width),
                                                           (float)(gridPointsOnFrame[i].Y / frame.Height))
                                                     : new PointF()
                                       };
                        _polygon.Nodes.Add(node);
                    }
                    // The visibility mask goes to FilterTriangles, and each remaining triangle is
                    // flattened into three uint vertex indices for SetIndices.
                    var indices = triangles.FilterTriangles(_polygon.Nodes.Select(item => item.Visible).ToArray())
                                           .SelectMany(t => new uint[] { (uint)t.A, (uint)t.B, (uint)t.C }).ToArray();
                    _polygon.SetIndices(indices);

                    // Empty rows are ignored for resolution and range; if every row is empty, the
                    // sequence holds a single null and reading its Length throws.
                    var nonEmptyValues = values.Where(item => item.Length > 0).DefaultIfEmpty().ToArray();
                    _valueResolution = nonEmptyValues.First().Length;

                    // The minimum and maximum over all samples of all non-empty rows set the
                    // colour mapping of the polygon and the HUD range together.
                    _polygon.MinValue = _colorScaleHud.MinValue = (float)nonEmptyValues.Min(item => item.Min());
                    _polygon.MaxValue = _colorScaleHud.MaxValue = (float)nonEmptyValues.Max(item => item.Max());

                    // The camera image is mapped under the colours only when a frame was given.
                    _polygon.Appearance = frame != null ? InnerPolygonAppearanceType.TextureAndValueMappedPolygon : InnerPolygonAppearanceType.ValueMappedPolygon;
                    using (var tex = OpenGLCanvasHelper.GetOrUpdateStandaloneTexture(frame, _componentsOverlay.ImageTexture))
                        _componentsOverlay.ImageTexture = tex;

                    _openGLCanvas3D.EnableOnDemandBBComputationAndRecomputeBoundingBox();
                    _openGLCanvas3D.ResetView();
                    // A grid whose Z values are all zero is flat, so rotation is locked.
                    _openGLCanvas3D.LockRotation = gridPoints.All(item => Math.Abs(item.Z) < double.Epsilon);

                    // The animation restarts from the first sample, and the interval is set before
                    // the timer starts so the first tick uses the current loop length.
                    _currentValueIndex = 0;

                    _displayInitialized = true;

                    UpdateTimerInterval();
                    _refreshTimer.Start();
                    UpdateDisplayedPolygon();
                });
        }

        private void RegisterUIEvents()
        {
            // The canvas is disposed as soon as the form starts closing.
            FormClosing += (s, e) => _openGLCanvas3D.Dispose();
            _multiplierNum.ValueChanged += (s, e) => Link.RunEventHandler(UpdateDisplayedPolygon);
            _loopSecondsNum.ValueChanged += (s, e) => Link.RunEventHandler(UpdateTimerInterval);
            _refreshTimer.Tick +=
                (s, e) => Link.RunEventHandler(
                    () =>
                    {
                        // The index wraps at the row length; with 20 samples, index 19 goes to 0.
                        _currentValueIndex = ((_currentValueIndex + 1) % _valueResolution);
                        UpdateDisplayedPolygon();
                    });
            _saveToFileBtn.Click += SaveToFileBtn_Click;
            _openGLCanvas3D.PropertyChanged += (s, e) => _openGLCanvas3D.RefreshWindow();
        }

        private void SaveToFileBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(
                () =>
                {
                    if (_saveVideoDialog.ShowDialog(this) != DialogResult.OK) return;
                    _refreshTimer.Stop();
                    // A four-character codec code built from single characters.
                    var fourCC = SimpleVideoWriter.FourCC((sbyte)'x', (sbyte)'v', (sbyte)'i', (sbyte)'d');
                    // The frame rate plays the whole loop in the chosen seconds: 50 samples over
                    // 10 s gives 5 fps.
                    var fps = _valueResolution / (double)_loopSecondsNum.Value;
                    var size = _openGLCanvas3D.Size;
                    using (var videoWriter = new SimpleVideoWriter(_saveVideoDialog.FileName, fourCC, fps, size, true))
                    {
                        // Each sample index is drawn and captured once, in order; null captures
                        // are skipped. The loop leaves the index equal to _valueResolution, and
                        // the next tick wraps it by modulo.
                        _currentValueIndex = 0;
                        while (_currentValueIndex < _valueResolution)
                        {
                            UpdateDisplayedPolygon();
                            using (var frame = _openGLCanvas3D.GetDisplayedImage(false))
                            {
                                if (frame != null)
                                    videoWriter.Write(frame);
                            }
                            _currentValueIndex++;
                        }
                    }
                    _refreshTimer.Start();
                });
        }

        private void UpdateTimerInterval()
        {
            // The tick period spreads one loop over all samples: 10 s over 50 samples gives 200
            // ms. The floor of 1 ms keeps the interval positive when the period rounds down to 0.
            var period = (double)_loopSecondsNum.Value / _valueResolution;
            _refreshTimer.Interval = Math.Max((int)(period * 1000d), 1);
        }

        private void UpdateDisplayedPolygon()
        {
            // Positions are computed for all nodes first. A node whose row is shorter than the
            // current index gets value 0.
            var positions = GetDisplacedPositions();
            for (var i = 0; i < _polygon.Nodes.Count; i++)
            {
                var node = _polygon.Nodes[i];
                node.Position = positions[i];
                node.Value = _currentValueIndex < _values[i].Length ? (float)_values[i][_currentValueIndex] : 0f;
            }

            // Axis labels follow the current multiplier, so the scaled axis still reads in real
            // units.
            UpdateAxisLabelMultipliers();
            _openGLCanvas3D.RefreshWindow();
        }

        private PointF3D[] GetDisplacedPositions()
        {
            var displacedPositions = new PointF3D[_positions.Length];
            for (var i = 0; i < displacedPositions.Length; i++)
            {
                var position = _positions[i];
                var zAmplitude = _zeroFrequencyAmplitudes[i];
                if (zAmplitude.HasValue && _currentValueIndex < _values[i].Length)
                {
                    var a = _values[i][_currentValueIndex];
                    var m = (double)_multiplierNum.Value;
                    // Only the swing around the rest amplitude is scaled: rest 2, sample 2.5 and
                    // multiplier 10 give (0.5 × 10) + 2 = 7, which is added to the coordinate.
                    var d = (a - zAmplitude.Value) * m + zAmplitude.Value;
                    // The value type picks the single axis that gets the offset; any other type
                    // throws, so SetupDisplay with such a type fails on its first redraw.
                    switch (_valueType)
                    {
                        case GraphDataValueType.DisplacementInX: // we display all values of the same type + direction in the same plane
                        case GraphDataValueType.Velocity:
                        case GraphDataValueType.Acceleration:
                        case GraphDataValueType.StrainX:
                            displacedPositions[i] = new PointF3D((float)(position.X + d), position.Y, position.Z);
                            break;
                        case GraphDataValueType.DisplacementInY:
                        case GraphDataValueType.AngleChangeRadians:
                        case GraphDataValueType.InPlaneAngularVelocityRadPerS:
                        case GraphDataValueType.StrainY:
                            displacedPositions[i] = new PointF3D(position.X, (float)(position.Y + d), position.Z);
                            break;
                        case GraphDataValueType.DisplacementInZ:
                        case GraphDataValueType.CurvatureRadians:
                        case GraphDataValueType.CurvatureDegrees:
                        case GraphDataValueType.StrainZ:
                            displacedPositions[i] = new PointF3D(position.X, position.Y, (float)(position.Z + d));
                            break;
                        default:
                            throw new InvalidOperationException("Value type is not applicable for display of ODS.");
                    }
                }
            }
            return displacedPositions;
        }

        private void UpdateAxisLabelMultipliers()
        {
            // All multipliers are reset to 1 first, so only the axis of the current value type
            // carries the multiplier.
            _axesOverlay.YLabelMultiplier = _axesOverlay.ZLabelMultiplier = 1.0f;
            _axesOverlay.XLabelMultiplier = 1.0f;
            switch (_valueType)
            {
                case GraphDataValueType.DisplacementInX: // we display all values of the same type + X direction in the same plane
                case GraphDataValueType.Velocity:
                case GraphDataValueType.Acceleration:
                case GraphDataValueType.StrainX:
                    _axesOverlay.XLabelMultiplier = (float)_multiplierNum.Value;
                    break;
                case GraphDataValueType.DisplacementInY:
                case GraphDataValueType.AngleChangeRadians:
                case GraphDataValueType.InPlaneAngularVelocityRadPerS:
                case GraphDataValueType.StrainY:
                    _axesOverlay.YLabelMultiplier = (float)_multiplierNum.Value;
                    break;
                case GraphDataValueType.DisplacementInZ:
                case GraphDataValueType.CurvatureRadians:
                case GraphDataValueType.CurvatureDegrees:
                case GraphDataValueType.StrainZ:
                    _axesOverlay.ZLabelMultiplier = (float)_multiplierNum.Value;
                    break;
                default:
                    throw new InvalidOperationException("Value type is not applicable for display of ODS.");
            }
        }

        #region Implementation of IWindowView

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        void IWindowView.Close()
        {
            Close();
        }

        void IWindowView.Hide()
        {
            Hide();
        }

        void IWindowView.Activate()
        {
            Activate();
        }
        #endregion

        #region Implementation of IView

        /// <summary>Need implementation of IView</summary>
        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        /// <summary>
        /// Nothing to reinitialize; all state comes from SetupDisplay.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
        }

        public void ReleaseResources()
        {
            // Only the timer is released here; the canvas is disposed when the form closes.
            _refreshTimer.Dispose();
        }
        #endregion

        #region Implementation of IModalDialog

        public EnhancedDialogResult ShowModal()
        {
            // Without SetupDisplay there are no positions or values to draw, so showing the dialog
            // is refused.
            if (!_displayInitialized) throw new InvalidOperationException("Display is not initialized! Use SetupDisplay() method first!");
            return (EnhancedDialogResult)ShowDialog();
        }

        #endregion
    }
}
