using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Services;
using System;
using System.Collections.Generic;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Common view interface for displaying custom UI panels that contain some form of graphs
    /// in different parts of the application.
    /// </summary>
    public interface IGraphsPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Gets or sets whether the graph should respond to user navigation,
        /// such as moving and scaling the graph, or displaying point data
        /// on click.
        /// </summary>
        bool InteractivityEnabled { get; set; }

        /// <summary>
        /// Configures the panel graphs with the provided graph parameters.
        /// </summary>
        void SetGraphParameters(GraphParameters parameters);

        /// <summary>
        /// Removes every highlight placed by HighlightGraphPoints, across all graphs of this panel.
        /// </summary>
        void UnhighlightAllGraphPoints();

        /// <summary>
        /// Highlights a few points
        /// </summary>
        void HighlightGraphPoints(string graphName, IReadOnlyList<GraphDataUnitBase> xVals, IReadOnlyList<GraphDataUnitBase> yVals);

        /// <summary>
        /// Adds the incoming data to the display and history, rendering the graphs immediately.
        /// </summary>
        void AddPointsToChartHistory(string graphName, IReadOnlyList<GraphDataUnitBase> xValues, IReadOnlyList<GraphDataUnitBase> yValues);

        /// <summary>
        /// Adds the incoming data to the display and history, without rendering.
        /// </summary>
        void AddPoints(string graphName, IReadOnlyList<GraphDataUnitBase> xVals, IReadOnlyList<GraphDataUnitBase> yVals);

        /// <summary>
        /// Called once a data run ends, with the presets whose graphs were filled; pairs with
        /// PrepareGraphsForNewData, which starts a run.
        /// </summary>
        void FinalizeGraphs(IReadOnlyList<GraphPreset> presets);

        /// <summary>
        /// Prepares the graphs by clearing all history and displays to receive new data.
        /// </summary>
        void PrepareGraphsForNewData();

        /// <summary>
        /// Renders all currently visible graphs.
        /// </summary>
        void RenderGraphs();

        /// <summary>
        /// Creates new graphs for the provided presets.
        /// </summary>
        void CreatesGraphsForPresets(IReadOnlyList<GraphPreset> presets);

        /// <summary>
        /// Shows the graphs associated with the provided presets.
        /// </summary>
        void ShowGraphs(IReadOnlyList<GraphPreset> presets);

        /// <summary>
        /// Returns the sources from which the displayed charts for the given presets can be
        /// captured as images, one collection per call.
        /// </summary>
        IReadOnlyCollection<IDisplayedChartImageProvider> GetImageProviders(IReadOnlyList<GraphPreset> presets);

        /// <summary>
        /// Clears the graphs.
        /// </summary>
        void HideAllGraphs();

        /// <summary>
        /// Sets whether the area cross section graph should be displayed or not.
        /// </summary>
        void SetAreaCrossSectionGraphVisibility(bool visible);

        /// <summary>
        /// Updates the visibility state of series in this panel's graphs.
        /// </summary>
        void UpdateSeriesVisibility(Dictionary<string, bool> visibilityFlags, bool invalidateCharts);
    }
}
