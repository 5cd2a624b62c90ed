/*
 * A WinForms control that shows a camera frame on an OpenGL 2D canvas and draws point-probe
 * markers over it, keeping those markers in step with the ReferenceTrackedData held in _refDataPx.
 * The constructor starts GL, registers an image overlay and then a markers overlay, and hooks the
 * mouse and marker events. Clicking, Shift-clicking and dragging change the reference data (add,
 * remove or move probes), not the markers. UpdateMarkers rebuilds the markers from that data; the
 * ReferenceDataPx setter calls it, and it is public for other callers. ReferenceDataPx must be set
 * before any marker update or edit, because those paths dereference it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Base;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;

namespace EvraRen.UI.Panels
{
    public class CalibrationGLCanvasPanel : UserControl, ICalibrationGLCanvasPanelView
    {
        #region Constants

        /// <summary>
        /// Colour for a probe whose first estimate is valid; NotFoundProbeColor is used for every
        /// other probe.
        /// </summary>
        private static readonly Color DefaultProbeColor = Color.LimeGreen;
        private static readonly Color NotFoundProbeColor = Color.OrangeRed;

        #endregion

        #region Members

        private readonly ImageOverlay _imageOverlay;
        private readonly CompositeMarkersOverlay _markersOverlay;
        /// <summary>
        /// Backing field for AddMarkerByClickActive. When true, left clicks add probes, and
        /// Shift-click removal is blocked.
        /// </summary>
        private bool _addMarkerByClickActive;
        private ReferenceTrackedData _refDataPx;
        /// <summary>
        /// Assigned in Reinitialize from the presenter factory.
        /// </summary>
        private Lazy<CalibrationGLCanvasPanelPresenter> Presenter;
        #endregion

        #region Constructors

        public CalibrationGLCanvasPanel()
        {
            // Must run first, because it creates _glCanvas, which every following line uses.
            this.InitializeComponent();

            // The system settings decide whether the GL context is created in debug mode.
            var glSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            _glCanvas.InitGL(glSettings.DebuggingParameters.UseOpenGlDebugContext);
            _glCanvas.FitToWindow();

            // create overlays & components
            _imageOverlay = new ImageOverlay(_glCanvas, false);
            _glCanvas.RegisterOverlay(_imageOverlay);
            _markersOverlay = new CompositeMarkersOverlay(_glCanvas, false);
            _glCanvas.RegisterOverlay(_markersOverlay);

            // Hooked only after both overlays exist, because the handlers are attached to
            // _markersOverlay.
            this.RegisterUIEvents();
        }

        #endregion

        #region IPanelView Implementation

        /// <summary>
        /// Reflects the markers from the last UpdateMarkers, not the current probe count in the
        /// reference data.
        /// </summary>
        public bool Empty => _markersOverlay.CompositeMarkers.Count == 0;

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            // Reuses a presenter the factory already holds and creates one only when none is
            // returned.
            this.Presenter = factory.GetPresenter<CalibrationGLCanvasPanelPresenter>()
                ?? factory.CreatePresenter<CalibrationGLCanvasPanelPresenter>();
        }

        public void ReleaseResources()
        {
            _glCanvas.Dispose();
        }

        bool IView.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        #endregion

        #region ICalibrationGLCanvasPanelView Implementation

        [Browsable(false)]
        public bool AddMarkerByClickActive
        {
            get { return _addMarkerByClickActive; }
            set
            {
                // Shows a cross cursor while add mode is on; turning it off hands the cursor back
                // to the canvas's automatic choice.
                if (value)
                {
                    _glCanvas.ReplaceCursor(Cursors.Cross);
                }
                else
                {
                    _glCanvas.RestoreAutoCursor();
                }
                _addMarkerByClickActive = value;
            }
        }

        public void SetTemplateSize(Size size)
        {
            // Only markers that exist now get the size.
            foreach (var item in _markersOverlay.CompositeMarkers)
                item.TemplateSize = size;
            this.RefreshCanvas();
        }

        [DefaultValue(null)]
        public ReferenceTrackedData ReferenceDataPx
        {
            get { return _refDataPx; }
            set
            {
                // Assigning new data rebuilds the markers and redraws at once.
                _refDataPx = value;
                this.UpdateMarkers();
            }
        }

        public void UpdateMarkers()
        {
            var pointProbes = this.ReferenceDataPx.GetPointProbes();
            this.UpdatePoints(pointProbes);
            this.RefreshCanvas();
        }

        /// <summary>
        /// Manually add marker at the given position
        /// </summary>
        public void AddMarker(int markerId, PointF markerPos)
        {
            // For example, markerId 7 gives a probe named "P7". The probe goes only into the
            // reference data; markers change on the next UpdateMarkers.
            var newProbe = ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, markerPos);
            newProbe.Name = "P" + markerId;
            ReferenceDataPx.AddPrimitive(newProbe);
        }

        public void ClearAll()
        {
            // Clears the reference data only; the overlay keeps its markers until UpdateMarkers
            // runs.
            ReferenceDataPx.RemoveEverything();
        }

        /// <summary>
        /// Load image to <see cref="_imageOverlay"/>
        /// </summary>
        /// <param name="frame"></param>
        public void DisplayImage(CameraFrameData frame)
        {
            // A null frame or a frame without data leaves the current image and skips the redraw.
            if (frame?.Data != null)
            {
                using (var tex = OpenGLCanvasHelper.GetOrUpdateStandaloneTexture(frame, _imageOverlay.ImageTexture))
                {
                    _imageOverlay.ImageTexture = tex; // reference needed within the using statement
                }
                this.RefreshCanvas();
            }
        }

        public event MouseEventHandler CanvasMouseUp
        {
            // Subscriptions go straight to the canvas's MouseUp, so handlers receive the canvas as
            // sender.
            add { _glCanvas.MouseUp += value; }
            remove { _glCanvas.MouseUp -= value; }
        }

        #endregion

        #region Event Registrations

        private void RegisterUIEvents()
        {
            _glCanvas.CanvasMouseDown += this.GlCanvas_CanvasMouseDown;
            _markersOverlay.MarkerSelected += this.MarkersOverlay_MarkerSelected;
            _markersOverlay.MarkerMoved += MarkersOverlay_MarkerMoved;
            // Called after the handlers above are attached.
            _glCanvas.RegisterEvents();
        }

        public void ActivatePairPoints(bool active)
        {
            ReferenceDataPx.IsProbePairingActive = active;
        }

        #endregion

        #region UI Manipulation

        /// <summary>
        /// Marker slot i mirrors probe i. A probe is found when it is IEstimated and its first
        /// estimate is valid. For example, an unfound probe gets NotFoundProbeColor with "approx."
        /// on secondary data and "??" otherwise. The final call trims the marker list to
        /// probes.Length, so 5 markers and 3 probes leave 3.
        /// </summary>
        private void UpdatePoints(ReferencePointProbe[] probes)
        {
            for (int i = 0; i < probes.Length; i++)
            {
                var pp = probes[i];
                var marker = _markersOverlay.CompositeMarkers.AddOrModify(i);
                var found = (pp as IEstimated)?.Estimates[0]?.IsValid == true;
                marker.Name = pp.Name;
                marker.Position = pp.Position;
                marker.Color = found ? DefaultProbeColor : NotFoundProbeColor;
                marker.Info = found ? "" : ReferenceDataPx.IsSecondary ? "approx." : "??";
            }
            _markersOverlay.CompositeMarkers.TrimExcess(probes.Length);
        }

        public IReadOnlyList<NameCoordinatesPair> GetMarkerNameCoordinatePairs()
        {
            // Returns a fresh array of name/position pairs in the order GetPointProbes gives them.
            return ReferenceDataPx.GetPointProbes()
                .Select(item => new NameCoordinatesPair(item.Name, item.Position)).ToArray();
        }

        private void RefreshCanvas()
        {
            _glCanvas.RefreshWindow();
        }

        #region Event Handlers

        private void GlCanvas_CanvasMouseDown(object sender, CanvasMouseEventArgs e)
        {
            var lmb = (e.Button == MouseButtons.Left);
            var shift = ModifierKeys.HasFlag(Keys.Shift);

            // on LMB while adding new markers
            if (AddMarkerByClickActive & lmb & !shift)
            {
                // The new id, taken from the project's Dot id source, becomes the probe name
                // through AddMarker.
                var id = UniqueIdService.Instance.ProjectIdProvider.GetId(ProjectUniqueIdType.Dot);
                // The canvas gives the press in image coordinates.
                var pos = e.Location;
                AddMarker(id, pos);
            }
        }

        private void MarkersOverlay_MarkerSelected(object sender, MarkerSelectedEventArgs e)
        {
            var lmb = (e.Button == MouseButtons.Left);
            var shift = ModifierKeys.HasFlag(Keys.Shift);

            // on LMB+SHIFT remove marker
            if (lmb && !AddMarkerByClickActive && shift)
                _refDataPx.RemovePrimitive(PrimitiveType.PointProbe, e.MarkerId);
        }

        private void MarkersOverlay_MarkerMoved(object sender, CompositeMarkerChangedEventArgs e)
        {
            // A dragged marker moves the probe with the same id in the reference data.
            ReferenceDataPx.ChangeProbe(PrimitiveType.PointProbe, e.MarkerId, e.MarkerPosition);
        }

        #endregion

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private OpenGLCanvas2D _glCanvas;
        private TableLayoutPanel tableLayoutPanel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the canvas in cell (0,0) of a table layout; sizes and placement come from the
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CalibrationGLCanvasPanel));
            this._glCanvas = new OpenGLCanvas2D();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _glCanvas
            // 
            this._glCanvas.AutoRefresh = true;
            this._glCanvas.BackgroundColor = Color.LightGray;
            this._glCanvas.BorderRelativeSize = 0.02F;
            resources.ApplyResources(this._glCanvas, "_glCanvas");
            this._glCanvas.EventHandlingDisabled = false;
            this._glCanvas.FlipHorizontally = false;
            this._glCanvas.FlipVertically = false;
            this._glCanvas.HideLabels = false;
            this._glCanvas.Name = "_glCanvas";
            this._glCanvas.RotateLeft = false;
            this._glCanvas.RotateRight = false;
            this._glCanvas.SubpixelModeEnabled = false;
            this._glCanvas.TemplateOrientation = (PointF)resources.GetObject("_glCanvas.TemplateOrientation");
            this._glCanvas.VectorMultiplier = 1F;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._glCanvas, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // CalibrationGLCanvasPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CalibrationGLCanvasPanel";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
