using System;
using System.Drawing;
using System.Linq;
using CameraCalibration_NET;
using DicImage = DigitalImageCorrelation.DicImage;
using NUnit.Framework;
using SharedCvTypes;

namespace EvraRen.Tests.CameraCalibration
{
	[TestFixture]
	public class CameraCalibrationTests
	{
		/// <summary>
		/// The grid has 8 x 6 points, Side mm apart. The rows span 7 * 8 = 56 mm and the columns 5
		/// * 8 = 40 mm.
		/// </summary>
		const int Cols = 8, Rows = 6;
		const double Side = 8;
		// Board turns (degrees about X and Y) and shifts (mm) that spread it over the image.
		static readonly double[][] Views = {
			new double[] { 0, 0, 0, 0 }, new double[] { 25, 0, -16, -10 }, new double[] { -25, 5, 16, 10 },
			new double[] { 5, 25, -16, 10 }, new double[] { -5, -25, 16, -10 }, new double[] { 20, 20, 0, 0 }
		};

		static SyntheticCamera.Pose BoardPose(double[] view)
		{
			// Each view is aimed at the grid's middle, (28, 20) mm, from 125 mm away. Only the
			// tilts and shifts differ between views.
			return SyntheticCamera.Pose.Facing(view[0], view[1], (Cols - 1) * Side / 2, (Rows - 1) * Side / 2, 125, view[2], view[3]);
		}

		static ChessboardFinder CreateFinder()
		{
			return new ChessboardFinder(Side) { GridSize = new Size(Cols, Rows) };
		}

		[Test]
		public void OneCameraIsCalibratedFromChessboardImages()
		{
			var camera = new SyntheticCamera();
			using (var finder = CreateFinder())
			using (var calibrator = new CameraCalibrator(finder, new CameraCalibrationParams { NumberOfCalibratedDistortions = 2 })) {
				foreach (double[] view in Views)
					using (DicImage image = camera.DrawChessboard(BoardPose(view), Cols, Rows, Side))
						Assert.IsTrue(calibrator.AddImage(image));
				Assert.AreEqual(Views.Length, calibrator.ImageCount);
				Assert.IsTrue(calibrator.CanCalibrate(null));

				// One flag per added image. All are true, so every view takes part.
				MonoCalibrationInfo info = calibrator.Compute(Enumerable.Repeat(true, Views.Length).ToArray());

				CameraMatrix m = info.Cameras[0].CameraMatrix;
				// The focal lengths must come back within 1 % and the principal point within 2 px.
				Assert.AreEqual(camera.Fx, m.FocalLengthX, camera.Fx * 0.01);
				Assert.AreEqual(camera.Fy, m.FocalLengthY, camera.Fy * 0.01);
				Assert.AreEqual(camera.Cx, m.CenterX, 2.0);
				Assert.AreEqual(camera.Cy, m.CenterY, 2.0);
				// The lens distortion comes back: a point near the image corner (2 px from where a
				// lens without distortion puts it) is seen where the true lens puts it.
				using (var distortions = new DistortionsCalculator(info.Cameras[0])) {
					PointF seen = distortions.DistortPoints(new[] { new PointF(60, 40) })[0];
					// The point is normalised with the recovered matrix and then distorted with
					// the true K1 and K2. This tests the recovered distortion, not the matrix.
					double x = (60 - m.CenterX) / m.FocalLengthX, y = (40 - m.CenterY) / m.FocalLengthY, r2 = x * x + y * y;
					double f = 1 + camera.K1 * r2 + camera.K2 * r2 * r2;
					Assert.AreEqual(m.FocalLengthX * x * f + m.CenterX, seen.X, 0.3);
					Assert.AreEqual(m.FocalLengthY * y * f + m.CenterY, seen.Y, 0.3);
				}
				Assert.Less(info.Properties.ReprojectionError, 0.3);
				double[] errors = calibrator.ImageErrors;
				Assert.AreEqual(Views.Length, errors.Length);
				// GreaterThan(0.0) makes an error of exactly zero fail as well as one of 0.4 or
				// more.
				Assert.That(errors, Has.All.GreaterThan(0.0).And.LessThan(0.4));
			}
		}

