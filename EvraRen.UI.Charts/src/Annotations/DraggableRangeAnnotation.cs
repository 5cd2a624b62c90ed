/*
 * Shows a translucent rectangle over a value range whose edges can be dragged. A left press within
 * 20 pixels of an enabled edge arms that edge, and mouse moves then set the armed edges in data
 * coordinates. Each bound setter writes the rectangle, snaps the value to the nearest data point
 * among the plot's point series when Snap is on, redraws and raises RangeChanged. Colors are
 * converted channel by channel between System.Drawing and OxyPlot, so alpha is kept.
 */
using System;
using System.Linq;
using EvraRen.Utilities;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using Color = System.Drawing.Color;

namespace EvraRen.UI.Charts.Annotations {
    /// <summary>
    /// Annotation to visualize a value-range
    /// </summary>
    public class DraggableRangeAnnotation : IChartAnnotation {
        /// <summary>
        /// Distance in screen pixels within which a press counts as grabbing an edge.
        /// </summary>
        private const int TolerancePx = 20;
        /// <summary>
        /// Set on each left press and read on each move; an edge stays armed until the next left
        /// press recomputes the flags.
        /// </summary>
        private bool _maxXIsDragging;
        private bool _maxYIsDragging;
        private bool _minXIsDragging;
        private bool _minYIsDragging;

        private readonly RectangleAnnotation _annotation = new RectangleAnnotation();

        public DraggableRangeAnnotation() {
            // An alpha of 50 out of 255 makes the default fill mostly transparent.
            Fill = Color.FromArgb(50, 126, 214, 146);
            _annotation.MouseDown += (s, e) => {
                if (e.ChangedButton == OxyMouseButton.Left) {
                    _maxXIsDragging = MaxXIsDragging(e.Position.X);
                    _maxYIsDragging = MaxYIsDragging(e.Position.Y);

                    // If two opposite edges both lie within 20 pixels of the press, both are armed
                    // and follow the cursor together.
                    _minXIsDragging = MinXIsDragging(e.Position.X);
                    _minYIsDragging = MinYIsDragging(e.Position.Y);

                    // When no edge is near, the press stays unhandled so other plot handling can
                    // act on it.
                    if (_maxXIsDragging || _maxYIsDragging || _minXIsDragging || _minYIsDragging) {
                        e.Handled = true;
                    }
                }
            };

            _annotation.MouseMove += (s, e) => {
                if (_maxXIsDragging) {
                    MaximumX = _annotation.InverseTransform(e.Position).X;
                }
                if (_maxYIsDragging) {
                    MaximumY = _annotation.InverseTransform(e.Position).Y;
                }
                if (_minXIsDragging) {
                    MinimumX = _annotation.InverseTransform(e.Position).X;
                }
                if (_minYIsDragging) {
                    MinimumY = _annotation.InverseTransform(e.Position).Y;
                }
                e.Handled = true;
            };
        }

        public System.Drawing.Color Stroke {
            get {
                var stroke = _annotation.Stroke;
                return System.Drawing.Color.FromArgb(stroke.A, stroke.R, stroke.G, stroke.B);
            }
            set { _annotation.Stroke = OxyColor.FromArgb(value.A, value.R, value.G, value.B); }
        }

        public double StrokeThickness {
            get { return _annotation.StrokeThickness; }
            set { _annotation.StrokeThickness = value; }
        }

        public System.Drawing.Color Fill {
            get {
                var fill = _annotation.Fill;
                return System.Drawing.Color.FromArgb(fill.A, fill.R, fill.G, fill.B);
            }
            set { _annotation.Fill = OxyColor.FromArgb(value.A, value.R, value.G, value.B); }
        }

        /// <summary>
        /// If enabled, the annotation is snapping into the nearest point of the attached dataseries
        /// </summary>
        public bool Snap { get; set; }

        public double MaximumX {
            get { return _annotation.MaximumX; }
            set {
                _annotation.MaximumX = value;
                if (_annotation.PlotModel != null) {
                    // Snapping reads the plot's series, so it only happens once the rectangle is
                    // on a plot; until then the raw value stays.
                    if (Snap) {
                        _annotation.MaximumX = SnapToNearest(value, dp => dp.X);
                    }
                    _annotation.PlotModel.InvalidatePlot(false);
                }
                // Raised on every assignment, including before the annotation joins a plot and
                // when the value is unchanged.
                RangeChanged.SafeInvoke(this);
            }
        }

