/*
 * Connects the custom-series dialog to the expressions manager. When the window opens, the view is
 * filled with the expression presets. When a project opens, it is filled with the enabled units of
 * the reference graph data. Add, import, update and remove calls go to the manager and catch every
 * exception, reporting it through the message reporter instead of rethrowing. Callers learn of a
 * failure only from a null result, a false return or, for removal, not at all. OnProjectClosing
 * has nothing to release.
 */
using System;
using System.Collections.Generic;

using log4net;

using EvraRen.Presenter.Base;
using EvraRen.Utilities;
using EvraRen.Presenter.Services;
using EvraRen.Presenter.UiServices;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.Workflow;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Presenter.Dialogs.Views;

namespace EvraRen.Presenter.Dialogs
{
  /// <summary>
  /// Presenter of 'CustomSeries' modal dialog.
  /// </summary>
  public class CustomSeriesPresenter : MasterViewProjectLifetimeAwarePresenter<ICustomSeriesView>
  {

    /// <summary>
    /// Protected, so only derived types can construct the presenter.
    /// </summary>
    protected CustomSeriesPresenter(ApplicationUiServices appServices, ICustomSeriesView view)
      : base(appServices, view) { }

    protected override void OnWindowOpen()
    {
      base.OnWindowOpen();

      // Presets are loaded when the window opens, not per project, so they do not depend on the
      // graph data list below.
      _masterView.PopulateExpressionList(ExpressionsManagerOrNull.Presets);
    }

    protected override void OnProjectOpened()
    {
      // The list is rebuilt on every project open, and units that are not enabled never reach the
      // view.
      var graphData = ProjectStorageOrNull.GetReferenceGraphData(typeof(ExpressionsLifetimeManager)).GetAllEnabledGraphDataUnits();
      _masterView.PopulateGraphDataList(graphData);
    }

    protected override void OnProjectClosing()
    { }

    /// <summary>
    /// Hands out the manager's own preset list, typed read-only, rather than a snapshot.
    /// </summary>
    public IReadOnlyList<ValueExpression> CustomSeries { get { return ExpressionsManagerOrNull.Presets; } }

    public ValueExpression AddExpression(string name)
    {
      // Stays null when the manager throws, so callers must check for null before using the
      // result.
      ValueExpression scriptExpr = null;

      try {
        scriptExpr = ExpressionsManagerOrNull.AddExpression(name);
      } catch (Exception ex) {
        // Reported as an error together with the exception object, whereas import and update
        // failures become warnings that carry only the exception message.
        MessageReporter.ReportError(Properties.PresenterStrings.cannotAddExpression, ex);
      }

      return scriptExpr;
    }

    public ValueExpression ImportExpression(string filePath)
    {
      ValueExpression scriptExpr = null;

      try {
        scriptExpr = ExpressionsManagerOrNull.ImportExpression(filePath, true);
      } catch (Exception ex) {
        // The warning text is the fixed string, a line break, then the exception message.
        MessageReporter.ReportWarning(Properties.PresenterStrings.cannotImportExpression + Environment.NewLine + ex.Message, true);
      }

      return scriptExpr;
    }

    public bool UpdateExpression(ValueExpression oldExpression, string name, string exprStr, 
      bool isVariable, GraphPhysicalUnit unit, GraphDataCategoryType category)
    {
      try {
        // Unit and category are bundled into one value before the manager call, so the manager
        // receives them together.
        var categorizedUnit = new CategorizedGraphPhysicalUnit(unit, category);
        ExpressionsManagerOrNull.UpdateExpression(oldExpression, name, exprStr, isVariable, categorizedUnit);
      } catch (Exception ex) {
        MessageReporter.ReportWarning(Properties.PresenterStrings.cannotUpdateExpression + Environment.NewLine + ex.Message, true);
        // False tells the caller the expression was not changed.
        return false;
      }

      return true;
    }

    public void RemoveExpressionWithConfirmation(ValueExpression expr)
    {
      // Only a Yes answer leads to deletion; any other answer leaves the expression in place.
      if (MessageReporter.AskYesNoQuestion(Properties.PresenterStrings.expressionRemovalConfirmation, false).Result == EnhancedDialogResult.Yes) {

        try {
          ExpressionsManagerOrNull.DeleteExpression(expr);
        } catch (Exception ex) {
          // A failed delete is reported here and the method still returns normally, so the caller
          // cannot distinguish it from success.
          MessageReporter.ReportError(Properties.PresenterStrings.cannotRemoveExpression, ex);
        }
      }
    }
  }
}
