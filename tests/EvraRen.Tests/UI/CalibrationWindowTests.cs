using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DigitalImageCorrelation;
using EvraRen.Tests.CameraCalibration;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// The calibration windows of 011 as the user of SceneJobsHost.cs works them, behind the
	/// licence check: a mono project of made chessboard images is calibrated (camera, then its
	/// coordinate system from the chessboard), then a stereo project of made chessboard pairs
	/// (stereo calibration, then a coordinate system from four probes' typed coordinates), then
	/// a stereo project of a speckled plane calibrated for large objects from two mono calibrations.
	/// </summary>
	[TestFixture]
	public class CalibrationWindowTests
	{
		private const int Cols = 8, Rows = 6;
		private const double Side = 8;

		private string _output;

		[OneTimeSetUp]
		public void Calibrate()
		{
			using (var program = new ProgramRun())
			{
				string chessboards = Path.Combine(program.Home, "chessboards"), pairs = Path.Combine(program.Home, "pairs");
				Directory.CreateDirectory(chessboards);
				Directory.CreateDirectory(pairs);
				var camera = new SyntheticCamera();
				var right = new SyntheticCamera { Fx = 310, Fy = 310, Cx = 158, Cy = 122, K1 = -0.08, K2 = 0 };
				double[][] views = { new double[] { 0, 0, 0, 0 }, new double[] { 25, 0, -16, -10 }, new double[] { -25, 5, 16, 10 },
					new double[] { 5, 25, -16, 10 }, new double[] { -5, -25, 16, -10 }, new double[] { 20, 20, 0, 0 } };
				for (int i = 0; i < views.Length; i++)
				{
					double[] view = views[i];
					var pose = SyntheticCamera.Pose.Facing(view[0], view[1], (Cols - 1) * Side / 2, (Rows - 1) * Side / 2, 125, view[2], view[3]);
					Save(camera, pose, Path.Combine(chessboards, i.ToString("000") + ".png"));
					// The pair: the board further away, the right camera 40 mm to the right.
					pose = SyntheticCamera.Pose.Facing(view[0], view[1], (Cols - 1) * Side / 2, (Rows - 1) * Side / 2, 180, view[2] + 20, view[3]);
					Save(camera, pose, Path.Combine(pairs, i.ToString("000") + "_0.png"));
					pose.T[0] -= 40;
					Save(right, pose, Path.Combine(pairs, i.ToString("000") + "_1.png"));
				}

				// A speckled plane 500 mm away seen by two cameras turned 8 degrees towards its
				// middle (139.2 mm apart), and their mono calibrations; the probes' 3D positions are
				// the plane points the left pixels see. The right canvas seeds each probe's search
				// with its nearest found neighbour's match, so each lies near one placed before.
				string left = Path.Combine(program.Home, "left"), rightImages = Path.Combine(program.Home, "right");
				Directory.CreateDirectory(left);
				Directory.CreateDirectory(rightImages);
				var leftPose = SyntheticCamera.Pose.Facing(0, -8, 260, 200, 500);
				Func<double, double, bool> speckle = (x, y) => Domain.DomainJobEnvironment.Speckle(x * 0.6, y * 0.6) < 140;
				for (int i = 0; i < 2; i++)
				{
					Save(camera.Draw(leftPose, speckle), Path.Combine(left, i.ToString("000") + ".png"));
					Save(right.Draw(SyntheticCamera.Pose.Facing(0, 8, 260, 200, 500), speckle), Path.Combine(rightImages, i.ToString("000") + ".png"));
				}
				string probes = string.Join(";", new[] { new[] { 160, 120 }, new[] { 220, 90 }, new[] { 100, 90 }, new[] { 100, 160 }, new[] { 220, 160 }, new[] { 160, 50 } }
					.Select(px => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},0", px[0], px[1], camera.BoardPoint(leftPose, px[0], px[1])[0], camera.BoardPoint(leftPose, px[0], px[1])[1])));

				_output = program.Run("calib", program.Home, chessboards, pairs, left, rightImages,
					MonoCalibration(camera, program.Home, "left.xml"), MonoCalibration(right, program.Home, "right.xml"), probes);
			}
		}

		[Test]
		public void CameraCalibrationFromChessboardImagesIsAppliedToTheMonoScene()
		{
			StringAssert.Contains("CALIBRATION WINDOW [Camera calibration status: Mono camera 0]", _output);
			StringAssert.Contains("QR [Parameters not detected]", _output);
			StringAssert.Contains("EMPTY SPACING open=True [Fill in this field]", _output);
			StringAssert.Contains("GRID Chessboard 8x6 8 mm", _output);
			StringAssert.Contains("GRID DIALOG CLOSED OK", _output);
			StringAssert.Contains("CALIBRATION IMAGES 6", _output);
			Assert.That(Errors().First(), Is.InRange(0.0, 0.5));
			StringAssert.Contains("APPLIED status [Camera calibrated]", _output);
		}

		[Test]
		public void CoordinateSystemIsDetectedOnTheChessboardFrameAndApplied()
		{
			StringAssert.Contains("COORDINATE SYSTEM WINDOW [Coordinate system: Mono camera 0]", _output);
			StringAssert.Contains("POINT ADDED AT 40 30", _output);
			StringAssert.Contains("KEYPOINTS " + Cols * Rows + ":  0.000; 0.000 |  8.000; 0.000 |  16.000; 0.000", _output);
			StringAssert.Contains("COORDINATE SYSTEM APPLIED", _output);
		}

		[Test]
		public void StereoCalibrationFromChessboardPairsIsAppliedToTheStereoScene()
		{
			StringAssert.Contains("CALIBRATION WINDOW [Camera calibration status: Stereo pair 0]", _output);
			StringAssert.Contains("CALIBRATION IMAGES 12", _output);
			Assert.AreEqual(2, Errors().Length);
			Assert.That(Errors().Last(), Is.InRange(0.0, 0.5));
			StringAssert.Contains("APPLIED status [Stereo camera calibrated]", _output);
			StringAssert.Contains("windows=0 steps left=0", _output);
		}

		[Test]
		public void ProbeCoordinatesTypedForFourProbesDefineTheStereoCoordinateSystem()
		{
			StringAssert.Contains("PROBE COORDINATES [Probe coordinates] T1 0 0 0 | T2 10 0 0 | T3 0 10 0 | T4 10 10 0", _output);
			StringAssert.Contains("PROBE COORDINATES CLOSED OK custom system=True", _output);
		}

		[Test]
		public void StereoCalibrationForLargeObjectsFromTwoMonoCalibrationsAndProbesIsApplied()
		{
			StringAssert.Contains("LARGE OBJECT WINDOW [Stereo calibration for large object]", _output);
			StringAssert.Contains("Specify 3 D point positions", _output);
			StringAssert.Contains("Point probes Missing", _output);
			StringAssert.Contains("LARGE PROBES 6", _output);
			StringAssert.Contains("LARGE APPLIED OK status [Stereo camera calibrated]", _output);
			Match saved = Regex.Match(_output, "LARGE SAVED .*ReprojectionError=\"([^\"]+)\".*<Camera .*<Camera .*Translation=\"([^\"]+)\"");
			Assert.That(double.Parse(saved.Groups[1].Value, CultureInfo.InvariantCulture), Is.InRange(0.0, 0.5));
			double[] t = saved.Groups[2].Value.Split(' ').Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray();
			Assert.That(Math.Sqrt(t.Sum(value => value * value)), Is.EqualTo(1000 * Math.Sin(8 * Math.PI / 180)).Within(3.0));
		}

		private double[] Errors()
		{
			return Regex.Matches(_output, @"CALIBRATED error px=([0-9.]+)").Cast<Match>()
				.Select(match => double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		}

		/// <summary>The camera's mono calibration file (CameraCalibration's XML format).</summary>
		private static string MonoCalibration(SyntheticCamera camera, string folder, string name)
		{
			string path = Path.Combine(folder, name);
			File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture, "<CameraCalibration Type=\"Mono\" ReprojectionError=\"0\"><Camera FocalLengthX=\"{0}\" "
				+ "FocalLengthY=\"{1}\" CenterX=\"{2}\" CenterY=\"{3}\" K1=\"{4}\" K2=\"{5}\" K3=\"0\" Rotation=\"1 0 0 0 1 0 0 0 1\" Translation=\"0 0 0\" /></CameraCalibration>",
				camera.Fx, camera.Fy, camera.Cx, camera.Cy, camera.K1, camera.K2));
			return path;
		}

		private static void Save(DicImage image, string path)
		{
			using (image)
				GrayScaleImageLoader.ImageToFile(path, image.Width, image.Height, image.Data, image.Width);
		}

		private static void Save(SyntheticCamera camera, SyntheticCamera.Pose pose, string path)
		{
			Save(camera.DrawChessboard(pose, Cols, Rows, Side), path);
		}
	}
}
