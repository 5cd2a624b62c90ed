using System;
using System.Drawing;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using SharedCvTypes;

namespace CameraCalibration_NET
{
	public partial class PerspectiveCoordinateSystemComputer
	{
		private unsafe PerspectiveComputerState State => NativeObject.Get<PerspectiveComputerState>(GetNative());

		/// <summary>
		/// The perspective mapping from (undistorted) pixels to millimetres.
		/// </summary>
		public Transformation TransformMatrix {
			get {
				double[,] h = State.PxToMm;
				return new Transformation(h[0, 0], h[0, 1], h[0, 2], h[1, 0], h[1, 1], h[1, 2], h[2, 0], h[2, 1]);
			}
		}

		/// <summary>
		/// Sets the coordinate system from pixel points and their millimetre coordinates: one pair
		/// moves the origin, two give a similarity, three an affine mapping, four or more a
		/// perspective one (least squares). Four pairs are taken as the system's corners (origin,
		/// X, Y, XY). progresses receives each pair's remaining distance in millimetres. False,
		/// with the system unchanged, when the pairs give no mapping.
		/// </summary>
		public bool SetCoordSystemPoints(PointF[] pointsPx, PointF[] pointsMm, out double[] progresses)
		{
			if (pointsPx == null) {
				throw new ArgumentNullException(nameof (pointsPx));
			}
			if (pointsMm == null || pointsMm.Length != pointsPx.Length) {
				throw new ArgumentException("Each pixel point needs its millimetre point.", nameof (pointsMm));
			}
			PointD[] px = pointsPx.Select(ToPointD).ToArray(), mm = pointsMm.Select(ToPointD).ToArray();
			PerspectiveComputerState state = State;
			progresses = new double[px.Length];
			if (!state.Fit(px, mm)) {
				return false;
			}
			if (px.Length == 4) {
				state.CornersMm = mm;
			}
			for (int i = 0; i < px.Length; i++) {
				progresses[i] = GridDetection.Distance(state.Map(px[i]), mm[i]);
			}
			return true;
		}

		/// <summary>
		/// Takes the perspective out: the corners become a square in the image, built on the origin
		/// and the X corner.
		/// </summary>
		public void ResetToSquare()
		{
			PerspectiveComputerState state = State;
			PointD[] corners = state.CornersPx();
			PointD o = corners[0], x = corners[1], y = corners[2];
			double vx = x.X - o.X, vy = x.Y - o.Y;
			double side = vx * (y.Y - o.Y) - vy * (y.X - o.X) >= 0 ? 1 : -1;
			var newY = new PointD(o.X - side * vy, o.Y + side * vx);
			state.Fit(new[] { o, x, newY, new PointD(x.X + newY.X - o.X, x.Y + newY.Y - o.Y) }, state.CornersMm);
		}

		public PointF[] MapPoints(PointF[] pointsPx)
		{
			PerspectiveComputerState state = State;
			return pointsPx.Select(p => ToPointF(state.Map(ToPointD(p)))).ToArray();
		}

		public PointF[] UnmapPoints(PointF[] pointsMm)
		{
			PerspectiveComputerState state = State;
			return pointsMm.Select(p => ToPointF(state.Unmap(ToPointD(p)))).ToArray();
		}

		/// <summary>
		/// A range of pixel distances in millimetres, at the scale in the middle of the frame.
		/// </summary>
		public Tuple<double, double> MapDistance(double min, double max, Size frameSize)
		{
			double scale = State.ScaleAt(new PointD(frameSize.Width / 2.0, frameSize.Height / 2.0));
			return Tuple.Create(min * scale, max * scale);
		}

		/// <summary>
		/// A range of millimetre distances in pixels, at the scale in the middle of the frame.
		/// </summary>
		public Tuple<double, double> UnmapDistance(double min, double max, Size frameSize)
		{
			double scale = State.ScaleAt(new PointD(frameSize.Width / 2.0, frameSize.Height / 2.0));
			return Tuple.Create(min / scale, max / scale);
		}