        public double MaximumY {
            get { return _annotation.MaximumY; }
            set {
                _annotation.MaximumY = value;
                if (_annotation.PlotModel != null) {
                    if (Snap) {
                        _annotation.MaximumY = SnapToNearest(value, dp => dp.Y);
                    }
                    _annotation.PlotModel.InvalidatePlot(false);
                }
                RangeChanged.SafeInvoke(this);
            }
        }

        public double MinimumX {
            get { return _annotation.MinimumX; }
            set {
                _annotation.MinimumX = value;
                if (_annotation.PlotModel != null) {
                    if (Snap) {
                        _annotation.MinimumX = SnapToNearest(value, dp => dp.X);
                    }
                    _annotation.PlotModel.InvalidatePlot(false);
                }
                RangeChanged.SafeInvoke(this);
            }
        }

        public double MinimumY {
            get { return _annotation.MinimumY; }
            set {
                _annotation.MinimumY = value;
                if (_annotation.PlotModel != null) {
                    if (Snap) {
                        _annotation.MinimumY = SnapToNearest(value, dp => dp.Y);
                    }
                    _annotation.PlotModel.InvalidatePlot(false);
                }
                RangeChanged.SafeInvoke(this);
            }
        }

        public bool MaxXDraggingEnabled { get; set; }
        public bool MaxYDraggingEnabled { get; set; }
        public bool MinXDraggingEnabled { get; set; }
        public bool MinYDraggingEnabled { get; set; }

        public event EventHandler RangeChanged;

        /// <summary>
        /// Exposes the underlying rectangle so it can be added to a plot model, which the snap and
        /// redraw steps wait for.
        /// </summary>
        public Annotation Annotation { get { return _annotation; } }

        private bool MinXIsDragging(double x) {
            // The edge is converted to screen pixels so the tolerance is measured in pixels: an
            // edge at screen X 100 and a press at 115 are 15 apart, which arms it.
            var position = _annotation.Transform(new DataPoint(MinimumX, 0)).X;
            return MinXDraggingEnabled && Math.Abs(x - position) <= TolerancePx;
        }

        private bool MaxXIsDragging(double x) {
            var position = _annotation.Transform(new DataPoint(MaximumX, 0)).X;
            return MaxXDraggingEnabled && Math.Abs(x - position) <= TolerancePx;
        }

        private bool MinYIsDragging(double y) {
            var position = _annotation.Transform(new DataPoint(0, MinimumY)).Y;
            return MinYDraggingEnabled && Math.Abs(y - position) <= TolerancePx;
        }

        private bool MaxYIsDragging(double y) {
            var position = _annotation.Transform(new DataPoint(0, MaximumY)).Y;
            return MaxYDraggingEnabled && Math.Abs(y - position) <= TolerancePx;
        }

        /// <summary>
        /// Returns the closest of the per-series nearest values. With no data series the result
        /// stays the given value. Series with no points are skipped, because
        /// Aggregate on an empty list throws.
        /// </summary>
        private double SnapToNearest(double value, Func<DataPoint,double> selectValue) {
            var nearestValue = value;
            var nearestDistance = double.MaxValue;
            foreach (var series in _annotation.PlotModel.Series.OfType<DataPointSeries>()) {
                if (series.Points.Count == 0) {
                    continue;
                }
                // Select keeps the point order, so the index found in the projected list picks the
                // matching point in series.Points.
                var index = FindNearestIndex(series.Points.Select(selectValue).ToList(), value);
                // Example: for a search value of 5, series A nearest at 4.8 and series B nearest
                // at 5.1, the result is 5.1. It is the closer value, not the smaller one.
                var candidate = selectValue.Invoke(series.Points[index]);
                // Only a strictly smaller distance replaces the result, so on a tie between series
                // the earlier series wins.
                if (Math.Abs(candidate - value) < nearestDistance) {
                    nearestDistance = Math.Abs(candidate - value);
                    nearestValue = candidate;
                }
            }
            return nearestValue;
        }

        private static int FindNearestIndex(System.Collections.Generic.IList<double> valueList, double searchedValue) {
            // The running value is kept only when it is strictly closer, so ties go to the later
            // element: for [1, 3, 5] and 4, 1 loses to 3, then 3 ties with 5 and 5 wins.
            var nearest = valueList.Aggregate((a, b) => Math.Abs(a - searchedValue) < Math.Abs(b - searchedValue) ? a : b);
            // IndexOf gives the first index of that value, so a repeated value maps to its first
            // occurrence; in the example above, 5 gives index 2.
            return valueList.IndexOf(@nearest);
        }
    }
}
