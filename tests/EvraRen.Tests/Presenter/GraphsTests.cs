using System;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.LicenseManager;
using EvraRen.Domain.DataTypes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Services;
using EvraRen.Tests.Domain;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// The main window's graphs panel and the dialogs it opens (Graph Configurator, Custom
    /// Series), on a project imported from three made images at 10 frames a second.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class GraphsTests
    {
        private PresenterEnvironment _env;
        private GraphsPanelTestView _graphs;
        private GraphsPanelPresenter _presenter;

        [SetUp]
        public void SetUp()
        {
            _env = new PresenterEnvironment();
            var main = _env.OpenMainWindow();
            // Three images at 10 frames a second put the frames at 0, 0.1 and 0.2 s.
            _env.ImportImages(main, "images", DomainEnvironment.MakeImages(Path.Combine(_env.Folder, "images"), 3, 1));
            _graphs = new GraphsPanelTestView();
            var locator = _env.Ui.CreateLocator(_graphs, new ResultsTestView());
            var presenter = locator.CreatePresenter<GraphsPanelPresenter>();
            locator.InitializePresentersIfNotInitialized();
            _presenter = presenter.Value;
        }

        [TearDown]
        public void TearDown()
        {
            // The environment is disposed before the fields are cleared.
            _env.Dispose();
            // The fixture outlives its tests: the next test's licence may start only once this
            // one's program is gone.
            _env = null;
            _graphs = null;
            _presenter = null;
        }

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void ConfiguratorSavesAPresetThatLoadsBackAndIsDrawn()
        {
            // A new GUID keeps this preset's name from clashing with presets saved by other runs
            // in the shared presets folder.
            var name = "h023 time " + Guid.NewGuid().ToString("N");
            // A custom series twice the frame time plus one, for the graph's Y axis.
            var expressions = _env.Project.ExpressionsManager;
            var series = expressions.AddExpression("h023_" + Guid.NewGuid().ToString("N"));
            // At 0, 0.1 and 0.2 s this series reads 1, 1.2 and 1.4. The graph's points are (time,
            // value) pairs: 0, 1, 0.1, 1.2, 0.2, 1.4.
            expressions.UpdateExpression(series, series.Name, "2*#FrameRelativeTimeSeconds#+1", false,
                new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None));
            series.IsActive = true;
            expressions.CompileActiveExpressions();
            // Graph data is invalidated so the new series is included in it.
            _env.Project.ProjectStorage.InvalidateExternalGraphData();
            GraphPreset preset = null, loaded = null;
            _env.Windows.Add<IGraphConfiguratorView>(() => new GraphConfiguratorTestDialog
            {
                OnShow = configurator =>
                {
                    // Single requires exactly one time series and one non-dimensional series, the
                    // custom one, to be on offer.
                    var time = configurator.GetAvailableValues(GraphPhysicalUnit.Second, GraphDataCategoryType.None).Single();
                    var custom = configurator.GetAvailableValues(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None).Single();
                    preset = new GraphPreset { Name = name, AxisXUnit = GraphPhysicalUnit.Second, AxisXCategory = GraphDataCategoryType.None, AxisYUnit = GraphPhysicalUnit.NonDimensional, AxisYCategory = GraphDataCategoryType.None };
                    preset.SeriesDefinitions.Add(new GraphSeriesDefinition(time, custom));
                    configurator.AddNewGraphPreset(preset);
                    loaded = configurator.ImportGraphPreset(Path.Combine(new AppFilePaths(RegistrationManager.Instance.CurrentMapper).GraphCustomPresetsFolder, name + ".mgp"));
                    return EnhancedDialogResult.OK;
                }
            });
            try
            {
                _presenter.ShowGraphConfigurator();

                Assert.IsNotNull(loaded, "the saved preset loads back");
                // Importing a preset whose name is already taken adds "(1)" to the name.
                Assert.AreEqual(name + "(1)", loaded.Name);
                CollectionAssert.AreEqual(preset.SeriesDefinitions, loaded.SeriesDefinitions);
                CollectionAssert.IsSubsetOf(new[] { name, name + "(1)" }, _graphs.Graphs);
                // The custom series against time on each frame.
                Assert.That(_graphs.Points[name].SelectMany(point => point), Is.EqualTo(new double?[] { 0, 1, 0.1, 1.2, 0.2, 1.4 }).Within(1e-9));
            }
            finally
            {
                expressions.DeleteExpression(series);
                // StartsWith also catches the "(1)" copy made by the import.
                foreach (var item in GraphPresetManager.Instance.Presets.Where(item => item.Name.StartsWith(name)).ToArray())
                    GraphPresetManager.Instance.DeleteGraphPreset(item);
            }
        }

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void CustomSeriesDialogTurnsAFormulaIntoASeriesAndReportsABadOne()
        {
            var name = "h023_" + Guid.NewGuid().ToString("N");
            var bad = name + "_bad";
            bool updated = true, badUpdated = true;
            CustomSeriesTestDialog dialog = null;
            _env.Windows.Add<ICustomSeriesView>(() => dialog = new CustomSeriesTestDialog
            {
                OnShow = customSeries =>
                {
                    // As the dialog's list: a new expression is checked (active), then edited.
                    var expression = customSeries.AddExpression(name);
                    expression.IsActive = true;
                    updated = customSeries.UpdateExpression(expression, name, "2*#FrameRelativeTimeSeconds#+1", false, GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None);
                    var malformed = customSeries.AddExpression(bad);
                    // The closing bracket is left out, so the update must fail and report a
                    // warning.
                    badUpdated = customSeries.UpdateExpression(malformed, bad, "2*(#FrameRelativeTimeSeconds#+1", false, GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None);
                    return EnhancedDialogResult.OK;
                }
            });
            try
            {
                _presenter.ConfigureCustomSeries();

                Assert.IsTrue(updated);
                CollectionAssert.Contains(dialog.GraphData.Select(unit => unit.SeriesName), "Frame Relative Time [s]", "the series a formula can use");
                var storage = _env.Project.ProjectStorage;
                // The series value is read from each of the three frames' graph data.
                var values = Enumerable.Range(0, 3).Select(i => storage.GetGraphData(i).GetExpressionGraphDataUnit(name).DataValue);
                Assert.That(values, Is.EqualTo(new double?[] { 1, 1.2, 1.4 }).Within(1e-9));

                Assert.IsFalse(badUpdated);
                var warning = _env.Reporter.Warnings.Single();
                StringAssert.StartsWith("Cannot update expression", warning);
                StringAssert.Contains("')' character is missing", warning);
            }
            finally
            {
                // StartsWith also removes the "_bad" expression.
                foreach (var expression in _env.Project.ExpressionsManager.Presets.Where(item => item.Name.StartsWith(name)).ToArray())
                    _env.Project.ExpressionsManager.DeleteExpression(expression);
            }
        }
    }
}
