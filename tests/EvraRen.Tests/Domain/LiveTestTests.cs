using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Workflow;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// The live test as 024's UiTestManager drives it: DomainTestManager of a live project whose
    /// camera is 004's fake, playing a made image folder.
    /// </summary>
    [TestFixture]
    public class LiveTestTests
    {
        /// <summary>
        /// Each frame is 64 × 48 = 3072 pixels; two snap batches of 3 give the 6 frames the first
        /// test expects.
        /// </summary>
        private const int Width = 64, Height = 48, Batch = 3;

        private DomainJobEnvironment _env;

        [SetUp]
        public void SetUp()
        {
            _env = new DomainJobEnvironment();
        }

        [TearDown]
        public void TearDown()
        {
            _env.Dispose();
        }

        /// <summary>Fake camera playing four made images (each the speckle moved 1 px further).</summary>
        private void UseFakeCamera()
        {
            var fakeFolder = Path.Combine(_env.Folder, "fake");
            // Image n is the speckle moved n px to the right. The runs record more frames than
            // there are images, so the checks only ask that each frame equal one of the four,
            // never which one.
            DomainJobEnvironment.MakeImages(fakeFolder, 4, Width, Height, (n, x, y) => DomainJobEnvironment.Speckle(x - n, y));
            _env.UseFakeCameras(fakeFolder);
        }

        /// <summary>A live project on the fake camera, as the new-project wizard creates it; states collects its test states.</summary>
        private ProjectDomainServices CreateLiveProject(ApplicationDomainServices app, BlockingCollection<DomainTestState> states)
        {
            var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
            group.AddLiveCamera(app.CameraLibrary.GetConnectedCamerasInfo().Single());
            app.ProjectManager.CreateNewProject(Path.Combine(_env.Folder, "live.dit"), _env.PresentationSettings, _env.ComputationSettings, new SceneSetup(new[] { group }), false);
            var project = app.ProjectManager.ProjectDomainServicesOrNull;
            project.TestManager.TestStateChanged += (s, e) => states.Add(e.TestState);
            return project;
        }

        /// <summary>
        /// Polls every 20 ms and fails through Assert.Less once 10 s of wall-clock time have
        /// passed.
        /// </summary>
        private static void WaitUntil(Func<bool> condition, string what)
        {
            var until = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.Less(DateTime.Now, until, what + " within 10 s");
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// States come from the test manager's event, not from this thread, so they queue in a
        /// BlockingCollection and are taken with a 10000 ms timeout.
        /// </summary>
        private static DomainTestState Next(BlockingCollection<DomainTestState> states)
        {
            DomainTestState state;
            Assert.IsTrue(states.TryTake(out state, 10000), "no test state within 10 s");
            return state;
        }

        [Test]
        public void LiveTestStartsPausesResumesStopsAndRecordsEveryFrame()
        {
            UseFakeCamera();
            // Pixel i sits at x = i % Width, y = i / Width (i = 65 is x 1, y 1). Each value is
            // rounded to a byte, so a stored frame matches only if its pixels come back unchanged.
            var madePixels = Enumerable.Range(0, 4).Select(n => Enumerable.Range(0, Width * Height)
                .Select(i => (byte)Math.Round(DomainJobEnvironment.Speckle(i % Width - n, i / Width))).ToArray()).ToArray();
            // Snap mode: each batch of frames ends in a pause; frames are saved.
            _env.ComputationSettings.LiveTestParameters.RunMode = LiveTestRunMode.RunInSnapMode;
            _env.ComputationSettings.LiveTestParameters.BatchSizeFrames = Batch;
            _env.ComputationSettings.LiveTestParameters.FramesSaved = true;

            using (var app = _env.StartServices())
            {
                var states = new BlockingCollection<DomainTestState>();
                var project = CreateLiveProject(app, states);
                var testManager = project.TestManager;

                testManager.StartLiveTest(false, true);
                Assert.AreEqual(DomainTestState.TestStarting, Next(states));
                Assert.AreEqual(DomainTestState.TestPaused, Next(states));
                Assert.IsTrue(testManager.LiveTestRunning);
                // The first pause comes only after the whole first batch is in storage.
                Assert.AreEqual(Batch, project.ProjectStorage.FrameStorage.Count);

                testManager.ResumePausedLiveTest();
                Assert.AreEqual(DomainTestState.TestResuming, Next(states));
                Assert.AreEqual(DomainTestState.TestPaused, Next(states));
                Assert.AreEqual(2 * Batch, project.ProjectStorage.FrameStorage.Count, "frames after the second batch");

                testManager.StopLiveTest(false, true);
                Assert.AreEqual(DomainTestState.TestStopping, Next(states));
                Assert.AreEqual(DomainTestState.TestStopped, Next(states));
                Assert.IsFalse(testManager.LiveTestRunning);
                // Frames still buffered at the stop are written here. The counts and files below
                // are checked after it.
                testManager.SaveCurrentlyBufferedFrames();

                var storage = project.ProjectStorage.FrameStorage;
                Assert.AreEqual(2 * Batch, storage.Count, "frames after the stop");
                Assert.AreEqual(2, storage.BatchCount);
                Assert.AreEqual(2 * Batch, project.ProjectStorage.SceneStorages.Single().ComputedData.Count, "a scene slot for each frame");
                // Frames 0–2 carry batch 0 and frames 3–5 carry batch 1.
                CollectionAssert.AreEqual(new[] { 0, 0, 0, 1, 1, 1 }, Enumerable.Range(0, storage.Count).Select(i => storage.GetMeasuredData(i).BatchId));
                // Each frame's image is in the project's data folder and holds a frame the fake played.
                for (var i = 0; i < storage.Count; i++)
                {
                    var path = storage.GetFullFramePaths(i).Single();
                    Assert.IsTrue(File.Exists(path), path);
                    // Images go into a data folder named after the project file live.dit.
                    StringAssert.StartsWith(Path.Combine(_env.Folder, "Data_live"), path);
                    using (var frames = storage.GetFrameData(i))
                    {
                        var frame = frames.Single().Value;
                        Assert.AreEqual(Width, frame.Width);
                        Assert.AreEqual(Height, frame.Height);
                        // Only the first Width * Height bytes of the buffer are compared.
                        var pixels = frame.Data.Take(Width * Height).ToArray();
                        Assert.IsTrue(madePixels.Any(m => m.SequenceEqual(pixels)), "frame " + i + " is one of the made images");
                    }
                }
                // Exactly one image file for each recorded frame, and nothing else in the data
                // folder.
                Assert.AreEqual(2 * Batch, Directory.GetFiles(Path.Combine(_env.Folder, "Data_live"), "*", SearchOption.AllDirectories).Length, "image files");

                // Saved when the test has stopped (023's MainPresenter), the recording opens again.
                app.ProjectManager.SaveProjectIfAny();
                app.ProjectManager.CloseProject();
                // Reopening uses the same camera library, so the project's camera can be found
                // again.
                app.ProjectManager.OpenProject(Path.Combine(_env.Folder, "live.dit"), app.CameraLibrary);
                var reopened = app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage.FrameStorage;
                Assert.AreEqual(2 * Batch, reopened.Count, "frames reopened");
                CollectionAssert.AreEqual(new[] { 0, 0, 0, 1, 1, 1 }, Enumerable.Range(0, reopened.Count).Select(i => reopened.GetMeasuredData(i).BatchId));
                // Index 5 is the last frame of the second batch.
                using (var frames = reopened.GetFrameData(2 * Batch - 1))
                {
                    Assert.IsTrue(madePixels.Any(m => m.SequenceEqual(frames.Single().Value.Data.Take(Width * Height))));
                }
            }
        }

        /// <summary>
        /// The modes without batches: a continuous run records every frame until stopped (a scene
        /// slot each) and then stops the cameras; a run without recording keeps only the reference
        /// and the latest frame in both storages, counts the rest as discarded and leaves the
        /// cameras running (live view).
        /// </summary>
        [Test]
        public void RunModesWithoutBatchesRecordUntilStoppedOrKeepOnlyTheLatestFrame()
        {
            UseFakeCamera();
            _env.ComputationSettings.LiveTestParameters.BatchSizeFrames = 2;
            using (var app = _env.StartServices())
            {
                var states = new BlockingCollection<DomainTestState>();
                var project = CreateLiveProject(app, states);
                var storage = project.ProjectStorage;

                // The run mode is changed on the same settings object between the two runs, and
                // each start acts on the mode set at that moment.
                _env.ComputationSettings.LiveTestParameters.RunMode = LiveTestRunMode.RunAndNotAppend;
                project.TestManager.StartLiveTest(false, true);
                // At least six, because frames keep arriving until the stop takes effect.
                WaitUntil(() => storage.FrameStorage.Count >= 6, "six frames");
                project.TestManager.StopLiveTest(false, true);
                WaitUntil(() => states.Contains(DomainTestState.TestStopped), "stop");
                // As 024's UiTestManager does when the test has stopped: the frames still being
                // saved are written (the project does not close while they are).
                project.TestManager.SaveCurrentlyBufferedFrames();
                CollectionAssert.DoesNotContain(states, DomainTestState.TestPaused, "the batch size is for the snap and timer modes");
                Assert.AreEqual(storage.FrameStorage.Count, storage.SceneStorages.Single().ComputedData.Count);
                // A recording run discards no frame.
                Assert.AreEqual(0, storage.NumberOfDiscardedFrames);
                Assert.IsFalse(storage.CameraSet.IsRunning);

                _env.ComputationSettings.LiveTestParameters.RunMode = LiveTestRunMode.RunWithoutRecording;
                // A fresh collection and a second handler. The first handler still feeds the old
                // collection, so the stop is looked for only in this one.
                states = new BlockingCollection<DomainTestState>();
                project.TestManager.TestStateChanged += (s, e) => states.Add(e.TestState);
                project.TestManager.StartLiveTest(false, true);
                // Without recording, arriving frames are counted as discarded rather than stored.
                WaitUntil(() => storage.NumberOfDiscardedFrames >= 6, "six frames");
                project.TestManager.StopLiveTest(false, true);
                WaitUntil(() => states.Contains(DomainTestState.TestStopped), "stop");
                project.TestManager.SaveCurrentlyBufferedFrames();
                // Only the reference frame and the latest frame keep a slot. The separators are
                // made '/' so GetFileName splits the path on any platform.
                CollectionAssert.AreEqual(new[] { "Frame_000000.bmp", "Frame_000001.bmp" },
                    Enumerable.Range(0, 2).Select(i => Path.GetFileName(storage.FrameStorage.GetFullFramePaths(i).Single().Replace('\\', '/'))));
                Assert.AreEqual(2, storage.FrameStorage.Count);
                Assert.AreEqual(2, storage.SceneStorages.Single().ComputedData.Count);
                // After a run without recording, the cameras stay running for live view.
                Assert.IsTrue(storage.CameraSet.IsRunning);
            }
        }

        /// <summary>
        /// A request that does not fit the test's state changes nothing: a second start, a
        /// recomputation or a resume while the test runs unpaused, a stop or resume when none runs.
        /// </summary>
        [Test]
        public void RequestsOutOfStateAreIgnored()
        {
            UseFakeCamera();
            _env.ComputationSettings.LiveTestParameters.RunMode = LiveTestRunMode.RunInSnapMode;
            _env.ComputationSettings.LiveTestParameters.BatchSizeFrames = 2;
            using (var app = _env.StartServices())
            {
                var states = new BlockingCollection<DomainTestState>();
                var testManager = CreateLiveProject(app, states).TestManager;

                // With no test running, a stop, a resume and a recomputation stop emit no state at
                // all.
                testManager.StopLiveTest(false, true);
                testManager.ResumePausedLiveTest();
                testManager.StopRecomputation(true);
                CollectionAssert.IsEmpty(states);

                testManager.StartLiveTest(false, true);
                Assert.AreEqual(DomainTestState.TestStarting, Next(states));
                // A second start while the first is running is ignored, so the next state is the
                // pause, not another TestStarting.
                testManager.StartLiveTest(false, true);
                // A recomputation cannot start while the live test runs, so RecomputationRunning
                // stays false.
                testManager.StartRecomputation(false, true);
                Assert.AreEqual(DomainTestState.TestPaused, Next(states));
                Assert.IsFalse(testManager.RecomputationRunning);

                testManager.StopLiveTest(false, true);
                Assert.AreEqual(DomainTestState.TestStopping, Next(states));
                Assert.AreEqual(DomainTestState.TestStopped, Next(states));
                testManager.SaveCurrentlyBufferedFrames();
                testManager.StopLiveTest(false, true);
                testManager.ResumePausedLiveTest();
                // Waits 200 ms so that any late state would have arrived before the collection is
                // checked for emptiness.
                System.Threading.Thread.Sleep(200);
                CollectionAssert.IsEmpty(states);
            }
        }
    }
}
