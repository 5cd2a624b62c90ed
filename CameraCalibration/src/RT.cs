using System;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	/// <summary>
	/// Rigid transformation: a rotation R and a translation T, mapping p to R p + T. As a view
	/// matrix it maps world coordinates to camera coordinates (x right, y down, z forward).
	/// </summary>
	public class RT
	{
		internal RT(double[,] rotation, double[] translation)
		{
			R = rotation;
			T = translation;
		}

		internal double[,] R { get; }
		internal double[] T { get; }

		internal static RT Identity => new RT(new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } }, new double[3]);

		/// <summary>
		/// The inverse transformation: R^T p - R^T T.
		/// </summary>
		public RT Invert()
		{
			var r = new double[3, 3];
			var t = new double[3];
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					r[i, j] = R[j, i];
					t[i] -= R[j, i] * T[j];
				}
			}
			return new RT(r, t);
		}

		/// <summary>
		/// This transformation as a 3x4 matrix [R | T].
		/// </summary>
		public Transformation3D GetTransformationMatrix()
		{
			var m = new double[3, 4];
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					m[i, j] = R[i, j];
				}
				m[i, 3] = T[i];
			}
			return new Transformation3D(m);
		}

		internal PointD3D Apply(PointD3D p)
		{
			return new PointD3D(
				R[0, 0] * p.X + R[0, 1] * p.Y + R[0, 2] * p.Z + T[0],
				R[1, 0] * p.X + R[1, 1] * p.Y + R[1, 2] * p.Z + T[1],
				R[2, 0] * p.X + R[2, 1] * p.Y + R[2, 2] * p.Z + T[2]);
		}

		/// <summary>
		/// this after other: p -> this(other(p)).
		/// </summary>
		internal RT Compose(RT other)
		{
			var r = new double[3, 3];
			var t = new double[3];
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					for (int k = 0; k < 3; k++) {
						r[i, j] += R[i, k] * other.R[k, j];
					}
					t[i] += R[i, j] * other.T[j];
				}
				t[i] += T[i];
			}
			return new RT(r, t);
		}
	}

	/// <summary>
	/// View matrices (world to camera) for the 3D coordinate systems.
	/// </summary>
	public static class ViewMatrixEstimation
	{
		/// <summary>
		/// World with its Y axis up and its Z axis towards the viewer, origin in the camera:
		/// world Y is camera -Y and world Z is camera -Z.
		/// </summary>
		public static RT CreateViewMatrixForYUpWorldSpace()
		{
			return new RT(new double[,] { { 1, 0, 0 }, { 0, -1, 0 }, { 0, 0, -1 } }, new double[3]);
		}

		/// <summary>
		/// World whose origin and X and Y directions are given in camera coordinates. The X axis is
		/// kept, Y is made perpendicular to it within the plane of the two, Z = X x Y.
		/// </summary>
		public static RT ComputeViewMatrixFromExplicitWorldSpace(PointD3D origin, PointD3D xAxis, PointD3D yAxis)
		{
			double[] ex = CalibrationMath.Normalize(new[] { xAxis.X, xAxis.Y, xAxis.Z });
			double[] ez = CalibrationMath.Normalize(CalibrationMath.Cross(ex, new[] { yAxis.X, yAxis.Y, yAxis.Z }));
			double[] ey = CalibrationMath.Cross(ez, ex);
			var r = new double[3, 3];
			for (int i = 0; i < 3; i++) {
				r[i, 0] = ex[i];
				r[i, 1] = ey[i];
				r[i, 2] = ez[i];
			}
			return new RT(r, new[] { origin.X, origin.Y, origin.Z });
		}

		/// <summary>
		/// The camera's pose from world points (mm) and where the camera sees them (pixels).
		/// </summary>
		public static RT ComputeViewMatrixFromPointCorrespondences(PointD3D[] worldPoints, PointD[] imagePoints, CameraInfo camera)
		{
			if (worldPoints == null) {
				throw new ArgumentNullException(nameof (worldPoints));
			}
			if (imagePoints == null) {
				throw new ArgumentNullException(nameof (imagePoints));
			}
			if (camera == null) {
				throw new ArgumentNullException(nameof (camera));
			}
			return CalibrationMath.EstimatePose(camera, worldPoints, imagePoints);
		}
	}
}
