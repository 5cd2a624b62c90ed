/*
 * Fits a straight line y = A + Bx by least squares: the slope is the covariance of X and Y over
 * the variance of X, and the intercept makes the line pass through the means.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.Regression
{
    // Based on http://mathworld.wolfram.com/LeastSquaresFitting.html
    internal static class LineFitting
    {
        public static DoubleLineEquation FitLine(ICollection<PointF> points)
        {
            if (points == null) throw new System.ArgumentNullException("points");
            // Fewer than two points throws. Points that all share one X give 0/0 for the slope,
            // and the resulting NaN fails the assertion below.
            if (points.Count <= 1) throw new System.ArgumentException("points");

            var A = points.Select(p => (double) p.X).ToArray();
            var B = points.Select(p => (double) p.Y).ToArray();

            var result = new DoubleLineEquation();
            // Covariance and Variance are both plain sums with no division by the count, which
            // cancels in the ratio. Example: (0,1), (1,3), (2,5) give means 1 and 3 and sums 4 and
            // 2, so B = 2 and A = 3 - 2·1 = 1.
            result.B = Covariance(A, B)/Variance(A);
            result.A = B.Average() - result.B*A.Average();
            LegacyContract.Assert(!double.IsNaN(result.A) && !double.IsNaN(result.B));

            return result;
        }

        private static double Covariance(double[] A, double[] B)
        {
            var meanA = A.Average();
            var meanB = B.Average();
            return (from a in A
                    select a - meanA).Zip(from b in B
                                          select b - meanB, (a, b) => a*b).Sum();
        }

        private static double Variance(double[] A)
        {
            var meanA = A.Average();
            return (from a in (from a in A
                               select a - meanA)
                    select a*a).
                Sum();
        }
    }
}
