namespace EvraRen.SSG.Hw
{
	partial class HwSelectionControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label3;
			System.Windows.Forms.Label label4;
			System.Windows.Forms.Label label5;
			System.Windows.Forms.Label label8;
			System.Windows.Forms.Label label16;
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HwSelectionControl));
			this._sampleLength1 = new System.Windows.Forms.NumericUpDown();
			this._sampleLength2 = new System.Windows.Forms.NumericUpDown();
			this._sampleLength3 = new System.Windows.Forms.NumericUpDown();
			this._extension1 = new System.Windows.Forms.NumericUpDown();
			this._extension2 = new System.Windows.Forms.NumericUpDown();
			this._extension3 = new System.Windows.Forms.NumericUpDown();
			this._sample1On = new System.Windows.Forms.CheckBox();
			this._sample2On = new System.Windows.Forms.CheckBox();
			this._sample3On = new System.Windows.Forms.CheckBox();
			this._resolutionChart = new EvraRen.UI.Charts.LineChart();
			this._advancedViewToggle = new System.Windows.Forms.CheckBox();
			this._log10Axes = new System.Windows.Forms.CheckBox();
			this._foundSystemsList = new System.Windows.Forms.ListView();
			this._layoutImageList = new System.Windows.Forms.ImageList(this.components);
			this._experimentalViewToggle = new System.Windows.Forms.CheckBox();
			this._maxWidth = new System.Windows.Forms.NumericUpDown();
			this._testingStandard = new System.Windows.Forms.ComboBox();
			this._workingDistanceMm = new System.Windows.Forms.NumericUpDown();
			this._fixedWorkingDistancesMm = new System.Windows.Forms.ComboBox();
			this._calibrationGridD = new System.Windows.Forms.TextBox();
			this._calibrationGridC = new System.Windows.Forms.TextBox();
			this._calibrationGridB = new System.Windows.Forms.TextBox();
			this._calibrationGridA = new System.Windows.Forms.TextBox();
			this._focalLengthB = new System.Windows.Forms.TextBox();
			this._focalLengthA = new System.Windows.Forms.TextBox();
			this._cameraLabelA = new System.Windows.Forms.Label();
			this._cameraLabelB = new System.Windows.Forms.Label();
			this._cameraLabelC = new System.Windows.Forms.Label();
			this._cameraLabelD = new System.Windows.Forms.Label();
			this._layoutPicture = new System.Windows.Forms.PictureBox();
			this._selectedCameraA = new System.Windows.Forms.TextBox();
			this._selectedCameraB = new System.Windows.Forms.TextBox();
			this._selectedCameraC = new System.Windows.Forms.TextBox();
			this._selectedCameraD = new System.Windows.Forms.TextBox();
			this._focalLengthC = new System.Windows.Forms.TextBox();
			this._focalLengthD = new System.Windows.Forms.TextBox();
			this._totalFieldOfViewMm = new System.Windows.Forms.TextBox();
			this._samplesLocationDescription = new System.Windows.Forms.Label();
			this._samplesLocationPointOrTotalDistanceMm = new EvraRen.UI.Controls.MultiNumericUpDownEx();
			this._samplesLocationDistanceLabel = new System.Windows.Forms.Label();
			this._samplesLocationType = new System.Windows.Forms.ComboBox();
			this._samplesLocationPicture = new System.Windows.Forms.PictureBox();
			this._hwWizard = new AeroWizard.WizardPageContainer();
			this._backButton = new System.Windows.Forms.Button();
			this._specimenEntryPage = new AeroWizard.WizardPage();
			this._overviewPage = new AeroWizard.WizardPage();
			this._foundSystemsPage = new AeroWizard.WizardPage();
			this._workingDistancePage = new AeroWizard.WizardPage();
			this._standardSelectionPage = new AeroWizard.WizardPage();
			this._specimenWidthPage = new AeroWizard.WizardPage();
			this._specimenLocationPage = new AeroWizard.WizardPage();
			this._fieldOfViewPage = new AeroWizard.WizardPage();
			this._nextButton = new System.Windows.Forms.Button();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this._pageTitleLabel = new System.Windows.Forms.Label();
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			label8 = new System.Windows.Forms.Label();
			label16 = new System.Windows.Forms.Label();
			tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			System.Windows.Forms.Label label10 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label11 = new System.Windows.Forms.Label();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			System.Windows.Forms.Label label21 = new System.Windows.Forms.Label();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			System.Windows.Forms.Label label22 = new System.Windows.Forms.Label();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
			System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label23 = new System.Windows.Forms.Label();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
			System.Windows.Forms.Label label19 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label17 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label15 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
			System.Windows.Forms.Label label20 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label13 = new System.Windows.Forms.Label();
			System.Windows.Forms.TableLayoutPanel tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
			System.Windows.Forms.Label label9 = new System.Windows.Forms.Label();
			tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._sampleLength1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._sampleLength2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._sampleLength3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._extension1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._extension2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._extension3)).BeginInit();
			tableLayoutPanel2.SuspendLayout();
			tableLayoutPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._maxWidth)).BeginInit();
			tableLayoutPanel4.SuspendLayout();
			tableLayoutPanel5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._workingDistanceMm)).BeginInit();
			tableLayoutPanel6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._layoutPicture)).BeginInit();
			tableLayoutPanel7.SuspendLayout();
			tableLayoutPanel8.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._samplesLocationPointOrTotalDistanceMm)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._samplesLocationPicture)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._hwWizard)).BeginInit();
			this._hwWizard.SuspendLayout();
			this._specimenEntryPage.SuspendLayout();
			this._overviewPage.SuspendLayout();
			this._foundSystemsPage.SuspendLayout();
			this._workingDistancePage.SuspendLayout();
			this._standardSelectionPage.SuspendLayout();
			this._specimenWidthPage.SuspendLayout();
			this._specimenLocationPage.SuspendLayout();
			this._fieldOfViewPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tableLayoutPanel1.ColumnCount = 4;
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.Controls.Add(label1, 0, 3);
			tableLayoutPanel1.Controls.Add(label2, 0, 4);
			tableLayoutPanel1.Controls.Add(label3, 0, 5);
			tableLayoutPanel1.Controls.Add(label4, 1, 2);
			tableLayoutPanel1.Controls.Add(label5, 2, 2);
			tableLayoutPanel1.Controls.Add(this._sampleLength1, 1, 3);
			tableLayoutPanel1.Controls.Add(this._sampleLength2, 1, 4);
			tableLayoutPanel1.Controls.Add(this._sampleLength3, 1, 5);
			tableLayoutPanel1.Controls.Add(this._extension1, 2, 3);
			tableLayoutPanel1.Controls.Add(this._extension2, 2, 4);
			tableLayoutPanel1.Controls.Add(this._extension3, 2, 5);
			tableLayoutPanel1.Controls.Add(label8, 3, 2);
			tableLayoutPanel1.Controls.Add(this._sample1On, 3, 3);
			tableLayoutPanel1.Controls.Add(this._sample2On, 3, 4);
			tableLayoutPanel1.Controls.Add(this._sample3On, 3, 5);
			tableLayoutPanel1.Controls.Add(label16, 0, 0);
			tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 7;
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel1.Size = new System.Drawing.Size(479, 266);
			tableLayoutPanel1.TabIndex = 0;
			// 
			// label1
			// 
			label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(3, 95);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(45, 13);
			label1.TabIndex = 0;
			label1.Text = "Sample:";
			// 
			// label2
			// 
			label2.Anchor = System.Windows.Forms.AnchorStyles.Right;
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(3, 133);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(45, 13);
			label2.TabIndex = 1;
			label2.Text = "Sample:";
			// 
			// label3
			// 
			label3.Anchor = System.Windows.Forms.AnchorStyles.Right;
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(3, 171);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(45, 13);
			label3.TabIndex = 2;
			label3.Text = "Sample:";
			// 
			// label4
			// 
			label4.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(87, 70);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(113, 13);
			label4.TabIndex = 3;
			label4.Text = "Initial Length - L0 [mm]";
			// 
			// label5
			// 
			label5.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(274, 70);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(111, 13);
			label5.TabIndex = 4;
			label5.Text = "Maximal Extension [%]";
			// 
			// _sampleLength1
			// 
			this._sampleLength1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._sampleLength1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._sampleLength1.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._sampleLength1.Location = new System.Drawing.Point(81, 86);
			this._sampleLength1.Margin = new System.Windows.Forms.Padding(30, 3, 30, 3);
			this._sampleLength1.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this._sampleLength1.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this._sampleLength1.Name = "_sampleLength1";
			this._sampleLength1.Size = new System.Drawing.Size(126, 32);
			this._sampleLength1.TabIndex = 6;
			this._sampleLength1.Value = new decimal(new int[] { 50, 0, 0, 0 });
			// 
			// _sampleLength2
			// 
			this._sampleLength2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._sampleLength2.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._sampleLength2.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._sampleLength2.Location = new System.Drawing.Point(81, 124);
			this._sampleLength2.Margin = new System.Windows.Forms.Padding(30, 3, 30, 3);
			this._sampleLength2.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this._sampleLength2.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this._sampleLength2.Name = "_sampleLength2";
			this._sampleLength2.Size = new System.Drawing.Size(126, 32);
			this._sampleLength2.TabIndex = 7;
			this._sampleLength2.Value = new decimal(new int[] { 50, 0, 0, 0 });
			// 
			// _sampleLength3
			// 
			this._sampleLength3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._sampleLength3.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._sampleLength3.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._sampleLength3.Location = new System.Drawing.Point(81, 162);
			this._sampleLength3.Margin = new System.Windows.Forms.Padding(30, 3, 30, 3);
			this._sampleLength3.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this._sampleLength3.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this._sampleLength3.Name = "_sampleLength3";
			this._sampleLength3.Size = new System.Drawing.Size(126, 32);
			this._sampleLength3.TabIndex = 8;
			this._sampleLength3.Value = new decimal(new int[] { 30, 0, 0, 0 });
			// 
			// _extension1
			// 
			this._extension1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._extension1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._extension1.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._extension1.Location = new System.Drawing.Point(267, 86);
			this._extension1.Margin = new System.Windows.Forms.Padding(30, 3, 30, 3);
			this._extension1.Maximum = new decimal(new int[] { 2000, 0, 0, 0 });
			this._extension1.Name = "_extension1";
			this._extension1.Size = new System.Drawing.Size(126, 32);
			this._extension1.TabIndex = 10;
			this._extension1.Value = new decimal(new int[] { 20, 0, 0, 0 });
			// 
			// _extension2
			// 
			this._extension2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._extension2.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._extension2.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._extension2.Location = new System.Drawing.Point(267, 124);
			this._extension2.Margin = new System.Windows.Forms.Padding(30, 3, 30, 3);
			this._extension2.Maximum = new decimal(new int[] { 2000, 0, 0, 0 });
			this._extension2.Name = "_extension2";
			this._extension2.Size = new System.Drawing.Size(126, 32);
			this._extension2.TabIndex = 11;
			this._extension2.Value = new decimal(new int[] { 800, 0, 0, 0 });
			// 
			// _extension3
			// 
			this._extension3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._extension3.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._extension3.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._extension3.Location = new System.Drawing.Point(267, 162);
			this._extension3.Margin = new System.Windows.Forms.Padding(30, 3, 30, 3);
			this._extension3.Maximum = new decimal(new int[] { 2000, 0, 0, 0 });
			this._extension3.Name = "_extension3";
			this._extension3.Size = new System.Drawing.Size(126, 32);
			this._extension3.TabIndex = 12;
			this._extension3.Value = new decimal(new int[] { 200, 0, 0, 0 });
			// 
			// label8
			// 
			label8.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(426, 70);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(49, 13);
			label8.TabIndex = 13;
			label8.Text = "Selected";
			// 
			// _sample1On
			// 
			this._sample1On.Anchor = System.Windows.Forms.AnchorStyles.None;
			this._sample1On.AutoSize = true;
			this._sample1On.Location = new System.Drawing.Point(443, 95);
			this._sample1On.Name = "_sample1On";
			this._sample1On.Size = new System.Drawing.Size(15, 14);
			this._sample1On.TabIndex = 14;
			this._sample1On.UseVisualStyleBackColor = true;
			// 
			// _sample2On
			// 
			this._sample2On.Anchor = System.Windows.Forms.AnchorStyles.None;
			this._sample2On.AutoSize = true;
			this._sample2On.Location = new System.Drawing.Point(443, 133);
			this._sample2On.Name = "_sample2On";
			this._sample2On.Size = new System.Drawing.Size(15, 14);
			this._sample2On.TabIndex = 15;
			this._sample2On.UseVisualStyleBackColor = true;
			// 
			// _sample3On
			// 
			this._sample3On.Anchor = System.Windows.Forms.AnchorStyles.None;
			this._sample3On.AutoSize = true;
			this._sample3On.Location = new System.Drawing.Point(443, 171);
			this._sample3On.Name = "_sample3On";
			this._sample3On.Size = new System.Drawing.Size(15, 14);
			this._sample3On.TabIndex = 16;
			this._sample3On.UseVisualStyleBackColor = true;
			// 
			// label16
			// 
			label16.AutoSize = true;
			label16.BackColor = System.Drawing.SystemColors.Info;
			label16.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tableLayoutPanel1.SetColumnSpan(label16, 4);
			label16.Dock = System.Windows.Forms.DockStyle.Fill;
			label16.Location = new System.Drawing.Point(3, 0);
			label16.Name = "label16";
			label16.Size = new System.Drawing.Size(473, 50);
			label16.TabIndex = 21;
			label16.Text = "Specify parameters of one or more samples. Typically, when a number of samples are to be measured, the smallest one and the longest ones are entered. Sample order is not important.";
			label16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tableLayoutPanel2
			// 
			tableLayoutPanel2.ColumnCount = 3;
			tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel2.Controls.Add(this._resolutionChart, 2, 0);
			tableLayoutPanel2.Controls.Add(this._advancedViewToggle, 0, 1);
			tableLayoutPanel2.Controls.Add(this._log10Axes, 2, 1);
			tableLayoutPanel2.Controls.Add(this._foundSystemsList, 0, 0);
			tableLayoutPanel2.Controls.Add(this._experimentalViewToggle, 1, 1);
			tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 2;
			tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel2.Size = new System.Drawing.Size(479, 279);
			tableLayoutPanel2.TabIndex = 1;
			// 
			// _resolutionChart
			// 
			this._resolutionChart.Dock = System.Windows.Forms.DockStyle.Fill;
			this._resolutionChart.HighlightedSymbolSize = 5D;
			this._resolutionChart.HighQualityPointCount = 0;
			this._resolutionChart.IsEnabledHPan = true;
			this._resolutionChart.IsEnabledHZoom = true;
			this._resolutionChart.IsEnabledVPan = true;
			this._resolutionChart.IsEnabledVZoom = true;
			this._resolutionChart.Location = new System.Drawing.Point(76, 3);
			this._resolutionChart.Name = "_resolutionChart";
			this._resolutionChart.NumberOfDecimalPlaces = 4;
			this._resolutionChart.Size = new System.Drawing.Size(400, 250);
			this._resolutionChart.TabIndex = 1;
			this._resolutionChart.Title = null;
			this._resolutionChart.UseExactNumberOfDecimalPlaces = false;
			this._resolutionChart.UseSuperExponentialFormat = false;
			// 
			// _advancedViewToggle
			// 
			this._advancedViewToggle.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._advancedViewToggle.AutoSize = true;
			this._advancedViewToggle.Location = new System.Drawing.Point(3, 259);
			this._advancedViewToggle.Name = "_advancedViewToggle";
			this._advancedViewToggle.Size = new System.Drawing.Size(75, 17);
			this._advancedViewToggle.TabIndex = 2;
			this._advancedViewToggle.Text = "Advanced";
			this._toolTip.SetToolTip(this._advancedViewToggle, "Shows all configurations even those which do not comply with specified parameters.");
			this._advancedViewToggle.UseVisualStyleBackColor = true;
			// 
			// _log10Axes
			// 
			this._log10Axes.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._log10Axes.AutoSize = true;
			this._log10Axes.Location = new System.Drawing.Point(420, 259);
			this._log10Axes.Name = "_log10Axes";
			this._log10Axes.Size = new System.Drawing.Size(56, 17);
			this._log10Axes.TabIndex = 3;
			this._log10Axes.Text = "Log10";
			this._log10Axes.UseVisualStyleBackColor = true;
			// 
			// _foundSystemsList
			// 
			tableLayoutPanel2.SetColumnSpan(this._foundSystemsList, 2);
			this._foundSystemsList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._foundSystemsList.FullRowSelect = true;
			this._foundSystemsList.GridLines = true;
			this._foundSystemsList.HideSelection = false;
			this._foundSystemsList.LargeImageList = this._layoutImageList;
			this._foundSystemsList.Location = new System.Drawing.Point(3, 3);
			this._foundSystemsList.MultiSelect = false;
			this._foundSystemsList.Name = "_foundSystemsList";
			this._foundSystemsList.Size = new System.Drawing.Size(67, 250);
			this._foundSystemsList.StateImageList = this._layoutImageList;
			this._foundSystemsList.TabIndex = 0;
			this._foundSystemsList.UseCompatibleStateImageBehavior = false;
			this._foundSystemsList.View = System.Windows.Forms.View.Details;
			// 
			// _layoutImageList
			// 
			this._layoutImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("Layout00_SingleCamera.ico")));
			this._layoutImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("Layout01_ExtendedFieldOfView.ico")));
			this._layoutImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("Layout02_SmallDeformationsNonOverlapping.ico")));
			this._layoutImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("Layout03_LargeDeformationsOverlapping.ico")));
			this._layoutImageList.TransparentColor = System.Drawing.Color.Transparent;
			this._layoutImageList.Images.SetKeyName(0, "Layout00_SingleCamera.ico");
			this._layoutImageList.Images.SetKeyName(1, "Layout01_ExtendedFieldOfView.ico");
			this._layoutImageList.Images.SetKeyName(2, "Layout02_SmallDeformationsNonOverlapping.ico");
			this._layoutImageList.Images.SetKeyName(3, "Layout03_LargeDeformationsOverlapping.ico");
			// 
			// _experimentalViewToggle
			// 
			this._experimentalViewToggle.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._experimentalViewToggle.AutoSize = true;
			this._experimentalViewToggle.Location = new System.Drawing.Point(84, 259);
			this._experimentalViewToggle.Name = "_experimentalViewToggle";
			this._experimentalViewToggle.Size = new System.Drawing.Size(1, 17);
			this._experimentalViewToggle.TabIndex = 4;
			this._experimentalViewToggle.Text = "Experimental";
			this._toolTip.SetToolTip(this._experimentalViewToggle, "Shows experimental system configurations.");
			this._experimentalViewToggle.UseVisualStyleBackColor = true;
			// 
			// label10
			// 
			label10.Anchor = System.Windows.Forms.AnchorStyles.Right;
			label10.AutoSize = true;
			label10.Location = new System.Drawing.Point(3, 82);
			label10.Name = "label10";
			label10.Size = new System.Drawing.Size(142, 13);
			label10.TabIndex = 20;
			label10.Text = "Maximal Sample Width [mm]:";
			// 
			// label11
			// 
			label11.Anchor = System.Windows.Forms.AnchorStyles.Right;
			label11.AutoSize = true;
			label11.Location = new System.Drawing.Point(3, 83);
			label11.Name = "label11";
			label11.Size = new System.Drawing.Size(151, 13);
			label11.TabIndex = 18;
			label11.Text = "Testing Standard Norm Grade:";
			// 
			// tableLayoutPanel3
			// 
			tableLayoutPanel3.ColumnCount = 2;
			tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel3.Controls.Add(this._maxWidth, 1, 2);
			tableLayoutPanel3.Controls.Add(label10, 0, 2);
			tableLayoutPanel3.Controls.Add(label21, 0, 0);
			tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel3.Name = "tableLayoutPanel3";
			tableLayoutPanel3.RowCount = 4;
			tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel3.Size = new System.Drawing.Size(592, 361);
			tableLayoutPanel3.TabIndex = 22;
			// 
			// _maxWidth
			// 
			this._maxWidth.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._maxWidth.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._maxWidth.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._maxWidth.Location = new System.Drawing.Point(151, 73);
			this._maxWidth.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this._maxWidth.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this._maxWidth.Name = "_maxWidth";
			this._maxWidth.Size = new System.Drawing.Size(438, 32);
			this._maxWidth.TabIndex = 21;
			this._maxWidth.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// label21
			// 
			label21.AutoSize = true;
			label21.BackColor = System.Drawing.SystemColors.Info;
			label21.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tableLayoutPanel3.SetColumnSpan(label21, 2);
			label21.Dock = System.Windows.Forms.DockStyle.Fill;
			label21.Location = new System.Drawing.Point(3, 0);
			label21.Name = "label21";
			label21.Size = new System.Drawing.Size(586, 50);
			label21.TabIndex = 23;
			label21.Text = "Specify the maximal expected sample with. This influences only maximal FPS (frames per second corresponding to Hz), does not affect resolution.";
			label21.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tableLayoutPanel4
			// 
			tableLayoutPanel4.ColumnCount = 2;
			tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel4.Controls.Add(label11, 0, 2);
			tableLayoutPanel4.Controls.Add(this._testingStandard, 1, 2);
			tableLayoutPanel4.Controls.Add(label22, 0, 0);
			tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel4.Name = "tableLayoutPanel4";
			tableLayoutPanel4.RowCount = 4;
			tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel4.Size = new System.Drawing.Size(592, 361);
			tableLayoutPanel4.TabIndex = 20;
			// 
			// _testingStandard
			// 
			this._testingStandard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._testingStandard.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._testingStandard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._testingStandard.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._testingStandard.FormattingEnabled = true;
			this._testingStandard.Location = new System.Drawing.Point(160, 73);
			this._testingStandard.Name = "_testingStandard";
			this._testingStandard.Size = new System.Drawing.Size(429, 33);
			this._testingStandard.TabIndex = 19;
			// 
			// label22
			// 
			label22.AutoSize = true;
			label22.BackColor = System.Drawing.SystemColors.Info;
			label22.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tableLayoutPanel4.SetColumnSpan(label22, 2);
			label22.Dock = System.Windows.Forms.DockStyle.Fill;
			label22.Location = new System.Drawing.Point(3, 0);
			label22.Name = "label22";
			label22.Size = new System.Drawing.Size(586, 50);
			label22.TabIndex = 24;
			label22.Text = "Select appropriate testing standard. Both European and American norms are provided. Only systems compliant with the grade will be shown.";
			label22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tableLayoutPanel5
			// 
			tableLayoutPanel5.ColumnCount = 2;
			tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel5.Controls.Add(this._workingDistanceMm, 1, 2);
			tableLayoutPanel5.Controls.Add(label6, 0, 2);
			tableLayoutPanel5.Controls.Add(label23, 0, 0);
			tableLayoutPanel5.Controls.Add(this._fixedWorkingDistancesMm, 1, 3);
			tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel5.Name = "tableLayoutPanel5";
			tableLayoutPanel5.RowCount = 5;
			tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel5.Size = new System.Drawing.Size(592, 361);
			tableLayoutPanel5.TabIndex = 23;
			// 
			// _workingDistanceMm
			// 
			this._workingDistanceMm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._workingDistanceMm.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._workingDistanceMm.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._workingDistanceMm.Location = new System.Drawing.Point(175, 73);
			this._workingDistanceMm.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
			this._workingDistanceMm.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
			this._workingDistanceMm.Name = "_workingDistanceMm";
			this._workingDistanceMm.Size = new System.Drawing.Size(414, 32);
			this._workingDistanceMm.TabIndex = 21;
			this._workingDistanceMm.Value = new decimal(new int[] { 300, 0, 0, 0 });
			// 
			// label6
			// 
			label6.Anchor = System.Windows.Forms.AnchorStyles.Right;
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(3, 102);
			label6.Name = "label6";
			tableLayoutPanel5.SetRowSpan(label6, 2);
			label6.Size = new System.Drawing.Size(166, 13);
			label6.TabIndex = 20;
			label6.Text = "Preferred Working Distance [mm]:";
			// 
			// label23
			// 
			label23.AutoSize = true;
			label23.BackColor = System.Drawing.SystemColors.Info;
			label23.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tableLayoutPanel5.SetColumnSpan(label23, 2);
			label23.Dock = System.Windows.Forms.DockStyle.Fill;
			label23.Location = new System.Drawing.Point(3, 0);
			label23.Name = "label23";
			label23.Size = new System.Drawing.Size(586, 50);
			label23.TabIndex = 25;
			label23.Text = "Specify preferred working distance from the camera image plane to the sample. This only impacts lens selection.";
			label23.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _fixedWorkingDistancesMm
			// 
			this._fixedWorkingDistancesMm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._fixedWorkingDistancesMm.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._fixedWorkingDistancesMm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._fixedWorkingDistancesMm.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
			this._fixedWorkingDistancesMm.FormattingEnabled = true;
			this._fixedWorkingDistancesMm.Location = new System.Drawing.Point(175, 111);
			this._fixedWorkingDistancesMm.Name = "_fixedWorkingDistancesMm";
			this._fixedWorkingDistancesMm.Size = new System.Drawing.Size(414, 33);
			this._fixedWorkingDistancesMm.TabIndex = 26;
			// 
			// tableLayoutPanel6
			// 
			tableLayoutPanel6.ColumnCount = 4;
			tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tableLayoutPanel6.Controls.Add(label19, 0, 5);
			tableLayoutPanel6.Controls.Add(this._calibrationGridD, 3, 4);
			tableLayoutPanel6.Controls.Add(this._calibrationGridC, 3, 3);
			tableLayoutPanel6.Controls.Add(this._calibrationGridB, 3, 2);
			tableLayoutPanel6.Controls.Add(this._calibrationGridA, 3, 1);
			tableLayoutPanel6.Controls.Add(this._focalLengthB, 2, 2);
			tableLayoutPanel6.Controls.Add(this._focalLengthA, 2, 1);
			tableLayoutPanel6.Controls.Add(label17, 3, 0);
			tableLayoutPanel6.Controls.Add(label15, 2, 0);
			tableLayoutPanel6.Controls.Add(label7, 0, 0);
			tableLayoutPanel6.Controls.Add(this._cameraLabelA, 0, 1);
			tableLayoutPanel6.Controls.Add(this._cameraLabelB, 0, 2);
			tableLayoutPanel6.Controls.Add(this._cameraLabelC, 0, 3);
			tableLayoutPanel6.Controls.Add(this._cameraLabelD, 0, 4);
			tableLayoutPanel6.Controls.Add(this._layoutPicture, 1, 0);
			tableLayoutPanel6.Controls.Add(this._selectedCameraA, 1, 1);
			tableLayoutPanel6.Controls.Add(this._selectedCameraB, 1, 2);
			tableLayoutPanel6.Controls.Add(this._selectedCameraC, 1, 3);
			tableLayoutPanel6.Controls.Add(this._selectedCameraD, 1, 4);
			tableLayoutPanel6.Controls.Add(this._focalLengthC, 2, 3);
			tableLayoutPanel6.Controls.Add(this._focalLengthD, 2, 4);
			tableLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel6.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel6.Name = "tableLayoutPanel6";
			tableLayoutPanel6.RowCount = 6;
			tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel6.Size = new System.Drawing.Size(479, 279);
			tableLayoutPanel6.TabIndex = 0;
			// 
			// label19
			// 
			label19.AutoSize = true;
			label19.BackColor = System.Drawing.SystemColors.Info;
			label19.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tableLayoutPanel6.SetColumnSpan(label19, 4);
			label19.Dock = System.Windows.Forms.DockStyle.Fill;
			label19.Location = new System.Drawing.Point(3, 228);
			label19.Name = "label19";
			label19.Size = new System.Drawing.Size(473, 51);
			label19.TabIndex = 22;
			label19.Text = "Hover mouse over a camera label for detailed information about configuration.";
			label19.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _calibrationGridD
			// 
			this._calibrationGridD.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._calibrationGridD.BackColor = System.Drawing.Color.LightGray;
			this._calibrationGridD.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._calibrationGridD.ForeColor = System.Drawing.Color.Black;
			this._calibrationGridD.Location = new System.Drawing.Point(378, 193);
			this._calibrationGridD.Name = "_calibrationGridD";
			this._calibrationGridD.ReadOnly = true;
			this._calibrationGridD.Size = new System.Drawing.Size(98, 32);
			this._calibrationGridD.TabIndex = 21;
			this._calibrationGridD.Text = "22";
			this._calibrationGridD.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._calibrationGridD.WordWrap = false;
			// 
			// _calibrationGridC
			// 
			this._calibrationGridC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._calibrationGridC.BackColor = System.Drawing.Color.LightGray;
			this._calibrationGridC.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._calibrationGridC.ForeColor = System.Drawing.Color.Black;
			this._calibrationGridC.Location = new System.Drawing.Point(378, 155);
			this._calibrationGridC.Name = "_calibrationGridC";
			this._calibrationGridC.ReadOnly = true;
			this._calibrationGridC.Size = new System.Drawing.Size(98, 32);
			this._calibrationGridC.TabIndex = 20;
			this._calibrationGridC.Text = "22";
			this._calibrationGridC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._calibrationGridC.WordWrap = false;
			// 
			// _calibrationGridB
			// 
			this._calibrationGridB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._calibrationGridB.BackColor = System.Drawing.Color.LightGray;
			this._calibrationGridB.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._calibrationGridB.ForeColor = System.Drawing.Color.Black;
			this._calibrationGridB.Location = new System.Drawing.Point(378, 117);
			this._calibrationGridB.Name = "_calibrationGridB";
			this._calibrationGridB.ReadOnly = true;
			this._calibrationGridB.Size = new System.Drawing.Size(98, 32);
			this._calibrationGridB.TabIndex = 19;
			this._calibrationGridB.Text = "22";
			this._calibrationGridB.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._calibrationGridB.WordWrap = false;
			// 
			// _calibrationGridA
			// 
			this._calibrationGridA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._calibrationGridA.BackColor = System.Drawing.Color.LightGray;
			this._calibrationGridA.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._calibrationGridA.ForeColor = System.Drawing.Color.Black;
			this._calibrationGridA.Location = new System.Drawing.Point(378, 79);
			this._calibrationGridA.Name = "_calibrationGridA";
			this._calibrationGridA.ReadOnly = true;
			this._calibrationGridA.Size = new System.Drawing.Size(98, 32);
			this._calibrationGridA.TabIndex = 18;
			this._calibrationGridA.Text = "22";
			this._calibrationGridA.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._calibrationGridA.WordWrap = false;
			// 
			// _focalLengthB
			// 
			this._focalLengthB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._focalLengthB.BackColor = System.Drawing.Color.LightGray;
			this._focalLengthB.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._focalLengthB.ForeColor = System.Drawing.Color.SteelBlue;
			this._focalLengthB.Location = new System.Drawing.Point(274, 117);
			this._focalLengthB.Name = "_focalLengthB";
			this._focalLengthB.ReadOnly = true;
			this._focalLengthB.Size = new System.Drawing.Size(98, 32);
			this._focalLengthB.TabIndex = 16;
			this._focalLengthB.Text = "35mm";
			this._focalLengthB.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._focalLengthB.WordWrap = false;
			// 
			// _focalLengthA
			// 
			this._focalLengthA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._focalLengthA.BackColor = System.Drawing.Color.LightGray;
			this._focalLengthA.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._focalLengthA.ForeColor = System.Drawing.Color.SteelBlue;
			this._focalLengthA.Location = new System.Drawing.Point(274, 79);
			this._focalLengthA.Name = "_focalLengthA";
			this._focalLengthA.ReadOnly = true;
			this._focalLengthA.Size = new System.Drawing.Size(98, 32);
			this._focalLengthA.TabIndex = 14;
			this._focalLengthA.Text = "35mm";
			this._focalLengthA.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._focalLengthA.WordWrap = false;
			// 
			// label17
			// 
			label17.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			label17.AutoSize = true;
			label17.Location = new System.Drawing.Point(386, 50);
			label17.Name = "label17";
			label17.Size = new System.Drawing.Size(81, 26);
			label17.TabIndex = 13;
			label17.Text = "Calibration Grid Size [mm]";
			// 
			// label15
			// 
			label15.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			label15.AutoSize = true;
			label15.Location = new System.Drawing.Point(275, 63);
			label15.Name = "label15";
			label15.Size = new System.Drawing.Size(95, 13);
			label15.TabIndex = 11;
			label15.Text = "Lens Focal Length";
			// 
			// label7
			// 
			label7.Anchor = System.Windows.Forms.AnchorStyles.Right;
			label7.AutoSize = true;
			label7.Location = new System.Drawing.Point(18, 31);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(42, 13);
			label7.TabIndex = 1;
			label7.Text = "Layout:";
			// 
			// _cameraLabelA
			// 
			this._cameraLabelA.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._cameraLabelA.AutoSize = true;
			this._cameraLabelA.Location = new System.Drawing.Point(4, 88);
			this._cameraLabelA.Name = "_cameraLabelA";
			this._cameraLabelA.Size = new System.Drawing.Size(56, 13);
			this._cameraLabelA.TabIndex = 2;
			this._cameraLabelA.Text = "Camera A:";
			// 
			// _cameraLabelB
			// 
			this._cameraLabelB.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._cameraLabelB.AutoSize = true;
			this._cameraLabelB.Location = new System.Drawing.Point(4, 126);
			this._cameraLabelB.Name = "_cameraLabelB";
			this._cameraLabelB.Size = new System.Drawing.Size(56, 13);
			this._cameraLabelB.TabIndex = 3;
			this._cameraLabelB.Text = "Camera B:";
			// 
			// _cameraLabelC
			// 
			this._cameraLabelC.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._cameraLabelC.AutoSize = true;
			this._cameraLabelC.Location = new System.Drawing.Point(4, 164);
			this._cameraLabelC.Name = "_cameraLabelC";
			this._cameraLabelC.Size = new System.Drawing.Size(56, 13);
			this._cameraLabelC.TabIndex = 4;
			this._cameraLabelC.Text = "Camera C:";
			// 
			// _cameraLabelD
			// 
			this._cameraLabelD.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this._cameraLabelD.AutoSize = true;
			this._cameraLabelD.Location = new System.Drawing.Point(3, 202);
			this._cameraLabelD.Name = "_cameraLabelD";
			this._cameraLabelD.Size = new System.Drawing.Size(57, 13);
			this._cameraLabelD.TabIndex = 5;
			this._cameraLabelD.Text = "Camera D:";
			// 
			// _layoutPicture
			// 
			this._layoutPicture.Anchor = System.Windows.Forms.AnchorStyles.None;
			this._layoutPicture.BackColor = System.Drawing.Color.White;
			this._layoutPicture.Image = ((System.Drawing.Image)(resources.GetObject("_layoutPicture.Image")));
			this._layoutPicture.Location = new System.Drawing.Point(117, 3);
			this._layoutPicture.MinimumSize = new System.Drawing.Size(70, 70);
			this._layoutPicture.Name = "_layoutPicture";
			this._layoutPicture.Size = new System.Drawing.Size(100, 70);
			this._layoutPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this._layoutPicture.TabIndex = 6;
			this._layoutPicture.TabStop = false;
			// 
			// _selectedCameraA
			// 
			this._selectedCameraA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._selectedCameraA.BackColor = System.Drawing.Color.LightGray;
			this._selectedCameraA.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._selectedCameraA.ForeColor = System.Drawing.Color.ForestGreen;
			this._selectedCameraA.Location = new System.Drawing.Point(66, 79);
			this._selectedCameraA.Name = "_selectedCameraA";
			this._selectedCameraA.ReadOnly = true;
			this._selectedCameraA.Size = new System.Drawing.Size(202, 32);
			this._selectedCameraA.TabIndex = 7;
			this._selectedCameraA.Text = "BFLY/MCR125-SQ";
			this._selectedCameraA.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._selectedCameraA.WordWrap = false;
			// 
			// _selectedCameraB
			// 
			this._selectedCameraB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._selectedCameraB.BackColor = System.Drawing.Color.LightGray;
			this._selectedCameraB.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._selectedCameraB.ForeColor = System.Drawing.Color.ForestGreen;
			this._selectedCameraB.Location = new System.Drawing.Point(66, 117);
			this._selectedCameraB.Name = "_selectedCameraB";
			this._selectedCameraB.ReadOnly = true;
			this._selectedCameraB.Size = new System.Drawing.Size(202, 32);
			this._selectedCameraB.TabIndex = 8;
			this._selectedCameraB.Text = "BFLY/MCR125-SQ";
			this._selectedCameraB.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._selectedCameraB.WordWrap = false;
			// 
			// _selectedCameraC
			// 
			this._selectedCameraC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._selectedCameraC.BackColor = System.Drawing.Color.LightGray;
			this._selectedCameraC.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._selectedCameraC.ForeColor = System.Drawing.Color.ForestGreen;
			this._selectedCameraC.Location = new System.Drawing.Point(66, 155);
			this._selectedCameraC.Name = "_selectedCameraC";
			this._selectedCameraC.ReadOnly = true;
			this._selectedCameraC.Size = new System.Drawing.Size(202, 32);
			this._selectedCameraC.TabIndex = 9;
			this._selectedCameraC.Text = "BFLY/MCR125-SQ";
			this._selectedCameraC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._selectedCameraC.WordWrap = false;
			// 
			// _selectedCameraD
			// 
			this._selectedCameraD.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._selectedCameraD.BackColor = System.Drawing.Color.LightGray;
			this._selectedCameraD.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._selectedCameraD.ForeColor = System.Drawing.Color.ForestGreen;
			this._selectedCameraD.Location = new System.Drawing.Point(66, 193);
			this._selectedCameraD.Name = "_selectedCameraD";
			this._selectedCameraD.ReadOnly = true;
			this._selectedCameraD.Size = new System.Drawing.Size(202, 32);
			this._selectedCameraD.TabIndex = 10;
			this._selectedCameraD.Text = "BFLY/MCR125-SQ";
			this._selectedCameraD.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._selectedCameraD.WordWrap = false;
			// 
			// _focalLengthC
			// 
			this._focalLengthC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._focalLengthC.BackColor = System.Drawing.Color.LightGray;
			this._focalLengthC.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._focalLengthC.ForeColor = System.Drawing.Color.SteelBlue;
			this._focalLengthC.Location = new System.Drawing.Point(274, 155);
			this._focalLengthC.Name = "_focalLengthC";
			this._focalLengthC.ReadOnly = true;
			this._focalLengthC.Size = new System.Drawing.Size(98, 32);
			this._focalLengthC.TabIndex = 17;
			this._focalLengthC.Text = "35mm";
			this._focalLengthC.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._focalLengthC.WordWrap = false;
			// 
			// _focalLengthD
			// 
			this._focalLengthD.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._focalLengthD.BackColor = System.Drawing.Color.LightGray;
			this._focalLengthD.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._focalLengthD.ForeColor = System.Drawing.Color.SteelBlue;
			this._focalLengthD.Location = new System.Drawing.Point(274, 193);
			this._focalLengthD.Name = "_focalLengthD";
			this._focalLengthD.ReadOnly = true;
			this._focalLengthD.Size = new System.Drawing.Size(98, 32);
			this._focalLengthD.TabIndex = 15;
			this._focalLengthD.Text = "35mm";
			this._focalLengthD.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._focalLengthD.WordWrap = false;
			// 
			// tableLayoutPanel7
			// 
			tableLayoutPanel7.ColumnCount = 2;
			tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel7.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel7.Controls.Add(label20, 0, 0);
			tableLayoutPanel7.Controls.Add(this._totalFieldOfViewMm, 1, 2);
			tableLayoutPanel7.Controls.Add(label13, 0, 2);
			tableLayoutPanel7.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel7.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel7.Name = "tableLayoutPanel7";
			tableLayoutPanel7.RowCount = 4;
			tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel7.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel7.Size = new System.Drawing.Size(586, 408);
			tableLayoutPanel7.TabIndex = 0;
			// 
			// label20
			// 
			label20.AutoSize = true;
			label20.BackColor = System.Drawing.SystemColors.Info;
			label20.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tableLayoutPanel7.SetColumnSpan(label20, 2);
			label20.Dock = System.Windows.Forms.DockStyle.Fill;
			label20.Location = new System.Drawing.Point(3, 0);
			label20.Name = "label20";
			label20.Size = new System.Drawing.Size(580, 50);
			label20.TabIndex = 22;
			label20.Text = resources.GetString("label20.Text");
			label20.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _totalFieldOfViewMm
			// 
			this._totalFieldOfViewMm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this._totalFieldOfViewMm.BackColor = System.Drawing.Color.LightGray;
			this._totalFieldOfViewMm.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._totalFieldOfViewMm.ForeColor = System.Drawing.Color.SteelBlue;
			this._totalFieldOfViewMm.Location = new System.Drawing.Point(106, 73);
			this._totalFieldOfViewMm.Name = "_totalFieldOfViewMm";
			this._totalFieldOfViewMm.ReadOnly = true;
			this._totalFieldOfViewMm.Size = new System.Drawing.Size(477, 32);
			this._totalFieldOfViewMm.TabIndex = 21;
			this._totalFieldOfViewMm.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this._totalFieldOfViewMm.WordWrap = false;
			// 
			// label13
			// 
			label13.Anchor = System.Windows.Forms.AnchorStyles.Right;
			label13.AutoSize = true;
			label13.Location = new System.Drawing.Point(3, 82);
			label13.Name = "label13";
			label13.Size = new System.Drawing.Size(97, 13);
			label13.TabIndex = 20;
			label13.Text = "Total Field of View:";
			// 
			// tableLayoutPanel8
			// 
			tableLayoutPanel8.ColumnCount = 3;
			tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel8.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel8.Controls.Add(this._samplesLocationDescription, 0, 3);
			tableLayoutPanel8.Controls.Add(this._samplesLocationPointOrTotalDistanceMm, 2, 4);
			tableLayoutPanel8.Controls.Add(this._samplesLocationDistanceLabel, 2, 3);
			tableLayoutPanel8.Controls.Add(label9, 0, 0);
			tableLayoutPanel8.Controls.Add(this._samplesLocationType, 0, 2);
			tableLayoutPanel8.Controls.Add(this._samplesLocationPicture, 1, 3);
			tableLayoutPanel8.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel8.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel8.Name = "tableLayoutPanel8";
			tableLayoutPanel8.RowCount = 5;
			tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel8.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tableLayoutPanel8.Size = new System.Drawing.Size(592, 361);
			tableLayoutPanel8.TabIndex = 0;
			// 
			// _samplesLocationDescription
			// 
			this._samplesLocationDescription.AutoSize = true;
			this._samplesLocationDescription.BackColor = System.Drawing.SystemColors.Control;
			this._samplesLocationDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._samplesLocationDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this._samplesLocationDescription.Location = new System.Drawing.Point(3, 100);
			this._samplesLocationDescription.Margin = new System.Windows.Forms.Padding(3);
			this._samplesLocationDescription.Name = "_samplesLocationDescription";
			tableLayoutPanel8.SetRowSpan(this._samplesLocationDescription, 2);
			this._samplesLocationDescription.Size = new System.Drawing.Size(186, 258);
			this._samplesLocationDescription.TabIndex = 23;
			this._samplesLocationDescription.Text = "PLACEHOLDER";
			this._samplesLocationDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _samplesLocationPointOrTotalDistanceMm
			// 
			this._samplesLocationPointOrTotalDistanceMm.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this._samplesLocationPointOrTotalDistanceMm.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this._samplesLocationPointOrTotalDistanceMm.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._samplesLocationPointOrTotalDistanceMm.IgnoreMouseWheelWhenNotFocused = false;
			this._samplesLocationPointOrTotalDistanceMm.Location = new System.Drawing.Point(414, 232);
			this._samplesLocationPointOrTotalDistanceMm.Margin = new System.Windows.Forms.Padding(30, 3, 30, 3);
			this._samplesLocationPointOrTotalDistanceMm.Name = "_samplesLocationPointOrTotalDistanceMm";
			this._samplesLocationPointOrTotalDistanceMm.Size = new System.Drawing.Size(147, 32);
			this._samplesLocationPointOrTotalDistanceMm.TabIndex = 19;
			// 
			// _samplesLocationDistanceLabel
			// 
			this._samplesLocationDistanceLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._samplesLocationDistanceLabel.AutoSize = true;
			this._samplesLocationDistanceLabel.Location = new System.Drawing.Point(445, 216);
			this._samplesLocationDistanceLabel.Name = "_samplesLocationDistanceLabel";
			this._samplesLocationDistanceLabel.Size = new System.Drawing.Size(86, 13);
			this._samplesLocationDistanceLabel.TabIndex = 18;
			this._samplesLocationDistanceLabel.Text = "PLACEHOLDER";
			// 
			// label9
			// 
			label9.AutoSize = true;
			label9.BackColor = System.Drawing.SystemColors.Info;
			label9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			tableLayoutPanel8.SetColumnSpan(label9, 3);
			label9.Dock = System.Windows.Forms.DockStyle.Fill;
			label9.Location = new System.Drawing.Point(3, 0);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(586, 50);
			label9.TabIndex = 20;
			label9.Text = "When using a testing machine, specify one of these options:";
			label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _samplesLocationType
			// 
			this._samplesLocationType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			tableLayoutPanel8.SetColumnSpan(this._samplesLocationType, 3);
			this._samplesLocationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._samplesLocationType.FormattingEnabled = true;
			this._samplesLocationType.Location = new System.Drawing.Point(3, 73);
			this._samplesLocationType.Name = "_samplesLocationType";
			this._samplesLocationType.Size = new System.Drawing.Size(586, 21);
			this._samplesLocationType.TabIndex = 25;
			// 
			// _samplesLocationPicture
			// 
			this._samplesLocationPicture.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this._samplesLocationPicture.Dock = System.Windows.Forms.DockStyle.Fill;
			this._samplesLocationPicture.Location = new System.Drawing.Point(195, 100);
			this._samplesLocationPicture.Name = "_samplesLocationPicture";
			tableLayoutPanel8.SetRowSpan(this._samplesLocationPicture, 2);
			this._samplesLocationPicture.Size = new System.Drawing.Size(186, 258);
			this._samplesLocationPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this._samplesLocationPicture.TabIndex = 26;
			this._samplesLocationPicture.TabStop = false;
			// 
			// _hwWizard
			// 
			this._hwWizard.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this._hwWizard.BackButton = this._backButton;
			this._hwWizard.BackButtonText = "Back";
			this._hwWizard.CancelButton = null;
			this._hwWizard.CancelButtonText = "";
			this._hwWizard.Controls.Add(this._overviewPage);
			this._hwWizard.Controls.Add(this._specimenEntryPage);
			this._hwWizard.Controls.Add(this._foundSystemsPage);
			this._hwWizard.Controls.Add(this._workingDistancePage);
			this._hwWizard.Controls.Add(this._standardSelectionPage);
			this._hwWizard.Controls.Add(this._specimenWidthPage);
			this._hwWizard.Controls.Add(this._specimenLocationPage);
			this._hwWizard.Controls.Add(this._fieldOfViewPage);
			this._hwWizard.FinishButtonText = "&To SW";
			this._hwWizard.Location = new System.Drawing.Point(12, 51);
			this._hwWizard.Name = "_hwWizard";
			this._hwWizard.NextButton = this._nextButton;
			this._hwWizard.Pages.Add(this._specimenEntryPage);
			this._hwWizard.Pages.Add(this._specimenLocationPage);
			this._hwWizard.Pages.Add(this._fieldOfViewPage);
			this._hwWizard.Pages.Add(this._specimenWidthPage);
			this._hwWizard.Pages.Add(this._standardSelectionPage);
			this._hwWizard.Pages.Add(this._foundSystemsPage);
			this._hwWizard.Pages.Add(this._workingDistancePage);
			this._hwWizard.Pages.Add(this._overviewPage);
			this._hwWizard.Size = new System.Drawing.Size(479, 279);
			this._hwWizard.TabIndex = 0;
			// 
			// _backButton
			// 
			this._backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._backButton.Location = new System.Drawing.Point(335, 336);
			this._backButton.Name = "_backButton";
			this._backButton.Size = new System.Drawing.Size(75, 23);
			this._backButton.TabIndex = 1;
			this._backButton.Tag = AeroWizard.WizardCommandButtonState.Enabled;
			this._backButton.Text = "Back";
			this._backButton.UseVisualStyleBackColor = true;
			// 
			// _specimenEntryPage
			// 
			this._specimenEntryPage.Controls.Add(tableLayoutPanel1);
			this._specimenEntryPage.HelpText = "";
			this._specimenEntryPage.Name = "_specimenEntryPage";
			this._specimenEntryPage.ShowCancel = false;
			this._specimenEntryPage.Size = new System.Drawing.Size(479, 279);
			this._specimenEntryPage.TabIndex = 0;
			this._specimenEntryPage.Text = "Sample Information";
			// 
			// _overviewPage
			// 
			this._overviewPage.Controls.Add(tableLayoutPanel6);
			this._overviewPage.IsFinishPage = true;
			this._overviewPage.Name = "_overviewPage";
			this._overviewPage.ShowCancel = false;
			this._overviewPage.Size = new System.Drawing.Size(479, 279);
			this._overviewPage.TabIndex = 7;
			this._overviewPage.Text = "HW Overview";
			// 
			// _foundSystemsPage
			// 
			this._foundSystemsPage.Controls.Add(tableLayoutPanel2);
			this._foundSystemsPage.Name = "_foundSystemsPage";
			this._foundSystemsPage.ShowCancel = false;
			this._foundSystemsPage.Size = new System.Drawing.Size(479, 279);
			this._foundSystemsPage.TabIndex = 2;
			this._foundSystemsPage.Text = "Available System Configurations";
			// 
			// _workingDistancePage
			// 
			this._workingDistancePage.Controls.Add(tableLayoutPanel5);
			this._workingDistancePage.Name = "_workingDistancePage";
			this._workingDistancePage.ShowCancel = false;
			this._workingDistancePage.Size = new System.Drawing.Size(592, 361);
			this._workingDistancePage.TabIndex = 6;
			this._workingDistancePage.Text = "Working Distance";
			// 
			// _standardSelectionPage
			// 
			this._standardSelectionPage.Controls.Add(tableLayoutPanel4);
			this._standardSelectionPage.Name = "_standardSelectionPage";
			this._standardSelectionPage.ShowCancel = false;
			this._standardSelectionPage.Size = new System.Drawing.Size(592, 361);
			this._standardSelectionPage.TabIndex = 5;
			this._standardSelectionPage.Text = "Required Norm Grade";
			// 
			// _specimenWidthPage
			// 
			this._specimenWidthPage.Controls.Add(tableLayoutPanel3);
			this._specimenWidthPage.Name = "_specimenWidthPage";
			this._specimenWidthPage.ShowCancel = false;
			this._specimenWidthPage.Size = new System.Drawing.Size(592, 361);
			this._specimenWidthPage.TabIndex = 4;
			this._specimenWidthPage.Text = "Sample Width";
			// 
			// _specimenLocationPage
			// 
			this._specimenLocationPage.Controls.Add(tableLayoutPanel8);
			this._specimenLocationPage.Name = "_specimenLocationPage";
			this._specimenLocationPage.ShowCancel = false;
			this._specimenLocationPage.Size = new System.Drawing.Size(592, 361);
			this._specimenLocationPage.TabIndex = 9;
			this._specimenLocationPage.Text = "Sample Location";
			// 
			// _fieldOfViewPage
			// 
			this._fieldOfViewPage.Controls.Add(tableLayoutPanel7);
			this._fieldOfViewPage.Name = "_fieldOfViewPage";
			this._fieldOfViewPage.ShowCancel = false;
			this._fieldOfViewPage.Size = new System.Drawing.Size(586, 408);
			this._fieldOfViewPage.TabIndex = 8;
			this._fieldOfViewPage.Text = "Field of View";
			// 
			// _nextButton
			// 
			this._nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._nextButton.Location = new System.Drawing.Point(416, 336);
			this._nextButton.Name = "_nextButton";
			this._nextButton.Size = new System.Drawing.Size(75, 23);
			this._nextButton.TabIndex = 2;
			this._nextButton.Tag = AeroWizard.WizardCommandButtonState.Disabled;
			this._nextButton.Text = "Next";
			this._nextButton.UseVisualStyleBackColor = true;
			// 
			// _toolTip
			// 
			this._toolTip.AutoPopDelay = 5000;
			this._toolTip.InitialDelay = 500;
			this._toolTip.ReshowDelay = 100;
			// 
			// _pageTitleLabel
			// 
			this._pageTitleLabel.AutoSize = true;
			this._pageTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this._pageTitleLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
			this._pageTitleLabel.Location = new System.Drawing.Point(7, 12);
			this._pageTitleLabel.Name = "_pageTitleLabel";
			this._pageTitleLabel.Size = new System.Drawing.Size(119, 25);
			this._pageTitleLabel.TabIndex = 3;
			this._pageTitleLabel.Text = "Page Title";
			// 
			// HwSelectionControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._pageTitleLabel);
			this.Controls.Add(this._nextButton);
			this.Controls.Add(this._backButton);
			this.Controls.Add(this._hwWizard);
			this.Name = "HwSelectionControl";
			this.Size = new System.Drawing.Size(503, 371);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._sampleLength1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._sampleLength2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._sampleLength3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._extension1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._extension2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._extension3)).EndInit();
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			tableLayoutPanel3.ResumeLayout(false);
			tableLayoutPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._maxWidth)).EndInit();
			tableLayoutPanel4.ResumeLayout(false);
			tableLayoutPanel4.PerformLayout();
			tableLayoutPanel5.ResumeLayout(false);
			tableLayoutPanel5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._workingDistanceMm)).EndInit();
			tableLayoutPanel6.ResumeLayout(false);
			tableLayoutPanel6.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._layoutPicture)).EndInit();
			tableLayoutPanel7.ResumeLayout(false);
			tableLayoutPanel7.PerformLayout();
			tableLayoutPanel8.ResumeLayout(false);
			tableLayoutPanel8.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._samplesLocationPointOrTotalDistanceMm)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._samplesLocationPicture)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._hwWizard)).EndInit();
			this._hwWizard.ResumeLayout(false);
			this._specimenEntryPage.ResumeLayout(false);
			this._specimenEntryPage.PerformLayout();
			this._overviewPage.ResumeLayout(false);
			this._foundSystemsPage.ResumeLayout(false);
			this._workingDistancePage.ResumeLayout(false);
			this._standardSelectionPage.ResumeLayout(false);
			this._specimenWidthPage.ResumeLayout(false);
			this._specimenLocationPage.ResumeLayout(false);
			this._fieldOfViewPage.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private AeroWizard.WizardPageContainer _hwWizard;
		private AeroWizard.WizardPage _specimenEntryPage;
		private System.Windows.Forms.NumericUpDown _sampleLength1;
		private System.Windows.Forms.NumericUpDown _sampleLength2;
		private System.Windows.Forms.NumericUpDown _sampleLength3;
		private System.Windows.Forms.NumericUpDown _extension1;
		private System.Windows.Forms.NumericUpDown _extension2;
		private System.Windows.Forms.NumericUpDown _extension3;
		private AeroWizard.WizardPage _foundSystemsPage;
		private System.Windows.Forms.CheckBox _sample1On;
		private System.Windows.Forms.CheckBox _sample2On;
		private System.Windows.Forms.CheckBox _sample3On;
		private EvraRen.UI.Charts.LineChart _resolutionChart;
		private System.Windows.Forms.ImageList _layoutImageList;
		private AeroWizard.WizardPage _specimenWidthPage;
		private AeroWizard.WizardPage _standardSelectionPage;
		private AeroWizard.WizardPage _workingDistancePage;
		private AeroWizard.WizardPage _overviewPage;
		private System.Windows.Forms.NumericUpDown _maxWidth;
		private System.Windows.Forms.ComboBox _testingStandard;
		private System.Windows.Forms.ListView _foundSystemsList;
		private System.Windows.Forms.CheckBox _advancedViewToggle;
		private System.Windows.Forms.CheckBox _log10Axes;
		private System.Windows.Forms.NumericUpDown _workingDistanceMm;
		private System.Windows.Forms.PictureBox _layoutPicture;
		private System.Windows.Forms.TextBox _selectedCameraA;
		private System.Windows.Forms.TextBox _selectedCameraB;
		private System.Windows.Forms.TextBox _selectedCameraC;
		private System.Windows.Forms.TextBox _selectedCameraD;
		private System.Windows.Forms.TextBox _calibrationGridD;
		private System.Windows.Forms.TextBox _calibrationGridC;
		private System.Windows.Forms.TextBox _calibrationGridB;
		private System.Windows.Forms.TextBox _calibrationGridA;
		private System.Windows.Forms.TextBox _focalLengthB;
		private System.Windows.Forms.TextBox _focalLengthA;
		private System.Windows.Forms.TextBox _focalLengthC;
		private System.Windows.Forms.TextBox _focalLengthD;
		private System.Windows.Forms.Label _cameraLabelA;
		private System.Windows.Forms.Label _cameraLabelB;
		private System.Windows.Forms.Label _cameraLabelC;
		private System.Windows.Forms.Label _cameraLabelD;
		private System.Windows.Forms.ToolTip _toolTip;
		private AeroWizard.WizardPage _fieldOfViewPage;
		private System.Windows.Forms.TextBox _totalFieldOfViewMm;
		private AeroWizard.WizardPage _specimenLocationPage;
		private EvraRen.UI.Controls.MultiNumericUpDownEx _samplesLocationPointOrTotalDistanceMm;
		private System.Windows.Forms.Label _samplesLocationDescription;
		private System.Windows.Forms.ComboBox _samplesLocationType;
		private System.Windows.Forms.Label _samplesLocationDistanceLabel;
		private System.Windows.Forms.PictureBox _samplesLocationPicture;
		private System.Windows.Forms.ComboBox _fixedWorkingDistancesMm;
		private System.Windows.Forms.Button _backButton;
		private System.Windows.Forms.Button _nextButton;
		private System.Windows.Forms.Label _pageTitleLabel;
		private System.Windows.Forms.CheckBox _experimentalViewToggle;
	}
}
