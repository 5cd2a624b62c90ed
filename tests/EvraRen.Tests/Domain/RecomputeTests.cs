/*
 * Builds two-image projects from the shared speckle, with one mono camera each. It places probes
 * and areas on the reference data, runs recomputation to its end, and checks frame 1's graph data
 * against the known deformation. ImportProject and Recompute are also used by the tracker tests.
 * Primitives must be added after ImportProject and before Recompute, which blocks until the test
 * manager reports RecomputeStopped. Value reads a primitive's first graph unit and requires it to
 * hold a value.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Workflow;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// Recomputation as 024's UiTestManager starts it: DomainTestManager correlates every stored
    /// frame of an imported project against its first one.
    /// </summary>
    [TestFixture]
    public class RecomputeTests
    {
        /// <summary>
        /// Even after the inverse mapping in Deformed, every pixel of a 200 x 160 image reads the
        /// speckle inside the range where it is defined.
        /// </summary>
        private const int Width = 200, Height = 160;
        /// <summary>The second image: every point X of the first moves to X + Shift + Stretch * (X - Centre).</summary>
        private const double ShiftX = 3.4, ShiftY = -1.7, Stretch = 0.01, CentreX = 100, CentreY = 80;

        /// <summary>
        /// Each test gets a new environment, so settings changed by one test do not carry into the
        /// next.
        /// </summary>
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

        /// <summary>Image 0 is the speckle, image 1 the speckle deformed as ShiftX, ShiftY, Stretch say.</summary>
        private static double Deformed(int n, int x, int y)
        {
            if (n == 0)
                return DomainJobEnvironment.Speckle(x, y);
            // The mapping is inverted so that each pixel takes the speckle value of the reference
            // point that lands on it. For example, x = 103.4 gives refX = (103.4 - 3.4 - 100) /
            // 1.01 + 100 = 100, so the centre moves by the shift alone.
            var refX = (x - ShiftX - CentreX) / (1 + Stretch) + CentreX;
            return DomainJobEnvironment.Speckle(refX, y - ShiftY);
        }

        /// <summary>
        /// The caller owns the returned services and must dispose them. The images stay where they
        /// are, because false is passed for copying the image files.
        /// </summary>
        internal static ApplicationDomainServices ImportProject(DomainJobEnvironment env, string name, string[] images, int fps = 10)
        {
            // StartServices fails the test if the services log any error while starting.
            var app = env.StartServices();
            var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
            // The camera's source is the image paths, one a line, and their order is the frame
            // order.
            group.AddImportedCamera(string.Join(Environment.NewLine, images));
            app.ProjectManager.CreateImportedProject(Path.Combine(env.Folder, name + ".dit"), env.PresentationSettings, env.ComputationSettings,
                new SceneSetup(new[] { group }), new FpsTimestampProvider(fps), false, false);
            return app;
        }

        /// <summary>Starts recomputation and waits until DomainTestManager reports it stopped.</summary>
        internal static void Recompute(ProjectDomainServices project)
        {
            // State changes may arrive on another thread; the blocking collection hands them over
            // in order. The handler is attached before the start so that no early state is missed.
            var states = new BlockingCollection<DomainTestState>();
            project.TestManager.TestStateChanged += (s, e) => states.Add(e.TestState);
            project.TestManager.StartRecomputation(false, true);
            DomainTestState state;
            do
            {
                // Each wait for the next state lasts at most 60 s. States other than
                // RecomputeStopped are taken and dropped.
                Assert.IsTrue(states.TryTake(out state, 60000), "recomputation did not stop within 60 s");
            } while (state != DomainTestState.RecomputeStopped);
        }

        internal static double Value(GraphFrameData data, string primitiveName, GraphDataValueType type)
        {
            // Only the first unit is read.
            var units = data.GetPrimitiveGraphDataUnits(primitiveName, type);
            Assert.IsNotEmpty(units, primitiveName + " " + type);
            // A missing unit or a null value fails the test, and the message names the primitive
            // and the value type.
            Assert.IsTrue(units[0].DataValue.HasValue, primitiveName + " " + type + " has a value");
            return units[0].DataValue.Value;
        }

        [Test]
        public void ProbeAndAreaOnAShiftedAndStretchedImageGiveTheirDisplacementAndStrain()
        {
            var images = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "images"), 2, Width, Height, Deformed);
            using (var app = ImportProject(_env, "pair", images))
            {
                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                var scene = project.ProjectStorage.SceneStorages.Single();
                var refData = scene.CameraStorages[0].ReferenceData;

                // The expected x displacement here is 3.4 + 0.01 * (70 - 100) = 3.1 px.
                var probeAt = new DoublePoint(70, 60);
                refData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, probeAt));
                var area = refData.PolygonalAreaModifier;
                // The polygon's corners span 60..140 x 50..110 and are centred on x = 100 =
                // CentreX. The stretch term therefore cancels, and the area's displacement is the
                // shift alone.
                area.AddPolygonComponent(PrimitiveType.GridArea, new DoublePoint(60, 50));
                area.MoveVertex(PrimitiveType.GridArea, -1, -1, new DoublePoint(140, 50));
                area.AddVertex(PrimitiveType.GridArea, -1, new DoublePoint(140, 110));
                area.AddVertex(PrimitiveType.GridArea, -1, new DoublePoint(60, 110));
                area.SetGridSpacing(PrimitiveType.GridArea, 0, 10);
                // The names are read before recomputation because they are the keys to the graph
                // units afterwards.
                var probeName = refData.GetPointProbes().Single().Name;
                var areaName = refData.GetGridArea().Name;

                Recompute(project);

                Assert.IsTrue(scene.ComputationSucceeded);
                // Frame 1 is the deformed image, measured against frame 0.
                var frame1 = scene.GetGraphData(1);
                Assert.AreEqual(ShiftX + Stretch * (probeAt.X - CentreX), Value(frame1, probeName, GraphDataValueType.DisplacementInX), 0.05);
                // The project's default coordinate system: 1 mm a pixel, its y axis upwards.
                Assert.AreEqual(-ShiftY, Value(frame1, probeName, GraphDataValueType.DisplacementInY), 0.05);
                Assert.AreEqual(ShiftX, Value(frame1, areaName, GraphDataValueType.DisplacementInX), 0.05);
                Assert.AreEqual(-ShiftY, Value(frame1, areaName, GraphDataValueType.DisplacementInY), 0.05);
                // Principal strains in per cent: the stretch along x, none across.
                Assert.AreEqual(Stretch * 100, Value(frame1, areaName, GraphDataValueType.StrainE1), 0.05);
                // E2 is zero because the y direction is only shifted, never stretched.
                Assert.AreEqual(0, Value(frame1, areaName, GraphDataValueType.StrainE2), 0.05);
            }
        }

        /// <summary>
        /// A PIV field with no grid points has nothing to follow; the probe beside it is still
        /// followed and the recomputation ends without a failure.
        /// </summary>
        [Test]
        public void PivFieldWithoutGridPointsDoesNotFailTheRecomputation()
        {
            // The images are the same shifted and stretched pair, so the probe's expected
            // displacement stays 3.1 px.
            var images = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "images"), 2, Width, Height, Deformed);
            using (var app = ImportProject(_env, "piv", images))
            {
                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                var scene = project.ProjectStorage.SceneStorages.Single();
                var refData = scene.CameraStorages[0].ReferenceData;
                var probeAt = new DoublePoint(70, 60);
                refData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, probeAt));
                // The PIV field is created without any vertex.
                refData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PivField));
                var failures = 0;
                // Any failure event counts, and the test requires none.
                project.TestManager.ComputationFailedAsync += (s, e) => failures++;

                Recompute(project);

                Assert.AreEqual(0, failures);
                Assert.AreEqual(ShiftX + Stretch * (probeAt.X - CentreX),
                    Value(scene.GetGraphData(1), refData.GetPointProbes().Single().Name, GraphDataValueType.DisplacementInX), 0.05);
            }
        }

        /// <summary>
        /// A probe whose pattern is gone from the second image (the specimen swapped for another)
        /// is lost there: no displacement, the scene reports that nothing was computed, and the
        /// recomputation still ends as usual.
        /// </summary>
        [Test]
        public void ProbeWhosePatternIsGoneIsLostWithoutFailingTheRecomputation()
        {
            // The second image is a smooth sine-cosine pattern with no relation to the speckle, so
            // the probe's pattern cannot be matched there.
            var images = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "images"), 2, Width, Height,
                (n, x, y) => n == 0 ? DomainJobEnvironment.Speckle(x, y) : 120 + 40 * Math.Sin(x * 0.7) * Math.Cos(y * 0.9));
            using (var app = ImportProject(_env, "lost", images))
            {
                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                var scene = project.ProjectStorage.SceneStorages.Single();
                var refData = scene.CameraStorages[0].ReferenceData;
                refData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(100, 80)));
                var failures = 0;
                project.TestManager.ComputationFailedAsync += (s, e) => failures++;

                Recompute(project);

                Assert.AreEqual(0, failures);
                // The scene reports that nothing was computed even though no failure event was
                // raised.
                Assert.IsFalse(scene.ComputationSucceeded);
                // Frame 1's computed copy of the probe is marked invalid, and its graph unit
                // exists but holds no value.
                Assert.IsFalse(scene.CameraStorages[0].ComputedImageData[1].GetPointProbes().Single().IsValid);
                Assert.IsNull(scene.GetGraphData(1).GetPrimitiveGraphDataUnits(refData.GetPointProbes().Single().Name, GraphDataValueType.DisplacementInX).Single().DataValue);
            }
        }
    }
}
