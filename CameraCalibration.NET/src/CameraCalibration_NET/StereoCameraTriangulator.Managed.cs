using System;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	public partial class StereoCameraTriangulator
	{
		/// <summary>
		/// Triangulates point pairs seen by the calibrated camera pair.
		/// </summary>
		public unsafe StereoCameraTriangulator(StereoCalibrationInfo calibration)
		{
			m_triangulator = (global::CameraCalibration.StereoCameraTriangulator *)NativeObject.Create(calibration ?? throw new ArgumentNullException(nameof (calibration)));
		}

		private unsafe StereoCalibrationInfo Calibration {
			get {
				if (m_triangulator == null) {
					throw new ObjectDisposedException(nameof (StereoCameraTriangulator));
				}
				return NativeObject.Get<StereoCalibrationInfo>(m_triangulator);
			}
		}

		/// <summary>
		/// The 3D point (mm, left camera coordinates) seen at left in the left image and at right
		/// in the right one (pixels). error receives the mean distance in pixels between those
		/// points and the 3D point seen back through the cameras.
		/// </summary>
		public PointD3D TriangulatePoint(PointD left, PointD right, ref double error)
		{
			PointD3D point = CalibrationMath.TriangulatePoint(Calibration, left, right, out double e);
			error = e;
			return point;
		}

		/// <summary>
		/// Triangulates the pairs index for index; errors, when given, receives each pair's error.
		/// </summary>
		public PointD3D[] TriangulatePoints(PointD[] leftPoints, PointD[] rightPoints, double[] errors)
		{
			if (leftPoints == null) {
				throw new ArgumentNullException(nameof (leftPoints));
			}
			if (rightPoints == null || rightPoints.Length != leftPoints.Length) {
				throw new ArgumentException("Each left point needs its right point.", nameof (rightPoints));
			}
			StereoCalibrationInfo calibration = Calibration;
			var result = new PointD3D[leftPoints.Length];
			for (int i = 0; i < result.Length; i++) {
				result[i] = CalibrationMath.TriangulatePoint(calibration, leftPoints[i], rightPoints[i], out double e);
				if (errors != null && i < errors.Length) {
					errors[i] = e;
				}
			}
			return result;
		}
	}
}
