using System;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Tests.CameraCalibration;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// A mono scene's setup panel and the windows it opens after the calibration grid dialog
    /// (023's project manager): camera calibration and coordinate system, on a project imported
    /// from made chessboard images.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class SceneSetupTests
    {
        /// <summary>
        /// The chessboard has 8 × 6 inner corners, 8 mm apart.
        /// </summary>
        private const int Cols = 8, Rows = 6;
        private const double Side = 8;

        // Board turns (degrees about X and Y) and shifts (mm) that spread it over the image.
        private static readonly double[][] Views =
        {
            new double[] { 0, 0, 0, 0 }, new double[] { 25, 0, -16, -10 }, new double[] { -25, 5, 16, 10 },
            new double[] { 5, 25, -16, 10 }, new double[] { -5, -25, 16, -10 }, new double[] { 20, 20, 0, 0 }
        };

        /// <summary>
        /// NUnit keeps one fixture instance across tests, so these fields are rebuilt in SetUp and
        /// cleared in TearDown.
        /// </summary>
        private PresenterEnvironment _env;
        private MonoSetupPanelTestView _panel;
        private MonoSceneSetupPanelPresenter _setup;
        private CalibrationParametersTestDialog _gridDialog;
        private string[] _chessboards;

        [SetUp]
        public void SetUp()
        {
            _env = new PresenterEnvironment();
            var main = _env.OpenMainWindow();
            var camera = new SyntheticCamera();
            var folder = Path.Combine(_env.Folder, "chessboards");
            Directory.CreateDirectory(folder);
            _chessboards = Views.Select((view, i) =>
            {
                // Six-digit names, 000001.png to 000006.png, keep name order the same as view
                // order.
                var path = Path.Combine(folder, (i + 1).ToString("000000") + ".png");
                // The board is faced at half its corner span: 7 × 8 / 2 = 28 mm and 5 × 8 / 2 = 20
                // mm.
                var pose = SyntheticCamera.Pose.Facing(view[0], view[1], (Cols - 1) * Side / 2, (Rows - 1) * Side / 2, 125, view[2], view[3]);
                using (var image = camera.DrawChessboard(pose, Cols, Rows, Side))
                    GrayScaleImageLoader.ImageToFile(path, image.Width, image.Height, image.Data, image.Width);
                return path;
            }).ToArray();
            // The chessboards become the project's frames; the grid dialog works on the shown one.
            _env.ImportImages(main, "chessboards", _chessboards);

            _panel = new MonoSetupPanelTestView();
            var locator = _env.Ui.CreateLocator(_panel);
            var setup = locator.CreatePresenter<MonoSceneSetupPanelPresenter>();
            locator.InitializePresentersIfNotInitialized();
            _setup = setup.Value;
            // The grid dialog: a chessboard of 8 x 6 inner corners, 8 mm apart; the QR button is
            // tried first (the shown frame holds no QR code).
            _env.Windows.Add<ICalibrationParametersView>(() => _gridDialog = new CalibrationParametersTestDialog
            {
                OnShow = dialog =>
                {
                    // QR detection is pressed before the grid is set, and its result lands in
                    // QrResults.
                    dialog.PressDetectQr();
                    dialog.ModalData.GridType = CalibrationGridType.Chessboard;
                    dialog.ModalData.GridWidth = Cols;
                    dialog.ModalData.GridHeight = Rows;
                    dialog.ModalData.GridNullableUnitDistanceMm = Side;
                }
            });
        }

        [TearDown]
        public void TearDown()
        {
            // Disposing the environment here also disposes the project and windows, so the next
            // test starts fresh.
            _env.Dispose();
            _env = null;
            _panel = null;
            _setup = null;
            _gridDialog = null;
        }

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void CameraIsCalibratedFromChessboardImagesSavedLoadedAndApplied()
        {
            CameraCalibrationTestWindow window = null;
            // The factory must be registered before DefineCameraCalibration opens the window.
            _env.Windows.Add<ICameraCalibrationView>(() => window = new CameraCalibrationTestWindow());
            _setup.DefineCameraCalibration();
            var calibration = window.Presenter.Value;

            calibration.StartNewCalibration();
            // The QR button was pressed once and found nothing on the plain chessboard.
            CollectionAssert.AreEqual(new[] { false }, _gridDialog.QrResults);
            calibration.AddCameraCalibrationImagesFromDisk(_chessboards);
            Assert.AreEqual(_chessboards.Length, window.Images.Count, "a grid was found on every image");
            // Every image is selected for the calibration.
            calibration.CalibrateSelected(Enumerable.Repeat(true, _chessboards.Length).ToArray());
            // The images are drawn synthetically, so the average reprojection error stays under
            // half a pixel.
            Assert.That(window.ReprojectionErrorPx, Is.InRange(0.0, 0.5));

            var file = Path.Combine(_env.Folder, "camera.xml");
            calibration.SaveCameraCalibrationToFile(file);
            Assert.IsTrue(File.Exists(file));
            // The saved file is loaded back, so the calibration applied below is the loaded one.
            calibration.LoadCameraCalibrationFromFile(file);
            CollectionAssert.Contains(_env.Reporter.Infos, "Camera calibration loaded.");
            Assert.IsTrue(window.State.CanApplyCalibration);

            Assert.IsTrue(calibration.ApplyCalibration());
            // Mono scene 0 has a single coordinate system, at index 0.
            var system = ((IMonoStorage)_env.Project.ProjectStorage.SceneStorages[0]).CoordinateSystems[0].Value;
            Assert.IsNotNull(system.CameraCalibration);
            Assert.IsTrue(_panel.CameraCalibrated);
            CollectionAssert.IsEmpty(_env.Reporter.Errors);
            CollectionAssert.IsEmpty(_env.Reporter.Warnings);
        }

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void CoordinateAxesAreSetFromKeypointsAndTheirCsvIsSavedAndLoaded()
        {
            CoordinateSystemTestWindow window = null;
            _env.Windows.Add<ICoordinateSystemView>(() => window = new CoordinateSystemTestWindow());
            _setup.DefineCoordinateSystem();
            var coordinates = window.Presenter.Value;
            // On opening, the window shows camera 0's current axes.
            Assert.IsTrue(window.Keypoints.ContainsKey(0), "the window shows the current axes");

            // Five keypoints 0.5 mm a pixel, the origin at pixel (40, 200), y up.
            var px = new[] { new DoublePoint(40, 200), new DoublePoint(240, 200), new DoublePoint(40, 40), new DoublePoint(240, 40), new DoublePoint(140, 120) };
            // Here mm = ((x - 40) / 2, (200 - y) / 2); for example (240, 40) px gives (100, 80)
            // mm.
            var keypoints = new CoordinateSystemKeypoints
            {
                PointCoordinatesPx = px,
                PointCoordinatesMm = px.Select(p => new DoublePoint((p.X - 40) / 2, (200 - p.Y) / 2)).ToArray(),
                PointTags = new[] { "O", "X", "Y", "XY", "C" },
                OriginPosition = DoublePoint.Invalid
            };
            Assert.IsTrue(coordinates.ApplyCoordinateSystems(new[] { keypoints }));
            var system = ((IMonoStorage)_env.Project.ProjectStorage.SceneStorages[0]).CoordinateSystems[0].Value;
            // Pixel (140, 160) maps to ((140 - 40) / 2, (200 - 160) / 2) = (50, 20) mm.
            var mm = system.ConvertPxToMm(new DoublePoint(140, 160));
            Assert.AreEqual(50, mm.X, 1e-6);
            Assert.AreEqual(20, mm.Y, 1e-6);

            var csv = Path.Combine(_env.Folder, "keypoints.csv");
            coordinates.SaveCoordinateDataToFile(keypoints, csv);
            // Camera index 0: the file is read back into the window's keypoints for that camera.
            Assert.IsTrue(coordinates.LoadCoordinateDataFromFile(0, csv));
            var loaded = window.Keypoints[0];
            // The round trip must keep pixels, millimetres and tags unchanged and in order.
            CollectionAssert.AreEqual(keypoints.PointCoordinatesPx, loaded.PointCoordinatesPx);
            CollectionAssert.AreEqual(keypoints.PointCoordinatesMm, loaded.PointCoordinatesMm);
            CollectionAssert.AreEqual(keypoints.PointTags, loaded.PointTags);
            CollectionAssert.IsEmpty(_env.Reporter.Errors);
        }
    }
}
