/*
 * Computes the plain arithmetic mean of the supplied values; neither the sample times nor the
 * target time affect the result.
 */
using System.Collections.Generic;

namespace EvraRen.Domain.Computation.Computers
{
    internal class AveragingValueFilter : IValueFilter
    {
        public double? Filter(IEnumerable<ValueTimePair> values, double targetTime)
        {
            double valueSum = 0;
            int valueCount = 0;
            foreach (ValueTimePair valueTime in values)
            {
                valueSum += valueTime.Value;
                valueCount++;
            }
            // An empty sequence yields null rather than a 0/0 division.
            if (valueCount == 0)
                return null;
            return valueSum / valueCount;
        }
    }
}
