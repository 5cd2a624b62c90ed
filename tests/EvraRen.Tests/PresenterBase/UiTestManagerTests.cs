using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Export;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Base.Panels;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Utilities;
using ManagedIO;
using System.Threading;
using NUnit.Framework;

namespace EvraRen.Tests.PresenterBase
{
    /// <summary>
    /// The project's UiTestManager, as the main window's buttons and menus call it.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class UiTestManagerTests
    {
        /// <summary>
        /// Takes the next state raised by the manager, waiting up to 20 s, so a state that never
        /// comes fails the test instead of hanging it. BlockingCollection queues first in, first
        /// out by default, so states come out in the order they were raised.
        /// </summary>
        private static DomainTestState Next(BlockingCollection<DomainTestState> states)
        {
            DomainTestState state;
            Assert.IsTrue(states.TryTake(out state, 20000), "no test state within 20 s");
            return state;
        }

        [Test]
        public void LiveTestOnTheFakeCameraStartsAndStops()
        {
            using (var env = new UiEnvironment(fakeCameraImages: 4))
            {
                // Snap mode with a batch of 3 saved frames. The end of the test expects exactly
                // one batch in storage, although the fake camera offers 4 images.
                UiEnvironment.ComputationSettings.LiveTestParameters.RunMode = LiveTestRunMode.RunInSnapMode;
                UiEnvironment.ComputationSettings.LiveTestParameters.BatchSizeFrames = 3;
                UiEnvironment.ComputationSettings.LiveTestParameters.FramesSaved = true;
                env.CreateLiveProject();
                UiTestManager testManager = env.Project.TestManager;
                var states = new BlockingCollection<DomainTestState>();
                // The handler is attached before StartLiveTest so that TestStarting, the first
                // state, is not missed.
                testManager.TestStateChanged += (s, e) => states.Add(e.TestState);

                // The reporter's infos are joined into the failure message, so a refused start
                // shows the reason the manager reported.
                Assert.IsTrue(testManager.StartLiveTest(false, true), string.Join("; ", env.Reporter.Infos));
                // In snap mode the test goes from starting to paused on its own, with no stop in
                // between.
                Assert.AreEqual(DomainTestState.TestStarting, Next(states));
                Assert.IsTrue(testManager.LiveTestRunning);
                Assert.IsInstanceOf<TestStartingOrRunningState>(env.Services.UiStateManager.CurrentState);
                Assert.AreEqual(DomainTestState.TestPaused, Next(states));

                Assert.IsTrue(testManager.StopLiveTest(false, true));
                // Stopping and stopped come as two separate states, in this order.
                Assert.AreEqual(DomainTestState.TestStopping, Next(states));
                Assert.AreEqual(DomainTestState.TestStopped, Next(states));
                Assert.IsFalse(testManager.LiveTestRunning);
                Assert.IsInstanceOf<DataProcessingReadyState>(env.Services.UiStateManager.CurrentState);
                // One batch of BatchSizeFrames = 3 frames, not all 4 camera images.
                Assert.AreEqual(3, env.Project.ProjectStorage.FrameStorage.Count, "one batch recorded");
                // As 023's MainPresenter does when the test has stopped: the project closes with
                // no frame still being saved.
                testManager.SaveBufferedFramesIfAny();
                Assert.IsTrue(env.Project.ProjectStorage.FrameStorage.IsBufferEmpty);
            }
        }
    
        /// <summary>A chart as 031's panels hand it to the report: an image file of the chart.</summary>
        private sealed class ChartImage : IDisplayedChartImageProvider
        {
            private readonly string _folder;

            public ChartImage(string folder)
            {
                _folder = folder;
            }

            /// <summary>
            /// Each call writes a new file under a fresh GUID name, so the chart images and the
            /// header never overwrite one another.
            /// </summary>
            public string AcquireDisplayedImage()
            {
                var path = Path.Combine(_folder, Guid.NewGuid() + ".png");
                using (var bitmap = new Bitmap(200, 100))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    // The line from (0, 100) to (200, 0) keeps the 200 x 100 image from being
                    // plain white.
                    graphics.DrawLine(Pens.Blue, 0, 100, 200, 0);
                    bitmap.Save(path, ImageFormat.Png);
                }
                return path;
            }
        }

        /// <summary>
        /// A cell that does not parse gives NaN, which never equals a finite expected value. The
        /// assertion then fails and shows all rows, instead of throwing.
        /// </summary>
        private static double ParseOrNaN(string s, IFormatProvider provider)
        {
            double value;
            return double.TryParse(s, NumberStyles.Float, provider, out value) ? value : double.NaN;
        }

