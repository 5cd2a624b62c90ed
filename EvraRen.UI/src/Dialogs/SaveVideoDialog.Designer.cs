namespace EvraRen.UI.Dialogs
{
    partial class SaveVideoDialog
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveVideoDialog));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._okBtn = new System.Windows.Forms.Button();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._lengthNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._recordBackwardsChb = new System.Windows.Forms.CheckBox();
            this._chooseVideoFile = new System.Windows.Forms.Button();
            this._videoFileTxt = new System.Windows.Forms.TextBox();
            this._videoFileLbl = new System.Windows.Forms.Label();
            this._fpsLbl = new System.Windows.Forms.Label();
            this._fpsNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._selectedRangeLbl = new System.Windows.Forms.Label();
            this._selectedRangeSlider = new EvraRen.UI.Controls.RangeSlider();
            this._stepLbl = new System.Windows.Forms.Label();
            this._stepNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._setStartBtn = new System.Windows.Forms.Button();
            this._setEndBtn = new System.Windows.Forms.Button();
            this._onlyComputedFramesChb = new System.Windows.Forms.CheckBox();
            this._lengthLbl = new System.Windows.Forms.Label();
            this._saveVideoDialog = new System.Windows.Forms.SaveFileDialog();
            this.flowLayoutPanel1.SuspendLayout();
            this._tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lengthNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._fpsNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._stepNum)).BeginInit();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.flowLayoutPanel1.Controls.Add(this._cancelBtn);
            this.flowLayoutPanel1.Controls.Add(this._okBtn);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _cancelBtn
            // 
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelBtn, "_cancelBtn");
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _okBtn
            // 
            // No DialogResult of its own: OkBtn_Click sets it once the data is taken (Mono closes
            // the form as soon as a button sets it, before the button's click handler ran).
            resources.ApplyResources(this._okBtn, "_okBtn");
            this._okBtn.Name = "_okBtn";
            this._okBtn.UseVisualStyleBackColor = true;
            // 
            // _tableLayoutPanel
            // 
            resources.ApplyResources(this._tableLayoutPanel, "_tableLayoutPanel");
            this._tableLayoutPanel.Controls.Add(this._lengthNum, 3, 8);
            this._tableLayoutPanel.Controls.Add(this._recordBackwardsChb, 0, 11);
            this._tableLayoutPanel.Controls.Add(this._chooseVideoFile, 4, 2);
            this._tableLayoutPanel.Controls.Add(this._videoFileTxt, 0, 2);
            this._tableLayoutPanel.Controls.Add(this._videoFileLbl, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._fpsLbl, 0, 7);
            this._tableLayoutPanel.Controls.Add(this._fpsNum, 1, 7);
            this._tableLayoutPanel.Controls.Add(this._selectedRangeLbl, 0, 3);
            this._tableLayoutPanel.Controls.Add(this._selectedRangeSlider, 0, 4);
            this._tableLayoutPanel.Controls.Add(this._stepLbl, 0, 8);
            this._tableLayoutPanel.Controls.Add(this._stepNum, 1, 8);
            this._tableLayoutPanel.Controls.Add(this._setStartBtn, 0, 5);
            this._tableLayoutPanel.Controls.Add(this._setEndBtn, 1, 5);
            this._tableLayoutPanel.Controls.Add(this._onlyComputedFramesChb, 0, 10);
            this._tableLayoutPanel.Controls.Add(this._lengthLbl, 3, 7);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            // 
            // _lengthNum
            // 
            resources.ApplyResources(this._lengthNum, "_lengthNum");
            this._tableLayoutPanel.SetColumnSpan(this._lengthNum, 2);
            this._lengthNum.IgnoreMouseWheelWhenNotFocused = false;
            this._lengthNum.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._lengthNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._lengthNum.Name = "_lengthNum";
            this._lengthNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _recordBackwardsChb
            // 
            resources.ApplyResources(this._recordBackwardsChb, "_recordBackwardsChb");
            this._tableLayoutPanel.SetColumnSpan(this._recordBackwardsChb, 5);
            this._recordBackwardsChb.Name = "_recordBackwardsChb";
            this._recordBackwardsChb.UseVisualStyleBackColor = true;
            // 
            // _chooseVideoFile
            // 
            resources.ApplyResources(this._chooseVideoFile, "_chooseVideoFile");
            this._chooseVideoFile.Name = "_chooseVideoFile";
            this._chooseVideoFile.UseVisualStyleBackColor = true;
            // 
            // _videoFileTxt
            // 
            this._tableLayoutPanel.SetColumnSpan(this._videoFileTxt, 4);
            resources.ApplyResources(this._videoFileTxt, "_videoFileTxt");
            this._videoFileTxt.Name = "_videoFileTxt";
            this._videoFileTxt.ReadOnly = true;
            // 
            // _videoFileLbl
            // 
            resources.ApplyResources(this._videoFileLbl, "_videoFileLbl");
            this._tableLayoutPanel.SetColumnSpan(this._videoFileLbl, 5);
            this._videoFileLbl.Name = "_videoFileLbl";
            // 
            // _fpsLbl
            // 
            resources.ApplyResources(this._fpsLbl, "_fpsLbl");
            this._fpsLbl.Name = "_fpsLbl";
            // 
            // _fpsNum
            // 
            resources.ApplyResources(this._fpsNum, "_fpsNum");
            this._fpsNum.DecimalPlaces = 2;
            this._fpsNum.IgnoreMouseWheelWhenNotFocused = false;
            this._fpsNum.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._fpsNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._fpsNum.Name = "_fpsNum";
            this._fpsNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _selectedRangeLbl
            // 
            resources.ApplyResources(this._selectedRangeLbl, "_selectedRangeLbl");
            this._tableLayoutPanel.SetColumnSpan(this._selectedRangeLbl, 5);
            this._selectedRangeLbl.Name = "_selectedRangeLbl";
            // 
            // _selectedRangeSlider
            // 
            this._tableLayoutPanel.SetColumnSpan(this._selectedRangeSlider, 5);
            resources.ApplyResources(this._selectedRangeSlider, "_selectedRangeSlider");
            this._selectedRangeSlider.Name = "_selectedRangeSlider";
            this._selectedRangeSlider.SliderMark = null;
            // 
            // _stepLbl
            // 
            resources.ApplyResources(this._stepLbl, "_stepLbl");
            this._stepLbl.Name = "_stepLbl";
            // 
            // _stepNum
            // 
            resources.ApplyResources(this._stepNum, "_stepNum");
            this._stepNum.IgnoreMouseWheelWhenNotFocused = false;
            this._stepNum.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._stepNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._stepNum.Name = "_stepNum";
            this._stepNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _setStartBtn
            // 
            resources.ApplyResources(this._setStartBtn, "_setStartBtn");
            this._setStartBtn.Name = "_setStartBtn";
            this._setStartBtn.UseVisualStyleBackColor = true;
            // 
            // _setEndBtn
            // 
            resources.ApplyResources(this._setEndBtn, "_setEndBtn");
            this._tableLayoutPanel.SetColumnSpan(this._setEndBtn, 4);
            this._setEndBtn.Name = "_setEndBtn";
            this._setEndBtn.UseVisualStyleBackColor = true;
            // 
            // _onlyComputedFramesChb
            // 
            resources.ApplyResources(this._onlyComputedFramesChb, "_onlyComputedFramesChb");
            this._tableLayoutPanel.SetColumnSpan(this._onlyComputedFramesChb, 5);
            this._onlyComputedFramesChb.Name = "_onlyComputedFramesChb";
            this._onlyComputedFramesChb.UseVisualStyleBackColor = true;
            // 
            // _lengthLbl
            // 
            resources.ApplyResources(this._lengthLbl, "_lengthLbl");
            this._tableLayoutPanel.SetColumnSpan(this._lengthLbl, 2);
            this._lengthLbl.Name = "_lengthLbl";
            // 
            // _saveVideoDialog
            // 
            this._saveVideoDialog.DefaultExt = "avi";
            resources.ApplyResources(this._saveVideoDialog, "_saveVideoDialog");
            // 
            // SaveVideoDialog
            // 
            this.AcceptButton = this._okBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this._cancelBtn;
            this.Controls.Add(this._tableLayoutPanel);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveVideoDialog";
            this.ShowInTaskbar = false;
            this.flowLayoutPanel1.ResumeLayout(false);
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lengthNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._fpsNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._stepNum)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button _cancelBtn;
        private System.Windows.Forms.Button _okBtn;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.Label _videoFileLbl;
        private System.Windows.Forms.TextBox _videoFileTxt;
        private System.Windows.Forms.Button _chooseVideoFile;
        private System.Windows.Forms.CheckBox _onlyComputedFramesChb;
        private System.Windows.Forms.Label _fpsLbl;
        private EvraRen.UI.Controls.NumericUpDownEx _fpsNum;
        private System.Windows.Forms.Label _selectedRangeLbl;
        private EvraRen.UI.Controls.RangeSlider _selectedRangeSlider;
        private System.Windows.Forms.Label _stepLbl;
        private EvraRen.UI.Controls.NumericUpDownEx _stepNum;
        private System.Windows.Forms.Button _setStartBtn;
        private System.Windows.Forms.SaveFileDialog _saveVideoDialog;
        private System.Windows.Forms.CheckBox _recordBackwardsChb;
        private System.Windows.Forms.Label _lengthLbl;
        private System.Windows.Forms.Button _setEndBtn;
        private EvraRen.UI.Controls.NumericUpDownEx _lengthNum;
    }
}
