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
		/// the projections of the left pixel's ray at growing depths. The ray is walked in the right
		/// camera's undistorted pixels (a straight line); a point is kept, distorted, where the lens
		/// model undistorts it back to the ray, so not where the radial polynomial folds.
		/// </summary>
		public IList<PointD> EpipolarCandidates(PointD left, int width, int height)
		{
			var ray = CalibrationMath.PixelToNormalized(m_calibration.Cameras[0], left);
			var right = m_calibration.Cameras[1];
			var candidates = new List<PointD>();
			PointD? last = null;
			double depth = 1, step = 0.01;
			for (int tries = 0; tries < 200000 && depth < 1e8; tries++)
			{
				double next = depth * (1 + step);
				var c = m_calibration.Positions[1].Apply(new PointD3D(ray.X * next, ray.Y * next, next));
				var projected = c.Z > 0 ? new PointD(right.CameraMatrix.FocalLengthX * c.X / c.Z + right.CameraMatrix.CenterX,
					right.CameraMatrix.FocalLengthY * c.Y / c.Z + right.CameraMatrix.CenterY) : (PointD?)null;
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
					var p = Distort(right, projected.Value);
					if (p.X >= 0 && p.Y >= 0 && p.X <= width - 1 && p.Y <= height - 1)
					{
						var back = Undistort(right, p);
						if (Math.Abs(back.X - projected.Value.X) + Math.Abs(back.Y - projected.Value.Y) < 0.1) candidates.Add(p);
					}
					last = projected;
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
