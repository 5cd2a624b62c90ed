/*
 * Fits a polynomial of the configured degree in time by building the Vandermonde matrix of sample
 * times and solving it with the MaNet solver, then evaluates the polynomial at the target time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MaNet;

namespace EvraRen.Domain.Computation.Computers
{
    internal class PolynomFittingValueFilter : IValueFilter
    {
        private readonly uint _degree;

        public PolynomFittingValueFilter(uint degree)
        {
            _degree = degree;
        }

        public double? Filter(IEnumerable<ValueTimePair> values, double targetTime)
        {
            List<ValueTimePair> v = values.ToList();
            // At least degree + 1 samples are required, e.g. three for degree 2; with fewer the
            // coefficients are underdetermined, so null is returned.
            if (v.Count <= _degree)
                return null;
            Matrix a = new Matrix(v.Count, (int) _degree + 1);
            Matrix b = new Matrix(v.Count, 1);
            for (int i = 0; i < v.Count; i++)
            {
                for (int j = 0; j <= _degree; j++)
                {
                    a.Set(i, j, Math.Pow(v[i].Time, j));
                }
                b.Set(i, 0, v[i].Value);
            }

            Matrix p = a.Solve(b);
            double result = 0;
            for (int j = 0; j <= _degree; j++)
            {
                result += Math.Pow(targetTime, j)*p.Get(j, 0);
            }
            return result;
        }
    }
}
