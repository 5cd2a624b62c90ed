namespace EvraRen.UI.Dialogs
{
    partial class TestRigPresetsDialog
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestRigPresetsDialog));
            this._createBtn = new System.Windows.Forms.Button();
            this._importBtn = new System.Windows.Forms.Button();
            this._closeBtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._presetsList = new System.Windows.Forms.ListBox();
            this._deleteBtn = new System.Windows.Forms.Button();
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._testRigSettingsPanel = new EvraRen.UI.Panels.TestRigSettingsPanel();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _createBtn
            // 
            resources.ApplyResources(this._createBtn, "_createBtn");
            this._createBtn.Name = "_createBtn";
            this._createBtn.UseVisualStyleBackColor = true;
            // 
            // _importBtn
            // 
            resources.ApplyResources(this._importBtn, "_importBtn");
            this._importBtn.Name = "_importBtn";
            this._importBtn.UseVisualStyleBackColor = true;
            // 
            // _closeBtn
            // 
            resources.ApplyResources(this._closeBtn, "_closeBtn");
            this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._closeBtn.Name = "_closeBtn";
            this._closeBtn.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this._presetsList);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _presetsList
            // 
            resources.ApplyResources(this._presetsList, "_presetsList");
            this._presetsList.FormattingEnabled = true;
            this._presetsList.Name = "_presetsList";
            // 
            // _deleteBtn
            // 
            resources.ApplyResources(this._deleteBtn, "_deleteBtn");
            this._deleteBtn.Name = "_deleteBtn";
            this._deleteBtn.UseVisualStyleBackColor = true;
            // 
            // _testRigSettingsPanel
            // 
            resources.ApplyResources(this._testRigSettingsPanel, "_testRigSettingsPanel");
            this._testRigSettingsPanel.Name = "_testRigSettingsPanel";
            // 
            // TestRigPresetsDialog
            // 
            this.AcceptButton = this._closeBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._testRigSettingsPanel);
            this.Controls.Add(this._importBtn);
            this.Controls.Add(this._deleteBtn);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._createBtn);
            this.Controls.Add(this._closeBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestRigPresetsDialog";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button _createBtn;
        private System.Windows.Forms.Button _importBtn;
        private System.Windows.Forms.Button _closeBtn;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button _deleteBtn;
        private System.Windows.Forms.OpenFileDialog _openFileDialog;
        private System.Windows.Forms.ListBox _presetsList;
        private EvraRen.UI.Panels.TestRigSettingsPanel _testRigSettingsPanel;
    }
}
