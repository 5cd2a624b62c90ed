using System;
using MathNet.Numerics.LinearAlgebra;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// A 3D vector for the engine's geometry.
	/// </summary>
	internal struct Vector3
	{
		public readonly double X;
		public readonly double Y;
		public readonly double Z;

		public Vector3(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double Length
		{
			get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
		}

		public Vector3 Normalized()
		{
			double length = Length;
			return length < 1e-300 ? this : this * (1 / length);
		}

		public double Dot(Vector3 other)
		{
			return X * other.X + Y * other.Y + Z * other.Z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 operator *(Vector3 a, double s)
		{
			return new Vector3(a.X * s, a.Y * s, a.Z * s);
		}

		/// <summary>
		/// The plane through points around the origin (least squares): an orthonormal basis E1, E2
		/// with E1 as close to the x axis as the plane allows and E1 x E2 pointing to +z where it can;
		/// false where the points lie on a line.
		/// </summary>
		public static bool FitPlane(Vector3[] centred, out Vector3 e1, out Vector3 e2)
		{
			e1 = e2 = default(Vector3);
			var covariance = Matrix<double>.Build.Dense(3, 3);
			foreach (var p in centred)
			{
				var v = new[] { p.X, p.Y, p.Z };
				for (int i = 0; i < 3; i++)
					for (int j = 0; j < 3; j++) covariance[i, j] += v[i] * v[j];
			}
			var evd = covariance.Evd(Symmetricity.Symmetric);
			var values = evd.EigenValues;
			// Eigenvalues come in ascending order: the smallest is the normal direction.
			if (values[1].Real <= 1e-12 * Math.Max(values[2].Real, 1e-300)) return false;
			var vectors = evd.EigenVectors;
			var normal = new Vector3(vectors[0, 0], vectors[1, 0], vectors[2, 0]).Normalized();
			if (normal.Z < 0 || (Math.Abs(normal.Z) < 1e-12 && normal.Y < 0)) normal = normal * -1;

			var axis = new Vector3(1, 0, 0);
			if (Math.Abs(normal.Dot(axis)) > 0.9) axis = new Vector3(0, 1, 0);
			e1 = (axis - normal * normal.Dot(axis)).Normalized();
			e2 = Cross(normal, e1);
			return true;
		}
	}
}
