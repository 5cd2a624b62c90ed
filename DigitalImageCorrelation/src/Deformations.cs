using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// How deformations are computed on a triangulated point set: the deformation of a point is
	/// fitted to the point and its neighbours up to this many triangle edges away.
	/// </summary>
	[Serializable]
	[DataContract]
	public class DeformationComputationParams
	{
		public DeformationComputationParams()
		{
			UsedNeighbors = 1;
		}

		[DataMember]
		public int UsedNeighbors { get; set; }

		public DeformationComputationParams Clone()
		{
			return (DeformationComputationParams)MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			var other = obj as DeformationComputationParams;
			return other != null && other.UsedNeighbors == UsedNeighbors;
		}

		public override int GetHashCode()
		{
			return UsedNeighbors;
		}

		public override string ToString()
		{
			return String.Empty;
		}
	}

	public partial class XYDeformation
	{
		/// <summary>
		/// Deformation gradient in the XY plane: current (x, y) per reference (x, y), about the
		/// centres of the points it was fitted to.
		/// </summary>
		internal readonly double[,] Gradient;
		internal readonly PointD3D ReferenceCentre;
		internal readonly PointD3D CurrentCentre;

		internal XYDeformation(double[,] gradient, PointD3D referenceCentre, PointD3D currentCentre)
		{
			Gradient = gradient;
			ReferenceCentre = referenceCentre;
			CurrentCentre = currentCentre;
		}

		/// <summary>
		/// Where a reference point lies now; its z moves by the mean z displacement.
		/// </summary>
		public Point3F MapPoint(Point3F point)
		{
			double dx = point.X - ReferenceCentre.X, dy = point.Y - ReferenceCentre.Y;
			return new Point3F(
				(float)(CurrentCentre.X + Gradient[0, 0] * dx + Gradient[0, 1] * dy),
				(float)(CurrentCentre.Y + Gradient[1, 0] * dx + Gradient[1, 1] * dy),
				(float)(point.Z + CurrentCentre.Z - ReferenceCentre.Z));
		}
	}

	public partial class SurfaceDeformation
	{
		/// <summary>
		/// Deformation of a surface: the plane fitted to the reference points (basis E1, E2, normal
		/// N) and the current 3D tangent vectors per reference in-plane coordinate (3 x 2).
		/// </summary>
		internal readonly double[,] Gradient;
		internal readonly Vector3 ReferenceCentre;
		internal readonly Vector3 CurrentCentre;
		internal readonly Vector3 ReferenceE1;
		internal readonly Vector3 ReferenceE2;
		internal readonly Vector3 ReferenceNormal;
		internal readonly Vector3 CurrentE1;
		internal readonly Vector3 CurrentE2;
		internal readonly Vector3 CurrentNormal;

		internal SurfaceDeformation(double[,] gradient, Vector3 referenceCentre, Vector3 currentCentre,
			Vector3 referenceE1, Vector3 referenceE2)
		{
			Gradient = gradient;
			ReferenceCentre = referenceCentre;
			CurrentCentre = currentCentre;
			ReferenceE1 = referenceE1;
			ReferenceE2 = referenceE2;
			ReferenceNormal = Vector3.Cross(referenceE1, referenceE2);
			var f1 = new Vector3(gradient[0, 0], gradient[1, 0], gradient[2, 0]);
			var f2 = new Vector3(gradient[0, 1], gradient[1, 1], gradient[2, 1]);
			CurrentE1 = f1.Normalized();
			CurrentNormal = Vector3.Cross(f1, f2).Normalized();
			CurrentE2 = Vector3.Cross(CurrentNormal, CurrentE1);
		}

		/// <summary>
		/// The in-plane deformation gradient, from the reference plane basis to the current one.
		/// </summary>
		internal double[,] PlaneGradient
		{
			get
			{
				var f = new double[2, 2];
				for (int j = 0; j < 2; j++)
				{
					var column = new Vector3(Gradient[0, j], Gradient[1, j], Gradient[2, j]);
					f[0, j] = column.Dot(CurrentE1);
					f[1, j] = column.Dot(CurrentE2);
				}
				return f;
			}
		}

		/// <summary>
		/// Where a reference point lies now; its distance from the reference plane is kept along
		/// the current normal.
		/// </summary>
		public Point3F MapPoint(Point3F point)
		{
			var d = new Vector3(point.X, point.Y, point.Z) - ReferenceCentre;
			double a = d.Dot(ReferenceE1), b = d.Dot(ReferenceE2), h = d.Dot(ReferenceNormal);
			var mapped = CurrentCentre + new Vector3(
				Gradient[0, 0] * a + Gradient[0, 1] * b,
				Gradient[1, 0] * a + Gradient[1, 1] * b,
				Gradient[2, 0] * a + Gradient[2, 1] * b) + CurrentNormal * h;
			return new Point3F((float)mapped.X, (float)mapped.Y, (float)mapped.Z);
		}
	}

	/// <summary>
	/// Fits the deformation that carries reference points onto their current positions.
	/// </summary>
	public static class DeformationComputer
	{
		/// <summary>
		/// The affine deformation in the XY plane (least squares; with two points a rotation and a
		/// uniform scale, with one a translation).
		/// </summary>
		public static XYDeformation ComputeInXY(PointD3D[] referencePoints, PointD3D[] currentPoints, DeformationComputationParams parameters)
		{
			CheckPoints(referencePoints, currentPoints, 1);
			var deformation = FitXY(referencePoints, currentPoints);
			if (deformation == null) throw new DicException("The points do not determine a deformation.");
			return deformation;
		}

		/// <summary>
		/// The deformation of the surface the reference points lie on (at least three points not on
		/// a line).
		/// </summary>
		public static SurfaceDeformation ComputeInSurface(PointD3D[] referencePoints, PointD3D[] currentPoints, DeformationComputationParams parameters)
		{
			CheckPoints(referencePoints, currentPoints, 3);
			var deformation = FitSurface(referencePoints, currentPoints);
			if (deformation == null) throw new DicException("The points do not determine a surface deformation.");
			return deformation;
		}

		static void CheckPoints(PointD3D[] referencePoints, PointD3D[] currentPoints, int minimum)
		{
			if (referencePoints == null) throw new ArgumentNullException("referencePoints");
			if (currentPoints == null) throw new ArgumentNullException("currentPoints");
			if (referencePoints.Length != currentPoints.Length) throw new DicException("There must be one current point for each reference point.");
			if (referencePoints.Length < minimum) throw new DicException(String.Format("At least {0} points are needed.", minimum));
		}

		internal static XYDeformation FitXY(IList<PointD3D> reference, IList<PointD3D> current)
		{
			int n = reference.Count;
			var r0 = Centre(reference);
			var c0 = Centre(current);
			var f = new double[2, 2];
			if (n >= 3)
			{
				var a = new double[n, 2];
				var bx = new double[n];
				var by = new double[n];
				for (int i = 0; i < n; i++)
				{
					a[i, 0] = reference[i].X - r0.X;
					a[i, 1] = reference[i].Y - r0.Y;
					bx[i] = current[i].X - c0.X;
					by[i] = current[i].Y - c0.Y;
				}
				var rowX = LinearAlgebra.LeastSquares(a, bx);
				var rowY = LinearAlgebra.LeastSquares(a, by);
				if (rowX == null || rowY == null) return null;
				f[0, 0] = rowX[0]; f[0, 1] = rowX[1];
				f[1, 0] = rowY[0]; f[1, 1] = rowY[1];
			}
			else if (n == 2)
			{
				// Rotation and uniform scale from the one segment.
				double rx = reference[1].X - reference[0].X, ry = reference[1].Y - reference[0].Y;
				double cx = current[1].X - current[0].X, cy = current[1].Y - current[0].Y;
				double length2 = rx * rx + ry * ry;
				if (length2 < 1e-24) return null;
				double cos = (rx * cx + ry * cy) / length2, sin = (rx * cy - ry * cx) / length2;
				f[0, 0] = cos; f[0, 1] = -sin;
				f[1, 0] = sin; f[1, 1] = cos;
			}
			else
			{
				f[0, 0] = f[1, 1] = 1;
			}
			return new XYDeformation(f, r0, c0);
		}

		internal static SurfaceDeformation FitSurface(IList<PointD3D> reference, IList<PointD3D> current)
		{
			int n = reference.Count;
			if (n < 3) return null;
			var r0 = Centre(reference);
			var c0 = Centre(current);
			var rc = new Vector3(r0.X, r0.Y, r0.Z);
			var cc = new Vector3(c0.X, c0.Y, c0.Z);

			Vector3 e1, e2;
			if (!Vector3.FitPlane(reference.Select(p => new Vector3(p.X, p.Y, p.Z) - rc).ToArray(), out e1, out e2)) return null;

			var a = new double[n, 2];
			var b = new double[3][];
			for (int k = 0; k < 3; k++) b[k] = new double[n];
			for (int i = 0; i < n; i++)
			{
				var d = new Vector3(reference[i].X, reference[i].Y, reference[i].Z) - rc;
				a[i, 0] = d.Dot(e1);
				a[i, 1] = d.Dot(e2);
				b[0][i] = current[i].X - c0.X;
				b[1][i] = current[i].Y - c0.Y;
				b[2][i] = current[i].Z - c0.Z;
			}
			var f = new double[3, 2];
			for (int k = 0; k < 3; k++)
			{
				var row = LinearAlgebra.LeastSquares(a, b[k]);
				if (row == null) return null;
				f[k, 0] = row[0];
				f[k, 1] = row[1];
			}
			if (Vector3.Cross(new Vector3(f[0, 0], f[1, 0], f[2, 0]), new Vector3(f[0, 1], f[1, 1], f[2, 1])).Length < 1e-12) return null;
			return new SurfaceDeformation(f, rc, cc, e1, e2);
		}

		static PointD3D Centre(IList<PointD3D> points)
		{
			double x = 0, y = 0, z = 0;
			foreach (var p in points)
			{
				x += p.X; y += p.Y; z += p.Z;
			}
			int n = Math.Max(points.Count, 1);
			return new PointD3D(x / n, y / n, z / n);
		}
	}

	public static class DeformationAnalyzer
	{
		/// <summary>
		/// The rotation in the XY plane (radians, counter-clockwise from x to y) of the rotation
		/// part of the deformation.
		/// </summary>
		public static double ComputeSurfaceRotation(XYDeformation deformation)
		{
			if (deformation == null) throw new ArgumentNullException("deformation");
			var f = deformation.Gradient;
			return Math.Atan2(f[1, 0] - f[0, 1], f[0, 0] + f[1, 1]);
		}
	}

	public partial class DeformationRecomputer
	{
		PointD3D?[] m_reference;
		int[][] m_neighbourhoods;

		DeformationRecomputer(PointD3D?[] reference, IEnumerable<Vec3I> triangles, DeformationComputationParams parameters)
		{
			m_reference = reference;
			var adjacency = Mesh.Adjacency(reference.Length, triangles);
			int rings = Math.Max(1, parameters == null ? 1 : parameters.UsedNeighbors);
			m_neighbourhoods = new int[reference.Length][];
			for (int i = 0; i < reference.Length; i++)
			{
				m_neighbourhoods[i] = adjacency[i].Count == 0 ? new int[0] : Mesh.Rings(adjacency, i, rings);
			}
		}

		/// <summary>
		/// A recomputer for the reference points and their triangles.
		/// </summary>
		public static DeformationRecomputer Create(OrderedNullablePoints3D referencePoints, DeformationComputationParams parameters)
		{
			if (referencePoints == null) throw new ArgumentNullException("referencePoints");
			return new DeformationRecomputer(referencePoints.Points.ToArray(), referencePoints.Triangles, parameters);
		}

		/// <summary>
		/// One deformation in the XY plane for each point, fitted to its neighbourhood; null where
		/// the point or too many neighbours are missing.
		/// </summary>
		public XYDeformation[] RecomputeDeformationsInXY(PointD3D?[] currentPoints)
		{
			return Recompute(currentPoints, (reference, current) => reference.Count >= 3 ? DeformationComputer.FitXY(reference, current) : null);
		}

		/// <summary>
		/// One surface deformation for each point, fitted to its neighbourhood; null where the point
		/// or too many neighbours are missing.
		/// </summary>
		public SurfaceDeformation[] RecomputeDeformationsInSurface(PointD3D?[] currentPoints)
		{
			return Recompute(currentPoints, DeformationComputer.FitSurface);
		}

		T[] Recompute<T>(PointD3D?[] currentPoints, Func<IList<PointD3D>, IList<PointD3D>, T> fit) where T : class
		{
			if (m_neighbourhoods == null) throw new ObjectDisposedException("DeformationRecomputer");
			if (currentPoints == null) throw new ArgumentNullException("currentPoints");
			if (currentPoints.Length != m_reference.Length) throw new DicException("There must be one current point for each reference point.");

			var results = new T[m_reference.Length];
			for (int i = 0; i < results.Length; i++)
			{
				if (!m_reference[i].HasValue || !currentPoints[i].HasValue) continue;
				var reference = new List<PointD3D>();
				var current = new List<PointD3D>();
				foreach (var j in m_neighbourhoods[i])
				{
					if (m_reference[j].HasValue && currentPoints[j].HasValue)
					{
						reference.Add(m_reference[j].Value);
						current.Add(currentPoints[j].Value);
					}
				}
				results[i] = fit(reference, current);
			}
			return results;
		}

		unsafe void dispose_unsafe()
		{
			m_native = null;
			m_neighbourhoods = null;
		}
	}

	public partial class OrderedNullablePoints3D
	{
		OrderedNullablePoints3D(PointD3D?[] points, Vec3I[] triangles)
		{
			m_points = new List<PointD3D?>(points);
			m_triangles = new List<Vec3I>(triangles ?? new Vec3I[0]);
		}

		/// <summary>
		/// Points (null where missing) in their order, with triangles indexing them.
		/// </summary>
		public static OrderedNullablePoints3D Create(PointD3D?[] points, Vec3I[] triangles)
		{
			if (points == null) throw new ArgumentNullException("points");
			return new OrderedNullablePoints3D(points, triangles);
		}
	}

	/// <summary>
	/// Neighbours of points in a triangle mesh.
	/// </summary>
	internal static class Mesh
	{
		public static List<int>[] Adjacency(int count, IEnumerable<Vec3I> triangles)
		{
			var adjacency = new List<int>[count];
			for (int i = 0; i < count; i++) adjacency[i] = new List<int>();
			if (triangles == null) return adjacency;
			foreach (var t in triangles)
			{
				var corners = new[] { t.A, t.B, t.C };
				if (corners.Any(c => c < 0 || c >= count)) throw new DicException("A triangle refers to a point that does not exist.");
				for (int a = 0; a < 3; a++)
				{
					for (int b = 0; b < 3; b++)
					{
						if (a != b && !adjacency[corners[a]].Contains(corners[b])) adjacency[corners[a]].Add(corners[b]);
					}
				}
			}
			return adjacency;
		}

		/// <summary>
		/// The point and every point at most the given number of edges away.
		/// </summary>
		public static int[] Rings(List<int>[] adjacency, int start, int rings)
		{
			var found = new HashSet<int> { start };
			var front = new List<int> { start };
			for (int ring = 0; ring < rings && front.Count > 0; ring++)
			{
				var next = new List<int>();
				foreach (var i in front)
					foreach (var j in adjacency[i])
						if (found.Add(j)) next.Add(j);
				front = next;
			}
			return found.ToArray();
		}
	}
}
