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

        private static DomainTestState Next(BlockingCollection<DomainTestState> states)
        {
            DomainTestState state;
            Assert.IsTrue(states.TryTake(out state, 10000), "no test state within 10 s");
            return state;
        }

        [Test]
        public void LiveTestStartsPausesResumesStopsAndRecordsEveryFrame()
        {
            var fakeFolder = Path.Combine(_env.Folder, "fake");
            DomainJobEnvironment.MakeImages(fakeFolder, 4, Width, Height, (n, x, y) => DomainJobEnvironment.Speckle(x - n, y));
            var madePixels = Enumerable.Range(0, 4).Select(n => Enumerable.Range(0, Width * Height)
                .Select(i => (byte)Math.Round(DomainJobEnvironment.Speckle(i % Width - n, i / Width))).ToArray()).ToArray();
            _env.UseFakeCameras(fakeFolder);
            // Snap mode: each batch of frames ends in a pause; frames are saved.
            _env.ComputationSettings.LiveTestParameters.RunMode = LiveTestRunMode.RunInSnapMode;
            _env.ComputationSettings.LiveTestParameters.BatchSizeFrames = Batch;
            _env.ComputationSettings.LiveTestParameters.FramesSaved = true;
            var projectPath = Path.Combine(_env.Folder, "live.dit");

            using (var app = _env.StartServices())
            {
                var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
                group.AddLiveCamera(app.CameraLibrary.GetConnectedCamerasInfo().Single());
                app.ProjectManager.CreateNewProject(projectPath, _env.PresentationSettings, _env.ComputationSettings, new SceneSetup(new[] { group }), false);
                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                var testManager = project.TestManager;
                var states = new BlockingCollection<DomainTestState>();
                testManager.TestStateChanged += (s, e) => states.Add(e.TestState);

                testManager.StartLiveTest(false, true);
                Assert.AreEqual(DomainTestState.TestStarting, Next(states));
                Assert.AreEqual(DomainTestState.TestPaused, Next(states));
                Assert.IsTrue(testManager.LiveTestRunning);
                Assert.AreEqual(Batch, project.ProjectStorage.FrameStorage.Count);

                testManager.ResumePausedLiveTest();
                Assert.AreEqual(DomainTestState.TestResuming, Next(states));
                Assert.AreEqual(DomainTestState.TestPaused, Next(states));
                Assert.AreEqual(2 * Batch, project.ProjectStorage.FrameStorage.Count);

                testManager.StopLiveTest(false, true);
                Assert.AreEqual(DomainTestState.TestStopping, Next(states));
                Assert.AreEqual(DomainTestState.TestStopped, Next(states));
                Assert.IsFalse(testManager.LiveTestRunning);
                testManager.SaveCurrentlyBufferedFrames();

                var storage = project.ProjectStorage.FrameStorage;
                Assert.AreEqual(2 * Batch, storage.Count);
                Assert.AreEqual(2, storage.BatchCount);
                Assert.AreEqual(2 * Batch, project.ProjectStorage.SceneStorages.Single().ComputedData.Count, "a scene slot for each frame");
                CollectionAssert.AreEqual(new[] { 0, 0, 0, 1, 1, 1 }, Enumerable.Range(0, storage.Count).Select(i => storage.GetMeasuredData(i).BatchId));
                // Each frame's image is in the project's data folder and holds a frame the fake played.
                for (var i = 0; i < storage.Count; i++)
                {
                    var path = storage.GetFullFramePaths(i).Single();
                    Assert.IsTrue(File.Exists(path), path);
                    StringAssert.StartsWith(Path.Combine(_env.Folder, "Data_live"), path);
                    using (var frames = storage.GetFrameData(i))
                    {
                        var frame = frames.Single().Value;
                        Assert.AreEqual(Width, frame.Width);
                        Assert.AreEqual(Height, frame.Height);
                        var pixels = frame.Data.Take(Width * Height).ToArray();
                        Assert.IsTrue(madePixels.Any(m => m.SequenceEqual(pixels)), "frame " + i + " is one of the made images");
                    }
                }
                Assert.AreEqual(2 * Batch, Directory.GetFiles(Path.Combine(_env.Folder, "Data_live"), "*", SearchOption.AllDirectories).Length);
            }
        }
    }
}
