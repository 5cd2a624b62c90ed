using System;
using System.Collections.Generic;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// The reference template (subset) of one point: the offsets of its samples from the centre and
	/// their zero-mean, unit-norm grey values.
	/// </summary>
	internal class Subset
	{
		public double X0;
		public double Y0;
		public double[] Dx;
		public double[] Dy;
		public double[] F;
	}

	/// <summary>
	/// Subset correlation of one point: an integer search for the best zero-normalised cross
	/// correlation (ZNCC), then a Gauss-Newton refinement of the template's shape parameters on the
	/// zero-normalised sum of squared differences, on interpolated grey values.
	/// The shape is x' = x0 + (u + a11 dx + a12 dy) / (1 + px dx + py dy) and the same for y' with v,
	/// a21, a22, where a11 = cos(t) + ux, a12 = uy - sin(t), a21 = vx + sin(t), a22 = cos(t) + vy.
	/// Parameters: 0 u, 1 v, 2 ux, 3 uy, 4 vx, 5 vy, 6 px, 7 py, 8 t.
	/// </summary>
	internal class SubsetCorrelation
	{
		internal const int ParameterCount = 9;

		/// <summary>
		/// A result below this ZNCC counts as lost.
		/// </summary>
		internal const double MinimumZncc = 0.6;

		/// <summary>
		/// A template whose grey values deviate less than this (standard deviation) has no texture.
		/// </summary>
		internal const double MinimumDeviation = 1.0;

		readonly int m_templateWidth;
		readonly int m_templateHeight;
		readonly int[] m_active;
		readonly int m_searchRadius;
		readonly int m_maxIterations;
		readonly double m_tolerance;
		readonly bool m_alwaysSearch;
		readonly double m_acceptStart;
		readonly int m_step;

		public SubsetCorrelation(CorrelationOptions options)
		{
			if (options.TemplateSizeWidth < 3 || options.TemplateSizeHeight < 3)
			{
				throw new DicException("The template must be at least 3 x 3 pixels.");
			}
			m_templateWidth = options.TemplateSizeWidth;
			m_templateHeight = options.TemplateSizeHeight;
			m_active = ActiveParameters(options.Parameters);

			switch (options.Speed)
			{
				case CorrelationSpeed.Slow:
					m_searchRadius = 20; m_maxIterations = 50; m_tolerance = 0.0005; m_alwaysSearch = true; m_acceptStart = 1; m_step = 1;
					break;
				case CorrelationSpeed.Normal:
					m_searchRadius = 12; m_maxIterations = 30; m_tolerance = 0.002; m_alwaysSearch = false; m_acceptStart = 0.9; m_step = 1;
					break;
				case CorrelationSpeed.Fast:
					m_searchRadius = 8; m_maxIterations = 20; m_tolerance = 0.005; m_alwaysSearch = false; m_acceptStart = MinimumZncc; m_step = 1;
					break;
				default:
					// Fastest, and the GPU speed, which runs on the processor here: a sparser
					// template and a smaller search.
					m_searchRadius = 5; m_maxIterations = 15; m_tolerance = 0.01; m_alwaysSearch = false; m_acceptStart = MinimumZncc;
					m_step = m_templateWidth >= 11 && m_templateHeight >= 11 ? 2 : 1;
					break;
			}
		}

		public int TemplateWidth { get { return m_templateWidth; } }

		public int TemplateHeight { get { return m_templateHeight; } }

		/// <summary>
		/// The parameters each flag of CorrelatedParameters frees. Rotation is left out where both
		/// shears already give the template every linear shape.
		/// </summary>
		static int[] ActiveParameters(CorrelatedParameters parameters)
		{
			int flags = (int)parameters;
			var active = new List<int>();
			if ((flags & 0x10) != 0) active.Add(0);
			if ((flags & 0x20) != 0) active.Add(1);
			if ((flags & 0x01) != 0) active.Add(2);
			if ((flags & 0x02) != 0) active.Add(3);
			if ((flags & 0x04) != 0) active.Add(4);
			if ((flags & 0x08) != 0) active.Add(5);
			if ((flags & 0x40) != 0) active.Add(6);
			if ((flags & 0x80) != 0) active.Add(7);
			if ((flags & 0x100) != 0 && (flags & 0x06) != 0x06) active.Add(8);
			return active.ToArray();
		}

		/// <summary>
		/// The template around (x0, y0) in the reference image; null where it leaves the image or
		/// has no texture.
		/// </summary>
		public Subset CreateSubset(InterpolatedImage reference, double x0, double y0)
		{
			double halfWidth = (m_templateWidth - 1) / 2.0, halfHeight = (m_templateHeight - 1) / 2.0;
			if (double.IsNaN(x0) || double.IsNaN(y0) ||
				x0 - halfWidth < 0 || y0 - halfHeight < 0 ||
				x0 + halfWidth > reference.Width - 1 || y0 + halfHeight > reference.Height - 1)
			{
				return null;
			}

			var dx = new List<double>();
			var dy = new List<double>();
			for (int j = 0; j < m_templateHeight; j += m_step)
			{
				for (int i = 0; i < m_templateWidth; i += m_step)
				{
					dx.Add(i - halfWidth);
					dy.Add(j - halfHeight);
				}
			}
			var f = new double[dx.Count];
			for (int k = 0; k < f.Length; k++) f[k] = reference.Sample(x0 + dx[k], y0 + dy[k]);
			if (!Normalize(f, MinimumDeviation)) return null;
			return new Subset { X0 = x0, Y0 = y0, Dx = dx.ToArray(), Dy = dy.ToArray(), F = f };
		}

		/// <summary>
		/// Makes the values zero-mean with unit norm; false where their deviation is below the limit.
		/// </summary>
		internal static bool Normalize(double[] values, double minimumDeviation)
		{
			double mean = 0;
			foreach (var value in values) mean += value;
			mean /= values.Length;
			double sum = 0;
			for (int k = 0; k < values.Length; k++)
			{
				values[k] -= mean;
				sum += values[k] * values[k];
			}
			if (Math.Sqrt(sum / values.Length) < minimumDeviation) return false;
			double norm = Math.Sqrt(sum);
			for (int k = 0; k < values.Length; k++) values[k] /= norm;
			return true;
		}

		/// <summary>
		/// Finds the subset in the image, starting from the parameters given; returns the refined
		/// parameters or null where the point is lost. Candidates, where given, are the centres the
		/// integer search tries instead of the square around the start.
		/// </summary>
		public double[] Correlate(Subset subset, InterpolatedImage image, InterpolatedImage searchImage,
			double[] start, IList<PointD> candidates, out double zncc)
		{
			zncc = -1;
			double[] p = (double[])start.Clone();
			if (!m_alwaysSearch && candidates == null)
			{
				// The faster speeds keep what the start converges to where it correlates well
				// enough; only the others search.
				var refined = Refine(subset, image, p, out zncc);
				if (refined != null && zncc >= m_acceptStart) return refined;
			}

			p = Search(subset, searchImage, p, candidates);
			if (p == null) return null;
			return Refine(subset, image, p, out zncc);
		}

		/// <summary>
		/// Integer search: moves the start over the candidate centres (or the square of the search
		/// radius) and keeps the one with the best ZNCC.
		/// </summary>
		double[] Search(Subset subset, InterpolatedImage image, double[] start, IList<PointD> candidates)
		{
			// The search runs on whole pixels: the template's samples where the start puts them,
			// rounded, moved by whole-pixel offsets. The refinement finds the fraction.
			int n = subset.F.Length;
			var xs = new int[n];
			var ys = new int[n];
			for (int k = 0; k < n; k++)
			{
				double x, y;
				Map(subset, start, k, out x, out y);
				xs[k] = (int)Math.Round(x);
				ys[k] = (int)Math.Round(y);
			}
			double cx, cy;
			MapCentre(subset, start, out cx, out cy);

			var offsets = new List<KeyValuePair<int, int>>();
			if (candidates != null)
			{
				foreach (var candidate in candidates)
					offsets.Add(new KeyValuePair<int, int>((int)Math.Round(candidate.X - cx), (int)Math.Round(candidate.Y - cy)));
			}
			else
			{
				for (int l = -m_searchRadius; l <= m_searchRadius; l++)
					for (int k = -m_searchRadius; k <= m_searchRadius; k++)
						offsets.Add(new KeyValuePair<int, int>(k, l));
			}

			double best = double.NegativeInfinity;
			var bestOffset = new KeyValuePair<int, int>(0, 0);
			var g = new double[n];
			foreach (var offset in offsets)
			{
				int ox = offset.Key, oy = offset.Value;
				if (cx + ox < 0 || cy + oy < 0 || cx + ox > image.Width - 1 || cy + oy > image.Height - 1) continue;
				for (int k = 0; k < n; k++) g[k] = image.Pixel(xs[k] + ox, ys[k] + oy);
				if (!Normalize(g, 1e-6)) continue;
				double c = 0;
				for (int k = 0; k < n; k++) c += g[k] * subset.F[k];
				if (c > best)
				{
					best = c;
					bestOffset = offset;
				}
			}
			if (double.IsNegativeInfinity(best)) return null;

			var p = (double[])start.Clone();
			// A shift of the centre by (ox, oy) is a change of u and v scaled by the denominator,
			// which is 1 at the centre.
			p[0] += bestOffset.Key;
			p[1] += bestOffset.Value;
			return p;
		}

		/// <summary>
		/// Gauss-Newton on the active parameters; null where it does not converge to a ZNCC above
		/// MinimumZncc inside the image.
		/// </summary>
		double[] Refine(Subset subset, InterpolatedImage image, double[] start, out double zncc)
		{
			zncc = -1;
			int n = subset.F.Length, m = m_active.Length;
			var p = (double[])start.Clone();
			var g = new double[n];
			var jx = new double[ParameterCount];
			var jy = new double[ParameterCount];
			var rows = new double[n, m];
			double scale = Math.Max(m_templateWidth, m_templateHeight) / 2.0;
			bool converged = m == 0;

			for (int iteration = 0; iteration < m_maxIterations && !converged; iteration++)
			{
				double mean = 0;
				for (int k = 0; k < n; k++)
				{
					double x, y, gx, gy;
					Map(subset, p, k, out x, out y);
					g[k] = image.Sample(x, y, out gx, out gy);
					mean += g[k];
					Jacobian(subset, p, k, jx, jy);
					for (int a = 0; a < m; a++) rows[k, a] = gx * jx[m_active[a]] + gy * jy[m_active[a]];
				}
				mean /= n;
				double deviation = 0;
				for (int k = 0; k < n; k++) deviation += (g[k] - mean) * (g[k] - mean);
				deviation = Math.Sqrt(deviation);
				if (deviation < 1e-9) return null;

				// The change of the mean follows each parameter too, so the rows are centred.
				var rowMeans = new double[m];
				for (int k = 0; k < n; k++)
					for (int a = 0; a < m; a++) rowMeans[a] += rows[k, a];
				for (int a = 0; a < m; a++) rowMeans[a] /= n;

				var h = new double[m, m];
				var b = new double[m];
				for (int k = 0; k < n; k++)
				{
					// The grey value the template asks for here, at the current contrast.
					double residual = mean + deviation * subset.F[k] - g[k];
					for (int a = 0; a < m; a++)
					{
						double ra = rows[k, a] - rowMeans[a];
						b[a] += ra * residual;
						for (int c = a; c < m; c++) h[a, c] += ra * (rows[k, c] - rowMeans[c]);
					}
				}
				for (int a = 0; a < m; a++)
					for (int c = 0; c < a; c++) h[a, c] = h[c, a];

				var delta = LinearAlgebra.Solve(h, b);
				if (delta == null) return null;
				double largest = 0;
				for (int a = 0; a < m; a++)
				{
					p[m_active[a]] += delta[a];
					double step = m_active[a] < 2 ? Math.Abs(delta[a]) : Math.Abs(delta[a]) * scale;
					if (m_active[a] >= 6 && m_active[a] < 8) step *= scale;
					largest = Math.Max(largest, step);
				}
				if (double.IsNaN(largest) || largest > 4 * scale + m_searchRadius) return null;
				converged = largest < m_tolerance;
			}

			if (!converged) return null;
			double cx, cy;
			MapCentre(subset, p, out cx, out cy);
			if (cx < 0 || cy < 0 || cx > image.Width - 1 || cy > image.Height - 1) return null;
			zncc = Zncc(subset, image, p);
			return zncc >= MinimumZncc ? p : null;
		}

		internal static double Zncc(Subset subset, InterpolatedImage image, double[] p)
		{
			var g = new double[subset.F.Length];
			for (int k = 0; k < g.Length; k++)
			{
				double x, y;
				Map(subset, p, k, out x, out y);
				g[k] = image.Sample(x, y);
			}
			if (!Normalize(g, 1e-6)) return -1;
			double c = 0;
			for (int k = 0; k < g.Length; k++) c += g[k] * subset.F[k];
			return c;
		}

		static void Linear(double[] p, out double a11, out double a12, out double a21, out double a22)
		{
			double cos = Math.Cos(p[8]), sin = Math.Sin(p[8]);
			a11 = cos + p[2];
			a12 = p[3] - sin;
			a21 = p[4] + sin;
			a22 = cos + p[5];
		}

		static void Map(Subset subset, double[] p, int k, out double x, out double y)
		{
			double a11, a12, a21, a22;
			Linear(p, out a11, out a12, out a21, out a22);
			double dx = subset.Dx[k], dy = subset.Dy[k];
			double d = 1 + p[6] * dx + p[7] * dy;
			x = subset.X0 + (p[0] + a11 * dx + a12 * dy) / d;
			y = subset.Y0 + (p[1] + a21 * dx + a22 * dy) / d;
		}

		internal static void MapCentre(Subset subset, double[] p, out double x, out double y)
		{
			x = subset.X0 + p[0];
			y = subset.Y0 + p[1];
		}

		static void Jacobian(Subset subset, double[] p, int k, double[] jx, double[] jy)
		{
			double a11, a12, a21, a22;
			Linear(p, out a11, out a12, out a21, out a22);
			double cos = Math.Cos(p[8]), sin = Math.Sin(p[8]);
			double dx = subset.Dx[k], dy = subset.Dy[k];
			double d = 1 + p[6] * dx + p[7] * dy;
			double nx = p[0] + a11 * dx + a12 * dy, ny = p[1] + a21 * dx + a22 * dy;
			Array.Clear(jx, 0, ParameterCount);
			Array.Clear(jy, 0, ParameterCount);
			jx[0] = 1 / d; jx[2] = dx / d; jx[3] = dy / d;
			jy[1] = 1 / d; jy[4] = dx / d; jy[5] = dy / d;
			jx[6] = -nx * dx / (d * d); jx[7] = -nx * dy / (d * d);
			jy[6] = -ny * dx / (d * d); jy[7] = -ny * dy / (d * d);
			jx[8] = (-sin * dx - cos * dy) / d;
			jy[8] = (cos * dx - sin * dy) / d;
		}

		/// <summary>
		/// The shape parameters around (x0, y0) that a transformation of the whole image gives.
		/// </summary>
		internal static double[] ToParameters(Transformation t, double x0, double y0)
		{
			var p = new double[ParameterCount];
			if (t == null)
			{
				return p;
			}
			double k = t.Px * x0 + t.Py * y0 + 1;
			p[0] = (t.Sxx * x0 + t.Sxy * y0 + t.Tx) / k - x0;
			p[1] = (t.Syx * x0 + t.Syy * y0 + t.Ty) / k - y0;
			p[2] = (t.Sxx - x0 * t.Px) / k - 1;
			p[3] = (t.Sxy - x0 * t.Py) / k;
			p[4] = (t.Syx - y0 * t.Px) / k;
			p[5] = (t.Syy - y0 * t.Py) / k - 1;
			p[6] = t.Px / k;
			p[7] = t.Py / k;
			return p;
		}

		/// <summary>
		/// The transformation of the whole image that the shape parameters around (x0, y0) give.
		/// </summary>
		internal static Transformation ToTransformation(double[] p, double x0, double y0)
		{
			double a11, a12, a21, a22;
			Linear(p, out a11, out a12, out a21, out a22);
			double sxx = x0 * p[6] + a11, sxy = x0 * p[7] + a12;
			double syx = y0 * p[6] + a21, syy = y0 * p[7] + a22;
			double tx = x0 + p[0] - sxx * x0 - sxy * y0;
			double ty = y0 + p[1] - syx * x0 - syy * y0;
			double c = 1 - p[6] * x0 - p[7] * y0;
			return new Transformation(sxx / c, sxy / c, tx / c, syx / c, syy / c, ty / c, p[6] / c, p[7] / c);
		}
	}
}
