using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvraRen.Utilities;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.UI.Controls;
using EvraRen.UI.Panels;
using System.CodeDom.Compiler;

namespace EvraRen.UI.Windows
{
    public class VibrographyTool : Form, IVibrographyToolView, IModalDialog, IWindowView, IView
    {
        private Lazy<VibrographyPresenter> Presenter;
        private int _currentSize;

        private IContainer components;
        private VibrographyGraphsControl _vibrographyGraphs;
        private SplitContainer _splitContainer;
        private Button _closeBtn;
        private VibrographyCanvasesPanel _vibrographyCanvases;
        private Button _settingsBtn;
        private TableLayoutPanel tableLayoutPanel1;
        private NumericUpDownEx _subsetSizeNum;
        private Label _subsetSizeLbl;
        private RangeSlider _subsetRangeSlider;
        private CheckBox _subsetChb;
        private TableLayoutPanel tableLayoutPanel2;
        private ToolTip _toolTip;
        private SaveFileDialog _exportFileDialog;
        private Button _displayOdsBtn;

        public VibrographyTool()
        {
            this.InitializeComponent();

            if (FormExtensions.IsInDesignMode())
                return;

            this._vibrographyGraphs.SeriesIndexSelectionChanged += this.VibrographyGraphs_SeriesIndexSelectionChanged;
            this._vibrographyGraphs.FrequencyPickerValueChanged += this.VibrographyGraphs_FrequencyPickerValueChanged;
            this._vibrographyGraphs.PowerAndEnergyDataRequested += this.VibrographyGraphs_PowerAndEnergyDataRequested;
            this._vibrographyGraphs.OctaveAnalysisDataRequested += this.VibrographyGraphs_OctaveAnalysisDataRequested;
            this._vibrographyGraphs.CampbellDiagramDataRequested += this.VibrographyGraphs_CampbellDiagramDataRequested;
            this._vibrographyGraphs.SignalInfoDataRequested += this.VibrographyGraphs_SignalInfoDataRequested;
            this._vibrographyGraphs.DataExportRequested += this.VibrographyGraphs_DataExportRequested;
            this._vibrographyGraphs.SubsetSweepExportRequested += this.VibrographyGraphs_SubsetSweepExportRequested;
            this._subsetChb.CheckedChanged += this.SubsetChb_CheckedChanged;
            this._subsetRangeSlider.ValueChanged += (s, e) => this.Link.RunEventHandler(this.UpdateSubsetTooltip);
            this._subsetRangeSlider.ValueChangedOnKeyUp += (s, e) => this.Link.RunEventHandler(this.PerformFFT);
            this._subsetRangeSlider.ValueChangedOnMouseUp += (s, e) => this.Link.RunEventHandler(this.PerformFFT);
            this._subsetSizeNum.LostFocus += (s, e) => this.Link.RunEventHandler(() => this.ChangeSubsetSize(this.SubsetSize));
            this._subsetSizeNum.Leave += (s, e) => this.Link.RunEventHandler(() => this.ChangeSubsetSize(this.SubsetSize));
            this._subsetSizeNum.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Return)
                    this.Link.RunEventHandler(() => this.ChangeSubsetSize(this.SubsetSize));
            };
            this._displayOdsBtn.Click += this.DisplayOds_Click;
            this._settingsBtn.Click += this.Settings_Click;
            this._splitContainer.MouseDown += this.SplitContainer_MouseDown;
            this._splitContainer.MouseUp += this.SplitContainer_MouseUp;
            this._splitContainer.MouseMove += this.SplitContainer_MouseMove;
        }

        public EnhancedDialogResult ShowModal()
        {
            return (EnhancedDialogResult)this.ShowDialog();
        }

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            this.Presenter = factory.GetPresenter<VibrographyPresenter>() ?? factory.CreatePresenter<VibrographyPresenter>();
        }

        public void ReleaseResources()
        {
        }

        public bool SubsetSelectionEnabled
        {
            get
            {
                return this._subsetRangeSlider.Enabled;
            }
            set
            {
                this._subsetRangeSlider.Enabled = this._subsetSizeNum.Enabled = value;
            }
        }

        public int SubsetSize
        {
            get
            {
                return (int)this._subsetSizeNum.Value;
            }
        }

        public void SetGraphParameters(GraphParameters parameters, double lowestDecibelValue)
        {
            this.Link.RunBlocking(() =>
            {
                this._vibrographyGraphs.HighQualityPointCount = parameters.HighQualityPointCount;
                this._vibrographyGraphs.LineThickness = parameters.LineThickness;
                this._vibrographyGraphs.GraphScaleNumberOfDecimalPlaces = parameters.NumberOfDecimalPlacesInScale;
                this._vibrographyGraphs.UseExactNumberOfDecimalPlaces = parameters.UseExactNumberOfDecimalPlacesInScale;
                this._vibrographyGraphs.UseSuperExponentialFormat = parameters.UseSuperExponentialFormat;
                this._vibrographyGraphs.LowestDecibelValue = lowestDecibelValue;
            });
        }

        public void AddGraphSeriesSelectorItems(GraphDataUnitBase[] dataUnits)
        {
            this.Link.RunBlocking(() =>
            {
                dataUnits.ForEach(item =>
                {
                    this._vibrographyGraphs.AddSeriesSelectorItem(item);
                });
            });
        }

        public void AddVibrographyData(FftResults data)
        {
            this.Link.RunBlocking(() =>
            {
                var dataIsValid = !data.IsEmpty;

                if (dataIsValid)
                {
                    this._vibrographyGraphs.SetDataPoints(VibrographyGraphType.AmplitudeValues, this._vibrographyGraphs.ActiveSeriesName, data.FrequencySequence, data.AmplitudeSequence, false);
                    this._vibrographyGraphs.SetDataPoints(VibrographyGraphType.PhaseValues, this._vibrographyGraphs.ActiveSeriesName, data.FrequencySequence, data.PhaseSequence, false);

                    if (this._vibrographyGraphs.IsPowerAndEnergyDataRequested)
                        this.Presenter.Value.ComputeSpectrumAndShowGraphData(SpectrumType.SpectralDensity);

                    if (this._vibrographyGraphs.IsOctaveAnalysisEnabled)
                        this.Presenter.Value.ComputeSpectrumAndShowGraphData(SpectrumType.OctaveBandsSpectrum);
                }

                this._vibrographyGraphs.AdjustFrequencyPicker(dataIsValid, data.FrequencyMin, data.FrequencyMax, data.FrequencyStep);
                this._displayOdsBtn.Enabled = dataIsValid;
            });
        }

        public void AddVibrographyData(SpectralResults data, bool isOctaveBandsSpectrum)
        {
            this.Link.RunBlocking(() =>
            {
                var octavaAnalysisResults = data as OctaveAnalysisResults;
                if (octavaAnalysisResults != null)
                    this._vibrographyGraphs.SetDataPoints(VibrographyGraphType.AmplitudeValues, this._vibrographyGraphs.ActiveSeriesName, data.FrequencySequence, octavaAnalysisResults.AmplitudeSequence, isOctaveBandsSpectrum);
                this._vibrographyGraphs.SetDataPoints(VibrographyGraphType.PowerValues, this._vibrographyGraphs.ActiveSeriesName, data.FrequencySequence, data.PowerSequence, isOctaveBandsSpectrum);
                this._vibrographyGraphs.SetDataPoints(VibrographyGraphType.EnergyValues, this._vibrographyGraphs.ActiveSeriesName, data.FrequencySequence, data.EnergySequence, isOctaveBandsSpectrum);
            });
        }

        public void UpdateVibrographyData(FftResults data)
        {
            this.Link.RunBlocking(() =>
            {
                this._vibrographyGraphs.SetDataPoints(VibrographyGraphType.PhaseValues, this._vibrographyGraphs.ActiveSeriesName, data.FrequencySequence, data.PhaseSequence, false);
                this._vibrographyGraphs.RefreshShownValues();
            });
        }

        public void RefreshSubsetSelection(int frameOrBatchCount, int subrangeStart)
        {
            this.Link.RunBlocking(() =>
            {
                var subsetSize = Math.Max(frameOrBatchCount / 10 + 1, 4) - 1;

                this._subsetRangeSlider.Max = frameOrBatchCount - 1;
                this._subsetRangeSlider.RangeStart = subrangeStart;
                this._subsetRangeSlider.RangeEnd = subrangeStart + subsetSize;
                this._subsetRangeSlider.Value = subrangeStart + subsetSize / 2;
                this._subsetSizeNum.Maximum = frameOrBatchCount;
                this._subsetSizeNum.SetValueSafely(subsetSize + 1);
            });
        }

        public void DisplaySignalInfo(SignalInfoResults info, bool areAverages)
        {
            this.Link.RunBlocking(() =>
            {
                this._vibrographyGraphs.DisplaySignalInfo(info.Minimum, info.Maximum, info.Peak, info.PeakToPeak, info.RootMeanSquare, info.CrestFactor, areAverages);
            });
        }

        public void DisableSubsetAnalysis()
        {
            this.SubsetSelectionEnabled = false;
            this._vibrographyGraphs.SubsetAnalysisEnabled(false);
        }

        private void PerformFFT()
        {
            this._vibrographyGraphs.ClearGraphsAndStoredValues();
            this._vibrographyGraphs.ClearSignalInfo();
            this._vibrographyCanvases.HideEverything();

            var subsetMode = this._subsetChb.Checked;
            if (!this.Presenter.Value.PerformFftAndShowData(this._vibrographyGraphs.SelectedGraphDataUnit, subsetMode ? this._subsetRangeSlider.RangeStart : 0, subsetMode ? this._subsetRangeSlider.RangeEnd + 1 : 0))
            {
                if (!subsetMode)
                    this._subsetChb.Enabled = false;
                this._vibrographyGraphs.AdjustFrequencyPicker(false, 0, 0, 0);
            }

            this._vibrographyCanvases.RefreshCanvases();
            this._vibrographyGraphs.FinalizeGraphs();
        }

        private void UpdateSubsetTooltip()
        {
            var start = this.Presenter.Value.GetFrameMeasuredData(this._subsetRangeSlider.RangeStart);
            var end = this.Presenter.Value.GetFrameMeasuredData(this._subsetRangeSlider.RangeEnd);

            var timestampRangeString = start.ComputationTimestampSeconds.ToStringInUI() + " s" + " - " + end.ComputationTimestampSeconds.ToStringInUI() + " s";

            var rangeStartExcitationFrequency = "";
            var rangeEndExcitationFrequency = "";
            if (start.SyncBoxData.HasValue && start.SyncBoxData.Value.ExcitationFrequencyHz.HasValue)
                rangeStartExcitationFrequency = start.SyncBoxData.Value.ExcitationFrequencyHz.Value.ToStringInUI() + " Hz";
            if (end.SyncBoxData.HasValue && end.SyncBoxData.Value.ExcitationFrequencyHz.HasValue)
                rangeEndExcitationFrequency = " - " + end.SyncBoxData.Value.ExcitationFrequencyHz.Value.ToStringInUI() + " Hz";

            this._toolTip.SetToolTip(this._subsetRangeSlider, timestampRangeString + Environment.NewLine + rangeStartExcitationFrequency + rangeEndExcitationFrequency);
        }

        private void VibrographyGraphs_SeriesIndexSelectionChanged(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() =>
            {
                this._subsetChb.Checked = false;
                this._subsetChb.Enabled = true;

                this.SubsetSelectionEnabled = false;
                this.Presenter.Value.ResetFftSubsetValues();
                this.PerformFFT();
            });
        }

        private void VibrographyGraphs_FrequencyPickerValueChanged(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() =>
            {
                this.Presenter.Value.DisplayVibrographyDataOnCanvases(this._vibrographyGraphs.FrequencyIndex, this._vibrographyGraphs.SelectedGraphDataUnit.PhysicalUnit);
                this._vibrographyCanvases.RefreshCanvases();
            });
        }

        private void VibrographyGraphs_PowerAndEnergyDataRequested(object sender, EventArgs e)
        {
            this.SpectralDataRequested(SpectrumType.SpectralDensity);
        }

        private void VibrographyGraphs_OctaveAnalysisDataRequested(object sender, EventArgs e)
        {
            this.SpectralDataRequested(SpectrumType.OctaveBandsSpectrum);
        }

        private void SpectralDataRequested(SpectrumType type)
        {
            this.Link.RunEventHandler(() =>
            {
                this.Presenter.Value.ComputeSpectrumAndShowGraphData(type);

                this._vibrographyGraphs.FinalizeGraphs();
                this._vibrographyGraphs.RefreshShownValues();
            });
        }

        private void VibrographyGraphs_CampbellDiagramDataRequested(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() =>
            {
                var graphDataUnit = this._vibrographyGraphs.SelectedGraphDataUnit;

                this.Presenter.Value.AnalyseSubsets(graphDataUnit);
                this.Presenter.Value.ShowCampbelDiagramData(graphDataUnit);
            });
        }

        private void VibrographyGraphs_SignalInfoDataRequested(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() =>
            {
                if (this._subsetChb.Checked)
                {
                    var graphDataUnit = this._vibrographyGraphs.SelectedGraphDataUnit;

                    this.Presenter.Value.AnalyseSubsets(graphDataUnit);
                    this.Presenter.Value.ShowSignalInfoData(graphDataUnit);
                }
            });
        }

        private void VibrographyGraphs_DataExportRequested(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() =>
            {
                if (!this.Presenter.Value.CheckNonTrialLicense())
                    return;

                var result = this._exportFileDialog.ShowDialog(this);
                if (result == DialogResult.OK)
                    this.Presenter.Value.ExportData(this._vibrographyGraphs.SelectedGraphDataUnit, this._exportFileDialog.FileName);
            });
        }

        private void VibrographyGraphs_SubsetSweepExportRequested(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() =>
            {
                var result = this._exportFileDialog.ShowDialog(this);
                if (result == DialogResult.OK)
                    this.Presenter.Value.ExportSubsetSweep(this._vibrographyGraphs.SelectedGraphDataUnit, this._exportFileDialog.FileName);
            });
        }

        private void SubsetChb_CheckedChanged(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() =>
            {
                this.SubsetSelectionEnabled = this._subsetChb.Checked;
                if (this._subsetChb.Checked)
                    this.UpdateSubsetTooltip();
                this._vibrographyGraphs.SubsetAnalysisEnabled(this._subsetChb.Checked);

                this.PerformFFT();
            });
        }

        private void ChangeSubsetSize(int newSize)
        {
            if (this._currentSize == newSize)
                return;

            this._currentSize = newSize;

            var change = newSize - 1;
            var currentRangeStart = this._subsetRangeSlider.Value - change / 2;
            var currentRangeEnd = this._subsetRangeSlider.Value + change / 2 + change % 2;
            var diff = 0;
            if (currentRangeStart < this._subsetRangeSlider.Min)
                diff = this._subsetRangeSlider.Min - currentRangeStart;
            if (currentRangeEnd > this._subsetRangeSlider.Max)
                diff = this._subsetRangeSlider.Max - currentRangeEnd;

            this._subsetRangeSlider.RangeStart = currentRangeStart + diff;
            this._subsetRangeSlider.RangeEnd = currentRangeEnd + diff;
            this._subsetRangeSlider.Value += diff;

            this.UpdateSubsetTooltip();
            this.PerformFFT();

            var graphDataUnit = this._vibrographyGraphs.SelectedGraphDataUnit;
            this.Presenter.Value.ResetFftSubsetValues();
            if (this._vibrographyGraphs.IsCampbellDataRequested)
            {
                this.Presenter.Value.AnalyseSubsets(graphDataUnit);
                this.Presenter.Value.ShowCampbelDiagramData(graphDataUnit);
            }
            if (this._vibrographyGraphs.IsSignalInfoDataRequested)
            {
                this.Presenter.Value.AnalyseSubsets(graphDataUnit);
                this.Presenter.Value.ShowSignalInfoData(graphDataUnit);
            }
        }

        private void DisplayOds_Click(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() => this.Presenter.Value.DisplayOdsIfAble(this._vibrographyGraphs.SelectedGraphDataUnit, this._vibrographyGraphs.Frequency, this._vibrographyGraphs.FrequencyIndex));
        }

        private void Settings_Click(object sender, EventArgs e)
        {
            this.Link.RunEventHandler(() =>
            {
                if (this.Presenter.Value.ModifySettings() && this._vibrographyGraphs.ActiveSeriesIndex != -1)
                    this.PerformFFT();
            });
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void SplitContainer_MouseDown(object sender, MouseEventArgs e)
        {
            ((SplitContainer)sender).IsSplitterFixed = true;
        }

        private void SplitContainer_MouseUp(object sender, MouseEventArgs e)
        {
            ((SplitContainer)sender).IsSplitterFixed = false;
        }

        private void SplitContainer_MouseMove(object sender, MouseEventArgs e)
        {
            if (((SplitContainer)sender).IsSplitterFixed)
            {
                if (e.Button.Equals(MouseButtons.Left))
                {
                    if (((SplitContainer)sender).Orientation.Equals(Orientation.Vertical))
                    {
                        if (e.X > 0 && e.X < ((SplitContainer)sender).Width)
                        {
                            ((SplitContainer)sender).SplitterDistance = e.X;
                            ((SplitContainer)sender).Refresh();
                        }
                    }
                    else
                    {
                        if (e.Y > 0 && e.Y < ((SplitContainer)sender).Height)
                        {
                            ((SplitContainer)sender).SplitterDistance = e.Y;
                            ((SplitContainer)sender).Refresh();
                        }
                    }
                }
                else
                    ((SplitContainer)sender).IsSplitterFixed = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        [GeneratedCode("WinFormsDesigner", "1.0.0.0")]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VibrographyTool));
            this._splitContainer = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._displayOdsBtn = new System.Windows.Forms.Button();
            this._closeBtn = new System.Windows.Forms.Button();
            this._settingsBtn = new System.Windows.Forms.Button();
            this._subsetRangeSlider = new EvraRen.UI.Controls.RangeSlider();
            this._subsetSizeLbl = new System.Windows.Forms.Label();
            this._subsetSizeNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._subsetChb = new System.Windows.Forms.CheckBox();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._exportFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._vibrographyGraphs = new EvraRen.UI.Controls.VibrographyGraphsControl();
            this._vibrographyCanvases = new EvraRen.UI.Panels.VibrographyCanvasesPanel();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).BeginInit();
            this._splitContainer.Panel1.SuspendLayout();
            this._splitContainer.Panel2.SuspendLayout();
            this._splitContainer.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._subsetSizeNum)).BeginInit();
            this.SuspendLayout();
            // 
            // _splitContainer
            // 
            resources.ApplyResources(this._splitContainer, "_splitContainer");
            this._splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            this._splitContainer.Panel1.Controls.Add(this.tableLayoutPanel1);
            // 
            // _splitContainer.Panel2
            // 
            this._splitContainer.Panel2.Controls.Add(this._vibrographyCanvases);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._vibrographyGraphs, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._displayOdsBtn, 5, 0);
            this.tableLayoutPanel2.Controls.Add(this._closeBtn, 7, 0);
            this.tableLayoutPanel2.Controls.Add(this._settingsBtn, 6, 0);
            this.tableLayoutPanel2.Controls.Add(this._subsetRangeSlider, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._subsetSizeLbl, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this._subsetSizeNum, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this._subsetChb, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _displayOdsBtn
            // 
            resources.ApplyResources(this._displayOdsBtn, "_displayOdsBtn");
            this._displayOdsBtn.Name = "_displayOdsBtn";
            this._displayOdsBtn.UseVisualStyleBackColor = true;
            // 
            // _closeBtn
            // 
            resources.ApplyResources(this._closeBtn, "_closeBtn");
            this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeBtn.Name = "_closeBtn";
            this._closeBtn.UseVisualStyleBackColor = true;
            // 
            // _settingsBtn
            // 
            resources.ApplyResources(this._settingsBtn, "_settingsBtn");
            this._settingsBtn.Name = "_settingsBtn";
            this._settingsBtn.UseVisualStyleBackColor = true;
            // 
            // _subsetRangeSlider
            // 
            resources.ApplyResources(this._subsetRangeSlider, "_subsetRangeSlider");
            this._subsetRangeSlider.RangeCrossingEnabled = true;
            this._subsetRangeSlider.IsRangeDefinedBySlider = true;
            this._subsetRangeSlider.Name = "_subsetRangeSlider";
            this._subsetRangeSlider.RangeEndFixed = true;
            this._subsetRangeSlider.RangeStartFixed = true;
            this._subsetRangeSlider.ShowRangeEnd = false;
            this._subsetRangeSlider.ShowRangeStart = false;
            // 
            // _subsetSizeLbl
            // 
            resources.ApplyResources(this._subsetSizeLbl, "_subsetSizeLbl");
            this._subsetSizeLbl.Name = "_subsetSizeLbl";
            // 
            // _subsetSizeNum
            // 
            resources.ApplyResources(this._subsetSizeNum, "_subsetSizeNum");
            this._subsetSizeNum.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this._subsetSizeNum.Minimum = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this._subsetSizeNum.Name = "_subsetSizeNum";
            this._subsetSizeNum.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            // 
            // _subsetChb
            // 
            resources.ApplyResources(this._subsetChb, "_subsetChb");
            this._subsetChb.Name = "_subsetChb";
            this._subsetChb.UseVisualStyleBackColor = true;
            // 
            // _exportFileDialog
            // 
            this._exportFileDialog.DefaultExt = "csv";
            resources.ApplyResources(this._exportFileDialog, "_exportFileDialog");
            // 
            // _vibrographyGraphs
            // 
            resources.ApplyResources(this._vibrographyGraphs, "_vibrographyGraphs");
            this._vibrographyGraphs.LowestDecibelValue = 0D;
            this._vibrographyGraphs.Name = "_vibrographyGraphs";
            // 
            // _vibrographyCanvases
            // 
            this._vibrographyCanvases.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this._vibrographyCanvases, "_vibrographyCanvases");
            this._vibrographyCanvases.Id = null;
            this._vibrographyCanvases.Link = null;
            this._vibrographyCanvases.Name = "_vibrographyCanvases";
            this._vibrographyCanvases.VetoWindowClose = false;
            // 
            // VibrographyTool
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._splitContainer);
            this.MinimizeBox = false;
            this.Name = "VibrographyTool";
            this._splitContainer.Panel1.ResumeLayout(false);
            this._splitContainer.Panel1.PerformLayout();
            this._splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).EndInit();
            this._splitContainer.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._subsetSizeNum)).EndInit();
            this.ResumeLayout(false);
        }

        void IWindowView.Close()
        {
            this.Close();
        }

        void IWindowView.Hide()
        {
            this.Hide();
        }

        void IWindowView.Activate()
        {
            this.Activate();
        }

        bool IView.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }
    }
}
