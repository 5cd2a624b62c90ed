using System;
using System.Linq;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// Measures widths across a measuring line: the ends of each reference width (points on the
	/// specimen's edges) are followed by correlation from the first image detected, which is the
	/// reference, starting from where the measuring line's move puts them. With the anchor option
	/// each width is measured on the perpendicular to the current line through its anchor (where it
	/// crossed the reference line), keeping its share of the line.
	/// </summary>
	public partial class WidthDetector
	{
		readonly PointD[] m_starts;
		readonly PointD[] m_ends;
		readonly bool m_useAnchor;
		readonly CorrelationOptions2D m_correlationOptions;
		SequenceCorrelator2D m_correlator;
		PointD m_referenceLineStart;
		PointD m_referenceLineEnd;
		double[] m_anchors;

		public WidthDetector(PointD[] starts, PointD[] ends, WidthDetectorOptions options, CorrelationOptions2D correlationOptions)
		{
			if (starts == null) throw new ArgumentNullException("starts");
			if (ends == null) throw new ArgumentNullException("ends");
			if (starts.Length != ends.Length) throw new DicException("There must be one end for each start.");
			if (correlationOptions == null) throw new ArgumentNullException("correlationOptions");
			m_starts = (PointD[])starts.Clone();
			m_ends = (PointD[])ends.Clone();
			m_useAnchor = options != null && options.UseAnchorPointToGetPerpendicularLocation;
			m_correlationOptions = correlationOptions.Clone();
		}

		/// <summary>
		/// One width for each reference width, null where an end is lost.
		/// </summary>
		public Width?[] Detect(DicImage image, PointD lineStart, PointD lineEnd, CancellationToken cancellationToken)
		{
			if (image == null) throw new ArgumentNullException("image");
			int count = m_starts.Length;
			var result = new Width?[count];
			PointD?[] starts, ends;
			if (m_correlator == null)
			{
				m_referenceLineStart = lineStart;
				m_referenceLineEnd = lineEnd;
				m_anchors = Enumerable.Range(0, count).Select(i => AnchorShare(m_starts[i], m_ends[i])).ToArray();
				m_correlator = new SequenceCorrelator2D(image, m_starts.Concat(m_ends).ToArray(), m_correlationOptions);
				starts = m_starts.Select(p => (PointD?)p).ToArray();
				ends = m_ends.Select(p => (PointD?)p).ToArray();
			}
			else
			{
				var move = LineMove(lineStart, lineEnd);
				var estimates = Enumerable.Repeat(move, 2 * count).ToArray();
				var found = m_correlator.Compute(image, estimates, cancellationToken);
				starts = new PointD?[count];
				ends = new PointD?[count];
				for (int i = 0; i < count; i++)
				{
					if (found[i] != null) starts[i] = found[i].MapPoint(m_starts[i]);
					if (found[count + i] != null) ends[i] = found[count + i].MapPoint(m_ends[i]);
				}
			}

			for (int i = 0; i < count; i++)
			{
				if (!starts[i].HasValue || !ends[i].HasValue) continue;
				PointD start = starts[i].Value, end = ends[i].Value;
				if (m_useAnchor)
				{
					double dx = lineEnd.X - lineStart.X, dy = lineEnd.Y - lineStart.Y;
					double length = Math.Sqrt(dx * dx + dy * dy);
					if (length > 0)
					{
						var anchor = new PointD(lineStart.X + m_anchors[i] * dx, lineStart.Y + m_anchors[i] * dy);
						double nx = -dy / length, ny = dx / length;
						start = Across(anchor, nx, ny, start);
						end = Across(anchor, nx, ny, end);
					}
				}
				double wx = end.X - start.X, wy = end.Y - start.Y;
				result[i] = new Width { StartPoint = start, EndPoint = end, Distance = Math.Sqrt(wx * wx + wy * wy) };
			}
			return result;
		}

		static PointD Across(PointD anchor, double nx, double ny, PointD point)
		{
			double s = (point.X - anchor.X) * nx + (point.Y - anchor.Y) * ny;
			return new PointD(anchor.X + s * nx, anchor.Y + s * ny);
		}

		/// <summary>
		/// Where the width crosses the reference line, as a share of the line from its start.
		/// </summary>
		double AnchorShare(PointD start, PointD end)
		{
			double lx = m_referenceLineEnd.X - m_referenceLineStart.X, ly = m_referenceLineEnd.Y - m_referenceLineStart.Y;
			double wx = end.X - start.X, wy = end.Y - start.Y;
			double length2 = lx * lx + ly * ly;
			if (length2 <= 0) return 0;
			double denominator = lx * wy - ly * wx;
			if (Math.Abs(denominator) < 1e-12)
			{
				// Parallel to the line: the share of its middle.
				return ((start.X + end.X) / 2 - m_referenceLineStart.X) * lx / length2 + ((start.Y + end.Y) / 2 - m_referenceLineStart.Y) * ly / length2;
			}
			return ((start.X - m_referenceLineStart.X) * wy - (start.Y - m_referenceLineStart.Y) * wx) / denominator;
		}

		/// <summary>
		/// The rotation, scale and shift that carry the reference line onto the current one.
		/// </summary>
		Transformation LineMove(PointD lineStart, PointD lineEnd)
		{
			double rx = m_referenceLineEnd.X - m_referenceLineStart.X, ry = m_referenceLineEnd.Y - m_referenceLineStart.Y;
			double cx = lineEnd.X - lineStart.X, cy = lineEnd.Y - lineStart.Y;
			double length2 = rx * rx + ry * ry;
			if (length2 <= 0) return null;
			double a = (rx * cx + ry * cy) / length2, b = (rx * cy - ry * cx) / length2;
			double tx = lineStart.X - (a * m_referenceLineStart.X - b * m_referenceLineStart.Y);
			double ty = lineStart.Y - (b * m_referenceLineStart.X + a * m_referenceLineStart.Y);
			return new Transformation(a, -b, tx, b, a, ty, 0, 0);
		}
	}
}