		[Test]
		public void CameraPairIsCalibratedFromImagePairs()
		{
			var left = new SyntheticCamera();
			// Every intrinsic differs from the left camera, so mixing up the two cameras in the
			// result fails the check on Cameras[1].
			var right = new SyntheticCamera { Fx = 310, Fy = 310, Cx = 158, Cy = 122, K1 = -0.08, K2 = 0 };
			// The right camera stands 60 mm to the right, turned 12 degrees towards the board.
			var rightFromLeft = new SyntheticCamera.Pose(0, 12, -60 * Math.Cos(12 * Math.PI / 180), 0, 60 * Math.Sin(12 * Math.PI / 180));
			using (var finder = CreateFinder())
			using (var calibrator = new StereoCameraCalibrator(finder, new CameraCalibrationParams { NumberOfCalibratedDistortions = 2 })) {
				SyntheticCamera.Pose first = null;
				foreach (double[] view in Views.Take(5)) {
					// Only five views are used. They are 180 mm away, shifted 25 mm, and turned 6
					// degrees more about Y, so the board stays in both images.
					var pose = SyntheticCamera.Pose.Facing(view[0], view[1] + 6, (Cols - 1) * Side / 2, (Rows - 1) * Side / 2, 180, 25, 0);
					// The first pose is kept to triangulate its corners after calibration.
					first = first ?? pose;
					using (DicImage l = left.DrawChessboard(pose, Cols, Rows, Side))
					using (DicImage r = right.DrawChessboard(Compose(rightFromLeft, pose), Cols, Rows, Side))
						Assert.IsTrue(calibrator.AddImagePair(l, r));
				}
				Assert.AreEqual(5, calibrator.ImagePairCount);

				StereoCalibrationInfo info = calibrator.Compute(null);

				Assert.AreEqual(2, info.Cameras.Length);
				Assert.AreEqual(right.Fx, info.Cameras[1].CameraMatrix.FocalLengthX, right.Fx * 0.015);
				Assert.Less(info.Properties.ReprojectionError, 0.25);
				// The count is 10 because each of the 5 pairs gives one error for each camera.
				Assert.AreEqual(10, calibrator.ImageErrors.Length);
				// The corners triangulated back from the first pair stand Side apart.
				using (var triangulator = new StereoCameraTriangulator(info)) {
					PointD3D a = Triangulate(triangulator, left, right, rightFromLeft, first, 0, 0);
					PointD3D b = Triangulate(triangulator, left, right, rightFromLeft, first, Cols - 1, 0);
					// The first and last corners of row 0 are (8 - 1) * 8 = 56 mm apart.
					Assert.AreEqual((Cols - 1) * Side, Distance(a, b), 0.3);
				}
			}
		}

		[Test]
		public void PointIsMappedThroughCoordinateSystemAndBack()
		{
			var camera = new SyntheticCamera();
			var info = new CameraInfo(new CameraMatrix(camera.Fx, camera.Fy, camera.Cx, camera.Cy), new RadialDistortionCoefficients(camera.K1, camera.K2, 0));
			using (var distorter = new DistortionsCalculator(info))
			using (var pcs = new PerspectiveCoordinateSystemComputer()) {
				// A 40 mm square seen in perspective: origin, X, Y and XY corners.
				PointF[] cornersPx = { new PointF(100, 180), new PointF(220, 170), new PointF(110, 60), new PointF(210, 70) };
				PointF[] cornersMm = { new PointF(0, 0), new PointF(40, 0), new PointF(0, 40), new PointF(40, 40) };
				double[] progresses;
				Assert.IsTrue(pcs.SetCoordSystemPoints(distorter.UndistortPoints(cornersPx), cornersMm, out progresses));
				Assert.That(progresses, Has.All.LessThan(1e-3));

				PointF[] mm = pcs.MapPoints(distorter.UndistortPoints(new[] { cornersPx[3], new PointF(150, 120) }));
				// Corner 3 is one of the four defining points, so it must map exactly onto (40,
				// 40) mm.
				Assert.AreEqual(40, mm[0].X, 1e-3);
				Assert.AreEqual(40, mm[0].Y, 1e-3);
				// The point (150, 120) px lies inside the pixel quadrilateral, so it must land
				// inside the square with a loose margin.
				Assert.That(mm[1].X, Is.InRange(5.0, 35.0));
				// The way back runs in reverse order: unmap first, then distort.
				PointF[] back = distorter.DistortPoints(pcs.UnmapPoints(mm));
				Assert.AreEqual(150, back[1].X, 1e-2);
				Assert.AreEqual(120, back[1].Y, 1e-2);
				// TransformMatrix on its own must give the same result as MapPoints.
				PointF mapped = pcs.TransformMatrix.MapPoint(distorter.UndistortPoints(new[] { new PointF(150, 120) })[0]);
				Assert.AreEqual(mm[1].X, mapped.X, 1e-3);
				Assert.AreEqual(40, pcs.CoordSystemCornersDistance, 1e-9);
			}
		}

