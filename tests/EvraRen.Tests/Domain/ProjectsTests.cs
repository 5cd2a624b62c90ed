using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Workflow;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// The project job as 024's ApplicationUiServices joins it: ApplicationDomainServices owns the
    /// DomainProjectManager, which creates, saves, closes, opens and copies the one open project.
    /// </summary>
    [TestFixture]
    public class ProjectsTests
    {
        private DomainEnvironment _env;

        [SetUp]
        public void SetUp()
        {
            _env = new DomainEnvironment();
        }

        [TearDown]
        public void TearDown()
        {
            _env.Dispose();
        }

        private ApplicationDomainServices StartServices()
        {
            // Errors raised while the services start are collected, and any error fails the test
            // here rather than in a later step.
            var errors = new DeferredErrorLogger();
            var app = new ApplicationDomainServices(null, errors, _env.SystemSettings);
            CollectionAssert.IsEmpty(errors.GetErrors());
            return app;
        }

        /// <summary>The pixels of frame frameIndex of the open project's only camera.</summary>
        private static byte[] FramePixels(ApplicationDomainServices app, int frameIndex)
        {
            using (var frames = app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage.FrameStorage.GetFrameData(frameIndex))
            {
                // Only the first Width * Height bytes of the frame buffer are returned.
                return frames.Single().Value.Data.Take(DomainEnvironment.Width * DomainEnvironment.Height).ToArray();
            }
        }

        /// <summary>The pixels of made image n (0-based), as DomainEnvironment.MakeImages drew it.</summary>
        private static byte[] MadeImage(int n)
        {
            // Image n is the pattern moved n px along x, so every made image differs from the
            // others.
            return Enumerable.Range(0, DomainEnvironment.Width * DomainEnvironment.Height)
                .Select(i => DomainEnvironment.Pattern(i % DomainEnvironment.Width - n, i / DomainEnvironment.Width)).ToArray();
        }

        [Test]
        public void LiveProjectIsCreatedSavedClosedAndOpenedAgain()
        {
            var fakeFolder = Path.Combine(_env.Folder, "fake");
            DomainEnvironment.MakeImages(fakeFolder, 3, 1);
            _env.UseFakeCameras(fakeFolder);
            var projectPath = Path.Combine(_env.Folder, "live.dit");

            using (var app = StartServices())
            {
                var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
                group.AddLiveCamera(app.CameraLibrary.GetConnectedCamerasInfo().Single());
                app.ProjectManager.CreateNewProject(projectPath, new PresentationSettings(), new ComputationSettings(), new SceneSetup(new[] { group }), false);

                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                Assert.AreEqual(1, project.ProjectStorage.SceneStorages.Count);
                Assert.IsNotNull(project.ProjectStorage.CameraSet, "the fake camera is the project's");
                // Saved on creation: a zip container holding the project's XML.
                using (var zip = ZipFile.OpenRead(projectPath))
                {
                    // The container holds exactly one entry, named after the project file.
                    Assert.AreEqual("live.xml", zip.Entries.Single().Name);
                }

                app.ProjectManager.CloseProject();
                Assert.IsNull(app.ProjectManager.ProjectDomainServicesOrNull);

                app.ProjectManager.OpenProject(projectPath, app.CameraLibrary);
                var opened = app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage;
                Assert.AreEqual(projectPath, opened.FilePaths.ProjectFilePath);
                Assert.AreEqual(1, opened.SceneStorages.Count);
                // No frame has been recorded yet, so the reopened project is empty.
                Assert.IsTrue(opened.IsEmpty);
                Assert.IsNotNull(opened.CameraSet, "the camera is found again in the library");
            }
        }

        [Test]
        public void ImportedProjectIsCopiedInFullAsAFrameRangeAndInTheExamplesFormat()
        {
            var images = DomainEnvironment.MakeImages(Path.Combine(_env.Folder, "images"), 4, 1);
            var projectPath = Path.Combine(_env.Folder, "imported.dit");

            using (var app = StartServices())
            {
                var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
                group.AddImportedCamera(string.Join(Environment.NewLine, images));
                app.ProjectManager.CreateImportedProject(projectPath, new PresentationSettings(), new ComputationSettings(),
                    new SceneSetup(new[] { group }), new FpsTimestampProvider(10), true, false);

                var storage = app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage;
                Assert.AreEqual(4, storage.FrameStorage.Count);
                Assert.AreEqual(0.3, storage.FrameStorage.GetMeasuredData(3).FrameRelativeTimeSeconds, 1e-9, "10 fps");
                CollectionAssert.AreEqual(MadeImage(2), FramePixels(app, 2));

                // In full: all four frames and their images go to the copy, which stays open.
                var fullPath = Path.Combine(_env.Folder, "full", "full.dit");
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                // The range 0 to 3 is inclusive and covers all four frames. The copy becomes the
                // open project.
                app.ProjectManager.CopyProject(new ProjectInfoFromSelectedRange(fullPath, 0, 3, true, true));
                Assert.AreEqual(fullPath, app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage.FilePaths.ProjectFilePath);
                Assert.AreEqual(4, app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage.FrameStorage.Count);

                // A frame range of the copy: frames 1 and 2 become frames 0 and 1.
                var rangePath = Path.Combine(_env.Folder, "range", "range.dit");
                Directory.CreateDirectory(Path.GetDirectoryName(rangePath));
                // This copies the full copy that is now open. Its frames 1 and 2 become frames 0
                // and 1 of the new project.
                app.ProjectManager.CopyProject(new ProjectInfoFromSelectedRange(rangePath, 1, 2, true, true));
                app.ProjectManager.CloseProject();

                app.ProjectManager.OpenProject(rangePath, app.CameraLibrary);
                Assert.AreEqual(2, app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage.FrameStorage.Count);
                CollectionAssert.AreEqual(MadeImage(1), FramePixels(app, 0));
                CollectionAssert.AreEqual(MadeImage(2), FramePixels(app, 1));

                // Examples format: the project file with its images in image_data beside it; the
                // original project is open again afterwards.
                var examplePath = Path.Combine(_env.Folder, "example", "example.dit");
                Directory.CreateDirectory(Path.GetDirectoryName(examplePath));
                // The copy is made from the range project (two frames), which is the open project
                // again afterwards.
                app.ProjectManager.CopyProjectInExamplesFormat(examplePath, true, ".png", app.CameraLibrary);
                Assert.AreEqual(rangePath, app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage.FilePaths.ProjectFilePath);
                Assert.IsTrue(Directory.GetFiles(Path.Combine(_env.Folder, "example", "image_data"), "*.png", SearchOption.AllDirectories).Length == 2);
                app.ProjectManager.CloseProject();

                app.ProjectManager.OpenProject(examplePath, app.CameraLibrary);
                Assert.AreEqual(2, app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage.FrameStorage.Count);
                // Frame 1 of the example is frame 2 of the imported images.
                CollectionAssert.AreEqual(MadeImage(2), FramePixels(app, 1));
            }
        }

        /// <summary>
        /// Group operations > Clear all primitives, Import > Import probes and the Remote API's
        /// CLEAR remove every primitive of the scene's reference data; ProjectStorage then starts
        /// each emptied kind's ids over.
        /// </summary>
        [Test]
        public void RemovingEveryPrimitiveEmptiesTheSceneAndStartsTheIdsOver()
        {
            var images = DomainEnvironment.MakeImages(Path.Combine(_env.Folder, "images"), 2, 1);
            using (var app = StartServices())
            {
                var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
                group.AddImportedCamera(string.Join(Environment.NewLine, images));
                app.ProjectManager.CreateImportedProject(Path.Combine(_env.Folder, "clear.dit"), new PresentationSettings(), new ComputationSettings(),
                    new SceneSetup(new[] { group }), new FpsTimestampProvider(10), true, false);
                var storage = app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage;
                var refData = storage.SceneStorages[0].CameraStorages[0].ReferenceData;
                var probe = ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(20, 20));
                refData.AddPrimitive(probe);
                refData.PolygonalAreaModifier.AddPolygonComponent(PrimitiveType.GridArea, new DoublePoint(10, 10));
                // The grid area is built from a moved vertex and an added one before everything is
                // removed.
                refData.PolygonalAreaModifier.MoveVertex(PrimitiveType.GridArea, -1, -1, new DoublePoint(50, 10));
                refData.PolygonalAreaModifier.AddVertex(PrimitiveType.GridArea, -1, new DoublePoint(50, 40));

                refData.RemoveEverything();

                CollectionAssert.IsEmpty(storage.GetReferencePrimitives());
                // The project is new, so the first probe had the first id. A new probe getting
                // that same id shows that the counter started over.
                Assert.AreEqual(probe.Id, ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(20, 20)).Id);
            }
        }

        [Test]
        public void OpeningAFileThatIsNotAProjectFailsAndLeavesNoProjectOpen()
        {
            var text = Path.Combine(_env.Folder, "notes.dit");
            File.WriteAllText(text, "not a project");
            // A zip that is not a project container: two entries where a project has its XML only.
            var twoEntries = Path.Combine(_env.Folder, "two.dit");
            using (var zip = ZipFile.Open(twoEntries, ZipArchiveMode.Create))
            {
                zip.CreateEntry("a.xml");
                zip.CreateEntry("b.xml");
            }

            using (var app = StartServices())
            {
                // Plain text is not a zip, so opening it fails with InvalidDataException.
                Assert.Throws<InvalidDataException>(() => app.ProjectManager.OpenProject(text, app.CameraLibrary));
                var ex = Assert.Throws<IOException>(() => app.ProjectManager.OpenProject(twoEntries, app.CameraLibrary));
                Assert.AreEqual("Archive is invalid or corrupt!", ex.Message);
                // Neither failure leaves a project open.
                Assert.IsNull(app.ProjectManager.ProjectDomainServicesOrNull);
            }
        }
    }
}
