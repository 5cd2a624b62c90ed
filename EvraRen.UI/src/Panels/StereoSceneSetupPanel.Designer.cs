namespace EvraRen.UI.Panels
{
    partial class StereoSceneSetupPanel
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
            Controls.ToolStripEx _toolStrip;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StereoSceneSetupPanel));
            this._stereoCameraCalibration = new System.Windows.Forms.ToolStripButton();
            this._stereoCameraCalibrationForLargeObjects = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._customCoordSystem = new System.Windows.Forms.ToolStripButton();
            this._motionRemoval = new System.Windows.Forms.ToolStripButton();
            this._detectCoordSystem = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._loadCalibrationBtn = new System.Windows.Forms.ToolStripButton();
            this._unloadCalibrationBtn = new System.Windows.Forms.ToolStripButton();
            this._openCalibrationFileDialog = new System.Windows.Forms.OpenFileDialog();
            _toolStrip = new Controls.ToolStripEx();
            _toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStrip
            // 
            _toolStrip.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            _toolStrip.ClickThrough = true;
            resources.ApplyResources(_toolStrip, "_toolStrip");
            _toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            _toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._stereoCameraCalibration,
            this._stereoCameraCalibrationForLargeObjects,
            this._toolStripSeparator1,
            this._customCoordSystem,
            this._motionRemoval,
            this._detectCoordSystem,
            this._toolStripSeparator2,
            this._loadCalibrationBtn,
            this._unloadCalibrationBtn});
            _toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            _toolStrip.Name = "_toolStrip";
            _toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // _stereoCameraCalibration
            // 
            this._stereoCameraCalibration.AutoToolTip = false;
            resources.ApplyResources(this._stereoCameraCalibration, "_stereoCameraCalibration");
            this._stereoCameraCalibration.Name = "_stereoCameraCalibration";
            // 
            // _stereoCameraCalibrationForLargeObjects
            // 
            resources.ApplyResources(this._stereoCameraCalibrationForLargeObjects, "_stereoCameraCalibrationForLargeObjects");
            this._stereoCameraCalibrationForLargeObjects.Name = "_stereoCameraCalibrationForLargeObjects";
            // 
            // _toolStripSeparator1
            // 
            this._toolStripSeparator1.Name = "_toolStripSeparator1";
            resources.ApplyResources(this._toolStripSeparator1, "_toolStripSeparator1");
            // 
            // _customCoordSystem
            // 
            this._customCoordSystem.AutoToolTip = false;
            this._customCoordSystem.CheckOnClick = true;
            resources.ApplyResources(this._customCoordSystem, "_customCoordSystem");
            this._customCoordSystem.Name = "_customCoordSystem";
            // 
            // _motionRemoval
            // 
            this._motionRemoval.AutoToolTip = false;
            this._motionRemoval.CheckOnClick = true;
            resources.ApplyResources(this._motionRemoval, "_motionRemoval");
            this._motionRemoval.Name = "_motionRemoval";
            // 
            // _detectCoordSystem
            // 
            this._detectCoordSystem.AutoToolTip = false;
            resources.ApplyResources(this._detectCoordSystem, "_detectCoordSystem");
            this._detectCoordSystem.Name = "_detectCoordSystem";
            // 
            // _toolStripSeparator2
            // 
            this._toolStripSeparator2.Name = "_toolStripSeparator2";
            resources.ApplyResources(this._toolStripSeparator2, "_toolStripSeparator2");
            // 
            // _loadCalibrationBtn
            // 
            this._loadCalibrationBtn.AutoToolTip = false;
            resources.ApplyResources(this._loadCalibrationBtn, "_loadCalibrationBtn");
            this._loadCalibrationBtn.Name = "_loadCalibrationBtn";
            // 
            // _unloadCalibrationBtn
            // 
            this._unloadCalibrationBtn.AutoToolTip = false;
            resources.ApplyResources(this._unloadCalibrationBtn, "_unloadCalibrationBtn");
            this._unloadCalibrationBtn.Name = "_unloadCalibrationBtn";
            // 
            // _openCalibrationFileDialog
            // 
            resources.ApplyResources(this._openCalibrationFileDialog, "_openCalibrationFileDialog");
            // 
            // StereoSceneSetupPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(_toolStrip);
            this.Name = "StereoSceneSetupPanel";
            _toolStrip.ResumeLayout(false);
            _toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStripButton _customCoordSystem;
        private System.Windows.Forms.ToolStripButton _detectCoordSystem;
        private System.Windows.Forms.ToolStripButton _motionRemoval;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator1;
        private System.Windows.Forms.OpenFileDialog _openCalibrationFileDialog;
        private System.Windows.Forms.ToolStripSeparator _toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton _loadCalibrationBtn;
        private System.Windows.Forms.ToolStripButton _unloadCalibrationBtn;
        private System.Windows.Forms.ToolStripButton _stereoCameraCalibration;
        private System.Windows.Forms.ToolStripButton _stereoCameraCalibrationForLargeObjects;
    }
}