		[Test]
		public void PointIsTriangulatedFromTwoViews()
		{
			var left = new SyntheticCamera();
			var right = new SyntheticCamera { Cx = 150, K1 = -0.05 };
			var rightFromLeft = new SyntheticCamera.Pose(2, -10, -50, 3, 8);
			var objectPose = new SyntheticCamera.Pose(10, 5, -30, -20, 170);
			// Probe points known in 3D (mm, not in one plane) seen by both cameras.
			double[][] probes = { new double[] { 0, 0, 0 }, new double[] { 60, 0, 5 }, new double[] { 0, 40, -5 }, new double[] { 60, 40, 0 }, new double[] { 30, 20, 20 }, new double[] { 10, 35, 10 } };
			PointD3D[] obj = probes.Select(p => new PointD3D(p[0], p[1], p[2])).ToArray();
			PointD[] l = probes.Select(p => left.Project(objectPose.Apply(p[0], p[1], p[2]))).ToArray();
			PointD[] r = probes.Select(p => right.Project(Apply(rightFromLeft, objectPose.Apply(p[0], p[1], p[2])))).ToArray();
			var cameras = new[] { Info(left), Info(right) };

			// The intrinsics are given and the projections are exact, so only the positions are
			// fitted and the error stays near zero.
			StereoCalibrationInfo info = StereoCameraCalibrator.CalibrateCameraPositions(cameras, obj, l, r);

			Assert.Less(info.Properties.ReprojectionError, 1e-6);
			// The target is not one of the probes, so the check is made away from the fitted
			// points.
			double[] target = objectPose.Apply(45, 10, 12);
			// The error starts at -1, so the range check below proves that TriangulatePoint wrote
			// it.
			double error = -1;
			using (var triangulator = new StereoCameraTriangulator(info)) {
				PointD3D p = triangulator.TriangulatePoint(left.Project(target), right.Project(Apply(rightFromLeft, target)), ref error);
				Assert.AreEqual(target[0], p.X, 1e-4);
				Assert.AreEqual(target[1], p.Y, 1e-4);
				Assert.AreEqual(target[2], p.Z, 1e-4);
			}
			Assert.That(error, Is.InRange(0.0, 1e-6));
		}

		[Test]
		public void StereoCalibrationIsSavedLoadedAndCutToAreasOfInterest()
		{
			var left = new SyntheticCamera();
			var right = new SyntheticCamera { Cx = 150 };
			var rightFromLeft = new SyntheticCamera.Pose(0, -8, -40, 0, 5);
			var grid = new SyntheticCamera.Pose(5, 5, -20, -10, 150);
			// These are 12 points in a 4 x 3 grid, 10 mm apart, with x from 0 to 30 and y from 0
			// to 20 in the plane z = 0.
			PointD3D[] obj = Enumerable.Range(0, 12).Select(i => new PointD3D(i % 4 * 10, i / 4 * 10, 0)).ToArray();
			PointD[] l = obj.Select(o => left.Project(grid.Apply(o.X, o.Y, o.Z))).ToArray();
			PointD[] r = obj.Select(o => right.Project(Apply(rightFromLeft, grid.Apply(o.X, o.Y, o.Z)))).ToArray();
			StereoCalibrationInfo info = StereoCameraCalibrator.CalibrateCameraPositions(new[] { Info(left), Info(right) }, obj, l, r);
			// GetTempFileName creates the file. The finally block deletes it even when an assert
			// fails.
			string path = System.IO.Path.GetTempFileName();
			try {
				info.Save(path);
				StereoCalibrationInfo loaded = StereoCalibrationInfo.Load(path);
				// The errors are compared without a tolerance, so Save must keep the value
				// exactly.
				Assert.AreEqual(info.Properties.ReprojectionError, loaded.Properties.ReprojectionError);
				double e1 = 0, e2 = 0;
				using (var t1 = new StereoCameraTriangulator(info))
				using (var t2 = new StereoCameraTriangulator(loaded))
					Assert.AreEqual(t1.TriangulatePoint(l[5], r[5], ref e1).Z, t2.TriangulatePoint(l[5], r[5], ref e2).Z, 1e-9);
				// A mono calibration is not read from a stereo file.
				Assert.That(() => MonoCalibrationInfo.Load(path), Throws.Exception);
			} finally {
				System.IO.File.Delete(path);
			}
			// Cut to areas of interest, the principal points move with their offsets.
			StereoCalibrationInfo aoi = info.CreateAoiCalibration(new[] { new Rectangle(10, 20, 100, 100), new Rectangle(-5, 0, 100, 100) });
			// The left area starts at (10, 20), so its centre moves by -10 and -20. The right area
			// starts at x = -5, so its centre moves by +5.
			Assert.AreEqual(left.Cx - 10, aoi.Cameras[0].CameraMatrix.CenterX, 1e-9);
			Assert.AreEqual(left.Cy - 20, aoi.Cameras[0].CameraMatrix.CenterY, 1e-9);
			Assert.AreEqual(right.Cx + 5, aoi.Cameras[1].CameraMatrix.CenterX, 1e-9);
		}

