using EvraRen.UI.Controls;

namespace EvraRen.UI.Panels
{
    partial class GraphsPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private EnhancedTabControl _graphsTabControl;
        private System.Windows.Forms.Label _educationLabel;
        private System.Windows.Forms.SaveFileDialog _saveChartAsFile;
        private System.Windows.Forms.TabPage _areaCrossSectionTabPage;
        private AreaCrossSectionGraphPanel _areaCrossSectionGraph;
        private System.Windows.Forms.ImageList _tabImageList;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel _adjustXAxisMaxFL;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown _adjustableXAxisMax;
        private System.Windows.Forms.FlowLayoutPanel _adjustXAxisMinFL;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown _adjustableXAxisMin;
        private System.Windows.Forms.FlowLayoutPanel _adjustYAxisMinFL;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown _adjustableYAxisMin;
        private System.Windows.Forms.FlowLayoutPanel _adjustYAxisMaxFL;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown _adjustableYAxisMax;
        private System.Windows.Forms.Button _setAxesRangesToDefault;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphsPanel));
            this._tabImageList = new System.Windows.Forms.ImageList(this.components);
            this._educationLabel = new System.Windows.Forms.Label();
            this._graphsTabControl = new EnhancedTabControl();
            this._areaCrossSectionTabPage = new System.Windows.Forms.TabPage();
            this._areaCrossSectionGraph = new AreaCrossSectionGraphPanel();
            this._saveChartAsFile = new System.Windows.Forms.SaveFileDialog();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._adjustXAxisMaxFL = new System.Windows.Forms.FlowLayoutPanel();
            this.label4 = new System.Windows.Forms.Label();
            this._adjustableXAxisMax = new System.Windows.Forms.NumericUpDown();
            this._adjustXAxisMinFL = new System.Windows.Forms.FlowLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this._adjustableXAxisMin = new System.Windows.Forms.NumericUpDown();
            this._adjustYAxisMinFL = new System.Windows.Forms.FlowLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this._adjustableYAxisMin = new System.Windows.Forms.NumericUpDown();
            this._adjustYAxisMaxFL = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this._adjustableYAxisMax = new System.Windows.Forms.NumericUpDown();
            this._setAxesRangesToDefault = new System.Windows.Forms.Button();
            this._graphsTabControl.SuspendLayout();
            this._areaCrossSectionTabPage.SuspendLayout();
            this._tableLayoutPanel.SuspendLayout();
            this._adjustXAxisMaxFL.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._adjustableXAxisMax)).BeginInit();
            this._adjustXAxisMinFL.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._adjustableXAxisMin)).BeginInit();
            this._adjustYAxisMinFL.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._adjustableYAxisMin)).BeginInit();
            this._adjustYAxisMaxFL.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._adjustableYAxisMax)).BeginInit();
            this.SuspendLayout();
            // 
            // _tabImageList
            // 
            this._tabImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("line_graph.ico")));
            this._tabImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("line_chart.ico")));
            this._tabImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("gear_wheel.ico")));
            this._tabImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("graph.ico")));
            this._tabImageList.Images.Add((System.Drawing.Icon)(resources.GetObject("graph_3D.ico")));
            this._tabImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._tabImageList.Images.SetKeyName(0, "line_graph.ico");
            this._tabImageList.Images.SetKeyName(1, "line_chart.ico");
            this._tabImageList.Images.SetKeyName(2, "gear_wheel.ico");
            this._tabImageList.Images.SetKeyName(3, "graph.ico");
            this._tabImageList.Images.SetKeyName(4, "graph_3D.ico");
            // 
            // _educationLabel
            // 
            resources.ApplyResources(this._educationLabel, "_educationLabel");
            this._educationLabel.BackColor = System.Drawing.Color.Gainsboro;
            this._educationLabel.Name = "_educationLabel";
            // 
            // _graphsTabControl
            // 
            this._graphsTabControl.AutoSelectTabWhenShown = true;
            this._tableLayoutPanel.SetColumnSpan(this._graphsTabControl, 2);
            this._graphsTabControl.Controls.Add(this._areaCrossSectionTabPage);
            resources.ApplyResources(this._graphsTabControl, "_graphsTabControl");
            this._graphsTabControl.ImageList = this._tabImageList;
            this._graphsTabControl.Multiline = true;
            this._graphsTabControl.Name = "_graphsTabControl";
            this._tableLayoutPanel.SetRowSpan(this._graphsTabControl, 2);
            this._graphsTabControl.SelectedIndex = 0;
            // 
            // _areaCrossSectionTabPage
            // 
            this._areaCrossSectionTabPage.Controls.Add(this._areaCrossSectionGraph);
            resources.ApplyResources(this._areaCrossSectionTabPage, "_areaCrossSectionTabPage");
            this._areaCrossSectionTabPage.Name = "_areaCrossSectionTabPage";
            this._areaCrossSectionTabPage.UseVisualStyleBackColor = true;
            // 
            // _areaCrossSectionGraph
            // 
            resources.ApplyResources(this._areaCrossSectionGraph, "_areaCrossSectionGraph");
            this._areaCrossSectionGraph.Id = null;
            this._areaCrossSectionGraph.Link = null;
            this._areaCrossSectionGraph.Name = "_areaCrossSectionGraph";
            this._areaCrossSectionGraph.VetoWindowClose = false;
            // 
            // _saveChartAsFile
            // 
            this._saveChartAsFile.DefaultExt = "png";
            resources.ApplyResources(this._saveChartAsFile, "_saveChartAsFile");
            this._saveChartAsFile.RestoreDirectory = true;
            // 
            // _tableLayoutPanel
            // 
            resources.ApplyResources(this._tableLayoutPanel, "_tableLayoutPanel");
            this._tableLayoutPanel.Controls.Add(this._adjustXAxisMaxFL, 2, 2);
            this._tableLayoutPanel.Controls.Add(this._adjustXAxisMinFL, 1, 2);
            this._tableLayoutPanel.Controls.Add(this._adjustYAxisMinFL, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._graphsTabControl, 1, 0);
            this._tableLayoutPanel.Controls.Add(this._adjustYAxisMaxFL, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._setAxesRangesToDefault, 0, 2);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            // 
            // _adjustXAxisMaxFL
            // 
            resources.ApplyResources(this._adjustXAxisMaxFL, "_adjustXAxisMaxFL");
            this._adjustXAxisMaxFL.Controls.Add(this.label4);
            this._adjustXAxisMaxFL.Controls.Add(this._adjustableXAxisMax);
            this._adjustXAxisMaxFL.Name = "_adjustXAxisMaxFL";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _adjustableXAxisMax
            // 
            this._adjustableXAxisMax.DecimalPlaces = 2;
            resources.ApplyResources(this._adjustableXAxisMax, "_adjustableXAxisMax");
            this._adjustableXAxisMax.Name = "_adjustableXAxisMax";
            // 
            // _adjustXAxisMinFL
            // 
            resources.ApplyResources(this._adjustXAxisMinFL, "_adjustXAxisMinFL");
            this._adjustXAxisMinFL.Controls.Add(this.label3);
            this._adjustXAxisMinFL.Controls.Add(this._adjustableXAxisMin);
            this._adjustXAxisMinFL.Name = "_adjustXAxisMinFL";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _adjustableXAxisMin
            // 
            this._adjustableXAxisMin.DecimalPlaces = 2;
            resources.ApplyResources(this._adjustableXAxisMin, "_adjustableXAxisMin");
            this._adjustableXAxisMin.Name = "_adjustableXAxisMin";
            // 
            // _adjustYAxisMinFL
            // 
            resources.ApplyResources(this._adjustYAxisMinFL, "_adjustYAxisMinFL");
            this._adjustYAxisMinFL.Controls.Add(this.label2);
            this._adjustYAxisMinFL.Controls.Add(this._adjustableYAxisMin);
            this._adjustYAxisMinFL.Name = "_adjustYAxisMinFL";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _adjustableYAxisMin
            // 
            this._adjustableYAxisMin.DecimalPlaces = 2;
            resources.ApplyResources(this._adjustableYAxisMin, "_adjustableYAxisMin");
            this._adjustableYAxisMin.Name = "_adjustableYAxisMin";
            // 
            // _adjustYAxisMaxFL
            // 
            resources.ApplyResources(this._adjustYAxisMaxFL, "_adjustYAxisMaxFL");
            this._adjustYAxisMaxFL.Controls.Add(this.label1);
            this._adjustYAxisMaxFL.Controls.Add(this._adjustableYAxisMax);
            this._adjustYAxisMaxFL.Name = "_adjustYAxisMaxFL";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _adjustableYAxisMax
            // 
            this._adjustableYAxisMax.DecimalPlaces = 2;
            resources.ApplyResources(this._adjustableYAxisMax, "_adjustableYAxisMax");
            this._adjustableYAxisMax.Name = "_adjustableYAxisMax";
            // 
            // _setAxesRangesToDefault
            // 
            resources.ApplyResources(this._setAxesRangesToDefault, "_setAxesRangesToDefault");
            this._setAxesRangesToDefault.Name = "_setAxesRangesToDefault";
            this._setAxesRangesToDefault.UseVisualStyleBackColor = true;
            // 
            // GraphsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._educationLabel);
            this.Controls.Add(this._tableLayoutPanel);
            this.DoubleBuffered = true;
            this.Name = "GraphsPanel";
            this._graphsTabControl.ResumeLayout(false);
            this._areaCrossSectionTabPage.ResumeLayout(false);
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            this._adjustXAxisMaxFL.ResumeLayout(false);
            this._adjustXAxisMaxFL.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._adjustableXAxisMax)).EndInit();
            this._adjustXAxisMinFL.ResumeLayout(false);
            this._adjustXAxisMinFL.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._adjustableXAxisMin)).EndInit();
            this._adjustYAxisMinFL.ResumeLayout(false);
            this._adjustYAxisMinFL.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._adjustableYAxisMin)).EndInit();
            this._adjustYAxisMaxFL.ResumeLayout(false);
            this._adjustYAxisMaxFL.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._adjustableYAxisMax)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
