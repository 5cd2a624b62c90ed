namespace EvraRen.UI.Panels
{
    partial class InfraCameraPanel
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
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfraCameraPanel));
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
            System.Windows.Forms.ToolTip toolTip;
            this._tempLbl = new System.Windows.Forms.Label();
            this._calibration = new System.Windows.Forms.TextBox();
            this._loadCalibration = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._emissivity = new System.Windows.Forms.NumericUpDown();
            this._ambientTemp = new System.Windows.Forms.NumericUpDown();
            this._transmittance = new System.Windows.Forms.NumericUpDown();
            this._airTemp = new System.Windows.Forms.NumericUpDown();
            this._loadCalibrationDialog = new System.Windows.Forms.OpenFileDialog();
            this._temp = new EvraRen.UI.Controls.NumericPairUpDown();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            toolTip = new System.Windows.Forms.ToolTip(this.components);
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._emissivity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._ambientTemp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._transmittance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._airTemp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._temp)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(this._temp, 1, 0);
            tableLayoutPanel1.Controls.Add(this._tempLbl, 0, 0);
            tableLayoutPanel1.Controls.Add(this._calibration, 0, 5);
            tableLayoutPanel1.Controls.Add(this._loadCalibration, 0, 6);
            tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            tableLayoutPanel1.Controls.Add(this.label2, 0, 2);
            tableLayoutPanel1.Controls.Add(this.label3, 0, 3);
            tableLayoutPanel1.Controls.Add(this.label4, 0, 4);
            tableLayoutPanel1.Controls.Add(this._emissivity, 1, 1);
            tableLayoutPanel1.Controls.Add(this._ambientTemp, 1, 2);
            tableLayoutPanel1.Controls.Add(this._transmittance, 1, 3);
            tableLayoutPanel1.Controls.Add(this._airTemp, 1, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _tempLbl
            // 
            resources.ApplyResources(this._tempLbl, "_tempLbl");
            this._tempLbl.Name = "_tempLbl";
            // 
            // _calibration
            // 
            resources.ApplyResources(this._calibration, "_calibration");
            tableLayoutPanel1.SetColumnSpan(this._calibration, 2);
            this._calibration.Name = "_calibration";
            this._calibration.ReadOnly = true;
            toolTip.SetToolTip(this._calibration, resources.GetString("_calibration.ToolTip"));
            // 
            // _loadCalibration
            // 
            resources.ApplyResources(this._loadCalibration, "_loadCalibration");
            tableLayoutPanel1.SetColumnSpan(this._loadCalibration, 2);
            this._loadCalibration.Name = "_loadCalibration";
            toolTip.SetToolTip(this._loadCalibration, resources.GetString("_loadCalibration.ToolTip"));
            this._loadCalibration.UseVisualStyleBackColor = true;
            this._loadCalibration.Click += new System.EventHandler(this._loadCalibration_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // _emissivity
            // 
            this._emissivity.DecimalPlaces = 2;
            this._emissivity.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this._emissivity, "_emissivity");
            this._emissivity.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._emissivity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._emissivity.Name = "_emissivity";
            toolTip.SetToolTip(this._emissivity, resources.GetString("_emissivity.ToolTip"));
            this._emissivity.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._emissivity.ValueChanged += new System.EventHandler(this._emissivity_ValueChanged);
            // 
            // _ambientTemp
            // 
            this._ambientTemp.DecimalPlaces = 1;
            resources.ApplyResources(this._ambientTemp, "_ambientTemp");
            this._ambientTemp.Maximum = new decimal(new int[] {
            9000,
            0,
            0,
            0});
            this._ambientTemp.Minimum = new decimal(new int[] {
            300,
            0,
            0,
            -2147483648});
            this._ambientTemp.Name = "_ambientTemp";
            toolTip.SetToolTip(this._ambientTemp, resources.GetString("_ambientTemp.ToolTip"));
            this._ambientTemp.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this._ambientTemp.ValueChanged += new System.EventHandler(this._ambientTemp_ValueChanged);
            // 
            // _transmittance
            // 
            this._transmittance.DecimalPlaces = 2;
            this._transmittance.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this._transmittance, "_transmittance");
            this._transmittance.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._transmittance.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this._transmittance.Name = "_transmittance";
            toolTip.SetToolTip(this._transmittance, resources.GetString("_transmittance.ToolTip"));
            this._transmittance.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._transmittance.ValueChanged += new System.EventHandler(this._transmittance_ValueChanged);
            // 
            // _airTemp
            // 
            this._airTemp.DecimalPlaces = 1;
            resources.ApplyResources(this._airTemp, "_airTemp");
            this._airTemp.Maximum = new decimal(new int[] {
            9000,
            0,
            0,
            0});
            this._airTemp.Minimum = new decimal(new int[] {
            300,
            0,
            0,
            -2147483648});
            this._airTemp.Name = "_airTemp";
            toolTip.SetToolTip(this._airTemp, resources.GetString("_airTemp.ToolTip"));
            this._airTemp.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this._airTemp.ValueChanged += new System.EventHandler(this._airTemp_ValueChanged);
            // 
            // _loadCalibrationDialog
            // 
            resources.ApplyResources(this._loadCalibrationDialog, "_loadCalibrationDialog");
            // 
            // _temp
            // 
            this._temp.AllowSingleValue = false;
            resources.ApplyResources(this._temp, "_temp");
            this._temp.Delimeter = '-';
            this._temp.IgnoreMouseWheelWhenNotFocused = true;
            this._temp.Increment = 1;
            this._temp.Maximum = 100;
            this._temp.MaximumOfSmallerValue = 100;
            this._temp.Minimum = 0;
            this._temp.MinimumOfBiggerValue = 0;
            this._temp.Mode = EvraRen.UI.Controls.NumericPairUpDownMode.ModifyBigger;
            this._temp.Name = "_temp";
            this._temp.ShowSingleWhenEqual = false;
            toolTip.SetToolTip(this._temp, resources.GetString("_temp.ToolTip"));
            this._temp.ValueChanged += new System.EventHandler(this._temp_ValueChanged);
            // 
            // InfraCameraPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(tableLayoutPanel1);
            this.Name = "InfraCameraPanel";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._emissivity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._ambientTemp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._transmittance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._airTemp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._temp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _tempLbl;
        private EvraRen.UI.Controls.NumericPairUpDown _temp;
        private System.Windows.Forms.TextBox _calibration;
        private System.Windows.Forms.Button _loadCalibration;
        private System.Windows.Forms.OpenFileDialog _loadCalibrationDialog;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown _emissivity;
        private System.Windows.Forms.NumericUpDown _ambientTemp;
        private System.Windows.Forms.NumericUpDown _transmittance;
        private System.Windows.Forms.NumericUpDown _airTemp;
    }
}
