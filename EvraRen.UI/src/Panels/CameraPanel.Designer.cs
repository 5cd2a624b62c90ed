namespace EvraRen.UI.Panels
{
    partial class CameraPanel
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
            System.Windows.Forms.Label _fpsLbl;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraPanel));
            System.Windows.Forms.Label highSnrLbl;
            System.Windows.Forms.Label _gainIsoLbl;
            System.Windows.Forms.Label _shutterLbl;
            this.label2 = new System.Windows.Forms.Label();
            this._highSNR = new EvraRen.UI.Controls.AdjustableComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this._frameHeight = new EvraRen.UI.Controls.NumericUpDownEx();
            this._frameWidth = new EvraRen.UI.Controls.NumericUpDownEx();
            this._cameraConfiguration = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._aoiSelection = new System.Windows.Forms.CheckBox();
            this._startStopCamera = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._controlsNotForTest2 = new System.Windows.Forms.TableLayoutPanel();
            this._controlsNotForTest1 = new System.Windows.Forms.TableLayoutPanel();
            this._gainISO = new EvraRen.UI.Controls.NumericUpDownEx();
            this._shutterMs = new EvraRen.UI.Controls.NumericUpDownEx();
            this._autoShutterLbl = new System.Windows.Forms.Label();
            this._autoShutterChb = new System.Windows.Forms.CheckBox();
            this._lightOnOff = new System.Windows.Forms.Button();
            this._setFPS = new EvraRen.UI.Controls.NumericUpDownEx();
            _fpsLbl = new System.Windows.Forms.Label();
            highSnrLbl = new System.Windows.Forms.Label();
            _gainIsoLbl = new System.Windows.Forms.Label();
            _shutterLbl = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._frameHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._frameWidth)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this._controlsNotForTest2.SuspendLayout();
            this._controlsNotForTest1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._gainISO)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._shutterMs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._setFPS)).BeginInit();
            this.SuspendLayout();
            // 
            // _fpsLbl
            // 
            resources.ApplyResources(_fpsLbl, "_fpsLbl");
            _fpsLbl.Name = "_fpsLbl";
            // 
            // highSnrLbl
            // 
            resources.ApplyResources(highSnrLbl, "highSnrLbl");
            highSnrLbl.Name = "highSnrLbl";
            // 
            // _gainIsoLbl
            // 
            resources.ApplyResources(_gainIsoLbl, "_gainIsoLbl");
            _gainIsoLbl.Name = "_gainIsoLbl";
            // 
            // _shutterLbl
            // 
            resources.ApplyResources(_shutterLbl, "_shutterLbl");
            _shutterLbl.Name = "_shutterLbl";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _highSNR
            // 
            resources.ApplyResources(this._highSNR, "_highSNR");
            this._highSNR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._highSNR.FormattingEnabled = true;
            this._highSNR.IgnoreMouseWheelWhenNotFocused = true;
            this._highSNR.Name = "_highSNR";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _frameHeight
            // 
            resources.ApplyResources(this._frameHeight, "_frameHeight");
            this._frameHeight.IgnoreMouseWheelWhenNotFocused = true;
            this._frameHeight.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this._frameHeight.Name = "_frameHeight";
            // 
            // _frameWidth
            // 
            resources.ApplyResources(this._frameWidth, "_frameWidth");
            this._frameWidth.IgnoreMouseWheelWhenNotFocused = true;
            this._frameWidth.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this._frameWidth.Name = "_frameWidth";
            // 
            // _cameraConfiguration
            // 
            resources.ApplyResources(this._cameraConfiguration, "_cameraConfiguration");
            this._controlsNotForTest2.SetColumnSpan(this._cameraConfiguration, 2);
            this._cameraConfiguration.Name = "_cameraConfiguration";
            this._toolTip.SetToolTip(this._cameraConfiguration, resources.GetString("_cameraConfiguration.ToolTip"));
            this._cameraConfiguration.UseVisualStyleBackColor = true;
            // 
            // _aoiSelection
            // 
            resources.ApplyResources(this._aoiSelection, "_aoiSelection");
            this._controlsNotForTest2.SetColumnSpan(this._aoiSelection, 2);
            this._aoiSelection.Name = "_aoiSelection";
            this._toolTip.SetToolTip(this._aoiSelection, resources.GetString("_aoiSelection.ToolTip"));
            this._aoiSelection.UseVisualStyleBackColor = true;
            // 
            // _startStopCamera
            // 
            resources.ApplyResources(this._startStopCamera, "_startStopCamera");
            this._startStopCamera.BackColor = System.Drawing.Color.SkyBlue;
            this.tableLayoutPanel1.SetColumnSpan(this._startStopCamera, 2);
            this._startStopCamera.Name = "_startStopCamera";
            this._toolTip.SetToolTip(this._startStopCamera, resources.GetString("_startStopCamera.ToolTip"));
            this._startStopCamera.UseVisualStyleBackColor = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._controlsNotForTest2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._controlsNotForTest1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._startStopCamera, 0, 0);
            this.tableLayoutPanel1.Controls.Add(_fpsLbl, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._setFPS, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _controlsNotForTest2
            // 
            resources.ApplyResources(this._controlsNotForTest2, "_controlsNotForTest2");
            this.tableLayoutPanel1.SetColumnSpan(this._controlsNotForTest2, 2);
            this._controlsNotForTest2.Controls.Add(this.label2, 0, 2);
            this._controlsNotForTest2.Controls.Add(this._highSNR, 1, 0);
            this._controlsNotForTest2.Controls.Add(highSnrLbl, 0, 0);
            this._controlsNotForTest2.Controls.Add(this._frameWidth, 1, 2);
            this._controlsNotForTest2.Controls.Add(this._frameHeight, 1, 3);
            this._controlsNotForTest2.Controls.Add(this.label1, 0, 3);
            this._controlsNotForTest2.Controls.Add(this._cameraConfiguration, 0, 1);
            this._controlsNotForTest2.Controls.Add(this._aoiSelection, 0, 4);
            this._controlsNotForTest2.Name = "_controlsNotForTest2";
            // 
            // _controlsNotForTest1
            // 
            resources.ApplyResources(this._controlsNotForTest1, "_controlsNotForTest1");
            this.tableLayoutPanel1.SetColumnSpan(this._controlsNotForTest1, 2);
            this._controlsNotForTest1.Controls.Add(_shutterLbl, 0, 1);
            this._controlsNotForTest1.Controls.Add(this._gainISO, 1, 3);
            this._controlsNotForTest1.Controls.Add(this._shutterMs, 1, 1);
            this._controlsNotForTest1.Controls.Add(_gainIsoLbl, 0, 3);
            this._controlsNotForTest1.Controls.Add(this._autoShutterLbl, 0, 2);
            this._controlsNotForTest1.Controls.Add(this._autoShutterChb, 1, 2);
            this._controlsNotForTest1.Controls.Add(this._lightOnOff, 0, 0);
            this._controlsNotForTest1.Name = "_controlsNotForTest1";
            // 
            // _gainISO
            // 
            resources.ApplyResources(this._gainISO, "_gainISO");
            this._gainISO.IgnoreMouseWheelWhenNotFocused = true;
            this._gainISO.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._gainISO.Name = "_gainISO";
            // 
            // _shutterMs
            // 
            resources.ApplyResources(this._shutterMs, "_shutterMs");
            this._shutterMs.DecimalPlaces = 3;
            this._shutterMs.IgnoreMouseWheelWhenNotFocused = true;
            this._shutterMs.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._shutterMs.Name = "_shutterMs";
            this._shutterMs.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // _autoShutterLbl
            // 
            resources.ApplyResources(this._autoShutterLbl, "_autoShutterLbl");
            this._autoShutterLbl.Name = "_autoShutterLbl";
            // 
            // _autoShutterChb
            // 
            resources.ApplyResources(this._autoShutterChb, "_autoShutterChb");
            this._autoShutterChb.Name = "_autoShutterChb";
            this._autoShutterChb.UseVisualStyleBackColor = true;
            // 
            // _lightOnOff
            // 
            resources.ApplyResources(this._lightOnOff, "_lightOnOff");
            this._controlsNotForTest1.SetColumnSpan(this._lightOnOff, 2);
            this._lightOnOff.Name = "_lightOnOff";
            this._lightOnOff.UseVisualStyleBackColor = true;
            // 
            // _setFPS
            // 
            resources.ApplyResources(this._setFPS, "_setFPS");
            this._setFPS.DecimalPlaces = 3;
            this._setFPS.IgnoreMouseWheelWhenNotFocused = true;
            this._setFPS.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._setFPS.Name = "_setFPS";
            this._setFPS.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // CameraPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CameraPanel";
            ((System.ComponentModel.ISupportInitialize)(this._frameHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._frameWidth)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this._controlsNotForTest2.ResumeLayout(false);
            this._controlsNotForTest2.PerformLayout();
            this._controlsNotForTest1.ResumeLayout(false);
            this._controlsNotForTest1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._gainISO)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._shutterMs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._setFPS)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private EvraRen.UI.Controls.AdjustableComboBox _highSNR;
        private System.Windows.Forms.Button _cameraConfiguration;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.Label label1;
        private EvraRen.UI.Controls.NumericUpDownEx _frameHeight;
        private EvraRen.UI.Controls.NumericUpDownEx _frameWidth;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel _controlsNotForTest2;
        private System.Windows.Forms.CheckBox _aoiSelection;
        private System.Windows.Forms.TableLayoutPanel _controlsNotForTest1;
        private EvraRen.UI.Controls.NumericUpDownEx _gainISO;
        private EvraRen.UI.Controls.NumericUpDownEx _shutterMs;
        private System.Windows.Forms.Label _autoShutterLbl;
        private System.Windows.Forms.CheckBox _autoShutterChb;
        private System.Windows.Forms.Button _lightOnOff;
        private System.Windows.Forms.CheckBox _startStopCamera;
        private EvraRen.UI.Controls.NumericUpDownEx _setFPS;
    }
}
