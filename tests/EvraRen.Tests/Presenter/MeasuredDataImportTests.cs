using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Repository.Import;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Tests.Domain;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// The main window's measured data import: a made CSV of a test rig's load goes onto the
    /// frames of a project imported at 10 frames a second.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class MeasuredDataImportTests
    {
        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void CsvValuesArePlottedAgainstTheFrameTimesAndImported()
        {
            using (var env = new PresenterEnvironment())
            {
                var main = env.OpenMainWindow();
                env.ImportImages(main, "images", DomainEnvironment.MakeImages(Path.Combine(env.Folder, "images"), 3, 1));
                var csv = Path.Combine(env.Folder, "load.csv");
                // Five samples 0.05 s apart span 0-0.2 s, twice as dense as the frames at 10
                // frames a second.
                File.WriteAllLines(csv, new[] { "time;load", "0;10", "0.05;15", "0.1;20", "0.15;25", "0.2;30" });
                MeasuredDataImportTestDialog tool = null;
                env.Windows.Add<IMeasuredDataImportToolView>(() => tool = new MeasuredDataImportTestDialog
                {
                    OnShow = presenter =>
                    {
                        // The user looks at the frame time, then maps frames 0-2 onto samples 0-4.
                        presenter.ShowGraphData(tool.Series[tool.ActiveSeriesIndex]);
                        // Indices 0-2 cover all three imported frames.
                        Assert.IsTrue(presenter.CheckReferenceIndexInRange(0, 2));
                        // Frames 0-2 are stretched over samples 0-4, so frame i takes sample 2i:
                        // loads 10, 20 and 30.
                        tool.ModalData = new MeasuredDataImportParams { MeasuredDataStartIndex = 0, MeasuredDataEndIndex = 2, ImportedDataStartIndex = 0, ImportedDataEndIndex = 4 };
                        return EnhancedDialogResult.OK;
                    }
                });

                main.RunMeasuredDataImportTool(csv, 1, MeasuredQuantityType.TestRigLoadN, CsvFieldSeparator.Semicolon);

                var time = tool.Curves["Frame Relative Time [s]"];
                // Frame times come from the frame rate in floating point: 0, 0.1 and 0.2 s,
                // compared within 1e-9.
                Assert.That(time[0], Is.EqualTo(new[] { 0, 0.1, 0.2 }).Within(1e-9));
                // The test dialog prefixes imported curves with "imported "; Single fails if there
                // is not exactly one.
                CollectionAssert.AreEqual(new double[] { 10, 15, 20, 25, 30 }, tool.Curves.Single(curve => curve.Key.StartsWith("imported")).Value[1]);
                var storage = env.Project.ProjectStorage;
                var load = Enumerable.Range(0, 3).Select(i => storage.GetGraphData(i).GetMeasuredGraphDataUnit(MeasuredQuantityType.TestRigLoadN).DataValue);
                // Loads are read as double? because a frame may have no measured value.
                CollectionAssert.AreEqual(new double?[] { 10, 20, 30 }, load);
                CollectionAssert.IsEmpty(env.Reporter.Warnings);
            }
        }
    }
}
