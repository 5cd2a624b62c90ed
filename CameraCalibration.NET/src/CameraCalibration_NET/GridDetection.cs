using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DigitalImageCorrelation;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	/// <summary>
	/// A dark spot of a thresholded image.
	/// </summary>
	internal sealed class Blob
	{
		internal PointD Center;
		internal int Area;
		/// <summary>
		/// The spot is a ring: its centre is light.
		/// </summary>
		internal bool IsRing;
	}

	/// <summary>
	/// Plain detection of printed calibration grids: chessboard corners (saddle points of the
	/// smoothed image refined to subpixel), dark dots (thresholded spots) and the assembly of the
	/// found points into a regular lattice.
	/// </summary>
	internal static class GridDetection
	{
		#region filtering

		internal static float[] GaussianBlur(DicImage image, double sigma)
		{
			int w = image.Width, h = image.Height;
			int radius = Math.Max(1, (int)Math.Ceiling(3 * sigma));
			var kernel = new float[2 * radius + 1];
			float sum = 0;
			for (int i = -radius; i <= radius; i++) {
				kernel[i + radius] = (float)Math.Exp(-i * i / (2 * sigma * sigma));
				sum += kernel[i + radius];
			}
			for (int i = 0; i < kernel.Length; i++) {
				kernel[i] /= sum;
			}
			var tmp = new float[w * h];
			var result = new float[w * h];
			byte[] src = image.Data;
			for (int y = 0; y < h; y++) {
				int row = y * w;
				for (int x = 0; x < w; x++) {
					float acc = 0;
					for (int k = -radius; k <= radius; k++) {
						int xx = Math.Min(w - 1, Math.Max(0, x + k));
						acc += kernel[k + radius] * src[row + xx];
					}
					tmp[row + x] = acc;
				}
			}
			for (int y = 0; y < h; y++) {
				for (int x = 0; x < w; x++) {
					float acc = 0;
					for (int k = -radius; k <= radius; k++) {
						int yy = Math.Min(h - 1, Math.Max(0, y + k));
						acc += kernel[k + radius] * tmp[yy * w + x];
					}
					result[y * w + x] = acc;
				}
			}
			return result;
		}

		#endregion

		#region chessboard corners

		/// <summary>
		/// Inner corners of a chessboard seen at the scale sigma (pixels): saddle points of the
		/// smoothed image around which the grey level changes sign four times, refined to
		/// subpixel precision.
		/// </summary>
		internal static List<PointD> FindChessboardCorners(DicImage image, double sigma)
		{
			int w = image.Width, h = image.Height;
			float[] s = GaussianBlur(image, sigma);
			var response = new float[w * h];
			float max = 0;
			for (int y = 2; y < h - 2; y++) {
				for (int x = 2; x < w - 2; x++) {
					int i = y * w + x;
					float ixx = s[i + 1] - 2 * s[i] + s[i - 1];
					float iyy = s[i + w] - 2 * s[i] + s[i - w];
					float ixy = (s[i + w + 1] - s[i + w - 1] - s[i - w + 1] + s[i - w - 1]) / 4;
					float r = ixy * ixy - ixx * iyy;
					response[i] = r;
					if (r > max) {
						max = r;
					}
				}
			}
			var corners = new List<PointD>();
			if (max <= 0) {
				return corners;
			}
			int nms = Math.Max(2, (int)Math.Round(2 * sigma));
			double ringRadius = Math.Max(3.0, 3 * sigma);
			int margin = (int)Math.Ceiling(ringRadius) + 2;
			float threshold = 0.05f * max;
			for (int y = margin; y < h - margin; y++) {
				for (int x = margin; x < w - margin; x++) {
					float r = response[y * w + x];
					if (r < threshold || !IsLocalMaximum(response, w, h, x, y, nms)) {
						continue;
					}
					if (!HasFourSectors(s, w, x, y, ringRadius)) {
						continue;
					}
					corners.Add(RefineCorner(s, w, h, new PointD(x, y), Math.Max(2, (int)Math.Round(1.5 * sigma + 1))));
				}
			}
			return corners;
		}

		private static bool IsLocalMaximum(float[] values, int w, int h, int x, int y, int radius)
		{
			float v = values[y * w + x];
			for (int yy = Math.Max(0, y - radius); yy <= Math.Min(h - 1, y + radius); yy++) {
				for (int xx = Math.Max(0, x - radius); xx <= Math.Min(w - 1, x + radius); xx++) {
					float o = values[yy * w + xx];
					// Ties go to the first pixel in reading order.
					if (o > v || (o == v && (yy < y || (yy == y && xx < x)))) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// True when the grey level on a circle around (x, y) goes from dark to light and back
		/// twice: two dark and two light sectors, as around a chessboard corner.
		/// </summary>
		private static bool HasFourSectors(float[] s, int w, int x, int y, double radius)
		{
			const int samples = 32;
			var values = new float[samples];
			float min = float.MaxValue, max = float.MinValue;
			for (int k = 0; k < samples; k++) {
				double a = 2 * Math.PI * k / samples;
				values[k] = Bilinear(s, w, x + radius * Math.Cos(a), y + radius * Math.Sin(a));
				min = Math.Min(min, values[k]);
				max = Math.Max(max, values[k]);
			}
			if (max - min < 20) {
				return false;
			}
			float mid = (min + max) / 2, band = (max - min) * 0.15f;
			// Hysteresis: a sample counts only when clearly above or below the middle. The first
			// lap finds the state at the start, the second counts the changes around the circle.
			int state = 0, changes = 0;
			for (int k = 0; k < 2 * samples; k++) {
				float v = values[k % samples];
				int now = v > mid + band ? 1 : v < mid - band ? -1 : 0;
				if (now == 0) {
					continue;
				}
				if (k >= samples && state != 0 && now != state) {
					changes++;
				}
				state = now;
			}
			return changes == 4;
		}

		private static float Bilinear(float[] s, int w, double x, double y)
		{
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = (float)(x - x0), fy = (float)(y - y0);
			int i = y0 * w + x0;
			return (s[i] * (1 - fx) + s[i + 1] * fx) * (1 - fy) + (s[i + w] * (1 - fx) + s[i + w + 1] * fx) * fy;
		}

		/// <summary>
		/// Subpixel corner: the point to which the grey-level gradients around it are orthogonal.
		/// </summary>
		private static PointD RefineCorner(float[] s, int w, int h, PointD start, int halfWindow)
		{
			double px = start.X, py = start.Y;
			for (int iteration = 0; iteration < 20; iteration++) {
				int cx = (int)Math.Round(px), cy = (int)Math.Round(py);
				if (cx - halfWindow < 1 || cy - halfWindow < 1 || cx + halfWindow >= w - 1 || cy + halfWindow >= h - 1) {
					break;
				}
				double a = 0, b = 0, c = 0, bx = 0, by = 0;
				for (int y = cy - halfWindow; y <= cy + halfWindow; y++) {
					for (int x = cx - halfWindow; x <= cx + halfWindow; x++) {
						int i = y * w + x;
						double gx = (s[i + 1] - s[i - 1]) / 2.0, gy = (s[i + w] - s[i - w]) / 2.0;
						double dx = x - px, dy = y - py;
						double weight = Math.Exp(-(dx * dx + dy * dy) / (2.0 * halfWindow * halfWindow));
						a += weight * gx * gx;
						b += weight * gx * gy;
						c += weight * gy * gy;
						bx += weight * (gx * gx * x + gx * gy * y);
						by += weight * (gx * gy * x + gy * gy * y);
					}
				}
				double det = a * c - b * b;
				if (Math.Abs(det) < 1e-9) {
					break;
				}
				double nx = (c * bx - b * by) / det, ny = (a * by - b * bx) / det;
				if (Math.Abs(nx - start.X) > halfWindow || Math.Abs(ny - start.Y) > halfWindow) {
					break;
				}
				bool done = Math.Abs(nx - px) + Math.Abs(ny - py) < 1e-3;
				px = nx;
				py = ny;
				if (done) {
					break;
				}
			}
			return new PointD(px, py);
		}

		#endregion

		#region dots

		/// <summary>
		/// Dark, roughly elliptic spots: with Binarisation below Otsu's global threshold, with
		/// Contrast darker than their neighbourhood.
		/// </summary>
		internal static List<Blob> FindDarkBlobs(DicImage image, GridFindingMethod method)
		{
			int w = image.Width, h = image.Height;
			byte[] d = image.Data;
			var dark = new bool[w * h];
			if (method == GridFindingMethod.Binarisation) {
				int t = OtsuThreshold(d);
				for (int i = 0; i < dark.Length; i++) {
					dark[i] = d[i] <= t;
				}
			} else {
				var integral = new long[(w + 1) * (h + 1)];
				for (int y = 0; y < h; y++) {
					long row = 0;
					for (int x = 0; x < w; x++) {
						row += d[y * w + x];
						integral[(y + 1) * (w + 1) + x + 1] = integral[y * (w + 1) + x + 1] + row;
					}
				}
				int r = Math.Max(7, Math.Min(w, h) / 16);
				for (int y = 0; y < h; y++) {
					int y0 = Math.Max(0, y - r), y1 = Math.Min(h, y + r + 1);
					for (int x = 0; x < w; x++) {
						int x0 = Math.Max(0, x - r), x1 = Math.Min(w, x + r + 1);
						long sum = integral[y1 * (w + 1) + x1] - integral[y0 * (w + 1) + x1] - integral[y1 * (w + 1) + x0] + integral[y0 * (w + 1) + x0];
						double mean = (double)sum / ((x1 - x0) * (y1 - y0));
						dark[y * w + x] = d[y * w + x] < mean - 10;
					}
				}
			}
			var blobs = new List<Blob>();
			var label = new int[w * h];
			var stack = new Stack<int>();
			int next = 0;
			for (int start = 0; start < dark.Length; start++) {
				if (!dark[start] || label[start] != 0) {
					continue;
				}
				next++;
				label[start] = next;
				stack.Push(start);
				long area = 0;
				double sx = 0, sy = 0;
				int minX = w, minY = h, maxX = -1, maxY = -1;
				while (stack.Count > 0) {
					int i = stack.Pop();
					int x = i % w, y = i / w;
					area++;
					sx += x;
					sy += y;
					minX = Math.Min(minX, x);
					maxX = Math.Max(maxX, x);
					minY = Math.Min(minY, y);
					maxY = Math.Max(maxY, y);
					if (x > 0 && dark[i - 1] && label[i - 1] == 0) { label[i - 1] = next; stack.Push(i - 1); }
					if (x < w - 1 && dark[i + 1] && label[i + 1] == 0) { label[i + 1] = next; stack.Push(i + 1); }
					if (y > 0 && dark[i - w] && label[i - w] == 0) { label[i - w] = next; stack.Push(i - w); }
					if (y < h - 1 && dark[i + w] && label[i + w] == 0) { label[i + w] = next; stack.Push(i + w); }
				}
				int bw = maxX - minX + 1, bh = maxY - minY + 1;
				double fill = (double)area / (bw * bh);
				if (area < 12 || minX == 0 || minY == 0 || maxX == w - 1 || maxY == h - 1) {
					continue;
				}
				if (fill < 0.45 || fill > 0.95 || bw > 4 * bh || bh > 4 * bw) {
					continue;
				}
				var center = new PointD(sx / area, sy / area);
				int ci = (int)Math.Round(center.Y) * w + (int)Math.Round(center.X);
				blobs.Add(new Blob { Center = center, Area = (int)area, IsRing = label[ci] != next });
			}
			if (blobs.Count == 0) {
				return blobs;
			}
			// Spots of the grid have about the same size; specks and large shapes go.
			int median = blobs.Select(b => b.Area).OrderBy(a => a).ElementAt(blobs.Count / 2);
			return blobs.Where(b => b.Area * 5 >= median && b.Area <= 5 * median).ToList();
		}

		private static int OtsuThreshold(byte[] data)
		{
			var histogram = new long[256];
			foreach (byte v in data) {
				histogram[v]++;
			}
			double total = data.Length, sumAll = 0;
			for (int i = 0; i < 256; i++) {
				sumAll += i * (double)histogram[i];
			}
			double weightBack = 0, sumBack = 0, best = -1;
			int threshold = 127;
			for (int t = 0; t < 256; t++) {
				weightBack += histogram[t];
				if (weightBack == 0 || weightBack == total) {
					continue;
				}
				sumBack += t * (double)histogram[t];
				double meanBack = sumBack / weightBack, meanFore = (sumAll - sumBack) / (total - weightBack);
				double between = weightBack * (total - weightBack) * (meanBack - meanFore) * (meanBack - meanFore);
				if (between > best) {
					best = between;
					threshold = t;
				}
			}
			return threshold;
		}

		#endregion

		#region lattice

		/// <summary>
		/// Gives the points lattice coordinates (i, j), growing from the seed point by steps to
		/// the nearest point where the neighbouring steps predict the next one.
		/// </summary>
		internal static Dictionary<Point, int> GrowLattice(PointD[] points, int seed)
		{
			var lattice = new Dictionary<Point, int>();
			if (points.Length < 3) {
				return lattice;
			}
			PointD s = points[seed];
			int[] byDistance = Enumerable.Range(0, points.Length).Where(i => i != seed).OrderBy(i => Distance(points[i], s)).ToArray();
			PointD e1 = Sub(points[byDistance[0]], s);
			double l1 = Length(e1);
			PointD e2 = default(PointD);
			bool found = false;
			foreach (int i in byDistance.Skip(1)) {
				PointD v = Sub(points[i], s);
				double l = Length(v);
				if (l > 2 * l1) {
					break;
				}
				if (Math.Abs(Dot(v, e1)) / (l * l1) < 0.5) {
					e2 = v;
					found = true;
					break;
				}
			}
			if (!found) {
				return lattice;
			}
			var used = new bool[points.Length];
			var queue = new Queue<Point>();
			lattice[Point.Empty] = seed;
			used[seed] = true;
			queue.Enqueue(Point.Empty);
			var directions = new[] { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) };
			while (queue.Count > 0) {
				Point c = queue.Dequeue();
				PointD pc = points[lattice[c]];
				foreach (Point d in directions) {
					var key = new Point(c.X + d.X, c.Y + d.Y);
					if (lattice.ContainsKey(key)) {
						continue;
					}
					PointD step = Step(points, lattice, c, d, e1, e2);
					var predicted = new PointD(pc.X + step.X, pc.Y + step.Y);
					double radius = 0.3 * Length(step);
					int best = -1;
					double bestDistance = radius;
					for (int i = 0; i < points.Length; i++) {
						double dist = Distance(points[i], predicted);
						if (!used[i] && dist < bestDistance) {
							best = i;
							bestDistance = dist;
						}
					}
					if (best >= 0) {
						lattice[key] = best;
						used[best] = true;
						queue.Enqueue(key);
					}
				}
			}
			return lattice;
		}

		private static PointD Step(PointD[] points, Dictionary<Point, int> lattice, Point c, Point d, PointD e1, PointD e2)
		{
			if (lattice.TryGetValue(new Point(c.X - d.X, c.Y - d.Y), out int back)) {
				return Sub(points[lattice[c]], points[back]);
			}
			// A neighbour across the step direction that has taken the same step already.
			var across = new[] { new Point(d.Y, d.X), new Point(-d.Y, -d.X) };
			foreach (Point a in across) {
				var from = new Point(c.X + a.X, c.Y + a.Y);
				if (lattice.TryGetValue(from, out int f) && lattice.TryGetValue(new Point(from.X + d.X, from.Y + d.Y), out int t)) {
					return Sub(points[t], points[f]);
				}
			}
			PointD e = d.X != 0 ? e1 : e2;
			int sign = d.X + d.Y;
			return new PointD(sign * e.X, sign * e.Y);
		}

		/// <summary>
		/// Orders a lattice of width x height points (in either orientation): i runs along the
		/// width, i = 0 is where the width axis points away from, and j follows so that the grid
		/// is not mirrored in the image. For a square grid the more horizontal axis is the width.
		/// Returns false when the lattice is not exactly that size and complete.
		/// </summary>
		internal static bool OrderLattice(PointD[] points, Dictionary<Point, int> lattice, Size size, out PointD[] ordered, out Point[] coordinates)
		{
			ordered = null;
			coordinates = null;
			if (lattice.Count != size.Width * size.Height) {
				return false;
			}
			int minI = lattice.Keys.Min(k => k.X), maxI = lattice.Keys.Max(k => k.X);
			int minJ = lattice.Keys.Min(k => k.Y), maxJ = lattice.Keys.Max(k => k.Y);
			int width = maxI - minI + 1, height = maxJ - minJ + 1;
			bool fits = width == size.Width && height == size.Height;
			bool fitsSwapped = width == size.Height && height == size.Width;
			if (!fits && !fitsSwapped) {
				return false;
			}
			PointD ex = AxisDirection(points, lattice, new Point(1, 0)), ey = AxisDirection(points, lattice, new Point(0, 1));
			bool swap = fits && fitsSwapped ? Math.Abs(ey.X) > Math.Abs(ex.X) : !fits;
			Func<Point, Point> transform = k => swap ? new Point(k.Y, k.X) : k;
			if (swap) {
				PointD t = ex;
				ex = ey;
				ey = t;
			}
			int si = (Math.Abs(ex.X) >= Math.Abs(ex.Y) ? ex.X : ex.Y) >= 0 ? 1 : -1;
			int sj = si * (ex.X * ey.Y - ex.Y * ey.X) >= 0 ? 1 : -1;
			return Arrange(points, lattice, k => { Point p = transform(k); return new Point(si * p.X, sj * p.Y); }, out ordered, out coordinates);
		}

		/// <summary>
		/// Applies a change of lattice coordinates, moves them to start at 0 unless origin is
		/// given (the new coordinates of the origin are then 0, 0) and lists the points row by row.
		/// </summary>
		internal static bool Arrange(PointD[] points, Dictionary<Point, int> lattice, Func<Point, Point> change, out PointD[] ordered, out Point[] coordinates, bool keepOrigin = false)
		{
			var moved = lattice.Select(kv => new KeyValuePair<Point, int>(change(kv.Key), kv.Value)).ToList();
			int minI = keepOrigin ? 0 : moved.Min(kv => kv.Key.X), minJ = keepOrigin ? 0 : moved.Min(kv => kv.Key.Y);
			var sorted = moved.Select(kv => new KeyValuePair<Point, int>(new Point(kv.Key.X - minI, kv.Key.Y - minJ), kv.Value))
				.OrderBy(kv => kv.Key.Y).ThenBy(kv => kv.Key.X).ToArray();
			ordered = sorted.Select(kv => points[kv.Value]).ToArray();
			coordinates = sorted.Select(kv => kv.Key).ToArray();
			return true;
		}

		internal static PointD AxisDirection(PointD[] points, Dictionary<Point, int> lattice, Point d)
		{
			double x = 0, y = 0;
			foreach (KeyValuePair<Point, int> kv in lattice) {
				if (lattice.TryGetValue(new Point(kv.Key.X + d.X, kv.Key.Y + d.Y), out int n)) {
					x += points[n].X - points[kv.Value].X;
					y += points[n].Y - points[kv.Value].Y;
				}
			}
			return new PointD(x, y);
		}

		/// <summary>
		/// Seeds to try: the points nearest to the centre of all points first.
		/// </summary>
		internal static IEnumerable<int> Seeds(PointD[] points, int count)
		{
			if (points.Length == 0) {
				return Enumerable.Empty<int>();
			}
			var c = new PointD(points.Average(p => p.X), points.Average(p => p.Y));
			return Enumerable.Range(0, points.Length).OrderBy(i => Distance(points[i], c)).Take(count);
		}

		internal static double Distance(PointD a, PointD b)
		{
			return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
		}

		private static PointD Sub(PointD a, PointD b)
		{
			return new PointD(a.X - b.X, a.Y - b.Y);
		}

		private static double Length(PointD a)
		{
			return Math.Sqrt(a.X * a.X + a.Y * a.Y);
		}

		private static double Dot(PointD a, PointD b)
		{
			return a.X * b.X + a.Y * b.Y;
		}

		#endregion
	}
}
