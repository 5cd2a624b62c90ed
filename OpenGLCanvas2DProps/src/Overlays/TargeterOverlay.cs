using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Overlays
{
    /// <summary>
    /// Scene overlay drawing crosshair lines clipped to the canvas and dragged by the mouse; raises
    /// TargeterMoved after each drag step.
    /// </summary>
    public sealed class TargeterOverlay : GLSceneOverlayBase
    {
        #region Construction

        public static readonly Color DefaultLineColor = Color.OrangeRed;
        public static readonly PointF DefaultHorizontalAxisDirection = new PointF(1.0f, 0.0f);

        /// <summary>
        /// Each origin is a point the line passes through; vertical lines run perpendicular to
        /// HorizontalAxisDirection, horizontal lines along it.
        /// </summary>
        private readonly List<PointF> _verticalLineOrigins = new List<PointF>();
        private readonly List<PointF> _horizontalLineOrigins = new List<PointF>();
        /// <summary>
        /// Index of the line being dragged, or -1 when no drag of that kind is in progress; both
        /// are reset together on mouse up.
        /// </summary>
        private int _hitVertLineId = -1;
        private int _hitHorizLineId = -1;

        public TargeterOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            LineColor = DefaultLineColor;
            LineWidth = 1.25f;
            HorizontalAxisDirection = DefaultHorizontalAxisDirection;
        }

        #endregion

        #region Properties

        public IList<PointF> VerticalLineOrigins => _verticalLineOrigins;

        public IList<PointF> HorizontalLineOrigins => _horizontalLineOrigins;

        public PointF HorizontalAxisDirection { get; set; }

        public Color LineColor { get; set; }

        public float LineWidth { get; set; }

        public bool AreLinesEquidistantFromCenter { get; set; }

        public bool StippleEnabled { get; set; }

        private float Zoom { get; set; }

        /// <summary>
        /// Hit tolerance scales with zoom, so a line stays just as easy to grab at any
        /// magnification.
        /// </summary>
        private float ActualLineWidth => LineWidth*Zoom;

        #endregion

        #region Private methods

        protected override void DoRender()
        {
            // Zoom is cached here because hit testing during mouse events reads ActualLineWidth,
            // which uses the last rendered zoom.
            Zoom = UserInteractive.RenderingSettings.ZoomFactor;

            // compute its bounding rectangle, taking into account the last pixel column and row of the canvas
            RectangleF canvasRectangle = UserInteractive.BoundingRectangle;
            // Origins are shifted by half a pixel so lines fall on pixel centres, and the
            // rectangle is grown by one so the last column and row still clip in.
            float x = canvasRectangle.X - TopLeft.X - 0.5f;
            float y = canvasRectangle.Y - TopLeft.Y - 0.5f;
            var paddedCanvasRectangle = new RectangleF(x, y, canvasRectangle.Width + 1.0f, canvasRectangle.Height + 1.0f);

            // compute a direction perpendicular to the user-defined horizontal axis direction
            var perpendicularDirection = new PointF(-HorizontalAxisDirection.Y, HorizontalAxisDirection.X);

            // render each vertical line
            foreach (PointF origin in _verticalLineOrigins)
            {
                // clip the line against the canvas rectangle and render it unless the line lies outside the canvas completely
                var clippedLine = CanvasUtils.IntersectLineWithRectangle(new PointF(origin.X - 0.5f, origin.Y - 0.5f), perpendicularDirection, paddedCanvasRectangle);
                // Fewer than two intersection points means the line misses the padded canvas, so
                // nothing is drawn.
                if (clippedLine.Length == 2)
                    RenderService.RenderLine(clippedLine[0], clippedLine[1], LineColor, LineWidth, StippleEnabled);
            }

            // render each horizontal line
            foreach (PointF origin in _horizontalLineOrigins)
            {
                // clip the line against the canvas rectangle and render it unless the line lies outside the canvas completely
                var clippedLine = CanvasUtils.IntersectLineWithRectangle(new PointF(origin.X - 0.5f, origin.Y - 0.5f), HorizontalAxisDirection, paddedCanvasRectangle);
                if (clippedLine.Length == 2)
                    RenderService.RenderLine(clippedLine[0], clippedLine[1], LineColor, LineWidth, StippleEnabled);
            }
        }

        protected override void OnMouseDown(object sender, CanvasMouseEventArgs e)
        {
            // process the event only if it wasn't handled by anything else
            if (UserInteractive.MovementLock != null)
                return;

            // we are interested only in left button presses
            if (e.Button != MouseButtons.Left)
                return;

            // check whether no other line is being moved and if the mouse is close to a selection draggin knob
            if (_hitVertLineId == -1 && _hitHorizLineId == -1)
            {
                // check if we are perhaps about to start dragging selection lines
                GetHitLinesIfAny(e.Location, out _hitVertLineId, out _hitHorizLineId);
                // The movement lock is taken only when a line was actually hit, so clicks
                // elsewhere still reach other overlays.
                if (_hitVertLineId != -1 || _hitHorizLineId != -1)
                    UserInteractive.MovementLock = this;
            }
        }

        protected override void OnMouseMove(object sender, CanvasMouseEventArgs e)
        {
            // process the event only if it wasn't handled by anything else or the previous click isn't finished
            if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
                return;

            // detect whether we are not hovering over a selection line, and set changed cursor if necessary
            int hitVertLineId, hitHorizLineId;
            // While dragging, the cursor follows the line picked at mouse down rather than
            // whatever the pointer now passes over.
            if (_hitVertLineId != -1 || _hitHorizLineId != -1)
            {
                hitVertLineId = _hitVertLineId;
                hitHorizLineId = (_hitHorizLineId);
            }
            else
                GetHitLinesIfAny(e.Location, out hitVertLineId, out hitHorizLineId);
            if (hitVertLineId != -1 && hitHorizLineId == -1)
                SetCursor(Cursors.SizeWE);
            else if (hitVertLineId == -1 && hitHorizLineId != -1)
                SetCursor(Cursors.SizeNS);
            else if (hitVertLineId != -1 && hitHorizLineId != -1)
                SetCursor(Cursors.SizeAll);

            // check if we are dragging a selection line
            if (_hitVertLineId != -1 || _hitHorizLineId != -1)
            {
                // determine the plot rectangle
                RectangleF plotRectangle = UserInteractive.BoundingRectangle;

                if (_hitVertLineId != -1)
                {
                    // check if lines movement is constrained to be equidistant from the plot's center
                    if (AreLinesEquidistantFromCenter)
                    {
                        // compute normalized distance from center
                        float xCenter = (plotRectangle.Width*0.5f) + 0.5f;
                        // Distance is capped at the centre value so mirrored lines never pass the
                        // zero edge; e.g. width 100 gives centre 50.5, and e.X -20 caps to 50.5,
                        // placing lines at 0 and 101.
                        float normDist = Math.Min(Math.Abs(xCenter - e.X), xCenter);
                        // update all vertical selection line origins accordingly
                        for (int i = 0; i < _verticalLineOrigins.Count; i++)
                        {
                            PointF oldOrigin = _verticalLineOrigins[i];
                            // Lines left of centre go to the low side and the rest to the high
                            // side; a line exactly at centre is split by index parity so a pair
                            // resting there separates.
                            _verticalLineOrigins[i] = ((oldOrigin.X < xCenter) || (Math.Abs(oldOrigin.X - xCenter) < double.Epsilon && i%2 == 0))
                                ? new PointF(xCenter - normDist, oldOrigin.Y)
                                : new PointF(xCenter + normDist, oldOrigin.Y);
                        }
                    }
                    // update line's X coordinate
                    else
                    {
                        PointF oldOrigin = _verticalLineOrigins[_hitVertLineId];
                        // Clamped to 0..Width+1, matching the padded rectangle used for rendering.
                        _verticalLineOrigins[_hitVertLineId] = new PointF(Math.Min(Math.Max(e.X, 0.0f), plotRectangle.Width + 1.0f), oldOrigin.Y);
                    }
                }

                if (_hitHorizLineId != -1)
                {
                    // check if lines movement is constrained to be equidistant from the plot's center
                    if (AreLinesEquidistantFromCenter)
                    {
                        // compute normalized distance from center
                        float yCenter = (plotRectangle.Height*0.5f) + 0.5f;
                        // Same capping as the vertical case, measured on the height.
                        float normDist = Math.Min(Math.Abs(yCenter - e.Y), yCenter);
                        // update all horizontal selection line origins accordingly
                        for (int i = 0; i < _horizontalLineOrigins.Count; i++)
                        {
                            PointF oldOrigin = _horizontalLineOrigins[i];
                            // Lines above centre go to the low side; a line at centre is split by
                            // index parity.
                            _horizontalLineOrigins[i] = ((oldOrigin.Y < yCenter) || (Math.Abs(oldOrigin.Y - yCenter) < double.Epsilon && i%2 == 0))
                                ? new PointF(oldOrigin.X, yCenter - normDist)
                                : new PointF(oldOrigin.X, yCenter + normDist);
                        }
                    }
                    // update line's Y coordinate
                    else
                    {
                        PointF oldOrigin = _horizontalLineOrigins[_hitHorizLineId];
                        _horizontalLineOrigins[_hitHorizLineId] = new PointF(oldOrigin.X, Math.Min(Math.Max(e.Y, 0.0f), plotRectangle.Height + 1.0f));
                    }
                }

                // Fired on every mouse move during a drag, not only when a drag ends.
                OnTargeterMoved();
                AutoRefreshWindow();
            }
        }

        protected override void OnMouseUp(object sender, CanvasMouseEventArgs e)
        {
            // The lock is released only by this overlay's own drag, so other owners keep theirs.
            if ((_hitVertLineId != -1) || (_hitHorizLineId != -1))
            {
                UserInteractive.MovementLock = null;
                _hitVertLineId = -1;
                _hitHorizLineId = -1;
            }
        }

        protected override void Destroy()
        {
            // nothing to destroy
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// Returns the first line of each orientation within twice the zoomed width of the
        /// location, or -1 when none is.
        /// </summary>
        private void GetHitLinesIfAny(PointF location, out int hitVertLineId, out int hitHorizLineId)
        {
            // no line hit at all
            hitVertLineId = -1;
            hitHorizLineId = -1;

            // this version of the targeter doesn't support collision detection against horizontal lines which aren't axis-aligned
            if (HorizontalAxisDirection != DefaultHorizontalAxisDirection)
                return;

            // find the first vertical and the first horizontal line close enough to the location
            for (int i = 0; i < _verticalLineOrigins.Count; i++)
            {
                // The +0.5 undoes the half-pixel render shift; flooring gives the whole-pixel
                // distance.
                if ((float) Math.Floor(Math.Abs(location.X - _verticalLineOrigins[i].X + 0.5f)) <= ActualLineWidth*2.0f)
                {
                    hitVertLineId = i;
                    break;
                }
            }
            for (int i = 0; i < _horizontalLineOrigins.Count; i++)
            {
                if ((float) Math.Floor(Math.Abs(location.Y - _horizontalLineOrigins[i].Y + 0.5f)) <= ActualLineWidth*2.0f)
                {
                    hitHorizLineId = i;
                    break;
                }
            }
        }

        #endregion

        #region Events

        public event EventHandler TargeterMoved;

        private void OnTargeterMoved()
        {
            if (TargeterMoved != null)
                TargeterMoved(this, EventArgs.Empty);
        }

        #endregion
    }
}
