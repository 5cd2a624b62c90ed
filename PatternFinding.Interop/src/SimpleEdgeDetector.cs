using System;
using System.Collections.Generic;
using System.Linq;
using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Walks one row (Direction X) or column (Y) through the options' centre and reports the grey
	/// steps (edges) nearest the centre on each side, to sub-pixel accuracy.
	/// </summary>
	public class SimpleEdgeDetector
	{
		/// <summary>
		/// The least grey step across two pixels that counts as an edge.
		/// </summary>
		private const double MinEdgeStrength = 20;

		/// <summary>
		/// Returns the edges in pixels, in order along the walk: up to BeforeCenterCount before
		/// the centre and AfterCenterCount after it, within MaxDistanceFromCenter (0: up to the
		/// border). Empty where none is found or the centre lies outside the image.
		/// </summary>
		public Point2<float>[] Detect(Matrix<byte> image, SimpleEdgeDetectorOptions options)
		{
			if (image == null) throw new ArgumentNullException("image");
			if (options == null) throw new ArgumentNullException("options");
			bool alongX = options.Direction == Orientation.X;
			int length = alongX ? image.Width : image.Height;
			int lines = alongX ? image.Height : image.Width;
			float centre = alongX ? options.Center.X * (image.Width - 1) : options.Center.Y * (image.Height - 1);
			float across = alongX ? options.Center.Y * (image.Height - 1) : options.Center.X * (image.Width - 1);
			int line = (int)Math.Round(across);
			if (line < 0 || line >= lines || length < 3) return new Point2<float>[0];

			// The walked line and its two neighbours are averaged against noise.
			var profile = new double[length];
			for (int l = Math.Max(0, line - 1); l <= Math.Min(lines - 1, line + 1); ++l)
			{
				for (int i = 0; i < length; ++i)
				{
					profile[i] += alongX ? image.Get(l, i) : image.Get(i, l);
				}
			}
			var step = new double[length];
			for (int i = 1; i < length - 1; ++i) step[i] = Math.Abs(profile[i + 1] - profile[i - 1]);
			double lineCount = Math.Min(lines - 1, line + 1) - Math.Max(0, line - 1) + 1;

			int from = 1, to = length - 2;
			if (options.MaxDistanceFromCenter > 0)
			{
				from = Math.Max(from, (int)Math.Ceiling(centre - options.MaxDistanceFromCenter));
				to = Math.Min(to, (int)Math.Floor(centre + options.MaxDistanceFromCenter));
			}
			if (from > to) return new Point2<float>[0];
			// Weak steps beside a strong edge are texture, not edges.
			double threshold = Math.Max(MinEdgeStrength * lineCount, step.Skip(from).Take(to - from + 1).Max() / 2);

			var before = new List<float>();
			var after = new List<float>();
			for (int i = from; i <= to; ++i)
			{
				double previous = step[i - 1], next = step[i + 1];
				if (step[i] < threshold || step[i] < previous || step[i] <= next) continue;
				// The peak of the parabola through the step and its neighbours.
				double bend = previous - 2 * step[i] + next;
				float position = (float)(i + (bend == 0 ? 0 : 0.5 * (previous - next) / bend));
				if (options.MaxDistanceFromCenter > 0 && Math.Abs(position - centre) > options.MaxDistanceFromCenter) continue;
				(position < centre ? before : after).Add(position);
			}
			return before.OrderByDescending(p => p).Take((int)Math.Min(options.BeforeCenterCount, int.MaxValue))
				.Concat(after.OrderBy(p => p).Take((int)Math.Min(options.AfterCenterCount, int.MaxValue)))
				.OrderBy(p => p)
				.Select(p => alongX ? new Point2<float>(p, across) : new Point2<float>(across, p)).ToArray();
		}
	}
}
