using Qualato.Geometry;

namespace PatternFinding
{
	/// <summary>
	/// Options of the line detector: it walks from Center along Orientation and reports the lines
	/// it crosses.
	/// </summary>
	public class LineDetectorOptions
	{
		/// <summary>
		/// The point the scan goes through, relative to the image: (0, 0) is the first pixel and
		/// (1, 1) the last.
		/// </summary>
		public Point2<float> Center { get; set; } = new Point2<float>(0.5f, 0.5f);

		/// <summary>
		/// The axis the scan walks along.
		/// </summary>
		public Orientation Orientation { get; set; } = Orientation.X;

		/// <summary>
		/// How many lines to report, those nearest Center; 0 reports all.
		/// </summary>
		public uint Count { get; set; } = 2;

		/// <summary>
		/// Longest line, in pixels, measured across the scan.
		/// </summary>
		public uint MaxLineLength { get; set; } = 10000;

		/// <summary>
		/// Shortest line, in pixels, measured across the scan.
		/// </summary>
		public uint MinLineLength { get; set; } = 10;
	}
}
