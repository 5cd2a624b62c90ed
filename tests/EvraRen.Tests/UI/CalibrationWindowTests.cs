using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvraRen.Tests.CameraCalibration;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// The calibration windows of 011 as the user of SceneJobsHost.cs works them, behind the
	/// licence check: a mono project of made chessboard images is calibrated (camera, then its
	/// coordinate system from the chessboard), then a stereo project of made chessboard pairs
	/// (stereo calibration, then a coordinate system from four probes' typed coordinates).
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

				_output = program.Run("calib", program.Home, chessboards, pairs);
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

		private double[] Errors()
		{
			return Regex.Matches(_output, @"CALIBRATED error px=([0-9.]+)").Cast<Match>()
				.Select(match => double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
		}

		private static void Save(SyntheticCamera camera, SyntheticCamera.Pose pose, string path)
		{
			using (var image = camera.DrawChessboard(pose, Cols, Rows, Side))
				GrayScaleImageLoader.ImageToFile(path, image.Width, image.Height, image.Data, image.Width);
		}
	}
}
