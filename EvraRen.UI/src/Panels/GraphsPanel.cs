/*
 * Shows one line chart per graph preset, each in its own tab beside a fixed area cross-section
 * tab, and forwards chart menu actions to a lazily resolved GraphsPanelPresenter. A tab's original
 * page index, as reported by the tab control, selects both its ChartRealtimeService in
 * _chartServices and its preset in _presetOfVisibleAndHiddenGraphs, so adding or removing a tab
 * must insert or remove at that same index in both lists. Public methods build and reveal tabs
 * (CreatesGraphsForPresets, ShowGraphs), switch charts to light realtime rendering
 * (PrepareGraphsForNewData), feed points (AddPoints, AddPointsToChartHistory), and restore full
 * styling and annotations (FinalizeGraphs). Most UI work goes through Link.RunBlocking or
 * Link.RunEventHandler, so Link must be assigned before those calls.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Services;
using EvraRen.UI.Charts;
using EvraRen.UI.Charts.Common;
using EvraRen.UI.Charts.Services;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using System.Diagnostics.CodeAnalysis;
using EvraRen.Presenter.Base.DataTypes;

#endregion

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// This class is supposed to display the information about the graphs. 
    /// Because the number of graphs can vary (and even have the exact same graphs, but with different names in XML,
    /// e.g. "Total bridge strain" instead of "Technician bridge strain"), we have a list of graphs and their names.
    /// The amount of graphs shown in the tab control depends on the amount of the graph presets loaded from XML.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
    public partial class GraphsPanel : UserControl, IGraphsPanelView, IActiveGraphProvider
    {
        /// <summary>
        /// Rendering settings used while data streams in; PrepareGraphsForNewData applies them, and
        /// FinalizeGraphs later replaces them with the presenter's GraphParameters.
        /// </summary>
        private const bool ShowMarkersInRealtime = false;
        private const int LineThickessInRealtime = 1;
        private const SeriesType SeriesTypeInRealtime = SeriesType.Line;

        /// <summary>
        /// Context menu shared by all charts; it is attached as the panel's ContextMenuStrip only
        /// while interactivity is enabled.
        /// </summary>
        private readonly GraphsPanelContextMenu _aggregatedContextMenu;
        /// <summary>
        /// One service per tab, in original page index order, including hidden tabs and the area
        /// cross-section tab; every lookup indexes it with GetOriginalPageIndexByText.
        /// </summary>
        private readonly List<ChartRealtimeService> _chartServices;
        /// <summary>
        /// Assigned only in Reinitialize, so any menu handler or AddGraph call that reads
        /// Presenter.Value before Reinitialize runs fails with a NullReferenceException.
        /// </summary>
        private Lazy<GraphsPanelPresenter> Presenter;

        /// <summary>
        /// Contains all graph presets, including those that are not shown.
        /// </summary>
        private List<GraphPreset> _presetOfVisibleAndHiddenGraphs;

        /// <summary>
        /// Backing field for InteractivityEnabled; AddGraph reads it so that charts created later
        /// match the current setting.
        /// </summary>
        private bool _interactivityEnabled;

        #region IView implementation

        public WindowId Id { get; set; }
        bool IView.Enabled { get { return Enabled; } set { Enabled = value; } }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }
        /// <summary>
        /// Overridden so that a cursor set on the panel also reaches every chart, which would
        /// otherwise keep its own cursor.
        /// </summary>
        public override Cursor Cursor
        {
            get { return base.Cursor; }
            set
            {
                base.Cursor = value;
                _chartServices.ForEach(service => service.Chart.SetCursor(value));
            }
        }

        public void Reinitialize(IPresenterFactory factory)
        {
            // Reuses a presenter the factory already holds and creates one only when none exists.
            Presenter = factory.GetPresenter<GraphsPanelPresenter>() ?? factory.CreatePresenter<GraphsPanelPresenter>();
        }

        public void ReleaseResources()
        {
        }

        #endregion

        #region GraphsPanel object instantiation and UI initialization code

        /// <summary>
        /// The constructor for the GraphsPanel.
        /// </summary>
        public GraphsPanel()
        {
            InitializeComponent();

            // In the designer the method returns here, leaving _chartServices and
            // _aggregatedContextMenu null, so no other member may be used on a design-time
            // instance.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }

            // The notice label is shown only for an educational license; its text comes from the
            // resources.
            _educationLabel.Visible = RegistrationManager.Instance.CurrentLicense.LicenseDesignation ==
                                      LicenseDesignation.Educational;

            // The service list must exist before InitializeAreaCrossSectionGraph inserts the first
            // service into it.
            _chartServices = new List<ChartRealtimeService>();
            _aggregatedContextMenu = new GraphsPanelContextMenu(this);
            InitializeAreaCrossSectionGraph();
            // The axis boxes are widened before any handler is registered, so their ValueChanged
            // handlers are not yet attached while the limits change.
            InitializeUi();
            RegisterUIEvents();

            // The license logo is drawn behind the controls, zoomed to fit the panel.
            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);            
        }

        /// <summary>
        /// NumericUpDown defaults to a 0 to 100 range; widening all four boxes to the full decimal
        /// range lets them show any axis bound the charts report, including negative ones.
        /// </summary>
        private void InitializeUi()
        {
            // Maximum is raised before Minimum is lowered on each box, so the range is never
            // inverted while it is being changed.
            _adjustableXAxisMax.Maximum = decimal.MaxValue;
            _adjustableXAxisMin.Maximum = decimal.MaxValue;
            _adjustableYAxisMax.Maximum = decimal.MaxValue;
            _adjustableYAxisMin.Maximum = decimal.MaxValue;
            _adjustableXAxisMax.Minimum = decimal.MinValue;
            _adjustableXAxisMin.Minimum = decimal.MinValue;
            _adjustableYAxisMax.Minimum = decimal.MinValue;
            _adjustableYAxisMin.Minimum = decimal.MinValue;
        }

        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            BackgroundImage = mapper.LogoWithText;
            BackgroundImageLayout = ImageLayout.Zoom;
        }

        /// <summary>
        /// Menu handlers pass straight to the presenter, while axis boxes and the reset button act
        /// directly on whichever chart is active when the event fires.
        /// </summary>
        private void RegisterUIEvents()
        {
            _graphsTabControl.SelectedIndexChanged += GraphsTabControlOnSelectedIndexChanged;
            _aggregatedContextMenu.ConfigureCustomSeriesClicked +=
                (s, e) => Presenter.Value.ConfigureCustomSeries();
            _aggregatedContextMenu.ShowGraphConfiguratorClicked += (s, e) => Presenter.Value.ShowGraphConfigurator();
            _aggregatedContextMenu.ShowMarkersChanged += (s, e) => Presenter.Value.ShowMarkers(e.Checked);
            _aggregatedContextMenu.SeriesTypeChanged += (s, e) => Presenter.Value.SetSeriesType(e.SeriesType);
            _aggregatedContextMenu.AdjustAxisRangesChanged +=
                (s, e) => Presenter.Value.EnabledAxisRangesAdjustment(e.Checked);
            _aggregatedContextMenu.CopyToClipboardClicked +=
                (s, e) =>
                {
                    // No tab may be selected, in which case ActiveGraph is null and the copy is
                    // skipped.
                    if (ActiveGraph != null)
                    {
                        ActiveGraph.CopyToClipboard();
                    }
                };
            _aggregatedContextMenu.SaveToFileClicked +=
                (s, e) =>
                {
                    // The save dialog is shown only when a chart is active, and the file is
                    // written only when the user confirms; its default extension is png.
                    if (ActiveGraph != null && _saveChartAsFile.ShowDialog() == DialogResult.OK)
                    {
                        ActiveGraph.SaveToFile(_saveChartAsFile.FileName);
                    }
                };
            // Each axis box writes its value, converted from decimal to double, to one bound of
            // the active chart; AdjustGraphAxes then redraws the chart and reads all four bounds
            // back into the boxes.
            _adjustableYAxisMax.ValueChanged += (s, e) => AdjustGraphAxes(() =>
                { if (ActiveGraph != null) { ActiveGraph.AxisY.Maximum = (double)_adjustableYAxisMax.Value; } });
            _adjustableYAxisMin.ValueChanged += (s, e) => AdjustGraphAxes(() =>
                { if (ActiveGraph != null) { ActiveGraph.AxisY.Minimum = (double)_adjustableYAxisMin.Value; } });
            _adjustableXAxisMax.ValueChanged += (s, e) => AdjustGraphAxes(() =>
                { if (ActiveGraph != null) { ActiveGraph.AxisX.Maximum = (double)_adjustableXAxisMax.Value; } });
            _adjustableXAxisMin.ValueChanged += (s, e) => AdjustGraphAxes(() =>
                { if (ActiveGraph != null) { ActiveGraph.AxisX.Minimum = (double)_adjustableXAxisMin.Value; } });
            _setAxesRangesToDefault.Click += (s, e) =>
            {
                if (ActiveGraph != null)
                {
                    // Both X bounds are passed as 0 while the Y bounds come from the active tab's
                    // preset, so this handler needs a preset with Properties for the selected tab.
                    ActiveGraph.SetAxisXAutoScale(0, 0);
                    ActiveGraph.SetAxisYAutoScale(GraphPresetOfActiveGraph.Properties.YScaleMinimum,
                                                  GraphPresetOfActiveGraph.Properties.YScaleMaximum);
                    ActiveGraph.ResetAxes();
                    ActiveGraph.InvalidateChart();
                    // After the reset the boxes are reloaded from the chart's actual bounds, so
                    // they show the automatically scaled range.
                    UpdateUiAxisRangesAdjustment();
                }
            };
        }

        /// <summary>
        /// Runs the bound change, axis reset, redraw and box refresh as one unit through
        /// Link.RunEventHandler, and does nothing when no tab is selected.
        /// </summary>
        private void AdjustGraphAxes(Action action)
        {
            if (ActiveGraph != null)
            {
                Link.RunEventHandler(() =>
                    {
                        action.Invoke();
                        ActiveGraph.ResetAxes();
                        ActiveGraph.InvalidateChart();
                        UpdateUiAxisRangesAdjustment();
                    });
            }
        }

        #endregion

        #region UI events

        /// <summary>
        /// Switching tabs changes which chart and preset ActiveGraph and ActiveGraphProperties
        /// resolve to, so both the annotation menu and the axis boxes are rebuilt for the new tab.
        /// </summary>
        private void GraphsTabControlOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            UpdateAnnotationContextMenu();
            UpdateUiAxisRangesAdjustment();
        }

        /// <summary>
        /// Moves the current force frame to the value specified by the index of the data point on the series.
        /// </summary>
        /// <param name="sender">The class that sent a set of arguments to this method.</param>
        /// <param name="e">A set of arguments with a needed data point index, received from the chart.</param>
        private void SeriesPointClicked(object sender, SeriesPointClickedEventArgs e)
        {
            // The point index reported by the chart is passed unchanged to the presenter as a
            // frame number.
            Link.RunEventHandler(() => Presenter.Value.SeekToFrame(e.PointIndex));
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Quietly skips the update when no tab is selected or no preset properties exist for it.
        /// </summary>
        private void UpdateAnnotationContextMenu()
        {
            var currentTab = _graphsTabControl.SelectedTab;
            if (currentTab == null || ActiveGraphProperties == null)
            {
                return;
            }

            // The X-axis selector in the annotation submenu is enabled only on the area
            // cross-section page.
            var enableXAxisSelector = currentTab == _areaCrossSectionTabPage;
            _aggregatedContextMenu.UpdateAnnotationSubContextMenu(ActiveGraphProperties, enableXAxisSelector);
        }

        private void EnableAxisRangesAdjustment(bool enabled)
        {
            // One chained assignment shows or hides all four axis box panels together; the reset
            // button follows the same flag.
            _adjustYAxisMaxFL.Visible =
                _adjustYAxisMinFL.Visible =
                _adjustXAxisMinFL.Visible =
                _adjustXAxisMaxFL.Visible = enabled;
            _setAxesRangesToDefault.Visible = enabled;
        }

        /// <summary>
        /// UpdateChart runs first so that the ActualMaximum and ActualMinimum values read next
        /// match the data currently in the chart; an actual bound that is NaN or infinite makes the
        /// decimal cast throw OverflowException.
        /// </summary>
        private void UpdateUiAxisRangesAdjustment()
        {
            Link.RunBlocking(() =>
                {
                    if (ActiveGraph == null)
                    {
                        return;
                    }
                    ActiveGraph.UpdateChart();                                    
                    _adjustableYAxisMax.SetValueSafely((decimal)ActiveGraph.AxisY.ActualMaximum);
                    _adjustableYAxisMin.SetValueSafely((decimal)ActiveGraph.AxisY.ActualMinimum);
                    _adjustableXAxisMax.SetValueSafely((decimal)ActiveGraph.AxisX.ActualMaximum);
                    _adjustableXAxisMin.SetValueSafely((decimal)ActiveGraph.AxisX.ActualMinimum);
                });
        }

        /// <summary>
        /// Reads return the last value stored; a value set while Link is null is dropped and the
        /// field stays unchanged.
        /// </summary>
        public bool InteractivityEnabled
        {
            get { return _interactivityEnabled; }
            set
            {
                if (Link == null)
                {
                    return;
                }
                Link.RunBlocking(delegate
                {
                    _interactivityEnabled = value;
                    _aggregatedContextMenu.Enabled = value;
                    _adjustableYAxisMin.Enabled = value;
                    _adjustableYAxisMax.Enabled = value;
                    _adjustableXAxisMin.Enabled = value;
                    _adjustableXAxisMax.Enabled = value;
                    _setAxesRangesToDefault.Enabled = value;

                    // The cast on the conditional expression lets null and the menu share one
                    // type; with interactivity off the panel has no context menu at all.
                    ContextMenuStrip = (ContextMenuStrip)(value ? _aggregatedContextMenu : null);
                    _chartServices.ForEach(item => item.Chart.EnableInteractivity(value));
                });
            }
        }

        /// <summary>
        /// Shows or hides the area cross-section page by its text, leaving the matching chart
        /// service in place so the indexes stay aligned.
        /// </summary>
        public void SetAreaCrossSectionGraphVisibility(bool visible)
        {
            Link.RunBlocking(() =>
                {
                    if (visible)
                    {
                        _graphsTabControl.ShowTabPageByText(_areaCrossSectionTabPage.Text);
                    }
                    else
                    {
                        _graphsTabControl.HideTabPageByText(_areaCrossSectionTabPage.Text);
                    }
                });
        }


        /// <summary>
        /// Assigns a set of graph settings to all graphs.
        /// </summary>
        /// <param name="parameters">Settings that will be applied to the graph.</param>
        public void SetGraphParameters(GraphParameters parameters)
        {
            // Without a Link the parameters are dropped; they are applied to no chart and no menu.
            if (Link == null)
            {
                return;
            }
            Link.RunBlocking(() =>
                {
                    foreach (ChartRealtimeService chartService in _chartServices)
                    {
                        SetGraphParameters(parameters, chartService);
                    }
                    _aggregatedContextMenu.UpdateGraphContextMenu(parameters);
                    EnableAxisRangesAdjustment(parameters.AdjustAxisRanges);
                });
        }

        /// <summary>
        /// Pushes history size, rendering and number-format settings into one chart, then redraws
        /// it; the cast means the chart must implement ILineChart or this throws
        /// InvalidCastException.
        /// </summary>
        private void SetGraphParameters(IReadOnlyGraphParameters parameters, ChartRealtimeService chartService)
        {
            chartService.SetHistorySize(parameters.HistorySize);
            var lineChart = (ILineChart)chartService.Chart;
            lineChart.HighQualityPointCount = parameters.HighQualityPointCount;
            lineChart.SetMarkersVisibility(parameters.ShowMarkers);
            lineChart.SetLineThickness(parameters.LineThickness);
            lineChart.SetSeriesType(parameters.SeriesType);
            lineChart.UseSuperExponentialFormat = parameters.UseSuperExponentialFormat;
            lineChart.UseExactNumberOfDecimalPlaces = parameters.UseExactNumberOfDecimalPlacesInScale;
            lineChart.NumberOfDecimalPlaces = parameters.NumberOfDecimalPlacesInScale;
            // Copies the panel's current cursor, so a newly added chart matches the other charts.
            lineChart.SetCursor(Cursor);
            lineChart.TurnOnAntialiasingIfPossible();
            lineChart.InvalidateChart();
        }

        public void AddPoints(string graphName, IReadOnlyList<GraphDataUnitBase> xVals, IReadOnlyList<GraphDataUnitBase> yVals)
        {            
            // AddPoint calls the chart without RunBlocking, so this path depends on the chart's
            // AddPoint handling the calling thread.
            ProcessPoints(graphName, xVals, yVals, AddPoint);
        }

        private void AddPoint(ChartRealtimeService chartService, SeriesNamePair seriesNamePair, DoublePoint pt)
        {
            chartService.Chart.AddPoint(seriesNamePair, pt.X, pt.Y);
        }
        
        public void AddPointsToChartHistory(string graphName, IReadOnlyList<GraphDataUnitBase> xVals,
                                            IReadOnlyList<GraphDataUnitBase> yVals)
        {
            // Points go only into the service history; the single Invalidate pass afterwards
            // repaints every chart once rather than once per point.
            ProcessPoints(graphName, xVals, yVals, AddPointToChartHistory);
            Link.RunBlocking(() => _chartServices.ForEach(item => item.Invalidate()));
        }

        private void AddPointToChartHistory(ChartRealtimeService chartService, SeriesNamePair seriesNamePair,
                                            DoublePoint pt)
        {
            chartService.PushPointToHistory(seriesNamePair.ToString(), pt.X, pt.Y);
        }

        public void HighlightGraphPoints(string graphName, IReadOnlyList<GraphDataUnitBase> xVals,
                                         IReadOnlyList<GraphDataUnitBase> yVals)
        {

            ProcessPoints(graphName, xVals, yVals, HighlightPoint);
        }

        private void HighlightPoint(ChartRealtimeService chartService, SeriesNamePair seriesNamePair, DoublePoint pt)
        {

            // Charts that are not ILineChart are skipped; each point is marshalled in its own
            // RunBlocking call.
            if (chartService.Chart is ILineChart chart)
            {
                Link.RunBlocking(() =>
                    {
                        chart.HighlightPoint(seriesNamePair, pt.X, pt.Y, null);
                    });
            }
        }

        /// <summary>
        /// Validates both lists, then sends each index pair to the callback for the chart whose tab
        /// carries graphName; a name with no tab is ignored without error.
        /// </summary>
        private void ProcessPoints(string graphName, IReadOnlyList<GraphDataUnitBase> xVals,
                                   IReadOnlyList<GraphDataUnitBase> yVals,
                                   Action<ChartRealtimeService, SeriesNamePair, DoublePoint> processSinglePoint)
        {
            if (graphName == null)
            {
                throw new ArgumentNullException(nameof(graphName));
            }
            if (xVals == null)
            {
                throw new ArgumentNullException(nameof(xVals));
            }
            if (yVals == null)
            {
                throw new ArgumentNullException(nameof(yVals));
            }
            // Points are paired by position, so lists of different length are rejected before any
            // point is sent to a chart.
            if (xVals.Count != yVals.Count)
            {
                throw new ArgumentException("xVals.Count and y.Count mismatch.");
            }

            if (!_graphsTabControl.TabPageExistsByText(graphName))
            {
                return;
            }

            int graphIndex = _graphsTabControl.GetOriginalPageIndexByText(graphName);
            for (int i = 0; i < yVals.Count; i++)
            {
                // A null entry on either side drops only that pair; for example with three pairs
                // where xVals[1] is null, pairs 0 and 2 are still sent.
                if (xVals[i] == null || yVals[i] == null)
                {
                    continue;
                }

                // The Y unit builds the point from the X unit's value, and an invalid result is
                // replaced with NaN coordinates.
                DoublePoint pt =
                    GetChartValidPoint(yVals[i].GetDataPoint(xVals[i].DataValue));
                // The series is identified by the X and Y units together, so one chart can hold
                // several series.
                var seriesNamePair = new SeriesNamePair(xVals[i], yVals[i]);
                ChartRealtimeService chartService = _chartServices[graphIndex];
                processSinglePoint(chartService, seriesNamePair, pt);
            }
        }

        /// <summary>
        /// Turns a point reported as invalid into (NaN, NaN) whatever its stored coordinates, and
        /// keeps a valid point's coordinates unchanged.
        /// </summary>
        private DoublePoint GetChartValidPoint(DoublePoint pt)
        {
            return new DoublePoint(pt.IsValid ? pt.X : double.NaN, pt.IsValid ? pt.Y : double.NaN);
        }

        public void UnhighlightAllGraphPoints()
        {
            Link.RunBlocking(() =>
                {
                    foreach (ChartRealtimeService chartService in _chartServices)
                    {
                        if (chartService.Chart is ILineChart chart)
                        {
                            chart.UnhighlightAllPoints();
                        }                        
                    }
                });
        }

        /// <summary>
        /// Visible tabs only: each matching chart gets the presenter's current marker, line and
        /// series settings back, then the annotations its preset enables, antialiasing, and a fresh
        /// automatic axis scale.
        /// </summary>
        public void FinalizeGraphs(IReadOnlyList<GraphPreset> graphPresets)
        {
            Link.RunBlocking(() =>
                {
                    foreach (GraphPreset currentPreset in graphPresets)
                    {
                        if (_graphsTabControl.TabPageExistsAndIsVisible(currentPreset.Name))
                        {
                            int graphIndex = _graphsTabControl.GetOriginalPageIndexByText(currentPreset.Name);
                            // The same GraphParameters instance is read for every visible preset
                            // in this pass.
                            IReadOnlyGraphParameters graphParameters = Presenter.Value.GraphParameters;
                            var chart = (ILineChart)_chartServices[graphIndex].Chart;
                            chart.UpdateChart();
                            chart.SetMarkersVisibility(graphParameters.ShowMarkers);
                            chart.SetLineThickness(graphParameters.LineThickness);
                            chart.SetSeriesType(graphParameters.SeriesType);

                            GraphProperties properties = currentPreset.Properties;
                            if (properties.SeriesMaximum.Enabled)
                            {
                                // Minimum, maximum, regression line and yield strength are
                                // separate checks, so a preset may show any mix of them.
                                chart.ShowSeriesMaxY(properties.SeriesMaximum.Label);
                            }
                            if (properties.SeriesMinimum.Enabled)
                            {
                                chart.ShowSeriesMinY(properties.SeriesMinimum.Label);
                            }
                            if (properties.LinearRegression.Enabled)
                            {
                                ShowLinRegerssionLine(chart, properties.LinearRegression);
                            }
                            if (properties.LinearRegression.EnableYieldStrengthAnalysis)
                            {
                                ShowYieldStrength(chart, properties.LinearRegression);
                            }
                            chart.TurnOnAntialiasingIfPossible();
                            // The scale is refreshed last, after every line and annotation has
                            // been added.
                            _chartServices[graphIndex].RefreshAxesAutoScale();
                        }
                    }
                });
        }

        /// <summary>
        /// Reads MinValue, MaxValue, label, slope factor and axis choice from the annotation and
        /// chooses which ShowLinearRegressionLine overload to call.
        /// </summary>
        private static void ShowLinRegerssionLine(IDataPointSeriesChart chart, LinearRegressionAnnotation annotation)
        {
            double minX = annotation.MinValue;
            string annotationLabel =  annotation.Label;
            double slopeBias = annotation.SlopeFactor;
            bool useXAxes = annotation.XAxisSelectedNotY;
            bool isRelative = annotation.IsRelative;
            // In the data range mode the line is bounded by both MinValue and MaxValue. In any other mode
            // only MinValue is passed.
            if (annotation.Mode == LinearRegerssionComputationalMode.DataRange)
            {
                // MaxValue is converted to double only in data range mode, the only mode in which
                // it is passed on.
                double maxX = annotation.MaxValue.ConvertTo<double>();
                chart.ShowLinearRegressionLine(annotationLabel, slopeBias, minX, maxX, isRelative, useXAxes);
            }
            else
            {
                chart.ShowLinearRegressionLine(annotationLabel, slopeBias, minX, isRelative, useXAxes);
            }
        }

        /// <summary>
        /// The annotation's MinValue is passed as the yield strength offset, and MaxValue is passed
        /// as the upper bound only in data range mode.
        /// </summary>
        private static void ShowYieldStrength(IDataPointSeriesChart chart, LinearRegressionAnnotation annotation)
        {
            double offset = annotation.MinValue;
            if (annotation.Mode == LinearRegerssionComputationalMode.DataRange)
            {
                double maxX = annotation.MaxValue.ConvertTo<double>();
                chart.ShowYieldStrength(offset, maxX, annotation.IsRelative, annotation.XAxisSelectedNotY);
            }
            else
            {
                chart.ShowYieldStrength(offset, annotation.IsRelative, annotation.XAxisSelectedNotY);
            }
        }

        /// <summary>
        /// Clears every chart, then switches all of them to the cheaper realtime style: markers
        /// off, line thickness 1, line series, antialiasing off.
        /// </summary>
        public void PrepareGraphsForNewData()
        {
            // ClearGraphs makes its own RunBlocking call, so clearing finishes before the styles
            // are changed.
            ClearGraphs();
            Link.RunBlocking(() =>
                {
                    foreach (ChartRealtimeService chartService in _chartServices)
                    {
                        var chart = (ILineChart)chartService.Chart;
                        chart.SetMarkersVisibility(ShowMarkersInRealtime);
                        chart.SetLineThickness(LineThickessInRealtime);
                        chart.SetSeriesType(SeriesTypeInRealtime);
                        chart.TurnOffAntialiasing();
                    }
                });
        }

        private void ClearGraphs()
        {
            Link.RunBlocking(() => _chartServices.ForEach(item => item.Clear()));
        }

        public void RenderGraphs()
        {
            // Every chart is invalidated, hidden ones too, before the axis boxes are reloaded from
            // the active chart.
            Link.RunBlocking(() => _chartServices.ForEach(item => item.Chart.InvalidateChart()));
            UpdateUiAxisRangesAdjustment();
        }

        /// <summary>
        /// Makes the set of tabs match allPresets: presets without a tab gain one, and tabs that
        /// match no preset are removed, except the area cross-section tab.
        /// </summary>
        public void CreatesGraphsForPresets(IReadOnlyList<GraphPreset> allPresets)
        {
            // The copy keeps every preset, visible or hidden; ActiveGraphProperties and
            // GraphPresetOfActiveGraph index it with the same original page index used for
            // _chartServices.
            _presetOfVisibleAndHiddenGraphs = new List<GraphPreset>(allPresets);
            int areaCrossSectionTabIndex = _graphsTabControl.GetOriginalPageIndexByText(_areaCrossSectionTabPage.Text);
            // An empty GraphPreset fills the slot of the area cross-section page, which has no
            // preset of its own.
            _presetOfVisibleAndHiddenGraphs.Insert(areaCrossSectionTabIndex, new GraphPreset());

            Link.RunBlocking(() =>
                {
                    // AddGraph inserts each new tab in sorted position and puts its chart service
                    // at that tab's original index.
                    allPresets.Where(preset => !_graphsTabControl.TabPageExistsByText(preset.Name)).
                               ForEach(AddGraph);
                    IReadOnlyList<GraphPreset> presetsToDelete = allPresets;
                    foreach (TabPage tabLocal in _graphsTabControl.GetAllTabPages())
                    {
                        TabPage tab = tabLocal;
                        // For example, with presets A and B and tabs for area cross sections, A, B
                        // and C, only C is removed, and its service is removed at the index
                        // RemoveTabByText returns.
                        if (presetsToDelete.All(preset => !preset.Name.Equals(tab.Text)) &&
                            !tab.Text.Equals(@"Area cross sections"))
                        {
                            int removedTabIndex = _graphsTabControl.RemoveTabByText(tab.Text);
                            _chartServices.RemoveAt(removedTabIndex);
                        }
                    }
                });
        }

        /// <summary>
        /// Each visible preset gets its tab shown, its Y autoscale limits applied and its axis
        /// titles set from the unit descriptions; any other tab, apart from the area cross-section
        /// tab, is hidden.
        /// </summary>
        public void ShowGraphs(IReadOnlyList<GraphPreset> visibleGraphPresets)
        {
            Link.RunBlocking(delegate
                {
                    foreach (GraphPreset graphPreset in visibleGraphPresets)
                    {
                        if (_graphsTabControl.TabPageExistsByText(graphPreset.Name))
                        {
                            _graphsTabControl.ShowTabPageByText(graphPreset.Name);
                            int originalPageIndex = _graphsTabControl.GetOriginalPageIndexByText(graphPreset.Name);
                            ChartRealtimeService chartService = _chartServices[originalPageIndex];
                            chartService.SetAxisYAutoScale(graphPreset.Properties.YScaleMinimum,
                                graphPreset.Properties.YScaleMaximum);
                            chartService.Chart.SetAxisTitles(graphPreset.AxisXUnit.GetDescription(),
                                graphPreset.AxisYUnit.GetDescription());
                        }
                    }
                    _graphsTabControl.TabPages.Cast<TabPage>().
                                      Where(
                                          tab =>
                                          visibleGraphPresets.All(preset => !preset.Name.Equals(tab.Text)) &&
                                          !tab.Text.Equals(@"Area cross sections")).
                                      ForEach(
                                          tab => _graphsTabControl.HideTabPageByText(tab.Text));
                    // The whole chart area is hidden when there are no visible presets.
                    _tableLayoutPanel.Visible = visibleGraphPresets.Count != 0;
                    UpdateAnnotationContextMenu();
                });
            // The box refresh runs after the blocking block, so it reads the axes of whichever tab
            // is selected once the tabs have been shown or hidden.
            UpdateUiAxisRangesAdjustment();
        }

        public IReadOnlyCollection<IDisplayedChartImageProvider> GetImageProviders(
            IReadOnlyList<GraphPreset> presets)
        {
            // Returns one chart per preset, in the order of the presets, looked up by original
            // page index.
            return presets.Select(item => _chartServices[_graphsTabControl.GetOriginalPageIndexByText(item.Name)].Chart).
                           ToArray();
        }

        public void HideAllGraphs()
        {
            Link.RunBlocking(() => _tableLayoutPanel.Visible = false);
        }

        /// <summary>
        /// Applies the flags to every chart except the area cross-section chart, pairing each
        /// service with the tab at the same position in GetAllTabPages; no RunBlocking call is made
        /// here.
        /// </summary>
        public void UpdateSeriesVisibility(Dictionary<string, bool> visibilityFlags, bool invalidateCharts)
        {
            IReadOnlyList<TabPage> allTabs = _graphsTabControl.GetAllTabPages();
            foreach (ChartRealtimeService chartService in _chartServices.Where(
                (item, id) => !allTabs[id].Text.Equals("Area cross sections")))
            {
                chartService.Chart.SetSeriesVisibilityFlags(visibilityFlags);
                if (invalidateCharts)
                {
                    chartService.Chart.InvalidateChart();
                }
            }
        }

        /// <summary>
        /// Resolves the selected tab's text to its original page index and returns that chart;
        /// returns null when no tab is selected.
        /// </summary>
        public IDataPointSeriesChart ActiveGraph
        {
            get
            {
                if (_graphsTabControl.SelectedTab == null)
                {
                    return null;
                }
                int graphIndex = _graphsTabControl.GetOriginalPageIndexByText(_graphsTabControl.SelectedTab.Text);
                return _chartServices[graphIndex].Chart;
            }
        }

        /// <summary>
        /// Reads the preset list by the same index as ActiveGraph, so on the area cross-section tab
        /// it returns the placeholder preset's Properties.
        /// </summary>
        public GraphProperties ActiveGraphProperties
        {
            get
            {
                if (_graphsTabControl.SelectedTab == null)
                {
                    return null;
                }
                int graphIndex = _graphsTabControl.GetOriginalPageIndexByText(_graphsTabControl.SelectedTab.Text);
                return _presetOfVisibleAndHiddenGraphs[graphIndex].Properties;
            }
        }

        public GraphPreset GraphPresetOfActiveGraph
        {
            get
            {
                if (_graphsTabControl.SelectedTab == null)
                {
                    return null;
                }
                int graphIndex = _graphsTabControl.GetOriginalPageIndexByText(_graphsTabControl.SelectedTab.Text);
                return _presetOfVisibleAndHiddenGraphs[graphIndex];
            }
        }

        #endregion

        #region Initialization code

        /// <summary>
        /// Builds a docked LineChart for the preset, hosts it in a new sorted tab with the
        /// graph.ico image, and inserts its service at the tab's original index so both lists stay
        /// aligned.
        /// </summary>
        private void AddGraph(GraphPreset graphPreset)
        {
            var chart = new LineChart { Dock = DockStyle.Fill };
            // Clicks on a series point are forwarded to SeriesPointClicked, which seeks the
            // presenter to that frame.
            chart.SeriesPointClicked += SeriesPointClicked;
            chart.EnableInteractivity(InteractivityEnabled);
            var newTabPage = new TabPage
                {
                    Text = graphPreset.Name,
                    ImageIndex = _tabImageList.Images.IndexOfKey("graph.ico")
                };
            // When the chart already sits inside a container, that container is added to the tab
            // instead of the bare chart.
            newTabPage.Controls.Add(chart.Parent ?? chart);
            _graphsTabControl.AddTabPageSorted(newTabPage);

            int newTabIndex = _graphsTabControl.GetOriginalPageIndexByText(graphPreset.Name);
            var chartService = new ChartRealtimeService(chart);
            _chartServices.Insert(newTabIndex, chartService);
            // Applies the presenter's current parameters, so Reinitialize must have run before any
            // graph is added.
            SetGraphParameters(Presenter.Value.GraphParameters, chartService);
        }

        /// <summary>
        /// Runs from the constructor before Reinitialize, when Presenter is still null, so the
        /// chart gets a new default GraphParameters instead of the presenter's.
        /// </summary>
        private void InitializeAreaCrossSectionGraph()
        {
            // This text must equal the literal that CreatesGraphsForPresets, ShowGraphs and
            // UpdateSeriesVisibility compare against to exclude this tab.
            _areaCrossSectionTabPage.Text = @"Area cross sections";
            LineChart chart = _areaCrossSectionGraph.Chart;
            chart.EnableInteractivity(InteractivityEnabled);
            int originalIndex = _graphsTabControl.GetOriginalPageIndexByText(_areaCrossSectionTabPage.Text);
            var chartService = new ChartRealtimeService(chart);
            // Inserts the first service at the index of the designer-created page.
            _chartServices.Insert(originalIndex, chartService);
            SetGraphParameters(new GraphParameters(), chartService);
        }

        #endregion
    }
}
