using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// The trackers of a mono scene as the program runs them: markers found on the reference frame
    /// (the scene's MarkerDetector, through the reference data's GroupingModifier) become probes
    /// that recomputation follows; a probe's width line across a specimen follows its edges.
    /// </summary>
    [TestFixture]
    public class TrackersTests
    {
        private const int Width = 200, Height = 160, Frames = 4;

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

        /// <summary>Centre of marker m in image n: the first moves right and down, the second left and down.</summary>
        private static DoublePoint Marker(int m, int n)
        {
            return m == 0 ? new DoublePoint(60 + 2.5 * n, 50 + 1.5 * n) : new DoublePoint(140 - 1.5 * n, 110 + 2.0 * n);
        }

        /// <summary>Dark discs of radius 8 (edges smoothed over a pixel) on a light ground.</summary>
        private static double Markers(int n, int x, int y)
        {
            var cover = 0.0;
            for (var m = 0; m < 2; m++)
            {
                var c = Marker(m, n);
                var r = Math.Sqrt((x - c.X) * (x - c.X) + (y - c.Y) * (y - c.Y));
                cover = Math.Max(cover, Math.Max(0, Math.Min(1, 8.5 - r)));
            }
            return 210 - 170 * cover;
        }

        /// <summary>
        /// Edges of the specimen in image n: it narrows by 1 % an image about x = 100 and moves right
        /// by 0.5 px an image (the left edge moves 0.9 px an image, as between frames of a tensile test).
        /// </summary>
        private static double Left(int n) { return 100 + 0.5 * n - 40 * (1 - 0.01 * n); }
        private static double Right(int n) { return 100 + 0.5 * n + 40 * (1 - 0.01 * n); }

        /// <summary>
        /// A speckled specimen, a vertical band, on a dark ground; its speckle goes with it. An edge
        /// pixel takes the share of the specimen it covers.
        /// </summary>
        private static double Specimen(int n, int x, int y)
        {
            var cover = Math.Max(0, Math.Min(1, x + 0.5 - Left(n))) * Math.Max(0, Math.Min(1, Right(n) - x + 0.5));
            var refX = 100 + (x - 100 - 0.5 * n) / (1 - 0.01 * n);
            return 25 + cover * (DomainJobEnvironment.Speckle(refX, y) - 25);
        }

        [Test]
        public void DetectedMarkersAreFollowedFromFrameToFrame()
        {
            var images = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "markers"), Frames, Width, Height, Markers);
            _env.ComputationSettings.MarkerDetectionParameters.Type = MarkerDetectorType.CircleMarker;
            _env.ComputationSettings.MarkerDetectionParameters.AutoPair = AutoPairingType.Off;
            using (var app = RecomputeTests.ImportProject(_env, "markers", images))
            {
                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                var scene = project.ProjectStorage.SceneStorages.Single();
                var refData = scene.CameraStorages[0].ReferenceData;
                // The first frame is shown (024's ShownFramesManager), and its markers detected.
                using (var frame = project.ProjectStorage.FrameStorage.GetFrameData(0))
                {
                    scene.UpdateLastShownFrames(frame.ToArray());
                }
                Assert.AreEqual(2, refData.GroupingModifier.DetectMarkers());
                var probes = refData.GetPointProbes().OrderBy(p => p.Position.Y).ToArray();
                for (var m = 0; m < 2; m++)
                {
                    Assert.AreEqual(Marker(m, 0).X, probes[m].Position.X, 0.1, "marker " + m);
                    Assert.AreEqual(Marker(m, 0).Y, probes[m].Position.Y, 0.1, "marker " + m);
                }

                RecomputeTests.Recompute(project);

                for (var n = 1; n < Frames; n++)
                {
                    var tracked = scene.CameraStorages[0].ComputedImageData[n].GetPointProbes();
                    for (var m = 0; m < 2; m++)
                    {
                        var i = Array.IndexOf(refData.GetPointProbes(), probes[m]);
                        Assert.AreEqual(Marker(m, n).X, tracked[i].Position.X, 0.1, "marker " + m + ", frame " + n);
                        Assert.AreEqual(Marker(m, n).Y, tracked[i].Position.Y, 0.1, "marker " + m + ", frame " + n);
                    }
                }
            }
        }

        [Test]
        public void WidthLineFollowsTheEdgesOfANarrowingSpecimen()
        {
            var images = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "specimen"), Frames, Width, Height, Specimen);
            using (var app = RecomputeTests.ImportProject(_env, "specimen", images))
            {
                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                var scene = project.ProjectStorage.SceneStorages.Single();
                var refData = scene.CameraStorages[0].ReferenceData;
                // A probe on the specimen measuring its width: its width line from edge to edge.
                refData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(100, 80)));
                refData.DataTypeModifier.ToggleGraphDataValueType(PrimitiveType.PointProbe, 0, GraphDataValueType.WidthEuclidean);
                refData.ChangeProbeWidthLine(PrimitiveType.PointProbe, 0, new DoublePoint(Left(0), 80), new DoublePoint(Right(0), 80));
                var probeName = refData.GetPointProbes().Single().Name;

                RecomputeTests.Recompute(project);

                for (var n = 1; n < Frames; n++)
                {
                    var widthLine = scene.CameraStorages[0].ComputedImageData[n].GetPointProbes().Single().WidthLine;
                    Assert.AreEqual(Left(n), widthLine.StartPoint.X, 0.2, "left edge, frame " + n);
                    Assert.AreEqual(Right(n), widthLine.EndPoint.X, 0.2, "right edge, frame " + n);
                    Assert.AreEqual(Right(n) - Left(n), RecomputeTests.Value(scene.GetGraphData(n), probeName, GraphDataValueType.WidthEuclidean), 0.3, "width, frame " + n);
                }
            }
        }

        /// <summary>
        /// The neck tracker fits the section starts line through two samples per section, which
        /// share X; a random pair of those defines no line and is skipped, not fatal.
        /// </summary>
        [Test]
        public void RobustLineFitSkipsPairsSharingX()
        {
            var points = Enumerable.Range(0, 5).SelectMany(i => new[] { new System.Drawing.PointF(i, 10 + 0.5f * i), new System.Drawing.PointF(i, 10.2f + 0.5f * i) }).ToArray();
            var line = new EvraRen.Domain.Computation.RANSAC.RansacLinearRegression(1).Compute(points, points.Length / 2 + 1);
            Assert.AreEqual(0.5, line.Value.B, 0.05);
            Assert.AreEqual(10.1, line.Value.A, 0.1);
        }

        /// <summary>
        /// Marker detection works on the frame last shown: before any is shown it finds nothing;
        /// with pairing on, two markers become one line probe from marker to marker.
        /// </summary>
        [Test]
        public void MarkersAreFoundOnlyOnAShownFrameAndPairedIntoALineProbe()
        {
            var images = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "markers"), 1, Width, Height, Markers);
            _env.ComputationSettings.MarkerDetectionParameters.Type = MarkerDetectorType.CircleMarker;
            _env.ComputationSettings.MarkerDetectionParameters.AutoPair = AutoPairingType.Shortest;
            using (var app = RecomputeTests.ImportProject(_env, "pair", images))
            {
                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                var scene = project.ProjectStorage.SceneStorages.Single();
                var refData = scene.CameraStorages[0].ReferenceData;

                Assert.AreEqual(0, refData.GroupingModifier.DetectMarkers());
                CollectionAssert.IsEmpty(refData.AllPrimitives);

                using (var frame = project.ProjectStorage.FrameStorage.GetFrameData(0))
                {
                    scene.UpdateLastShownFrames(frame.ToArray());
                }
                Assert.AreEqual(2, refData.GroupingModifier.DetectMarkers());
                CollectionAssert.IsEmpty(refData.GetPointProbes());
                var line = refData.GetLineProbes().Single().Line;
                var ends = new[] { line.StartPoint, line.EndPoint }.OrderBy(p => p.Y).ToArray();
                for (var m = 0; m < 2; m++)
                {
                    Assert.AreEqual(Marker(m, 0).X, ends[m].X, 0.1, "marker " + m);
                    Assert.AreEqual(Marker(m, 0).Y, ends[m].Y, 0.1, "marker " + m);
                }
            }
        }
    }
}
