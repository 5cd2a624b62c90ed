using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// Triangles over a point list, each a triple of point indices in counter-clockwise order
	/// (in image axes, y down: clockwise on screen).
	/// </summary>
	public class Triangulation : IDisposable
	{
		readonly Vec3I[] m_triangles;

		internal Triangulation(Vec3I[] triangles)
		{
			m_triangles = triangles;
		}

		public Vec3I[] GetTriangles()
		{
			return (Vec3I[])m_triangles.Clone();
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Polygons that include an area and polygons cut out of it.
	/// </summary>
	public class ClippedPolygons
	{
		public ClippedPolygons(Point[][] includedPolygons, Point[][] excludedPolygons)
		{
			IncludedPolygons = includedPolygons ?? new Point[0][];
			ExcludedPolygons = excludedPolygons ?? new Point[0][];
		}

		public Point[][] IncludedPolygons { get; private set; }

		public Point[][] ExcludedPolygons { get; private set; }

		/// <summary>
		/// Inside an included polygon (on its edge counts) and not inside an excluded one.
		/// </summary>
		public bool Contains(double x, double y)
		{
			return IncludedPolygons.Any(p => Polygons.Contains(p, x, y, true)) &&
				!ExcludedPolygons.Any(p => Polygons.Contains(p, x, y, false));
		}
	}

	public static class TriangulationComputer
	{
		/// <summary>
		/// Delaunay triangulation of the points, keeping the triangles that lie inside an included
		/// polygon (all where none is given), outside every excluded polygon, and whose edges cross
		/// no polygon edge.
		/// </summary>
		public static Triangulation Triangulate(Point[] points, Point[][] includedPolygons, Point[][] excludedPolygons)
		{
			if (points == null) throw new ArgumentNullException("points");
			var included = (includedPolygons ?? new Point[0][]).Where(p => p != null && p.Length >= 3).ToArray();
			var excluded = (excludedPolygons ?? new Point[0][]).Where(p => p != null && p.Length >= 3).ToArray();
			var positions = points.Select(p => new PointD(p.X, p.Y)).ToArray();
			var triangles = Delaunay.Triangulate(positions)
				.Where(t => Polygons.KeepTriangle(positions, t, included, excluded))
				.ToArray();
			return new Triangulation(triangles);
		}
	}

	public static class TriangleFiltering
	{
		/// <summary>
		/// Peels off border triangles (with an edge no other triangle shares) whose smallest angle
		/// is below the minimum (radians), until no such triangle is left on the border.
		/// </summary>
		public static Triangulation RemoveSharpBorderTriangles(Triangulation triangulation, PointF[] points, double minimumAngle)
		{
			if (triangulation == null) throw new ArgumentNullException("triangulation");
			if (points == null) throw new ArgumentNullException("points");
			var triangles = triangulation.GetTriangles().ToList();
			bool removed = true;
			while (removed)
			{
				removed = false;
				var edgeCount = new Dictionary<long, int>();
				foreach (var t in triangles)
					foreach (var edge in Edges(t))
					{
						int count;
						edgeCount.TryGetValue(edge, out count);
						edgeCount[edge] = count + 1;
					}
				for (int i = triangles.Count - 1; i >= 0; i--)
				{
					var t = triangles[i];
					if (Edges(t).Any(edge => edgeCount[edge] == 1) && SmallestAngle(points, t) < minimumAngle)
					{
						triangles.RemoveAt(i);
						removed = true;
					}
				}
			}
			return new Triangulation(triangles.ToArray());
		}

		static IEnumerable<long> Edges(Vec3I t)
		{
			yield return Key(t.A, t.B);
			yield return Key(t.B, t.C);
			yield return Key(t.C, t.A);
		}

		static long Key(int a, int b)
		{
			return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
		}

		static double SmallestAngle(PointF[] points, Vec3I t)
		{
			var corners = new[] { points[t.A], points[t.B], points[t.C] };
			double smallest = Math.PI;
			for (int k = 0; k < 3; k++)
			{
				var p = corners[k];
				var a = corners[(k + 1) % 3];
				var b = corners[(k + 2) % 3];
				double ax = a.X - p.X, ay = a.Y - p.Y, bx = b.X - p.X, by = b.Y - p.Y;
				double angle = Math.Abs(Math.Atan2(ax * by - ay * bx, ax * bx + ay * by));
				smallest = Math.Min(smallest, angle);
			}
			return smallest;
		}
	}

	public static class PolygonGridGenerator
	{
		/// <summary>
		/// A square grid with the given spacing inside the included polygons and outside the
		/// excluded ones, row by row from the top left corner of the included polygons, with two
		/// triangles for each full grid cell (one where a corner is missing). A grid with a multiple
		/// of the spacing gives a subset of the points in the same order.
		/// </summary>
		public static void GenerateGrid(Point[][] includedPolygons, Point[][] excludedPolygons, int spacing, out Point[] points, out Vec3I[] triangles)
		{
			if (spacing <= 0) throw new DicException("The grid spacing must be positive.");
			var area = new ClippedPolygons(
				(includedPolygons ?? new Point[0][]).Where(p => p != null && p.Length >= 3).ToArray(),
				(excludedPolygons ?? new Point[0][]).Where(p => p != null && p.Length >= 3).ToArray());
			var pointList = new List<Point>();
			var triangleList = new List<Vec3I>();
			if (area.IncludedPolygons.Length == 0)
			{
				points = new Point[0];
				triangles = new Vec3I[0];
				return;
			}

			var all = area.IncludedPolygons.SelectMany(p => p).ToArray();
			int left = all.Min(p => p.X), top = all.Min(p => p.Y);
			int columns = (all.Max(p => p.X) - left) / spacing + 1, rows = (all.Max(p => p.Y) - top) / spacing + 1;
			var index = new int[rows, columns];
			for (int row = 0; row < rows; row++)
			{
				for (int column = 0; column < columns; column++)
				{
					var p = new Point(left + column * spacing, top + row * spacing);
					index[row, column] = -1;
					if (area.Contains(p.X, p.Y))
					{
						index[row, column] = pointList.Count;
						pointList.Add(p);
					}
				}
			}

			var positions = pointList.Select(p => new PointD(p.X, p.Y)).ToArray();
			for (int row = 0; row + 1 < rows; row++)
			{
				for (int column = 0; column + 1 < columns; column++)
				{
					int a = index[row, column], b = index[row, column + 1], c = index[row + 1, column], d = index[row + 1, column + 1];
					var cell = new List<Vec3I>();
					if (a >= 0 && b >= 0 && c >= 0 && d >= 0)
					{
						cell.Add(new Vec3I(a, c, b));
						cell.Add(new Vec3I(b, c, d));
					}
					else if (a >= 0 && b >= 0 && c >= 0) cell.Add(new Vec3I(a, c, b));
					else if (a >= 0 && b >= 0 && d >= 0) cell.Add(new Vec3I(a, d, b));
					else if (a >= 0 && c >= 0 && d >= 0) cell.Add(new Vec3I(a, c, d));
					else if (b >= 0 && c >= 0 && d >= 0) cell.Add(new Vec3I(b, c, d));
					triangleList.AddRange(cell.Where(t => Polygons.KeepTriangle(positions, t, area.IncludedPolygons, area.ExcludedPolygons)));
				}
			}
			points = pointList.ToArray();
			triangles = triangleList.ToArray();
		}
	}

	/// <summary>
	/// Point-in-polygon and crossing tests.
	/// </summary>
	internal static class Polygons
	{
		/// <summary>
		/// Even-odd test; a point on an edge counts as inside where onEdgeInside says so.
		/// </summary>
		public static bool Contains(IList<Point> polygon, double x, double y, bool onEdgeInside)
		{
			bool inside = false;
			for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
			{
				double xi = polygon[i].X, yi = polygon[i].Y, xj = polygon[j].X, yj = polygon[j].Y;
				if (OnSegment(xi, yi, xj, yj, x, y)) return onEdgeInside;
				if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi) inside = !inside;
			}
			return inside;
		}

		static bool OnSegment(double ax, double ay, double bx, double by, double x, double y)
		{
			double cross = (bx - ax) * (y - ay) - (by - ay) * (x - ax);
			if (Math.Abs(cross) > 1e-9 * Math.Max(1, Math.Abs(bx - ax) + Math.Abs(by - ay))) return false;
			return x >= Math.Min(ax, bx) - 1e-9 && x <= Math.Max(ax, bx) + 1e-9 && y >= Math.Min(ay, by) - 1e-9 && y <= Math.Max(ay, by) + 1e-9;
		}

		/// <summary>
		/// A triangle stays where its centroid is inside an included polygon (or none is given) and
		/// outside the excluded ones, and none of its edges properly crosses a polygon edge.
		/// </summary>
		public static bool KeepTriangle(PointD[] points, Vec3I t, Point[][] included, Point[][] excluded)
		{
			var a = points[t.A];
			var b = points[t.B];
			var c = points[t.C];
			double cx = (a.X + b.X + c.X) / 3, cy = (a.Y + b.Y + c.Y) / 3;
			if (included.Length > 0 && !included.Any(p => Contains(p, cx, cy, true))) return false;
			if (excluded.Any(p => Contains(p, cx, cy, false))) return false;
			foreach (var polygon in included.Concat(excluded))
			{
				for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
				{
					var p = new PointD(polygon[j].X, polygon[j].Y);
					var q = new PointD(polygon[i].X, polygon[i].Y);
					if (Cross(a, b, p, q) || Cross(b, c, p, q) || Cross(c, a, p, q)) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True where the segments cross at a point inside both (touching does not count).
		/// </summary>
		static bool Cross(PointD a, PointD b, PointD p, PointD q)
		{
			double d1 = Side(p, q, a), d2 = Side(p, q, b), d3 = Side(a, b, p), d4 = Side(a, b, q);
			return ((d1 > 1e-9 && d2 < -1e-9) || (d1 < -1e-9 && d2 > 1e-9)) &&
				((d3 > 1e-9 && d4 < -1e-9) || (d3 < -1e-9 && d4 > 1e-9));
		}

		static double Side(PointD a, PointD b, PointD p)
		{
			return (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
		}
	}

	/// <summary>
	/// Bowyer-Watson Delaunay triangulation; repeated points are left out of the triangles.
	/// </summary>
	internal static class Delaunay
	{
		struct Triangle
		{
			public int A, B, C;
			public double X, Y, R2;
		}

		public static List<Vec3I> Triangulate(PointD[] input)
		{
			var result = new List<Vec3I>();
			int n = input.Length;
			if (n < 3) return result;

			double minX = input.Min(p => p.X), minY = input.Min(p => p.Y);
			double maxX = input.Max(p => p.X), maxY = input.Max(p => p.Y);
			double size = Math.Max(Math.Max(maxX - minX, maxY - minY), 1);
			double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2;
			var points = new List<PointD>(input)
			{
				new PointD(midX - 20 * size, midY - size),
				new PointD(midX, midY + 20 * size),
				new PointD(midX + 20 * size, midY - size)
			};

			var triangles = new List<Triangle> { Make(points, n, n + 1, n + 2) };
			var seen = new HashSet<Tuple<double, double>>();
			var order = Enumerable.Range(0, n).OrderBy(i => input[i].X).ThenBy(i => input[i].Y).ToArray();
			foreach (int i in order)
			{
				var p = points[i];
				if (!seen.Add(Tuple.Create(p.X, p.Y))) continue;

				var edges = new List<KeyValuePair<int, int>>();
				for (int k = triangles.Count - 1; k >= 0; k--)
				{
					var t = triangles[k];
					double dx = p.X - t.X, dy = p.Y - t.Y;
					if (dx * dx + dy * dy < t.R2 * (1 - 1e-12))
					{
						edges.Add(new KeyValuePair<int, int>(t.A, t.B));
						edges.Add(new KeyValuePair<int, int>(t.B, t.C));
						edges.Add(new KeyValuePair<int, int>(t.C, t.A));
						triangles.RemoveAt(k);
					}
				}
				// Edges that two removed triangles share lie inside the hole and go.
				var boundary = edges.Where(e => edges.Count(o => (o.Key == e.Key && o.Value == e.Value) || (o.Key == e.Value && o.Value == e.Key)) == 1);
				foreach (var e in boundary.ToList())
				{
					var t = Make(points, e.Key, e.Value, i);
					if (t.R2 > 0) triangles.Add(t);
				}
			}

			foreach (var t in triangles)
			{
				if (t.A < n && t.B < n && t.C < n) result.Add(new Vec3I(t.A, t.B, t.C));
			}
			return result;
		}

		static Triangle Make(List<PointD> points, int a, int b, int c)
		{
			var pa = points[a];
			var pb = points[b];
			var pc = points[c];
			double area = (pb.X - pa.X) * (pc.Y - pa.Y) - (pb.Y - pa.Y) * (pc.X - pa.X);
			if (area < 0)
			{
				int swap = b; b = c; c = swap;
				var p = pb; pb = pc; pc = p;
			}
			double d = 2 * (pa.X * (pb.Y - pc.Y) + pb.X * (pc.Y - pa.Y) + pc.X * (pa.Y - pb.Y));
			if (Math.Abs(d) < 1e-12) return new Triangle { A = a, B = b, C = c, R2 = 0 };
			double a2 = pa.X * pa.X + pa.Y * pa.Y, b2 = pb.X * pb.X + pb.Y * pb.Y, c2 = pc.X * pc.X + pc.Y * pc.Y;
			double x = (a2 * (pb.Y - pc.Y) + b2 * (pc.Y - pa.Y) + c2 * (pa.Y - pb.Y)) / d;
			double y = (a2 * (pc.X - pb.X) + b2 * (pa.X - pc.X) + c2 * (pb.X - pa.X)) / d;
			double rx = pa.X - x, ry = pa.Y - y;
			return new Triangle { A = a, B = b, C = c, X = x, Y = y, R2 = rx * rx + ry * ry };
		}
	}
}
