using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.LicenseManager;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// Custom series as 023's CustomSeriesPresenter edits them: the project's
    /// ExpressionsLifetimeManager adds a formula, updates it, and the project's graph data carries
    /// its value on every frame.
    /// </summary>
    [TestFixture]
    public class ExpressionsTests
    {
        private JobProject _project;
        private ExpressionsLifetimeManager _manager;
        private ValueExpression _expression;

        [SetUp]
        public void SetUp()
        {
            // Four frames at 10 fps: the made series x is the frame time 0, 0.1, 0.2, 0.3 s.
            _project = new JobProject(4, 10);
            _manager = _project.App.ProjectManager.ProjectDomainServicesOrNull.ExpressionsManager;
            _expression = _manager.AddExpression("h003c_series_" + Guid.NewGuid().ToString("N"));
        }

        [TearDown]
        public void TearDown()
        {
            try
            {
                if (_expression != null)
                    _manager.DeleteExpression(_expression);
            }
            finally
            {
                _project.Dispose();
            }
        }

        private void Update(string formula)
        {
            _manager.UpdateExpression(_expression, _expression.Name, formula, false,
                new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None));
        }

        [Test]
        public void CustomSeriesGivesTwiceTheSeriesPlusOne()
        {
            Update("2*#FrameRelativeTimeSeconds#+1");
            _expression.IsActive = true;
            _project.Storage.InvalidateExternalGraphData();

            var values = Enumerable.Range(0, 4).Select(i => _project.Storage.GetGraphData(i).GetExpressionGraphDataUnit(_expression.Name).DataValue).ToArray();

            Assert.That(values, Is.EqualTo(new double?[] { 1, 1.2, 1.4, 1.6 }).Within(1e-9));
        }

        /// <summary>
        /// A variable is reached as @name@, previous(v) is the formula's own value on the frame
        /// before (v on the reference), and / divides in floating point.
        /// </summary>
        [Test]
        public void FormulasUseVariablesTheirPreviousValueAndFloatingDivision()
        {
            var variable = _manager.AddExpression("h003c_k_" + Guid.NewGuid().ToString("N"));
            try
            {
                _manager.UpdateExpression(variable, variable.Name, "7/2", true,
                    new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None));
                Update("previous(0)+@" + variable.Name + "@*#FrameRelativeTimeSeconds#");
                _expression.IsActive = true;
                _manager.CompileActiveExpressions();
                Assert.IsTrue(variable.IsActive, "a variable is active while an active formula uses it");
                _project.Storage.InvalidateExternalGraphData();

                var values = Enumerable.Range(0, 4).Select(i => _project.Storage.GetGraphData(i).GetExpressionGraphDataUnit(_expression.Name).DataValue).ToArray();

                // 3.5 times the running sum of the times 0, 0.1, 0.2, 0.3.
                Assert.That(values, Is.EqualTo(new double?[] { 0, 0.35, 1.05, 2.1 }).Within(1e-9));
                var ex = Assert.Throws<ArgumentException>(() => Update("2*@NoSuchVariable@"));
                StringAssert.Contains("NoSuchVariable", ex.Message);
            }
            finally
            {
                _manager.DeleteExpression(variable);
            }
        }

        /// <summary>An imported active formula gives its values, as the one it was saved from.</summary>
        [Test]
        public void ImportedFormulaGivesItsValues()
        {
            Update("2*#FrameRelativeTimeSeconds#+1");
            string folder = new AppFilePaths(RegistrationManager.Instance.CurrentMapper).ExpressionsFolder;
            string file = Path.Combine(Path.GetTempPath(), "h003c_imp_" + Guid.NewGuid().ToString("N") + ".mxp");
            File.Copy(Path.Combine(folder, _expression.Name + ".mxp"), file);
            ValueExpression imported = null;
            try
            {
                imported = _manager.ImportExpression(file, true);
                _project.Storage.InvalidateExternalGraphData();
                Assert.AreEqual(1.4, _project.Storage.GetGraphData(2).GetExpressionGraphDataUnit(imported.Name).DataValue.Value, 1e-9);
            }
            finally
            {
                File.Delete(file);
                if (imported != null)
                    _manager.DeleteExpression(imported);
            }
        }

        [Test]
        public void MalformedFormulaGivesTheEvaluatorsError()
        {
            var ex = Assert.Catch(() => Update("2*(#FrameRelativeTimeSeconds#+1"));
            StringAssert.Contains("')' character is missing", ex.Message);
            // The formula is kept with its error, and gives no value on any frame.
            Assert.AreEqual(ex.Message, _expression.InitalErrorMessage);
            _expression.IsActive = true;
            _project.Storage.InvalidateExternalGraphData();
            var unit = _project.Storage.GetGraphData(1).GetExpressionGraphDataUnit(_expression.Name);
            Assert.IsNull(unit.DataValue);
            // An unknown series name is the parser's error.
            ex = Assert.Catch<ArgumentException>(() => Update("2*#NoSuchSeries#+1"));
            StringAssert.Contains("NoSuchSeries", ex.Message);
        }
    }
}
