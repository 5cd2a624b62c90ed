using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Vibrography;
using NUnit.Framework;
using SharedCvTypes;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// Vibrography as 023's VibrographyPresenter runs it on a recomputed project: a probe's series
    /// over the frames, at the frames' times, resampled evenly (UnificationResampler) and put
    /// through VibrographyComputer, which calls 027's SpectrumAnalyzer.
    /// </summary>
    [TestFixture]
    public class VibrographyTests
    {
        private const int Width = 96, Height = 80, Frames = 65, Fps = 100;
        private const double FrequencyHz = 12.5, AmplitudePx = 1.5;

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

        /// <summary>The speckle swinging along x: image n is taken n / Fps seconds in.</summary>
        private static double Swinging(int n, int x, int y)
        {
            return DomainJobEnvironment.Speckle(x - AmplitudePx * Math.Sin(2 * Math.PI * FrequencyHz * n / Fps), y);
        }

        [Test]
        public void OscillatingProbeGivesItsFrequency()
        {
            var images = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "swing"), Frames, Width, Height, Swinging);
            using (var app = RecomputeTests.ImportProject(_env, "swing", images, Fps))
            {
                var project = app.ProjectManager.ProjectDomainServicesOrNull;
                var scene = project.ProjectStorage.SceneStorages.Single();
                var refData = scene.CameraStorages[0].ReferenceData;
                refData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(48, 40)));
                var probeName = refData.GetPointProbes().Single().Name;

                RecomputeTests.Recompute(project);

                // The frames with a displacement (the reference frame has none), at their times.
                var frames = project.ProjectStorage.FrameStorage;
                var samples = Enumerable.Range(0, Frames)
                    .Select(i => new { Time = frames.GetMeasuredData(i).ComputationTimestampSeconds, Unit = scene.GetGraphData(i).GetPrimitiveGraphDataUnits(probeName, GraphDataValueType.DisplacementInX).Single() })
                    .Where(s => s.Unit.DataValue.HasValue)
                    .Select(s => new PointD(s.Time, s.Unit.DataValue.Value))
                    .ToArray();
                Assert.AreEqual(Frames - 1, samples.Length);
                var timeStep = 1.0 / Fps;
                var even = UnificationResampler.Resample(samples, UnificationResampler.Interpolation.Quadratic, timeStep, samples.First().X, samples.Last().X);

                var spectrum = new VibrographyComputer().PerformFft(even, timeStep * 1000);

                var peak = Enumerable.Range(1, spectrum.AmplitudeSequence.Length - 1).OrderByDescending(i => spectrum.AmplitudeSequence[i]).First();
                Assert.AreEqual(FrequencyHz, spectrum.FrequencySequence[peak], spectrum.FrequencyStep / 2);
                Assert.AreEqual(AmplitudePx, spectrum.AmplitudeSequence[peak], 0.2 * AmplitudePx, "1 mm a pixel");
            }
        }

        /// <summary>
        /// Several series at once (a full-field area's points): an empty one keeps its place with
        /// no result, each other gives its own frequency, and the spectral density, which needs a
        /// transform first, averages them.
        /// </summary>
        [Test]
        public void SeveralSeriesKeepTheirPlacesAndTheDensityNeedsATransformFirst()
        {
            var computer = new VibrographyComputer();
            Assert.Throws<InvalidOperationException>(() => computer.ComputeSpectralDensity());

            const double step = 0.01;
            Func<double, double[]> wave = f => Enumerable.Range(0, 64).Select(i => Math.Sin(2 * Math.PI * f * i * step)).ToArray();
            var spectra = computer.PerformFft(new[] { wave(12.5), null, wave(25) }, step * 1000);

            Assert.AreEqual(3, spectra.Length);
            Assert.IsNull(spectra[1]);
            Func<FftResults, double> peak = r => r.FrequencySequence[Enumerable.Range(1, r.AmplitudeSequence.Length - 1).OrderByDescending(i => r.AmplitudeSequence[i]).First()];
            Assert.AreEqual(12.5, peak(spectra[0]), 1e-9);
            Assert.AreEqual(25, peak(spectra[2]), 1e-9);

            var density = computer.ComputeSpectralDensity();
            var strongest = density.FrequencySequence.Where((f, i) => density.PowerSequence[i] > 0.25 * density.PowerSequence.Max()).ToArray();
            CollectionAssert.AreEquivalent(new[] { 12.5, 25 }, strongest);
        }
    }
}
