using System;
using System.Linq;
using System.Runtime.InteropServices;
using DigitalImageCorrelation_native;
using Qualato.Geometry;

namespace PatternFinding.Interop
{
	/// <summary>
	/// The managed half of CircleMarkerFinder: finds filled circles, dark on bright or bright on
	/// dark, that lie wholly inside the image, from a radius of about 5 pixels. The native block
	/// only marks the finder as alive (the other half's disposal sets it to null).
	/// </summary>
	public partial class CircleMarkerFinder
	{
		private const int MinArea = 70;
		private const double MaxAxisRatio = 1.3;
		private const double FillTolerance = 0.15;

		/// <summary>
		/// The least share of the disc through the farthest pixel that a circle fills: about 0.83
		/// and more for a circle, at most 0.76 for a square.
		/// </summary>
		private const double MinRoundness = 0.78;

		public unsafe CircleMarkerFinder()
			: this((PatternFinder*)Marshal.AllocHGlobal(sizeof(PatternFinder)))
		{
		}

		~CircleMarkerFinder()
		{
			Dispose(false);
		}

		/// <summary>
		/// Returns the centres of the circles found, in pixels.
		/// </summary>
		public unsafe Point2<float>[] Find(Matrix<byte> image)
		{
			GetNative();
			var blobs = new BlobImage(image);
			return blobs.Blobs.Where(b => !b.TouchesBorder && b.Area >= MinArea && IsRound(blobs, b))
				.Select(b => b.Centre).ToArray();
		}

		private static bool IsRound(BlobImage blobs, Blob blob)
		{
			double major, minor, angle;
			blob.Moments(out major, out minor, out angle);
			// The variances go as the squares of the axes.
			if (major > MaxAxisRatio * MaxAxisRatio * minor || Math.Abs(blob.EllipseFill - 1) > FillTolerance)
			{
				return false;
			}
			// Half a pixel is added as the farthest pixel's own extent.
			double reach = blobs.Reach(blob) + 0.5;
			return blob.Area >= MinRoundness * Math.PI * reach * reach;
		}

		private unsafe void FreeNative()
		{
			if (m_native != null)
			{
				Marshal.FreeHGlobal((IntPtr)m_native);
				m_native = null;
			}
		}
	}
}
