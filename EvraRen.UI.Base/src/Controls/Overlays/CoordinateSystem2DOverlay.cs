using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.DataTypes.Geometry;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;

namespace EvraRen.UI.Base.Controls.Overlays
{
    /// <summary>
    /// Draws the coordinate system in one of two forms: as a movable perspective quad, or, when the
    /// metrology tool is shown, as a measuring lattice clipped to the visible canvas.
    /// </summary>
    public sealed class CoordinateSystem2DOverlay
    {
        /// <summary>
        /// Caps the lattice at 100 steps per direction, so a stalled or degenerate conversion
        /// cannot loop forever.
        /// </summary>
        private const int MaxLatticeSpanFromOrigin = 100;

        // The overlay to display information about the coordinate system
        private readonly PerspectiveOverlay _mainOverlay;
        private readonly LatticeOverlay _metrologyToolOverlay;
        private readonly CoordinateSystem2DContextMenu _contextMenu;

        // Image coordinates or desired coordinates regime
        private readonly bool _pointsInPx;

        // The canvas' viewing metrics
        private DoublePoint _canvasTopLeft;
        private DoublePoint _canvasSize;

        // The coordinate system is to be updated
        private CoordinateSystem2D _coordinateSystem;

        // Disables interactivity with the overlay
        private bool _interactivityEnabled = true;

        // Enables the overlay to be selected
        private bool _manipulationAndSelectionEnabled = true;

        // Ctor
        public CoordinateSystem2DOverlay(OpenGLCanvas2D glCanvas, bool pointsInPx)
        {
            _pointsInPx = pointsInPx;

            // Main overlay
            _mainOverlay = new PerspectiveOverlay(glCanvas, false)
            {
                Visible = false,
                TextColor = Color.Yellow,
                QuadColor = Color.DodgerBlue,
                SecondaryColor = Color.DarkBlue
            };

            // Register overlay and pass a mouse delegate to the overlay
            glCanvas.RegisterOverlay(_mainOverlay);

            // Metrology tool overlay
            _metrologyToolOverlay = new LatticeOverlay(glCanvas, false)
            {
                Visible = false
            };

            // Register overlay and pass a mouse delegate to the overlay
            glCanvas.RegisterOverlay(_metrologyToolOverlay);

            // Marker movement
            _mainOverlay.MarkerMoved += Overlay_MarkerMoved;

            // Marker selection
            _mainOverlay.PerspectiveSelected += Overlay_PerspectiveSelected;

            // Context menu
            _contextMenu = new CoordinateSystem2DContextMenu(glCanvas);
        }

        // Is the main overlay or the tool shown
        public bool Visible => _mainOverlay.Visible || _metrologyToolOverlay.Visible;

        // Is the interaction via mouse enabled
        public bool InteractivityEnabled
        {
            get
            {
                return _interactivityEnabled;
            }
            set
            {
                _interactivityEnabled = value;
                UpdateVisibilityAndInteractivity();
            }
        }

        // Is the manipulation with the overlay and context menu available
        public bool ManipulationAndSelectionEnabled
        {
            get
            {
                return _manipulationAndSelectionEnabled;
            }
            set
            {
                _manipulationAndSelectionEnabled = value;
                UpdateVisibilityAndInteractivity();
            }
        }

        // Maintains the coordinate system
        public void SetCoordinateSystem(CoordinateSystem2D coordinateSystem)
        {
            _coordinateSystem = coordinateSystem;

            UpdateVisibilityAndInteractivity();
            UpdateMainOverlayIfNeeded();
            UpdateMetrologyToolOverlayIfNeeded();
        }

        // Maintains the canvas' metrics
        public void SetCanvasMetrics(DoublePoint topLeft, DoublePoint size)
        {
            // Unchanged metrics skip rebuilding the lattice, which is costly.
            if (Math.Abs(_canvasTopLeft.X - topLeft.X) < double.Epsilon &&
                Math.Abs(_canvasTopLeft.Y - topLeft.Y) < double.Epsilon &&
                Math.Abs(_canvasSize.X - size.X) < double.Epsilon &&
                Math.Abs(_canvasSize.Y - size.Y) < double.Epsilon)
                return;

            _canvasTopLeft = topLeft;
            _canvasSize = size;

            UpdateMetrologyToolOverlayIfNeeded();
        }

