namespace EvraRen.UI.Panels
{
    partial class ScrollableResultsDisplay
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScrollableResultsDisplay));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._helpBtn = new System.Windows.Forms.Button();
            this._bar = new System.Windows.Forms.Label();
            this._graphDataLbl = new System.Windows.Forms.Label();
            this._panel = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._helpBtn, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._bar, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._graphDataLbl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._panel, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _helpBtn
            // 
            resources.ApplyResources(this._helpBtn, "_helpBtn");
            this._helpBtn.Name = "_helpBtn";
            this.tableLayoutPanel1.SetRowSpan(this._helpBtn, 2);
            this._helpBtn.UseVisualStyleBackColor = true;
            // 
            // _bar
            // 
            resources.ApplyResources(this._bar, "_bar");
            this._bar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._bar.Name = "_bar";
            // 
            // _graphDataLbl
            // 
            resources.ApplyResources(this._graphDataLbl, "_graphDataLbl");
            this._graphDataLbl.Name = "_graphDataLbl";
            // 
            // _panel
            // 
            resources.ApplyResources(this._panel, "_panel");
            this.tableLayoutPanel1.SetColumnSpan(this._panel, 2);
            this._panel.Name = "_panel";
            // 
            // ScrollableResultsDisplay
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ScrollableResultsDisplay";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        protected System.Windows.Forms.FlowLayoutPanel _panel;
        private System.Windows.Forms.Label _graphDataLbl;
        private System.Windows.Forms.Label _bar;
        private System.Windows.Forms.Button _helpBtn;
    }
}
