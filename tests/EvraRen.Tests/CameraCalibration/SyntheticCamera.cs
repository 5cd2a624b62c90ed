using System;
using DigitalImageCorrelation;
using SharedCvTypes;

namespace EvraRen.Tests.CameraCalibration
{
	/// <summary>
	/// A camera with known intrinsics (pinhole, radial distortion k1, k2) that projects points and
	/// draws a chessboard seen from a given pose (world to camera: rotation about X, then Y, then
	/// translation).
	/// </summary>
	internal sealed class SyntheticCamera
	{
		public double Fx = 300, Fy = 305, Cx = 163, Cy = 118, K1 = -0.12, K2 = 0.04;
		public int Width = 320, Height = 240;

		public sealed class Pose
		{
			public readonly double[,] R;
			public readonly double[] T;

			public Pose(double angleXDeg, double angleYDeg, double tx, double ty, double tz)
			{
				double a = angleXDeg * Math.PI / 180, b = angleYDeg * Math.PI / 180;
				double[,] rx = { { 1, 0, 0 }, { 0, Math.Cos(a), -Math.Sin(a) }, { 0, Math.Sin(a), Math.Cos(a) } };
				double[,] ry = { { Math.Cos(b), 0, Math.Sin(b) }, { 0, 1, 0 }, { -Math.Sin(b), 0, Math.Cos(b) } };
				R = new double[3, 3];
				for (int i = 0; i < 3; i++)
					for (int j = 0; j < 3; j++)
						for (int k = 0; k < 3; k++)
							R[i, j] += ry[i, k] * rx[k, j];
				T = new[] { tx, ty, tz };
			}

			/// <summary>
			/// Turned by the angles with the board point (cx, cy, 0) at depth z on the optical axis,
			/// shifted by dx, dy.
			/// </summary>
			public static Pose Facing(double angleXDeg, double angleYDeg, double cx, double cy, double z, double dx = 0, double dy = 0)
			{
				var p = new Pose(angleXDeg, angleYDeg, 0, 0, 0);
				double[] c = p.Apply(cx, cy, 0);
				return new Pose(angleXDeg, angleYDeg, dx - c[0], dy - c[1], z - c[2]);
			}

			public double[] Apply(double x, double y, double z)
			{
				var p = new double[3];
				for (int i = 0; i < 3; i++)
					p[i] = R[i, 0] * x + R[i, 1] * y + R[i, 2] * z + T[i];
				return p;
			}
		}

		public PointD Project(double[] c)
		{
			double x = c[0] / c[2], y = c[1] / c[2], r2 = x * x + y * y, f = 1 + K1 * r2 + K2 * r2 * r2;
			return new PointD(Fx * x * f + Cx, Fy * y * f + Cy);
		}

		/// <summary>
		/// A chessboard of (cols + 1) x (rows + 1) squares of side mm whose inner corners lie at
		/// (i * side, j * side, 0), on a white background, 2 x 2 samples a pixel.
		/// </summary>
		public DicImage DrawChessboard(Pose pose, int cols, int rows, double side)
		{
			var data = new byte[Width * Height];
			for (int v = 0; v < Height; v++) {
				for (int u = 0; u < Width; u++) {
					int sum = 0;
					for (int s = 0; s < 4; s++)
						sum += Shade(pose, u + (s % 2 - 0.5) / 2, v + (s / 2 - 0.5) / 2, cols, rows, side);
					data[v * Width + u] = (byte)(sum / 4);
				}
			}
			return new DicImage(Width, Height, data);
		}

		private int Shade(Pose pose, double u, double v, int cols, int rows, double side)
		{
			// Undistort the pixel, then meet its ray with the board plane.
			double xd = (u - Cx) / Fx, yd = (v - Cy) / Fy, x = xd, y = yd;
			for (int i = 0; i < 25; i++) {
				double r2 = x * x + y * y, f = 1 + K1 * r2 + K2 * r2 * r2;
				x = xd / f;
				y = yd / f;
			}
			// Board point p = Rt (s * ray - T); its z is 0.
			double[] ray = { x, y, 1 };
			double num = 0, den = 0;
			for (int k = 0; k < 3; k++) {
				num += pose.R[k, 2] * pose.T[k];
				den += pose.R[k, 2] * ray[k];
			}
			double s = num / den;
			double bx = 0, by = 0;
			for (int k = 0; k < 3; k++) {
				bx += pose.R[k, 0] * (s * ray[k] - pose.T[k]);
				by += pose.R[k, 1] * (s * ray[k] - pose.T[k]);
			}
			int i0 = (int)Math.Floor(bx / side), j0 = (int)Math.Floor(by / side);
			if (i0 < -1 || i0 > cols - 1 || j0 < -1 || j0 > rows - 1)
				return 230;
			return ((i0 + j0) & 1) == 0 ? 30 : 230;
		}
	}
}
