/*
 * Modal view for the custom-series presenter, which fills the expression list on window open and
 * the graph data list on project open.
 */
using System.Collections.Generic;

using EvraRen.Presenter.Base;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Presenter.Dialogs.Views
{
    /// <summary>
    /// View of 'CustomSeries' modal dialog.
    /// </summary>
  public interface ICustomSeriesView : IModalDialog
  {
    void PopulateExpressionList(IList<ValueExpression> exprs);
    void PopulateGraphDataList(GraphDataUnitBase[] graphData);
  }
}
