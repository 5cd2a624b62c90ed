namespace EvraRen.UI.Dialogs
{
    partial class CopyProjectDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        [System.CodeDom.Compiler.GeneratedCode("WinFormsDesigner", "1.0.0.0")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyProjectDialog));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._okBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._nameLbl = new System.Windows.Forms.Label();
            this._nameTxt = new System.Windows.Forms.TextBox();
            this._reuseNoneBtn = new System.Windows.Forms.RadioButton();
            this._reuseEveryNth = new System.Windows.Forms.RadioButton();
            this._reuseFirstN = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this._nNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._reuseAllBtn = new System.Windows.Forms.RadioButton();
            this._copyImagesChb = new System.Windows.Forms.CheckBox();
            this._reuseNoneCalibrationBtn = new System.Windows.Forms.RadioButton();
            this._projectFolderLbl = new System.Windows.Forms.Label();
            this._projectFolderTxt = new System.Windows.Forms.TextBox();
            this._chooseProjectFolder = new System.Windows.Forms.Button();
            this._copyNotesChb = new System.Windows.Forms.CheckBox();
            this._folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._nNum)).BeginInit();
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
            resources.ApplyResources(this._okBtn, "_okBtn");
            this._okBtn.Name = "_okBtn";
            this._okBtn.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._nameLbl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._nameTxt, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._reuseNoneBtn, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this._reuseEveryNth, 0, 9);
            this.tableLayoutPanel1.Controls.Add(this._reuseFirstN, 0, 10);
            this.tableLayoutPanel1.Controls.Add(this.label2, 1, 9);
            this.tableLayoutPanel1.Controls.Add(this._nNum, 2, 9);
            this.tableLayoutPanel1.Controls.Add(this._reuseAllBtn, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this._copyImagesChb, 0, 12);
            this.tableLayoutPanel1.Controls.Add(this._reuseNoneCalibrationBtn, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this._projectFolderLbl, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._projectFolderTxt, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this._chooseProjectFolder, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this._copyNotesChb, 0, 13);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _nameLbl
            // 
            resources.ApplyResources(this._nameLbl, "_nameLbl");
            this.tableLayoutPanel1.SetColumnSpan(this._nameLbl, 3);
            this._nameLbl.Name = "_nameLbl";
            // 
            // _nameTxt
            // 
            resources.ApplyResources(this._nameTxt, "_nameTxt");
            this.tableLayoutPanel1.SetColumnSpan(this._nameTxt, 4);
            this._nameTxt.Name = "_nameTxt";
            // 
            // _reuseNoneBtn
            // 
            resources.ApplyResources(this._reuseNoneBtn, "_reuseNoneBtn");
            this.tableLayoutPanel1.SetColumnSpan(this._reuseNoneBtn, 4);
            this._reuseNoneBtn.Name = "_reuseNoneBtn";
            this._reuseNoneBtn.UseVisualStyleBackColor = true;
            // 
            // _reuseEveryNth
            // 
            resources.ApplyResources(this._reuseEveryNth, "_reuseEveryNth");
            this._reuseEveryNth.Name = "_reuseEveryNth";
            this._reuseEveryNth.TabStop = true;
            this._reuseEveryNth.UseVisualStyleBackColor = true;
            // 
            // _reuseFirstN
            // 
            resources.ApplyResources(this._reuseFirstN, "_reuseFirstN");
            this._reuseFirstN.Name = "_reuseFirstN";
            this._reuseFirstN.TabStop = true;
            this._reuseFirstN.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.tableLayoutPanel1.SetRowSpan(this.label2, 2);
            // 
            // _nNum
            // 
            resources.ApplyResources(this._nNum, "_nNum");
            this._nNum.IgnoreMouseWheelWhenNotFocused = false;
            this._nNum.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._nNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._nNum.Name = "_nNum";
            this.tableLayoutPanel1.SetRowSpan(this._nNum, 2);
            this._nNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _reuseAllBtn
            // 
            resources.ApplyResources(this._reuseAllBtn, "_reuseAllBtn");
            this._reuseAllBtn.Checked = true;
            this.tableLayoutPanel1.SetColumnSpan(this._reuseAllBtn, 4);
            this._reuseAllBtn.Name = "_reuseAllBtn";
            this._reuseAllBtn.TabStop = true;
            this._reuseAllBtn.UseVisualStyleBackColor = true;
            // 
            // _copyImagesChb
            // 
            resources.ApplyResources(this._copyImagesChb, "_copyImagesChb");
            this.tableLayoutPanel1.SetColumnSpan(this._copyImagesChb, 3);
            this._copyImagesChb.Name = "_copyImagesChb";
            this._copyImagesChb.UseVisualStyleBackColor = true;
            // 
            // _reuseNoneCalibrationBtn
            // 
            resources.ApplyResources(this._reuseNoneCalibrationBtn, "_reuseNoneCalibrationBtn");
            this.tableLayoutPanel1.SetColumnSpan(this._reuseNoneCalibrationBtn, 4);
            this._reuseNoneCalibrationBtn.Name = "_reuseNoneCalibrationBtn";
            this._reuseNoneCalibrationBtn.TabStop = true;
            this._reuseNoneCalibrationBtn.UseVisualStyleBackColor = true;
            // 
            // _projectFolderLbl
            // 
            resources.ApplyResources(this._projectFolderLbl, "_projectFolderLbl");
            this._projectFolderLbl.Name = "_projectFolderLbl";
            // 
            // _projectFolderTxt
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._projectFolderTxt, 3);
            resources.ApplyResources(this._projectFolderTxt, "_projectFolderTxt");
            this._projectFolderTxt.Name = "_projectFolderTxt";
            this._projectFolderTxt.ReadOnly = true;
            // 
            // _chooseProjectFolder
            // 
            resources.ApplyResources(this._chooseProjectFolder, "_chooseProjectFolder");
            this._chooseProjectFolder.Name = "_chooseProjectFolder";
            this._chooseProjectFolder.UseVisualStyleBackColor = true;
            // 
            // _copyNotesChb
            // 
            resources.ApplyResources(this._copyNotesChb, "_copyNotesChb");
            this.tableLayoutPanel1.SetColumnSpan(this._copyNotesChb, 3);
            this._copyNotesChb.Name = "_copyNotesChb";
            this._copyNotesChb.UseVisualStyleBackColor = true;
            // 
            // CopyProjectDialog
            // 
            this.AcceptButton = this._okBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this._cancelBtn;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CopyProjectDialog";
            this.ShowInTaskbar = false;
            this.flowLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._nNum)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button _cancelBtn;
        private System.Windows.Forms.Button _okBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label _nameLbl;
        private System.Windows.Forms.TextBox _nameTxt;
        private System.Windows.Forms.RadioButton _reuseNoneBtn;
        private System.Windows.Forms.RadioButton _reuseAllBtn;
        private System.Windows.Forms.RadioButton _reuseEveryNth;
        private System.Windows.Forms.RadioButton _reuseFirstN;
        private System.Windows.Forms.Label label2;
        private EvraRen.UI.Controls.NumericUpDownEx _nNum;
        private System.Windows.Forms.CheckBox _copyImagesChb;
        private System.Windows.Forms.RadioButton _reuseNoneCalibrationBtn;
        private System.Windows.Forms.Label _projectFolderLbl;
        private System.Windows.Forms.TextBox _projectFolderTxt;
        private System.Windows.Forms.Button _chooseProjectFolder;
        private System.Windows.Forms.FolderBrowserDialog _folderBrowserDialog;
        private System.Windows.Forms.CheckBox _copyNotesChb;
    }
}
