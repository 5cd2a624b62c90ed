using Qualato.Geometry;

namespace PatternFinding
{
	/// <summary>
	/// Options of the simple edge detector: it walks from Center along Direction, both ways, and
	/// reports the edges nearest Center on each side.
	/// </summary>
	public class SimpleEdgeDetectorOptions
	{
		/// <summary>
		/// The axis the detector walks along.
		/// </summary>
		public Orientation Direction { get; set; } = Orientation.X;

		/// <summary>
		/// Where the walk starts, relative to the image: (0, 0) is the first pixel and (1, 1) the
		/// last.
		/// </summary>
		public Point2<float> Center { get; set; } = new Point2<float>(0.5f, 0.5f);

		/// <summary>
		/// How many edges to report after Center (towards larger coordinates).
		/// </summary>
		public uint AfterCenterCount { get; set; } = 1;

		/// <summary>
		/// How many edges to report before Center (towards smaller coordinates).
		/// </summary>
		public uint BeforeCenterCount { get; set; } = 1;

		/// <summary>
		/// How far from Center, in pixels, edges are searched; 0 searches up to the image border.
		/// </summary>
		public uint MaxDistanceFromCenter { get; set; }
	}
}
