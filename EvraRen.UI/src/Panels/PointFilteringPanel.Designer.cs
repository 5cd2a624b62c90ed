namespace EvraRen.UI.Panels
{
    partial class PointFilteringPanel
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PointFilteringPanel));
            this._filteringLayout = new System.Windows.Forms.TableLayoutPanel();
            this._filterTypeLbl = new System.Windows.Forms.Label();
            this._windowSizeLbl = new System.Windows.Forms.Label();
            this._windowSizeNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._filterTypeCmb = new EvraRen.UI.Controls.AdjustableComboBox();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._filteringLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._windowSizeNum)).BeginInit();
            this.SuspendLayout();
            // 
            // _filteringLayout
            // 
            resources.ApplyResources(this._filteringLayout, "_filteringLayout");
            this._filteringLayout.Controls.Add(this._filterTypeLbl, 0, 0);
            this._filteringLayout.Controls.Add(this._windowSizeLbl, 0, 2);
            this._filteringLayout.Controls.Add(this._windowSizeNum, 0, 3);
            this._filteringLayout.Controls.Add(this._filterTypeCmb, 0, 1);
            this._filteringLayout.Name = "_filteringLayout";
            // 
            // _filterTypeLbl
            // 
            resources.ApplyResources(this._filterTypeLbl, "_filterTypeLbl");
            this._filterTypeLbl.Name = "_filterTypeLbl";
            // 
            // _windowSizeLbl
            // 
            resources.ApplyResources(this._windowSizeLbl, "_windowSizeLbl");
            this._windowSizeLbl.Name = "_windowSizeLbl";
            // 
            // _windowSizeNum
            // 
            resources.ApplyResources(this._windowSizeNum, "_windowSizeNum");
            this._windowSizeNum.DecimalPlaces = 6;
            this._windowSizeNum.IgnoreMouseWheelWhenNotFocused = true;
            this._windowSizeNum.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this._windowSizeNum.Minimum = new decimal(new int[] { 1, 0, 0, 393216 });
            this._windowSizeNum.Name = "_windowSizeNum";
            this._windowSizeNum.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // _filterTypeCmb
            // 
            resources.ApplyResources(this._filterTypeCmb, "_filterTypeCmb");
            this._filterTypeCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._filterTypeCmb.FormattingEnabled = true;
            this._filterTypeCmb.IgnoreMouseWheelWhenNotFocused = true;
            this._filterTypeCmb.Name = "_filterTypeCmb";
            // 
            // PointFilteringPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._filteringLayout);
            this.Name = "PointFilteringPanel";
            this._filteringLayout.ResumeLayout(false);
            this._filteringLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._windowSizeNum)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _filteringLayout;
        private System.Windows.Forms.Label _filterTypeLbl;
        private System.Windows.Forms.Label _windowSizeLbl;
        private EvraRen.UI.Controls.NumericUpDownEx _windowSizeNum;
        private EvraRen.UI.Controls.AdjustableComboBox _filterTypeCmb;
        private System.Windows.Forms.ToolTip _toolTip;
    }
}