        // Update all visibility/interactivity in the same gesture to overcome potential conflicts
        private void UpdateVisibilityAndInteractivity()
        {
            // The main overlay and the lattice are mutually exclusive; which one shows depends on
            // MetrologyToolShown.
            _mainOverlay.Visible = _coordinateSystem != null && _coordinateSystem.Shown && !_coordinateSystem.MetrologyToolShown;
            // Markers can move only in pixel mode, with interaction enabled and the position not
            // locked.
            _mainOverlay.MovementEnabled = _pointsInPx && InteractivityEnabled && ManipulationAndSelectionEnabled && _coordinateSystem != null && !_coordinateSystem.PositionLocked;
            _mainOverlay.SelectionEnabled = _pointsInPx && InteractivityEnabled && ManipulationAndSelectionEnabled;
            _metrologyToolOverlay.Visible = _coordinateSystem != null && _coordinateSystem.Shown && _coordinateSystem.MetrologyToolShown;
        }

        // Update the properties of the main overlay
        private void UpdateMainOverlayIfNeeded()
        {
            if (!_mainOverlay.Visible)
                return;

            // Points
            if (_pointsInPx)
            {
                _mainOverlay.Marker0.Position = (PointF)_coordinateSystem.Point0Px;
                _mainOverlay.MarkerX.Position = (PointF)_coordinateSystem.PointXPx;
                _mainOverlay.MarkerY.Position = (PointF)_coordinateSystem.PointYPx;
                _mainOverlay.MarkerXY.Position = (PointF)_coordinateSystem.PointXYPx;

                var originMm = _coordinateSystem.OriginPositionMm;
                _mainOverlay.Marker0.Info = originMm.IsValid ? $"[{originMm.X:0.000}; {originMm.Y:0.000}]" : string.Empty;

                // The ratio is shown as a label such as "1px = 0.05 mm".
                _mainOverlay.CentralLabel = $"1px = {_coordinateSystem.PxToMmRatio.ToStringInUI()} mm";
            }
            else
            {
                // Important: use explicit float cast, not the PointF to avoid ambiguity issues that force VS to set wrong params
                _mainOverlay.Marker0.Position = new PointF(0, 0);
                // In millimetre mode the quad is an axis-aligned square of side DistanceMm at the
                // origin.
                _mainOverlay.MarkerX.Position = new PointF((float) _coordinateSystem.DistanceMm, 0);
                _mainOverlay.MarkerY.Position = new PointF(0, (float) _coordinateSystem.DistanceMm);

                // Note: the central quad angles are parallel to the axes - hence, we skip the other two points
                _mainOverlay.MarkerXY.Position = new PointF((float)_coordinateSystem.DistanceMm, (float)_coordinateSystem.DistanceMm);
            }

            // Basis
            _mainOverlay.MarkerXY.IsEnabled = _coordinateSystem.HasPerspective || _coordinateSystem.FreeEditingEnabled;
            _mainOverlay.AxisLabel = _coordinateSystem.DistanceMm.ToStringInUI() + " mm";
        }

