using System;
using System.Collections.Generic;
using System.Linq;
using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Finds crosses (a plus or an X, of either polarity) lying wholly inside the image: regions
	/// whose centre lies on them and that a circle around the centre meets in four thin arms about
	/// a right angle apart.
	/// </summary>
	public class CrossFinder : IPatternFinder
	{
		private const int MinArea = 12;
		private const double MinArmRadius = 3;
		private const double MaxArmSkewDegrees = 25;

		public Point2<float>[] Find(Matrix<byte> image)
		{
			var blobs = new BlobImage(image);
			return blobs.Blobs.Where(b => !b.TouchesBorder && b.Area >= MinArea && IsCross(blobs, b))
				.Select(b => b.Centre).ToArray();
		}

		private static bool IsCross(BlobImage blobs, Blob blob)
		{
			var centre = blob.Centre;
			if (blobs.LabelAt((int)Math.Round(centre.X), (int)Math.Round(centre.Y)) != blob.Label)
			{
				return false;
			}
			double radius = 0.6 * blobs.Reach(blob);
			if (radius < MinArmRadius)
			{
				return false;
			}
			int samples = Math.Max(36, (int)(4 * Math.PI * radius));
			var inside = new bool[samples];
			for (int i = 0; i < samples; ++i)
			{
				double a = 2 * Math.PI * i / samples;
				inside[i] = blobs.LabelAt((int)Math.Round(centre.X + radius * Math.Cos(a)), (int)Math.Round(centre.Y + radius * Math.Sin(a))) == blob.Label;
			}
			if (inside.Count(s => s) > samples / 2)
			{
				return false;
			}
			// The middle of each arm, in samples round the circle.
			var arms = new List<double>();
			for (int i = 0; i < samples; ++i)
			{
				if (!inside[i] || inside[(i + samples - 1) % samples]) continue;
				int width = 0;
				while (inside[(i + width) % samples]) ++width;
				arms.Add(i + (width - 1) / 2.0);
			}
			if (arms.Count != 4)
			{
				return false;
			}
			for (int i = 0; i < 4; ++i)
			{
				double apart = ((arms[(i + 1) % 4] - arms[i] + samples) % samples) * 360.0 / samples;
				if (Math.Abs(apart - 90) > MaxArmSkewDegrees) return false;
			}
			return true;
		}
	}
}
