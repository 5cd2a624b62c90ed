namespace EvraRen.UI.Wizards.Controls
{
	using System.CodeDom.Compiler;

	partial class TimestampFileSelector
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
		[GeneratedCode("WinFormsDesigner", "1.0.0.0")]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.label5 = new System.Windows.Forms.Label();
			this._fpsRdBtn = new System.Windows.Forms.RadioButton();
			this._timestampFileRdBtn = new System.Windows.Forms.RadioButton();
			this._fpsNum = new EvraRen.UI.Controls.NumericUpDownEx();
			this._timestampPanel = new System.Windows.Forms.FlowLayoutPanel();
			this._browseTimestampFile = new System.Windows.Forms.Button();
			this._timestampFilePath = new System.Windows.Forms.Label();
			this._cameraIndexLbl = new System.Windows.Forms.Label();
			this._cameraIndexNum = new EvraRen.UI.Controls.NumericUpDownEx();
			this._cameraIndexLongLbl = new System.Windows.Forms.Label();
			this._includeSensorDataLbl = new System.Windows.Forms.Label();
			this._includeSensorDataChb = new System.Windows.Forms.CheckBox();
			this._inputTimestampFile = new System.Windows.Forms.OpenFileDialog();
			this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tableLayoutPanel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._fpsNum)).BeginInit();
			this._timestampPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._cameraIndexNum)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.ColumnCount = 2;
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel4.Controls.Add(this.label5, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this._fpsRdBtn, 0, 1);
			this.tableLayoutPanel4.Controls.Add(this._timestampFileRdBtn, 0, 2);
			this.tableLayoutPanel4.Controls.Add(this._fpsNum, 1, 1);
			this.tableLayoutPanel4.Controls.Add(this._timestampPanel, 1, 2);
			this.tableLayoutPanel4.Controls.Add(this._cameraIndexLbl, 0, 3);
			this.tableLayoutPanel4.Controls.Add(this._cameraIndexNum, 1, 3);
			this.tableLayoutPanel4.Controls.Add(this._cameraIndexLongLbl, 0, 4);
			this.tableLayoutPanel4.Controls.Add(this._includeSensorDataLbl, 0, 5);
			this.tableLayoutPanel4.Controls.Add(this._includeSensorDataChb, 1, 5);
			this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			this.tableLayoutPanel4.RowCount = 7;
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel4.Size = new System.Drawing.Size(477, 249);
			this.tableLayoutPanel4.TabIndex = 1;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.tableLayoutPanel4.SetColumnSpan(this.label5, 2);
			this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label5.Location = new System.Drawing.Point(3, 0);
			this.label5.Margin = new System.Windows.Forms.Padding(3, 0, 3, 10);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(464, 26);
			this.label5.TabIndex = 0;
			this.label5.Text = "You can determine aquisition times of imported data using either FPS which camera" +
    " was running, or using EvraRen project file containing exact aquisition times" +
    ".";
			// 
			// _fpsRdBtn
			// 
			this._fpsRdBtn.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._fpsRdBtn.AutoSize = true;
			this._fpsRdBtn.Checked = true;
			this._fpsRdBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this._fpsRdBtn.Location = new System.Drawing.Point(3, 40);
			this._fpsRdBtn.Name = "_fpsRdBtn";
			this._fpsRdBtn.Size = new System.Drawing.Size(48, 17);
			this._fpsRdBtn.TabIndex = 1;
			this._fpsRdBtn.TabStop = true;
			this._fpsRdBtn.Text = "FPS:";
			this._fpsRdBtn.UseVisualStyleBackColor = true;
			// 
			// _timestampFileRdBtn
			// 
			this._timestampFileRdBtn.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._timestampFileRdBtn.AutoSize = true;
			this._timestampFileRdBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this._timestampFileRdBtn.Location = new System.Drawing.Point(3, 69);
			this._timestampFileRdBtn.Name = "_timestampFileRdBtn";
			this._timestampFileRdBtn.Size = new System.Drawing.Size(211, 17);
			this._timestampFileRdBtn.TabIndex = 2;
			this._timestampFileRdBtn.Text = "Timestamp File (EvraRen project file):";
			this._timestampFileRdBtn.UseVisualStyleBackColor = true;
			// 
			// _fpsNum
			// 
			this._fpsNum.DecimalPlaces = 6;
			this._fpsNum.IgnoreMouseWheelWhenNotFocused = false;
			this._fpsNum.Location = new System.Drawing.Point(220, 39);
			this._fpsNum.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this._fpsNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            393216});
			this._fpsNum.Name = "_fpsNum";
			this._fpsNum.Size = new System.Drawing.Size(75, 20);
			this._fpsNum.TabIndex = 3;
			this._fpsNum.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// _timestampPanel
			// 
			this._timestampPanel.AutoSize = true;
			this._timestampPanel.Controls.Add(this._browseTimestampFile);
			this._timestampPanel.Controls.Add(this._timestampFilePath);
			this._timestampPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._timestampPanel.Enabled = false;
			this._timestampPanel.Location = new System.Drawing.Point(217, 62);
			this._timestampPanel.Margin = new System.Windows.Forms.Padding(0);
			this._timestampPanel.Name = "_timestampPanel";
			this._timestampPanel.Size = new System.Drawing.Size(260, 31);
			this._timestampPanel.TabIndex = 7;
			// 
			// _browseTimestampFile
			// 
			this._browseTimestampFile.AutoSize = true;
			this._browseTimestampFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this._browseTimestampFile.Location = new System.Drawing.Point(3, 3);
			this._browseTimestampFile.Name = "_browseTimestampFile";
			this._browseTimestampFile.Size = new System.Drawing.Size(75, 25);
			this._browseTimestampFile.TabIndex = 4;
			this._browseTimestampFile.Text = "Browse...";
			this._browseTimestampFile.UseVisualStyleBackColor = true;
			// 
			// _timestampFilePath
			// 
			this._timestampFilePath.Anchor = System.Windows.Forms.AnchorStyles.None;
			this._timestampFilePath.AutoSize = true;
			this._timestampFilePath.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this._timestampFilePath.Location = new System.Drawing.Point(84, 9);
			this._timestampFilePath.Name = "_timestampFilePath";
			this._timestampFilePath.Size = new System.Drawing.Size(0, 13);
			this._timestampFilePath.TabIndex = 5;
			// 
			// _cameraIndexLbl
			// 
			this._cameraIndexLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._cameraIndexLbl.AutoSize = true;
			this._cameraIndexLbl.Location = new System.Drawing.Point(20, 99);
			this._cameraIndexLbl.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
			this._cameraIndexLbl.Name = "_cameraIndexLbl";
			this._cameraIndexLbl.Size = new System.Drawing.Size(154, 13);
			this._cameraIndexLbl.TabIndex = 8;
			this._cameraIndexLbl.Text = "Preferred source camera index:";
			this._cameraIndexLbl.Visible = false;
			// 
			// _cameraIndexNum
			// 
			this._cameraIndexNum.IgnoreMouseWheelWhenNotFocused = false;
			this._cameraIndexNum.Location = new System.Drawing.Point(220, 96);
			this._cameraIndexNum.Name = "_cameraIndexNum";
			this._cameraIndexNum.Size = new System.Drawing.Size(40, 20);
			this._cameraIndexNum.TabIndex = 9;
			this._cameraIndexNum.Visible = false;
			// 
			// _cameraIndexLongLbl
			// 
			this._cameraIndexLongLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._cameraIndexLongLbl.AutoSize = true;
			this.tableLayoutPanel4.SetColumnSpan(this._cameraIndexLongLbl, 2);
			this._cameraIndexLongLbl.Location = new System.Drawing.Point(20, 122);
			this._cameraIndexLongLbl.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
			this._cameraIndexLongLbl.Name = "_cameraIndexLongLbl";
			this._cameraIndexLongLbl.Size = new System.Drawing.Size(441, 26);
			this._cameraIndexLongLbl.TabIndex = 10;
			this._cameraIndexLongLbl.Text = "(unlike newer projects, older EvraRen projects store both timestamp data and se" +
    "nsor data separately for each camera due to asynchronous data acquisition)";
			this._cameraIndexLongLbl.Visible = false;
			// 
			// _includeSensorDataLbl
			// 
			this._includeSensorDataLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this._includeSensorDataLbl.AutoSize = true;
			this._includeSensorDataLbl.Location = new System.Drawing.Point(20, 154);
			this._includeSensorDataLbl.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
			this._includeSensorDataLbl.Name = "_includeSensorDataLbl";
			this._includeSensorDataLbl.Size = new System.Drawing.Size(180, 13);
			this._includeSensorDataLbl.TabIndex = 11;
			this._includeSensorDataLbl.Text = "Include testing machine sensor data:";
			this._includeSensorDataLbl.Visible = false;
			// 
			// _includeSensorDataChb
			// 
			this._includeSensorDataChb.AutoSize = true;
			this._includeSensorDataChb.Enabled = false;
			this._includeSensorDataChb.Location = new System.Drawing.Point(220, 154);
			this._includeSensorDataChb.Name = "_includeSensorDataChb";
			this._includeSensorDataChb.Size = new System.Drawing.Size(15, 14);
			this._includeSensorDataChb.TabIndex = 12;
			this._includeSensorDataChb.UseVisualStyleBackColor = true;
			this._includeSensorDataChb.Visible = false;
			// 
			// _inputTimestampFile
			// 
			this._inputTimestampFile.Filter = "Mercury Project|*.xml;*.mpr";
			// 
			// _errorProvider
			// 
			this._errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this._errorProvider.ContainerControl = this;
			// 
			// TimestampFileSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel4);
			this.Name = "TimestampFileSelector";
			this.Size = new System.Drawing.Size(477, 249);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._fpsNum)).EndInit();
			this._timestampPanel.ResumeLayout(false);
			this._timestampPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._cameraIndexNum)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private readonly EvraRen.Domain.Repository.Import.ITimestampProvider _fpsTimestampSource;
		private readonly System.Windows.Forms.Control[] _imageTimingPropertyButtons;
		private readonly UI.Controls.RadioButtonGroup _imageTimingRadioButtonGroup;
		private EvraRen.Domain.Repository.Import.ILegacyProjectDataProvider _legacyProjectDataSource;

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.RadioButton _fpsRdBtn;
		private System.Windows.Forms.RadioButton _timestampFileRdBtn;
		private UI.Controls.NumericUpDownEx _fpsNum;
		private System.Windows.Forms.FlowLayoutPanel _timestampPanel;
		private System.Windows.Forms.Button _browseTimestampFile;
		private System.Windows.Forms.Label _timestampFilePath;
		private System.Windows.Forms.OpenFileDialog _inputTimestampFile;
		private System.Windows.Forms.ErrorProvider _errorProvider;
        private System.Windows.Forms.Label _cameraIndexLbl;
        private UI.Controls.NumericUpDownEx _cameraIndexNum;
        private System.Windows.Forms.Label _cameraIndexLongLbl;
        private System.Windows.Forms.Label _includeSensorDataLbl;
        private System.Windows.Forms.CheckBox _includeSensorDataChb;
    }
}
