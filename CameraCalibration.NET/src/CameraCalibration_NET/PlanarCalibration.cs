using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	/// <summary>
	/// One camera's view of a flat grid: the points found (pixels) and the same points on the
	/// grid (millimetres, Z = 0).
	/// </summary>
	internal sealed class GridView
	{
		internal GridView(PointD[] px, PointD[] mm)
		{
			Px = px;
			Obj = mm.Select(p => new PointD3D(p.X, p.Y, 0)).ToArray();
		}

		internal readonly PointD[] Px;
		internal readonly PointD3D[] Obj;
	}

	/// <summary>
	/// Camera calibration from views of a flat grid (Zhang's method): a closed-form camera
	/// matrix from the grid homographies, the grid poses from it, then a Levenberg-Marquardt
	/// fit of camera matrix, radial distortion and poses on the pixel reprojection error.
	/// </summary>
	internal static class PlanarCalibration
	{
		/// <summary>
		/// Packs the fitted intrinsics: fx, fy, cx, cy (unless the matrix is kept), then the
		/// radial coefficients that are fitted.
		/// </summary>
		private sealed class IntrinsicsModel
		{
			private readonly CameraMatrix m_fixed;
			private readonly int m_distortions;

			internal IntrinsicsModel(CameraCalibrationParams pars, CameraMatrix start)
			{
				m_distortions = (int)Math.Min(3u, pars.NumberOfCalibratedDistortions);
				m_fixed = pars.CalibrateOnlyDistortions ? start : null;
			}

			internal int Count => (m_fixed == null ? 4 : 0) + m_distortions;

			internal IEnumerable<double> Pack(CameraInfo camera)
			{
				CameraMatrix m = camera.CameraMatrix;
				RadialDistortionCoefficients k = camera.RadialDistortionCoefficients;
				IEnumerable<double> matrix = m_fixed == null ? new[] { m.FocalLengthX, m.FocalLengthY, m.CenterX, m.CenterY } : new double[0];
				return matrix.Concat(new[] { k.K1, k.K2, k.K3 }.Take(m_distortions));
			}

			internal CameraInfo Unpack(double[] p, int offset)
			{
				CameraMatrix m = m_fixed;
				if (m == null) {
					m = new CameraMatrix(p[offset], p[offset + 1], p[offset + 2], p[offset + 3]);
					offset += 4;
				}
				var k = new double[3];
				for (int i = 0; i < m_distortions; i++) {
					k[i] = p[offset + i];
				}
				return new CameraInfo(m, new RadialDistortionCoefficients(k[0], k[1], k[2]));
			}
		}

		internal static CameraInfo Calibrate(IList<GridView> views, int width, int height, CameraCalibrationParams pars, out RT[] poses)
		{
			CameraMatrix start = InitialCameraMatrix(views, width, height);
			var startCamera = new CameraInfo(start, new RadialDistortionCoefficients(0, 0, 0));
			var model = new IntrinsicsModel(pars, start);
			RT[] startPoses = views.Select(v => CalibrationMath.RefinePose(startCamera, v.Obj, v.Px, PoseFromView(start, v))).ToArray();
			double[] p0 = model.Pack(startCamera).Concat(startPoses.SelectMany(PoseParameters)).ToArray();
			double[] p = CalibrationMath.LevenbergMarquardt(q => {
				CameraInfo camera = model.Unpack(q, 0);
				return views.SelectMany((v, i) => Residuals(camera, CalibrationMath.PoseFromParameters(q, model.Count + 6 * i), v)).ToArray();
			}, p0, 200);
			poses = views.Select((v, i) => CalibrationMath.PoseFromParameters(p, model.Count + 6 * i)).ToArray();
			return model.Unpack(p, 0);
		}

		/// <summary>
		/// Stereo calibration from views of the same grid by two cameras: each camera alone first,
		/// then both cameras, the right camera's pose relative to the left and the grid poses
		/// fitted together. Returns the right camera's pose (left camera to right camera).
		/// </summary>
		internal static RT CalibrateStereo(IList<GridView> left, IList<GridView> right, int[] widths, int[] heights, CameraCalibrationParams pars, out CameraInfo[] cameras, out RT[] leftPoses)
		{
			CameraInfo leftCamera = Calibrate(left, widths[0], heights[0], pars, out RT[] lp);
			CameraInfo rightCamera = Calibrate(right, widths[1], heights[1], pars, out RT[] rp);
			// The start for the relative pose is the mean over the views.
			double[] relative = new double[6];
			for (int i = 0; i < lp.Length; i++) {
				RT r = rp[i].Compose(lp[i].Invert());
				double[] q = PoseParameters(r).ToArray();
				for (int k = 0; k < 6; k++) {
					relative[k] += q[k] / lp.Length;
				}
			}
			var leftModel = new IntrinsicsModel(pars, leftCamera.CameraMatrix);
			var rightModel = new IntrinsicsModel(pars, rightCamera.CameraMatrix);
			int rightOffset = leftModel.Count, relativeOffset = rightOffset + rightModel.Count, posesOffset = relativeOffset + 6;
			double[] p0 = leftModel.Pack(leftCamera).Concat(rightModel.Pack(rightCamera)).Concat(relative).Concat(lp.SelectMany(PoseParameters)).ToArray();
			double[] p = CalibrationMath.LevenbergMarquardt(q => {
				CameraInfo lc = leftModel.Unpack(q, 0), rc = rightModel.Unpack(q, rightOffset);
				RT rel = CalibrationMath.PoseFromParameters(q, relativeOffset);
				var residuals = new List<double>();
				for (int i = 0; i < left.Count; i++) {
					RT pose = CalibrationMath.PoseFromParameters(q, posesOffset + 6 * i);
					residuals.AddRange(Residuals(lc, pose, left[i]));
					residuals.AddRange(Residuals(rc, rel.Compose(pose), right[i]));
				}
				return residuals.ToArray();
			}, p0, 200);
			cameras = new[] { leftModel.Unpack(p, 0), rightModel.Unpack(p, rightOffset) };
			leftPoses = left.Select((v, i) => CalibrationMath.PoseFromParameters(p, posesOffset + 6 * i)).ToArray();
			return CalibrationMath.PoseFromParameters(p, relativeOffset);
		}

		/// <summary>
		/// Root mean square reprojection error of a view, in pixels.
		/// </summary>
		internal static double Error(CameraInfo camera, RT pose, GridView view)
		{
			double[] r = Residuals(camera, pose, view).ToArray();
			return Math.Sqrt(r.Sum(v => v * v) / view.Px.Length);
		}

		/// <summary>
		/// The error of a view that took no part in the fit: its pose is estimated with the
		/// computed camera first. NaN when no pose can be found.
		/// </summary>
		internal static double ErrorOfOtherView(CameraInfo camera, GridView view)
		{
			try {
				return Error(camera, CalibrationMath.EstimatePose(camera, view.Obj, view.Px), view);
			} catch (ArgumentException) {
				return double.NaN;
			}
		}

		internal static double TotalError(IEnumerable<double> viewErrors, IEnumerable<int> pointCounts)
		{
			double[] e = viewErrors.ToArray();
			int[] n = pointCounts.ToArray();
			double sum = e.Select((v, i) => v * v * n[i]).Sum();
			return Math.Sqrt(sum / Math.Max(1, n.Sum()));
		}

		private static IEnumerable<double> Residuals(CameraInfo camera, RT pose, GridView view)
		{
			for (int i = 0; i < view.Px.Length; i++) {
				PointD back = CalibrationMath.ProjectPoint(camera, pose, view.Obj[i]);
				yield return back.X - view.Px[i].X;
				yield return back.Y - view.Px[i].Y;
			}
		}

		internal static IEnumerable<double> PoseParameters(RT pose)
		{
			return CalibrationMath.RotationToVector(pose.R).Concat(pose.T);
		}

		private static RT PoseFromView(CameraMatrix m, GridView view)
		{
			PointD[] plane = view.Obj.Select(o => new PointD(o.X, o.Y)).ToArray();
			PointD[] normalized = view.Px.Select(p => new PointD((p.X - m.CenterX) / m.FocalLengthX, (p.Y - m.CenterY) / m.FocalLengthY)).ToArray();
			return CalibrationMath.PoseFromHomography(CalibrationMath.FindHomography(plane, normalized));
		}

		/// <summary>
		/// Zhang's closed form with zero skew, on pixel coordinates scaled to about 1. When the
		/// views do not determine it (too few, or all facing the camera), the principal point is
		/// put in the image centre and only the focal lengths are solved.
		/// </summary>
		internal static CameraMatrix InitialCameraMatrix(IList<GridView> views, int width, int height)
		{
			double scale = (width + height) / 2.0, ox = width / 2.0, oy = height / 2.0;
			var homographies = views.Select(v => CalibrationMath.FindHomography(
				v.Obj.Select(o => new PointD(o.X, o.Y)).ToArray(),
				v.Px.Select(p => new PointD((p.X - ox) / scale, (p.Y - oy) / scale)).ToArray())).ToList();
			var rows = new List<double[]>();
			foreach (double[,] h in homographies) {
				double[] v12 = V(h, 0, 1), v11 = V(h, 0, 0), v22 = V(h, 1, 1);
				rows.Add(v12);
				rows.Add(v11.Select((x, i) => x - v22[i]).ToArray());
			}
			// Zero skew: B12 = 0.
			rows.Add(new double[] { 0, 1, 0, 0, 0, 0 });
			if (rows.Count >= 6) {
				var a = Matrix<double>.Build.DenseOfRowArrays(rows);
				Vector<double> b = a.Svd(true).VT.Row(5);
				double b11 = b[0], b12 = b[1], b22 = b[2], b13 = b[3], b23 = b[4], b33 = b[5];
				double den = b11 * b22 - b12 * b12;
				double v0 = (b12 * b13 - b11 * b23) / den;
				double lambda = b33 - (b13 * b13 + v0 * (b12 * b13 - b11 * b23)) / b11;
				double alpha = Math.Sqrt(lambda / b11), beta = Math.Sqrt(lambda * b11 / den);
				double u0 = -b13 * alpha * alpha / lambda;
				if (IsPlausible(alpha) && IsPlausible(beta) && Math.Abs(u0) < 1 && Math.Abs(v0) < 1) {
					return new CameraMatrix(alpha * scale, beta * scale, u0 * scale + ox, v0 * scale + oy);
				}
			}
			// Principal point in the centre: B = diag(1/fx^2, 1/fy^2, 1) in the scaled pixels.
			var rowsF = new List<double[]>();
			var rhs = new List<double>();
			foreach (double[,] h in homographies) {
				rowsF.Add(new[] { h[0, 0] * h[0, 1], h[1, 0] * h[1, 1] });
				rhs.Add(-h[2, 0] * h[2, 1]);
				rowsF.Add(new[] { h[0, 0] * h[0, 0] - h[0, 1] * h[0, 1], h[1, 0] * h[1, 0] - h[1, 1] * h[1, 1] });
				rhs.Add(-(h[2, 0] * h[2, 0] - h[2, 1] * h[2, 1]));
			}
			Vector<double> ab = Matrix<double>.Build.DenseOfRowArrays(rowsF).Svd(true).Solve(Vector<double>.Build.DenseOfEnumerable(rhs));
			double fx = 1 / Math.Sqrt(ab[0]), fy = 1 / Math.Sqrt(ab[1]);
			if (!IsPlausible(fx) || !IsPlausible(fy)) {
				// No view tilts the grid: a focal length of about the image size.
				fx = fy = 1;
			}
			return new CameraMatrix(fx * scale, fy * scale, ox, oy);
		}

		private static bool IsPlausible(double focal)
		{
			return !double.IsNaN(focal) && focal > 0.1 && focal < 100;
		}

		private static double[] V(double[,] h, int i, int j)
		{
			return new[] {
				h[0, i] * h[0, j],
				h[0, i] * h[1, j] + h[1, i] * h[0, j],
				h[1, i] * h[1, j],
				h[2, i] * h[0, j] + h[0, i] * h[2, j],
				h[2, i] * h[1, j] + h[1, i] * h[2, j],
				h[2, i] * h[2, j]
			};
		}
	}
}
