using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Workflow;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// A project imported from made images, opened by 003's ApplicationDomainServices as 024's
    /// ApplicationUiServices starts it, behind a licence built in memory (CONVENTIONS.md
    /// "Licence"), with the settings groups registered, in a temporary folder.
    /// </summary>
    internal sealed class JobProject : IDisposable
    {
        public const int Width = 160, Height = 120;

        public JobProject(int frameCount, double fps = 10)
        {
            Folder = Path.Combine(Path.GetTempPath(), "evraren-job-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            RegistrationManager.CreateInstance(new Version(1, 0));
            // As 030's ProgramBase starts: the user's data folders (presets, expressions, ...).
            new AppFilePaths(RegistrationManager.Instance.CurrentMapper).PrepareFolders();
            var license = new LicenseInfo
            {
                AppLicenseType = AppLicenseType.Full,
                ModuleLicenseTypes = (ModuleLicenseType)Enum.GetValues(typeof(ModuleLicenseType)).Cast<int>().Aggregate(0, (a, b) => a | b),
                LicenseDesignation = LicenseDesignation.Commercial,
                AppVersion = new Version(1, 0),
                ExpirationDate = DateTime.MaxValue,
            };
            typeof(RegistrationManager).GetProperty("CurrentLicense", BindingFlags.Instance | BindingFlags.Public).SetValue(RegistrationManager.Instance, license);
            var systemSettings = new SystemSettings();
            SettingsLocator.Instance.RegisterSettings(systemSettings);
            SettingsLocator.Instance.RegisterSettings(new ComputationSettings());
            SettingsLocator.Instance.RegisterSettings(new PresentationSettings());

            var errors = new DeferredErrorLogger();
            App = new ApplicationDomainServices(null, errors, systemSettings);
            CollectionAssert.IsEmpty(errors.GetErrors());
            if (frameCount > 0)
                Create("job", frameCount, fps, (n, x, y) => Speckle(x - n, y));
        }

        /// <summary>
        /// Creates a project imported from count made images (pixel(n, x, y) of image n), with
        /// its images copied into the project, at fps frames a second.
        /// </summary>
        public void Create(string name, int count, double fps, Func<int, double, double, byte> pixel)
        {
            Import(name, string.Join(Environment.NewLine, MakeImages(Path.Combine(Folder, name + "-images"), count, pixel)), fps, true);
        }

        /// <summary>
        /// Creates a project as 024's ImportFilesOrVideo does: one mono camera whose source is a
        /// list of image paths (one a line) or a video file.
        /// </summary>
        public void Import(string name, string source, double fps, bool copyImageFiles)
        {
            ProjectPath = Path.Combine(Folder, name + ".dit");
            var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
            group.AddImportedCamera(source);
            App.ProjectManager.CreateImportedProject(ProjectPath, new PresentationSettings(), new ComputationSettings(),
                new SceneSetup(new[] { group }), new FpsTimestampProvider(fps), copyImageFiles, false);
        }

        public string Folder { get; }

        public string ProjectPath { get; private set; }

        public ApplicationDomainServices App { get; }

        public ProjectStorage Storage => App.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage;

        /// <summary>
        /// Draws the polygon as the canvas overlay (011's AggregatedPolygonsOverlayBase) enters it:
        /// a click adds the first vertex, the vertex that follows the mouse is moved and a click
        /// adds the next, and closing the polygon drops the vertex that followed the mouse.
        /// </summary>
        public void DrawArea(PrimitiveType type, params DoublePoint[] vertices)
        {
            var areas = Storage.SceneStorages[0].CameraStorages[0].ReferenceData.PolygonalAreaModifier;
            areas.AddPolygonComponent(type, vertices[0]);
            foreach (var vertex in vertices.Skip(1))
            {
                areas.MoveVertex(type, -1, -1, vertex);
                areas.AddVertex(type, -1, vertex);
            }
            areas.MoveVertex(type, -1, -1, vertices[0]);
            areas.RemoveVertex(type, -1, -1);
        }

        /// <summary>Recomputes the project as 024's UiTestManager starts it, and waits for the end.</summary>
        public void Recompute()
        {
            var tests = App.ProjectManager.ProjectDomainServicesOrNull.TestManager;
            Exception failure = null;
            using (var stopped = new ManualResetEventSlim())
            {
                EventHandler<TestStateEventArgs> onState = (s, e) => { if (e.TestState == DomainTestState.RecomputeStopped) stopped.Set(); };
                EventHandler<FailedEventArgs> onFailed = (s, e) => failure = e.Exception;
                tests.TestStateChanged += onState;
                tests.ComputationFailedAsync += onFailed;
                tests.StartRecomputation(false, true);
                Assert.IsTrue(stopped.Wait(60000), "recomputation ended");
                tests.TestStateChanged -= onState;
                tests.ComputationFailedAsync -= onFailed;
            }
            Assert.IsNull(failure);
        }

        /// <summary>Writes count grey images 000001.png, ... drawn by pixel(n, x, y) for image n.</summary>
        public static string[] MakeImages(string folder, int count, Func<int, double, double, byte> pixel)
        {
            Directory.CreateDirectory(folder);
            return Enumerable.Range(0, count).Select(n =>
            {
                var data = new byte[Width * Height];
                for (var i = 0; i < data.Length; i++)
                    data[i] = pixel(n, i % Width, i / Width);
                var path = Path.Combine(folder, (n + 1).ToString("000000") + ".png");
                GrayScaleImageLoader.ImageToFile(path, Width, Height, data, Width);
                return path;
            }).ToArray();
        }

        /// <summary>A smooth random-looking speckle: sums of sines of incommensurate frequencies.</summary>
        public static byte Speckle(double x, double y)
        {
            return (byte)(128 + 30 * (Math.Sin(x * 0.9 + 0.3 * y) + Math.Sin(y * 1.3 - 0.5 * x) + Math.Sin((x + y) * 0.47) + Math.Sin(x * 0.21 - y * 0.67)));
        }

        public void Dispose()
        {
            App.Dispose();
            RegistrationManager.DisposeInstance();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
