namespace EvraRen.UI.Panels
{
    partial class ProjectManagementPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectManagementPanel));
            this._treeViewPanel = new System.Windows.Forms.TableLayoutPanel();
            this._projectLayout = new System.Windows.Forms.FlowLayoutPanel();
            this._deleteProjectBtn = new System.Windows.Forms.Button();
            this._renameProjectBtn = new System.Windows.Forms.Button();
            this._copyProjectBtn = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._treeViewPanel.SuspendLayout();
            this._projectLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // _treeViewPanel
            // 
            resources.ApplyResources(this._treeViewPanel, "_treeViewPanel");
            this._treeViewPanel.Controls.Add(this._projectLayout, 0, 1);
            this._treeViewPanel.Name = "_treeViewPanel";
            // 
            // _projectLayout
            // 
            resources.ApplyResources(this._projectLayout, "_projectLayout");
            this._projectLayout.Controls.Add(this._deleteProjectBtn);
            this._projectLayout.Controls.Add(this._renameProjectBtn);
            this._projectLayout.Controls.Add(this._copyProjectBtn);
            this._projectLayout.Name = "_projectLayout";
            // 
            // _deleteProjectBtn
            // 
            resources.ApplyResources(this._deleteProjectBtn, "_deleteProjectBtn");
            this._deleteProjectBtn.Name = "_deleteProjectBtn";
            this._toolTip.SetToolTip(this._deleteProjectBtn, resources.GetString("_deleteProjectBtn.ToolTip"));
            this._deleteProjectBtn.UseVisualStyleBackColor = true;
            // 
            // _renameProjectBtn
            // 
            resources.ApplyResources(this._renameProjectBtn, "_renameProjectBtn");
            this._renameProjectBtn.Name = "_renameProjectBtn";
            this._toolTip.SetToolTip(this._renameProjectBtn, resources.GetString("_renameProjectBtn.ToolTip"));
            this._renameProjectBtn.UseVisualStyleBackColor = true;
            // 
            // _copyProjectBtn
            // 
            resources.ApplyResources(this._copyProjectBtn, "_copyProjectBtn");
            this._copyProjectBtn.Name = "_copyProjectBtn";
            this._toolTip.SetToolTip(this._copyProjectBtn, resources.GetString("_copyProjectBtn.ToolTip"));
            this._copyProjectBtn.UseVisualStyleBackColor = true;
            // 
            // ProjectManagementPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._treeViewPanel);
            this.Name = "ProjectManagementPanel";
            this._treeViewPanel.ResumeLayout(false);
            this._treeViewPanel.PerformLayout();
            this._projectLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.FlowLayoutPanel _projectLayout;
        private System.Windows.Forms.Button _deleteProjectBtn;
        private System.Windows.Forms.Button _renameProjectBtn;
        private System.Windows.Forms.Button _copyProjectBtn;
        private System.Windows.Forms.TableLayoutPanel _treeViewPanel;
        private System.Windows.Forms.ToolTip _toolTip;
    }
}
