using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.Computation.Regression;
using OxyPlot;
using OxyPlot.Series;

namespace EvraRen.UI.Charts.Annotations
{
    /// <summary>
    /// Base for annotations that fit a line through part of the associated series; the selector
    /// chosen in the constructor decides which coordinate the range bounds apply to.
    /// </summary>
    internal abstract class LinearRegressionLineBase : ChartLineAnnotation
    {
        private readonly Func<DataPoint, double> _valueSelector;

        /// <summary>
        /// Constructor. Set whether the series has graph on X axis or not by parameter xAxisNotY.
        /// </summary>
        protected LinearRegressionLineBase(DataPointSeries series, bool xAxisNotY)
            :base(series)
        {
            // True compares bounds against point X values, false against point Y values.
            if (xAxisNotY)
                _valueSelector = d => d.X;
            else
                _valueSelector = d => d.Y;
        }

        /// <summary>
        /// Computes linear regeression for given points
        /// </summary>
        /// <param name="linearData">Points of interest</param>
        /// <returns>Return object of type LinearRegressionResult</returns>
        protected LinearRegressionResult ComputeLinearRegeression(IReadOnlyList<PointF> linearData)
        {
            var computer = new LinearRegressionComputer();
            computer.AddData(linearData);
            var result = computer.Compute();
            return result;
        }

        /// <summary>
        /// Computes partial linear regeression for given points
        /// </summary>
        /// <param name="linearData">Points of interest</param>
        /// <returns>Return object of type PartialLinearRegressionResult</returns>
        protected PartialLinearRegressionResult ComputePartialLinearRegression(IReadOnlyList<PointF> linearData)
        {
            // Fewer than 10 points returns null, so callers must handle a null result as well as
            // null data.
            if (linearData.Count < 10)
                return null;

            var computer = new LinearRegressionComputer();
            computer.AddData(linearData);
            var result = computer.ComputePartial();
            return result;
        }

        /// <summary>
        /// Create list of points with which will be linear regeression algoritm performed in between lower and upper bound. If true is set in the isRelative parameter then bounds are counted as relative to the highest point.
        /// </summary>
        /// <param name="minimum">Lower bound</param>
        /// <param name="maximum">Upper bound</param>
        /// <param name="isRelative">If true bounds are counted as relative to the highest point</param>
        /// <returns></returns>
        protected IReadOnlyList<PointF> GetRegressionData(double minimum, double maximum, bool isRelative) //min and max are relative
        {
            // Relative bounds are fractions of the largest selected value and must lie in 0 to 1;
            // absolute bounds are not checked.
            if (isRelative)
                if (minimum < 0 || minimum > 1)
                    throw new ArgumentException("relative minimum must be in range of 0-1");
            if (isRelative)
                if (maximum < 0 || maximum > 1)
                    throw new ArgumentException("relative maximum must be in range of 0-1");

            // Points are kept in series order, not sorted; the bound filtering below relies on
            // that order being ascending in the selected coordinate.
            List<DataPoint> orderedData = AssociatedSeries.Points.Where(item => item.IsDefined()).ToList();

            // With fewer than two defined points no line can be fitted, so null is returned.
            if (orderedData.Count < 2)
                return null;

            // With relative bounds, 0.1 and 0.5 and a largest value of 200 give an absolute range
            // of 20 to 100.
            double scopeSize = orderedData.Max(p => _valueSelector(p));

            double absUpperBound = isRelative ? maximum * scopeSize : maximum;
            double absLowerBound = isRelative ? minimum * scopeSize : minimum;

            // SkipWhile and TakeWhile stop at the first point outside the range, so on a curve
            // that turns back only the first rising stretch is used.
            IEnumerable<DataPoint> filteredData = orderedData.SkipWhile(dat => _valueSelector(dat) < absLowerBound).TakeWhile(dat => _valueSelector(dat) <= absUpperBound);
            return GetFilteredData(filteredData);
        }

        /// <summary>
        /// Create list of points with which will be linear regeression algoritm performed from the lower bound on. If true is set in the isRelative parameter then the bound is counted as relative to the highest point.
        /// </summary>
        /// <param name="minimum">Lower bound</param>
        /// <param name="isRelative">If true bounds are counted as relative to the highest point</param>
        /// <returns></returns>
        protected IReadOnlyList<PointF> GetRegressionData(double minimum, bool isRelative) //min is relative
        {
            if (isRelative)
                if (minimum < 0 || minimum > 1)
                    throw new ArgumentException("relative minimum must be in range of 0-1");

            List<DataPoint> orderedData = AssociatedSeries.Points.Where(item => item.IsDefined()).ToList();

            if (orderedData.Count < 2)
                return null;

            double scopeSize = orderedData.Max(p => _valueSelector(p));
            double absLowerBound = isRelative ? minimum * scopeSize : minimum;

            // Everything from the first point at or above the bound to the end of the series is
            // kept.
            IEnumerable<DataPoint> filteredData = orderedData.SkipWhile(dat => _valueSelector(dat) < absLowerBound);
            return GetFilteredData(filteredData);
        }

        /// <summary>
        /// Converts to float points keyed and ordered by X, dropping infinite values and any later
        /// point whose X repeats one already kept; returns null when fewer than two points remain.
        /// </summary>
        private static IReadOnlyList<PointF> GetFilteredData(IEnumerable<DataPoint> filteredData)
        {
            SortedList<float, PointF> result = new SortedList<float, PointF>();
            foreach (DataPoint d in filteredData)
            {
                float x = (float) d.X;
                float y = (float) d.Y;
                if (!float.IsInfinity(x) && !float.IsInfinity(y) && !result.ContainsKey(x))
                    result.Add(x, new PointF(x, y));    //elimination of duplicities and infinities
            }   
            if (result.Count < 2)
                return null;
            return result.Values.ToArray();
        }
    }
}
