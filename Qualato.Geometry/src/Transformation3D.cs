using System;

namespace Qualato.Geometry
{
	/// <summary>
	/// 4x4 homogeneous matrix in column-vector form: translation sits in column 3, so it applies as
	/// M * (x, y, z, 1).
	/// </summary>
	public class Transformation3D: Matrix<double>
	{
		/// <summary>
		/// The base matrix starts as all zeros; only the factory methods create instances.
		/// </summary>
		private Transformation3D():
			base(4, 4)
		{ }
		
		public static Transformation3D CreateAllZero()
		{
			return new Transformation3D();
		}

		public static Transformation3D CreateIndetity()
		{
			var t = new Transformation3D();

			t.Set(0, 0, 1);
			t.Set(1, 1, 1);
			t.Set(2, 2, 1);
			t.Set(3, 3, 1);

			return t;
		}

		public static Transformation3D CreateTranslation(double tx, double ty, double tz)
		{
			var t = CreateIndetity();

			t.Set(0, 3, tx);
			t.Set(1, 3, ty);
			t.Set(2, 3, tz);

			return t;
		}

		public static Transformation3D CreateScale(double sx, double sy, double sz)
		{
			// Starts from all zeros, so (3, 3) must be set to 1 or the homogeneous coordinate
			// becomes 0.
			var t = new Transformation3D();
			t.Set(0, 0, sx);
			t.Set(1, 1, sy);
			t.Set(2, 2, sz);
			t.Set(3, 3, 1);
			return t;
		}

		public static Transformation3D CreateRotationX(double angleRandians)
		{
			var cos = Math.Cos(angleRandians);
			var sin = Math.Sin(angleRandians);

			var t = new Transformation3D();

			t.Set(0, 0, 1);
			t.Set(1, 1, cos); t.Set(1, 2, -sin);
			t.Set(2, 1, sin); t.Set(2, 2, cos);
			t.Set(3, 3, 1);

			return t;
		}

		public static Transformation3D CreateRotationY(double angleRandians)
		{
			var cos = Math.Cos(angleRandians);
			var sin = Math.Sin(angleRandians);

			var t = new Transformation3D();

			t.Set(0, 0, cos); t.Set(0, 2, sin);
			t.Set(1, 1, 1);
			t.Set(2, 0, -sin); t.Set(2, 2, cos);
			t.Set(3, 3, 1);

			return t;
		}

		public static Transformation3D CreateRotationZ(double angleRandians)
		{
			var cos = Math.Cos(angleRandians);
			var sin = Math.Sin(angleRandians);

			var t = new Transformation3D();

			// CreateRotationZ(pi/2) maps (1, 0, 0) to about (0, 1, 0); cos leaves a tiny residue
			// instead of an exact 0.
			t.Set(0, 0, cos); t.Set(0, 1, -sin);
			t.Set(1, 0, sin); t.Set(1, 1, cos);
			t.Set(2, 2, 1);
			t.Set(3, 3, 1);

			return t;
		}

		public bool IsAffine
		{
			get
			{
				// Tests only the first three bottom-row entries for exact zero; (3, 3) is not
				// inspected.
				return Get(3, 0).Equals(0)
					&& Get(3, 1).Equals(0)
					&& Get(3, 2).Equals(0);
			}
		}
	}
}
