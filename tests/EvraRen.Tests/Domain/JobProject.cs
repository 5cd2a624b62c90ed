using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Workflow;
using EvraRen.LicenseManager;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// 003's ApplicationDomainServices in a DomainJobEnvironment, with the user's data folders the
    /// program prepares at start, and a project imported from made images open in it.
    /// </summary>
    internal sealed class JobProject : IDisposable
    {
        public const int Width = 160, Height = 120;

        private readonly DomainJobEnvironment _environment = new DomainJobEnvironment();

        /// <summary>Opens a project of frameCount images of a speckle moved 1 px right per image (none: no project).</summary>
        public JobProject(int frameCount, double fps = 10)
        {
            // As 030's ProgramBase starts: the user's data folders (presets, expressions, ...).
            new AppFilePaths(RegistrationManager.Instance.CurrentMapper).PrepareFolders();
            App = _environment.StartServices();
            if (frameCount > 0)
                Create("job", frameCount, fps, (n, x, y) => Speckle(x - n, y));
        }

        public string Folder => _environment.Folder;

        public string ProjectPath { get; private set; }

        public ApplicationDomainServices App { get; }

        public ProjectStorage Storage => App.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage;

        /// <summary>
        /// Creates a project imported from count made images (pixel(n, x, y) of image n), with
        /// its images copied into the project, at fps frames a second.
        /// </summary>
        public void Create(string name, int count, double fps, Func<int, int, int, double> pixel)
        {
            var images = DomainJobEnvironment.MakeImages(Path.Combine(Folder, name + "-images"), count, Width, Height, pixel);
            Import(name, string.Join(Environment.NewLine, images), fps, true);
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
            App.ProjectManager.CreateImportedProject(ProjectPath, _environment.PresentationSettings, _environment.ComputationSettings,
                new SceneSetup(new[] { group }), new FpsTimestampProvider(fps), copyImageFiles, false);
        }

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

        public void Recompute()
        {
            RecomputeTests.Recompute(App.ProjectManager.ProjectDomainServicesOrNull);
        }

        /// <summary>A smooth random-looking speckle: sums of sines of incommensurate frequencies.</summary>
        public static byte Speckle(double x, double y)
        {
            return (byte)(128 + 30 * (Math.Sin(x * 0.9 + 0.3 * y) + Math.Sin(y * 1.3 - 0.5 * x) + Math.Sin((x + y) * 0.47) + Math.Sin(x * 0.21 - y * 0.67)));
        }

        public void Dispose()
        {
            App.Dispose();
            _environment.Dispose();
        }
    }
}