		[Test]
		public void DotGridsAreFound()
		{
			var camera = new SyntheticCamera();
			var pose = SyntheticCamera.Pose.Facing(20, -15, 35, 25, 160);
			// Both methods must pass the same checks.
			foreach (GridFindingMethod method in new[] { GridFindingMethod.Contrast, GridFindingMethod.Binarisation }) {
				PointF[] px, mm;
				using (var finder = new RegularCircleGridFinder(10) { GridSize = new Size(Cols, Rows), Method = method })
				using (DicImage image = camera.DrawDots(pose, Cols, Rows, 10)) {
					Assert.IsTrue(finder.Find(image, out px, out mm));
					Assert.AreEqual(Cols * Rows, px.Length);
					// The mm of the plain grid count from its first dot. The marked grid counts
					// from the L at (2, 2), which is 2 * 10 = 20 mm in.
					AssertSeenAt(camera, pose, px, mm, 0, 0);
				}
				// The L of rings at (2, 2), (3, 2) and (2, 3) is the origin and the X and Y axes.
				using (var finder = new MarkedGridFinder(10) { Method = method })
				using (DicImage image = camera.DrawDots(pose, Cols, Rows, 10, new Point(2, 2), new Point(3, 2), new Point(2, 3))) {
					Assert.IsTrue(finder.Find(image, out px, out mm));
					Assert.AreEqual(Cols * Rows, px.Length);
					AssertSeenAt(camera, pose, px, mm, 20, 20);
				}
			}
		}

		static void AssertSeenAt(SyntheticCamera camera, SyntheticCamera.Pose pose, PointF[] px, PointF[] mm, double originX, double originY)
		{
			for (int i = 0; i < px.Length; i++) {
				PointD expected = camera.Project(pose.Apply(mm[i].X + originX, mm[i].Y + originY, 0));
				Assert.AreEqual(expected.X, px[i].X, 0.5);
				Assert.AreEqual(expected.Y, px[i].Y, 0.5);
			}
		}

		[Test]
		public void ImageWithoutGridIsRefused()
		{
			// A fixed seed gives the same noise on every run.
			var random = new Random(5);
			var noise = new byte[320 * 240];
			random.NextBytes(noise);
			using (var finder = CreateFinder())
			using (var calibrator = new CameraCalibrator(finder, new CameraCalibrationParams()))
			using (var blank = new DicImage(320, 240, Enumerable.Repeat((byte)200, 320 * 240).ToArray()))
			using (var noisy = new DicImage(320, 240, noise)) {
				PointF[] px, mm;
				Assert.IsFalse(finder.Find(blank, out px, out mm));
				Assert.IsFalse(calibrator.AddImage(noisy));
				// A refused image is not counted.
				Assert.AreEqual(0, calibrator.ImageCount);
				Assert.IsFalse(calibrator.CanCalibrate(null));
			}
		}

		static CameraInfo Info(SyntheticCamera c)
		{
			return new CameraInfo(new CameraMatrix(c.Fx, c.Fy, c.Cx, c.Cy), new RadialDistortionCoefficients(c.K1, c.K2, 0));
		}

		static double[] Apply(SyntheticCamera.Pose pose, double[] p)
		{
			return pose.Apply(p[0], p[1], p[2]);
		}

		static SyntheticCamera.Pose Compose(SyntheticCamera.Pose outer, SyntheticCamera.Pose inner)
		{
			// Only R and T are used from this pose. Both are overwritten below.
			var composed = new SyntheticCamera.Pose(0, 0, 0, 0, 0);
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					// The sum accumulates with +=, so each entry is cleared first.
					composed.R[i, j] = 0;
					for (int k = 0; k < 3; k++)
						composed.R[i, j] += outer.R[i, k] * inner.R[k, j];
				}
				// T = outer.R * inner.T + outer.T. This applies inner first and then outer.
				composed.T[i] = outer.R[i, 0] * inner.T[0] + outer.R[i, 1] * inner.T[1] + outer.R[i, 2] * inner.T[2] + outer.T[i];
			}
			return composed;
		}

		static PointD3D Triangulate(StereoCameraTriangulator t, SyntheticCamera left, SyntheticCamera right, SyntheticCamera.Pose rightFromLeft, SyntheticCamera.Pose board, int i, int j)
		{
			// This is the position of corner (i, j), in the left camera's frame.
			double[] c = board.Apply(i * Side, j * Side, 0);
			double error = 0;
			return t.TriangulatePoint(left.Project(c), right.Project(Apply(rightFromLeft, c)), ref error);
		}

		static double Distance(PointD3D a, PointD3D b)
		{
			return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));
		}
	}
}
