/*
 * Checks PolynomFitter by fitting noisy samples of a random polynomial and comparing the fitted
 * values with the samples. Each case draws coefficients from a seeded Random and samples X in [-5,
 * 5). Y is the polynomial value, or its reciprocal when inverse, plus uniform noise.
 */
using System;
using System.Linq;
using NUnit.Framework;

namespace EvraRen.Domain.DataTypes.Regression.Tests
{
   [TestFixture]
   public class PolynomFitterTests
   {
      #region Public methods

      [TestCase(1, false, 10, 11, 0)]
      [TestCase(2, false, 20, 12, 0.1)]
      [TestCase(3, false, 30, 13, 0.1)]
      [TestCase(1, false, 20, 14, 0.2)]
      [TestCase(2, true, 30, 15, 0)]
      [TestCase(3, true, 40, 16, 0)]
      [TestCase(1, true, 50, 17, 0)]
      [TestCase(2, false, 40, 18, 0.1)]
      [TestCase(2, true, 60, 19, 0)]
      public void FitTest(int order, bool isInverse, int dataCount, int randomSeed, double noise)
      {
         var rng = new Random(randomSeed);
         // Each coefficient lies in [-0.5, 0.5) and the constant term comes first, matching
         // FitPoly's ordering.
         double[] coeffs = Enumerable.Repeat(0, order + 1).Select(a => rng.NextDouble() - .5).ToArray();

         Func<double, double> getY = x =>
                                    {
                                       double ret = 0;
                                       for (int i = 0; i < coeffs.Length; i++)
                                       {
                                          ret += coeffs[i] * Math.Pow(x, i);
                                       }

                                       // Noise lies in [-noise/2, noise/2), so a case with noise
                                       // 0.1 shifts Y by at most 0.05.
                                       return (isInverse ? 1 / ret : ret) + (rng.NextDouble() - .5) * noise;
                                    };

         // X values and noise come from the same rng in turn, so a seed fixes the whole data set.
         RegressionPoint[] points = Enumerable.Repeat(0, dataCount)
                                          .Select(a => rng.NextDouble() * 10 - 5)
                                          .Select(x => new RegressionPoint { X = x, Y = getY(x) })
                                          .ToArray();

         var fitter = new PolynomFitter(order, isInverse);

         Func<double, double> p = fitter.Fit(points);

         Assert.IsNotNull(p);
         foreach (RegressionPoint point in points)
         {
            // The tolerance is 0.0001 plus the full noise amplitude, twice the largest noise added
            // to any point.
            Assert.AreEqual(point.Y, p(point.X), 0.0001 + noise);
         }
      }

      #endregion
   }
}
