namespace EvraRen.UI.Dialogs
{
    partial class TensoampSettingsDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TensoampSettingsDialog));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._apply = new System.Windows.Forms.Button();
            this._cancel = new System.Windows.Forms.Button();
            this._tensoampSettingsPanel = new EvraRen.UI.Panels.TensoampSettingsPanel();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this._apply);
            this.flowLayoutPanel1.Controls.Add(this._cancel);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _apply
            // 
            resources.ApplyResources(this._apply, "_apply");
            this._apply.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._apply.Name = "_apply";
            this._apply.UseVisualStyleBackColor = true;
            // 
            // _cancel
            // 
            resources.ApplyResources(this._cancel, "_cancel");
            this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancel.Name = "_cancel";
            this._cancel.UseVisualStyleBackColor = true;
            // 
            // _tensoampSettingsPanel
            // 
            resources.ApplyResources(this._tensoampSettingsPanel, "_tensoampSettingsPanel");
            this._tensoampSettingsPanel.Name = "_tensoampSettingsPanel";
            // 
            // TensoampSettingsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancel;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this._tensoampSettingsPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TensoampSettingsDialog";
            this.ShowIcon = false;
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private EvraRen.UI.Panels.TensoampSettingsPanel _tensoampSettingsPanel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button _apply;
        private System.Windows.Forms.Button _cancel;
    }
}
