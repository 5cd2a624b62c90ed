using System;

namespace Qualato.Geometry
{
	/// <summary>
	/// 3x3 homogeneous matrix: translation sits in column 2, applied as M * (x, y, 1).
	/// </summary>
	public class Transformation2D: Matrix<double>
	{
		private Transformation2D()
			: base(3, 3)
		{ }

		public static Transformation2D CreateAllZero()
		{
			return new Transformation2D();
		}

		public static Transformation2D CreateIdentity()
		{
			var t = new Transformation2D();
			t.Set(0, 0, 1);
			t.Set(1, 1, 1);
			t.Set(2, 2, 1);

			return t;
		}

		public static Transformation2D CreateTranslation(double tx, double ty)
		{
			var t = CreateIdentity();

			t.Set(0, 2, tx); t.Set(1, 2, ty);

			return t;
		}

		public static Transformation2D CreateScale(double sx, double sy)
		{
			// Starts from all zeros, so (2, 2) is set to 1 explicitly.
			var t = new Transformation2D();
			t.Set(0, 0, sx);
			t.Set(1, 1, sy);
			t.Set(2, 2, 1);
			return t;
		}

		public static Transformation2D CreateRotation(double ccwAngleRadians)
		{
			var cos = Math.Cos(ccwAngleRadians);
			var sin = Math.Sin(ccwAngleRadians);

			var t = new Transformation2D();

			// Positive angles turn counterclockwise: 90 degrees sends (1, 0) to about (0, 1).
			t.Set(0, 0, cos); t.Set(0, 1, -sin);
			t.Set(1, 0, sin); t.Set(1, 1, cos);
			t.Set(2, 2, 1);

			return t;
		}

		public bool IsAffine
		{
			get
			{
				// Exact zero test on the first two bottom-row entries only; (2, 2) is not
				// inspected.
				return Get(2, 0).Equals(0) && Get(2, 1).Equals(0);
			}
		}
	}
}
