/*
 * A WinForms control that draws a Campbell diagram as a heat map, with one row per overlapped
 * sweep subset and one column per frequency bin of that subset's FFT amplitudes. A presenter
 * obtained in Reinitialize pushes data, axis labels and titles in through the view methods. When
 * the overlap or bin-count spinner changes, the presenter is asked to recompute from the data unit
 * given to the latest SetData. A context menu switches the amplitude color scale (linear,
 * logarithmic, decibel), which also rewrites the color-axis title, and copies or saves the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.Domain.UseCases.SettingsUseCases;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Windows;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.UI.Charts;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Utilities.Extensions;
using UiStrings = EvraRen.UI.Properties.UiStrings;

namespace EvraRen.UI.Panels
{
    public sealed class VibrographyCampbellDiagram : UserControl, IVibrographyCampbellDiagramView
    {
        private readonly CampbellDiagramContextMenu _contextMenu;
        /// <summary>
        /// Null until Reinitialize runs; the spinner handler calls Value on it, so Reinitialize
        /// must come before any spinner change.
        /// </summary>
        private Lazy<VibrographyPresenter> Presenter;
        /// <summary>
        /// Null until the first SetData; afterwards both the spinner handler and the color-axis
        /// title use it.
        /// </summary>
        private GraphDataUnitBase _selectedGraphDataUnit;
        
        /// <summary>
        /// Starts as Linear to match the menu item checked in the constructor; only
        /// SetColorAxisColorScale changes it.
        /// </summary>
        private AmplitudeAxisType _selectedAmplitudeAxisType = AmplitudeAxisType.Linear;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel5;
        private Label label9;
        private HeatMapChart _chart;
        private NumericUpDownEx _subsetOverlap;
        private Label label1;
        private NumericUpDownEx _quantizationBins;
        public Button ExportSubsetSweepsBtn;
        private SaveFileDialog _saveChartAsFile;

        public VibrographyCampbellDiagram()
        {
            InitializeComponent();
            // In the designer the menu and event handlers are skipped, so _contextMenu stays null
            // there.
            if (FormExtensions.IsInDesignMode())
                return;

            // The current scale is passed so that its menu item starts checked.
            _contextMenu = new CampbellDiagramContextMenu(_selectedAmplitudeAxisType);
            ContextMenuStrip = _contextMenu;
            _chart.EnableInteractivity(true);

            RegisterUIEvents();
        }

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            // Reuses a presenter the factory already holds and creates one only when none exists.
            Presenter = factory.GetPresenter<VibrographyPresenter>() ?? factory.CreatePresenter<VibrographyPresenter>();
        }

        public void ReleaseResources()
        {
        }

        /// <summary>
        /// The spinner's decimal value is cast to int; the designer gives it a maximum of 99 and a
        /// step of 25.
        /// </summary>
        public int SweepSubsetOverlap => (int)_subsetOverlap.Value;

        /// <summary>
        /// The designer limits this spinner to 2 through 999999, starting at 10.
        /// </summary>
        public int QuantizationBinCount
        {
            get
            {
                return (int) _quantizationBins.Value;
            }
            set
            {
                _quantizationBins.Value = value;
            }
        }

        public void SetGraphParameters(GraphParameters parameters)
        {
            _chart.NumberOfDecimalPlaces = parameters.NumberOfDecimalPlacesInScale;
            _chart.UseExactNumberOfDecimalPlaces = parameters.UseExactNumberOfDecimalPlacesInScale;
            _chart.UseSuperExponentialFormat = parameters.UseSuperExponentialFormat;
        }

        /// <summary>
        /// Rejects null input, fewer than two results, or results whose FrequencySequence lengths
        /// differ. The first entry of each result is then dropped: for 3 results of 513 frequencies
        /// each, the matrix is 3 by 512 and cell [r, c] takes AmplitudeSequence[c + 1]. Only
        /// FrequencySequence lengths are checked, not AmplitudeSequence.
        /// </summary>
        public void SetData(GraphDataUnitBase dataUnit, IReadOnlyList<FftResults> results, byte[] rgbaColorScale)
        {
            if (dataUnit == null)
                throw new ArgumentNullException(nameof(dataUnit));
            if (results == null)
                throw new ArgumentNullException(nameof(results));
            if (results.Count < 2)
                throw new ArgumentException("results must have at least two items.");
            if (results.Any(item => item.FrequencySequence.Length != results[0].FrequencySequence.Length))
                throw new ArgumentException("Results dimension mismatch.");

            _selectedGraphDataUnit = dataUnit; //essential setting for this vis to work

            // subtract the addtional column from DFFT results
            var heatMapHeight = results.Count; //number of overlapped sweeps
            var heatMapWidth = results[0].FrequencySequence.Length - 1;
            var heatMapData = new double[heatMapHeight, heatMapWidth];

            for (int r = 0; r < heatMapHeight; r++)
            {
                // skip subset frequency at idx 0
                for (int c = 0; c < heatMapWidth; c++)
                    heatMapData[r, c] = results[r].AmplitudeSequence[c + 1];
            }

            _chart.SetData(dataUnit.SeriesName, heatMapData, rgbaColorScale);
            // Labels come from the full FrequencySequence of the first result, index 0 included,
            // so there is one more label than data columns.
            AddAxisYACustomLabels(results);
            // Applies the scale chosen in the menu to the new data and refreshes the color-axis
            // title from the new unit.
            SetColorAxisColorScale(_selectedAmplitudeAxisType);

            _chart.InvalidateChart(); // required to apply changes
        }

        public void Clear()
        {
            _chart.Clear();
            _chart.InvalidateChart();
        }

        /// <summary>
        /// Number formatting comes from the presentation settings read at call time, not from the
        /// values passed to SetGraphParameters.
        /// </summary>
        public void AddAxisXCustomLabels(IReadOnlyList<double> xValues)
        {
            var settings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            var graphParams = settings.GraphParameters;
            var axisLabels = xValues.Select(value => StringConversions.FormatValue(value, graphParams.NumberOfDecimalPlacesInScale,
                                                                                    graphParams.UseExactNumberOfDecimalPlacesInScale,
                                                                                    graphParams.UseSuperExponentialFormat)).ToArray();

            _chart.AddAxisXCustomLabels(axisLabels);
        }

        public void UpdateAxisTitles(bool dataIsExFreq, GraphDataUnitBase dataUnit)
        {
            var axisXTitle = dataIsExFreq
                                    ? MeasuredQuantityType.ExcitationFrequencyHz.GetDescription()
                                    : UiStrings.subsetSweepTime + " [s]";

            _chart.SetAxisTitles(axisXTitle, UiStrings.frequencyStr + " [Hz]");

            var colorAxisTitle = dataUnit.PhysicalUnit.GetDescription();
            // The unit is run through UpdateColorAxisTitle so the title matches the selected
            // amplitude scale.
            UpdateColorAxisTitle(colorAxisTitle);
        }

        private void RegisterUIEvents()
        {
            _subsetOverlap.ValueChanged += CampbellDiagramParams_ValueChanged;
            _quantizationBins.ValueChanged += CampbellDiagramParams_ValueChanged;
            _contextMenu.ItemClicked += ContextMenu_ItemClicked;
        }

        private void AddAxisYACustomLabels(IReadOnlyList<FftResults> results)
        {
            var axisLabels = GetYAxisLabels(results);
            _chart.AddAxisYCustomLabels(axisLabels);
        }

        /// <summary>
        /// For a unit "[m/s]", the logarithmic scale gives "[log(m/s)]", the decibel scale replaces
        /// the unit with the bracketed description of the Decibels value, and the linear scale
        /// leaves it as it is.
        /// </summary>
        private void UpdateColorAxisTitle(string unit)
        {
            if (_selectedAmplitudeAxisType == AmplitudeAxisType.Logarithmic)
                unit = "[log(" + unit.TrimStart('[').TrimEnd(']') + ")]";
            else if (_selectedAmplitudeAxisType == AmplitudeAxisType.Decibels)
                unit = "[" + _selectedAmplitudeAxisType.GetDescription() + "]";

            _chart.SetColorAxisTitle(UiStrings.amplitudeStr + " " + unit);
        }

        /// <summary>
        /// Either spinner starts a full recompute for the current unit, in this order: clear the
        /// old subset FFTs, analyse the subsets again, then show the result.
        /// </summary>
        private void CampbellDiagramParams_ValueChanged(object sender, EventArgs e)
        {
            Presenter.Value.ResetFftSubsetValues();
            Presenter.Value.AnalyseSubsets(_selectedGraphDataUnit);
            Presenter.Value.ShowCampbelDiagramData(_selectedGraphDataUnit);
        }

        private string[] GetYAxisLabels(IReadOnlyList<FftResults> results)
        {
            var settings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            var graphParams = settings.GraphParameters;
            var axisLabels = results[0].FrequencySequence.Select(item => StringConversions.FormatValue(item, 
                                                                         graphParams.NumberOfDecimalPlacesInScale,
                                                                         graphParams.UseExactNumberOfDecimalPlacesInScale, 
                                                                         graphParams.UseSuperExponentialFormat)).ToArray();
            return axisLabels;
        }

        private void SetColorAxisColorScale(AmplitudeAxisType axisType)
        {
            // Stored before the title update because UpdateColorAxisTitle reads this field; an
            // unknown value is stored and then throws NotSupportedException.
            _selectedAmplitudeAxisType = axisType;

            switch (axisType)
            {
                case AmplitudeAxisType.Logarithmic:
                    _chart.SetLogColorScale();
                    break;
                case AmplitudeAxisType.Linear:
                    _chart.SetLinearColorScale();
                    break;
                case AmplitudeAxisType.Decibels:
                    _chart.SetDecibelColorScale();
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Before the first SetData there is no unit, so only the scale is applied.
            if (_selectedGraphDataUnit != null)
            {
                var colorAxisTitle = _selectedGraphDataUnit.PhysicalUnit.GetDescription();
                UpdateColorAxisTitle(colorAxisTitle);
            }
            _chart.InvalidateChart(); // required to apply changes
        }

        /// <summary>
        /// Dispatches on the type of the clicked item's Tag: an amplitude-axis item moves the check
        /// mark and applies that scale, a frequency-axis item only moves the check mark, and an
        /// action item copies or saves the chart.
        /// </summary>
        private void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (!(e.ClickedItem is ToolStripMenuItem item))
                return;

            if (item.Tag is AmplitudeAxisType t1)
            {
                _contextMenu.ExclusiveSetMenuItemsChecked(t1, true);
                SetColorAxisColorScale(t1);
                return;
            }

            if (item.Tag is FrequencyAxisType t2)
            {
                _contextMenu.ExclusiveSetMenuItemsChecked(t2, true);
                return;
            }

            if (item.Tag is CampbellContextMenuActionType actionType)
            {
                switch (actionType)
                {
                    case CampbellContextMenuActionType.CopyGraphToClipboard:
                        _chart.CopyToClipboard();
                        break;
                    case CampbellContextMenuActionType.SaveGraphAs:
                        // The chart is written only when the user confirms a file name.
                        if (_saveChartAsFile.ShowDialog() == DialogResult.OK)
                            _chart.SaveToFile(_saveChartAsFile.FileName);
                        break;
                    default:
                        throw new InvalidOperationException(nameof(actionType));
                }
                return;
            }

            // on other actions
            if (item.Tag is VibrographyContextMenuSubmenuType)
                return;

            // Any other Tag type throws.
            throw new InvalidEnumArgumentException("Unknown menu type.");
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer-created components before the base control cleans up.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: the chart spans all five columns of row 0; row 1 holds the labels, the two
        /// spinners and the export button.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(VibrographyCampbellDiagram));
            tableLayoutPanel5 = new TableLayoutPanel();
            label9 = new Label();
            _chart = new HeatMapChart();
            _subsetOverlap = new NumericUpDownEx();
            label1 = new Label();
            _quantizationBins = new NumericUpDownEx();
            ExportSubsetSweepsBtn = new Button();
            _saveChartAsFile = new SaveFileDialog();
            tableLayoutPanel5.SuspendLayout();
            ((ISupportInitialize)_subsetOverlap).BeginInit();
            ((ISupportInitialize)_quantizationBins).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(tableLayoutPanel5, "tableLayoutPanel5");
            tableLayoutPanel5.Controls.Add(label9, 0, 1);
            tableLayoutPanel5.Controls.Add(_chart, 0, 0);
            tableLayoutPanel5.Controls.Add(_subsetOverlap, 1, 1);
            tableLayoutPanel5.Controls.Add(label1, 2, 1);
            tableLayoutPanel5.Controls.Add(_quantizationBins, 3, 1);
            tableLayoutPanel5.Controls.Add(ExportSubsetSweepsBtn, 4, 1);
            tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // _chart
            // 
            _chart.AxisX.MinorStep = 1D;
            _chart.AxisY.MinorStep = 1D;
            tableLayoutPanel5.SetColumnSpan(_chart, 5);
            resources.ApplyResources(_chart, "_chart");
            _chart.IsEnabledHPan = true;
            _chart.IsEnabledHZoom = false;
            _chart.IsEnabledVPan = true;
            _chart.IsEnabledVZoom = false;
            _chart.Name = "_chart";
            _chart.NumberOfDecimalPlaces = 4;
            _chart.Title = null;
            _chart.UseExactNumberOfDecimalPlaces = false;
            _chart.UseSuperExponentialFormat = false;
            // 
            // _subsetOverlap
            // 
            resources.ApplyResources(_subsetOverlap, "_subsetOverlap");
            _subsetOverlap.Increment = 25M;
            _subsetOverlap.Maximum = 99M;
            _subsetOverlap.Name = "_subsetOverlap";
            _subsetOverlap.Value = 95M;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _quantizationBins
            // 
            resources.ApplyResources(_quantizationBins, "_quantizationBins");
            _quantizationBins.Maximum = 999999M;
            _quantizationBins.Minimum = 2M;
            _quantizationBins.Name = "_quantizationBins";
            _quantizationBins.Value = 10M;
            // 
            // ExportSubsetSweepsBtn
            // 
            resources.ApplyResources(ExportSubsetSweepsBtn, "ExportSubsetSweepsBtn");
            ExportSubsetSweepsBtn.Name = "ExportSubsetSweepsBtn";
            ExportSubsetSweepsBtn.UseVisualStyleBackColor = true;
            // 
            // VibrographyCampbellDiagram
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel5);
            Name = "VibrographyCampbellDiagram";
            tableLayoutPanel5.ResumeLayout(false);
            tableLayoutPanel5.PerformLayout();
            ((ISupportInitialize)_subsetOverlap).EndInit();
            ((ISupportInitialize)_quantizationBins).EndInit();
            ResumeLayout(false);
        }
    }

    /// <summary>
    /// Puts one item per AmplitudeAxisType in an amplitude-axis submenu and checks the given
    /// default. A separator follows, then the copy and save action items at top level; the view's
    /// click handler reads each item's Tag.
    /// </summary>
    class CampbellDiagramContextMenu : AggregatedEnumMenuBase
    {
        public CampbellDiagramContextMenu(AmplitudeAxisType defaultAmplitudeAxisType)
            : base(false)
        {
            var subMenu = AddNewMenuItem(VibrographyContextMenuSubmenuType.AmplitudeAxis);
            AddNewMenuItems<AmplitudeAxisType>(subMenu.DropDownItems);
            GetMenuItemOrNull(defaultAmplitudeAxisType).Checked = true;

            AddNewSeparator();

            AddNewMenuItems<CampbellContextMenuActionType>();
        }
    }
}
