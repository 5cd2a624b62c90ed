/*
 * Estimates the value at the target time as a weighted mean, where each sample's weight falls off
 * as a Gaussian of its time distance from the target, with width sigma.
 */
using System;
using System.Collections.Generic;

namespace EvraRen.Domain.Computation.Computers
{
    internal class GaussianSmoothingValueFilter : IValueFilter
    {
        private readonly double _sigma;

        public GaussianSmoothingValueFilter(double sigma)
        {
            if (sigma <= 0)
                throw new ArgumentException("sigma must be positive");
            _sigma = sigma;
        }

        public double? Filter(IEnumerable<ValueTimePair> values, double targetTime)
        {
            double valueSum = 0;
            double weightSum = 0;
            foreach (ValueTimePair valueTime in values)
            {
                double timeDiff = targetTime - valueTime.Time;
                double timeDiffWeight = GetTimeDiffWeight(timeDiff);
                valueSum += timeDiffWeight*valueTime.Value;
                weightSum += timeDiffWeight;
            }

            // A weight sum below 0.01 returns null: a lone sample 3 sigma away weighs exp(-4.5),
            // about 0.011, and passes, but one farther out does not.
            if (Math.Abs(weightSum) < 0.01)
                return null;
            return valueSum/weightSum;
        }

        private double GetTimeDiffWeight(double timeDiff)
        {
            return Math.Exp(-(timeDiff*timeDiff)/(2*_sigma*_sigma));
        }
    }
}
