/*
 * Keeps the stored expressions and variables as presets loaded from the expressions folder, sorted
 * with variables first, and supplies their per-frame results as graph data. Variable activity is
 * derived: a variable is active only when an active expression uses it. Bulk compilation records
 * errors on each preset, while update and import compile with exceptions so failures reach the
 * caller. GetGraphData computes active variables first and passes their results to active
 * non-variable expressions, yielding one ExpressionGraphDataUnit per active preset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Computation.Expressions
{
	public sealed class ExpressionsLifetimeManager : PresetActivityManager<ValueExpression>, IExternalGraphDataProvider
	{
		private readonly ILicenseMapper _licenseMapper;
		private readonly ProjectStorage _projectStorage;

		internal ExpressionsLifetimeManager(ProjectStorage projectStorage, ILicenseMapper licenseMapper)
		{
			_projectStorage = projectStorage;
			_licenseMapper = licenseMapper;

			var paths = new AppFilePaths(licenseMapper);
			// Presets must be loaded and sorted before CompileActiveExpressions, which reads them.
			LoadAllFromFolder(paths.ExpressionsFolder, paths.ExpressionsFileExtension);
			SortPresetsByName();

			CompileActiveExpressions();
		}

		public void CompileActiveExpressions()
		{
			// Variable presets report no used names, so this collects only the names that active
			// expressions reference.
			string[] allVariablesUsedByActiveExpressions = GetActivePresets().SelectMany(item => item.GetUsedVariableNames()).Distinct().ToArray();
			foreach (ValueExpression preset in Presets.Where(item => item.IsVariable))
			{
				// Overrides any stored active state for variables; an unused variable is switched
				// off.
				preset.IsActive = allVariablesUsedByActiveExpressions.Contains(preset.Name);
			}

			string[] availableVariables = GetAvailableVariableNames();
			// Variables compile with no available variables. Passing false stores compile errors
			// in InitalErrorMessage instead of throwing, so one bad preset does not stop the rest.
			GetActivePresets().ForEach(expr => expr.Compile(_projectStorage, expr.IsVariable ? new string[0] : availableVariables, false));
		}

		public ValueExpression AddExpression(string name)
		{
			// A new expression starts empty and inactive, in millimeters with the relative
			// category.
			var categorizedUnit = new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.Millimeter, GraphDataCategoryType.Relative);
			return AddExpression(name, string.Empty, false, categorizedUnit, false);
		}

		private ValueExpression AddExpression(string name, string exprStr, bool isVariable, CategorizedGraphPhysicalUnit categorizedUnit, bool isActive)
		{
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentException("Invalid expression name. Must not be empty.");

			var preset = new ValueExpression(this, name, exprStr, isVariable, categorizedUnit) { IsActive = isActive };
			AddPreset(preset);
			return preset;
		}

		public void UpdateExpression(ValueExpression oldExpression, string name, string exprStr, bool isVariable, CategorizedGraphPhysicalUnit categorizedUnit)
		{
			// The replacement keeps the old active state.
			var newExpression = new ValueExpression(this, name, exprStr, isVariable, categorizedUnit) { IsActive = oldExpression.IsActive };
			UpdatePresetAndSave(oldExpression, newExpression);

			string[] variables = oldExpression.IsVariable ? new string[0] : GetAvailableVariableNames();
			// Runs after UpdatePresetAndSave, so a compile exception reaches the caller after the
			// update call has run.
			oldExpression.Compile(_projectStorage, variables, true);
		}

		public void DeleteExpression(ValueExpression expr)
		{
			// Clearing the flag first removes the name from the manager's active set before
			// deletion.
			expr.IsActive = false;
			Delete(expr);
		}

		public ValueExpression ImportExpression(string filePath, bool isActive)
		{
			ValueExpression newExpression = LoadFromFile(filePath);
			if (newExpression == null)
				throw new ArgumentException("Specified expression cannot be loaded.");

			var unit = new CategorizedGraphPhysicalUnit(newExpression.Unit, newExpression.Category);
			// Re-added through AddExpression so it joins the preset list with the requested active
			// state; its name came from the file name.
			newExpression = AddExpression(newExpression.Name, newExpression.ExprStr, newExpression.IsVariable, unit, isActive);

			string[] variables = newExpression.IsVariable ? new string[0] : GetAvailableVariableNames();
			newExpression.Compile(_projectStorage, variables, true);

			return newExpression;
		}

		public override ValueExpression LoadFromFile(string filePath)
		{
			ValueExpression expression = base.LoadFromFile(filePath);
			if (expression != null)
			{
				expression.SetManager(this);
				// Name is not a data member, so it is taken from the file name without extension.
				expression.Name = Path.GetFileNameWithoutExtension(filePath);
			}

			return expression;
		}

		protected override ICollection<string> GetActivePresetNames()
		{
			return SettingsLocator.Instance.GetSettings<ComputationSettings>().ActiveExpressionNames;
		}

		protected override string GetFilePath(ValueExpression expr)
		{
			if (string.IsNullOrEmpty(expr.Name))
				throw new ArgumentException("Invalid expression name. Must not be empty.");

			var paths = new AppFilePaths(_licenseMapper);
			return Path.Combine(paths.ExpressionsFolder, expr.Name + "." + paths.ExpressionsFileExtension);
		}

		protected override void SortPresetsByName()
		{
			// Descending order on IsVariable puts variables (true) ahead of expressions; each
			// group is then sorted by name.
			_presetList = _presetList.OrderByDescending(preset => preset.IsVariable).ThenBy(preset => preset.Name).ToList();
		}

		private string[] GetAvailableVariableNames()
		{
			return Presets.Where(item => item.IsVariable).Select(item => item.Name).ToArray();
		}

		public IReadOnlyList<GraphDataUnitBase> GetGraphData(int frameIndex, bool isReference)
		{
			var retList = new List<GraphDataUnitBase>();
			var recalculatedVariables = new Dictionary<string, double?>();
			foreach (ValueExpression item in GetActivePresets().Where(item => item.IsVariable))
			{
				// Variables get a null dictionary, since they were compiled with no variables to
				// read.
				double? result = item.Compute(frameIndex, isReference, null);
				var unit = new ExpressionGraphDataUnit(result, item.Name, item.IsVariable, item.Unit, item.Category, item.InitalErrorMessage);
				retList.Add(unit);

				// Dictionary.Add throws on a duplicate name.
				recalculatedVariables.Add(item.Name, result);
			}
			foreach (ValueExpression item in GetActivePresets().Where(item => !item.IsVariable))
			{
				// Expressions read the variable values computed for this same frame; a variable
				// that failed contributes null.
				double? result = item.Compute(frameIndex, isReference, recalculatedVariables);
				var unit = new ExpressionGraphDataUnit(result, item.Name, item.IsVariable, item.Unit, item.Category, item.InitalErrorMessage);
				retList.Add(unit);
			}

			return retList.ToArray();
		}

		public void UpdateSourceGraphDataIndices()
		{
			// Recompiling refreshes the indices, because the parser embeds series indices from the
			// reference data into the compiled text.
			CompileActiveExpressions();
		}
	}
}
