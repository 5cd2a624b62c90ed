using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	/// <summary>
	/// Calibration maths shared by CameraCalibration_NET (001) and DigitalImageCorrelation (002).
	/// Pixels are "distorted" as the camera delivers them, "undistorted" after the lens distortion
	/// is removed (same camera matrix); "normalized" is the undistorted ray (x/z, y/z).
	/// <code>
	/// PointD   DistortPoint(CameraInfo camera, PointD undistortedPx)           undistorted px to distorted px
	/// PointD   UndistortPoint(CameraInfo camera, PointD distortedPx)           distorted px to undistorted px
	/// PointD   PixelToNormalized(CameraInfo camera, PointD distortedPx)        distorted px to normalized ray
	/// PointD   NormalizedToPixel(CameraInfo camera, PointD normalized)         normalized ray to distorted px
	/// PointD   ProjectPoint(CameraInfo camera, RT pose, PointD3D point)        3D point to distorted px; pose maps world to camera
	/// PointD3D TriangulatePoint(StereoCalibrationInfo calibration, PointD leftPx, PointD rightPx, out double errorPx)
	///          3D point (world = left camera, mm) from a distorted pixel pair; errorPx is the mean
	///          distance in pixels between the given points and the 3D point projected back
	/// RT       EstimatePose(CameraInfo camera, PointD3D[] objectPoints, PointD[] imagePx)
	///          world to camera pose from at least 4 point pairs
	/// double[,] FindHomography(PointD[] from, PointD[] to)                     3x3, least squares, at least 4 pairs
	/// </code>
	/// The camera positions of a calibration are CalibrationInfo.Positions (world to camera,
	/// Positions[0] is the identity); RT.Apply maps a point through a pose.
	/// </summary>
	internal static class CalibrationMath
	{
		#region lens and projection

		internal static void DistortNormalized(RadialDistortionCoefficients k, double x, double y, out double xd, out double yd)
		{
			double r2 = x * x + y * y;
			double f = 1.0 + r2 * (k.K1 + r2 * (k.K2 + r2 * k.K3));
			xd = x * f;
			yd = y * f;
		}

		internal static void UndistortNormalized(RadialDistortionCoefficients k, double xd, double yd, out double x, out double y)
		{
			x = xd;
			y = yd;
			// Fixed-point iteration x = xd / f(x); it converges for any distortion a lens shows
			// inside its image.
			for (int i = 0; i < 100; i++) {
				double r2 = x * x + y * y;
				double f = 1.0 + r2 * (k.K1 + r2 * (k.K2 + r2 * k.K3));
				double nx = xd / f, ny = yd / f;
				bool done = Math.Abs(nx - x) + Math.Abs(ny - y) < 1e-14;
				x = nx;
				y = ny;
				if (done) {
					break;
				}
			}
		}

		internal static PointD PixelToNormalized(CameraInfo camera, PointD distortedPx)
		{
			CameraMatrix m = camera.CameraMatrix;
			UndistortNormalized(camera.RadialDistortionCoefficients,
				(distortedPx.X - m.CenterX) / m.FocalLengthX, (distortedPx.Y - m.CenterY) / m.FocalLengthY,
				out double x, out double y);
			return new PointD(x, y);
		}

		internal static PointD NormalizedToPixel(CameraInfo camera, PointD normalized)
		{
			CameraMatrix m = camera.CameraMatrix;
			DistortNormalized(camera.RadialDistortionCoefficients, normalized.X, normalized.Y, out double xd, out double yd);
			return new PointD(m.FocalLengthX * xd + m.CenterX, m.FocalLengthY * yd + m.CenterY);
		}

		internal static PointD UndistortPoint(CameraInfo camera, PointD distortedPx)
		{
			CameraMatrix m = camera.CameraMatrix;
			PointD n = PixelToNormalized(camera, distortedPx);
			return new PointD(m.FocalLengthX * n.X + m.CenterX, m.FocalLengthY * n.Y + m.CenterY);
		}

		internal static PointD DistortPoint(CameraInfo camera, PointD undistortedPx)
		{
			CameraMatrix m = camera.CameraMatrix;
			return NormalizedToPixel(camera, new PointD((undistortedPx.X - m.CenterX) / m.FocalLengthX, (undistortedPx.Y - m.CenterY) / m.FocalLengthY));
		}

		internal static PointD ProjectPoint(CameraInfo camera, RT pose, PointD3D point)
		{
			PointD3D c = pose.Apply(point);
			return NormalizedToPixel(camera, new PointD(c.X / c.Z, c.Y / c.Z));
		}

		#endregion

		#region triangulation

		internal static PointD3D TriangulatePoint(StereoCalibrationInfo calibration, PointD leftPx, PointD rightPx, out double errorPx)
		{
			var pixels = new[] { leftPx, rightPx };
			var a = Matrix<double>.Build.Dense(4, 4);
			for (int i = 0; i < 2; i++) {
				PointD n = PixelToNormalized(calibration.Cameras[i], pixels[i]);
				RT p = calibration.Positions[i];
				for (int j = 0; j < 3; j++) {
					a[2 * i, j] = n.X * p.R[2, j] - p.R[0, j];
					a[2 * i + 1, j] = n.Y * p.R[2, j] - p.R[1, j];
				}
				a[2 * i, 3] = n.X * p.T[2] - p.T[0];
				a[2 * i + 1, 3] = n.Y * p.T[2] - p.T[1];
			}
			Vector<double> h = a.Svd(true).VT.Row(3);
			var point = new PointD3D(h[0] / h[3], h[1] / h[3], h[2] / h[3]);
			errorPx = 0;
			for (int i = 0; i < 2; i++) {
				PointD back = ProjectPoint(calibration.Cameras[i], calibration.Positions[i], point);
				errorPx += Math.Sqrt((back.X - pixels[i].X) * (back.X - pixels[i].X) + (back.Y - pixels[i].Y) * (back.Y - pixels[i].Y)) / 2;
			}
			return point;
		}

		#endregion

		#region homography and pose

		/// <summary>
		/// Least-squares homography (normalized direct linear transformation) mapping from onto to,
		/// scaled so that its element (2,2) is 1.
		/// </summary>
		internal static double[,] FindHomography(PointD[] from, PointD[] to)
		{
			if (from.Length < 4 || from.Length != to.Length) {
				throw new ArgumentException("At least four point pairs are needed.");
			}
			double[,] tf = NormalizingTransform(from), tt = NormalizingTransform(to);
			int n = from.Length;
			var a = Matrix<double>.Build.Dense(Math.Max(2 * n, 9), 9);
			for (int i = 0; i < n; i++) {
				double x = tf[0, 0] * from[i].X + tf[0, 2], y = tf[1, 1] * from[i].Y + tf[1, 2];
				double u = tt[0, 0] * to[i].X + tt[0, 2], v = tt[1, 1] * to[i].Y + tt[1, 2];
				a.SetRow(2 * i, new[] { x, y, 1, 0, 0, 0, -u * x, -u * y, -u });
				a.SetRow(2 * i + 1, new[] { 0, 0, 0, x, y, 1, -v * x, -v * y, -v });
			}
			Vector<double> h = a.Svd(true).VT.Row(8);
			var hn = Matrix<double>.Build.Dense(3, 3, (r, c) => h[3 * r + c]);
			Matrix<double> result = ToMatrix(tt).Inverse() * hn * ToMatrix(tf);
			result = result / result[2, 2];
			return result.ToArray();
		}

		private static double[,] NormalizingTransform(PointD[] points)
		{
			double mx = points.Average(p => p.X), my = points.Average(p => p.Y);
			double d = points.Average(p => Math.Sqrt((p.X - mx) * (p.X - mx) + (p.Y - my) * (p.Y - my)));
			double s = d > 0 ? Math.Sqrt(2) / d : 1.0;
			return new double[,] { { s, 0, -s * mx }, { 0, s, -s * my }, { 0, 0, 1 } };
		}

		internal static PointD ApplyHomography(double[,] h, double x, double y)
		{
			double w = h[2, 0] * x + h[2, 1] * y + h[2, 2];
			return new PointD((h[0, 0] * x + h[0, 1] * y + h[0, 2]) / w, (h[1, 0] * x + h[1, 1] * y + h[1, 2]) / w);
		}

		/// <summary>
		/// Pose of a plane (its points (X, Y, 0)) from the homography that maps it onto normalized
		/// image coordinates; the plane lies in front of the camera.
		/// </summary>
		internal static RT PoseFromHomography(double[,] h)
		{
			double[] h1 = { h[0, 0], h[1, 0], h[2, 0] }, h2 = { h[0, 1], h[1, 1], h[2, 1] }, h3 = { h[0, 2], h[1, 2], h[2, 2] };
			double lambda = 2.0 / (Norm(h1) + Norm(h2));
			if (h3[2] < 0) {
				lambda = -lambda;
			}
			double[] r1 = h1.Select(v => v * lambda).ToArray(), r2 = h2.Select(v => v * lambda).ToArray();
			double[] r3 = Cross(r1, r2);
			var r = new double[3, 3];
			for (int i = 0; i < 3; i++) {
				r[i, 0] = r1[i];
				r[i, 1] = r2[i];
				r[i, 2] = r3[i];
			}
			return new RT(NearestRotation(r), h3.Select(v => v * lambda).ToArray());
		}

		/// <summary>
		/// World to camera pose from object points and their distorted pixels: a closed-form start
		/// (plane homography for flat or few points, else the direct linear transformation) refined
		/// on the reprojection error.
		/// </summary>
		internal static RT EstimatePose(CameraInfo camera, PointD3D[] objectPoints, PointD[] imagePx)
		{
			if (objectPoints.Length < 4 || objectPoints.Length != imagePx.Length) {
				throw new ArgumentException("At least four point pairs are needed.");
			}
			PointD[] normalized = imagePx.Select(p => PixelToNormalized(camera, p)).ToArray();
			int n = objectPoints.Length;
			double cx = objectPoints.Average(p => p.X), cy = objectPoints.Average(p => p.Y), cz = objectPoints.Average(p => p.Z);
			var centered = Matrix<double>.Build.Dense(n, 3, (i, j) => j == 0 ? objectPoints[i].X - cx : j == 1 ? objectPoints[i].Y - cy : objectPoints[i].Z - cz);
			var svd = centered.Svd(true);
			RT start;
			if (n < 6 || svd.S[2] < 1e-3 * svd.S[0]) {
				// Plane frame: its axes are the two main directions of the points.
				Matrix<double> axes = svd.VT;
				var planeR = new double[3, 3];
				for (int i = 0; i < 3; i++) {
					for (int j = 0; j < 3; j++) {
						planeR[i, j] = axes[i, j];
					}
				}
				if (Determinant(planeR) < 0) {
					for (int j = 0; j < 3; j++) {
						planeR[2, j] = -planeR[2, j];
					}
				}
				var toPlane = new RT(planeR, new double[3]).Compose(new RT(RT.Identity.R, new[] { -cx, -cy, -cz }));
				PointD[] inPlane = objectPoints.Select(p => { PointD3D q = toPlane.Apply(p); return new PointD(q.X, q.Y); }).ToArray();
				start = PoseFromHomography(FindHomography(inPlane, normalized)).Compose(toPlane);
			} else {
				start = PoseFromDlt(objectPoints, normalized);
			}
			return RefinePose(camera, objectPoints, imagePx, start);
		}

		private static RT PoseFromDlt(PointD3D[] obj, PointD[] normalized)
		{
			int n = obj.Length;
			var a = Matrix<double>.Build.Dense(2 * n, 12);
			for (int i = 0; i < n; i++) {
				double[] x = { obj[i].X, obj[i].Y, obj[i].Z, 1 };
				for (int j = 0; j < 4; j++) {
					a[2 * i, j] = x[j];
					a[2 * i, 8 + j] = -normalized[i].X * x[j];
					a[2 * i + 1, 4 + j] = x[j];
					a[2 * i + 1, 8 + j] = -normalized[i].Y * x[j];
				}
			}
			Vector<double> p = a.Svd(true).VT.Row(11);
			var m = Matrix<double>.Build.Dense(3, 3, (r, c) => p[4 * r + c]);
			var t = new[] { p[3], p[7], p[11] };
			double det = m.Determinant();
			double scale = Math.Sign(det) * Math.Pow(Math.Abs(det), 1.0 / 3.0);
			double[,] r3 = NearestRotation((m / scale).ToArray());
			var pose = new RT(r3, t.Select(v => v / scale).ToArray());
			return pose;
		}

		/// <summary>
		/// Levenberg-Marquardt on the pixel reprojection error over the six pose parameters.
		/// </summary>
		internal static RT RefinePose(CameraInfo camera, PointD3D[] obj, PointD[] px, RT start)
		{
			double[] p0 = RotationToVector(start.R).Concat(start.T).ToArray();
			double[] p = LevenbergMarquardt(q => {
				RT pose = PoseFromParameters(q, 0);
				var r = new double[2 * obj.Length];
				for (int i = 0; i < obj.Length; i++) {
					PointD back = ProjectPoint(camera, pose, obj[i]);
					r[2 * i] = back.X - px[i].X;
					r[2 * i + 1] = back.Y - px[i].Y;
				}
				return r;
			}, p0, 100);
			return PoseFromParameters(p, 0);
		}

		/// <summary>
		/// Pose from six parameters at offset: rotation vector, then translation.
		/// </summary>
		internal static RT PoseFromParameters(double[] p, int offset)
		{
			return new RT(VectorToRotation(p[offset], p[offset + 1], p[offset + 2]), new[] { p[offset + 3], p[offset + 4], p[offset + 5] });
		}

		#endregion

		#region rotations and vectors

		internal static double[,] VectorToRotation(double rx, double ry, double rz)
		{
			double theta = Math.Sqrt(rx * rx + ry * ry + rz * rz);
			if (theta < 1e-15) {
				return new double[,] { { 1, -rz, ry }, { rz, 1, -rx }, { -ry, rx, 1 } };
			}
			double kx = rx / theta, ky = ry / theta, kz = rz / theta;
			double c = Math.Cos(theta), s = Math.Sin(theta), v = 1 - c;
			return new double[,] {
				{ kx * kx * v + c, kx * ky * v - kz * s, kx * kz * v + ky * s },
				{ ky * kx * v + kz * s, ky * ky * v + c, ky * kz * v - kx * s },
				{ kz * kx * v - ky * s, kz * ky * v + kx * s, kz * kz * v + c }
			};
		}

		internal static double[] RotationToVector(double[,] r)
		{
			double cos = Math.Max(-1.0, Math.Min(1.0, (r[0, 0] + r[1, 1] + r[2, 2] - 1) / 2));
			double theta = Math.Acos(cos);
			double x = r[2, 1] - r[1, 2], y = r[0, 2] - r[2, 0], z = r[1, 0] - r[0, 1];
			if (theta < 1e-12) {
				return new[] { x / 2, y / 2, z / 2 };
			}
			if (Math.PI - theta < 1e-6) {
				// Near a half turn the axis comes from the diagonal.
				double ax = Math.Sqrt(Math.Max(0, (r[0, 0] + 1) / 2)), ay = Math.Sqrt(Math.Max(0, (r[1, 1] + 1) / 2)), az = Math.Sqrt(Math.Max(0, (r[2, 2] + 1) / 2));
				if (ax >= ay && ax >= az) {
					ay = Math.Sign(r[0, 1] + r[1, 0] + 1e-300) * ay;
					az = Math.Sign(r[0, 2] + r[2, 0] + 1e-300) * az;
				} else if (ay >= az) {
					ax = Math.Sign(r[0, 1] + r[1, 0] + 1e-300) * ax;
					az = Math.Sign(r[1, 2] + r[2, 1] + 1e-300) * az;
				} else {
					ax = Math.Sign(r[0, 2] + r[2, 0] + 1e-300) * ax;
					ay = Math.Sign(r[1, 2] + r[2, 1] + 1e-300) * ay;
				}
				return new[] { ax * theta, ay * theta, az * theta };
			}
			double f = theta / (2 * Math.Sin(theta));
			return new[] { x * f, y * f, z * f };
		}

		internal static double[,] NearestRotation(double[,] m)
		{
			var svd = Matrix<double>.Build.DenseOfArray(m).Svd(true);
			Matrix<double> r = svd.U * svd.VT;
			if (r.Determinant() < 0) {
				Matrix<double> u = svd.U.Clone();
				u.SetColumn(2, u.Column(2) * -1.0);
				r = u * svd.VT;
			}
			return r.ToArray();
		}

		internal static double Determinant(double[,] m)
		{
			return m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
				- m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
				+ m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
		}

		internal static double[] Cross(double[] a, double[] b)
		{
			return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
		}

		internal static double Norm(double[] a)
		{
			return Math.Sqrt(a.Sum(v => v * v));
		}

		internal static double[] Normalize(double[] a)
		{
			double n = Norm(a);
			if (n <= 0) {
				throw new ArgumentException("A direction of zero length has no orientation.");
			}
			return a.Select(v => v / n).ToArray();
		}

		private static Matrix<double> ToMatrix(double[,] m)
		{
			return Matrix<double>.Build.DenseOfArray(m);
		}

		#endregion

		#region least squares

		/// <summary>
		/// Levenberg-Marquardt minimisation of the sum of squared residuals, with a forward
		/// difference Jacobian. Returns the best parameters found.
		/// </summary>
		internal static double[] LevenbergMarquardt(Func<double[], double[]> residuals, double[] start, int maxIterations)
		{
			double[] p = (double[])start.Clone();
			double[] r = residuals(p);
			double cost = r.Sum(v => v * v);
			int n = p.Length, m = r.Length;
			double lambda = 1e-3;
			for (int iteration = 0; iteration < maxIterations; iteration++) {
				var jt = new double[n][];
				for (int j = 0; j < n; j++) {
					double step = 1e-7 * Math.Max(Math.Abs(p[j]), 1e-2);
					double keep = p[j];
					p[j] = keep + step;
					double[] rj = residuals(p);
					p[j] = keep;
					jt[j] = new double[m];
					for (int i = 0; i < m; i++) {
						jt[j][i] = (rj[i] - r[i]) / step;
					}
				}
				var jtj = Matrix<double>.Build.Dense(n, n);
				var jtr = Vector<double>.Build.Dense(n);
				for (int a = 0; a < n; a++) {
					double[] ja = jt[a];
					double sum = 0;
					for (int i = 0; i < m; i++) {
						sum += ja[i] * r[i];
					}
					jtr[a] = sum;
					for (int b = a; b < n; b++) {
						double[] jb = jt[b];
						double s = 0;
						for (int i = 0; i < m; i++) {
							s += ja[i] * jb[i];
						}
						jtj[a, b] = jtj[b, a] = s;
					}
				}
				bool improved = false;
				double[] next = null;
				double[] nextR = null;
				double nextCost = cost;
				for (int attempt = 0; attempt < 12 && !improved; attempt++) {
					Matrix<double> lhs = jtj.Clone();
					for (int a = 0; a < n; a++) {
						lhs[a, a] += lambda * Math.Max(jtj[a, a], 1e-12);
					}
					Vector<double> delta;
					try {
						delta = lhs.Cholesky().Solve(-jtr);
					} catch (ArgumentException) {
						lambda *= 10;
						continue;
					}
					next = p.Select((v, a) => v + delta[a]).ToArray();
					nextR = residuals(next);
					nextCost = nextR.Sum(v => v * v);
					if (!double.IsNaN(nextCost) && nextCost < cost) {
						improved = true;
						lambda = Math.Max(lambda / 10, 1e-12);
					} else {
						lambda *= 10;
					}
				}
				if (!improved) {
					break;
				}
				double gain = cost - nextCost;
				p = next;
				r = nextR;
				cost = nextCost;
				if (gain <= 1e-12 * cost || cost < 1e-24) {
					break;
				}
			}
			return p;
		}

		#endregion
	}
}
