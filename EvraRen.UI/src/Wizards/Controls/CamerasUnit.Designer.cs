namespace EvraRen.UI.Wizards.Controls
{
    partial class CamerasUnit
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
        [System.CodeDom.Compiler.GeneratedCode("WinFormsDesigner", "1.0.0.0")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CamerasUnit));
            this._flowPreviewPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._addCameraPreviewIcon = new System.Windows.Forms.PictureBox();
            this._flowPreviewPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._addCameraPreviewIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // _flowPreviewPanel
            // 
            this._flowPreviewPanel.AllowDrop = true;
            this._flowPreviewPanel.AutoSize = true;
            this._flowPreviewPanel.Controls.Add(this._addCameraPreviewIcon);
            this._flowPreviewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._flowPreviewPanel.Location = new System.Drawing.Point(0, 0);
            this._flowPreviewPanel.Name = "_flowPreviewPanel";
            this._flowPreviewPanel.Size = new System.Drawing.Size(70, 70);
            this._flowPreviewPanel.TabIndex = 0;
            // 
            // _addCameraPreviewIcon
            // 
            this._addCameraPreviewIcon.Image = ((System.Drawing.Image)(resources.GetObject("_addCameraPreviewIcon.Image")));
            this._addCameraPreviewIcon.Location = new System.Drawing.Point(10, 10);
            this._addCameraPreviewIcon.Margin = new System.Windows.Forms.Padding(10);
            this._addCameraPreviewIcon.Name = "_addCameraPreviewIcon";
            this._addCameraPreviewIcon.Size = new System.Drawing.Size(50, 50);
            this._addCameraPreviewIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this._addCameraPreviewIcon.TabIndex = 1;
            this._addCameraPreviewIcon.TabStop = false;
            // 
            // CamerasUnit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this._flowPreviewPanel);
            this.Name = "WizardCamerasUnit";
            this.Size = new System.Drawing.Size(70, 70);
            this._flowPreviewPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._addCameraPreviewIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel _flowPreviewPanel;
        private System.Windows.Forms.PictureBox _addCameraPreviewIcon;
    }
}
