using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Charts.Annotations;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Windows
{
    public class MeasuredDataImportTool : Form, IMeasuredDataImportToolView
    {
        private readonly DraggableRangeAnnotation _measuredDataRange;
        private readonly DraggableRangeAnnotation _importedDataRange;

        private readonly DraggableVAnnotationLine _measuredDataStart = new DraggableVAnnotationLine { IsDraggingEnabled = false };
        private readonly DraggableVAnnotationLine _measuredDataEnd = new DraggableVAnnotationLine { IsDraggingEnabled = false };
        private readonly DraggableVAnnotationLine _importedDataStart = new DraggableVAnnotationLine { IsDraggingEnabled = false };
        private readonly DraggableVAnnotationLine _importedDataEnd = new DraggableVAnnotationLine { IsDraggingEnabled = false };

        private double[] _allXMeasuredData;
        private double[] _allXImportedData;

        private Lazy<MeasuredDataImportToolPresenter> Presenter;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _proceedBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private EvraRen.UI.Charts.LineChart _measuredDataChart;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label _seriesSelectorLbl;
        private EvraRen.UI.Controls.AdjustableComboBox _seriesSelectorCmb;
        private EvraRen.UI.Charts.LineChart _importedDataChart;
        private System.Windows.Forms.Label _infoLbl;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private EvraRen.UI.Controls.AdjustableComboBox _importModeCmb;
        private System.Windows.Forms.Label _measuredDataLbl;
        private EvraRen.UI.Controls.NumericUpDownEx _measuredDataStartNum;
        private System.Windows.Forms.Label _dash1Lbl;
        private EvraRen.UI.Controls.NumericUpDownEx _measuredDataEndNum;
        private System.Windows.Forms.Label _importedDataLbl;
        private EvraRen.UI.Controls.NumericUpDownEx _importedDataStartNum;
        private System.Windows.Forms.Label _dash2Lbl;
        private EvraRen.UI.Controls.NumericUpDownEx _importedDataEndNum;
        private System.Windows.Forms.Label _frequencyLbl;
        private EvraRen.UI.Controls.NumericUpDownEx _frequencyNum;

        private double SelectedFrequency
        {
            get { return (double) _frequencyNum.Value; }
        }

        private MeasuredDataImportType SelectedMode
        {
            get { return (MeasuredDataImportType) _importModeCmb.SelectedItem; }
        }

        #region IWindowView

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<MeasuredDataImportToolPresenter>();
        }

        public void ReleaseResources()
        {
            
        }

        void IWindowView.Close()
        {
            Close();
        }

        #endregion

        #region IModalDialog<MeasuredDataImportParams>

        public MeasuredDataImportParams ModalData { get; set; }

        public EnhancedDialogResult ShowModal()
        {
            return (EnhancedDialogResult)ShowDialog();
        }

        #endregion

        #region IMeasuredDataImportToolView

        public int ActiveSeriesIndex
        {
            get { return _seriesSelectorCmb.SelectedIndex; }
            set { _seriesSelectorCmb.SelectedIndex = value; }
        }

        public void SetGraphParameters(GraphParameters parameters)
        {
            Link.RunBlocking(() =>
            {
                // Measured data chart
                _measuredDataChart.SetMarkersVisibility(parameters.ShowMarkers);
                _measuredDataChart.SetLineThickness(parameters.LineThickness);
                _measuredDataChart.SetSeriesType(parameters.SeriesType);

                _measuredDataChart.NumberOfDecimalPlaces = parameters.NumberOfDecimalPlacesInScale;
                _measuredDataChart.UseExactNumberOfDecimalPlaces = parameters.UseExactNumberOfDecimalPlacesInScale;
                _measuredDataChart.UseSuperExponentialFormat = parameters.UseSuperExponentialFormat;
                _measuredDataChart.EnableInteractivity(true);

                // Imported data chart
                _importedDataChart.SetMarkersVisibility(parameters.ShowMarkers);
                _importedDataChart.SetLineThickness(parameters.LineThickness);
                _importedDataChart.SetSeriesType(parameters.SeriesType);

                _importedDataChart.NumberOfDecimalPlaces = parameters.NumberOfDecimalPlacesInScale;
                _importedDataChart.UseExactNumberOfDecimalPlaces = parameters.UseExactNumberOfDecimalPlacesInScale;
                _importedDataChart.UseSuperExponentialFormat = parameters.UseSuperExponentialFormat;
                _importedDataChart.EnableInteractivity(true);
            });
        }

        public void SetMeasuredGraphSeriesSelectorItems(GraphDataSeriesIdentifier[] outputValues)
        {
            Link.RunBlocking(() =>
            {
                _seriesSelectorCmb.Items.Clear();
                _seriesSelectorCmb.Items.AddRange(outputValues.Cast<object>().ToArray());
            });
        }

        public void AddMeasuredData(string seriesName, double[] xValues, double[] yValues)
        {
            if (xValues == null) throw new ArgumentNullException("xValues");
            if (yValues == null) throw new ArgumentNullException("yValues");
            if (xValues.Length != yValues.Length) throw new ArgumentException("xValues array length and yValues array length do not match.");

            _allXMeasuredData = xValues;

            Link.RunBlocking(() =>
            {
                _measuredDataChart.Clear();

                for (int i = 0; i < xValues.Length; i++)
                {
                    _measuredDataChart.AddPoint(seriesName, xValues[i], yValues[i]);
                }

                if (xValues.Any())
                {
                    int firstNotNanIndex = yValues.IndexOfFirst(item => !Double.IsNaN(item));
                    int lastNotNanIndex = yValues.IndexOfLast(item => !Double.IsNaN(item));

                    AddMeasuredDataAnnotations(
                        xValues[firstNotNanIndex >= 0 ? firstNotNanIndex : 0],
                        xValues[lastNotNanIndex >= 0 ? lastNotNanIndex : xValues.Length - 1]);
                }

                _measuredDataChart.InvalidateChart();
            });
        }

        private void AddMeasuredDataAnnotations(double start, double end)
        {
            _measuredDataChart.AddChartAnnotation(_measuredDataRange);
            _measuredDataChart.AddChartAnnotation(_measuredDataStart);
            _measuredDataChart.AddChartAnnotation(_measuredDataEnd);

            _measuredDataRange.MinimumX = _measuredDataStart.Position = start;
            _measuredDataRange.MaximumX = _measuredDataEnd.Position = end;

            _measuredDataStartNum.SetValueSafely((decimal)start);
            _measuredDataEndNum.SetValueSafely((decimal)end);

            _measuredDataStartNum.Maximum = _measuredDataEndNum.Maximum = _measuredDataEndNum.Value;
        }

        public void AddImportedData(string seriesName, double[] xValues, double[] yValues)
        {
            if (xValues == null) throw new ArgumentNullException("xValues");
            if (yValues == null) throw new ArgumentNullException("yValues");
            if (xValues.Length == 0) throw new ArgumentException("The input arrays are empty!");
            if (xValues.Length != yValues.Length) throw new ArgumentException("xValues array length and yValues array length do not match!");

            _allXImportedData = xValues;

            Link.RunBlocking(() =>
            {
                _importedDataChart.Clear();

                for (int i = 0; i < xValues.Length; i++)
                {
                    _importedDataChart.AddPoint(seriesName, xValues[i], yValues[i]);
                }

                if (xValues.Length > 0)
                {
                    AddImportedDataAnnotations(
                        xValues[0],
                        xValues[xValues.Length - 1]);

                }

                _importedDataChart.InvalidateChart();
            });
        }

        private void AddImportedDataAnnotations(double start, double end)
        {
            _importedDataChart.AddChartAnnotation(_importedDataRange);
            _importedDataChart.AddChartAnnotation(_importedDataStart);
            _importedDataChart.AddChartAnnotation(_importedDataEnd);

            _importedDataRange.MinimumX = _importedDataStart.Position = start;
            _importedDataRange.MaximumX = _importedDataEnd.Position = end;

            _importedDataStartNum.SetValueSafely((decimal)start);
            _importedDataEndNum.SetValueSafely((decimal)end);

            _importedDataStartNum.Maximum = _importedDataEndNum.Maximum = _importedDataEndNum.Value;
        }

        #endregion

        public MeasuredDataImportTool()
        {
            InitializeComponent();

            if (FormExtensions.IsInDesignMode())
            {
                return;
            }

            Icon = RegistrationManager.Instance.CurrentMapper.MainWindowIcon;

            _measuredDataChart.Title = UiStrings.measuredValuesGraphTitle;
            _importedDataChart.Title = UiStrings.importedValuesGraphTitle;

            _measuredDataChart.SetAxisTitles(MeasuredQuantityType.TestRigLoadN.GetDescription(), "");
            _importedDataChart.SetAxisTitles(UiStrings.indexOfImportedData, "");

            _importModeCmb.DataSource = Enum.GetValues(typeof(MeasuredDataImportType));
            _importModeCmb.SelectedIndex = 0;

            _measuredDataRange = new DraggableRangeAnnotation();
            _importedDataRange = new DraggableRangeAnnotation();

            _measuredDataRange.Snap = true;
            _importedDataRange.Snap = true;

            _measuredDataRange.MinXDraggingEnabled = true;
            _measuredDataRange.MaxXDraggingEnabled = true;
            _importedDataRange.MinXDraggingEnabled = true;
            _importedDataRange.MaxXDraggingEnabled = true;

            _measuredDataRange.RangeChanged += AnnotationLine_RangeChanged;
            _importedDataRange.RangeChanged += AnnotationLine_RangeChanged;

            _measuredDataStartNum.ValueChanged += (s, e) => Link.RunBlocking(
                () =>
                {
                    _measuredDataRange.MinimumX = (double) _measuredDataStartNum.Value;
                    _measuredDataStart.Position = _measuredDataRange.MinimumX;
                });

            _measuredDataEndNum.ValueChanged += (s, e) => Link.RunBlocking(
                () =>
                {
                    _measuredDataRange.MaximumX = (double) _measuredDataEndNum.Value;
                    _measuredDataEnd.Position = _measuredDataRange.MaximumX;
                });

            _importedDataStartNum.ValueChanged += (s, e) => Link.RunBlocking(
                () =>
                {
                    _importedDataRange.MinimumX = (double) _importedDataStartNum.Value;
                    _importedDataStart.Position = _importedDataRange.MinimumX;
                });

            _importedDataEndNum.ValueChanged += (s, e) => Link.RunBlocking(
                () =>
                {
                    _importedDataRange.MaximumX = (double) _importedDataEndNum.Value;
                    _importedDataEnd.Position = _importedDataRange.MaximumX;
                });

            _seriesSelectorCmb.SelectedIndexChanged += GraphMerger_SeriesIndexSelectionChanged;
            _importModeCmb.SelectedIndexChanged += ImportModeCmb_SelectedIndexChanged;

            _proceedBtn.Click += ProceedBtn_Click;
        }

        private void AnnotationLine_RangeChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                bool mdStartMove = _measuredDataRange.MinimumX != double.MinValue;
                bool mdEndMove = _measuredDataRange.MaximumX != double.MaxValue;
                bool idStartMove = _importedDataRange.MinimumX != double.MinValue;
                bool idEndMove = _importedDataRange.MaximumX != double.MaxValue;

                if (mdStartMove)
                {
                    _measuredDataStartNum.SetValueSafely((decimal)_measuredDataRange.MinimumX);
                    _measuredDataStart.Position = _measuredDataRange.MinimumX;
                }

                if (mdEndMove)
                {
                    _measuredDataEndNum.SetValueSafely((decimal)_measuredDataRange.MaximumX);
                    _measuredDataEnd.Position = _measuredDataRange.MaximumX;
                }

                if (idStartMove)
                {
                    _importedDataStartNum.SetValueSafely((decimal)_importedDataRange.MinimumX);
                    _importedDataStart.Position = _importedDataRange.MinimumX;
                }

                if (idEndMove)
                {
                    _importedDataEndNum.SetValueSafely((decimal)_importedDataRange.MaximumX);
                    _importedDataEnd.Position = _importedDataRange.MaximumX;
                }

                _measuredDataStart.Visible = mdStartMove;
                _measuredDataEnd.Visible = mdEndMove;
                _importedDataStart.Visible = idStartMove;
                _importedDataEnd.Visible = idEndMove;
            });
        }

        private void GraphMerger_SeriesIndexSelectionChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                GraphDataSeriesIdentifier item = (GraphDataSeriesIdentifier)_seriesSelectorCmb.SelectedItem;
                Presenter.Value.ShowGraphData(item);
            });
        }

        private void ImportModeCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                MeasuredDataImportType item = SelectedMode;

                bool measDataStart = item == MeasuredDataImportType.StartAndEnd || item == MeasuredDataImportType.StartAndFrequency;
                bool measDataEnd = item == MeasuredDataImportType.StartAndEnd || item == MeasuredDataImportType.EndAndFrequency;
                bool descend = item == MeasuredDataImportType.StartAndFrequency || item == MeasuredDataImportType.EndAndFrequency;

                _measuredDataRange.MinXDraggingEnabled = _importedDataRange.MinXDraggingEnabled = measDataStart;
                _measuredDataRange.MaxXDraggingEnabled = _importedDataRange.MaxXDraggingEnabled = measDataEnd;

                _measuredDataRange.Snap = false;
                _importedDataRange.Snap = false;

                _measuredDataRange.MinimumX = measDataStart ? _measuredDataChart.MinX() : double.MinValue;
                _measuredDataRange.MaximumX = measDataEnd ? _measuredDataChart.MaxX() : double.MaxValue;

                _importedDataRange.MinimumX = measDataStart ? _importedDataChart.MinX() : double.MinValue;
                _importedDataRange.MaximumX = measDataEnd ? _importedDataChart.MaxX() : double.MaxValue;

                _measuredDataRange.Snap = true;
                _importedDataRange.Snap = true;

                _importedDataStartNum.Visible = _measuredDataStartNum.Visible = measDataStart;
                _importedDataEndNum.Visible = _measuredDataEndNum.Visible = measDataEnd;

                _dash1Lbl.Visible = _dash2Lbl.Visible = item == MeasuredDataImportType.StartAndEnd;
                _frequencyLbl.Visible = _frequencyNum.Visible = descend;
            });
        }

        private void ProceedBtn_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                double mdsNum = 0, mdeNum = 0, idsNum = 0, ideNum = 0;
                
                MeasuredDataImportType item = SelectedMode;

                if (item == MeasuredDataImportType.StartAndEnd || item == MeasuredDataImportType.StartAndFrequency)
                {
                    mdsNum = Math.Min(_measuredDataRange.MinimumX, _measuredDataRange.MaximumX);
                    idsNum = Math.Min(_importedDataRange.MinimumX, _importedDataRange.MaximumX);
                }

                if (item == MeasuredDataImportType.StartAndEnd || item == MeasuredDataImportType.EndAndFrequency)
                {
                    mdeNum = Math.Max(_measuredDataRange.MinimumX, _measuredDataRange.MaximumX);
                    ideNum = Math.Max(_importedDataRange.MinimumX, _importedDataRange.MaximumX);
                }

                if (item == MeasuredDataImportType.StartAndFrequency)
                {
                    double frequency = SelectedFrequency;
                    double distance = Math.Min(_measuredDataChart.MaxX() - mdsNum, (_importedDataChart.MaxX() - idsNum) * (1 / frequency));
                    mdeNum = mdsNum + distance;
                    ideNum = idsNum + distance * frequency;
                }

                if (item == MeasuredDataImportType.EndAndFrequency)
                {
                    double frequency = SelectedFrequency;
                    double distance = Math.Min(mdeNum - _measuredDataChart.MinX(), (ideNum - _importedDataChart.MinX()) * (1 / frequency));
                    mdsNum = mdeNum - distance;
                    idsNum = ideNum - distance * frequency;
                }

                int measuredStartIndex = FindNearestIndex(_allXMeasuredData, mdsNum);
                int measuredEndIndex = FindNearestIndex(_allXMeasuredData, mdeNum);

                if (!Presenter.Value.CheckReferenceIndexInRange(measuredStartIndex, measuredEndIndex)) 
                    return;

                ModalData = new MeasuredDataImportParams
                {
                    MeasuredDataStartIndex = measuredStartIndex,
                    MeasuredDataEndIndex = measuredEndIndex,
                    ImportedDataStartIndex = FindNearestIndex(_allXImportedData, idsNum),
                    ImportedDataEndIndex = FindNearestIndex(_allXImportedData, ideNum)
                };
                
                DialogResult = System.Windows.Forms.DialogResult.OK;
            });
        }

        private static int FindNearestIndex(IList<double> valueList, double searchedValue)
        {
            var closest = valueList.Aggregate((a, b) => Math.Abs(a - searchedValue) < Math.Abs(b - searchedValue) ? a : b);
            return valueList.IndexOf(closest);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        ///<summary>
        /// Clean up any resources being used.
        ///</summary>
        ///<param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [GeneratedCode("WinFormsDesigner", "1.0.0.0")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasuredDataImportTool));
            this._proceedBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._importModeCmb = new EvraRen.UI.Controls.AdjustableComboBox();
            this._measuredDataChart = new EvraRen.UI.Charts.LineChart();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._seriesSelectorLbl = new System.Windows.Forms.Label();
            this._seriesSelectorCmb = new EvraRen.UI.Controls.AdjustableComboBox();
            this._importedDataChart = new EvraRen.UI.Charts.LineChart();
            this._infoLbl = new System.Windows.Forms.Label();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this._measuredDataLbl = new System.Windows.Forms.Label();
            this._measuredDataStartNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._dash1Lbl = new System.Windows.Forms.Label();
            this._measuredDataEndNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._importedDataLbl = new System.Windows.Forms.Label();
            this._importedDataStartNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._dash2Lbl = new System.Windows.Forms.Label();
            this._importedDataEndNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._frequencyLbl = new System.Windows.Forms.Label();
            this._frequencyNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._measuredDataStartNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._measuredDataEndNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._importedDataStartNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._importedDataEndNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._frequencyNum)).BeginInit();
            this.SuspendLayout();
            // 
            // _proceedBtn
            // 
            this._proceedBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._proceedBtn.Location = new System.Drawing.Point(546, 580);
            this._proceedBtn.Name = "_proceedBtn";
            this._proceedBtn.Size = new System.Drawing.Size(75, 23);
            this._proceedBtn.TabIndex = 1;
            this._proceedBtn.Text = "Proceed";
            this._proceedBtn.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this._importModeCmb, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this._measuredDataChart, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._importedDataChart, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._infoLbl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this._proceedBtn, 1, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(624, 606);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // _importModeCmb
            // 
            this._importModeCmb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._importModeCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._importModeCmb.FormattingEnabled = true;
            this._importModeCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._importModeCmb.Location = new System.Drawing.Point(3, 582);
            this._importModeCmb.Name = "_importModeCmb";
            this._importModeCmb.Size = new System.Drawing.Size(201, 21);
            this._importModeCmb.TabIndex = 0;
            // 
            // _measuredDataChart
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._measuredDataChart, 2);
            this._measuredDataChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this._measuredDataChart.HighlightedSymbolSize = 5D;
            this._measuredDataChart.HighQualityPointCount = 50000;
            this._measuredDataChart.IsEnabledHPan = true;
            this._measuredDataChart.IsEnabledHZoom = true;
            this._measuredDataChart.IsEnabledVPan = false;
            this._measuredDataChart.IsEnabledVZoom = false;
            this._measuredDataChart.Location = new System.Drawing.Point(3, 42);
            this._measuredDataChart.Name = "_measuredDataChart";
            this._measuredDataChart.NumberOfDecimalPlaces = 4;
            this._measuredDataChart.Size = new System.Drawing.Size(618, 223);
            this._measuredDataChart.TabIndex = 2;
            this._measuredDataChart.Title = null;
            this._measuredDataChart.UseExactNumberOfDecimalPlaces = false;
            this._measuredDataChart.UseSuperExponentialFormat = false;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.flowLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this._seriesSelectorLbl);
            this.flowLayoutPanel1.Controls.Add(this._seriesSelectorCmb);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 268);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(426, 27);
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // _seriesSelectorLbl
            // 
            this._seriesSelectorLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._seriesSelectorLbl.AutoSize = true;
            this._seriesSelectorLbl.Location = new System.Drawing.Point(3, 7);
            this._seriesSelectorLbl.Name = "_seriesSelectorLbl";
            this._seriesSelectorLbl.Size = new System.Drawing.Size(258, 13);
            this._seriesSelectorLbl.TabIndex = 0;
            this._seriesSelectorLbl.Text = "Computed Series (acts as a guide for data alignment):";
            // 
            // _seriesSelectorCmb
            // 
            this._seriesSelectorCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._seriesSelectorCmb.FormattingEnabled = true;
            this._seriesSelectorCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._seriesSelectorCmb.Location = new System.Drawing.Point(267, 3);
            this._seriesSelectorCmb.Name = "_seriesSelectorCmb";
            this._seriesSelectorCmb.Size = new System.Drawing.Size(156, 21);
            this._seriesSelectorCmb.TabIndex = 1;
            // 
            // _importedDataChart
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._importedDataChart, 2);
            this._importedDataChart.Dock = System.Windows.Forms.DockStyle.Fill;
            this._importedDataChart.HighlightedSymbolSize = 5D;
            this._importedDataChart.HighQualityPointCount = 50000;
            this._importedDataChart.IsEnabledHPan = true;
            this._importedDataChart.IsEnabledHZoom = true;
            this._importedDataChart.IsEnabledVPan = false;
            this._importedDataChart.IsEnabledVZoom = false;
            this._importedDataChart.Location = new System.Drawing.Point(3, 298);
            this._importedDataChart.Name = "_importedDataChart";
            this._importedDataChart.NumberOfDecimalPlaces = 4;
            this._importedDataChart.Size = new System.Drawing.Size(618, 223);
            this._importedDataChart.TabIndex = 4;
            this._importedDataChart.Title = null;
            this._importedDataChart.UseExactNumberOfDecimalPlaces = false;
            this._importedDataChart.UseSuperExponentialFormat = false;
            // 
            // _infoLbl
            // 
            this._infoLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._infoLbl.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this._infoLbl, 2);
            this._infoLbl.Location = new System.Drawing.Point(3, 5);
            this._infoLbl.Margin = new System.Windows.Forms.Padding(3, 5, 3, 8);
            this._infoLbl.Name = "_infoLbl";
            this._infoLbl.Size = new System.Drawing.Size(618, 26);
            this._infoLbl.TabIndex = 5;
            this._infoLbl.Text = resources.GetString("_infoLbl.Text");
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel2, 2);
            this.flowLayoutPanel2.Controls.Add(this._measuredDataLbl);
            this.flowLayoutPanel2.Controls.Add(this._measuredDataStartNum);
            this.flowLayoutPanel2.Controls.Add(this._dash1Lbl);
            this.flowLayoutPanel2.Controls.Add(this._measuredDataEndNum);
            this.flowLayoutPanel2.Controls.Add(this._importedDataLbl);
            this.flowLayoutPanel2.Controls.Add(this._importedDataStartNum);
            this.flowLayoutPanel2.Controls.Add(this._dash2Lbl);
            this.flowLayoutPanel2.Controls.Add(this._importedDataEndNum);
            this.flowLayoutPanel2.Controls.Add(this._frequencyLbl);
            this.flowLayoutPanel2.Controls.Add(this._frequencyNum);
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 524);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(544, 52);
            this.flowLayoutPanel2.TabIndex = 6;
            // 
            // _measuredDataLbl
            // 
            this._measuredDataLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._measuredDataLbl.AutoSize = true;
            this._measuredDataLbl.Location = new System.Drawing.Point(3, 6);
            this._measuredDataLbl.Name = "_measuredDataLbl";
            this._measuredDataLbl.Size = new System.Drawing.Size(83, 13);
            this._measuredDataLbl.TabIndex = 1;
            this._measuredDataLbl.Text = "Measured Data:";
            // 
            // _measuredDataStartNum
            // 
            this._measuredDataStartNum.DecimalPlaces = 3;
            this._measuredDataStartNum.IgnoreMouseWheelWhenNotFocused = false;
            this._measuredDataStartNum.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._measuredDataStartNum.Location = new System.Drawing.Point(92, 3);
            this._measuredDataStartNum.Name = "_measuredDataStartNum";
            this._measuredDataStartNum.Size = new System.Drawing.Size(60, 20);
            this._measuredDataStartNum.TabIndex = 2;
            // 
            // _dash1Lbl
            // 
            this._dash1Lbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._dash1Lbl.AutoSize = true;
            this._dash1Lbl.Location = new System.Drawing.Point(155, 6);
            this._dash1Lbl.Margin = new System.Windows.Forms.Padding(0);
            this._dash1Lbl.Name = "_dash1Lbl";
            this._dash1Lbl.Size = new System.Drawing.Size(10, 13);
            this._dash1Lbl.TabIndex = 3;
            this._dash1Lbl.Text = "-";
            // 
            // _measuredDataEndNum
            // 
            this._measuredDataEndNum.DecimalPlaces = 3;
            this._measuredDataEndNum.IgnoreMouseWheelWhenNotFocused = false;
            this._measuredDataEndNum.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._measuredDataEndNum.Location = new System.Drawing.Point(168, 3);
            this._measuredDataEndNum.Name = "_measuredDataEndNum";
            this._measuredDataEndNum.Size = new System.Drawing.Size(60, 20);
            this._measuredDataEndNum.TabIndex = 4;
            // 
            // _importedDataLbl
            // 
            this._importedDataLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._importedDataLbl.AutoSize = true;
            this._importedDataLbl.Location = new System.Drawing.Point(234, 6);
            this._importedDataLbl.Name = "_importedDataLbl";
            this._importedDataLbl.Size = new System.Drawing.Size(77, 13);
            this._importedDataLbl.TabIndex = 5;
            this._importedDataLbl.Text = "Imported Data:";
            // 
            // _importedDataStartNum
            // 
            this._importedDataStartNum.DecimalPlaces = 3;
            this._importedDataStartNum.IgnoreMouseWheelWhenNotFocused = false;
            this._importedDataStartNum.Location = new System.Drawing.Point(317, 3);
            this._importedDataStartNum.Name = "_importedDataStartNum";
            this._importedDataStartNum.Size = new System.Drawing.Size(60, 20);
            this._importedDataStartNum.TabIndex = 6;
            // 
            // _dash2Lbl
            // 
            this._dash2Lbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._dash2Lbl.AutoSize = true;
            this._dash2Lbl.Location = new System.Drawing.Point(380, 6);
            this._dash2Lbl.Margin = new System.Windows.Forms.Padding(0);
            this._dash2Lbl.Name = "_dash2Lbl";
            this._dash2Lbl.Size = new System.Drawing.Size(10, 13);
            this._dash2Lbl.TabIndex = 7;
            this._dash2Lbl.Text = "-";
            // 
            // _importedDataEndNum
            // 
            this._importedDataEndNum.DecimalPlaces = 3;
            this._importedDataEndNum.IgnoreMouseWheelWhenNotFocused = false;
            this._importedDataEndNum.Location = new System.Drawing.Point(393, 3);
            this._importedDataEndNum.Name = "_importedDataEndNum";
            this._importedDataEndNum.Size = new System.Drawing.Size(60, 20);
            this._importedDataEndNum.TabIndex = 8;
            // 
            // _frequencyLbl
            // 
            this._frequencyLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._frequencyLbl.AutoSize = true;
            this._frequencyLbl.Location = new System.Drawing.Point(459, 6);
            this._frequencyLbl.Name = "_frequencyLbl";
            this._frequencyLbl.Size = new System.Drawing.Size(82, 13);
            this._frequencyLbl.TabIndex = 9;
            this._frequencyLbl.Text = "Frequency [Hz]:";
            this._frequencyLbl.Visible = false;
            // 
            // _frequencyNum
            // 
            this._frequencyNum.DecimalPlaces = 3;
            this._frequencyNum.IgnoreMouseWheelWhenNotFocused = false;
            this._frequencyNum.Location = new System.Drawing.Point(3, 29);
            this._frequencyNum.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this._frequencyNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._frequencyNum.Name = "_frequencyNum";
            this._frequencyNum.Size = new System.Drawing.Size(90, 20);
            this._frequencyNum.TabIndex = 10;
            this._frequencyNum.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._frequencyNum.Visible = false;
            // 
            // MeasuredDataImportTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(624, 606);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(640, 640);
            this.Name = "MeasuredDataImportTool";
            this.Text = "Measured Data Import Tool";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._measuredDataStartNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._measuredDataEndNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._importedDataStartNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._importedDataEndNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._frequencyNum)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        void IWindowView.Hide()
        {
            Hide();
        }

        void IWindowView.Activate()
        {
            Activate();
        }
    }
}
