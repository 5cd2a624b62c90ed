using System;
using System.Collections.Generic;
using MaNet;
using EvraRen.Utilities.Contracts;
using SharedCvTypes;

namespace EvraRen.Domain.Computation
{
    /// <summary>
    /// Resampling for irregular time series to evenly spaced data. Performs interpolation as defined by user.
    /// </summary>
    public static class UnificationResampler
    {
        public enum Interpolation
        {
            Nearest,
            Linear,
            Cubic,
            /// <summary>The parabola through three points (023's vibrography resamples with it).</summary>
            Quadratic
        }

        public static double[] Resample(
            PointD[] dataset,
            Interpolation interpolation,
            double sampling,
            double start, double end
        )
        {
            if (dataset == null) throw new ArgumentNullException("dataset");

            // preconditions
            LegacyContract.Requires<ArgumentException>(dataset.Length > 3); // resampling while interpolation is based on 3 points
            // Time steps run from start to end inclusive; a sampling of 0 would never advance the
            // loop.
            LegacyContract.Requires<ArgumentException>(sampling > 0);
            LegacyContract.Requires<ArgumentException>(start <= end);

            // set up
            var resampled = new List<double>();
            // Cubic interpolation fits four points, quadratic three, while nearest and linear use two.
            var interpolPts = new PointD[interpolation == Interpolation.Cubic ? 4 : interpolation == Interpolation.Quadratic ? 3 : 2];

            int i = 0;
            // Floating-point accumulation of x can drift, so the last step at exactly end may be
            // dropped.
            for (double x = start; x <= end; x += sampling) // go through time steps
            {
                // find the one
                while (i < dataset.Length - 1 && dataset[i + 1].X <= x)
                    ++i;

                // move back to center the interpolation points around measurement yi
                var indInterpolPoints = i - interpolPts.Length / 2 + 1;
                // Near either end the window is clamped inside the data, and the fit then
                // extrapolates.
                if (indInterpolPoints < 0)
                    indInterpolPoints = 0;
                if (indInterpolPoints > dataset.Length - interpolPts.Length)
                    indInterpolPoints = dataset.Length - interpolPts.Length;

                for (int iip = 0; iip < interpolPts.Length; ++iip)
                    interpolPts[iip] = dataset[indInterpolPoints + iip];
                
                resampled.Add(Interpolate(interpolPts, x, interpolation));
            }

            return resampled.ToArray();
        }

        static double Interpolate(PointD[] points, double x, Interpolation interpolation)
        {
            switch (interpolation)
            {
                case Interpolation.Nearest:
                    {
                        // On a tie the second point wins.
                        if (Math.Abs(x - points[0].X) < Math.Abs(points[1].X - x))
                            return points[0].Y;
                        return points[1].Y;
                    }
                case Interpolation.Linear:
                case Interpolation.Cubic:
                case Interpolation.Quadratic:
                    {
                        return InterpolatePoly(points, x);
                    }
            }
            throw new ArgumentException("interpolation");
        }

        /// <summary>
        /// Solves the Vandermonde system for a polynomial through all points and evaluates it at x.
        /// </summary>
        static double InterpolatePoly(PointD[] points, double x)
        {
            int count = points.Length;

            // scale domain to prevent numerical rounding (shift to 0, invert width of neighbouring points)
            double x0 = points[0].X;
            // The first two x values must differ, or w becomes infinite.
            double w = 1.0 / (points[1].X - x0);
            Func<double, double> toScaled = (xval => ((xval - x0) * w));

            // Ax=B M*points = betas -> points = M^(-1) * betas
            // M_ij = xnorm_i^j, j=0...n, i={p1, p2, ..., pn}, 
            // betas_i = points_y_i, 
            // xnorm_i = (points_x_i - points_x_1)//(points_x_2 - points_x_1), 
            // x = points_x_i
            Matrix points_M = new Matrix(count, count);
            Matrix betas = new Matrix(count, 1);
            for (int i = 0; i < count; ++i)
            {
                for (int j = 0; j < count; ++j)
                    points_M.Array[i][j] = Math.Pow(toScaled(points[i].X), j);
                betas.Array[i][0] = points[i].Y;
            }
            Matrix a = points_M.Solve(betas);

            // evaluate polynomial data at given point x
            double yNaive = 0.0;
            for (int ia = 0; ia < count; ++ia)
                yNaive += a.Array[ia][0] * Math.Pow(toScaled(x), ia);
            return yNaive;
        }
    }
}
