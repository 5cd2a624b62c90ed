using System;
using System.Collections.Generic;
using System.Linq;
using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Walks one row (Orientation X) or column (Y) through the options' centre and reports where
	/// it crosses lines: thin regions, dark or bright, whose length across the walk lies between
	/// the options' limits.
	/// </summary>
	public class LineDetector
	{
		/// <summary>
		/// A line is at least this many times longer than it is wide.
		/// </summary>
		private const int MinLengthToWidth = 3;

		/// <summary>
		/// Returns the crossing points in pixels, in order along the walk: the options' Count of
		/// lines nearest the centre, or all where Count is 0. Null where no line is crossed.
		/// </summary>
		public Point2<float>[] Detect(Matrix<byte> image, LineDetectorOptions options)
		{
			if (options == null) throw new ArgumentNullException("options");
			var blobs = new BlobImage(image);
			bool alongX = options.Orientation == Orientation.X;
			int length = alongX ? blobs.Width : blobs.Height;
			float centre = alongX ? options.Center.X * (blobs.Width - 1) : options.Center.Y * (blobs.Height - 1);
			float across = alongX ? options.Center.Y * (blobs.Height - 1) : options.Center.X * (blobs.Width - 1);
			int line = (int)Math.Round(across);
			if (line < 0 || line >= (alongX ? blobs.Height : blobs.Width)) return null;

			var crossings = new List<float>();
			for (int i = 0; i < length;)
			{
				int label = alongX ? blobs.LabelAt(i, line) : blobs.LabelAt(line, i);
				int start = i;
				while (i < length && (alongX ? blobs.LabelAt(i, line) : blobs.LabelAt(line, i)) == label) ++i;
				if (label < 0) continue;
				var blob = blobs.Blobs[label];
				int width = i - start;
				long lineLength = alongX ? blob.MaxY - blob.MinY + 1 : blob.MaxX - blob.MinX + 1;
				if (lineLength < options.MinLineLength || lineLength > options.MaxLineLength) continue;
				// A line's run across the walk is narrow, and its area about its length times that run.
				if (lineLength < MinLengthToWidth * width || blob.Area > 2 * lineLength * width) continue;
				crossings.Add((start + i - 1) / 2f);
			}
			if (crossings.Count == 0) return null;

			IEnumerable<float> kept = crossings;
			if (options.Count > 0)
			{
				kept = crossings.OrderBy(c => Math.Abs(c - centre)).Take((int)Math.Min(options.Count, int.MaxValue));
			}
			return kept.OrderBy(c => c)
				.Select(c => alongX ? new Point2<float>(c, across) : new Point2<float>(across, c)).ToArray();
		}
	}
}
