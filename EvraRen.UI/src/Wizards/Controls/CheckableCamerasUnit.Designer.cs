namespace EvraRen.UI.Wizards.Controls
{
    partial class CheckableCamerasUnit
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
            this._flowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._isBlocking = new System.Windows.Forms.CheckBox();
            this._flowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _flowPanel
            // 
            this._flowPanel.AutoSize = true;
            this._flowPanel.Controls.Add(this._isBlocking);
            this._flowPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._flowPanel.Location = new System.Drawing.Point(0, 0);
            this._flowPanel.Name = "_flowPanel";
            this._flowPanel.Size = new System.Drawing.Size(21, 20);
            this._flowPanel.TabIndex = 0;
            // 
            // _isBlocking
            // 
            this._isBlocking.AutoSize = true;
            this._isBlocking.Location = new System.Drawing.Point(3, 3);
            this._isBlocking.Name = "_isBlocking";
            this._isBlocking.Size = new System.Drawing.Size(15, 14);
            this._isBlocking.TabIndex = 0;
            this._isBlocking.UseVisualStyleBackColor = true;
            // 
            // CheckableCamerasUnit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this._flowPanel);
            this.Name = "CheckableCamerasUnit";
            this.Size = new System.Drawing.Size(21, 20);
            this._flowPanel.ResumeLayout(false);
            this._flowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel _flowPanel;
        private System.Windows.Forms.CheckBox _isBlocking;
    }
}
