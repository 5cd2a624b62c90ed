using System;
using System.Drawing;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	public partial class PerspectivePointsOffsetter
	{
		/// <summary>
		/// pointsPx (undistorted pixels) show pointsMm of a flat grid. Points are moved to where
		/// the camera sees them when they lie planeOffsetMm in front of the grid (towards the
		/// camera; a negative offset goes behind it).
		/// </summary>
		public unsafe PerspectivePointsOffsetter(PointF[] pointsPx, PointF[] pointsMm, double planeOffsetMm, CameraInfo camera)
		{
			m_offseter = (global::CameraCalibration.PerspectivePointsOffsetter *)NativeObject.Create(new OffsetterState(pointsPx, pointsMm, planeOffsetMm, camera));
		}

		/// <summary>
		/// Moves undistorted pixels on the grid plane to the offset plane.
		/// </summary>
		public unsafe PointF[] OffsetPoints(PointF[] pointsPx)
		{
			if (m_offseter == null) {
				throw new ObjectDisposedException(nameof (PerspectivePointsOffsetter));
			}
			OffsetterState state = NativeObject.Get<OffsetterState>(m_offseter);
			return pointsPx.Select(state.Offset).ToArray();
		}
	}

	internal sealed class OffsetterState
	{
		private readonly CameraMatrix m_matrix;
		private readonly double[,] m_normalizedToPlane;
		private readonly RT m_planeToCamera;
		private readonly double m_offset;

		internal OffsetterState(PointF[] pointsPx, PointF[] pointsMm, double planeOffsetMm, CameraInfo camera)
		{
			if (pointsPx == null || pointsMm == null || pointsPx.Length != pointsMm.Length || pointsPx.Length < 4) {
				throw new ArgumentException("At least four pixel and millimetre point pairs are needed.");
			}
			if (camera == null) {
				throw new ArgumentNullException(nameof (camera));
			}
			m_matrix = camera.CameraMatrix;
			PointD[] plane = pointsMm.Select(p => new PointD(p.X, p.Y)).ToArray();
			PointD[] normalized = pointsPx.Select(Normalize).ToArray();
			double[,] planeToNormalized = CalibrationMath.FindHomography(plane, normalized);
			m_normalizedToPlane = Matrix<double>.Build.DenseOfArray(planeToNormalized).Inverse().ToArray();
			m_planeToCamera = CalibrationMath.PoseFromHomography(planeToNormalized);
			// The camera centre in grid coordinates tells which side of the grid faces the camera.
			RT cameraToPlane = m_planeToCamera.Invert();
			m_offset = cameraToPlane.T[2] >= 0 ? planeOffsetMm : -planeOffsetMm;
		}

		internal PointF Offset(PointF px)
		{
			PointD n = Normalize(px);
			PointD onPlane = CalibrationMath.ApplyHomography(m_normalizedToPlane, n.X, n.Y);
			PointD3D c = m_planeToCamera.Apply(new PointD3D(onPlane.X, onPlane.Y, m_offset));
			return new PointF((float)(m_matrix.FocalLengthX * c.X / c.Z + m_matrix.CenterX), (float)(m_matrix.FocalLengthY * c.Y / c.Z + m_matrix.CenterY));
		}

		private PointD Normalize(PointF px)
		{
			return new PointD((px.X - m_matrix.CenterX) / m_matrix.FocalLengthX, (px.Y - m_matrix.CenterY) / m_matrix.FocalLengthY);
		}
	}
}
