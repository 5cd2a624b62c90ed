using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// Finds the tip of a crack growing along an axis: each image, brought onto the reference image
	/// through the move of the anchor points, is compared with the reference in a window as wide as
	/// the analysed area at every pixel of the axis; where their correlation breaks down the
	/// surface has opened. The tip is the farthest such place reached from the axis start without a
	/// gap longer than the window. Places outside the premask polygons are not analysed.
	/// </summary>
	public class CrackDetector : IDisposable
	{
		const double CrackZncc = 0.5;

		readonly InterpolatedImage m_reference;
		readonly PointD m_start;
		readonly PointD m_end;
		readonly int m_window;
		readonly PointF[] m_referenceAnchors;
		readonly double m_blurRadius;
		readonly ClippedPolygons m_premask;

		public CrackDetector(DicImage referenceImage, Point axisStart, Point axisEnd, double analyzedAreaWidth,
			PointF[] anchorPoints, double blurRadius, ClippedPolygons premaskClippingPolygons)
		{
			if (referenceImage == null) throw new ArgumentNullException("referenceImage");
			m_blurRadius = blurRadius;
			m_reference = new InterpolatedImage(Blur(referenceImage), referenceImage.Width, referenceImage.Height, CorrelationInterpolation.Linear);
			m_start = new PointD(axisStart.X, axisStart.Y);
			m_end = new PointD(axisEnd.X, axisEnd.Y);
			m_window = Math.Max(3, (int)Math.Round(analyzedAreaWidth) | 1);
			m_referenceAnchors = anchorPoints == null ? new PointF[0] : (PointF[])anchorPoints.Clone();
			m_premask = premaskClippingPolygons;
		}

		/// <summary>
		/// The crack tip in the image, null where no crack is found.
		/// </summary>
		public PointF? Detect(DicImage image, PointF[] anchorPoints)
		{
			if (image == null) throw new ArgumentNullException("image");
			var move = AnchorMove(anchorPoints);
			if (move == null) return null;
			var current = new InterpolatedImage(Blur(image), image.Width, image.Height, CorrelationInterpolation.Linear);

			double ax = m_end.X - m_start.X, ay = m_end.Y - m_start.Y;
			double length = Math.Sqrt(ax * ax + ay * ay);
			if (length < 1) return null;
			double ux = ax / length, uy = ay / length;
			int half = m_window / 2;
			var reference = new double[m_window * m_window];
			var moved = new double[m_window * m_window];

			PointD? tip = null;
			double lastCrack = double.NaN;
			for (double s = 0; s <= length; s += 1)
			{
				var p = new PointD(m_start.X + s * ux, m_start.Y + s * uy);
				if (m_premask != null && !m_premask.Contains(p.X, p.Y)) continue;
				if (!double.IsNaN(lastCrack) && s - lastCrack > m_window) break;
				if (double.IsNaN(lastCrack) && tip == null && s > m_window) break;

				int k = 0;
				for (int j = -half; j <= half; j++)
					for (int i = -half; i <= half; i++, k++)
					{
						// The window runs along and across the axis.
						double x = p.X + i * ux - j * uy, y = p.Y + i * uy + j * ux;
						reference[k] = m_reference.Sample(x, y);
						var q = move.MapPoint(new PointD(x, y));
						moved[k] = current.Sample(q.X, q.Y);
					}
				bool referenceTextured = SubsetCorrelation.Normalize(reference, 0.5);
				bool movedTextured = SubsetCorrelation.Normalize(moved, 0.5);
				double zncc = referenceTextured && movedTextured ? reference.Zip(moved, (a, b) => a * b).Sum() : (referenceTextured == movedTextured ? 1 : 0);
				if (zncc < CrackZncc)
				{
					lastCrack = s;
					tip = move.MapPoint(p);
				}
			}
			if (!tip.HasValue) return null;
			return new PointF((float)tip.Value.X, (float)tip.Value.Y);
		}

		/// <summary>
		/// The move from the reference image into the current one that the anchors give: a
		/// translation for one anchor, rotation and scale for two, affine for more; none without
		/// anchors. Null where the anchors do not match.
		/// </summary>
		Transformation AnchorMove(PointF[] anchorPoints)
		{
			var current = anchorPoints ?? new PointF[0];
			if (current.Length != m_referenceAnchors.Length) return null;
			if (current.Length == 0) return LinearAlgebra.Identity();
			var reference = m_referenceAnchors.Select(p => new PointD3D(p.X, p.Y, 0)).ToArray();
			var moved = current.Select(p => new PointD3D(p.X, p.Y, 0)).ToArray();
			var deformation = DeformationComputer.FitXY(reference, moved);
			if (deformation == null) return null;
			var f = deformation.Gradient;
			var r = deformation.ReferenceCentre;
			var c = deformation.CurrentCentre;
			return new Transformation(f[0, 0], f[0, 1], c.X - f[0, 0] * r.X - f[0, 1] * r.Y,
				f[1, 0], f[1, 1], c.Y - f[1, 0] * r.X - f[1, 1] * r.Y, 0, 0);
		}

		/// <summary>
		/// The pixels smoothed by a Gauss filter of the blur radius (as sigma).
		/// </summary>
		byte[] Blur(DicImage image)
		{
			var data = image.Data;
			if (!(m_blurRadius > 0)) return data;
			int w = image.Width, h = image.Height, reach = Math.Max(1, (int)Math.Ceiling(3 * m_blurRadius));
			var kernel = Enumerable.Range(-reach, 2 * reach + 1).Select(d => Math.Exp(-d * d / (2 * m_blurRadius * m_blurRadius))).ToArray();
			double total = kernel.Sum();
			var rows = new double[w * h];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					double sum = 0;
					for (int d = -reach; d <= reach; d++) sum += kernel[d + reach] * data[y * w + Math.Min(w - 1, Math.Max(0, x + d))];
					rows[y * w + x] = sum / total;
				}
			var result = new byte[w * h];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					double sum = 0;
					for (int d = -reach; d <= reach; d++) sum += kernel[d + reach] * rows[Math.Min(h - 1, Math.Max(0, y + d)) * w + x];
					result[y * w + x] = (byte)Math.Round(sum / total);
				}
			return result;
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Follows the length and direction of a crack from the axis start: the length is the distance
	/// from the start to the crack end, the angle the direction to the end from the place on the
	/// crack path the angle measurement distance behind it (from the start while the crack is
	/// shorter).
	/// </summary>
	public class CrackAnalyzer : IDisposable
	{
		readonly PointF m_start;
		readonly PointF m_end;
		readonly double m_angleMeasurementDistance;
		readonly List<PointF> m_path = new List<PointF>();
		double m_maxLength;

		public CrackAnalyzer(PointF axisStart, PointF axisEnd, double angleMeasurementDistance)
		{
			m_start = axisStart;
			m_end = axisEnd;
			m_angleMeasurementDistance = angleMeasurementDistance;
		}

		/// <summary>
		/// Takes the crack end of a new image; returns the crack length.
		/// </summary>
		public double ActualizeCrackEnd(PointF crackEnd)
		{
			m_path.Add(crackEnd);
			double length = Distance(m_start, crackEnd);
			m_maxLength = Math.Max(m_maxLength, length);
			return length;
		}

		/// <summary>
		/// The longest crack length so far.
		/// </summary>
		public double MaxLength()
		{
			return m_maxLength;
		}

		/// <summary>
		/// The crack direction in radians (from x towards y); the axis direction before any crack.
		/// </summary>
		public double GetAngle()
		{
			if (m_path.Count == 0) return Math.Atan2(m_end.Y - m_start.Y, m_end.X - m_start.X);
			var tip = m_path[m_path.Count - 1];
			var from = m_start;
			for (int i = m_path.Count - 2; i >= 0; i--)
			{
				if (Distance(m_path[i], tip) >= m_angleMeasurementDistance)
				{
					from = m_path[i];
					break;
				}
			}
			if (Distance(from, tip) < 1e-9) return Math.Atan2(m_end.Y - m_start.Y, m_end.X - m_start.X);
			return Math.Atan2(tip.Y - from.Y, tip.X - from.X);
		}

		static double Distance(PointF a, PointF b)
		{
			double dx = a.X - b.X, dy = a.Y - b.Y;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		public void Dispose()
		{
		}
	}
}
