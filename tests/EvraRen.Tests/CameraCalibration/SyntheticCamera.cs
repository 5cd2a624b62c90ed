using System;
using DigitalImageCorrelation;
using SharedCvTypes;

namespace EvraRen.Tests.CameraCalibration
{
	/// <summary>
	/// A camera with known intrinsics (pinhole, radial distortion k1, k2) that projects points and
	/// draws a chessboard or a dot grid seen from a given pose (world to camera: rotation about X, then Y, then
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
		/// (i * side, j * side, 0), on a white background.
		/// </summary>
		public DicImage DrawChessboard(Pose pose, int cols, int rows, double side)
		{
			return Draw(pose, (x, y) => {
				int i = (int)Math.Floor(x / side), j = (int)Math.Floor(y / side);
				return i >= -1 && i <= cols - 1 && j >= -1 && j <= rows - 1 && ((i + j) & 1) == 0;
			});
		}

		/// <summary>
		/// Dark dots of diameter 0.6 side at (i * side, j * side, 0); the dots listed as rings have
		/// a light centre.
		/// </summary>
		public DicImage DrawDots(Pose pose, int cols, int rows, double side, params System.Drawing.Point[] rings)
		{
			return Draw(pose, (x, y) => {
				int i = (int)Math.Round(x / side), j = (int)Math.Round(y / side);
				double d = Math.Sqrt((x - i * side) * (x - i * side) + (y - j * side) * (y - j * side));
				bool ring = Array.IndexOf(rings, new System.Drawing.Point(i, j)) >= 0;
				return i >= 0 && i < cols && j >= 0 && j < rows && d < 0.3 * side && !(ring && d < 0.14 * side);
			});
		}

		/// <summary>
		/// Draws the board plane, isDark telling which board points (mm) are dark, 2 x 2 samples a
		/// pixel.
		/// </summary>
		public DicImage Draw(Pose pose, Func<double, double, bool> isDark)
		{
			var data = new byte[Width * Height];
			for (int v = 0; v < Height; v++) {
				for (int u = 0; u < Width; u++) {
					int sum = 0;
					for (int s = 0; s < 4; s++) {
						double[] b = BoardPoint(pose, u + (s % 2 - 0.5) / 2, v + (s / 2 - 0.5) / 2);
						sum += isDark(b[0], b[1]) ? 30 : 230;
					}
					data[v * Width + u] = (byte)(sum / 4);
				}
			}
			return new DicImage(Width, Height, data);
		}

		internal double[] BoardPoint(Pose pose, double u, double v)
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
			double scale = num / den;
			var board = new double[2];
			for (int k = 0; k < 3; k++) {
				board[0] += pose.R[k, 0] * (scale * ray[k] - pose.T[k]);
				board[1] += pose.R[k, 1] * (scale * ray[k] - pose.T[k]);
			}
			return board;
		}
	}
}
