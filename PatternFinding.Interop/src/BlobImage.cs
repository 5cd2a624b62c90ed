using System;
using System.Collections.Generic;
using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Splits an 8-bit grey image at its Otsu threshold into 8-connected regions of dark and of
	/// bright pixels, with the moments the finders judge the regions' shapes by.
	/// </summary>
	internal sealed class BlobImage
	{
		/// <summary>
		/// Below this difference between the mean grey of the dark and of the bright pixels the
		/// image holds no pattern, only noise.
		/// </summary>
		private const double MinContrast = 30;

		private readonly int[] _labels;

		internal BlobImage(Matrix<byte> image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			Width = image.Width;
			Height = image.Height;
			Blobs = new List<Blob>();
			_labels = new int[Width * Height];
			int threshold;
			if (!FindThreshold(image.Data, out threshold))
			{
				for (int i = 0; i < _labels.Length; ++i) _labels[i] = -1;
				return;
			}
			for (int i = 0; i < _labels.Length; ++i) _labels[i] = -2;
			var stack = new Stack<int>();
			for (int start = 0; start < _labels.Length; ++start)
			{
				if (_labels[start] != -2) continue;
				var blob = new Blob(Blobs.Count, image.Data[start] <= threshold);
				Blobs.Add(blob);
				_labels[start] = blob.Label;
				stack.Push(start);
				while (stack.Count > 0)
				{
					int index = stack.Pop();
					int x = index % Width, y = index / Width;
					blob.Add(x, y, x == 0 || y == 0 || x == Width - 1 || y == Height - 1);
					for (int ny = Math.Max(0, y - 1); ny <= Math.Min(Height - 1, y + 1); ++ny)
					{
						for (int nx = Math.Max(0, x - 1); nx <= Math.Min(Width - 1, x + 1); ++nx)
						{
							int next = ny * Width + nx;
							if (_labels[next] == -2 && (image.Data[next] <= threshold) == blob.Dark)
							{
								_labels[next] = blob.Label;
								stack.Push(next);
							}
						}
					}
				}
			}
		}

		internal int Width { get; }

		internal int Height { get; }

		/// <summary>
		/// The regions, in the order of their first pixel row by row; empty for an image without
		/// contrast.
		/// </summary>
		internal List<Blob> Blobs { get; }

		/// <summary>
		/// The region label of a pixel, or -1 outside the image or where there are no regions.
		/// </summary>
		internal int LabelAt(int x, int y)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height) return -1;
			return _labels[y * Width + x];
		}

		/// <summary>
		/// The pixels of a region, as (x, y).
		/// </summary>
		internal IEnumerable<Point2<int>> PixelsOf(Blob blob)
		{
			for (int y = blob.MinY; y <= blob.MaxY; ++y)
				for (int x = blob.MinX; x <= blob.MaxX; ++x)
					if (_labels[y * Width + x] == blob.Label)
						yield return new Point2<int>(x, y);
		}

		/// <summary>
		/// The distance from a region's centre to its farthest pixel.
		/// </summary>
		internal double Reach(Blob blob)
		{
			var centre = blob.Centre;
			double farthest = 0;
			foreach (var p in PixelsOf(blob))
			{
				farthest = Math.Max(farthest, (p.X - centre.X) * (p.X - centre.X) + (p.Y - centre.Y) * (p.Y - centre.Y));
			}
			return Math.Sqrt(farthest);
		}

		/// <summary>
		/// Otsu's threshold: the grey level that best parts the histogram in two classes. False
		/// where the two classes' means lie less than MinContrast apart.
		/// </summary>
		private static bool FindThreshold(byte[] data, out int threshold)
		{
			var histogram = new long[256];
			foreach (var value in data) histogram[value]++;
			double total = data.Length, sum = 0;
			for (int i = 0; i < 256; ++i) sum += i * (double)histogram[i];
			double darkCount = 0, darkSum = 0, best = -1, bestContrast = 0;
			threshold = -1;
			for (int t = 0; t < 255; ++t)
			{
				darkCount += histogram[t];
				darkSum += t * (double)histogram[t];
				double brightCount = total - darkCount;
				if (darkCount == 0 || brightCount == 0) continue;
				double darkMean = darkSum / darkCount, brightMean = (sum - darkSum) / brightCount;
				double between = darkCount * brightCount * (brightMean - darkMean) * (brightMean - darkMean);
				if (between > best)
				{
					best = between;
					threshold = t;
					bestContrast = brightMean - darkMean;
				}
			}
			return threshold >= 0 && bestContrast >= MinContrast;
		}
	}

	/// <summary>
	/// One connected region of dark or of bright pixels.
	/// </summary>
	internal sealed class Blob
	{
		private double _sumX, _sumY, _sumXX, _sumYY, _sumXY;

		internal Blob(int label, bool dark)
		{
			Label = label;
			Dark = dark;
			MinX = MinY = int.MaxValue;
			MaxX = MaxY = int.MinValue;
		}

		internal int Label { get; }
		internal bool Dark { get; }
		internal int Area { get; private set; }
		internal int MinX { get; private set; }
		internal int MinY { get; private set; }
		internal int MaxX { get; private set; }
		internal int MaxY { get; private set; }
		internal bool TouchesBorder { get; private set; }

		internal Point2<float> Centre
		{
			get { return new Point2<float>((float)(_sumX / Area), (float)(_sumY / Area)); }
		}

		internal void Add(int x, int y, bool onBorder)
		{
			Area++;
			_sumX += x;
			_sumY += y;
			_sumXX += (double)x * x;
			_sumYY += (double)y * y;
			_sumXY += (double)x * y;
			MinX = Math.Min(MinX, x);
			MaxX = Math.Max(MaxX, x);
			MinY = Math.Min(MinY, y);
			MaxY = Math.Max(MaxY, y);
			TouchesBorder |= onBorder;
		}

		/// <summary>
		/// The variances along the region's principal axes (each pixel counted as a unit square)
		/// and the angle of the major axis from X, in radians.
		/// </summary>
		internal void Moments(out double major, out double minor, out double angle)
		{
			double cx = _sumX / Area, cy = _sumY / Area;
			double vxx = _sumXX / Area - cx * cx + 1.0 / 12;
			double vyy = _sumYY / Area - cy * cy + 1.0 / 12;
			double vxy = _sumXY / Area - cx * cy;
			double mean = (vxx + vyy) / 2;
			double spread = Math.Sqrt((vxx - vyy) * (vxx - vyy) / 4 + vxy * vxy);
			major = mean + spread;
			minor = mean - spread;
			angle = 0.5 * Math.Atan2(2 * vxy, vxx - vyy);
		}

		/// <summary>
		/// The area over that of the ellipse with the same moments: 1 for a filled ellipse, less
		/// for a ring, a cross or a scattered shape.
		/// </summary>
		internal double EllipseFill
		{
			get
			{
				double major, minor, angle;
				Moments(out major, out minor, out angle);
				return Area / (4 * Math.PI * Math.Sqrt(Math.Max(major * minor, 1e-12)));
			}
		}
	}
}
