/*
 * Panel view for an area cross-section graph. It can clear the graph, add point or function
 * series, set the Y scale and finalize with graph parameters.
 */
using System;
using System.Collections.Generic;

using EvraRen.Presenter.Base;
using EvraRen.Domain.DataTypes.Settings;


namespace EvraRen.Presenter.Panels.Views
{

    /// <summary>
    /// View of 'AreaCrossSectionGraph' panel.
    /// </summary>
    public interface IAreaCrossSectionGraphView : IPanelView
  {
    /// <summary>
    /// X and Y values are nullable per point.
    /// </summary>
    void AddSeries(string seriesName, IReadOnlyList<double?> xValues, IReadOnlyList<double?> yValues);
    /// <summary>
    /// A function series is given as a delegate with bounds x0 and x1 and a count n.
    /// </summary>
    void AddFunctionSeries(string seriesName, Func<double, double> function, double x0, double x1, int n);
    void ClearGraph();
    void FinalizeGraph(GraphParameters graphParameters);
    void SetAxisYScale(double min, double max);
  }
}
