using System;
using System.Collections.Generic;
using System.Linq;
using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Finds lines drawn dark on a bright ground, lying wholly inside the image, and returns the
	/// two ends of each (start, then end, along the line's main axis).
	/// </summary>
	public class MarkedLineFinder : IPatternFinder
	{
		private const int MinArea = 12;
		private const double MinAxisRatio = 5;

		public Point2<float>[] Find(Matrix<byte> image)
		{
			var blobs = new BlobImage(image);
			var ends = new List<Point2<float>>();
			foreach (var blob in blobs.Blobs.Where(b => b.Dark && !b.TouchesBorder && b.Area >= MinArea))
			{
				double major, minor, angle;
				blob.Moments(out major, out minor, out angle);
				if (major < MinAxisRatio * MinAxisRatio * minor) continue;
				var centre = blob.Centre;
				double cos = Math.Cos(angle), sin = Math.Sin(angle);
				var along = blobs.PixelsOf(blob).Select(p => (p.X - centre.X) * cos + (p.Y - centre.Y) * sin).ToArray();
				double first = along.Min(), last = along.Max();
				ends.Add(new Point2<float>((float)(centre.X + first * cos), (float)(centre.Y + first * sin)));
				ends.Add(new Point2<float>((float)(centre.X + last * cos), (float)(centre.Y + last * sin)));
			}
			return ends.ToArray();
		}
	}
}
