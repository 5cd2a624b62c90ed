using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using EvraRen.Presenter.Windows;
using EvraRen.UI.Charts;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Graph of the signal statistics of each sweep subset (minimum, maximum, peak, peak-to-peak,
    /// RMS, crest factor) over the subsets' time or excitation frequency. The data set by the
    /// presenter is drawn when the graph's tab is shown.
    /// </summary>
    public sealed class VibrographySignalInfoGraph : UserControl, IVibrographySignalInfoGraphView
    {
        private LineChart _chart;
        private Lazy<VibrographyPresenter> Presenter;
        /// <summary>
        /// The last data from SetData is kept so that a graph shown later can still be drawn from
        /// it.
        /// </summary>
        private IReadOnlyList<SignalInfoResults> _results;
        private IReadOnlyList<double> _xValues;
        private GraphDataUnitBase _dataUnit;
        private bool _hasExcFreq;

        public VibrographySignalInfoGraph()
        {
            InitializeComponent();
            // In the designer the chart is left non-interactive.
            if (FormExtensions.IsInDesignMode())
                return;
            _chart.EnableInteractivity(true);
        }

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public void Reinitialize(IPresenterFactory factory)
        {
            // Shares the vibrography tool's presenter, as the tool's other panels do.
            Presenter = factory.GetPresenter<VibrographyPresenter>() ?? factory.CreatePresenter<VibrographyPresenter>();
        }

        public void ReleaseResources()
        {
        }

        public void SetData(GraphDataUnitBase dataUnit, IReadOnlyList<SignalInfoResults> signalInfoResults, IReadOnlyList<double> xValues)
        {
            if (signalInfoResults == null)
                throw new ArgumentNullException(nameof(signalInfoResults));
            // ShowSignalData reads _xValues[i] for each result index, so the counts must be equal.
            // For example, 5 results need 5 x values.
            if (xValues == null || xValues.Count != signalInfoResults.Count)
                throw new ArgumentException("One x value per result is needed.", nameof(xValues));

            // A null data unit is accepted and leaves the y axis title empty.
            _dataUnit = dataUnit;
            _results = signalInfoResults;
            _xValues = xValues;
            // A hidden graph is drawn later, when ShowSignalData is called for its tab.
            if (Visible)
                ShowSignalData();
        }

        public void SetGraphParameters(GraphParameters graphParameters)
        {
            _chart.NumberOfDecimalPlaces = graphParameters.NumberOfDecimalPlacesInScale;
            _chart.UseExactNumberOfDecimalPlaces = graphParameters.UseExactNumberOfDecimalPlacesInScale;
            _chart.UseSuperExponentialFormat = graphParameters.UseSuperExponentialFormat;
        }

        public void UpdateAxisTitles(bool hasExcFreq)
        {
            _hasExcFreq = hasExcFreq;
            SetAxisTitles();
        }

        /// <summary>
        /// Draws the last data set by the presenter.
        /// </summary>
        public void ShowSignalData()
        {
            // Clearing first means each call replaces the plot instead of adding to it.
            _chart.Clear();
            if (_results == null)
            {
                // With no data yet, the cleared chart is still redrawn empty.
                _chart.InvalidateChart();
                return;
            }

            var series = new Dictionary<string, Func<SignalInfoResults, double>>
            {
                { UiStrings.signalMinimum, r => r.Minimum },
                { UiStrings.signalMaximum, r => r.Maximum },
                { UiStrings.signalPeak, r => r.Peak },
                { UiStrings.signalPeakToPeak, r => r.PeakToPeak },
                { UiStrings.signalRootMeanSquare, r => r.RootMeanSquare },
                { UiStrings.signalCrestFactor, r => r.CrestFactor },
            };
            // Six series, each with one point per result; 4 subsets give 24 points.
            foreach (var item in series)
                for (int i = 0; i < _results.Count; i++)
                    _chart.AddPoint(item.Key, _xValues[i], item.Value(_results[i]));

            // The y title depends on _dataUnit, which SetData may have changed since the last
            // draw.
            SetAxisTitles();
            _chart.ResetAxes();
            _chart.InvalidateChart();
        }

        private void SetAxisTitles()
        {
            // The x axis is excitation frequency when the subsets have one; otherwise it is the
            // subset sweep time in seconds.
            string xTitle = _hasExcFreq
                ? MeasuredQuantityType.ExcitationFrequencyHz.GetDescription()
                : UiStrings.subsetSweepTime + " [s]";
            string yTitle = _dataUnit != null ? _dataUnit.SeriesName + " " + _dataUnit.PhysicalUnit.GetDescription() : string.Empty;
            _chart.SetAxisTitles(xTitle, yTitle);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VibrographySignalInfoGraph));
            this._chart = new LineChart();
            this.SuspendLayout();
            // 
            // _chart
            // 
            resources.ApplyResources(this._chart, "_chart");
            this._chart.Name = "_chart";
            // 
            // VibrographySignalInfoGraph
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._chart);
            this.Name = "VibrographySignalInfoGraph";
            this.ResumeLayout(false);
        }
    }
}
