using System;
using System.Drawing;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	public static partial class PatternAnalyzer
	{
		/// <summary>
		/// Rates the pattern in the template around a point for correlation: its contrast, how
		/// sharply its correlation falls off when it is moved by a pixel, and how unlike itself it is
		/// farther away (a repeated or stripy pattern matches itself elsewhere). A flat template is
		/// Unusable; Undetermined where the template leaves the image. Only Unusable, Poor and Good
		/// are given.
		/// </summary>
		public static Quality EstimateQuality(DicImage image, PointD point, CorrelationOptions options)
		{
			if (image == null) throw new ArgumentNullException("image");
			if (options == null) throw new ArgumentNullException("options");
			var correlation = new SubsetCorrelation(new CorrelationOptions
			{
				TemplateSizeWidth = options.TemplateSizeWidth,
				TemplateSizeHeight = options.TemplateSizeHeight,
				Speed = CorrelationSpeed.Slow,
				Interpolation = CorrelationInterpolation.Linear,
				Parameters = CorrelatedParameters.Translate
			});
			var interpolated = new InterpolatedImage(image.Data, image.Width, image.Height, CorrelationInterpolation.Linear);

			double halfWidth = (options.TemplateSizeWidth - 1) / 2.0, halfHeight = (options.TemplateSizeHeight - 1) / 2.0;
			if (point.X - halfWidth < 0 || point.Y - halfHeight < 0 || point.X + halfWidth > image.Width - 1 || point.Y + halfHeight > image.Height - 1)
			{
				return Quality.Undetermined;
			}

			var subset = correlation.CreateSubset(interpolated, point.X, point.Y);
			if (subset == null) return Quality.Unusable;

			double deviation = Deviation(interpolated, subset);
			double neighbour = double.NegativeInfinity, far = double.NegativeInfinity;
			int reach = Math.Max(3, Math.Min(options.TemplateSizeWidth, options.TemplateSizeHeight) / 2);
			var p = new double[SubsetCorrelation.ParameterCount];
			for (int dy = -reach; dy <= reach; dy++)
			{
				for (int dx = -reach; dx <= reach; dx++)
				{
					int distance = Math.Max(Math.Abs(dx), Math.Abs(dy));
					if (distance == 0) continue;
					p[0] = dx;
					p[1] = dy;
					double zncc = SubsetCorrelation.Zncc(subset, interpolated, p);
					if (distance == 1) neighbour = Math.Max(neighbour, zncc);
					else if (distance >= 3) far = Math.Max(far, zncc);
				}
			}

			// No contrast, or a pattern that barely changes when moved: nothing to correlate on.
			if (deviation < 4 || neighbour > 0.98 || far > 0.95) return Quality.Unusable;
			if (deviation >= 10 && neighbour < 0.9 && far < 0.6) return Quality.Good;
			return Quality.Poor;
		}

		/// <summary>
		/// Standard deviation of the grey values of the template.
		/// </summary>
		static double Deviation(InterpolatedImage image, Subset subset)
		{
			double sum = 0, sum2 = 0;
			int n = subset.Dx.Length;
			for (int k = 0; k < n; k++)
			{
				double v = image.Sample(subset.X0 + subset.Dx[k], subset.Y0 + subset.Dy[k]);
				sum += v;
				sum2 += v * v;
			}
			double mean = sum / n;
			return Math.Sqrt(Math.Max(0, sum2 / n - mean * mean));
		}
	}

	public static class CorrelationTools
	{
		/// <summary>
		/// The smallest square template side (odd, from 9 to 101 pixels) whose pattern at the point is
		/// rated Good; null where none is, or the template leaves the image first.
		/// </summary>
		public static int? FindOptimalTemplateSize(DicImage dicImage, Point point, CorrelationOptions correlationOptions)
		{
			if (dicImage == null) throw new ArgumentNullException("dicImage");
			if (correlationOptions == null) throw new ArgumentNullException("correlationOptions");
			var options = correlationOptions.Clone();
			for (int side = 9; side <= 101; side += 2)
			{
				options.TemplateSizeWidth = options.TemplateSizeHeight = side;
				var quality = PatternAnalyzer.EstimateQuality(dicImage, new PointD(point.X, point.Y), options);
				if (quality == PatternAnalyzer.Quality.Undetermined) return null;
				if (quality == PatternAnalyzer.Quality.Good) return side;
			}
			return null;
		}
	}

	public static class BlurMetricComputer
	{
		/// <summary>
		/// The pixels in focus, [row, column]: where the image's fine detail (the magnitude of its
		/// 3 x 3 Laplacian) is strong, at least three times its median over the image and at least
		/// eight grey levels.
		/// </summary>
		public static bool[,] ComputeFocusedPixelsMask(DicImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			int w = image.Width, h = image.Height;
			var data = image.Data;
			var laplacian = new int[w * h];
			for (int y = 1; y < h - 1; y++)
				for (int x = 1; x < w - 1; x++)
				{
					int i = y * w + x;
					laplacian[i] = Math.Abs(4 * data[i] - data[i - 1] - data[i + 1] - data[i - w] - data[i + w]);
				}
			var histogram = new int[4 * 255 + 1];
			foreach (var value in laplacian) histogram[value]++;
			int median = 0;
			for (int seen = 0; median < histogram.Length; median++)
			{
				seen += histogram[median];
				if (seen * 2 >= laplacian.Length) break;
			}
			int threshold = Math.Max(8, 3 * median);
			var mask = new bool[h, w];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) mask[y, x] = laplacian[y * w + x] >= threshold;
			return mask;
		}
	}

	/// <summary>
	/// The engine itself.
	/// </summary>
	public static class DigitalImageCorrelation
	{
		public static Version GetVersion()
		{
			return typeof(DigitalImageCorrelation).Assembly.GetName().Version;
		}
	}
}
