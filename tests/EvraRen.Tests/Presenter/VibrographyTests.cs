using System;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Tests.Domain;
using EvraRen.Tests.PresenterBase;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// The vibrography tool, opened from the main window on a recomputed project of a speckle
    /// swinging at 12.5 Hz, filmed at 100 frames a second.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class VibrographyTests
    {
        private const int Width = 96, Height = 80, Frames = 65, Fps = 100;
        private const double FrequencyHz = 12.5, AmplitudePx = 1.5;

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void SpectrumOfAnOscillatingProbePeaksAtItsFrequency()
        {
            using (var env = new PresenterEnvironment())
            {
                var main = env.OpenMainWindow();
                var images = DomainJobEnvironment.MakeImages(Path.Combine(env.Folder, "swing"), Frames, Width, Height,
                    (n, x, y) => DomainJobEnvironment.Speckle(x - AmplitudePx * Math.Sin(2 * Math.PI * FrequencyHz * n / Fps), y));
                env.ImportImages(main, "swing", images, Fps);
                var refData = env.Project.ProjectStorage.SceneStorages.Single().CameraStorages[0].ReferenceData;
                refData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(48, 40)));
                var probe = refData.GetPointProbes().Single().Name;
                // As the probe's list of values: its displacement along x is shown.
                refData.DataTypeModifier.ToggleGraphDataValueType(PrimitiveType.PointProbe, 0, GraphDataValueType.DisplacementInX);
                var states = new System.Collections.Concurrent.BlockingCollection<DomainTestState>();
                env.Project.TestManager.TestStateChanged += (s, e) => states.Add(e.TestState);
                Assert.IsTrue(env.Project.TestManager.StartRecomputation(true));
                UiEnvironment.PumpUntil(() => states.Contains(DomainTestState.RecomputeStopped), 120000);

                VibrographyTestDialog tool = null;
                env.Windows.Add<IVibrographyToolView>(() => tool = new VibrographyTestDialog
                {
                    OnShow = presenter =>
                    {
                        var displacement = tool.Series.OfType<PrimitiveGraphDataUnit>().Single(unit => unit.SourcePrimitive.Name == probe && unit.ValueType == GraphDataValueType.DisplacementInX);
                        Assert.IsTrue(presenter.PerformFftAndShowData(displacement));
                        return EnhancedDialogResult.OK;
                    }
                });
                main.RunVibrographyTool();

                var spectrum = tool.Spectra.Single();
                var peak = Enumerable.Range(1, spectrum.AmplitudeSequence.Length - 1).OrderByDescending(i => spectrum.AmplitudeSequence[i]).First();
                Assert.AreEqual(FrequencyHz, spectrum.FrequencySequence[peak], spectrum.FrequencyStep / 2);
                Assert.AreEqual(AmplitudePx, spectrum.AmplitudeSequence[peak], 0.2 * AmplitudePx, "1 mm a pixel");
                CollectionAssert.AreEqual(new[] { probe }, tool.Panels.Points, "the probe is shown on the canvas");
                CollectionAssert.IsEmpty(env.Reporter.Warnings);
            }
        }
    }
}
