using System;
using System.Collections.Generic;
using CameraCalibration_NET;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// The camera geometry of a stereo calibration as the engine uses it: projection into either
	/// camera, triangulation with its error, and epipolar lines. The maths is CameraCalibration's
	/// (CalibrationMath).
	/// </summary>
	internal class StereoGeometry
	{
		readonly StereoCalibrationInfo m_calibration;

		public StereoGeometry(StereoCalibrationInfo calibration)
		{
			m_calibration = calibration;
		}

		/// <summary>
		/// The (distorted) pixel where a point of the left camera's space appears in a camera; null
		/// behind it.
		/// </summary>
		public PointD? Project(PointD3D point, int camera)
		{
			var inCamera = m_calibration.Positions[camera].Apply(point);
			if (!(inCamera.Z > 0)) return null;
			return CalibrationMath.ProjectPoint(m_calibration.Cameras[camera], m_calibration.Positions[camera], point);
		}

		/// <summary>
		/// The point seen at a left and a right pixel; error is the mean reprojection error in pixels.
		/// </summary>
		public PointD3D Triangulate(PointD left, PointD right, out double error)
		{
			return CalibrationMath.TriangulatePoint(m_calibration, left, right, out error);
		}

		/// <summary>
		/// Pixels of the right image along the epipolar line of a left pixel, about one pixel apart:
		/// the projections of the left pixel's ray at growing depths.
		/// </summary>
		public IList<PointD> EpipolarCandidates(PointD left, int width, int height)
		{
			var ray = CalibrationMath.PixelToNormalized(m_calibration.Cameras[0], left);
			var candidates = new List<PointD>();
			PointD? last = null;
			double depth = 1, step = 0.01;
			for (int tries = 0; tries < 200000 && depth < 1e8; tries++)
			{
				double next = depth * (1 + step);
				var projected = Project(new PointD3D(ray.X * next, ray.Y * next, next), 1);
				if (projected.HasValue && last.HasValue)
				{
					double dx = projected.Value.X - last.Value.X, dy = projected.Value.Y - last.Value.Y;
					double distance = Math.Sqrt(dx * dx + dy * dy);
					if (distance > 2 && step > 1e-9)
					{
						// Too far for one pixel: a smaller step from the same depth.
						step /= 2;
						continue;
					}
					if (distance < 0.5)
					{
						step *= 2;
						depth = next;
						continue;
					}
				}
				if (projected.HasValue)
				{
					var p = projected.Value;
					if (p.X >= 0 && p.Y >= 0 && p.X <= width - 1 && p.Y <= height - 1) candidates.Add(p);
					last = p;
				}
				depth = next;
			}
			return candidates;
		}

		public static PointD Distort(CameraInfo camera, PointD undistorted)
		{
			return camera == null ? undistorted : CalibrationMath.DistortPoint(camera, undistorted);
		}

		public static PointD Undistort(CameraInfo camera, PointD distorted)
		{
			return camera == null ? distorted : CalibrationMath.UndistortPoint(camera, distorted);
		}
	}
}
