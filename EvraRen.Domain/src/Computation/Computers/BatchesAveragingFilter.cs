/*
 * Stores each incoming point list until a call marks the batch finished, then averages every point
 * index over the stored lists and clears them for the next batch. Calls before the end of a batch
 * return an all-invalid list of the same length, so usable points come out once per batch.
 */
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Computers
{
    /// <summary>
    /// Filter, that averages points measured in single measurement batch.
    /// Need this filter, because point measurements are asynchronous and we need
    /// to fit points, measured by individual cameras in artificial single timepoint
    /// </summary>
    internal class BatchesAveragingFilter : IPointFilter
    {
        /// <summary>
        /// When set, a single invalid sample of a point within the batch makes that averaged point
        /// invalid; otherwise invalid samples are skipped.
        /// </summary>
        private readonly bool _allowOnlyValidPoints;
        private readonly List<Measurement> _measurements = new List<Measurement>();

        public BatchesAveragingFilter(bool allowOnlyValidPoints)
        {
            _allowOnlyValidPoints = allowOnlyValidPoints;
        }

        public IReadOnlyList<DoublePoint> Filter(IReadOnlyList<DoublePoint> measuredPoints, double measurementTime, bool batchFinished)
        {
            _measurements.Add(new Measurement(measurementTime, measuredPoints));
            if (batchFinished)
            {
                // The row count comes from the list just added, and every stored list is indexed
                // with it, so all lists in a batch need at least that many points.
                int rowCount = measuredPoints.Count;
                DoublePoint[] averagedPoints = new DoublePoint[rowCount];
                for (int pointIndex = 0; pointIndex < rowCount; pointIndex++)
                {
                    DoublePoint sum = new DoublePoint(true, 0, 0);
                    int count = 0;
                    bool foundInvalid = false;
                    foreach (Measurement measurement in _measurements)
                    {
                        DoublePoint pt = measurement.Points[pointIndex];
                        if (pt.IsValid)
                        {
                            sum += pt;
                            count++;
                        }
                        else
                        {
                            foundInvalid = true;
                        }
                    }
                    if (_allowOnlyValidPoints & foundInvalid)
                    {
                        averagedPoints[pointIndex] = DoublePoint.Invalid;
                        continue;
                    }
                    // The count includes only valid samples, so with the flag off invalid samples
                    // do not dilute the average; a point with no valid sample at all stays
                    // invalid.
                    averagedPoints[pointIndex] = count > 0 ? sum/count : DoublePoint.Invalid;
                }
                _measurements.Clear();
                return averagedPoints;
            }
            return measuredPoints.Select(item => DoublePoint.Invalid).ToArray();
        }
    }
}
