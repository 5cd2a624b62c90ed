using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Finds the centres of markers of one kind in an 8-bit grey image, in pixels.
	/// </summary>
	public interface IPatternFinder
	{
		/// <summary>
		/// Returns the centres found, or an empty array.
		/// </summary>
		Point2<float>[] Find(Matrix<byte> image);
	}
}