		/// <summary>
		/// The pixel point along direction (pixels) from start that lies distanceMm away from it
		/// in millimetres; a negative distance goes against the direction.
		/// </summary>
		public PointF FindPixelPointWithGivenRealDistance(PointF start, Vec2D direction, double distanceMm)
		{
			PerspectiveComputerState state = State;
			double length = Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y);
			if (length == 0) {
				throw new ArgumentException("The direction has no length.", nameof (direction));
			}
			PointD s = ToPointD(start), sMm = state.Map(s);
			double dx = Math.Sign(distanceMm) * direction.X / length, dy = Math.Sign(distanceMm) * direction.Y / length;
			double target = Math.Abs(distanceMm);
			Func<double, double> mmAt = t => GridDetection.Distance(state.Map(new PointD(s.X + t * dx, s.Y + t * dy)), sMm);
			// Secant steps from the local scale; the distance grows steadily along a line.
			double t0 = 0, d0 = 0, t1 = target / state.ScaleAt(s), d1 = mmAt(t1);
			for (int i = 0; i < 50 && Math.Abs(d1 - target) > 1e-9 * Math.Max(1, target) && d1 != d0; i++) {
				double t2 = t1 + (target - d1) * (t1 - t0) / (d1 - d0);
				t0 = t1;
				d0 = d1;
				t1 = t2;
				d1 = mmAt(t1);
			}
			return new PointF((float)(s.X + t1 * dx), (float)(s.Y + t1 * dy));
		}

		/// <summary>
		/// Moves one keypoint of the system to the (undistorted) pixel pt. The origin moves the
		/// whole system; X (and X_KEYPOINT_ROTATE) turns the axes about the origin towards pt,
		/// keeping the scale, Y_KEYPOINT_ROTATE likewise for the Y axis; Y (and Y_KEYPOINT_FLIP)
		/// and X_KEYPOINT_FLIP mirror the other axis when pt lies on its far side; XY moves that
		/// corner alone (perspective); GENERAL puts the millimetre point pointMm at pt, the other
		/// corners staying.
		/// </summary>
		public bool SetCoordSystemKeypoint(PointF pt, PerspectiveCoordinateSystemComputer.KeypointType type, PointF pointMm)
		{
			PerspectiveComputerState state = State;
			PointD p = ToPointD(pt);
			PointD[] cornersPx = state.CornersPx();
			PointD[] mm = state.CornersMm;
			PointD o = mm[0];
			PointD q = state.Map(p);
			switch ((int)type) {
				case 0:
					return state.Fit(cornersPx.Select(c => new PointD(c.X + p.X - cornersPx[0].X, c.Y + p.Y - cornersPx[0].Y)).ToArray(), mm);
				case 1:
					state.TurnMm(o, Angle(mm[1], o) - Angle(q, o));
					return true;
				case 5:
					state.TurnMm(o, Angle(mm[2], o) - Angle(q, o));
					return true;
				case 2:
					// Mirrors across the X axis when pt and the Y corner are on its two sides.
					if (Side(o, mm[1], q) * Side(o, mm[1], mm[2]) < 0) {
						state.MirrorMm(o, mm[1]);
					}
					return true;
				case 4:
					if (Side(o, mm[2], q) * Side(o, mm[2], mm[1]) < 0) {
						state.MirrorMm(o, mm[2]);
					}
					return true;
				case 3:
					return state.Fit(new[] { cornersPx[0], cornersPx[1], cornersPx[2], p }, mm);
				default:
					PointD target = ToPointD(pointMm);
					int[] others = Enumerable.Range(0, 4).Where(i => GridDetection.Distance(mm[i], target) > 1e-9).ToArray();
					return state.Fit(others.Select(i => cornersPx[i]).Concat(new[] { p }).ToArray(), others.Select(i => mm[i]).Concat(new[] { target }).ToArray());
			}
		}

		private static double Angle(PointD p, PointD o)
		{
			return Math.Atan2(p.Y - o.Y, p.X - o.X);
		}

		private static double Side(PointD a, PointD b, PointD p)
		{
			return Math.Sign((b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X));
		}

		private static PointD ToPointD(PointF p)
		{
			return new PointD(p.X, p.Y);
		}