        // Update the properties of the metrology tool overlay
        private void UpdateMetrologyToolOverlayIfNeeded()
        {
            // A zero canvas size means no metrics have been received yet, so there is nothing to
            // clip against.
            if (!_metrologyToolOverlay.Visible || 
                Math.Abs(_canvasSize.X) < double.Epsilon || 
                Math.Abs(_canvasSize.Y) < double.Epsilon)
                return;

            // Get the metrology tool parameters
            var presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            var mtParams = presentationSettings.MetrologyToolParameters;
            var stepMm = presentationSettings.MetrologyToolParameters.ScaleStepMm;

            // Determine the initial lattice origin
            DoublePoint originMm;
            if (_pointsInPx)
            {
                // When the origin lies off screen, the lattice is anchored at the canvas centre
                // snapped down to the step grid. For example, with a 5 mm step, 12.3 becomes 10.
                if (CheckImagePointValidity(_coordinateSystem.Point0Px))
                {
                    originMm = _coordinateSystem.OriginPositionMm;
                }
                else
                {
                    var pointMm = _coordinateSystem.ConvertPxToMm(new DoublePoint(_canvasTopLeft.X + _canvasSize.X * 0.5,
                        _canvasTopLeft.Y + _canvasSize.Y * 0.5));
                    originMm = new DoublePoint(Math.Floor(pointMm.X / stepMm) * stepMm,
                        Math.Floor(pointMm.Y / stepMm) * stepMm);
                }
            }
            else
            {
                originMm = new DoublePoint(0, 0);
            }

            // Determine the number of lattice steps in each direction from the origin
            var xSpanNeg = ComputeLatticeSpanFromOrigin(originMm, -stepMm, 0);
            var xSpanPos = ComputeLatticeSpanFromOrigin(originMm, +stepMm, 0);
            var ySpanNeg = ComputeLatticeSpanFromOrigin(originMm, 0, -stepMm);
            var ySpanPos = ComputeLatticeSpanFromOrigin(originMm, 0, +stepMm);

            // Lists to hold the x and y coords
            var xList = Enumerable.Range(0, xSpanNeg + xSpanPos + 1)
                .Select(item => (item - xSpanNeg) * stepMm + originMm.X).ToList();
            var yList = Enumerable.Range(0, ySpanNeg + ySpanPos + 1)
                .Select(item => (item - ySpanNeg) * stepMm + originMm.Y).ToList();

            // Integrate the limiting lines on the x axis
            var limitIndices = new List<int>();
            var skipIndices = new List<int>();
            var xLimitLines = new[]
            {
                mtParams.FirstXLimitingLineMm,
                mtParams.SecondXLimitingLineMm
            };
            // Limit lines inserted below the origin shift the origin index, so the returned index
            // replaces xSpanNeg.
            var newXSpanNeg = ProcessLimitingLines(xLimitLines, limitIndices, skipIndices, xList, xSpanNeg);

            // Integrate the limiting lines on the y axis
            var limitYIndices = new List<int>();
            var skipYIndices = new List<int>();
            var yLimitLines = new[]
            {
                mtParams.FirstYLimitingLineMm,
                mtParams.SecondYLimitingLineMm
            };
            var newYSpanNeg = ProcessLimitingLines(yLimitLines, limitYIndices, skipYIndices, yList, ySpanNeg);

            // Determine the lattice
            var points2D = new PointF?[yList.Count, xList.Count];
            for (var yIndex = 0; yIndex < yList.Count; yIndex++)
            {
                var yPoint = yList[yIndex];
                for (var xIndex = 0; xIndex < xList.Count; xIndex++)
                {
                    var xPoint = xList[xIndex];
                    var destPointMm = new DoublePoint(xPoint, yPoint);

                    // Check whether or not the metering point lies within the canvas and store the coordinate if it does
                    if (_pointsInPx)
                    {
                        var destPointPx = _coordinateSystem.ConvertMmToPx(destPointMm);
                        if (CheckImagePointValidity(destPointPx))
                        {
                            points2D[yIndex, xIndex] = new PointF?(destPointPx.ToPointF());
                        }
                    }
                    else if (CheckImagePointValidity(destPointMm))
                    {
                        points2D[yIndex, xIndex] = new PointF?(destPointMm.ToPointF());
                    }
                }
            }
            _metrologyToolOverlay.SetData(points2D, newYSpanNeg, newXSpanNeg, limitIndices.ToArray(),
                limitYIndices.ToArray(), skipIndices.ToArray(), skipYIndices.ToArray(), xList.Select(item => (float)item).ToArray(), yList.Select(item => (float)item).ToArray(), false);
        }

        // Check whether a point on the image is visible
        private bool CheckImagePointValidity(DoublePoint pointPx)
        {
            // Edges are inclusive, and the point is compared in the same units as the canvas
            // metrics.
            if (pointPx.X < _canvasTopLeft.X ||
                pointPx.X > _canvasTopLeft.X + _canvasSize.X ||
                pointPx.Y < _canvasTopLeft.Y ||
                pointPx.Y > _canvasTopLeft.Y + _canvasSize.Y)
            {
                return false;
            }
            
            return true;
        }

