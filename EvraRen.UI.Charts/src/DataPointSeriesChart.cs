/*
 * Base chart for plots built from OxyPlot data-point series. It reports the data extents and
 * appends points to named series, creating a series on first use. It sets axis bounds that fall
 * back to auto-scaling when the data goes past them, and attaches per-series annotations such as Y
 * extremes, regression lines and yield strength with its intersection marker. Each annotation kind
 * is kept in its own list, so the matching Hide call and Clear remove exactly what the Show calls
 * created. SeriesNamePair builds the "x versus y" series names that one AddPoint overload uses as
 * its lookup key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.UI.Charts.Annotations;
using EvraRen.UI.Charts.Common;
using EvraRen.UI.Charts.Properties;
using EvraRen.Utilities;
using EvraRen.Domain.DataTypes.GraphData;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using OxyPlot.Axes;

namespace EvraRen.UI.Charts
{
    public abstract class DataPointSeriesChart : Chart, IDataPointSeriesChart
    {
        /// <summary>
        /// Each list holds the annotations made by one Show method, so the matching Hide method can
        /// remove them from the plot model. The intersection list is filled from the yield-strength
        /// list, so it is emptied together with it.
        /// </summary>
        private readonly List<Annotation> _intersectionAnnotations = new List<Annotation>();
        private readonly List<Annotation> _linRegressLineAnnotations = new List<Annotation>();
        private readonly List<Annotation> _maxYAnnotations = new List<Annotation>();
        private readonly List<Annotation> _minYAnnotations = new List<Annotation>();
        private readonly List<Annotation> _yieldStrengthAnnotations = new List<Annotation>();
        /// <summary>
        /// Stored so the current marker and thickness settings are known after SetMarkersVisibility
        /// and SetLineThickness have run; defaults are no markers and thickness 2.
        /// </summary>
        protected bool _showMarkers = false;
        protected int _lineThickness = 2;

        public int HighQualityPointCount { get; set; }

        public double MinX()
        {
            // Pools the X values of every point in every DataPointSeries; with no points at all
            // the result is NaN rather than an exception from Min.
            var xVals = _plotModel.Series.OfType<DataPointSeries>().SelectMany(s => s.Points).Select(p => p.X).ToArray();
            if (xVals.Any()) return xVals.Min();
            return Double.NaN;
        }

        public double MaxX()
        {
            var xVals = _plotModel.Series.OfType<DataPointSeries>().SelectMany(s => s.Points).Select(p => p.X).ToArray();
            if (xVals.Any()) return xVals.Max();
            return Double.NaN;
        }

        public double MinY()
        {
            var yVals = _plotModel.Series.OfType<DataPointSeries>().SelectMany(s => s.Points).Select(p => p.Y).ToArray();
            if (yVals.Any()) return yVals.Min();
            return Double.NaN;
        }

        public double MaxY()
        {
            var yVals = _plotModel.Series.OfType<DataPointSeries>().SelectMany(s => s.Points).Select(p => p.Y).ToArray();
            if (yVals.Any()) return yVals.Max();
            return Double.NaN;
        }

        public void AddPoint(string seriesName, double x, double y)
        {
            // Looks up an existing series by name, or creates one; only the point append is done
            // under the model's SyncRoot, the lock OxyPlot takes while updating and rendering.
            var series = (DataPointSeries) (GetSeries(seriesName) ?? AddSeries(seriesName));
            lock (_plotModel.SyncRoot)
            {
                series.Points.Add(new DataPoint(x, y));
            }
        }

        public void AddPoint(SeriesNamePair seriesNamePair, double x, double y)
        {
            // The lookup key is the pair's formatted text, so points for the same X/Y pair land in
            // the same series.
            var series = (DataPointSeries) (GetSeries(seriesNamePair.ToString()) ?? AddSeries(seriesNamePair));
            lock (_plotModel.SyncRoot)
            {
                series.Points.Add(new DataPoint(x, y));
            }
        }

        public void AddFunctionSeries(string seriesName, Func<double, double> function, double x0, double x1, int n)
        {
            // Names must be unique: a second series with the same name is rejected before anything
            // is added. The function is sampled at n points from x0 to x1.
            if (IsSeriesAvailable(seriesName)) throw new ArgumentException(seriesName + " series already exists.");
            var s = new FunctionSeries(function, x0, x1, n, seriesName);
            _plotModel.Series.Add(s);
        }

        public virtual void SetLineThickness(int thickness)
        {
            _lineThickness = thickness;
            // Goes through the virtual per-series overload, so a subclass can change how thickness
            // is applied; only LineSeries instances are touched.
            _plotModel.Series.Where(item => item is LineSeries).ForEach(item => SetLineThickness((LineSeries)item, thickness));
        }

        public virtual void SetMarkersVisibility(bool showMarkers)
        {
            _showMarkers = showMarkers;
            _plotModel.Series.Where(item => item is LineSeries).ForEach(item => SetMarkersVisibility((LineSeries)item, showMarkers));
        }

        public override void SetAxisXAutoScale(double minBound, double maxBound)
        {
            if (Math.Abs(minBound) < double.Epsilon && Math.Abs(maxBound) < double.Epsilon)
            {
                _xAxis.Minimum = double.NaN;
                _xAxis.Maximum = double.NaN;
                return;
            }

            // Each bound is applied only if no point lies beyond it. Example: bounds 0 and 100
            // with a point at X = 120 give Minimum = 0 and Maximum = NaN, so the upper end
            // auto-scales to show the point. NaN coordinates compare false and never force
            // auto-scaling.
            var dataPointSeries = _plotModel.Series.OfType<DataPointSeries>().ToArray();
            var minimumOutOfBounds = dataPointSeries.Any(series => series.Points.Any(point => point.X < minBound));
            var maximumOutOfBounds = dataPointSeries.Any(series => series.Points.Any(point => point.X > maxBound));

            _xAxis.Minimum = minimumOutOfBounds ? double.NaN : minBound;
            _xAxis.Maximum = maximumOutOfBounds ? double.NaN : maxBound;
        }

        public override void SetAxisYAutoScale(double minBound, double maxBound)
        {
            if (Math.Abs(minBound) < double.Epsilon && Math.Abs(maxBound) < double.Epsilon)
            {
                _yAxis.Minimum = double.NaN;
                _yAxis.Maximum = double.NaN;
                return;
            }

            var dataPointSeries = _plotModel.Series.OfType<DataPointSeries>().ToArray();
            var minimumOutOfBounds = dataPointSeries.Any(series => series.Points.Any(point => point.Y < minBound));
            var maximumOutOfBounds = dataPointSeries.Any(series => series.Points.Any(point => point.Y > maxBound));

            _yAxis.Minimum = minimumOutOfBounds ? double.NaN : minBound;
            _yAxis.Maximum = maximumOutOfBounds ? double.NaN : maxBound;
        }

        public void ShowSeriesMaxY(string label)
        {
            // Creates one AxisMaximum per LineSeries, labelled with the given text, and records
            // each one for HideSeriesMaxY.
            AddAnnotationToAllSeries(_maxYAnnotations, l => new AxisMaximum(l, label));
        }

        public void HideSeriesMaxY()
        {
            RemoveAnnotations(_maxYAnnotations);
        }

        public void ShowSeriesMinY(string label)
        {
            AddAnnotationToAllSeries(_minYAnnotations, l => new AxisMinimum(l, label));
        }

        public void HideSeriesMinY()
        {
            RemoveAnnotations(_minYAnnotations);
        }

        public void ShowLinearRegressionLine(string label, double slopeFactor, double minimum, double maximum, bool isRelative, bool xAxisNotY)
        {
            // Captures the fitting range so the regression line is built separately for each
            // LineSeries when AddLinearRegressionLine runs.
            Func<LineSeries, LinearRegressionLine> a = l => new LinearRegressionLine(l, minimum, maximum, isRelative,
                                                                                     xAxisNotY);
            AddLinearRegressionLine(a, label, slopeFactor);
        }

        public void ShowLinearRegressionLine(string label, double slopeFactor, double minimum, bool isRelative, bool xAxisNotY)
        {
            // Overload without an upper limit; the annotation is built with only a minimum.
            Func<LineSeries, LinearRegressionLine> a = l => new LinearRegressionLine(l, minimum, isRelative, xAxisNotY);
            AddLinearRegressionLine(a, label, slopeFactor);
        }

        public void HideLinearRegressionLine()
        {
            RemoveAnnotations(_linRegressLineAnnotations);
        }

        public void ShowYieldStrength(double minimum, double maximum, bool isRelative, bool xAxisNotY)
        {
            AddAnnotationToAllSeries(_yieldStrengthAnnotations,
                                     l => new YieldStrengthAnnotation(l, minimum, maximum, isRelative, xAxisNotY));
            // Builds an intersection annotation for every entry in the yield-strength list. The
            // cast is valid because only YieldStrengthAnnotation objects are put in that list.
            AddIntersectionAnnotations(_yieldStrengthAnnotations.Cast<YieldStrengthAnnotation>().ToList());
        }

        public void ShowYieldStrength(double minimum, bool isRelative, bool xAxisNotY)
        {
            AddAnnotationToAllSeries(_yieldStrengthAnnotations,
                                     l => new YieldStrengthAnnotation(l, minimum, isRelative, xAxisNotY));
            AddIntersectionAnnotations(_yieldStrengthAnnotations.Cast<YieldStrengthAnnotation>().ToList());
        }

        public void HideYieldStrength()
        {
            // Intersection annotations depend on the yield-strength lines, so both kinds are
            // removed together.
            RemoveAnnotations(_yieldStrengthAnnotations);
            RemoveAnnotations(_intersectionAnnotations);
        }

        public event EventHandler<SeriesPointClickedEventArgs> SeriesPointClicked;

        protected virtual void SetLineThickness(LineSeries lineSeries, int thickness)
        {
            lineSeries.StrokeThickness = thickness;
        }

        protected void SetMarkersVisibility(LineSeries series, bool showMarkers)
        {
            series.MarkerType = showMarkers ? MarkerType.Square : MarkerType.None;
            // Markers take the line colour so they match their series.
            series.MarkerFill = series.Color;
        }

        private void AddLinearRegressionLine(Func<LineSeries, LinearRegressionLine> addNewAnnotation, string label, double slopeFactor)
        {
            foreach (var series in _plotModel.Series)
            {
                if (series is LineSeries)
                {
                    LinearRegressionLine newAnnotation = addNewAnnotation.Invoke((LineSeries)series);
                    // The shown value is the fitted slope scaled by slopeFactor, with four
                    // decimals. Example: label "E", slopeFactor 1000 and slope 0.0021 give "E =
                    // 2.1000".
                    newAnnotation.Text = string.Format("{0} = {1:0.0000}", label, slopeFactor * newAnnotation.Slope);
                    _linRegressLineAnnotations.Add(newAnnotation);
                }
            }
        }

        public virtual int GetTotalPoints()
        {
            // Counts only points with both coordinates defined, so NaN gaps in a series are not
            // counted.
            return _plotModel.Series.OfType<DataPointSeries>().SelectMany(item => item.Points.Where(point => point.IsDefined())).ToList().Count;
        }

        private void AddIntersectionAnnotations(IReadOnlyList<YieldStrengthAnnotation> annotations)
        {
            foreach (var yieldAnnotation in annotations)
            {
                // The label joins the localized yield-strength text with the title of the Y axis's
                // associated axis.
                var text = ChartsStrings.YieldStrength + " " + _yAxis.AssociatedAxis.Title;

                // The intersection is placed where the yield line (intercept, slope) meets the
                // series at the Y where linearity ends.
                var line = new DoubleLineEquation(yieldAnnotation.Intercept, yieldAnnotation.Slope);
                var ia = new IntersectionAnnotation(yieldAnnotation.AssociatedSeries, text, line, yieldAnnotation.YWhereLinearityEnds);
                _intersectionAnnotations.Add(ia);
            }
        }

        private void RemoveAnnotations(List<Annotation> annotations)
        {
            foreach (var a in annotations)
            {
                _plotModel.Annotations.Remove(a);
            }
            // The list is emptied after removal, so a later Show starts from nothing and a second
            // Hide has nothing left to remove.
            annotations.Clear();
        }

        /// <summary>
        /// Although the delegate takes a DataPointSeries, only LineSeries instances are passed, so
        /// other series types get no annotation.
        /// </summary>
        private void AddAnnotationToAllSeries<T>(List<Annotation> annotationList, Func<DataPointSeries, T> newAnnotationDel) where T : Annotation
        {
            foreach (var s in _plotModel.Series)
            {
                if (s is LineSeries)
                {
                    var annotation = newAnnotationDel((LineSeries)s);
                    annotationList.Add(annotation);
                }
            }
        }

        protected bool IsPointVisible(DataPoint item)
        {
            // Uses the axes' actual (displayed) range, which follows zoom and pan; the bounds are
            // inclusive and points with a NaN coordinate are never visible.
            return !(Double.IsNaN(item.X) || Double.IsNaN(item.Y))
                && item.X >= _xAxis.ActualMinimum && item.X <= _xAxis.ActualMaximum
                && item.Y >= _yAxis.ActualMinimum && item.Y <= _yAxis.ActualMaximum;
        }

        public override void Clear()
        {
            // The tracking lists are emptied before the base clear, so later Hide calls do not act
            // on annotations of series that are gone.
            RemoveAnnotations(_maxYAnnotations);
            RemoveAnnotations(_minYAnnotations);
            RemoveAnnotations(_linRegressLineAnnotations);
            RemoveAnnotations(_yieldStrengthAnnotations);
            RemoveAnnotations(_intersectionAnnotations);
            base.Clear();
        }

        protected void Series_MouseDown(object sender, OxyMouseDownEventArgs e)
        {
            // Clicks are ignored while interactivity is off, and only the left button raises the
            // event.
            if (!_isInteractivityEnabled) return;

            if (e.ChangedButton == OxyMouseButton.Left)
            {
                // The hit index can fall between two points, so it is rounded to the nearest point
                // index. For example, 3.4 gives 3 and 3.6 gives 4, and Math.Round's default
                // to-even rule makes 2.5 give 2.
                int hitIndex = (int)Math.Round(e.HitTestResult.Index);
                SeriesPointClicked.SafeInvoke(this, new SeriesPointClickedEventArgs(hitIndex));
            }
        }
    }

    public class SeriesNamePair
    {
        /// <summary>
        /// Only the series names of the two units are kept, so a null unit fails here in the
        /// constructor.
        /// </summary>
        public SeriesNamePair(GraphDataUnitBase xValue, GraphDataUnitBase yValue)
        {
            XValueName = xValue.SeriesName;
            YValueName = yValue.SeriesName;
        }

        public string XValueName { get; private set; }

        public string YValueName { get; private set; }

        public override string ToString()
        {
            // Names are trimmed before formatting, so surrounding spaces do not produce different
            // keys for the same pair.
            return string.Format(ChartsStrings.versus, XValueName.Trim(), YValueName.Trim());
        }
    }
}