		private static PointF ToPointF(PointD p)
		{
			return new PointF((float)p.X, (float)p.Y);
		}
	}

	/// <summary>
	/// What a native perspective computer holds: the pixel to millimetre homography and the
	/// millimetre corners (origin, X, Y, XY) of the coordinate system.
	/// </summary>
	internal sealed class PerspectiveComputerState
	{
		internal double[,] PxToMm = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
		internal PointD[] CornersMm = { new PointD(0, 0), new PointD(1, 0), new PointD(0, 1), new PointD(1, 1) };

		internal double CornersDistance => GridDetection.Distance(CornersMm[0], CornersMm[1]);

		internal PointD Map(PointD px)
		{
			return CalibrationMath.ApplyHomography(PxToMm, px.X, px.Y);
		}

		internal PointD Unmap(PointD mm)
		{
			return CalibrationMath.ApplyHomography(Inverse(PxToMm), mm.X, mm.Y);
		}

		internal PointD[] CornersPx()
		{
			return CornersMm.Select(Unmap).ToArray();
		}

		/// <summary>
		/// Millimetres per pixel at a pixel point (mean of both axes).
		/// </summary>
		internal double ScaleAt(PointD px)
		{
			PointD c = Map(px), x = Map(new PointD(px.X + 1, px.Y)), y = Map(new PointD(px.X, px.Y + 1));
			return (GridDetection.Distance(c, x) + GridDetection.Distance(c, y)) / 2;
		}

		internal bool Fit(PointD[] px, PointD[] mm)
		{
			double[,] h;
			int n = px.Length;
			if (n == 0) {
				return false;
			}
			if (n >= 4) {
				h = CalibrationMath.FindHomography(px, mm);
			} else if (n == 3) {
				// Affine: mm = A px + b from three pairs.
				var a = Matrix<double>.Build.DenseOfArray(new double[,] { { px[0].X, px[0].Y, 1 }, { px[1].X, px[1].Y, 1 }, { px[2].X, px[2].Y, 1 } });
				Vector<double> rx = a.Solve(Vector<double>.Build.Dense(new[] { mm[0].X, mm[1].X, mm[2].X }));
				Vector<double> ry = a.Solve(Vector<double>.Build.Dense(new[] { mm[0].Y, mm[1].Y, mm[2].Y }));
				h = new double[,] { { rx[0], rx[1], rx[2] }, { ry[0], ry[1], ry[2] }, { 0, 0, 1 } };
			} else if (n == 2) {
				// Similarity: mm = s R px + t, as complex numbers z' = a z + b.
				double dx = px[1].X - px[0].X, dy = px[1].Y - px[0].Y, ex = mm[1].X - mm[0].X, ey = mm[1].Y - mm[0].Y;
				double den = dx * dx + dy * dy;
				double ar = (ex * dx + ey * dy) / den, ai = (ey * dx - ex * dy) / den;
				h = new double[,] {
					{ ar, -ai, mm[0].X - (ar * px[0].X - ai * px[0].Y) },
					{ ai, ar, mm[0].Y - (ai * px[0].X + ar * px[0].Y) },
					{ 0, 0, 1 } };
			} else {
				// The mapping is kept and shifted so that the pixel lands on the millimetre point.
				PointD now = Map(px[0]);
				h = Multiply(new double[,] { { 1, 0, mm[0].X - now.X }, { 0, 1, mm[0].Y - now.Y }, { 0, 0, 1 } }, PxToMm);
			}
			if (h.Cast<double>().Any(v => double.IsNaN(v) || double.IsInfinity(v)) || Math.Abs(CalibrationMath.Determinant(h)) < 1e-15) {
				return false;
			}
			PxToMm = h;
			return true;
		}

		/// <summary>
		/// Turns the millimetre coordinates by angle about the millimetre point o.
		/// </summary>
		internal void TurnMm(PointD o, double angle)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			var turn = new double[,] { { c, -s, o.X - c * o.X + s * o.Y }, { s, c, o.Y - s * o.X - c * o.Y }, { 0, 0, 1 } };
			PxToMm = Multiply(turn, PxToMm);
		}

		/// <summary>
		/// Mirrors the millimetre coordinates across the line through a and b.
		/// </summary>
		internal void MirrorMm(PointD a, PointD b)
		{
			double ux = b.X - a.X, uy = b.Y - a.Y, l = Math.Sqrt(ux * ux + uy * uy);
			ux /= l;
			uy /= l;
			double m00 = 2 * ux * ux - 1, m01 = 2 * ux * uy, m11 = 2 * uy * uy - 1;
			var mirror = new double[,] { { m00, m01, a.X - m00 * a.X - m01 * a.Y }, { m01, m11, a.Y - m01 * a.X - m11 * a.Y }, { 0, 0, 1 } };
			PxToMm = Multiply(mirror, PxToMm);
		}

		private static double[,] Multiply(double[,] a, double[,] b)
		{
			return (Matrix<double>.Build.DenseOfArray(a) * Matrix<double>.Build.DenseOfArray(b)).ToArray();
		}

		private static double[,] Inverse(double[,] h)
		{
			return Matrix<double>.Build.DenseOfArray(h).Inverse().ToArray();
		}
	}
}
