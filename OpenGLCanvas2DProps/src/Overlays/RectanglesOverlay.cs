/*
 * Keeps a list of composite rectangles on a canvas overlay and lets the mouse drag their edges,
 * bodies, dividing-line markers and width lines. A mouse down hit-tests the rectangles from last
 * to first. It stores the hit component, rectangle index, width-line index and grab offset in
 * fields, and takes the shared movement and selection locks. Each mouse move reads those fields to
 * change the grabbed item and raise a moved or expanded event. Mouse up clears the movement lock
 * and the hit component. When nothing is held, move and click run a fresh hit test to pick a
 * cursor or report a selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.Overlays {
    public sealed class RectanglesOverlay : GLSceneOverlayBase {
        /// <summary>
        /// Exposed as is through Rectangles, so the indices carried by every event are positions in
        /// this list as it stands when the event fires.
        /// </summary>
        readonly List<CompositeRect> _rectangles = new List<CompositeRect>();
        /// <summary>
        /// Non-null only between a mouse down that hit something and the following mouse up; every
        /// drag branch in OnMouseMove depends on it.
        /// </summary>
        GLComponentBase _hitComponent;
        HitResult _hitResult;
        /// <summary>
        /// Both indices are -1 when there is no hit; the width-line index stays -1 for
        /// dividing-line markers and rectangle bodies.
        /// </summary>
        int _hitRectangleIndex;
        int _hitWidthLineIndex;
        /// <summary>
        /// Rectangle position minus the press point, handed to ModifyRectangle on each move.
        /// </summary>
        PointF _hitOffset;
        /// <summary>
        /// Previous mouse location, so drags apply only the delta since the last event.
        /// </summary>
        PointF _lastPoint;

        public RectanglesOverlay(IUserInteractive userInteraction, bool autoRefresh) :
            base(userInteraction, autoRefresh) {
        }

        public IList<CompositeRect> Rectangles { get { return _rectangles; } }

        /// <summary>
        /// Only enabled rectangles are drawn, in list order, while hit testing walks the list in
        /// reverse.
        /// </summary>
        protected override void DoRender() {
            foreach (CompositeRect r in _rectangles) {
                if (r.IsEnabled) {
                    r.Render(UserInteractive.RenderingSettings, RenderService);
                }
            }
        }

        protected override void OnMouseDown(Object sender, CanvasMouseEventArgs e) {
            if (UserInteractive.MovementLock != null) { return; }
            if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Middle) { return; }
            // A second button pressed during a drag is ignored, so the stored hit state is not
            // overwritten.
            if (_hitComponent != null) { return; }
            // The left button tests markers, width lines and edges, while the middle button tests
            // only the body (Inside), via the masks in GetHitComponentIfAny.
            _hitComponent = GetHitComponentIfAny(e.Location, e.Button == MouseButtons.Left, e.Button == MouseButtons.Middle,
                out _hitResult, out _hitRectangleIndex, out _hitWidthLineIndex);
            if (_hitComponent == null) { return; }
            // Taking both locks makes other overlays ignore presses, moves and clicks until this
            // overlay releases them.
            UserInteractive.MovementLock = this;
            UserInteractive.SelectionLock = this;
            // For example, Position (100,50) and a press at (110,70) give (-10,-20).
            _hitOffset = new PointF(_rectangles[_hitRectangleIndex].Position.X - e.X, _rectangles[_hitRectangleIndex].Position.Y - e.Y);
            _lastPoint = e.Location;
            MarkerComponent marker = _hitComponent as MarkerComponent;
            if (marker != null) {
                marker.Grabbed = true;
                UserInteractive.RefreshWindow();
            }
        }

        protected override void OnMouseMove(Object sender, CanvasMouseEventArgs e) {
            if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this) { return; }
            // Without a drag in progress, a fresh hit test with both flags overwrites these locals
            // so the cursor reflects what is under the mouse; if nothing is hit the cursor is left
            // unchanged.
            var testResult = _hitResult;
            int testRectangleIndex = _hitRectangleIndex;
            int testWidthLine;
            var testComponent = _hitComponent ?? GetHitComponentIfAny(e.Location, true, true, out testResult, out testRectangleIndex, out testWidthLine);
            if (testComponent is SimpleMarker) {
                SetCursor(Cursors.Hand);
            }
            else if (testComponent is SimpleLine) {
                SetCursor(Cursors.UpArrow);
            }
            else if (testRectangleIndex > -1) {
                SetCursor(TransparentRect.MapHitResultToCursor(testResult));
            }
            if (_hitComponent == null) { return; }
            var rect = _rectangles[_hitRectangleIndex];
            SimpleMarker simpleMarker = _hitComponent as SimpleMarker;
            if (simpleMarker != null) {
                // A dividing-line marker slides only across the line's direction, clamped to half
                // the width or height either side of Position. With Position.X 100, Width 40 and
                // mouse X 130, the offset is min(max(30,-20),20) = 20, so the marker goes to X
                // 120.
                if (_hitWidthLineIndex == -1) {
                    float offset = 0;
                    LineDirection dividingLineDir = rect.DividingLineDir;
                    if (dividingLineDir == LineDirection.Vertical) {
                        offset = Math.Min(Math.Max(e.X - rect.Position.X, -rect.Width * .5f), rect.Width * .5f);
                        simpleMarker.Position = new PointF(rect.Position.X + offset, simpleMarker.Position.Y);
                    }
                    else if (rect.DividingLineDir == LineDirection.Horizontal) {
                        offset = Math.Min(Math.Max(e.Y - rect.Position.Y, -rect.Height * .5f), rect.Height * .5f);
                        simpleMarker.Position = new PointF(simpleMarker.Position.X, rect.Position.Y + offset);
                    }
                    // The offset is stored on the rectangle so later resizes through
                    // ModifyRectangle see it.
                    if (simpleMarker == rect.DividingLine.StartMarker) {
                        rect.LineStartMarkerOffset = offset;
                    }
                    else if (simpleMarker == rect.DividingLine.EndMarker) {
                        rect.LineEndMarkerOffset = offset;
                    }
                    OnRectangleMoved(_hitRectangleIndex);
                }
                else {
                    // A width-line marker follows the cursor directly.
                    rect.ModifyWidthLineEndpoint(_hitWidthLineIndex, simpleMarker, e.Location);
                    OnWidthMarkerMoved(_hitRectangleIndex, _hitWidthLineIndex);
                }
            }
            else if (_hitComponent is SimpleLine) {
                // Dragging a whole width line shifts both markers by the same mouse delta.
                // _lastPoint is updated only after both markers have moved, so both get the same
                // step.
                SimpleMarker firstMarker = rect.WidthMarkers[_hitWidthLineIndex].FirstWidthMarker;
                rect.ModifyWidthLineEndpoint(_hitWidthLineIndex, firstMarker, new PointF(firstMarker.Position.X + e.X - _lastPoint.X, firstMarker.Position.Y + e.Y - _lastPoint.Y));
                SimpleMarker secondMarker = rect.WidthMarkers[_hitWidthLineIndex].SecondWidthMarker;
                rect.ModifyWidthLineEndpoint(_hitWidthLineIndex, secondMarker, new PointF(secondMarker.Position.X + e.X - _lastPoint.X, secondMarker.Position.Y + e.Y - _lastPoint.Y));
                _lastPoint = e.Location;
                OnWidthMarkerMoved(_hitRectangleIndex, _hitWidthLineIndex);
            }
            else if (_hitRectangleIndex > -1) {
                bool isDividingLineHorizontal = rect.DividingLineDir == LineDirection.Horizontal;
                bool isDividingLineVertical = rect.DividingLineDir == LineDirection.Vertical;
                // Only one of these is nonzero: twice the larger absolute marker offset along the
                // dividing line's axis. For example, offsets -5 and 12 give 24.
                float widthOffset = rect.DividingLineDir == LineDirection.Horizontal ?
                    Math.Max(Math.Abs(rect.LineStartMarkerOffset), Math.Abs(rect.LineEndMarkerOffset)) * 2 : 0;
                float heightOffset = rect.DividingLineDir == LineDirection.Vertical ?
                    Math.Max(Math.Abs(rect.LineStartMarkerOffset), Math.Abs(rect.LineEndMarkerOffset)) * 2 : 0;
                rect.ModifyRectangle(_hitResult, _hitOffset, _lastPoint, e.Location, isDividingLineHorizontal, isDividingLineVertical, widthOffset, heightOffset);
                // Called after the resize so the dividing line matches the new bounds.
                rect.RepositionDividingLine();
                _lastPoint = e.Location;
                // The drag counts as an expansion only when pure side edges are pulled: left or
                // right without top or bottom for a vertical line, or top or bottom without left
                // or right for a horizontal one. Corners, bodies and the other edges raise
                // RectangleMoved instead.
                bool expanded = (rect.DividingLineDir == LineDirection.Vertical &&
                                 (_hitResult.HasFlag(HitResult.EdgeLeft) || _hitResult.HasFlag(HitResult.EdgeRight)) &&
                                 !(_hitResult.HasFlag(HitResult.EdgeTop) || _hitResult.HasFlag(HitResult.EdgeBottom))) |
                                (rect.DividingLineDir == LineDirection.Horizontal &&
                                 (_hitResult.HasFlag(HitResult.EdgeTop) || _hitResult.HasFlag(HitResult.EdgeBottom)) &&
                                 !(_hitResult.HasFlag(HitResult.EdgeLeft) || _hitResult.HasFlag(HitResult.EdgeRight)));
                if (expanded) {
                    OnRectangleExpanded(_hitRectangleIndex);
                }
                else {
                    OnRectangleMoved(_hitRectangleIndex);
                }
            }
            // Reached only during a drag, because hovering returns earlier.
            AutoRefreshWindow();
        }

        protected override void OnMouseUp(Object sender, CanvasMouseEventArgs e) {
            // The selection lock is released whenever this overlay holds it, but the movement lock
            // only after a drag this overlay started.
            if (UserInteractive.SelectionLock == this) {
                UserInteractive.SelectionLock = null;
            }
            if (_hitComponent != null) {
                UserInteractive.MovementLock = null; // unlock only if we hit a component
                MarkerComponent marker = _hitComponent as MarkerComponent;
                if (marker != null) {
                    marker.Grabbed = false;
                    UserInteractive.RefreshWindow();
                }
                _hitComponent = null;
            }
        }

        /// <summary>
        /// Uses the stored indices while a component is held; otherwise a fresh hit test writes its
        /// indices into the locals, and the width-line index is -1 unless a width line or its
        /// marker was hit.
        /// </summary>
        protected override void OnMouseClick(Object sender, CanvasMouseEventArgs e) {
            if (UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this) { return; }
            HitResult hitResult;
            int hitRectangleIndex = _hitRectangleIndex;
            int hitWidthLineIndex = _hitWidthLineIndex;
            GLComponentBase component = _hitComponent ?? GetHitComponentIfAny(e.Location, true, true, out hitResult, out hitRectangleIndex, out hitWidthLineIndex);
            if (component != null) {
                UserInteractive.SelectionLock = this;
                OnRectangleSelected(e, hitRectangleIndex, hitWidthLineIndex);
            }
        }

        protected override void Destroy() { }

        /// <summary>
        /// Rectangles are tested from last to first. Within one rectangle the order is the
        /// dividing-line start and end markers, then each width line's start marker, end marker and
        /// line, then the body unless ShowOnlyLines is set. hitResult stays Outside for component
        /// hits, and null is returned with both indices -1 when nothing is hit.
        /// </summary>
        GLComponentBase GetHitComponentIfAny(PointF location, bool testComponents, bool testInside,
            out HitResult hitResult, out int hitRectangleId, out int hitWidthLineId) {
            hitResult = HitResult.Outside;
            hitRectangleId = -1;
            hitWidthLineId = -1;
            for (int i = _rectangles.Count - 1; i >= 0; i--) {
                var rect = _rectangles[i];
                if (testComponents) {
                    if (rect.DividingLine.StartMarker.HitTest(location)) {
                        hitRectangleId = i;
                        return rect.DividingLine.StartMarker;
                    }
                    if (rect.DividingLine.EndMarker.HitTest(location)) {
                        hitRectangleId = i;
                        return rect.DividingLine.EndMarker;
                    }
                    for (int j = 0; j < rect.WidthMarkers.Count; j++) {
                        var widthLine = rect.WidthMarkers[j].WidthLine;
                        if (widthLine.StartMarker.HitTest(location)) {
                            hitRectangleId = i; hitWidthLineId = j;
                            return widthLine.StartMarker;
                        }
                        if (widthLine.EndMarker.HitTest(location)) {
                            hitRectangleId = i; hitWidthLineId = j;
                            return widthLine.EndMarker;
                        }
                        if (widthLine.HitTest(location)) {
                            hitRectangleId = i; hitWidthLineId = j;
                            return widthLine;
                        }
                    }
                }
                if (!rect.ShowOnlyLines) {
                    hitResult = rect.HitTest(location);
                    // Without testComponents only the Inside flag survives, and without testInside
                    // it is removed, leaving edge flags only.
                    if (!testComponents) { hitResult &= HitResult.Inside; }
                    if (!testInside) { hitResult &= ~HitResult.Inside; }
                    if (hitResult != HitResult.Outside) {
                        hitRectangleId = i;
                        return rect; // give priority to components of overlaid rectangles
                    }
                }
            }
            return null;
        }

        #region Events

        public event EventHandler<RectangleChangedEventArgs> RectangleMoved;

        /// <summary>
        /// Carries the index, position, size and both dividing-line marker positions, read after
        /// the change.
        /// </summary>
        void OnRectangleMoved(int rectangleId) {
            if (RectangleMoved != null) {
                var rect = _rectangles[rectangleId];
                RectangleMoved(this, new RectangleChangedEventArgs(rectangleId, rect.Position, rect.Width, rect.Height,
                    rect.DividingLine.StartMarker.Position, rect.DividingLine.EndMarker.Position));
            }
        }


        public event EventHandler<RectangleExpandedEventArgs> RectangleExpanded;

        void OnRectangleExpanded(int rectangleId) {
            if (RectangleExpanded != null) {
                var rect = _rectangles[rectangleId];
                // The width for a vertical dividing line, otherwise the height, which is the span
                // the line's markers are clamped against.
                float referenceValueForDividingLine = rect.DividingLineDir == LineDirection.Vertical ? rect.Width : rect.Height;
                RectangleExpanded(this, new RectangleExpandedEventArgs(rectangleId, referenceValueForDividingLine));
            }
        }


        public event EventHandler<WidthLineChangedEventArgs> WidthMarkerMoved;

        /// <summary>
        /// Reports the current positions of both markers of the given width line.
        /// </summary>
        void OnWidthMarkerMoved(int rectangleId, int widthLineId) {
            if (WidthMarkerMoved != null) {
                var rect = _rectangles[rectangleId];
                WidthMarkerMoved(this, new WidthLineChangedEventArgs(rectangleId, widthLineId,
                    rect.WidthMarkers[widthLineId].FirstWidthMarker.Position, rect.WidthMarkers[widthLineId].SecondWidthMarker.Position));
            }
        }

        public event EventHandler<RectangleSelectedEventArgs> RectangleSelected;

        void OnRectangleSelected(CanvasMouseEventArgs cmea, int rectangleId, int widthLineId) {
            if (RectangleSelected != null) {
                // The click location goes through TransformOutgoingMouseCoords before being handed
                // to subscribers.
                RectangleSelected(this, new RectangleSelectedEventArgs(TransformOutgoingMouseCoords(cmea), rectangleId, widthLineId));
            }
        }
        #endregion
    }
}