        private static string PdfText(string pdf)
        {
            // The "-" argument makes pdftotext write the text to standard output, which is
            // redirected here.
            var info = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe buffer
                // cannot block the child process.
                var text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.AreEqual(0, process.ExitCode, "pdftotext reads the report");
                return text;
            }
        }

        [Test]
        public void ImportedProjectIsRecomputedExportedReportedAndSavedAsVideo()
        {
            // Each imported image is shifted by Shift from the one before, so frame n is displaced
            // by Shift * n in X. Frame 2 gives 3.0.
            const int Frames = 3;
            const double Shift = 1.5;
            using (var env = new UiEnvironment())
            {
                env.ImportSpeckleProject(Frames, 120, 96, Shift);
                Lazy<MergedGLCanvasPresenter> canvasPresenter;
                CanvasTestView canvas = env.OpenMergedCanvas(out canvasPresenter);
                var storage = env.Project.ProjectStorage;
                var refData = storage.SceneStorages.Single().CameraStorages[0].ReferenceData;
                // The probe at (50, 45) lies inside the grid area built below.
                refData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(50, 45)));
                var area = refData.PolygonalAreaModifier;
                // The grid area is the rectangle (30, 25)-(90, 70), built vertex by vertex, with
                // grid points every 10 units.
                area.AddPolygonComponent(PrimitiveType.GridArea, new DoublePoint(30, 25));
                area.MoveVertex(PrimitiveType.GridArea, -1, -1, new DoublePoint(90, 25));
                area.AddVertex(PrimitiveType.GridArea, -1, new DoublePoint(90, 70));
                area.AddVertex(PrimitiveType.GridArea, -1, new DoublePoint(30, 70));
                area.SetGridSpacing(PrimitiveType.GridArea, 0, 10);
                var probeName = refData.GetPointProbes().Single().Name;
                var areaName = refData.GetGridArea().Name;
                UiTestManager testManager = env.Project.TestManager;

                // Recompute, as the main window's button starts it.
                var states = new BlockingCollection<DomainTestState>();
                // Attached before StartRecomputation so the first states are not lost.
                testManager.TestStateChanged += (s, e) => states.Add(e.TestState);
                Assert.IsTrue(testManager.StartRecomputation(true), string.Join("; ", env.Reporter.Infos));
                // Earlier states are drained. Each wait is limited to 20 s, so a recomputation
                // that stalls fails the test.
                while (Next(states) != DomainTestState.RecomputeStopped) { }
                Assert.IsInstanceOf<DataProcessingReadyState>(env.Services.UiStateManager.CurrentState);
                // Frames - 1 = 2 is the last frame, the one with the largest displacement.
                var xUnit = storage.GetGraphData(Frames - 1).GetPrimitiveGraphDataUnits(probeName, GraphDataValueType.DisplacementInX).Single();
                Assert.AreEqual(Shift * (Frames - 1), xUnit.DataValue.Value, 0.05);

                // Graph data to CSV: the probe's displacement (the series the graphs show), one row a frame.
                var shownUnit = storage.GetGraphData(Frames - 1).GetAllEnabledGraphDataUnits().OfType<PrimitiveGraphDataUnit>()
                    .First(unit => unit.SourcePrimitive.Name == probeName);
                var folder = env.Domain.Folder;
                var graphCsv = Path.Combine(folder, "graph.csv");
                testManager.ExportGraphDataToCsv(graphCsv, new[] { shownUnit.SeriesName }, new GraphDataCsvExportParameters
                {
                    SelectedRangeOnly = false, FieldSeparator = CsvFieldSeparator.Semicolon, DecimalSeparator = DecimalSeparator.Point,
                }, true);
                var rows = File.ReadAllLines(graphCsv);
                // 3 frames give 4 lines, since the first line is the header.
                Assert.AreEqual(Frames + 1, rows.Length, "a header and a row a frame");
                Assert.AreEqual(shownUnit.SeriesName, rows[0].Split(';').Last());
                // rows[n + 1] is frame n. Frame 0 is not compared.
                for (var n = 1; n < Frames; n++)
                    Assert.AreEqual(Shift * n, ParseOrNaN(rows[n + 1].Split(';').Last(), CultureInfo.InvariantCulture), 0.05, string.Join("\n", rows));

                // The area to CSV (every frame), and the marked slice to STL and VTK.
                var areaCsv = Path.Combine(folder, "area.csv");
                testManager.ExportAreaToCsv(areaCsv, areaName, new AreaDataCsvExportParameters { SourceType = AreaExportSourceType.EntireRange });
                // A loose bound: the area gives more rows than frames.
                Assert.Greater(File.ReadAllLines(areaCsv).Length, Frames, "a row per grid point and frame");
                storage.TimeSliceMark = Frames - 1;
                var stl = Path.Combine(folder, "area.stl");
                // ASCII rather than binary, so the text can be checked for "solid" and "facet
                // normal".
                testManager.ExportAreaToStl(stl, areaName, new AreaDataStlExportParameters { Binary = false });
                var stlText = File.ReadAllText(stl);
                StringAssert.StartsWith("solid", stlText);
                StringAssert.Contains("facet normal", stlText);
                var vtk = Path.Combine(folder, "area.vtk");
                testManager.ExportAreaToVtk(vtk, areaName);
                StringAssert.StartsWith("# vtk DataFile", File.ReadAllText(vtk));
                CollectionAssert.IsEmpty(env.Reporter.Errors);
                // One info per export: graph CSV, area CSV, STL and VTK.
                Assert.AreEqual(4, env.Reporter.Infos.Count(info => info == PresenterBaseStrings.dataExportedInfo));

                // The PDF report: the notes, a chart and the canvas. (Mono 6.8 then fails to open the
                // document with Process.Start, which the manager reports: see README.)
                var pdf = Path.Combine(folder, "report.pdf");
                // The chart providers must be set before GenerateReport, which takes the charts
                // from them.
                testManager.SetGraphImageProviders(new[] { new ChartImage(folder) });
                var header = new ChartImage(folder).AcquireDisplayedImage();
                testManager.GenerateReport(pdf, header, "Tensile test of the speckled plate");
                // Only the header is read as text here. The content is checked through pdftotext.
                StringAssert.StartsWith("%PDF", File.ReadAllText(pdf));
                var text = PdfText(pdf);
                StringAssert.Contains("Tensile test of the speckled plate", text);
                StringAssert.Contains("Page 1 of 1", text);

                // A video of the shown frames, frame by frame from the reference to the end, sized
                // as the canvas shows the reference frame.
                env.Project.ShownFramesManager.SeekToReference();
                // The canvas is pumped until it shows the 120-pixel-wide reference frame, because
                // the video is sized as the canvas shows that frame.
                UiEnvironment.PumpUntil(() => canvas.GetDisplayedImageSize.Width == 120);
                var workflow = new BlockingCollection<UiTestManager.WorkflowState>();
                // Attached before SaveVideoSequence so that no state of the save is missed.
                testManager.WorkflowStateChanging += workflow.Add;
                var video = Path.Combine(folder, "frames.avi");
                testManager.SaveVideoSequence(new SaveVideoInfo(video, storage), canvas);
                UiTestManager.WorkflowState state;
                do
                {
                    // Each state has 60 s to arrive. Earlier states are skipped until
                    // SaveVideoStopped.
                    Assert.IsTrue(workflow.TryTake(out state, 60000), "the video was not saved within 60 s");
                } while (state != UiTestManager.WorkflowState.SaveVideoStopped);
                using (var reader = new SimpleVideoReader(video))
                {
                    Assert.AreEqual(Frames, reader.FrameCount);
                    // One byte per pixel, at the video's size, which may differ from the 120 x 96
                    // images.
                    var gray = new byte[reader.Width * reader.Height];
                    int index;
                    DateTime timestamp;
                    for (var n = 0; n < Frames; n++)
                    {
                        Assert.IsTrue(reader.GetNextFrame(gray, out index, out timestamp));
                        using (var frames = storage.FrameStorage.GetFrameData(n))
                        {
                            var made = frames.Single().Value.Data;
                            // Pixel i of a 120-wide image is at row i / 120, column i % 120. For
                            // example, i = 250 maps to 2 * Width + 10 in the video frame.
                            var difference = Enumerable.Range(0, 120 * 96).Average(i => Math.Abs(made[i] - gray[(i / 120) * reader.Width + i % 120]));
                            // The mean absolute difference per pixel must stay under 6 grey
                            // levels.
                            Assert.Less(difference, 6, "frame " + n + " is image " + n);
                        }
                    }
                }
            }
        }
    }
}
