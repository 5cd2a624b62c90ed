using System;
using System.Collections.Generic;
using MaNet;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.Regression
{
   /// <summary>
   /// An algorithm used to estimate polynomial coefficients given the <see cref="RegressionPoint">data points</see>.
   /// </summary>
   public class PolynomFitter : IRegressionAnalyzer
   {
      #region Fields

      /// <summary>
      /// Determines if we want inverse fit.
      /// </summary>
      private readonly bool _isInverse;

      /// <summary>
      /// The order of the polynom this fitter is configured to find.
      /// </summary>
      private readonly int _order;

      #endregion

      #region Constructor

      /// <summary>
      /// Constructs <see cref="PolynomFitter"/> configured to find polynoms with <paramref name="order"/>.
      /// </summary>
      /// <param name="order">The order of the polynom this fitter is configured to find.</param>
      /// <param name="isInverse">Determines if we want inverse fit.</param>
      public PolynomFitter(int order, bool isInverse)
      {   
         // Order 0 is rejected, so every fitted polynomial has at least a linear term.
         LegacyContract.Requires<ArgumentException>(order > 0);
         _order = order;
         _isInverse = isInverse;
      }

      #endregion

      #region Properties

      /// <summary>
      /// Gets the order of the polynom desired.
      /// </summary>
      public int Order
      {
         get { return _order; }
      }

      /// <summary>
      /// Gets a value indicating whether model output is inverse.
      /// </summary>
      public bool IsInverse
      {
         get { return _isInverse; }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Estimates a polynomial reflecting the trend in the given set of data and uses it to extrapolate the values for unknown points.
      /// If it fails, returns null.
      /// </summary>
      /// <param name="data">The data to estimate from.</param>
      /// <returns>New function object, estimating the y (strain) value given x (position) (or null if there's not enough data to estimate function).</returns>
      public Func<double, double> Fit(ICollection<RegressionPoint> data)
      {
         LegacyContract.Requires<ArgumentNullException>(data != null, "data");

         double[] poly = FitPoly(data);
         if (poly == null)
         {
            return null;
         }

         // The powers are built up one by one, in the same lowest-first order as the coefficients
         // returned by FitPoly.
         return x =>
         {
            double p = 0;
            double power = 1;

            foreach (double coef in poly)
            {
               p += power * coef;
               power *= x;
            }

            if (!IsInverse)
            {
               return p;
            }

            // Where the fitted polynomial is zero this returns infinity.
            return 1 / p;
         };
      }

      /// <summary>
      /// Estimates the coefficients of a polynomial reflecting the trend in the given set of data.
      /// If there is not enough data, returns null.
      /// </summary>
      /// <param name="data">The data to estimate from.</param>
      /// <returns>The polynomial coefficients, starting with the constant term (or null if there's not enough data).</returns>
      public double[] FitPoly(ICollection<RegressionPoint> data)
      {
         if (data == null)
         {
            throw new ArgumentNullException("data");
         }

         // If the data is in incorrect shape, return no result.
         if (data.Count < Order + 1)
         {
            return null;
         }

         // Row i is the Vandermonde row [1, x, x^2, ...]. With more points than coefficients,
         // Solve is relied on to give the least squares solution.
         var a = new Matrix(data.Count, Order + 1);
         var b = new Matrix(data.Count);

         int index = -1;
         foreach (RegressionPoint point in data)
         {
            index++;
            for (int j = 0; j <= Order; j++)
            {
               a.Array[index][j] = Math.Pow(point.X, j);
            }

            // The inverse mode fits 1/y, so a Y of zero yields infinity in the system.
            b.Array[index][0] = IsInverse ? 1.0 / point.Y : point.Y;
         }

         Matrix result = a.Solve(b);

         var ret = new double[Order + 1];
         for (int j = 0; j <= Order; j++)
         {
            ret[j] = result.Array[j][0];
         }

         return ret;
      }


      #endregion
   }
}
