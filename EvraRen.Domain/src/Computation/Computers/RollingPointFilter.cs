/*
 * Keeps a time window of recent measurements and, for each point index, passes the X, Y and Z
 * series of valid samples separately to the injected value filter at a chosen target time. The
 * batch flag is ignored. Every call must supply as many points as the oldest stored measurement,
 * and the first call returns its input unchanged because the window then holds only that one
 * measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.Computers
{
    /// <summary>
    /// Pairs a measurement time with the point list taken at that time, holding the list by
    /// reference; the batch averaging filter stores these as well.
    /// </summary>
    internal class Measurement
    {
        public readonly IReadOnlyList<DoublePoint> Points;
        public readonly double Time;

        public Measurement(double time, IReadOnlyList<DoublePoint> points)
        {
            Time = time;
            Points = points;
        }
    }

    internal class RollingPointFilter : IPointFilter
    {
        /// <summary>
        /// Selects the time the value filter estimates for: the newest measurement time, or half a
        /// window before it.
        /// </summary>
        public enum TargetTimeSource
        {
            LastMeasuredTime,
            WindowCenter
        }

        private readonly double _averagedTimeWindowSize;
        private readonly bool _allowOnlyValidPoints;
        private readonly IValueFilter _valueFilter;
        private readonly TargetTimeSource _targetTimeSource;
        private readonly LinkedList<Measurement> _measurements = new LinkedList<Measurement>();

        public RollingPointFilter(double averagedTimeWindowSize, bool allowOnlyValidPoints, IValueFilter valueFilter, TargetTimeSource targetTimeSource)
        {
            LegacyContract.Requires<ArgumentException>(averagedTimeWindowSize > 0);
            _averagedTimeWindowSize = averagedTimeWindowSize;
            _allowOnlyValidPoints = allowOnlyValidPoints;
            _valueFilter = valueFilter;
            _targetTimeSource = targetTimeSource;
        }

        public IReadOnlyList<DoublePoint> Filter(IReadOnlyList<DoublePoint> measuredPoints, double measurementTime, bool batchFinished)
        {
            _measurements.AddLast(new Measurement(measurementTime, measuredPoints));
            if (measuredPoints.Count != _measurements.First.Value.Points.Count)
                throw new InvalidOperationException("number of measured points must be always equal");
            if (_measurements.Count != 1)
            {
                // Drops measurements whose time differs from the newest by more than the window
                // size; with a window of 0.5 and newest time 10.0, entries from 9.5 on are kept.
                // The newest entry has a difference of 0, so the loop always stops.
                while (Math.Abs(_measurements.First.Value.Time - measurementTime) > _averagedTimeWindowSize)
                {
                    _measurements.RemoveFirst();
                }
            }
            else
            {
                return measuredPoints;
            }
           
            double targetTime = GetTargetTime(measurementTime);
           
            DoublePoint[] filteredPoints = new DoublePoint[measuredPoints.Count];
            for (int pointIndex = 0; pointIndex < measuredPoints.Count; pointIndex++)
            {
                // Per-iteration copy of the index for the lambdas below to capture.
                int pointIndex1 = pointIndex;
                List<Measurement> allValidMeasurements =
                    _measurements.Where(a => a.Points[pointIndex1].IsValid).ToList();
                // With the flag set, any invalid sample of this point in the window makes the
                // output invalid instead of filtering the remaining samples.
                if (_allowOnlyValidPoints && allValidMeasurements.Count != _measurements.Count)
                {
                    filteredPoints[pointIndex] = DoublePoint.Invalid;
                    continue;
                }
                IEnumerable<ValueTimePair> xValues = allValidMeasurements.Select(a => new ValueTimePair(a.Time, a.Points[pointIndex1].X));
                IEnumerable<ValueTimePair> yValues = allValidMeasurements.Select(a => new ValueTimePair(a.Time, a.Points[pointIndex1].Y));
                IEnumerable<ValueTimePair> zValues = allValidMeasurements.Select(a => new ValueTimePair(a.Time, a.Points[pointIndex1].Z));
                double? x = _valueFilter.Filter(xValues, targetTime);
                double? y = _valueFilter.Filter(yValues, targetTime);
                double? z = _valueFilter.Filter(zValues, targetTime);
                // Each axis is filtered on its own, and a null result, such as too few samples for
                // a polynomial fit, is handed straight to the DoublePoint constructor.
                filteredPoints[pointIndex] = new DoublePoint(x, y, z);
            }
            return filteredPoints;
        }

        private double GetTargetTime(double measurementTime)
        {
            switch (_targetTimeSource)
            {
                case TargetTimeSource.LastMeasuredTime:
                    return measurementTime;
                case TargetTimeSource.WindowCenter:
                    // With a window of 0.5 and measurement time 10.0 the target is 9.75, the
                    // middle of the kept range.
                    return measurementTime - _averagedTimeWindowSize / 2;
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
