/*
 * Fits a polynomial in time as the unweighted fit does, but scales each equation row by a Gaussian
 * weight of the sample's distance from the mean sample time, so central samples influence the fit
 * more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MaNet;

namespace EvraRen.Domain.Computation.Computers
{
    internal class WeightedPolynomFittingValueFilter : IValueFilter
    {
        private readonly uint _degree;

        public WeightedPolynomFittingValueFilter(uint degree)
        {
            _degree = degree;
        }

        public double? Filter(IEnumerable<ValueTimePair> values, double targetTime)
        {
            List<ValueTimePair> valTimePairs = values.ToList();
            if (valTimePairs.Count <= _degree)
                return null;

            double averageTime = valTimePairs.Average(pair => pair.Time);
            // The farthest sample's distance acts as sigma: times 0, 1 and 2 give a mean of 1 and
            // sigma 1, so the edge samples weigh exp(-0.5), about 0.61, and the centre sample
            // weighs 1.
            double maxDistance = valTimePairs.Max(pair => Math.Abs(pair.Time - averageTime));

            Matrix a = new Matrix(valTimePairs.Count, (int) _degree + 1);
            Matrix b = new Matrix(valTimePairs.Count, 1);
            for (int i = 0; i < valTimePairs.Count; i++)
            {
                // When all samples share one time the distance is zero, so every weight falls back
                // to 1.
                double weight = maxDistance > 0 ? GetWeight(valTimePairs[i].Time - averageTime, maxDistance) : 1.0;
                for (int j = 0; j <= _degree; j++)
                {
                    a.Set(i, j, weight*Math.Pow(valTimePairs[i].Time, j));
                }
                b.Set(i, 0, weight*valTimePairs[i].Value);
            }

            Matrix p = a.Solve(b);
            double result = 0;
            for (int j = 0; j <= _degree; j++)
            {
                result += Math.Pow(targetTime, j)*p.Get(j, 0);
            }
            return result;
        }


        private static double GetWeight(double x, double sigma)
        {
            return Math.Exp(-x*x/(2*sigma*sigma));
        }
    }
}
