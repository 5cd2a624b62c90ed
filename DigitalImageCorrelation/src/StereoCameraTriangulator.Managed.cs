using System;
using CameraCalibration_NET;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	public partial class StereoCameraTriangulator
	{
		StereoGeometry m_geometry;

		public StereoCameraTriangulator(StereoCalibrationInfo calibration)
		{
			if (calibration == null) throw new ArgumentNullException("calibration");
			m_geometry = new StereoGeometry(calibration);
		}

		/// <summary>
		/// The scene points seen at the pairs of left and right image points; errors, where given,
		/// receive each point's triangulation error.
		/// </summary>
		public PointD3D[] TriangulatePoints(PointD[] leftPoints, PointD[] rightPoints, double[] errors)
		{
			if (leftPoints == null) throw new ArgumentNullException("leftPoints");
			if (rightPoints == null) throw new ArgumentNullException("rightPoints");
			if (leftPoints.Length != rightPoints.Length) throw new DicException("There must be one right point for each left point.");
			// The constructor always sets the geometry, so it is null only once it has been
			// cleared after construction; that is reported as disposal.
			if (m_geometry == null) throw new ObjectDisposedException("StereoCameraTriangulator");
			var points = new PointD3D[leftPoints.Length];
			for (int i = 0; i < points.Length; i++)
			{
				double error;
				points[i] = m_geometry.Triangulate(leftPoints[i], rightPoints[i], out error);
				// The errors array may be null or shorter than the point arrays. Points past its
				// end get no error written, and any extra slots stay untouched.
				if (errors != null && i < errors.Length) errors[i] = error;
			}
			return points;
		}
	}
}
