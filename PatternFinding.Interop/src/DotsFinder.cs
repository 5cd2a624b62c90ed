using System.Linq;
using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Finds dark dots on a bright ground, lying wholly inside the image: small or large compact
	/// regions, less strictly round than circle markers (e.g. dots set with a pen).
	/// </summary>
	public class DotsFinder : IPatternFinder
	{
		private const int MinArea = 4;
		private const double MaxAxisRatio = 2.5;
		private const double MinFill = 0.7;

		public Point2<float>[] Find(Matrix<byte> image)
		{
			var blobs = new BlobImage(image);
			return blobs.Blobs.Where(b => b.Dark && !b.TouchesBorder && b.Area >= MinArea && IsCompact(b))
				.Select(b => b.Centre).ToArray();
		}

		private static bool IsCompact(Blob blob)
		{
			double major, minor, angle;
			blob.Moments(out major, out minor, out angle);
			return major <= MaxAxisRatio * MaxAxisRatio * minor && blob.EllipseFill >= MinFill;
		}
	}
}
