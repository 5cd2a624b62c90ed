/*
 * Shows vibration spectra for one selected series in a WinForms control with tabs for amplitude
 * and phase, power and energy, a Campbell diagram and signal statistics. The host clears the
 * graphs, feeds each graph type through SetDataPoints, then calls FinalizeGraphs to build the axes
 * and place the vertical picker lines. AdjustFrequencyPicker sets the track bar range.
 * Linear-frequency y arrays are kept unconverted, so the shared context menu can redraw from them
 * when an axis changes, or raise OctaveAnalysisDataRequested when octave data is needed. The track
 * bar position drives the frequency read-outs and picker lines. Tab changes raise events that ask
 * the host for data only when its tab is shown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.UI.Charts;
using EvraRen.UI.Charts.Annotations;
using EvraRen.UI.Charts.Common;
using EvraRen.UI.Panels;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Owns the axis choices and the stored data. Every redraw path ends in SetDataPoints, the
    /// Update…Axis methods or RefreshShownValues, whether it starts from the host, the context
    /// menu, the phase offset bar or the track bar.
    /// </summary>
    public class VibrographyGraphsControl : UserControl
    {
        /// <summary>
        /// Stem base for the logarithmic amplitude axis.
        /// </summary>
        private const double LogGraphBaseValue = 1e-5;
        /// <summary>
        /// Vertical line on the amplitude graph marking the picked frequency. On an octave axis it
        /// sits at a band index rather than at hertz.
        /// </summary>
        private readonly IDraggableAnnotationLine _amplitudeFreqPicker;
        /// <summary>
        /// Vertical line on the energy graph. It moves only once energy values are stored.
        /// </summary>
        private readonly IDraggableAnnotationLine _energyFreqPicker;
        /// <summary>
        /// Indexed by (int)VibrographyGraphType in SetDataPoints, so the element order has to
        /// follow the numeric values of that enum, the same order as _graphs.
        /// </summary>
        private readonly IDraggableAnnotationLine[] _frequencyPickers;
        /// <summary>
        /// The four charts in the same enum order as _frequencyPickers. Property setters and the
        /// clear and finalize methods walk this array.
        /// </summary>
        private readonly IChart[] _graphs;
        /// <summary>
        /// Vertical line on the phase graph. It always takes a hertz position, because the phase
        /// axis never switches to octaves.
        /// </summary>
        private readonly IDraggableAnnotationLine _phaseFreqPicker;
        /// <summary>
        /// Vertical line on the power graph. It moves only once power values are stored.
        /// </summary>
        private readonly IDraggableAnnotationLine _powerFreqPicker;
        /// <summary>
        /// One menu instance shared by all four graphs, so its check marks describe a single set of
        /// axis choices.
        /// </summary>
        private readonly VibrographyContextMenu _vibrographyContextMenu;
        /// <summary>
        /// The chart that last received focus. Copy and save from the context menu act on it.
        /// </summary>
        private IChart _activeGraph;
        /// <summary>
        /// Frequency of track bar position 0. It is 0 until AdjustFrequencyPicker sets it.
        /// </summary>
        private double _frequencyMin;
        /// <summary>
        /// Hertz per track bar position. It is 0 until AdjustFrequencyPicker sets it.
        /// </summary>
        private double _frequencyStep;
        /// <summary>
        /// The x array of the last non-octave SetDataPoints call, still holding its leading zero
        /// element. Menu and offset-bar redraws pass it back in.
        /// </summary>
        private double[] _frequencyValues;
        /// <summary>
        /// Band centre frequencies from the last non-phase octave call, with leading zeros dropped.
        /// They supply the category labels and the band lookup for the picker lines.
        /// </summary>
        private double[] _frequencyOctaveValues;
        /// <summary>
        /// Raw linear-frequency amplitudes as given by the host, never converted to decibels. Null
        /// means not loaded.
        /// </summary>
        private double[] _amplitudeValues;
        /// <summary>
        /// Raw phase values in rad/π, before offset wrapping or degree conversion.
        /// </summary>
        private double[] _phaseValues;
        private double[] _powerValues;
        private double[] _energyValues;
        /// <summary>
        /// The axis choices are changed only from the context menu. ConvertValues and the
        /// Update…Axis methods read them on every redraw.
        /// </summary>
        private AmplitudeAxisType _selectedAmpliudeAxisType;
        private FrequencyAxisType _selectedFrequencyAxisType;
        private PhaseAxisType _selectedPhaseAxisType;

        /// <summary>
        /// Holds the tooltip. It is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private Label label1;
        private AdjustableComboBox _seriesSelector;
        private Label _frequencyLbl;
        /// <summary>
        /// Its position is a step count from _frequencyMin, not hertz. The Frequency and
        /// FrequencyIndex properties translate it.
        /// </summary>
        private TrackBar _frequencyPicker;
        private TextBox _frequencyBox;
        private ToolTip _toolTip;
        private TableLayoutPanel tableLayoutPanel1;
        private SaveFileDialog _saveChartAsFile;
        private EnhancedTabControl _tabControl;
        private TabPage tabPage2;
        private TableLayoutPanel tableLayoutPanel2;
        private SplitContainer splitContainer1;
        private StemChart _graphAmplitude;
        private LineChart _graphPhase;
        private Label label8;
        private Label _amplitudeLbl;
        private TextBox _amplitudeBox;
        private TextBox _phaseBox;
        private Label _phaseLbl;
        /// <summary>
        /// Phase window offset in degrees, −180..180 as set in InitializeComponent.
        /// </summary>
        private TrackBar _phaseOffsetBar;
        private TabPage _powerEnergyTp;
        private TableLayoutPanel tableLayoutPanel3;
        private Label _powerLbl;
        private SplitContainer splitContainer2;
        private StemChart _graphPower;
        private StemChart _graphEnergy;
        private TextBox _powerBox;
        private TextBox _energyBox;
        private Label _energyLbl;
        private TabPage _campbellDiagramTab;
        private VibrographyCampbellDiagram _campbellDiagram;
        private TabPage _signalInfoTab;
        private Label _averagesInfoLbl;
        private TableLayoutPanel _singleSignalInfoPanel;
        private TextBox _crestFactorBox;
        private TextBox _rmsBox;
        private TextBox _peakToPeakBox;
        private TextBox _peakBox;
        private TextBox _maximumBox;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private TextBox _minimumBox;
        /// <summary>
        /// Red label shown when octave data arrives as all zeros.
        /// </summary>
        private Label _octaveAnalysisReminderLbl;
        private TableLayoutPanel tableLayoutPanel5;
        private VibrographySignalInfoGraph _signalInfoGraph;

        /// <summary>
        /// Sets the default axis choices, builds the designer controls, then creates the pickers,
        /// menu and event wiring. The order matters: the menu reads the axis fields, and the graph
        /// fields must exist before the menu is attached.
        /// </summary>
        public VibrographyGraphsControl()
        {
            // Defaults are a linear amplitude axis, a linear hertz frequency axis and phase in
            // rad/π.
            _selectedAmpliudeAxisType = AmplitudeAxisType.Linear;
            _selectedFrequencyAxisType = FrequencyAxisType.LinearHertz;
            _selectedPhaseAxisType = PhaseAxisType.RadiansSlashPi;
            InitializeComponent();
            // In the designer only the designer-built controls exist. Pickers, graph list and
            // context menu stay null.
            if (FormExtensions.IsInDesignMode())
            {
                return;
            }
            // Text is hidden and dragging is off, so each line moves only when code assigns its
            // Position.
            _amplitudeFreqPicker = new DraggableVAnnotationLine
            {
                ShowText = false,
                IsDraggingEnabled = false
            };
            _phaseFreqPicker = new DraggableVAnnotationLine
            {
                ShowText = false,
                IsDraggingEnabled = false
            };
            _powerFreqPicker = new DraggableVAnnotationLine
            {
                ShowText = false,
                IsDraggingEnabled = false
            };
            _energyFreqPicker = new DraggableVAnnotationLine
            {
                ShowText = false,
                IsDraggingEnabled = false
            };
            _frequencyPickers = new IDraggableAnnotationLine[]
            {
                _amplitudeFreqPicker,
                _phaseFreqPicker,
                _powerFreqPicker,
                _energyFreqPicker
            };
            // The menu starts with its check marks on the axis types assigned above, so those
            // fields must be set first.
            _vibrographyContextMenu = new VibrographyContextMenu(
                _selectedAmpliudeAxisType,
                _selectedPhaseAxisType,
                _selectedFrequencyAxisType);
            // Right-clicking any of the four graphs opens the same menu.
            _graphAmplitude.ContextMenuStrip = _vibrographyContextMenu;
            _graphPhase.ContextMenuStrip = _vibrographyContextMenu;
            _graphPower.ContextMenuStrip = _vibrographyContextMenu;
            _graphEnergy.ContextMenuStrip = _vibrographyContextMenu;
            // Event handlers are wired before _graphs is filled. None of them reads _graphs during
            // construction.
            RegisterUIEvents();

            _graphs = new IChart[]
            {
                _graphAmplitude,
                _graphPhase,
                _graphPower,
                _graphEnergy
            };
            // Titles come from the graph type descriptions, not from the designer, which leaves
            // Title null.
            InitGraphs();
        }

        /// <summary>
        /// Write-only. It forwards the value to the graphs that implement IDataPointSeriesChart, so
        /// a chart lacking that interface ignores it.
        /// </summary>
        public int HighQualityPointCount
        {
            set
            {
                _graphs.OfType<IDataPointSeriesChart>().ForEach(item => item.HighQualityPointCount = value);
            }
        }

        /// <summary>
        /// Write-only. It passes the thickness to each IDataPointSeriesChart graph through
        /// SetLineThickness.
        /// </summary>
        public int LineThickness
        {
            set
            {
                _graphs.OfType<IDataPointSeriesChart>().ForEach(item => item.SetLineThickness(value));
            }
        }

        /// <summary>
        /// Both the decibel floor in ConvertValues and the amplitude stem base on the decibel axis.
        /// It is 0 until assigned. Decibel values of positive data relative to their maximum are at
        /// most 0, so a floor of 0 would clamp every one of them to 0.
        /// </summary>
        public double LowestDecibelValue { get; set; }

        /// <summary>
        /// Write-only. The value is copied to all four graphs.
        /// </summary>
        public int GraphScaleNumberOfDecimalPlaces
        {
            set { _graphs.ForEach(item => item.NumberOfDecimalPlaces = value); }
        }

        /// <summary>
        /// Write-only. The value is copied to all four graphs.
        /// </summary>
        public bool UseSuperExponentialFormat
        {
            set { _graphs.ForEach(item => item.UseSuperExponentialFormat = value); }
        }

        /// <summary>
        /// Write-only. The value is copied to all four graphs.
        /// </summary>
        public bool UseExactNumberOfDecimalPlaces
        {
            set { _graphs.ForEach(item => item.UseExactNumberOfDecimalPlaces = value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public double Frequency
        {
            // Maps the track bar position to hertz as min + step × position. For example, min 0
            // Hz, step 0.5 Hz and position 4 give 2 Hz.
            get { return _frequencyMin + _frequencyStep * _frequencyPicker.Value; }
            // Used by AdjustFrequencyPicker to return the picker to its minimum.
            set
            {
                // Rounds to the nearest step, so 2.3 Hz with min 0 and step 0.5 lands on position
                // 5 (2.5 Hz). A TrackBar rejects a value outside Minimum..Maximum with an
                // ArgumentOutOfRangeException.
                var newPickerValue = (int)System.Math.Round((value - _frequencyMin) / _frequencyStep);
                // Assigning the value the track bar already holds raises no ValueChanged, so the
                // shown values and picker lines are refreshed directly here.
                if (_frequencyPicker.Value == newPickerValue)
                {
                    // In this case FrequencyPickerValueChanged is not raised, since that event
                    // comes only from the track bar's ValueChanged.
                    RefreshShownValues();
                }
                // A changed value fires ValueChanged, which refreshes the boxes and lines and then
                // notifies the host through FrequencyPickerValueChanged.
                _frequencyPicker.Value = newPickerValue;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int FrequencyIndex
        {
            get
            {
                // The stored arrays keep their first, zero-frequency element, which SetDataPoints
                // drops before plotting. Track bar position 0 is therefore the first plotted point
                // but element 1 of the stored arrays.
                return _frequencyPicker.Value + 1;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int ActiveSeriesIndex
        {
            get { return _seriesSelector.SelectedIndex; }
            set
            {
                if (value < _seriesSelector.Items.Count)
                {
                    _seriesSelector.SelectedIndex = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string ActiveSeriesName
        {
            // The text comes from the selected data unit's ToString.
            get { return _seriesSelector.SelectedItem.ToString(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public GraphDataUnitBase SelectedGraphDataUnit
        {
            get { return _seriesSelector.SelectedItem as GraphDataUnitBase; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsAmplitudeAndPhaseDataPresent
        {
            get { return (_amplitudeValues != null) && (_phaseValues != null); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsPowerAndEnergyDataPresent
        {
            get { return (_powerValues != null) && (_energyValues != null); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsPowerAndEnergyDataRequested
        {
            get { return _tabControl.SelectedTab == _powerEnergyTp; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsOctaveAnalysisEnabled
        {
            get { return _selectedFrequencyAxisType == FrequencyAxisType.Octaves; }
        }

        /// <summary>
        /// True while the Campbell diagram tab is selected.
        /// </summary>
        public bool IsCampbellDataRequested
        {
            get { return _tabControl.SelectedTab == _campbellDiagramTab; }
        }
        /// <summary>
        /// True while the signal info tab is selected.
        /// </summary>
        public bool IsSignalInfoDataRequested
        {
            get { return _tabControl.SelectedTab == _signalInfoTab; }
        }

        /// <summary>
        /// Returns the selected series' physical unit text. Axis titles and read-out boxes use it,
        /// and power and energy titles ask for it wrapped.
        /// </summary>
        public string GetSelectedGraphDataQuantityDescription(bool escapeParens)
        {
            // With no selection, callers append an empty unit, so a box reads, for example, "1.2 "
            // with a trailing space.
            if (SelectedGraphDataUnit == null)
            {
                return string.Empty;
            }
            var type = SelectedGraphDataUnit.PhysicalUnit;
            var description = type.GetDescription();
            // The description comes in square brackets; callers add their own, so the brackets are
            // stripped here.
            description = description.TrimStart('[').TrimEnd(']');
            // Parentheses are added for titles that append powers. For example, "m/s" becomes
            // "(m/s)^2/Hz". The Other unit stays unwrapped.
            return !escapeParens || type == GraphPhysicalUnit.NonDimensional
                ? description
                : "(" + description + ")";
        }

        /// <summary>
        /// Appends the unit to the series selector; the new item does not become selected.
        /// </summary>
        public void AddSeriesSelectorItem(GraphDataUnitBase dataUnit)
        {
            _seriesSelector.Items.Add(dataUnit);
        }

        /// <summary>
        /// Resets the control to its no-data state while keeping the axis choices and series list.
        /// </summary>
        public void ClearGraphsAndStoredValues()
        {
            // With these arrays null, IsAmplitudeAndPhaseDataPresent is false. Axis changes from
            // the context menu then only update the axes and do not redraw data.
            _amplitudeValues =
                _frequencyValues =
                _frequencyOctaveValues =
                _phaseValues =
                _powerValues =
                _energyValues = null;
            // The read-out boxes keep their text until the next RefreshShownValues, which then
            // empties them because the arrays are null.
            _graphs.ForEach(item => item.Clear());
            _graphs.ForEach(item => item.InvalidateChart());
        }

        /// <summary>
        /// Replaces one graph's points with the series given and, for linear data, stores the raw
        /// arrays. Octave calls plot against band indexes and refresh the band list. Every call
        /// overwrites the octave reminder's visibility, so the last graph type set decides it. Axes
        /// and picker lines are not touched here; FinalizeGraphs or a menu handler updates them
        /// afterwards.
        /// </summary>
        public void SetDataPoints(VibrographyGraphType graphType, string seriesName, double[] x, double[] y, bool isFromOctaveAnalysis)
        {
            // x and y are paired by index, so a length mismatch is rejected before the graph is
            // cleared.
            if (x.Length != y.Length)
            {
                throw new InvalidOperationException("Add data points failed! X and Y array length is not the same.");
            }
            // Clear removes the picker annotation too, so it is added again after every clear.
            _graphs[(int) graphType].Clear();
            _graphs[(int) graphType].AddChartAnnotation(_frequencyPickers[(int) graphType]);
            // The red reminder shows only for octave data whose every value is zero.
            _octaveAnalysisReminderLbl.Visible = isFromOctaveAnalysis && y.All(item => Math.Abs(item) < double.Epsilon);
            // Linear-frequency data is always stored. While the octave axis is selected, only
            // phase is drawn from it; the other graphs wait for octave data, which comes with
            // isFromOctaveAnalysis set.
            if (!isFromOctaveAnalysis)
            {
                // Stored before any return, so later axis switches can redraw from these values.
                StoreValues(graphType, x, y);
                if ((_selectedFrequencyAxisType == FrequencyAxisType.Octaves) &&
                    (graphType != VibrographyGraphType.PhaseValues))
                {
                    return;
                }
            }
            // Leading zero frequencies are dropped from both arrays, so no point sits at 0 Hz. The
            // y values are skipped by testing x at the same index, which keeps the two arrays the
            // same length. Only the leading run is dropped; a zero later in x stays.
            var yConverted = y.SkipWhile((item, id) => Math.Abs(x[id]) < double.Epsilon).ToArray();
            var xNoZero = x.SkipWhile(item => Math.Abs(item) < double.Epsilon).ToArray();
            // Conversion runs after the zero drop, so the decibel reference is the largest plotted
            // value, not the one at 0 Hz.
            yConverted = ConvertValues(graphType, yConverted);
            if (isFromOctaveAnalysis && graphType != VibrographyGraphType.PhaseValues)
            {
                // Phase never switches to octaves, so its x values must not replace the band list
                // used for labels and picker placement.
                _frequencyOctaveValues = xNoZero;
            }
            // yConverted has the same length as xNoZero, because both skipped the same leading
            // run.
            for (int i = 0; i < xNoZero.Length; i++)
            {
                // Octave bands are plotted at their index 0, 1, 2…. The band frequencies become
                // custom axis labels in the Update…Axis methods.
                double xValue = isFromOctaveAnalysis ? i : xNoZero[i];
                double yValue = yConverted[i];
                ((IDataPointSeriesChart)_graphs[(int)graphType]).AddPoint(seriesName, xValue, yValue);
            }
        }

        /// <summary>
        /// Call after the SetDataPoints calls of a refresh. It rebuilds all four axes from the
        /// current choices, repaints, and turns on zoom and pan.
        /// </summary>
        public void FinalizeGraphs()
        {
            UpdateAmplitudeAxis();
            UpdatePhaseAxis();
            UpdatePowerAxis();
            UpdateEnergyAxis();
            _graphs.ForEach(item => item.TurnOnAntialiasingIfPossible());
            _graphs.ForEach(item => item.InvalidateChart());
            // Interactivity is turned on only here, after the data and axes are complete.
            _graphs.ForEach(item => item.EnableInteractivity(true));
            // The picker lines are placed after the axes are rebuilt, because on an octave axis
            // their positions depend on the new band list.
            UpdatePickerPositions(Frequency);
        }

        /// <summary>
        /// Sets the track bar range from hertz values and moves the picker to pickerMin. The host's
        /// range must not exceed the stored arrays: position p reads element p + 1 in
        /// RefreshShownValues.
        /// </summary>
        public void AdjustFrequencyPicker(bool pickerEnabled,double pickerMin,double pickerMax,double pickerStep)
        {
            // Data export and the frequency picker are enabled together.
            _vibrographyContextMenu.GetMenuItemOrNull(
                VibrographyContextMenuActionType.ExportData).Enabled = pickerEnabled;
            _frequencyPicker.Enabled = pickerEnabled;
            // When the picker is enabled, the box is filled again by the Frequency assignment
            // below. When disabled, it stays empty.
            _frequencyBox.Text = String.Empty;
            // Min and step are stored even when the picker is disabled, so Frequency then combines
            // the new values with the track bar's old position.
            _frequencyMin = pickerMin;
            _frequencyStep = pickerStep;
            if (pickerEnabled)
            {
                _frequencyPicker.Minimum = 0;
                // Maximum is the number of steps across the range. 0..100 Hz in 0.5 Hz steps gives
                // 200.
                _frequencyPicker.Maximum = (int) Math.Round((pickerMax - pickerMin)/pickerStep);
                // Goes through the Frequency setter, so the boxes refresh even when the track bar
                // is already at 0.
                Frequency = pickerMin;
            }
        }

        /// <summary>
        /// Empties the six statistic boxes and hides the averages note.
        /// </summary>
        public void ClearSignalInfo()
        {
            _minimumBox.Text = String.Empty;
            _maximumBox.Text = String.Empty;
            _peakBox.Text = String.Empty;
            _peakToPeakBox.Text = String.Empty;
            _rmsBox.Text = String.Empty;
            _crestFactorBox.Text = String.Empty;
            _averagesInfoLbl.Visible = false;
        }

        /// <summary>
        /// Fills the single-signal table. Every value except the crest factor gets the selected
        /// series' unit without brackets; the crest factor is shown as a bare number.
        /// </summary>
        public void DisplaySignalInfo(double min,double max, double peak, double peakToPeak, double rms, double crestFactor, bool areAverages)
        {
            var yAxisUnit = GetSelectedGraphDataQuantityDescription(false);

            _minimumBox.Text = min.ToStringInUI() + " " + yAxisUnit;
            _maximumBox.Text = max.ToStringInUI() + " " + yAxisUnit;
            _peakBox.Text = peak.ToStringInUI() + " " + yAxisUnit;
            _peakToPeakBox.Text = peakToPeak.ToStringInUI() + " " + yAxisUnit;
            _rmsBox.Text = rms.ToStringInUI() + " " + yAxisUnit;
            _crestFactorBox.Text = crestFactor.ToStringInUI();
            // The note shows only when the host says the values are averages.
            _averagesInfoLbl.Visible = areAverages;
        }

        /// <summary>
        /// Reads the frequency once and uses it for the frequency box and for the line positions,
        /// so both agree even on an octave axis.
        /// </summary>
        public void RefreshShownValues()
        {
            var frequency = Frequency;
            var yAxisUnit = GetSelectedGraphDataQuantityDescription(false);
            _frequencyBox.Text = frequency.ToStringInUI() + " Hz";
            // Each box stays empty until its data is stored. A value is read only when its array
            // is present.
            _amplitudeBox.Text = (_amplitudeValues != null) ? 
                _amplitudeValues[FrequencyIndex].ToStringInUI() + " " + yAxisUnit : String.Empty;
            // The boxes read the raw stored arrays. Phase is therefore always in rad/π whatever
            // the phase axis or offset, and amplitude stays linear even on a decibel axis.
            _phaseBox.Text = (_phaseValues != null) ? 
                _phaseValues[FrequencyIndex].ToStringInUI() + " rad/π" : String.Empty;
            // Power and energy boxes carry no unit.
            _powerBox.Text = (_powerValues != null) ? 
                _powerValues[FrequencyIndex].ToStringInUI() : String.Empty;
            _energyBox.Text = (_energyValues != null) ?
                _energyValues[FrequencyIndex].ToStringInUI() : String.Empty;
            // Also repaints all four graphs.
            UpdatePickerPositions(frequency);
        }

        /// <summary>
        /// Enabled or disables subset related sweep data
        /// </summary>
        /// <param name="enabled">True to enable subset related sweep data, false otherwise</param>
        public void SubsetAnalysisEnabled(bool enabled)
        {
            // Enabled adds the Campbell tab and switches the signal tab to its multi-signal graph;
            // disabled removes the tab and restores the single-signal table.
            if (enabled)
            {
                _tabControl.ShowTabPageByName(_campbellDiagramTab.Name);
                // If the signal info tab is already showing, the graph is filled right away,
                // because no tab change will prompt it.
                if (_tabControl.SelectedTab == _signalInfoTab)
                {
                    _signalInfoGraph.ShowSignalData();
                }
            }
            else
            {
                // Hiding the tab removes it from the tab control by name.
                _tabControl.HideTabPageByName(_campbellDiagramTab.Name);
            }
            // The multi-signal graph and the single-signal table take turns. Exactly one is
            // visible at a time.
            _signalInfoGraph.Visible = enabled;
            _singleSignalInfoPanel.Visible = !enabled;
        }

        #region Private methods

        /// <summary>
        /// Stores the values as actual data.
        /// </summary>
        /// <param name="graphType">Type of the graph.</param>
        /// <param name="xValues">The x values frequency.</param>
        /// <param name="yValues">The y values.</param>
        /// <exception cref="System.InvalidOperationException">VibrographyGraphsControl - VibrographyGraphType</exception>
        private void StoreValues(VibrographyGraphType graphType, double[] xValues, double[] yValues)
        {
            // One frequency array is shared by all four graph types; the last stored x values win.
            _frequencyValues = xValues;
            // The switch relies on the same enum that indexes _graphs and _frequencyPickers.
            switch (graphType)
            {
                case VibrographyGraphType.AmplitudeValues:
                    _amplitudeValues = yValues;
                    break;
                case VibrographyGraphType.PhaseValues:
                    _phaseValues = yValues;
                    break;
                case VibrographyGraphType.PowerValues:
                    _powerValues = yValues;
                    break;
                case VibrographyGraphType.EnergyValues:
                    _energyValues = yValues;
                    break;
                default:
                    // Only the four graph types map to stored arrays; any other value throws.
                    throw new InvalidOperationException("VibrographyGraphsControl - VibrographyGraphType");
            }
        }

        /// <summary>
        /// Converts the values as to be shown in a graph according to selected axis type.
        /// </summary>
        /// <param name="graphType">Type of the graph.</param>
        /// <param name="values">The values.</param>
        /// <returns>For amplitude graphs<see cref="AmplitudeAxisType"/> - for phase graphs <see cref="PhaseAxisType"/>.</returns>
        private double[] ConvertValues(VibrographyGraphType graphType, double[] values)
        {
            if ((graphType == VibrographyGraphType.AmplitudeValues) &&
                (_selectedAmpliudeAxisType == AmplitudeAxisType.Decibels))
            {
                // Decibels are relative to the largest value, so the maximum shows as 0 dB. With
                // max 4, a value of 0.04 gives 10·log10(0.01) = −20 dB. Zero gives negative
                // infinity and is lifted to LowestDecibelValue, which is also the floor for
                // anything below it. An empty array makes Max throw.
                var refValue = values.Max();
                return values.Select(item => Math.Max((10*Math.Log10(item/refValue)), LowestDecibelValue)).ToArray();
            }
            if (graphType == VibrographyGraphType.PhaseValues)
            {
                // With no offset and the rad/π axis, the input array is returned as is.
                if ((_phaseOffsetBar.Value != 0) || (_selectedPhaseAxisType != PhaseAxisType.RadiansSlashPi))
                {
                    // Works on a copy so the array passed in is left unchanged.
                    var retArray = values.Select(item => item).ToArray();
                    if (_phaseOffsetBar.Value != 0)
                    {
                        // The offset bar holds degrees (−180..180); dividing by 180 puts it in the
                        // same rad/π units as the data. An offset of 90 gives 0.5.
                        double offsetRad = ((double)_phaseOffsetBar.Value)/180;
                        for (int i = 0; i < retArray.Length; i++)
                        {
                            // Moves each value by one full turn (2 in rad/π) into the window −1 +
                            // offset .. 1 + offset. With offset 0.5, −0.8 lies below −0.5 and
                            // becomes 1.2. Only one turn is applied, so input is expected within
                            // −1..1.
                            if (retArray[i] > 1 + offsetRad)
                            {
                                retArray[i] -= 2;
                            }
                            else if (retArray[i] < -1 + offsetRad)
                            {
                                retArray[i] += 2;
                            }
                        }
                    }
                    // Degrees are applied after wrapping, so wrapping always works in rad/π. With
                    // offset 90, −0.8 wraps to 1.2 and then reads 216°.
                    if (_selectedPhaseAxisType == PhaseAxisType.Degrees)
                    {
                        for (int i = 0; i < retArray.Length; i++)
                        {
                            // rad/π to degrees: 0.5 becomes 90.
                            retArray[i] *= 180;
                        }
                    }
                    // Returns the adjusted copy. The caller plots it but never stores it.
                    return retArray;
                }
            }
            return values;
        }

        /// <summary>
        /// Wires the track bar, graph clicks and focus, the Campbell export button, series
        /// selector, tab changes, menu clicks and the phase offset bar. It runs once from the
        /// constructor.
        /// </summary>
        private void RegisterUIEvents()
        {
            _frequencyPicker.ValueChanged += FrequencyPicker_ValueChanged;
            // All four graphs share one click handler and one focus handler; the handlers tell the
            // graphs apart by sender.
            _graphAmplitude.SeriesPointClicked += SeriesPointClick;
            _graphAmplitude.Enter += Graph_Enter;
            _graphPhase.SeriesPointClicked += SeriesPointClick;
            _graphPhase.Enter += Graph_Enter;
            _graphPower.SeriesPointClicked += SeriesPointClick;
            _graphPower.Enter += Graph_Enter;
            _graphEnergy.SeriesPointClicked += SeriesPointClick;
            _graphEnergy.Enter += Graph_Enter;
            // The Campbell diagram's own export button is forwarded to the host as
            // SubsetSweepExportRequested.
            _campbellDiagram.ExportSubsetSweepsBtn.Click += ExportSubsetSweepsBtn_Click;

            _seriesSelector.SelectedValueChanged += SeriesSelector_SelectedValueChanged;
            _tabControl.SelectedIndexChanged += TabControl_SelectedIndexChanged;
            // Axis and action items from every graph's menu arrive here.
            _vibrographyContextMenu.ItemClicked += ContextMenu_ItemClicked;
            // Changing the offset redraws phase from the stored values, so wrapping always starts
            // from the unshifted data.
            _phaseOffsetBar.ValueChanged += (s, e) =>
              {
                  // The tooltip shows the current offset in degrees.
                  _toolTip.SetToolTip(_phaseOffsetBar, _phaseOffsetBar.Value.ToString());
                  // The axis window is moved first, so it matches the wrapping that SetDataPoints
                  // applies next.
                  UpdatePhaseAxis();
                  if (IsAmplitudeAndPhaseDataPresent)
                  {
                      // Redraws only the active series, so a series must be selected.
                      SetDataPoints(VibrographyGraphType.PhaseValues, ActiveSeriesName, _frequencyValues, _phaseValues, false);
                      _graphPhase.InvalidateChart();
                  }
              };
        }

        /// <summary>
        /// Titles come from the descriptions of the four graph types.
        /// </summary>
        private void InitGraphs()
        {
            _graphAmplitude.Title = VibrographyGraphType.AmplitudeValues.GetDescription();
            _graphPhase.Title = VibrographyGraphType.PhaseValues.GetDescription();
            _graphPower.Title = VibrographyGraphType.PowerValues.GetDescription();
            _graphEnergy.Title = VibrographyGraphType.EnergyValues.GetDescription();
        }

        /// <summary>
        /// Sets the amplitude titles, stem base and axis types from the current amplitude and
        /// frequency choices. The frequency title stays hertz even when the axis shows octave
        /// bands.
        /// </summary>
        private void UpdateAmplitudeAxis()
        {
            var isDecibelsAxis = _selectedAmpliudeAxisType == AmplitudeAxisType.Decibels;
            var isLogAxis = _selectedAmpliudeAxisType == AmplitudeAxisType.Logarithmic;
            string units;
            // Linear shows the unit, logarithmic wraps it in log(), and any other choice
            // (decibels) shows the axis type's own description.
            switch (_selectedAmpliudeAxisType)
            {
                case AmplitudeAxisType.Linear:
                    units = GetSelectedGraphDataQuantityDescription(false);
                    break;
                case AmplitudeAxisType.Logarithmic:
                    units = "log(" + GetSelectedGraphDataQuantityDescription(false) + ")";
                    break;
                default:
                    units = _selectedAmpliudeAxisType.GetDescription();
                    break;
            }
            var xAxisTitle = UiStrings.frequencyStr +" [Hz]";
            var yAxisTitle = UiStrings.amplitudeStr + " [" + units + "]";
            // Stems are drawn from this base. In decibels it is the dB floor. On a log axis it is
            // LogGraphBaseValue, because zero cannot be placed on a log axis.
            _graphAmplitude.BaseValue = isDecibelsAxis ? LowestDecibelValue : isLogAxis ? LogGraphBaseValue : 0;
            // A category axis spaces octave bands evenly by index, which matches the 0, 1, 2… x
            // values SetDataPoints uses for octave data.
            _graphAmplitude.SetAxisXType(IsOctaveAnalysisEnabled ? AxisType.Category : AxisType.Linear);
            // Before any octave data has arrived, the category axis gets no custom labels.
            if (IsOctaveAnalysisEnabled && _frequencyOctaveValues != null)
            {
                _graphAmplitude.AddAxisXCustomLabels(_frequencyOctaveValues.Select(item => item.ToStringInUI()).ToArray());
            }
            // Decibel values are already logarithmic, so only the logarithmic choice uses a log
            // axis.
            _graphAmplitude.SetAxisYType(isLogAxis ? AxisType.Logarithmic : AxisType.Linear);
            _graphAmplitude.SetAxisTitles(xAxisTitle, yAxisTitle);
        }

        /// <summary>
        /// Sets the phase titles and a fixed y range one full turn wide, shifted by the offset bar.
        /// The phase x axis is never switched to categories.
        /// </summary>
        private void UpdatePhaseAxis()
        {
            var isDegreesAxis = _selectedPhaseAxisType == PhaseAxisType.Degrees;
            var xAxisTitle = UiStrings.frequencyStr + " [Hz]";
            var yAxisTitle = UiStrings.phaseStr + " [" + _selectedPhaseAxisType.GetDescription() + "]";
            _graphPhase.SetAxisTitles(xAxisTitle, yAxisTitle);
            // The axis range follows the same window as the wrapping in ConvertValues. An offset
            // of 90 gives −90..270 in degrees or −0.5..1.5 in rad/π.
            _graphPhase.AxisY.Minimum = isDegreesAxis ? -180 + _phaseOffsetBar.Value : -1 + _phaseOffsetBar.Value / 180.0;
            _graphPhase.AxisY.Maximum = isDegreesAxis ? 180 + _phaseOffsetBar.Value : 1 + _phaseOffsetBar.Value / 180.0;
            // In rad/π the range of 2 holds two major steps. In degrees the range of 360 holds
            // four steps of 90.
            _graphPhase.AxisY.MajorStep = isDegreesAxis ? 90 : 1;
            _graphPhase.AxisY.MinorStep = isDegreesAxis ? 22.5 : 0.2;            
        }

        /// <summary>
        /// Power is titled as unit squared per hertz, with the unit in parentheses, for example
        /// "(m/s)^2/Hz". Its y axis type never changes.
        /// </summary>
        private void UpdatePowerAxis()
        {
            var units = GetSelectedGraphDataQuantityDescription(true);
            var xAxisTitle = UiStrings.frequencyStr + " [Hz]";
            var yAxisTitle = UiStrings.powerStr + " [" + units + "^2/Hz]";
            _graphPower.SetAxisTitles(xAxisTitle, yAxisTitle);
            _graphPower.SetAxisXType(IsOctaveAnalysisEnabled ? AxisType.Category : AxisType.Linear);
            if (IsOctaveAnalysisEnabled && _frequencyOctaveValues != null)
            {
                _graphPower.AddAxisXCustomLabels(_frequencyOctaveValues.Select(item => item.ToStringInUI()).ToArray());
            }
        }

        /// <summary>
        /// Energy uses unit squared per hertz squared, and it follows the same octave labelling as
        /// power.
        /// </summary>
        private void UpdateEnergyAxis()
        {
            var units = GetSelectedGraphDataQuantityDescription(true);
            var xAxisTitle = UiStrings.frequencyStr + " [Hz]";
            var yAxisTitle = UiStrings.energyStr + " [" + units + "^2/Hz^2]";
            _graphEnergy.SetAxisTitles(xAxisTitle, yAxisTitle);
            _graphEnergy.SetAxisXType(IsOctaveAnalysisEnabled ? AxisType.Category : AxisType.Linear);
            if (IsOctaveAnalysisEnabled && _frequencyOctaveValues != null)
            {
                _graphEnergy.AddAxisXCustomLabels(_frequencyOctaveValues.Select(item => item.ToStringInUI()).ToArray());
            }
        }

        /// <summary>
        /// Moves all four picker lines to the given frequency and repaints every graph.
        /// </summary>
        private void UpdatePickerPositions(double frequency)
        {
            // On an octave axis, amplitude, power and energy are plotted against band index, so
            // their lines need the band index. Phase always keeps a hertz axis and gets the raw
            // frequency.
            var pickerFrequency = GetPickerFrequnecy(frequency);
            _amplitudeFreqPicker.Position = pickerFrequency;
            _phaseFreqPicker.Position = frequency;
            // Power and energy lines move only once their data is loaded, which happens the first
            // time their tab is shown.
            if (_powerValues != null)
            {
                _powerFreqPicker.Position = pickerFrequency;
            }
            if (_energyValues != null)
            {
                _energyFreqPicker.Position = pickerFrequency;
            }
            _graphs.ForEach(item => item.InvalidateChart());
        }

        /// <summary>
        /// In octave mode, returns the index of the band nearest to the frequency. The split
        /// between two bands is the arithmetic midpoint of their centre frequencies. With bands
        /// 31.5, 63 and 125 Hz, 50 Hz lies above the first midpoint (47.25) and below the second
        /// (94), giving index 1.
        /// </summary>
        private double GetPickerFrequnecy(double frequency)
        {
            double retVal = frequency;
            if (IsOctaveAnalysisEnabled && _frequencyOctaveValues != null)
            {
                // Frequencies above the last midpoint fall to the last band: 200 Hz with the bands
                // above gives 2. A single band gives 0 because the loop does not run, and an empty
                // list gives −1.
                retVal = _frequencyOctaveValues.Length - 1;
                for (int i = 0; i < _frequencyOctaveValues.Length - 1; i++)
                {
                    var curFreq = _frequencyOctaveValues[i];
                    var nextFreq = _frequencyOctaveValues[i + 1];
                    var middleFreq = curFreq + (((nextFreq - curFreq) / 2));
                    // A frequency exactly on a midpoint goes to the lower band, because the test
                    // is <=.
                    if (frequency <= middleFreq)
                    {
                        retVal = i;
                        break;
                    }
                }
            }
            return retVal;
        }
        #endregion Private methods

        #region UI event handlers

        /// <summary>
        /// Runs on every position change, from a drag, a graph click or the Frequency setter, and
        /// then notifies the host.
        /// </summary>
        private void FrequencyPicker_ValueChanged(object sender, EventArgs e)
        {
            RefreshShownValues();
            FrequencyPickerValueChanged.SafeInvoke(this);
        }

        /// <summary>
        /// Moves the track bar to a clicked point, which in turn refreshes the boxes and lines
        /// through ValueChanged.
        /// </summary>
        private void SeriesPointClick(object sender, SeriesPointClickedEventArgs e)
        {
            // A sender that is not a Chart gives null, which on an octave axis is treated as a
            // non-phase graph and ignored.
            var graph = sender as Chart;
            // On an octave axis, a point index from the amplitude, power or energy graph is a band
            // number, not a frequency step. Only clicks on the phase graph may move the picker.
            if ((_selectedFrequencyAxisType == FrequencyAxisType.Octaves) && (graph != _graphPhase))
            {
                return;
            }
            // The plotted point index equals the track bar position, because plotting drops the
            // same leading element that FrequencyIndex adds back.
            _frequencyPicker.Value = e.PointIndex;
        }

        /// <summary>
        /// Enter fires when a graph gains focus, which sets the target for copy and save.
        /// </summary>
        private void Graph_Enter(object sender, EventArgs e)
        {
            _activeGraph = (IChart)sender;
        }

        /// <summary>
        /// Forwards the Campbell export button to the host.
        /// </summary>
        private void ExportSubsetSweepsBtn_Click(object sender, EventArgs e)
        {
            SubsetSweepExportRequested.SafeInvoke(this);
        }

        /// <summary>
        /// Tells the host the series changed; the host is expected to load and plot the new series.
        /// </summary>
        private void SeriesSelector_SelectedValueChanged(object sender, EventArgs e)
        {
            SeriesIndexSelectionChanged.SafeInvoke(this);
        }

        /// <summary>
        /// Updates menu availability for the new tab and asks the host for data the tab needs.
        /// </summary>
        private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Amplitude and phase axis submenus are usable only while their tab is shown.
            _vibrographyContextMenu.GetMenuItemOrNull(VibrographyContextMenuSubmenuType.AmplitudeAxis).Enabled = 
                (_tabControl.SelectedTab == tabPage2);
            _vibrographyContextMenu.GetMenuItemOrNull(VibrographyContextMenuSubmenuType.PhaseAxis).Enabled =
                (_tabControl.SelectedTab == tabPage2);
            // Power and energy are requested only when their tab opens, amplitude and phase data
            // exist, and power and energy are not loaded yet.
            if (IsPowerAndEnergyDataRequested && IsAmplitudeAndPhaseDataPresent && !IsPowerAndEnergyDataPresent)
            {
                PowerAndEnergyDataRequested.SafeInvoke(this);
            }
            // Unlike power and energy, Campbell and signal info data are requested on every visit
            // to their tab.
            if (_tabControl.SelectedTab == _campbellDiagramTab)
            {
                CampbellDiagramDataRequested.SafeInvoke(this);
            }
            if (_tabControl.SelectedTab == _signalInfoTab)
            {
                SignalInfoDataRequested.SafeInvoke(this);
            }
        }

        /// <summary>
        /// Dispatches on the type of the clicked item's Tag: amplitude, phase or frequency axis
        /// choice, an action, or a submenu header.
        /// </summary>
        private void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Clicked items that are not ToolStripMenuItem are ignored.
            var menuItem = e.ClickedItem as ToolStripMenuItem;
            if (menuItem != null)
            {
                if (menuItem.Tag is AmplitudeAxisType)
                {
                    _selectedAmpliudeAxisType = (AmplitudeAxisType) menuItem.Tag;
                    _vibrographyContextMenu.ExclusiveSetMenuItemsChecked(_selectedAmpliudeAxisType, true);
                    // Without stored data only the axis titles and type change.
                    if (IsAmplitudeAndPhaseDataPresent)
                    {
                        // Switching the amplitude axis while octaves are shown needs fresh octave
                        // data, since stored values are linear-frequency only.
                        if (IsOctaveAnalysisEnabled)
                        {
                            OctaveAnalysisDataRequested.SafeInvoke(this);
                        }
                        else
                        {
                            // Passing the stored arrays back with false stores them again
                            // unchanged and redraws with the new decibel setting.
                            SetDataPoints(VibrographyGraphType.AmplitudeValues, ActiveSeriesName, _frequencyValues,
                                _amplitudeValues, false);
                        }
                    }
                    UpdateAmplitudeAxis();
                    _graphAmplitude.InvalidateChart();
                }
                else if (menuItem.Tag is PhaseAxisType)
                {
                    // Phase needs no octave data, because it always redraws from stored hertz
                    // values.
                    _selectedPhaseAxisType = (PhaseAxisType) menuItem.Tag;
                    _vibrographyContextMenu.ExclusiveSetMenuItemsChecked(_selectedPhaseAxisType, true); 
                    if (IsAmplitudeAndPhaseDataPresent)
                    {
                        SetDataPoints(VibrographyGraphType.PhaseValues, ActiveSeriesName, _frequencyValues,
                            _phaseValues, false);
                    }
                    UpdatePhaseAxis();
                    _graphPhase.InvalidateChart();
                }
                else if (menuItem.Tag is FrequencyAxisType)
                {
                    _selectedFrequencyAxisType = (FrequencyAxisType) menuItem.Tag;
                    _vibrographyContextMenu.ExclusiveSetMenuItemsChecked(_selectedFrequencyAxisType, true);
                    if (IsAmplitudeAndPhaseDataPresent)
                    {
                        if (IsOctaveAnalysisEnabled)
                        {
                            // The octave data comes later through SetDataPoints with
                            // isFromOctaveAnalysis set. The axes below are rebuilt now with the
                            // previous band list.
                            OctaveAnalysisDataRequested.SafeInvoke(this);
                        }
                        else
                        {
                            // Leaving octaves restores the linear plots from stored data, so the
                            // all-zero octave reminder no longer applies.
                            _octaveAnalysisReminderLbl.Visible = false;
                            SetDataPoints(VibrographyGraphType.AmplitudeValues, ActiveSeriesName, _frequencyValues,
                                _amplitudeValues, false);
                            // Power and energy are redrawn only if they were loaded; otherwise
                            // their tab requests them on its next visit.
                            if (IsPowerAndEnergyDataPresent)
                            {
                                SetDataPoints(VibrographyGraphType.PowerValues, ActiveSeriesName, _frequencyValues,
                               _powerValues, false);
                                SetDataPoints(VibrographyGraphType.EnergyValues, ActiveSeriesName, _frequencyValues,
                                   _energyValues, false);
                            }
                        }
                    }
                    // These run even when no data is present, so the axes match the new choice.
                    UpdateAmplitudeAxis();
                    UpdatePowerAxis();
                    UpdateEnergyAxis();
                    // FinalizeGraphs repeats the axis updates above and also re-places the picker
                    // lines for the new axis.
                    FinalizeGraphs();
                }
                else if (menuItem.Tag is VibrographyContextMenuActionType)
                {
                    switch ((VibrographyContextMenuActionType)menuItem.Tag)
                    {
                        case VibrographyContextMenuActionType.ShowMarkers:
                            // Markers toggle; the item's own check state is the setting applied to
                            // every graph.
                            menuItem.Checked = !menuItem.Checked;
                            // Only IDataPointSeriesChart graphs can show markers.
                            _graphs.OfType<IDataPointSeriesChart>()
                                .ForEach(item => item.SetMarkersVisibility(menuItem.Checked));
                            _graphs.OfType<IDataPointSeriesChart>().ForEach(item => item.InvalidateChart());
                            break;
                        case VibrographyContextMenuActionType.CopyGraphToClipboard:
                            // _activeGraph is set only when a graph receives focus.
                            _activeGraph.CopyToClipboard();
                            break;
                        case VibrographyContextMenuActionType.SaveGraphAs:
                            // The menu is closed before the modal dialog opens, so it does not
                            // stay over the dialog.
                            _vibrographyContextMenu.Close();
                            // The file name comes from the dialog set up in InitializeComponent.
                            if (_saveChartAsFile.ShowDialog() == DialogResult.OK)
                            {
                                _activeGraph.SaveToFile(_saveChartAsFile.FileName);
                            }
                            break;
                        case VibrographyContextMenuActionType.ExportData:
                            _vibrographyContextMenu.Close();
                            // The host performs the export; the menu only signals the request.
                            DataExportRequested.SafeInvoke(this);
                            break;
                        default:
                            // Any other action value throws.
                            throw new InvalidOperationException("actionType");
                    }
                }
                else if (!(menuItem.Tag is VibrographyContextMenuSubmenuType))
                {
                    throw new InvalidEnumArgumentException("Unknown menu type.");
                }
            }
        }

        #endregion

        /// <summary>
        /// Raised when the series selector's value changes.
        /// </summary>
        public event EventHandler SeriesIndexSelectionChanged;
        /// <summary>
        /// Raised after each track bar position change, once the boxes and lines are updated.
        /// </summary>
        public event EventHandler FrequencyPickerValueChanged;
        /// <summary>
        /// Raised once per load, when the power and energy tab opens with amplitude and phase
        /// present but power and energy missing.
        /// </summary>
        public event EventHandler PowerAndEnergyDataRequested;
        /// <summary>
        /// Raised when an amplitude or frequency axis change needs octave data while stored data
        /// exists.
        /// </summary>
        public event EventHandler OctaveAnalysisDataRequested;
        /// <summary>
        /// Raised each time the Campbell diagram tab is selected.
        /// </summary>
        public event EventHandler CampbellDiagramDataRequested;
        /// <summary>
        /// Raised each time the signal info tab is selected.
        /// </summary>
        public event EventHandler SignalInfoDataRequested;
        /// <summary>
        /// Raised from the context menu's export item, which is enabled together with the frequency
        /// picker.
        /// </summary>
        public event EventHandler DataExportRequested;
        /// <summary>
        /// Raised by the Campbell diagram's export button.
        /// </summary>
        public event EventHandler SubsetSweepExportRequested;

        /// <summary>
        /// Disposes the component container, which holds the tooltip, then lets the base class
        /// dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the designer layout: a top row with the frequency picker, its box and the series
        /// selector; four tabs for the graphs, the Campbell diagram and signal info; and the octave
        /// reminder label. The frequency track bar starts at 0..100 until AdjustFrequencyPicker
        /// runs, and each graph title starts null until InitGraphs sets it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VibrographyGraphsControl));
            this.label1 = new System.Windows.Forms.Label();
            this._frequencyLbl = new System.Windows.Forms.Label();
            this._frequencyPicker = new System.Windows.Forms.TrackBar();
            this._frequencyBox = new System.Windows.Forms.TextBox();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._phaseOffsetBar = new System.Windows.Forms.TrackBar();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._seriesSelector = new AdjustableComboBox();
            this._saveChartAsFile = new System.Windows.Forms.SaveFileDialog();
            this._tabControl = new EnhancedTabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._graphAmplitude = new EvraRen.UI.Charts.StemChart();
            this._graphPhase = new EvraRen.UI.Charts.LineChart();
            this.label8 = new System.Windows.Forms.Label();
            this._amplitudeLbl = new System.Windows.Forms.Label();
            this._amplitudeBox = new System.Windows.Forms.TextBox();
            this._phaseBox = new System.Windows.Forms.TextBox();
            this._phaseLbl = new System.Windows.Forms.Label();
            this._powerEnergyTp = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._powerLbl = new System.Windows.Forms.Label();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this._graphPower = new EvraRen.UI.Charts.StemChart();
            this._graphEnergy = new EvraRen.UI.Charts.StemChart();
            this._powerBox = new System.Windows.Forms.TextBox();
            this._energyBox = new System.Windows.Forms.TextBox();
            this._energyLbl = new System.Windows.Forms.Label();
            this._campbellDiagramTab = new System.Windows.Forms.TabPage();
            this._signalInfoTab = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this._averagesInfoLbl = new System.Windows.Forms.Label();
            this._singleSignalInfoPanel = new System.Windows.Forms.TableLayoutPanel();
            this._crestFactorBox = new System.Windows.Forms.TextBox();
            this._rmsBox = new System.Windows.Forms.TextBox();
            this._peakToPeakBox = new System.Windows.Forms.TextBox();
            this._peakBox = new System.Windows.Forms.TextBox();
            this._maximumBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this._minimumBox = new System.Windows.Forms.TextBox();
            this._octaveAnalysisReminderLbl = new System.Windows.Forms.Label();
            this._campbellDiagram = new EvraRen.UI.Panels.VibrographyCampbellDiagram();
            this._signalInfoGraph = new EvraRen.UI.Panels.VibrographySignalInfoGraph();
            ((System.ComponentModel.ISupportInitialize)(this._frequencyPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._phaseOffsetBar)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this._tabControl.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this._powerEnergyTp.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this._campbellDiagramTab.SuspendLayout();
            this._signalInfoTab.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this._singleSignalInfoPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _frequencyLbl
            // 
            resources.ApplyResources(this._frequencyLbl, "_frequencyLbl");
            this._frequencyLbl.Name = "_frequencyLbl";
            // 
            // _frequencyPicker
            // 
            resources.ApplyResources(this._frequencyPicker, "_frequencyPicker");
            this._frequencyPicker.LargeChange = 10;
            this._frequencyPicker.Maximum = 100;
            this._frequencyPicker.Name = "_frequencyPicker";
            this._frequencyPicker.TickFrequency = 10;
            this._frequencyPicker.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // _frequencyBox
            // 
            resources.ApplyResources(this._frequencyBox, "_frequencyBox");
            this._frequencyBox.Name = "_frequencyBox";
            this._frequencyBox.ReadOnly = true;
            // 
            // _phaseOffsetBar
            // 
            resources.ApplyResources(this._phaseOffsetBar, "_phaseOffsetBar");
            this._phaseOffsetBar.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this._phaseOffsetBar.Maximum = 180;
            this._phaseOffsetBar.Minimum = -180;
            this._phaseOffsetBar.Name = "_phaseOffsetBar";
            this._phaseOffsetBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this._toolTip.SetToolTip(this._phaseOffsetBar, resources.GetString("_phaseOffsetBar.ToolTip"));
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._frequencyLbl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._frequencyPicker, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._seriesSelector, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this._frequencyBox, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 3, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _seriesSelector
            // 
            resources.ApplyResources(this._seriesSelector, "_seriesSelector");
            this._seriesSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._seriesSelector.FormattingEnabled = true;
            this._seriesSelector.Name = "_seriesSelector";
            // 
            // _tabControl
            // 
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Controls.Add(this.tabPage2);
            this._tabControl.Controls.Add(this._powerEnergyTp);
            this._tabControl.Controls.Add(this._campbellDiagramTab);
            this._tabControl.Controls.Add(this._signalInfoTab);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label8, 4, 1);
            this.tableLayoutPanel2.Controls.Add(this._amplitudeLbl, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._amplitudeBox, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this._phaseBox, 3, 1);
            this.tableLayoutPanel2.Controls.Add(this._phaseLbl, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this._phaseOffsetBar, 5, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.Gray;
            this.tableLayoutPanel2.SetColumnSpan(this.splitContainer1, 6);
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._graphAmplitude);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._graphPhase);
            // 
            // _graphAmplitude
            // 
            this._graphAmplitude.BaseValue = 0D;
            resources.ApplyResources(this._graphAmplitude, "_graphAmplitude");
            this._graphAmplitude.HighQualityPointCount = 0;
            this._graphAmplitude.IsEnabledHPan = true;
            this._graphAmplitude.IsEnabledHZoom = true;
            this._graphAmplitude.IsEnabledVPan = false;
            this._graphAmplitude.IsEnabledVZoom = false;
            this._graphAmplitude.Name = "_graphAmplitude";
            this._graphAmplitude.NumberOfDecimalPlaces = 4;
            this._graphAmplitude.Title = null;
            this._graphAmplitude.UseExactNumberOfDecimalPlaces = false;
            this._graphAmplitude.UseSuperExponentialFormat = false;
            // 
            // _graphPhase
            // 
            resources.ApplyResources(this._graphPhase, "_graphPhase");
            this._graphPhase.HighlightedSymbolSize = 5D;
            this._graphPhase.HighQualityPointCount = 0;
            this._graphPhase.IsEnabledHPan = true;
            this._graphPhase.IsEnabledHZoom = true;
            this._graphPhase.IsEnabledVPan = false;
            this._graphPhase.IsEnabledVZoom = false;
            this._graphPhase.Name = "_graphPhase";
            this._graphPhase.NumberOfDecimalPlaces = 4;
            this._graphPhase.Title = null;
            this._graphPhase.UseExactNumberOfDecimalPlaces = false;
            this._graphPhase.UseSuperExponentialFormat = false;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // _amplitudeLbl
            // 
            resources.ApplyResources(this._amplitudeLbl, "_amplitudeLbl");
            this._amplitudeLbl.Name = "_amplitudeLbl";
            // 
            // _amplitudeBox
            // 
            resources.ApplyResources(this._amplitudeBox, "_amplitudeBox");
            this._amplitudeBox.Name = "_amplitudeBox";
            this._amplitudeBox.ReadOnly = true;
            // 
            // _phaseBox
            // 
            resources.ApplyResources(this._phaseBox, "_phaseBox");
            this._phaseBox.Name = "_phaseBox";
            this._phaseBox.ReadOnly = true;
            // 
            // _phaseLbl
            // 
            resources.ApplyResources(this._phaseLbl, "_phaseLbl");
            this._phaseLbl.Name = "_phaseLbl";
            // 
            // _powerEnergyTp
            // 
            this._powerEnergyTp.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this._powerEnergyTp, "_powerEnergyTp");
            this._powerEnergyTp.Name = "_powerEnergyTp";
            this._powerEnergyTp.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._powerLbl, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.splitContainer2, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._powerBox, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this._energyBox, 3, 1);
            this.tableLayoutPanel3.Controls.Add(this._energyLbl, 2, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _powerLbl
            // 
            resources.ApplyResources(this._powerLbl, "_powerLbl");
            this._powerLbl.Name = "_powerLbl";
            // 
            // splitContainer2
            // 
            this.splitContainer2.BackColor = System.Drawing.Color.Gray;
            this.tableLayoutPanel3.SetColumnSpan(this.splitContainer2, 4);
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this._graphPower);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this._graphEnergy);
            // 
            // _graphPower
            // 
            this._graphPower.BaseValue = 0D;
            resources.ApplyResources(this._graphPower, "_graphPower");
            this._graphPower.HighQualityPointCount = 0;
            this._graphPower.IsEnabledHPan = true;
            this._graphPower.IsEnabledHZoom = true;
            this._graphPower.IsEnabledVPan = false;
            this._graphPower.IsEnabledVZoom = false;
            this._graphPower.Name = "_graphPower";
            this._graphPower.NumberOfDecimalPlaces = 4;
            this._graphPower.Title = null;
            this._graphPower.UseExactNumberOfDecimalPlaces = false;
            this._graphPower.UseSuperExponentialFormat = false;
            // 
            // _graphEnergy
            // 
            this._graphEnergy.BaseValue = 0D;
            resources.ApplyResources(this._graphEnergy, "_graphEnergy");
            this._graphEnergy.HighQualityPointCount = 0;
            this._graphEnergy.IsEnabledHPan = true;
            this._graphEnergy.IsEnabledHZoom = true;
            this._graphEnergy.IsEnabledVPan = false;
            this._graphEnergy.IsEnabledVZoom = false;
            this._graphEnergy.Name = "_graphEnergy";
            this._graphEnergy.NumberOfDecimalPlaces = 4;
            this._graphEnergy.Title = null;
            this._graphEnergy.UseExactNumberOfDecimalPlaces = false;
            this._graphEnergy.UseSuperExponentialFormat = false;
            // 
            // _powerBox
            // 
            resources.ApplyResources(this._powerBox, "_powerBox");
            this._powerBox.Name = "_powerBox";
            this._powerBox.ReadOnly = true;
            // 
            // _energyBox
            // 
            resources.ApplyResources(this._energyBox, "_energyBox");
            this._energyBox.Name = "_energyBox";
            this._energyBox.ReadOnly = true;
            // 
            // _energyLbl
            // 
            resources.ApplyResources(this._energyLbl, "_energyLbl");
            this._energyLbl.Name = "_energyLbl";
            // 
            // _campbellDiagramTab
            // 
            this._campbellDiagramTab.Controls.Add(this._campbellDiagram);
            resources.ApplyResources(this._campbellDiagramTab, "_campbellDiagramTab");
            this._campbellDiagramTab.Name = "_campbellDiagramTab";
            this._campbellDiagramTab.UseVisualStyleBackColor = true;
            // 
            // _signalInfoTab
            // 
            this._signalInfoTab.Controls.Add(this.tableLayoutPanel5);
            resources.ApplyResources(this._signalInfoTab, "_signalInfoTab");
            this._signalInfoTab.Name = "_signalInfoTab";
            this._signalInfoTab.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this._averagesInfoLbl, 0, 2);
            this.tableLayoutPanel5.Controls.Add(this._singleSignalInfoPanel, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this._signalInfoGraph, 0, 1);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // _averagesInfoLbl
            // 
            resources.ApplyResources(this._averagesInfoLbl, "_averagesInfoLbl");
            this._averagesInfoLbl.Name = "_averagesInfoLbl";
            // 
            // _singleSignalInfoPanel
            // 
            resources.ApplyResources(this._singleSignalInfoPanel, "_singleSignalInfoPanel");
            this._singleSignalInfoPanel.Controls.Add(this._crestFactorBox, 1, 5);
            this._singleSignalInfoPanel.Controls.Add(this._rmsBox, 1, 4);
            this._singleSignalInfoPanel.Controls.Add(this._peakToPeakBox, 1, 3);
            this._singleSignalInfoPanel.Controls.Add(this._peakBox, 1, 2);
            this._singleSignalInfoPanel.Controls.Add(this._maximumBox, 1, 1);
            this._singleSignalInfoPanel.Controls.Add(this.label2, 0, 0);
            this._singleSignalInfoPanel.Controls.Add(this.label3, 0, 1);
            this._singleSignalInfoPanel.Controls.Add(this.label4, 0, 2);
            this._singleSignalInfoPanel.Controls.Add(this.label5, 0, 3);
            this._singleSignalInfoPanel.Controls.Add(this.label6, 0, 4);
            this._singleSignalInfoPanel.Controls.Add(this.label7, 0, 5);
            this._singleSignalInfoPanel.Controls.Add(this._minimumBox, 1, 0);
            this._singleSignalInfoPanel.Name = "_singleSignalInfoPanel";
            // 
            // _crestFactorBox
            // 
            resources.ApplyResources(this._crestFactorBox, "_crestFactorBox");
            this._crestFactorBox.Name = "_crestFactorBox";
            this._crestFactorBox.ReadOnly = true;
            // 
            // _rmsBox
            // 
            resources.ApplyResources(this._rmsBox, "_rmsBox");
            this._rmsBox.Name = "_rmsBox";
            this._rmsBox.ReadOnly = true;
            // 
            // _peakToPeakBox
            // 
            resources.ApplyResources(this._peakToPeakBox, "_peakToPeakBox");
            this._peakToPeakBox.Name = "_peakToPeakBox";
            this._peakToPeakBox.ReadOnly = true;
            // 
            // _peakBox
            // 
            resources.ApplyResources(this._peakBox, "_peakBox");
            this._peakBox.Name = "_peakBox";
            this._peakBox.ReadOnly = true;
            // 
            // _maximumBox
            // 
            resources.ApplyResources(this._maximumBox, "_maximumBox");
            this._maximumBox.Name = "_maximumBox";
            this._maximumBox.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // _minimumBox
            // 
            resources.ApplyResources(this._minimumBox, "_minimumBox");
            this._minimumBox.Name = "_minimumBox";
            this._minimumBox.ReadOnly = true;
            // 
            // _octaveAnalysisReminderLbl
            // 
            resources.ApplyResources(this._octaveAnalysisReminderLbl, "_octaveAnalysisReminderLbl");
            this._octaveAnalysisReminderLbl.ForeColor = System.Drawing.Color.Red;
            this._octaveAnalysisReminderLbl.Name = "_octaveAnalysisReminderLbl";
            // 
            // _campbellDiagram
            // 
            resources.ApplyResources(this._campbellDiagram, "_campbellDiagram");
            this._campbellDiagram.Id = null;
            this._campbellDiagram.Link = null;
            this._campbellDiagram.Name = "_campbellDiagram";
            this._campbellDiagram.VetoWindowClose = false;
            // 
            // _signalInfoGraph
            // 
            resources.ApplyResources(this._signalInfoGraph, "_signalInfoGraph");
            this._signalInfoGraph.Id = null;
            this._signalInfoGraph.Link = null;
            this._signalInfoGraph.Name = "_signalInfoGraph";
            this._signalInfoGraph.VetoWindowClose = false;
            // 
            // VibrographyGraphsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._octaveAnalysisReminderLbl);
            this.Controls.Add(this._tabControl);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "VibrographyGraphsControl";
            ((System.ComponentModel.ISupportInitialize)(this._frequencyPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._phaseOffsetBar)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this._tabControl.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this._powerEnergyTp.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this._campbellDiagramTab.ResumeLayout(false);
            this._signalInfoTab.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this._singleSignalInfoPanel.ResumeLayout(false);
            this._singleSignalInfoPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
