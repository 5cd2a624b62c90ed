namespace EvraRen.UI.Panels
{
    partial class ProjectNotesPanel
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this._notesTxt = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // _notesTxt
            // 
            this._notesTxt.Dock = System.Windows.Forms.DockStyle.Fill;
            this._notesTxt.Location = new System.Drawing.Point(0, 0);
            this._notesTxt.Name = "_notesTxt";
            this._notesTxt.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this._notesTxt.Size = new System.Drawing.Size(150, 138);
            this._notesTxt.TabIndex = 2;
            this._notesTxt.Text = "";
            // 
            // ProjectNotesPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._notesTxt);
            this.Name = "ProjectNotesPanel";
            this.Size = new System.Drawing.Size(150, 138);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RichTextBox _notesTxt;
    }
}
