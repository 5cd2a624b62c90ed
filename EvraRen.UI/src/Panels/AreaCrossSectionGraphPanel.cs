/*
 * Shows time-versus-area line graphs for a presenter that drives the panel through its view
 * interface. The constructor labels the axes. Callers then add point or function series, apply
 * display settings with FinalizeGraph, and may clear the chart or fix the Y range. Every chart
 * change is passed to Link.RunBlocking as a delegate, so Link must be assigned before any of these
 * calls or they throw NullReferenceException.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Charts;
using EvraRen.UI.Controls;
using EvraRen.Utilities;

#endregion

namespace EvraRen.UI.Panels
{
    public partial class AreaCrossSectionGraphPanel : UserControl, IAreaCrossSectionGraphView
    {
        public AreaCrossSectionGraphPanel()
        {
            InitializeComponent();

            // In the designer, construction ends here without setting axis titles.
            if (FormExtensions.IsInDesignMode()) return;

            Chart.SetAxisTitles(Domain.DataTypes.GraphData.GraphPhysicalUnit.Second.GetDescription(),
                           Domain.DataTypes.GraphData.GraphPhysicalUnit.MillimeterSquared.GetDescription());
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #region IPanelView implementation

        public WindowId Id { get; set; }

        public bool VetoWindowClose { get; set; }

        public IUserInterfaceLink Link { get; set; }

        /// <summary>
        /// The presenter returned by the factory is not kept by the panel.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
            factory.CreatePresenter<AreaCrossSectionGraphPresenter>();
        }

        public void ReleaseResources()
        {
        }

        #endregion

        /// <summary>
        /// Both lists are checked before the chart is touched, so a count mismatch adds nothing.
        /// Null entries become NaN: x [0, 1, null] with y [2, null, 5] gives points (0, 2), (1,
        /// NaN), (NaN, 5).
        /// </summary>
        public void AddSeries(string seriesName, IReadOnlyList<double?> xValues, IReadOnlyList<double?> yValues)
        {
            if (string.IsNullOrEmpty(seriesName))
                throw new ArgumentException("seriesName can't be empty or null.");

            if (xValues.Count != yValues.Count)
                throw new ArgumentException("X and Y values count mismatches.");

            Link.RunBlocking(() =>
            {
                for (var i = 0; i < xValues.Count; i++)
                {
                    var x = xValues[i].HasValue ? xValues[i].Value : double.NaN;
                    var y = yValues[i].HasValue ? yValues[i].Value : double.NaN;
                    Chart.AddPoint(seriesName, x, y);
                }
            });
        }

        /// <summary>
        /// Only the name and the function are validated; x0, x1 and n go to the chart as given.
        /// </summary>
        public void AddFunctionSeries(string seriesName, Func<double, double> function, double x0, double x1, int n)
        {
            if (string.IsNullOrEmpty(seriesName))
                throw new ArgumentException("seriesName can't neither empty nor null.");

            if (function == null)
                throw new ArgumentNullException("function");

            Link.RunBlocking(() => Chart.AddFunctionSeries(seriesName, function, x0, x1, n));
        }

        public void FinalizeGraph(Domain.DataTypes.Settings.GraphParameters graphParameters)
        {
            // InvalidateChart runs only after every setting and antialiasing have been applied. A
            // null graphParameters throws inside the delegate.
            Link.RunBlocking(() =>
            {
                Chart.HighQualityPointCount = graphParameters.HighQualityPointCount;
                Chart.SetMarkersVisibility(graphParameters.ShowMarkers);
                Chart.SetLineThickness(graphParameters.LineThickness);
                Chart.SetSeriesType(graphParameters.SeriesType);

                Chart.TurnOnAntialiasingIfPossible();
                Chart.InvalidateChart();
            });
            
        }

        public void ClearGraph()
        {
            Link.RunBlocking(() => Chart.Clear());
        }

        /// <summary>
        /// min and max are assigned as given, with no check that min is below max.
        /// </summary>
        public void SetAxisYScale(double min, double max)
        {
            Link.RunBlocking(() =>
            {
                Chart.AxisY.Minimum = min;
                Chart.AxisY.Maximum = max;
            });
            
        }
    }
}
