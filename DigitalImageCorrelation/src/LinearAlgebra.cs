using System;
using MathNet.Numerics.LinearAlgebra;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// The few matrix operations the engine needs, on MathNet.Numerics.
	/// </summary>
	internal static class LinearAlgebra
	{
		/// <summary>
		/// Solves a x = b; null where a is singular.
		/// </summary>
		public static double[] Solve(double[,] a, double[] b)
		{
			if (b.Length == 0) return new double[0];
			var matrix = Matrix<double>.Build.DenseOfArray(a);
			var x = matrix.Solve(Vector<double>.Build.DenseOfArray(b)).ToArray();
			foreach (var value in x)
			{
				if (double.IsNaN(value) || double.IsInfinity(value)) return null;
			}
			return x;
		}

		/// <summary>
		/// Least-squares solution of a x = b (QR); null where the columns of a are dependent.
		/// </summary>
		public static double[] LeastSquares(double[,] a, double[] b)
		{
			var matrix = Matrix<double>.Build.DenseOfArray(a);
			if (matrix.RowCount < matrix.ColumnCount || matrix.Rank() < matrix.ColumnCount) return null;
			var x = matrix.QR().Solve(Vector<double>.Build.DenseOfArray(b)).ToArray();
			foreach (var value in x)
			{
				if (double.IsNaN(value) || double.IsInfinity(value)) return null;
			}
			return x;
		}

		/// <summary>
		/// The 3 x 3 matrix of a transformation (row-major), null for null.
		/// </summary>
		public static double[,] ToMatrix(Transformation t)
		{
			if (t == null) return null;
			return new[,] { { t.Sxx, t.Sxy, t.Tx }, { t.Syx, t.Syy, t.Ty }, { t.Px, t.Py, 1.0 } };
		}

		/// <summary>
		/// The transformation of a 3 x 3 matrix, scaled so its last element is 1; null where it is 0.
		/// </summary>
		public static Transformation ToTransformation(double[,] m)
		{
			double s = m[2, 2];
			if (Math.Abs(s) < 1e-15) return null;
			return new Transformation(m[0, 0] / s, m[0, 1] / s, m[0, 2] / s, m[1, 0] / s, m[1, 1] / s, m[1, 2] / s, m[2, 0] / s, m[2, 1] / s);
		}

		/// <summary>
		/// The transformation that applies first, then second; null where either is null.
		/// </summary>
		public static Transformation Compose(Transformation first, Transformation second)
		{
			if (first == null || second == null) return null;
			var a = ToMatrix(second);
			var b = ToMatrix(first);
			var product = new double[3, 3];
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					for (int k = 0; k < 3; k++) product[i, j] += a[i, k] * b[k, j];
			return ToTransformation(product);
		}

		public static Transformation Invert(Transformation t)
		{
			if (t == null) return null;
			var m = Matrix<double>.Build.DenseOfArray(ToMatrix(t));
			if (Math.Abs(m.Determinant()) < 1e-15) return null;
			return ToTransformation(m.Inverse().ToArray());
		}

		public static Transformation Identity()
		{
			return new Transformation(1, 0, 0, 0, 1, 0, 0, 0);
		}
	}
}
