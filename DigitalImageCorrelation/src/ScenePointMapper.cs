using System;
using System.Linq;
using DigitalImageCorrelation;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// Maps points of the scene (mm) into the images of its cameras and back.
	/// </summary>
	public abstract class ScenePointMapper : IDisposable
	{
		public abstract int CameraCount { get; }

		/// <summary>
		/// Where the scene point appears in the camera's image; null where it cannot be seen.
		/// </summary>
		public abstract PointD? ProjectPoint(PointD3D point, int cameraIndex);

		/// <summary>
		/// The scene point seen at the image points (one per camera, null where a camera lost it);
		/// null where they do not determine it.
		/// </summary>
		public abstract PointD3D? ReconstructPoint(PointD?[] imagePoints);

		public virtual void Dispose()
		{
		}
	}
}

namespace CameraCalibration_NET
{
	/// <summary>
	/// A planar scene (z = 0) seen by cameras side by side: each camera maps scene millimetres to
	/// undistorted pixels by a projective transformation, then its lens distortion applies. A point
	/// seen by several cameras is the mean of what each of them sees.
	/// </summary>
	public class ScenePointMapper2D : ScenePointMapper
	{
		readonly Transformation[] m_projectionsToPx;
		readonly Transformation[] m_projectionsToMm;
		readonly CameraInfo[] m_cameras;

		public ScenePointMapper2D(Transformation[] projectionsToPx, CameraInfo[] cameras)
		{
			if (projectionsToPx == null) throw new ArgumentNullException("projectionsToPx");
			if (cameras != null && cameras.Length != projectionsToPx.Length) throw new DicException("There must be one camera for each projection.");
			m_projectionsToPx = (Transformation[])projectionsToPx.Clone();
			m_projectionsToMm = projectionsToPx.Select(LinearAlgebra.Invert).ToArray();
			m_cameras = cameras == null ? new CameraInfo[projectionsToPx.Length] : (CameraInfo[])cameras.Clone();
		}

		public override int CameraCount
		{
			get { return m_projectionsToPx.Length; }
		}

		public override PointD? ProjectPoint(PointD3D point, int cameraIndex)
		{
			var projection = m_projectionsToPx[cameraIndex];
			if (projection == null) return null;
			var undistorted = projection.MapPoint(new PointD(point.X, point.Y));
			return StereoGeometry.Distort(m_cameras[cameraIndex], undistorted);
		}

		public override PointD3D? ReconstructPoint(PointD?[] imagePoints)
		{
			if (imagePoints == null) throw new ArgumentNullException("imagePoints");
			double x = 0, y = 0;
			int count = 0;
			for (int i = 0; i < imagePoints.Length && i < m_projectionsToMm.Length; i++)
			{
				if (!imagePoints[i].HasValue || m_projectionsToMm[i] == null) continue;
				var undistorted = StereoGeometry.Undistort(m_cameras[i], imagePoints[i].Value);
				var mm = m_projectionsToMm[i].MapPoint(undistorted);
				x += mm.X;
				y += mm.Y;
				count++;
			}
			if (count == 0) return null;
			return new PointD3D(x / count, y / count, 0);
		}
	}

	/// <summary>
	/// A scene seen by a calibrated stereo pair (camera 0 left, 1 right), in the left camera's
	/// coordinates (mm).
	/// </summary>
	public class ScenePointMapper3D : ScenePointMapper
	{
		readonly StereoGeometry m_geometry;

		public ScenePointMapper3D(StereoCalibrationInfo calibration)
		{
			if (calibration == null) throw new ArgumentNullException("calibration");
			m_geometry = new StereoGeometry(calibration);
		}

		public override int CameraCount
		{
			get { return 2; }
		}

		public override PointD? ProjectPoint(PointD3D point, int cameraIndex)
		{
			return m_geometry.Project(point, cameraIndex);
		}

		/// <summary>
		/// Triangulates the left and right image points; null where either is missing.
		/// </summary>
		public override PointD3D? ReconstructPoint(PointD?[] imagePoints)
		{
			if (imagePoints == null) throw new ArgumentNullException("imagePoints");
			if (imagePoints.Length < 2 || !imagePoints[0].HasValue || !imagePoints[1].HasValue) return null;
			double error;
			return m_geometry.Triangulate(imagePoints[0].Value, imagePoints[1].Value, out error);
		}
	}
}
