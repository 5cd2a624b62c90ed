using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Tests.CameraCalibration;
using EvraRen.Tests.Domain;
using EvraRen.Tests.PresenterBase;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// The CAD/FEA validation tool, opened from the main window on a stereo project: two made
    /// cameras film a speckled plane; the tool compares the computed surface with a made STL.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class CadFeaValidationTests
    {
        /// <summary>
        /// The chessboard is 8 x 6 with 8 mm squares.
        /// </summary>
        private const int Cols = 8, Rows = 6;
        private const double Side = 8;

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void ImportedStlAlignedToTheComputedSurfaceGivesItsDeviation()
        {
            using (var env = new PresenterEnvironment())
            {
                var main = env.OpenMainWindow();
                OpenPlaneProject(env, main, Speckle);

                var stl = Path.Combine(env.Folder, "plane.stl");
                File.WriteAllText(stl, Square(-100, 100));
                CadFeaTestDialog tool = null;
                double[] onSurface = null;
                env.Windows.Add<ICadFeaValidationToolView>(() => tool = new CadFeaTestDialog
                {
                    OnShow = presenter =>
                    {
                        presenter.ImportStlModel(stl);
                        // As the user moves the model onto the computed surface, then 1 mm off it.
                        var surface = tool.Computed.Positions.Where(p => p.IsValid).ToArray();
                        DoublePoint origin, u, v, n;
                        FitPlane(surface, out origin, out u, out v, out n);
                        var square = tool.Imported.Positions;
                        // The square spans -100 to 100, so its centre lands on the surface's
                        // centroid, lying in the fitted plane.
                        presenter.UpdateImportedModelPositions(square.Select(p => origin + p.X * u + p.Y * v).ToArray());
                        presenter.ComputeGeometryComparison();
                        onSurface = tool.Values;
                        // n has unit length, so this moves the model exactly 1 mm along the fitted
                        // normal.
                        presenter.UpdateImportedModelPositions(square.Select(p => origin + p.X * u + p.Y * v + n).ToArray());
                        presenter.ComputeGeometryComparison();
                        return EnhancedDialogResult.OK;
                    }
                });
                Assert.IsTrue(main.CheckPresenceOfDataForFeaAnalysis());
                main.RunFeaAnalysisTool();

                // Each point of the surface is reported 1 mm further from the model moved 1 mm off
                // it (the computed surface itself is uneven by about a millimetre).
                var moved = tool.Values.Select((value, i) => value - onSurface[i]).Where((value, i) => tool.Valid[i]).ToArray();
                Assert.That(moved.Length, Is.GreaterThan(20), "the computed surface has points");
                Assert.That(moved.Select(Math.Abs), Has.All.EqualTo(1).Within(0.15));
                // The fitted plane passes through the centroid, so deviations from it average near
                // zero. The moved model's values should therefore average about 1 mm in size.
                Assert.AreEqual(1, Math.Abs(tool.Values.Where((value, i) => tool.Valid[i]).Average()), 0.3);
                StringAssert.EndsWith(": Displacement along normal (mm)", tool.ValueDescription);
                CollectionAssert.IsEmpty(env.Reporter.Warnings);
            }
        }

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void AreaWithAPointLostAtTheMarkedFrameIsShownComparedAndExported()
        {
            using (var env = new PresenterEnvironment())
            {
                var main = env.OpenMainWindow();
                // At the second frame the right camera sees a blank patch over one point of the area,
                // next to a corner that is then in no whole triangle.
                var storage = OpenPlaneProject(env, main, (x, y) => Speckle(x, y) && (Math.Abs(x - 20) > 7 || Math.Abs(y - 10) > 7));
                // Compares the count of invalid grid points between frame 0 and frame 1.
                Func<int, int> lost = frame => storage.ComputedData[frame].GetGridArea().GridPoints.Count(p => !p.IsValid);
                Assert.That(lost(1), Is.GreaterThan(lost(0)), "a point is lost at the marked frame");

                var stl = Path.Combine(env.Folder, "plane.stl");
                File.WriteAllText(stl, Square(-100, 100));
                var csv = Path.Combine(env.Folder, "comparison.csv");
                CadFeaTestDialog tool = null;
                env.Windows.Add<ICadFeaValidationToolView>(() => tool = new CadFeaTestDialog
                {
                    OnShow = presenter =>
                    {
                        presenter.ImportStlModel(stl);
                        presenter.ComputeGeometryComparison();
                        presenter.ExportComparison(csv, tool.Values.Select(v => (double?)v).ToArray(), tool.ValueDescription);
                        return EnhancedDialogResult.OK;
                    }
                });
                main.RunFeaAnalysisTool();

                Assert.That(tool.Computed.Positions.Length, Is.GreaterThan(20));
                // One header line, then one line per computed position.
                Assert.AreEqual(tool.Computed.Positions.Length + 1, File.ReadAllLines(csv).Length);
                CollectionAssert.IsEmpty(env.Reporter.Warnings);
            }
        }

        private static bool Speckle(double x, double y)
        {
            // Scaling the coordinates by 1.5 makes the speckle pattern 1.5 times finer; values
            // under 140 are dark.
            return DomainJobEnvironment.Speckle(x * 1.5, y * 1.5) < 140;
        }

        /// <summary>
        /// Opens a stereo project of the speckled plane seen by two made cameras (the right one sees
        /// rightAtFrame1 at the second frame), computes a grid area over the middle of the left
        /// image on both frames and marks the second frame.
        /// </summary>
        private static StereoSceneStorage OpenPlaneProject(PresenterEnvironment env, MainPresenter main, Func<double, double, bool> rightAtFrame1)
        {
            var left = new SyntheticCamera();
            var right = new SyntheticCamera { Fx = 310, Fy = 310, Cx = 158, Cy = 122, K1 = -0.08, K2 = 0 };
            // The right camera stands 40 mm to the right, turned 12.5 degrees towards the board.
            var rightFromLeft = new SyntheticCamera.Pose(0, 12.5, -40 * Math.Cos(12.5 * Math.PI / 180), 0, 40 * Math.Sin(12.5 * Math.PI / 180));
            var calibration = Calibrate(left, right, rightFromLeft);

            // The speckled plane, twice (reference and one frame), seen by both cameras.
            var plane = SyntheticCamera.Pose.Facing(5, 6, 28, 20, 180, 25, 0);
            var leftImages = Shoot(env.Folder, "left", left, plane, Speckle, Speckle);
            var rightImages = Shoot(env.Folder, "right", right, Compose(rightFromLeft, plane), Speckle, rightAtFrame1);
            var group = new SceneGroupConfig(SceneGroupConfigType.Stereo);
            group.AddImportedCamera(string.Join(Environment.NewLine, leftImages));
            group.AddImportedCamera(string.Join(Environment.NewLine, rightImages));
            // At 10 frames a second the two frames are 0.1 s apart.
            main.ImportFilesOrVideo(Path.Combine(env.Folder, "stereo.mpr"), new PresentationSettings(), UiEnvironment.ComputationSettings,
                new SceneSetup(new[] { group }), new FpsTimestampProvider(10), true, false);
            var storage = (StereoSceneStorage)env.Project.ProjectStorage.SceneStorages.Single();
            storage.CameraCalibration = calibration;

            // A grid area over the middle of the left image, computed on both frames.
            UI.ToolsTests.AddGridArea(storage.CameraStorages[0].ReferenceData, 110, 80, 210, 160);
            var states = new System.Collections.Concurrent.BlockingCollection<DomainTestState>();
            // The handler is added before the recomputation starts, so the stopped state cannot be
            // missed.
            env.Project.TestManager.TestStateChanged += (s, e) => states.Add(e.TestState);
            Assert.IsTrue(env.Project.TestManager.StartRecomputation(true));
            // Waits at most 120000 ms (two minutes) for the recomputation to stop.
            UiEnvironment.PumpUntil(() => states.Contains(DomainTestState.RecomputeStopped), 120000);
            // Frame index 1, the second frame, becomes the marked frame.
            env.Project.ProjectStorage.TimeSliceMark = 1;
            return storage;
        }

        private static StereoCameraCalibration Calibrate(SyntheticCamera left, SyntheticCamera right, SyntheticCamera.Pose rightFromLeft)
        {
            var chessboard = new CalibrationParameters
            {
                GridType = CalibrationGridType.Chessboard, GridWidth = Cols, GridHeight = Rows, GridNullableUnitDistanceMm = Side,
                DetectionMethod = CalibrationGridDetectionMethod.AccurateSimple, RadialDistortions = 2
            };
            // Five views: one square-on, and four tilted 25 degrees (plus small side turns) in
            // different directions, so both cameras are calibrated from varied poses.
            double[][] views = { new double[] { 0, 0 }, new double[] { 25, 0 }, new double[] { -25, 5 }, new double[] { 5, 25 }, new double[] { -5, -25 } };
            using (var calibrator = new GenericCameraCalibrator(true, chessboard))
            {
                foreach (var view in views)
                {
                    // (Cols - 1) * Side / 2 = 28 and (Rows - 1) * Side / 2 = 20, the same offsets
                    // the plane uses. This puts the middle of the inner corners in front of the
                    // cameras.
                    var pose = SyntheticCamera.Pose.Facing(view[0], view[1] + 6, (Cols - 1) * Side / 2, (Rows - 1) * Side / 2, 180, 25, 0);
                    using (var l = left.DrawChessboard(pose, Cols, Rows, Side))
                    using (var r = right.DrawChessboard(Compose(rightFromLeft, pose), Cols, Rows, Side))
                    using (var lf = CameraFrameData.CreateCountedRef(l.Width, l.Height, l.Data))
                    using (var rf = CameraFrameData.CreateCountedRef(r.Width, r.Height, r.Data))
                        Assert.IsTrue(calibrator.AddImages(new[] { lf.Value, rf.Value }));
                }
                return (StereoCameraCalibration)calibrator.Compute(null);
            }
        }

        private static string[] Shoot(string folder, string name, SyntheticCamera camera, SyntheticCamera.Pose pose, params Func<double, double, bool>[] isDark)
        {
            Directory.CreateDirectory(Path.Combine(folder, name));
            // Frames are named 000001.png and 000002.png. The i-th frame is drawn with isDark[i -
            // 1], so two patterns must be passed.
            return Enumerable.Range(1, 2).Select(i =>
            {
                var path = Path.Combine(folder, name, i.ToString("000000") + ".png");
                using (var image = camera.Draw(pose, isDark[i - 1]))
                    GrayScaleImageLoader.ImageToFile(path, image.Width, image.Height, image.Data, image.Width);
                return path;
            }).ToArray();
        }

        /// <summary>
        /// inner is applied first: R = Router * Rinner and T = Router * Tinner + Touter.
        /// </summary>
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

        /// <summary>An ASCII STL of the square from..to (mm) in the plane z = 0, in 10 x 10 cells.</summary>
        private static string Square(double from, double to)
        {
            var text = new StringBuilder("solid plane\n");
            // (100 - -100) / 10 = 20 mm per cell, giving 200 triangles in all.
            var step = (to - from) / 10;
            // InvariantCulture keeps a decimal point, not a comma, in the STL numbers.
            Func<double, double, string> vertex = (x, y) => string.Format(CultureInfo.InvariantCulture, "      vertex {0} {1} 0\n", x, y);
            for (var i = 0; i < 10; i++)
                for (var j = 0; j < 10; j++)
                {
                    double x0 = from + i * step, y0 = from + j * step, x1 = x0 + step, y1 = y0 + step;
                    // Both triangles run counter-clockwise seen from +z, which matches the facet
                    // normal 0 0 1.
                    foreach (var triangle in new[] { new[] { x0, y0, x1, y0, x1, y1 }, new[] { x0, y0, x1, y1, x0, y1 } })
                        text.Append("  facet normal 0 0 1\n    outer loop\n")
                            .Append(vertex(triangle[0], triangle[1])).Append(vertex(triangle[2], triangle[3])).Append(vertex(triangle[4], triangle[5]))
                            .Append("    endloop\n  endfacet\n");
                }
            return text.Append("endsolid plane\n").ToString();
        }

        /// <summary>The centroid, two unit axes in the plane through the points and its unit normal.</summary>
        private static void FitPlane(DoublePoint[] points, out DoublePoint origin, out DoublePoint u, out DoublePoint v, out DoublePoint n)
        {
            origin = new DoublePoint(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
            var o = origin;
            // Needs at least one point (Average throws on an empty sequence) and points that are
            // not all on one line. The farthest point from the centroid sets the first axis.
            var far = points.OrderByDescending(p => (p - o).Length).First();
            u = (far - o).GetNormalized();
            var uu = u;
            // This is the point farthest off the line through the centroid along u, so the cross
            // product for the normal is as well conditioned as the points allow.
            var side = points.OrderByDescending(p => (p - o).Cross(uu).Length).First();
            n = u.Cross(side - o).GetNormalized();
            // n x u completes a right-handed frame (u, v, n).
            v = n.Cross(u).GetNormalized();
        }
    }
}
