using System;
using System.Linq;
using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Finds crosses (a plus or an X, of either polarity) lying wholly inside the image: regions
	/// whose centre lies on them and that a circle around the centre meets in four thin arms.
	/// </summary>
	public class CrossFinder : IPatternFinder
	{
		private const int MinArea = 12;
		private const double MinArmRadius = 3;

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
			double reach = blobs.PixelsOf(blob).Max(p => Math.Sqrt((p.X - centre.X) * (p.X - centre.X) + (p.Y - centre.Y) * (p.Y - centre.Y)));
			double radius = 0.6 * reach;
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
			int arms = 0;
			for (int i = 0; i < samples; ++i)
			{
				if (inside[i] && !inside[(i + samples - 1) % samples]) arms++;
			}
			return arms == 4 && inside.Count(s => s) <= samples / 2;
		}
	}
}
