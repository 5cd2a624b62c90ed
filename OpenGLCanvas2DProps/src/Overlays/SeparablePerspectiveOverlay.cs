/*
 * Shows an editable 2D coordinate frame: an origin marker plus X and Y axis lines whose start
 * marker is initially that same origin object. Dragging a marker moves it to the cursor, and
 * moving the origin carries any attached axes with it. Dragging an axis line first detaches it by
 * cloning its start marker, then translates both ends by the mouse delta. On mouse up, a detached
 * axis whose start lies within half the origin's size snaps back onto the origin. Each drag step
 * raises SystemChanged, and a click raises SystemSelected.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.Overlays {
    public sealed class SeparablePerspectiveOverlay : GLSceneOverlayBase {
        /// <summary>
        /// Applied through SystemColor and TextColor in the constructor.
        /// </summary>
        public static readonly Color DefaultSystemColor = Color.SaddleBrown;
        public static readonly Color DefaultTextColor = Color.LightGreen;

        readonly NamedMarker _origin;
        readonly MarkerLine _xAxis;
        readonly MarkerLine _yAxis;
        GLComponentBase _hitComponent;
        PointF _lastPoint;

        public SeparablePerspectiveOverlay(IUserInteractive userInteraction, bool autoRefresh) :
            base(userInteraction, autoRefresh) {
            // The X end starts 100 units along X from the origin, and the Y end starts 100 units
            // lower in Y.
            _origin = new NamedMarker("0", new PointF(150, 250));
            // The start marker is the _origin instance itself, and StartMarkerShared records that
            // link.
            _xAxis = new MarkerLine(_origin, new NamedMarker("X", new PointF(250, 250))) { StartMarkerShared = true };
            _yAxis = new MarkerLine(_origin, new NamedMarker("Y", new PointF(150, 150))) { StartMarkerShared = true };
            SystemColor = DefaultSystemColor;
            TextColor = DefaultTextColor;
        }

        public NamedMarker Origin { get { return _origin; } }
        public MarkerLine XAxis { get { return _xAxis; } }
        public MarkerLine YAxis { get { return _yAxis; } }

        /// <summary>
        /// The getter reads the origin color; the setter colors both lines and all of their
        /// markers.
        /// </summary>
        public Color SystemColor {
            get { return _origin.MarkerColor; }
            set {
                _origin.MarkerColor = value;
                _xAxis.LineColor = value;
                _xAxis.StartMarker.MarkerColor = value;
                _xAxis.EndMarker.MarkerColor = value;
                _yAxis.LineColor = value;
                _yAxis.StartMarker.MarkerColor = value;
                _yAxis.EndMarker.MarkerColor = value;
            }
        }

        /// <summary>
        /// Only marker labels are recolored; line colors are left to SystemColor.
        /// </summary>
        public Color TextColor {
            get { return _origin.TextColor; }
            set {
                _origin.TextColor = value;
                _xAxis.StartMarker.TextColor = value;
                _xAxis.EndMarker.TextColor = value;
                _yAxis.StartMarker.TextColor = value;
                _yAxis.EndMarker.TextColor = value;
            }
        }

        /// <summary>
        /// The clone lets the axis start move without dragging the origin or the other axis along.
        /// Its name is emptied, and the call does nothing if the axis is already detached.
        /// </summary>
        public void SeparateAxisLineFromOrigin(MarkerLine line) {
            if (line.StartMarkerShared) {
                line.StartMarker = line.StartMarker.Clone();
                line.StartMarker.Name = String.Empty;
                line.StartMarkerShared = false;
            }
        }

        /// <summary>
        /// Attaches with no distance check, and the snap result is ignored.
        /// </summary>
        public void AttachAxisLineToOrigin(MarkerLine axisLine) {
            SnapAxisLineToOrigin(axisLine, false);
        }

        /// <summary>
        /// The origin is drawn after both axes.
        /// </summary>
        protected override void DoRender() {
            _yAxis.Render(UserInteractive.RenderingSettings, RenderService);
            _xAxis.Render(UserInteractive.RenderingSettings, RenderService);
            _origin.Render(UserInteractive.RenderingSettings, RenderService);
        }

        protected override void OnMouseDown(Object sender, CanvasMouseEventArgs e) {
            if (UserInteractive.MovementLock != null) { return; }
            if (e.Button != MouseButtons.Left) { return; }
            if (_hitComponent != null) { return; }
            _hitComponent = GetHitComponentIfAny(e.Location);
            if (_hitComponent == null) { return; }
            // Start point for the mouse delta used when dragging an axis line.
            _lastPoint = e.Location;
            UserInteractive.MovementLock = this; // only lock if we hit a component
            var marker = _hitComponent as MarkerComponent;
            if (marker != null) {
                marker.Grabbed = true;
                UserInteractive.RefreshWindow();
            }
        }

        protected override void OnMouseMove(Object sender, CanvasMouseEventArgs e) {
            if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this) { return; }
            var testComponent = _hitComponent ?? GetHitComponentIfAny(e.Location);
            if (testComponent != null) {
                // SizeAll is shown over a line, and Hand over any marker.
                if (testComponent is MarkerLine) {
                    SetCursor(Cursors.SizeAll);
                }
                else {
                    SetCursor(Cursors.Hand);
                }
            }
            if (_hitComponent == null) { return; }
            var marker = _hitComponent as MarkerComponent;
            if (marker != null) {
                // Moving the origin also moves every attached axis start, since they are the same
                // object.
                marker.Position = e.Location;
            }
            else if (_hitComponent is MarkerLine) {
                MarkerLine markerLine = (MarkerLine)_hitComponent;
                // The axis is detached before translating it, so the shared origin is not shifted
                // with the line.
                SeparateAxisLineFromOrigin(markerLine);
                // For example, last (100,100) and now (104,97) give dx -4 and dy 3, so both ends
                // move by (+4,-3).
                float dx = _lastPoint.X - e.X, dy = _lastPoint.Y - e.Y;
                markerLine.StartMarker.Position = new PointF(markerLine.StartMarker.Position.X - dx, markerLine.StartMarker.Position.Y - dy);
                markerLine.EndMarker.Position = new PointF(markerLine.EndMarker.Position.X - dx, markerLine.EndMarker.Position.Y - dy);
                _lastPoint = e.Location;
            }
            // Raised on every drag step, even when the position did not change.
            OnSystemChanged();
            AutoRefreshWindow();
        }

        protected override void OnMouseUp(Object sender, CanvasMouseEventArgs e) {
            bool hasChanged = false;
            if (UserInteractive.SelectionLock == this) {
                UserInteractive.SelectionLock = null;
            }
            if (_hitComponent != null) {
                UserInteractive.MovementLock = null; // unlock only if we hit a component
                // The non-short-circuit | makes sure both axes are tried, so each one can snap on
                // the same release.
                hasChanged |= SnapAxisLineToOrigin(_xAxis, true) | SnapAxisLineToOrigin(_yAxis, true);
                if (hasChanged) {
                    OnSystemChanged();
                }
                MarkerComponent marker = _hitComponent as MarkerComponent;
                if (marker != null) {
                    marker.Grabbed = false;
                }
                _hitComponent = null;
                // Repaints only when a snap happened or a marker's grabbed state was cleared.
                if (hasChanged || marker != null) {
                    UserInteractive.RefreshWindow();
                }
            }
        }

        protected override void OnMouseClick(Object sender, CanvasMouseEventArgs e) {
            if (UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this) { return; }
            // Only this overlay's origin and axes can start a selection; clicking elsewhere raises
            // nothing.
            GLComponentBase component = _hitComponent ?? GetHitComponentIfAny(e.Location);
            if (component != null) {
                UserInteractive.SelectionLock = this;
                OnSystemSelected(e);
            }
        }

        protected override void Destroy() { }

        /// <summary>
        /// The origin is tested first, so a shared start marker resolves to the origin. Then come
        /// the X axis start, end and line, followed by the same three for the Y axis.
        /// </summary>
        GLComponentBase GetHitComponentIfAny(PointF location) {
            if (_origin.HitTest(location)) {
                return _origin;
            }
            if (_xAxis.StartMarker.HitTest(location)) {
                return _xAxis.StartMarker;
            }
            if (_xAxis.EndMarker.HitTest(location)) {
                return _xAxis.EndMarker;
            }
            if (_xAxis.HitTest(location)) {
                return _xAxis;
            }
            if (_yAxis.StartMarker.HitTest(location)) {
                return _yAxis.StartMarker;
            }
            if (_yAxis.EndMarker.HitTest(location)) {
                return _yAxis.EndMarker;
            }
            if (_yAxis.HitTest(location)) {
                return _yAxis;
            }
            return null;
        }

        /// <summary>
        /// Returns true only when it reattached. With checkDistance, the start must lie within
        /// ActualSize/2 of the origin; with ActualSize 10, a start 4 units away snaps and one 6
        /// units away does not.
        /// </summary>
        bool SnapAxisLineToOrigin(MarkerLine axisLine, bool checkDistance) {
            if (axisLine.StartMarkerShared) {
                return false;
            }
            if (checkDistance) {
                Vector v = new Vector(axisLine.StartMarker.Position.X - _origin.Position.X, axisLine.StartMarker.Position.Y - _origin.Position.Y);
                if ((float)v.Length > _origin.ActualSize / 2) {
                    return false;
                }
            }
            // The detached start marker is replaced by the origin instance, so both ends of the
            // link are again the same object.
            axisLine.StartMarker = _origin;
            axisLine.StartMarkerShared = true;
            return true;
        }

        #region Events

        public event EventHandler SystemChanged;

        void OnSystemChanged() {
            if (SystemChanged != null) {
                SystemChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler<CanvasMouseEventArgs> SystemSelected;

        void OnSystemSelected(CanvasMouseEventArgs cmea) {
            if (SystemSelected != null) {
                // The mouse coordinates go through TransformOutgoingMouseCoords before subscribers
                // see them.
                SystemSelected(this, TransformOutgoingMouseCoords(cmea));
            }
        }
        #endregion
    }
}
