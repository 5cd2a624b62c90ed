using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.Regression
{
    /// <summary>
    /// Linear Regression computation class
    /// </summary>
    public class LinearRegressionComputer
    {
        /// <summary>
        /// _data, _fittedLines and _stdDevs always have the same length; index i of the caches
        /// holds the fit or deviation over points 0..i.
        /// </summary>
        private readonly List<PointF> _data = new List<PointF>();
        private readonly List<DataTypes.Geometry.DoubleLineEquation?> _fittedLines = new List<DataTypes.Geometry.DoubleLineEquation?>();
        private readonly List<double?> _stdDevs = new List<double?>();
        private PartialLinearRegressionResult _finalResult;
        private int _lastComputedEnd;
        public const int RequiredMinimumDataPoints = 10;

        /// <summary>
        /// Gets the X coordinate of the last added point
        /// </summary>
        public float LastAddedX 
        { 
            get
            {
                // Negative infinity lets the first added point pass the increasing-X check
                // whatever its X.
                if (_data.Count == 0) return float.NegativeInfinity;
                return _data.Last().X; 
            }
        }

        /// <summary>
        /// Adds a single data point used to regress. The X coordinate must be greater than the
        /// X coordinate of the last added point.
        /// </summary>
        /// <param name="dataPoint">Data point to add</param>
        public void AddData(PointF dataPoint)
        {
            // X values must strictly increase, so a duplicate X is rejected and the fit over any
            // prefix of two or more points has nonzero variance.
            LegacyContract.Requires<ArgumentException>(dataPoint.X > LastAddedX);

            _data.Add(dataPoint);
            // Cache slots are added with the point so the per-endpoint caches stay aligned with
            // _data.
            _stdDevs.Add(null);
            _fittedLines.Add(null);
        }

        /// <summary>
        /// Add data points to be used in the regression
        /// </summary>
        /// <param name="dataPoints">The data points to add</param>
        public void AddData(IReadOnlyList<PointF> dataPoints)
        {
            if (dataPoints == null) throw new ArgumentNullException("dataPoints");

            foreach(var p in dataPoints) { AddData(p); }
        }

        /// <summary>
        /// Computes the line that fits all data added. An exception is thrown if there's no data to regress
        /// </summary>
        /// <returns>Linear regression result</returns>
        public LinearRegressionResult Compute()
        {
            if (_data.Count < 2) throw new InvalidOperationException("Not enough points to perform regression.");

            return new LinearRegressionResult(GetOrFitLine(_data.Count - 1));
        }

        /// <summary>
        /// Computes the line that fits the data added. An exception is thrown if there's not enough data 
        /// to regress
        /// </summary>
        /// <returns>Partial linear regression result</returns>
        public PartialLinearRegressionResult ComputePartial()
        {
            // Once linearity has been found to end before the last point, the result is frozen and
            // later data is ignored.
            if (_finalResult != null) return _finalResult;
            if (_data.Count < RequiredMinimumDataPoints)
                throw new InvalidOperationException("Not enough points to perform partial regression.");

            // The first call starts from a base fit over max(5, count/10) points, for example 5
            // points for 30 data points and 10 for 100; later calls resume from the last endpoint
            // found.
            int curEndpoint = _lastComputedEnd != 0 ? _lastComputedEnd : Math.Max(5, _data.Count / RequiredMinimumDataPoints) - 1;
            DataTypes.Geometry.DoubleLineEquation curLine = GetOrFitLine(curEndpoint);
            double curStdDev = GetOrCalculateStandardDeviation(curEndpoint);
            int newEndpoint = curEndpoint;
            for (int n = curEndpoint + 1; n < _data.Count; ++n)
            {
                var error = ComputeError(curLine, n);
                // Extends the linear range while each next point lies within four standard
                // deviations of the base line; the negated test also stops on NaN.
                if (!(Math.Abs(error) <= 4 * curStdDev)) break;
                newEndpoint = n;
            }
            int endpoint = newEndpoint;
            var endPointLine = GetOrFitLine(endpoint);

            if (endpoint > 1)
            {
                // Trims back only when the range stops short of the data or the last point is off
                // the refitted line by at least the base deviation.
                if ((endpoint < _data.Count - 1) ||
                    (Math.Abs(ComputeError(endPointLine, endpoint)) >= curStdDev))
                {
                    var errorSign = Math.Sign(ComputeError(endPointLine, endpoint));
                    bool repeat = true;
                    // Walks the endpoint back while the last point keeps the same side of the line
                    // as the first departure, refitting after each pass since the line changes as
                    // points are dropped.
                    while (repeat == true)
                    {
                        endPointLine = GetOrFitLine(endpoint);

                        repeat = false;
                        // Keeping endpoint above 1 leaves at least two points, the minimum FitLine
                        // accepts.
                        while ((endpoint > 1) &&
                               (ComputeError(endPointLine, endpoint) * errorSign > 0))
                        {
                            --endpoint;
                            repeat = true;
                        }
                    }
                }
            }

            var result = new PartialLinearRegressionResult()
                {
                    LineEquation = GetOrFitLine(endpoint),
                    IndexWhereLinearityEnds = endpoint + 1
                };
            _lastComputedEnd = endpoint;
            // Only a break before the last point is final; if all points fit, more data may extend
            // the range on the next call.
            if (endpoint != _data.Count - 1)
            {
                _finalResult = result;
            }

            return result;
        }

        private double ComputeError(DataTypes.Geometry.DoubleLineEquation line, int pointIndex)
        {
            return _data[pointIndex].Y - line.GetY(_data[pointIndex].X);
        }

        private DataTypes.Geometry.DoubleLineEquation GetOrFitLine(int endPointIndex)
        {
            if (_fittedLines[endPointIndex].HasValue) return _fittedLines[endPointIndex].Value;

            DataTypes.Geometry.DoubleLineEquation result = LineFitting.FitLine(_data.Take(endPointIndex + 1).ToArray());
            _fittedLines[endPointIndex] = result;
            return result;
        }

        /// <summary>
        /// Root mean square residual of the prefix fit, dividing by the point count.
        /// </summary>
        private double GetOrCalculateStandardDeviation(int endPointIndex)
        {
            if (_stdDevs[endPointIndex].HasValue) return _stdDevs[endPointIndex].Value;

            DataTypes.Geometry.DoubleLineEquation line = GetOrFitLine(endPointIndex);
            double result = Math.Sqrt(_data.Take(endPointIndex + 1)
                                           .Select(p => Math.Pow(line.GetY(p.X) - p.Y, 2)).
                                           Average());
            _stdDevs[endPointIndex] = result;
            return result;
        }
    }
}
