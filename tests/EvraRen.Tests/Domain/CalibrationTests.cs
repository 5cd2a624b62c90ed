using System;
using System.IO;
using System.Linq;
using CameraCalibration_NET;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Tests.CameraCalibration;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// The calibration job as 023's CameraCalibrationPresenter drives it: chessboard images are
    /// loaded as camera frames, handed to GenericCameraCalibrator, computed, saved to XML and
    /// loaded back.
    /// </summary>
    [TestFixture]
    public class CalibrationTests
    {
        private const int Cols = 8, Rows = 6;
        private const double Side = 8;
        private string _folder;

        [SetUp]
        public void SetUp()
        {
            _folder = Path.Combine(Path.GetTempPath(), "evraren-calibration-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_folder, true);
        }

        private static CalibrationParameters Chessboard()
        {
            return new CalibrationParameters
            {
                GridType = CalibrationGridType.Chessboard, GridWidth = Cols, GridHeight = Rows, GridNullableUnitDistanceMm = Side,
                DetectionMethod = CalibrationGridDetectionMethod.AccurateSimple, RadialDistortions = 2
            };
        }

        /// <summary>Draws the board as the camera sees it from pose, writes it as a PNG and loads it as a frame.</summary>
        private CameraFrameData Shoot(SyntheticCamera camera, SyntheticCamera.Pose pose, string name)
        {
            var path = Path.Combine(_folder, name + ".png");
            using (var image = camera.DrawChessboard(pose, Cols, Rows, Side))
                GrayScaleImageLoader.ImageToFile(path, image.Width, image.Height, image.Data, image.Width);
            return CameraFrameData.Load(path, null, false);
        }

        private static SyntheticCamera.Pose Pose(double ax, double ay, double dx, double dy, double z = 125)
        {
            return SyntheticCamera.Pose.Facing(ax, ay, (Cols - 1) * Side / 2, (Rows - 1) * Side / 2, z, dx, dy);
        }

        private static readonly double[][] Views = {
            new double[] { 0, 0, 0, 0 }, new double[] { 25, 0, -16, -10 }, new double[] { -25, 5, 16, 10 },
            new double[] { 5, 25, -16, 10 }, new double[] { -5, -25, 16, -10 }, new double[] { 20, 20, 0, 0 }
        };

        [Test]
        public void CameraIsCalibratedFromChessboardImagesAndTheCalibrationIsSavedAndLoaded()
        {
            var camera = new SyntheticCamera();
            using (var calibrator = new GenericCameraCalibrator(false, Chessboard()))
            {
                for (var i = 0; i < Views.Length; i++)
                    using (var frame = Shoot(camera, Pose(Views[i][0], Views[i][1], Views[i][2], Views[i][3]), "view" + i))
                        Assert.IsTrue(calibrator.AddImages(new[] { frame }), "grid found in view " + i);
                // A frame without the grid is refused.
                using (var blank = CameraFrameData.CreateCountedRef(camera.Width, camera.Height, Enumerable.Repeat((byte)200, camera.Width * camera.Height).ToArray()))
                    Assert.IsFalse(calibrator.AddImages(new[] { blank.Value }));
                Assert.AreEqual(Side, calibrator.GridSpacingMm);
                var mask = Enumerable.Repeat(true, Views.Length).ToArray();
                Assert.IsTrue(calibrator.CanCompute(mask));

                var calibration = (MonoCameraCalibration)calibrator.Compute(mask);

                Assert.IsTrue(calibrator.IsCalibrated);
                Assert.That(calibration.ReprojectionError, Is.InRange(0.0, 0.3));
                Assert.AreEqual(Views.Length, calibrator.ComputedErrors.Length);
                var path = Path.Combine(_folder, "camera.xml");
                calibration.Save(path);
                var loaded = new MonoCameraCalibration(path);
                Assert.AreEqual(calibration.ReprojectionError, loaded.ReprojectionError, 1e-12);
                // The file holds the lens: a point near the corner is seen where the true lens puts it.
                var lens = MonoCalibrationInfo.Load(path).Cameras[0];
                var m = lens.CameraMatrix;
                Assert.AreEqual(camera.Fx, m.FocalLengthX, camera.Fx * 0.01);
                using (var distortions = new DistortionsCalculator(lens))
                {
                    var seen = distortions.DistortPoints(new[] { new System.Drawing.PointF(60, 40) })[0];
                    double x = (60 - m.CenterX) / m.FocalLengthX, y = (40 - m.CenterY) / m.FocalLengthY, r2 = x * x + y * y;
                    Assert.AreEqual(m.FocalLengthX * x * (1 + camera.K1 * r2 + camera.K2 * r2 * r2) + m.CenterX, seen.X, 0.3);
                }
            }
        }

        /// <summary>
        /// A stereo pair: the errors come back a pair at a time (left, right, left, right, ...),
        /// the calibration is saved and loaded as a stereo one, and a stereo file is no mono
        /// calibration; parameters without the grid's unit distance are refused.
        /// </summary>
        [Test]
        public void CameraPairIsCalibratedWithItsErrorsPairByPair()
        {
            var left = new SyntheticCamera();
            var right = new SyntheticCamera { Fx = 310, Fy = 310, Cx = 158, Cy = 122, K1 = -0.08, K2 = 0 };
            // The right camera stands 60 mm to the right, turned 12 degrees towards the board.
            var rightFromLeft = new SyntheticCamera.Pose(0, 12, -60 * Math.Cos(12 * Math.PI / 180), 0, 60 * Math.Sin(12 * Math.PI / 180));
            var noise = new Random(3);
            using (var calibrator = new GenericCameraCalibrator(true, Chessboard()))
            {
                for (var i = 0; i < 5; i++)
                {
                    var pose = Pose(Views[i][0], Views[i][1] + 6, 25, 0, 180);
                    using (var l = Shoot(left, pose, "left" + i))
                    using (var r = Shoot(right, Compose(rightFromLeft, pose), "right" + i))
                    {
                        // The right image of pair 2 is noisy: its corners are found less exactly.
                        if (i == 2)
                            for (var p = 0; p < r.Data.Length; p++)
                                r.Data[p] = (byte)Math.Max(0, Math.Min(255, r.Data[p] + noise.Next(-60, 61)));
                        Assert.IsTrue(calibrator.AddImages(new[] { l, r }), "grid found in pair " + i);
                    }
                }
                using (var one = CameraFrameData.CreateCountedRef(left.Width, left.Height, new byte[left.Width * left.Height]))
                    Assert.Throws<InvalidOperationException>(() => calibrator.AddImages(new[] { one.Value }), "a pair takes two frames");

                var calibration = (StereoCameraCalibration)calibrator.Compute(null);

                var errors = calibrator.ComputedErrors;
                Assert.AreEqual(10, errors.Length);
                Assert.AreEqual(2 * 2 + 1, Array.IndexOf(errors, errors.Max()), "pair 2, right image");
                Assert.Less(calibration.ReprojectionError, 0.5);
                var path = Path.Combine(_folder, "pair.xml");
                calibration.Save(path);
                Assert.AreEqual(calibration.ReprojectionError, new StereoCameraCalibration(path).ReprojectionError, 1e-12);
                var ex = Assert.Throws<FileNotFoundException>(() => new MonoCameraCalibration(path));
                Assert.AreEqual("Specified camera calibration file failed to load.", ex.Message);
            }
            var withoutDistance = Chessboard();
            withoutDistance.GridNullableUnitDistanceMm = null;
            Assert.Throws<ArgumentException>(() => new GenericCameraCalibrator(false, withoutDistance));
        }

        private static SyntheticCamera.Pose Compose(SyntheticCamera.Pose outer, SyntheticCamera.Pose inner)
        {
            var composed = new SyntheticCamera.Pose(0, 0, 0, 0, 0);
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                    composed.R[i, j] = outer.R[i, 0] * inner.R[0, j] + outer.R[i, 1] * inner.R[1, j] + outer.R[i, 2] * inner.R[2, j];
                composed.T[i] = outer.R[i, 0] * inner.T[0] + outer.R[i, 1] * inner.T[1] + outer.R[i, 2] * inner.T[2] + outer.T[i];
            }
            return composed;
        }

        /// <summary>
        /// As 023's CoordinateSystemPresenter applies keypoints: the scene's coordinate system,
        /// given the camera's calibration, is set from grid corners seen in the image (px) and
        /// where they lie on the board (mm); then every board point seen maps to its mm.
        /// </summary>
        [Test]
        public void SceneCoordinateSystemIsSetFromKeypoints()
        {
            var camera = new SyntheticCamera();
            MonoCameraCalibration calibration;
            using (var calibrator = new GenericCameraCalibrator(false, Chessboard()))
            {
                foreach (var view in Views)
                    using (var frame = Shoot(camera, Pose(view[0], view[1], view[2], view[3]), "view"))
                        calibrator.AddImages(new[] { frame });
                calibration = (MonoCameraCalibration)calibrator.Compute(null);
            }
            // The measured plane, turned and off the optical axis; keypoints at a 10 mm pitch.
            var plane = new SyntheticCamera.Pose(15, -10, -30, -20, 160);
            Func<double, double, DoublePoint> seen = (x, y) => { var p = camera.Project(plane.Apply(x, y, 0)); return new DoublePoint(p.X, p.Y); };
            var mm = Enumerable.Range(0, 9).Select(i => new DoublePoint(i % 3 * 20, i / 3 * 20)).ToArray();
            var px = mm.Select(p => seen(p.X, p.Y)).ToArray();

            using (var project = new JobProject(1))
            {
                var system = ((MonoSceneStorage)project.Storage.SceneStorages[0]).CoordinateSystem.Value;
                system.CameraCalibration = calibration;
                Assert.IsTrue(system.CameraCalibrationActive);

                Assert.IsTrue(system.SetFromPointPairs(px, mm, new DoublePoint(5, 0)));

                Assert.IsTrue(system.UserDefined);
                Assert.IsTrue(system.PositionLocked, "more than four pairs lock the system");
                Assert.AreEqual(40, system.DistanceMm, 1e-9);
                var at = system.ConvertPxToMm(seen(33, 7));
                Assert.AreEqual(38, at.X, 0.05, "origin shifted by 5 mm");
                Assert.AreEqual(7, at.Y, 0.05);
                var back = system.ConvertMmToPx(new DoublePoint(38, 7));
                Assert.AreEqual(seen(33, 7).X, back.X, 0.05);
                Assert.Throws<InvalidOperationException>(() => system.SetSquare());

                // As 023 applies a calibration: the scene saves it beside the project, and the
                // reopened project's coordinate system has it (and its keypoints) again.
                var scene = (MonoSceneStorage)project.Storage.SceneStorages[0];
                var saved = scene.SaveCameraCalibrationIfAny(0);
                Assert.IsTrue(File.Exists(saved), saved);
                project.App.ProjectManager.SaveProjectIfAny();
                project.App.ProjectManager.CloseProject();
                project.App.ProjectManager.OpenProject(project.ProjectPath, project.App.CameraLibrary);
                var reopened = ((MonoSceneStorage)project.Storage.SceneStorages[0]).CoordinateSystem.Value;
                Assert.IsTrue(reopened.CameraCalibrationActive);
                Assert.AreEqual(calibration.ReprojectionError, reopened.CameraCalibration.ReprojectionError, 1e-12);
                var again = reopened.ConvertPxToMm(seen(33, 7));
                Assert.AreEqual(38, again.X, 0.05);
                Assert.AreEqual(7, again.Y, 0.05);
            }
        }
    }
}