        // Compute the amount of steps in each direction from the origin
        private int ComputeLatticeSpanFromOrigin(DoublePoint originMm, double stepXMm, double stepYMm)
        {
            // Counts steps until the next point leaves the canvas. The step that leaves is not
            // counted, because steps starts at -1.
            var steps = -1;
            var currentPointMm = originMm;
            var currentPointPx = _pointsInPx ? _coordinateSystem.ConvertMmToPx(originMm) : DoublePoint.Invalid;
            var firstStepPx = 0.0;

            DoublePoint pointToCheck;
            do
            {
                steps++;
                currentPointMm = new DoublePoint(currentPointMm.X + stepXMm, currentPointMm.Y + stepYMm);

                if (_pointsInPx)
                {
                    var nextPointPx = _coordinateSystem.ConvertMmToPx(currentPointMm);
                    var distancePx = nextPointPx.DistanceTo(currentPointPx);
                    if (Math.Abs(firstStepPx) < double.Epsilon)
                        firstStepPx = distancePx;

                    // A step much shorter than the first one, under 10% of it, means the
                    // perspective projection is converging, so stepping stops to avoid packing
                    // lines together.
                    if (distancePx < firstStepPx * 0.1)
                        break;

                    currentPointPx = nextPointPx;
                }

                pointToCheck = _pointsInPx ? currentPointPx : currentPointMm;
            }
            while (CheckImagePointValidity(pointToCheck) && steps < MaxLatticeSpanFromOrigin);
            
            return steps;
        }

        // Process all the four limiting lines
        private int ProcessLimitingLines(double[] limitingLinesMm, List<int> dstLimitingIndices, List<int> dstSkipIndices,
            List<double> dstMmList, int origAxisIndex)
        {
            // Select the lines within bounds and sort them
            var validLines = limitingLinesMm
                .Where(item => item >= dstMmList.First() && Math.Abs(item) > double.Epsilon && item <= dstMmList.Last())
                .Distinct()
                .ToList();
            validLines.Sort();

            // Force empty
            if (validLines.Count == 0)
                return origAxisIndex;

            var newOrigAxisIndex = origAxisIndex;
            for (var index = 0; index < dstMmList.Count; index++)
            {
                var currentPoint = dstMmList[index];
                if (index + 1 < dstMmList.Count)
                {
                    var nextPoint = dstMmList[index + 1];

                    // Check the limiting lines
                    for (var i = 0; i < validLines.Count; i++)
                    {
                        var currentLimit = validLines[i];

                        // Include
                        if (currentPoint < currentLimit && currentLimit < nextPoint)
                        {
                            // A limit that lies between two grid lines is inserted as an extra
                            // entry and marked as skipped. On the next index it is matched exactly
                            // and recorded as a limit.
                            dstSkipIndices.Add(index + 1);
                            dstMmList.Insert(index + 1, currentLimit);
                            break;
                        }

                        // Exact match?
                        if (Math.Abs(currentPoint - currentLimit) >= double.Epsilon)
                            continue;

                        validLines.RemoveAt(i);
                        dstLimitingIndices.Add(index);
                        // A limit at or before the origin index pushes the origin one place
                        // further right.
                        if (newOrigAxisIndex >= index)
                            newOrigAxisIndex++;

                        // Compensates for the removal, so the element that shifted down into slot
                        // i is checked too.
                        --i;
                    }
                }
                else
                {
                    // The last grid value can only be matched exactly, because there is no next
                    // value to insert a limit before.
                    if (Math.Abs(currentPoint - validLines[0]) < double.Epsilon)
                    {
                        validLines.RemoveAt(0);
                        dstLimitingIndices.Add(index);
                    }
                }

                if (validLines.Count == 0)
                    break;
            }
            return newOrigAxisIndex;
        }

        // Handles marker movements
        private void Overlay_MarkerMoved(object sender, PerspectiveChangedEventArgs e)
        {
            // Retrieve the manipulated marker coordinate and set it to the appropriate renderable
            _coordinateSystem.MoveCoordSystemPoint(e.MarkerId, (DoublePoint)e.MarkerPosition);
        }

        // Handles a right mouse click on the perspective marker
        private void Overlay_PerspectiveSelected(object sender, CanvasMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            // Let the context menu handle the rest
            _contextMenu.Show(_coordinateSystem, e.Location);
        }
    }
} 
