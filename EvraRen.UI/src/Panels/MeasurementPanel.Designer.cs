namespace EvraRen.UI.Panels
{
    using Controls;

    public partial class MeasurementPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurementPanel));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._recomputeData = new EvraRen.UI.Controls.StateSplitCheckbox(this.components);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._runTest = new StateSplitCheckbox(components);
            this._snapFrames = new System.Windows.Forms.Button();
            this._framesSaved = new System.Windows.Forms.CheckBox();
            this._dataComputed = new System.Windows.Forms.CheckBox();
            this._batchSizeLbl = new System.Windows.Forms.Label();
            this._batchSize = new EvraRen.UI.Controls.NumericUpDownEx();
            this._timerIntervalLbl = new System.Windows.Forms.Label();
            this._timerInterval = new EvraRen.UI.Controls.NumericUpDownEx();
            this._runContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._runAndNotAppend = new System.Windows.Forms.ToolStripMenuItem();
            this._runInSnapMode = new System.Windows.Forms.ToolStripMenuItem();
            this._runWithTimer = new System.Windows.Forms.ToolStripMenuItem();
            this._runWithoutRecording = new System.Windows.Forms.ToolStripMenuItem();
            this._recomputeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._recompute = new System.Windows.Forms.ToolStripMenuItem();
            this._postProcessOnly = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._batchSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._timerInterval)).BeginInit();
            this._runContextMenu.SuspendLayout();
            this._recomputeContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._recomputeData, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _recomputeData
            // 
            resources.ApplyResources(this._recomputeData, "_recomputeData");
            this._recomputeData.BackColor = System.Drawing.Color.YellowGreen;
            this._recomputeData.DisableConextMenuOnChecked = true;
            this._recomputeData.Name = "_recomputeData";
            this._recomputeData.UseVisualStyleBackColor = false;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this._runTest);
            this.flowLayoutPanel1.Controls.Add(this._snapFrames);
            this.flowLayoutPanel1.Controls.Add(this._framesSaved);
            this.flowLayoutPanel1.Controls.Add(this._dataComputed);
            this.flowLayoutPanel1.Controls.Add(this._batchSizeLbl);
            this.flowLayoutPanel1.Controls.Add(this._batchSize);
            this.flowLayoutPanel1.Controls.Add(this._timerIntervalLbl);
            this.flowLayoutPanel1.Controls.Add(this._timerInterval);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _runTest
            // 
            resources.ApplyResources(this._runTest, "_runTest");
            this._runTest.BackColor = System.Drawing.Color.SkyBlue;
            this._runTest.DisableConextMenuOnChecked = true;
            this._runTest.Name = "_runTest";
            this._runTest.UseVisualStyleBackColor = false;
            // 
            // _snapFrames
            // 
            resources.ApplyResources(this._snapFrames, "_snapFrames");
            this._snapFrames.Name = "_snapFrames";
            this._snapFrames.UseVisualStyleBackColor = true;
            // 
            // _framesSaved
            // 
            resources.ApplyResources(this._framesSaved, "_framesSaved");
            this._framesSaved.Checked = true;
            this._framesSaved.CheckState = System.Windows.Forms.CheckState.Checked;
            this._framesSaved.Name = "_framesSaved";
            this._framesSaved.UseVisualStyleBackColor = true;
            // 
            // _dataComputed
            // 
            resources.ApplyResources(this._dataComputed, "_dataComputed");
            this._dataComputed.Checked = true;
            this._dataComputed.CheckState = System.Windows.Forms.CheckState.Checked;
            this._dataComputed.Name = "_dataComputed";
            this._dataComputed.UseVisualStyleBackColor = true;
            // 
            // _batchSizeLbl
            // 
            resources.ApplyResources(this._batchSizeLbl, "_batchSizeLbl");
            this._batchSizeLbl.Name = "_batchSizeLbl";
            // 
            // _batchSize
            // 
            resources.ApplyResources(this._batchSize, "_batchSize");
            this._batchSize.IgnoreMouseWheelWhenNotFocused = false;
            this._batchSize.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._batchSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._batchSize.Name = "_batchSize";
            this._batchSize.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // _timerIntervalLbl
            // 
            resources.ApplyResources(this._timerIntervalLbl, "_timerIntervalLbl");
            this._timerIntervalLbl.Name = "_timerIntervalLbl";
            // 
            // _timerInterval
            // 
            resources.ApplyResources(this._timerInterval, "_timerInterval");
            this._timerInterval.DecimalPlaces = 2;
            this._timerInterval.IgnoreMouseWheelWhenNotFocused = false;
            this._timerInterval.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._timerInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this._timerInterval.Name = "_timerInterval";
            this._timerInterval.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _runContextMenu
            // 
            this._runContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._runAndNotAppend,
            this._runInSnapMode,
            this._runWithTimer,
            this._runWithoutRecording});
            this._runContextMenu.Name = "contextMenuStrip1";
            this._runContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._runContextMenu.ShowImageMargin = false;
            resources.ApplyResources(this._runContextMenu, "_runContextMenu");
            // 
            // _runAndNotAppend
            // 
            this._runAndNotAppend.Name = "_runAndNotAppend";
            resources.ApplyResources(this._runAndNotAppend, "_runAndNotAppend");
            // 
            // _runInSnapMode
            // 
            this._runInSnapMode.Name = "_runInSnapMode";
            resources.ApplyResources(this._runInSnapMode, "_runInSnapMode");
            // 
            // _runWithTimer
            // 
            this._runWithTimer.Name = "_runWithTimer";
            resources.ApplyResources(this._runWithTimer, "_runWithTimer");
            // 
            // _runWithoutRecording
            // 
            this._runWithoutRecording.Name = "_runWithoutRecording";
            resources.ApplyResources(this._runWithoutRecording, "_runWithoutRecording");
            // 
            // _recomputeContextMenu
            // 
            this._recomputeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._recompute,
            this._postProcessOnly});
            this._recomputeContextMenu.Name = "contextMenuStrip1";
            this._recomputeContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._recomputeContextMenu.ShowImageMargin = false;
            resources.ApplyResources(this._recomputeContextMenu, "_recomputeContextMenu");
            // 
            // _recompute
            // 
            this._recompute.Name = "_recompute";
            resources.ApplyResources(this._recompute, "_recompute");
            // 
            // _postProcessOnly
            // 
            this._postProcessOnly.Name = "_postProcessOnly";
            resources.ApplyResources(this._postProcessOnly, "_postProcessOnly");
            // 
            // MeasurementPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MeasurementPanel";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._batchSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._timerInterval)).EndInit();
            this._runContextMenu.ResumeLayout(false);
            this._recomputeContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private StateSplitCheckbox _recomputeData;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private StateSplitCheckbox _runTest;
        private System.Windows.Forms.Button _snapFrames;
        private System.Windows.Forms.CheckBox _framesSaved;
        private System.Windows.Forms.CheckBox _dataComputed;
        private System.Windows.Forms.Label _batchSizeLbl;
        private NumericUpDownEx _batchSize;
        private System.Windows.Forms.Label _timerIntervalLbl;
        private NumericUpDownEx _timerInterval;
        private System.Windows.Forms.ContextMenuStrip _runContextMenu;
        private System.Windows.Forms.ToolStripMenuItem _runAndNotAppend;
        private System.Windows.Forms.ToolStripMenuItem _runInSnapMode;
        private System.Windows.Forms.ToolStripMenuItem _runWithTimer;
        private System.Windows.Forms.ToolStripMenuItem _runWithoutRecording;
        private System.Windows.Forms.ContextMenuStrip _recomputeContextMenu;
        private System.Windows.Forms.ToolStripMenuItem _recompute;
        private System.Windows.Forms.ToolStripMenuItem _postProcessOnly;
    }
}
