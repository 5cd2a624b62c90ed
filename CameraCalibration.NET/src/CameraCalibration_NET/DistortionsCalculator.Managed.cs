using System;
using System.Drawing;
using System.Linq;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	public partial class DistortionsCalculator
	{
		/// <summary>
		/// Removes and re-applies the lens distortion of the camera.
		/// </summary>
		public unsafe DistortionsCalculator(CameraInfo camera)
			: this((global::CameraCalibration.DistortionsRemover *)NativeObject.Create(camera ?? throw new ArgumentNullException(nameof (camera))))
		{
		}

		private unsafe CameraInfo Camera => NativeObject.Get<CameraInfo>(GetNative());

		/// <summary>
		/// Where the camera would see the points without its lens distortion (pixels).
		/// </summary>
		public PointF[] UndistortPoints(PointF[] points)
		{
			CameraInfo camera = Camera;
			return points.Select(p => ToPointF(CalibrationMath.UndistortPoint(camera, new PointD(p.X, p.Y)))).ToArray();
		}

		/// <summary>
		/// Where the camera sees undistorted points through its lens (pixels).
		/// </summary>
		public PointF[] DistortPoints(PointF[] points)
		{
			CameraInfo camera = Camera;
			return points.Select(p => ToPointF(CalibrationMath.DistortPoint(camera, new PointD(p.X, p.Y)))).ToArray();
		}

		/// <summary>
		/// Fills image[row, column] with the distance in pixels between that pixel of the
		/// undistorted image and the pixel of the camera image it comes from.
		/// </summary>
		private void CalcUndistortEuclideanMapNative<T>(T[,] image, out double min, out double max)
		{
			CameraInfo camera = Camera;
			var floats = image as float[,];
			var doubles = image as double[,];
			min = double.MaxValue;
			max = double.MinValue;
			for (int y = 0; y < image.GetLength(0); y++) {
				for (int x = 0; x < image.GetLength(1); x++) {
					PointD d = CalibrationMath.DistortPoint(camera, new PointD(x, y));
					double distance = Math.Sqrt((d.X - x) * (d.X - x) + (d.Y - y) * (d.Y - y));
					if (floats != null) {
						floats[y, x] = (float)distance;
					} else {
						doubles[y, x] = distance;
					}
					min = Math.Min(min, distance);
					max = Math.Max(max, distance);
				}
			}
			if (image.Length == 0) {
				min = max = 0;
			}
		}

		private static PointF ToPointF(PointD p)
		{
			return new PointF((float)p.X, (float)p.Y);
		}
	}
}
