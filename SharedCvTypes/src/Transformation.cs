using System;
using System.Drawing;

namespace SharedCvTypes
{
	/// <summary>
	/// Planar perspective transformation (a 3x3 homography whose bottom-right element is 1):
	/// <code>
	/// | Sxx Sxy Tx |
	/// | Syx Syy Ty |
	/// | Px  Py  1  |
	/// </code>
	/// A point (x, y) maps to ((Sxx x + Sxy y + Tx) / w, (Syx x + Syy y + Ty) / w) with
	/// w = Px x + Py y + 1.
	/// </summary>
	public class Transformation
	{
		/// <summary>
		/// The arguments come row by row, element (2,2) left out.
		/// </summary>
		public Transformation(double sxx, double sxy, double tx, double syx, double syy, double ty, double px, double py)
		{
			Sxx = sxx;
			Sxy = sxy;
			Tx = tx;
			Syx = syx;
			Syy = syy;
			Ty = ty;
			Px = px;
			Py = py;
		}

		public double Sxx { get; }
		public double Sxy { get; }
		public double Tx { get; }
		public double Syx { get; }
		public double Syy { get; }
		public double Ty { get; }
		public double Px { get; }
		public double Py { get; }

		/// <summary>
		/// The transformation that moves src onto dst.
		/// </summary>
		public static Transformation CreateTranslation(PointD src, PointD dst)
		{
			return new Transformation(1, 0, dst.X - src.X, 0, 1, dst.Y - src.Y, 0, 0);
		}

		public PointD MapPoint(PointD pt)
		{
			double w = Px * pt.X + Py * pt.Y + 1.0;
			return new PointD((Sxx * pt.X + Sxy * pt.Y + Tx) / w, (Syx * pt.X + Syy * pt.Y + Ty) / w);
		}

		public PointF MapPoint(PointF pt)
		{
			PointD mapped = MapPoint(new PointD(pt.X, pt.Y));
			return new PointF((float)mapped.X, (float)mapped.Y);
		}

		/// <summary>
		/// The inverse mapping, scaled so that its element (2,2) is 1 again.
		/// </summary>
		public Transformation Invert()
		{
			// Adjugate of [a b c; d e f; g h 1].
			double a = Sxx, b = Sxy, c = Tx, d = Syx, e = Syy, f = Ty, g = Px, h = Py;
			double i00 = e - f * h, i01 = c * h - b, i02 = b * f - c * e;
			double i10 = f * g - d, i11 = a - c * g, i12 = c * d - a * f;
			double i20 = d * h - e * g, i21 = b * g - a * h, i22 = a * e - b * d;
			if (Math.Abs(i22) < 1e-300) {
				throw new InvalidOperationException("The transformation cannot be inverted.");
			}
			return new Transformation(i00 / i22, i01 / i22, i02 / i22, i10 / i22, i11 / i22, i12 / i22, i20 / i22, i21 / i22);
		}
	}

	/// <summary>
	/// Rigid or affine 3D transformation held as a 3x4 matrix [R | t] (cv::Matx34d): a point p maps
	/// to R p + t.
	/// </summary>
	public class Transformation3D
	{
		private readonly double[,] m_matrix;

		public Transformation3D(double[,] matrix)
		{
			if (matrix == null) {
				throw new ArgumentNullException(nameof (matrix));
			}
			if (matrix.GetLength(0) != 3 || matrix.GetLength(1) != 4) {
				throw new ArgumentException("A 3x4 matrix is expected.", nameof (matrix));
			}
			m_matrix = (double[,])matrix.Clone();
		}

		public PointD3D MapPoint(PointD3D pt)
		{
			double[,] m = m_matrix;
			return new PointD3D(
				m[0, 0] * pt.X + m[0, 1] * pt.Y + m[0, 2] * pt.Z + m[0, 3],
				m[1, 0] * pt.X + m[1, 1] * pt.Y + m[1, 2] * pt.Z + m[1, 3],
				m[2, 0] * pt.X + m[2, 1] * pt.Y + m[2, 2] * pt.Z + m[2, 3]);
		}

		public Point3F MapPoint(Point3F pt)
		{
			PointD3D mapped = MapPoint(new PointD3D(pt.X, pt.Y, pt.Z));
			return new Point3F((float)mapped.X, (float)mapped.Y, (float)mapped.Z);
		}
	}
}
