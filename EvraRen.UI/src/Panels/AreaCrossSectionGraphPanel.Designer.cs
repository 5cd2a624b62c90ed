namespace EvraRen.UI.Panels
{
    partial class AreaCrossSectionGraphPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AreaCrossSectionGraphPanel));
            this.Chart = new EvraRen.UI.Charts.LineChart();
            this.SuspendLayout();
            // 
            // Chart
            // 
            resources.ApplyResources(this.Chart, "Chart");
            this.Chart.HighlightedSymbolSize = 5D;
            this.Chart.HighQualityPointCount = 0;
            this.Chart.IsEnabledHPan = true;
            this.Chart.IsEnabledHZoom = true;
            this.Chart.IsEnabledVPan = true;
            this.Chart.IsEnabledVZoom = true;
            this.Chart.Name = "Chart";
            this.Chart.Title = null;
            // 
            // AreaCrossSectionGraphPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Chart);
            this.Name = "SpecialGraphPanel";
            this.ResumeLayout(false);
        }

        #endregion

        public EvraRen.UI.Charts.LineChart Chart;
    }
}
