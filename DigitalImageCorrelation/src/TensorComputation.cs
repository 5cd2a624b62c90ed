using System;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// A strain or deformation tensor in the XY plane: principal values E1 &gt;= E2 with their
	/// directions, and the components in x and y.
	/// </summary>
	public class TensorXY
	{
		public double E1 { get; internal set; }
		public double E2 { get; internal set; }
		public double Exx { get; internal set; }
		public double Eyy { get; internal set; }
		public double Exy { get; internal set; }
		public PointD DirectionE1 { get; internal set; }
		public PointD DirectionE2 { get; internal set; }
	}

	/// <summary>
	/// A tensor of a surface, in the surface's own plane: principal values E1 &gt;= E2 with their
	/// directions (3D, in the plane).
	/// </summary>
	public class TensorSurface
	{
		public double E1 { get; internal set; }
		public double E2 { get; internal set; }
		public PointD3D DirectionE1 { get; internal set; }
		public PointD3D DirectionE2 { get; internal set; }
	}

	/// <summary>
	/// The tensor of a surface expressed in the X, Y, Z axes. E1 &gt;= E2 lie in the surface and
	/// E3 along its normal (no thickness change is measured: 0 for strains, 1 for deformations).
	/// </summary>
	public class TensorXYZ
	{
		public double E1 { get; internal set; }
		public double E2 { get; internal set; }
		public double E3 { get; internal set; }
		public double Exx { get; internal set; }
		public double Eyy { get; internal set; }
		public double Ezz { get; internal set; }
		public double Exy { get; internal set; }
		public double Exz { get; internal set; }
		public double Eyz { get; internal set; }
		public PointD3D DirectionE1 { get; internal set; }
		public PointD3D DirectionE2 { get; internal set; }
		public PointD3D DirectionE3 { get; internal set; }
	}

	/// <summary>
	/// Strain and deformation tensors from a deformation gradient F. Tensors of the reference state
	/// (C = F'F, E = (C - I)/2, Biot U - I, true (Hencky) ln U, (I - C^-1)/2) are given on the
	/// reference axes; those of the current state (B = FF', c = B^-1, Euler-Almansi (I - B^-1)/2)
	/// on the current ones. A null deformation gives a null tensor.
	/// </summary>
	public static class TensorComputation
	{
		public static TensorXY Compute(XYDeformation deformation, TensorType tensorType)
		{
			if (deformation == null) return null;
			bool current;
			var t = Tensor(deformation.Gradient, tensorType, out current);
			double e1, e2;
			double[] v1, v2;
			Eigen(t, out e1, out e2, out v1, out v2);
			return new TensorXY
			{
				E1 = e1, E2 = e2, Exx = t[0, 0], Eyy = t[1, 1], Exy = t[0, 1],
				DirectionE1 = new PointD(v1[0], v1[1]),
				DirectionE2 = new PointD(v2[0], v2[1])
			};
		}

		public static TensorSurface Compute(SurfaceDeformation deformation, TensorType tensorType)
		{
			if (deformation == null) return null;
			bool current;
			var t = Tensor(deformation.PlaneGradient, tensorType, out current);
			Vector3 a1, a2, normal;
			Axes(deformation, current, out a1, out a2, out normal);
			double e1, e2;
			double[] v1, v2;
			Eigen(t, out e1, out e2, out v1, out v2);
			return new TensorSurface
			{
				E1 = e1, E2 = e2,
				DirectionE1 = ToPoint(a1 * v1[0] + a2 * v1[1]),
				DirectionE2 = ToPoint(a1 * v2[0] + a2 * v2[1])
			};
		}

		public static TensorXYZ ComputeInXYZ(SurfaceDeformation deformation, TensorType tensorType)
		{
			if (deformation == null) return null;
			bool current;
			var t = Tensor(deformation.PlaneGradient, tensorType, out current);
			Vector3 a1, a2, normal;
			Axes(deformation, current, out a1, out a2, out normal);
			double e3 = IsDeformation(tensorType) ? 1 : 0;

			// T3 = P T P' + e3 n n', with P the two plane axes as columns.
			var p = new[] { new[] { a1.X, a2.X }, new[] { a1.Y, a2.Y }, new[] { a1.Z, a2.Z } };
			var n = new[] { normal.X, normal.Y, normal.Z };
			var t3 = new double[3, 3];
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
				{
					double sum = e3 * n[i] * n[j];
					for (int a = 0; a < 2; a++)
						for (int b = 0; b < 2; b++) sum += p[i][a] * t[a, b] * p[j][b];
					t3[i, j] = sum;
				}

			double e1, e2;
			double[] v1, v2;
			Eigen(t, out e1, out e2, out v1, out v2);
			return new TensorXYZ
			{
				E1 = e1, E2 = e2, E3 = e3,
				Exx = t3[0, 0], Eyy = t3[1, 1], Ezz = t3[2, 2],
				Exy = t3[0, 1], Exz = t3[0, 2], Eyz = t3[1, 2],
				DirectionE1 = ToPoint(a1 * v1[0] + a2 * v1[1]),
				DirectionE2 = ToPoint(a1 * v2[0] + a2 * v2[1]),
				DirectionE3 = ToPoint(normal)
			};
		}

		static bool IsDeformation(TensorType tensorType)
		{
			return tensorType == TensorType.RightCauchyGreenDeformation_C ||
				tensorType == TensorType.LeftCauchyGreenDeformation_B ||
				tensorType == TensorType.CauchyFingerDeformation_c;
		}

		static void Axes(SurfaceDeformation deformation, bool current, out Vector3 a1, out Vector3 a2, out Vector3 normal)
		{
			a1 = current ? deformation.CurrentE1 : deformation.ReferenceE1;
			a2 = current ? deformation.CurrentE2 : deformation.ReferenceE2;
			normal = current ? deformation.CurrentNormal : deformation.ReferenceNormal;
		}

		static PointD3D ToPoint(Vector3 v)
		{
			return new PointD3D(v.X, v.Y, v.Z);
		}

		/// <summary>
		/// The 2 x 2 tensor of the type from the in-plane gradient; current tells whether it lies on
		/// the current axes.
		/// </summary>
		static double[,] Tensor(double[,] f, TensorType tensorType, out bool current)
		{
			var ft = new[,] { { f[0, 0], f[1, 0] }, { f[0, 1], f[1, 1] } };
			var c = Multiply(ft, f);
			var b = Multiply(f, ft);
			current = false;
			switch (tensorType)
			{
				case TensorType.RightCauchyGreenDeformation_C:
					return c;
				case TensorType.LeftCauchyGreenDeformation_B:
					current = true;
					return b;
				case TensorType.CauchyFingerDeformation_c:
					current = true;
					return Function(b, x => 1 / x);
				case TensorType.LagrangianFiniteStrain_E:
					return Function(c, x => (x - 1) / 2);
				case TensorType.EulerianAlmansiFiniteStrain_e:
					current = true;
					return Function(b, x => (1 - 1 / x) / 2);
				case TensorType.BiotStrain:
					return Function(c, x => Math.Sqrt(x) - 1);
				case TensorType.TrueStrain:
					return Function(c, x => Math.Log(x) / 2);
				case TensorType.AlmansiStrain:
					return Function(c, x => (1 - 1 / x) / 2);
				default:
					throw new DicException("Unknown tensor type " + tensorType + ".");
			}
		}

		static double[,] Multiply(double[,] a, double[,] b)
		{
			var r = new double[2, 2];
			for (int i = 0; i < 2; i++)
				for (int j = 0; j < 2; j++) r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j];
			return r;
		}

		/// <summary>
		/// f applied to a symmetric 2 x 2 matrix through its eigenvalues.
		/// </summary>
		static double[,] Function(double[,] m, Func<double, double> f)
		{
			double l1, l2;
			double[] v1, v2;
			Eigen(m, out l1, out l2, out v1, out v2);
			double f1 = f(l1), f2 = f(l2);
			var r = new double[2, 2];
			for (int i = 0; i < 2; i++)
				for (int j = 0; j < 2; j++) r[i, j] = f1 * v1[i] * v1[j] + f2 * v2[i] * v2[j];
			return r;
		}

		/// <summary>
		/// Eigenvalues l1 &gt;= l2 of a symmetric 2 x 2 matrix and unit eigenvectors, the first with
		/// x &gt;= 0.
		/// </summary>
		static void Eigen(double[,] m, out double l1, out double l2, out double[] v1, out double[] v2)
		{
			double a = m[0, 0], b = (m[0, 1] + m[1, 0]) / 2, c = m[1, 1];
			double mean = (a + c) / 2, radius = Math.Sqrt((a - c) * (a - c) / 4 + b * b);
			l1 = mean + radius;
			l2 = mean - radius;
			double angle = Math.Atan2(2 * b, a - c) / 2;
			v1 = new[] { Math.Cos(angle), Math.Sin(angle) };
			v2 = new[] { -Math.Sin(angle), Math.Cos(angle) };
		}
	}
}
