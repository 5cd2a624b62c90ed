using System;
using System.Linq;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// Estimates how a rigid plane carrying the reference points moved in the image (a perspective
	/// transformation from four points on, a rotation and shift from two, a shift from one) and maps
	/// points back through that move.
	/// </summary>
	public class RigidPerspectiveMapper : IDisposable
	{
		PointD[] m_reference = new PointD[0];
		Transformation m_inverse;

		/// <summary>
		/// The move of the reference points into their current positions.
		/// </summary>
		public Transformation TransformMatrix { get; private set; }

		public void SetReferencePoints(PointD[] referencePoints)
		{
			if (referencePoints == null) throw new ArgumentNullException("referencePoints");
			m_reference = (PointD[])referencePoints.Clone();
		}

		/// <summary>
		/// Takes the current positions of the reference points (valid flags tell which to use) and
		/// computes the move.
		/// </summary>
		public void SetTransformedPointsAndCalculate(PointD[] transformedPoints, bool[] validFlags)
		{
			if (transformedPoints == null) throw new ArgumentNullException("transformedPoints");
			if (transformedPoints.Length != m_reference.Length) throw new DicException("There must be one point for each reference point.");
			var used = Enumerable.Range(0, m_reference.Length).Where(i => validFlags == null || (i < validFlags.Length && validFlags[i])).ToArray();
			if (used.Length == 0) throw new DicException("No valid point to compute the move from.");
			var from = used.Select(i => m_reference[i]).ToArray();
			var to = used.Select(i => transformedPoints[i]).ToArray();

			var move = from.Length >= 4 ? Homography(from, to) : null;
			if (move == null) move = Rigid(from, to);
			TransformMatrix = move;
			m_inverse = LinearAlgebra.Invert(move);
		}

		/// <summary>
		/// The points brought back through the move (where they would be had the plane not moved).
		/// </summary>
		public PointD[] MapPoints(PointD[] points)
		{
			if (points == null) throw new ArgumentNullException("points");
			if (m_inverse == null) throw new DicException("No move has been computed.");
			return points.Select(p => m_inverse.MapPoint(p)).ToArray();
		}

		static Transformation Rigid(PointD[] from, PointD[] to)
		{
			double fx = from.Average(p => p.X), fy = from.Average(p => p.Y);
			double tx = to.Average(p => p.X), ty = to.Average(p => p.Y);
			double dot = 0, cross = 0;
			for (int i = 0; i < from.Length; i++)
			{
				double ax = from[i].X - fx, ay = from[i].Y - fy, bx = to[i].X - tx, by = to[i].Y - ty;
				dot += ax * bx + ay * by;
				cross += ax * by - ay * bx;
			}
			double angle = from.Length > 1 && (dot != 0 || cross != 0) ? Math.Atan2(cross, dot) : 0;
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			return new Transformation(cos, -sin, tx - (cos * fx - sin * fy), sin, cos, ty - (sin * fx + cos * fy), 0, 0);
		}

		/// <summary>
		/// Least-squares perspective transformation (eight unknowns); null where the points do not
		/// determine one.
		/// </summary>
		static Transformation Homography(PointD[] from, PointD[] to)
		{
			int n = from.Length;
			var a = new double[2 * n, 8];
			var b = new double[2 * n];
			for (int i = 0; i < n; i++)
			{
				double x = from[i].X, y = from[i].Y, u = to[i].X, v = to[i].Y;
				a[2 * i, 0] = x; a[2 * i, 1] = y; a[2 * i, 2] = 1; a[2 * i, 6] = -u * x; a[2 * i, 7] = -u * y;
				b[2 * i] = u;
				a[2 * i + 1, 3] = x; a[2 * i + 1, 4] = y; a[2 * i + 1, 5] = 1; a[2 * i + 1, 6] = -v * x; a[2 * i + 1, 7] = -v * y;
				b[2 * i + 1] = v;
			}
			var h = LinearAlgebra.LeastSquares(a, b);
			if (h == null) return null;
			return new Transformation(h[0], h[1], h[2], h[3], h[4], h[5], h[6], h[7]);
		}

		public void Dispose()
		{
		}
	}
}
