namespace EvraRen.UI.Dialogs
{
    partial class GraphConfiguratorDialog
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphConfiguratorDialog));
            this._editSectionTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this._graphPresetOptionsTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this._addSeriesflowLayout = new System.Windows.Forms.FlowLayoutPanel();
            this._addSeriesBtn = new System.Windows.Forms.Button();
            this._deleteSeriesBtn = new System.Windows.Forms.Button();
            this._selectedSeries = new System.Windows.Forms.ListBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this._yAxisUnit = new EvraRen.UI.Controls.AdjustableComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._xAxisUnit = new EvraRen.UI.Controls.AdjustableComboBox();
            this._yAxisCategoryGrpBox = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this._yAxisCategory = new EvraRen.UI.Controls.AdjustableComboBox();
            this._presetNameFlowLayout = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this._graphName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this._xAxisCategoryGrpBox = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._xAxisCategory = new EvraRen.UI.Controls.AdjustableComboBox();
            this._graphAnnotations = new System.Windows.Forms.GroupBox();
            this._graphAnnotationPg = new System.Windows.Forms.PropertyGrid();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._activeGraphs = new System.Windows.Forms.ListBox();
            this._closeBtn = new System.Windows.Forms.Button();
            this._createNewGraphBtn = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._importGraphBtn = new System.Windows.Forms.Button();
            this._deleteGraphBtn = new System.Windows.Forms.Button();
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._editSectionTableLayout.SuspendLayout();
            this._graphPresetOptionsTableLayout.SuspendLayout();
            this._addSeriesflowLayout.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this._yAxisCategoryGrpBox.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this._presetNameFlowLayout.SuspendLayout();
            this._xAxisCategoryGrpBox.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this._graphAnnotations.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _editSectionTableLayout
            // 
            resources.ApplyResources(this._editSectionTableLayout, "_editSectionTableLayout");
            this._editSectionTableLayout.Controls.Add(this._graphPresetOptionsTableLayout, 0, 1);
            this._editSectionTableLayout.Controls.Add(this._graphAnnotations, 0, 2);
            this._editSectionTableLayout.Name = "_editSectionTableLayout";
            // 
            // _graphPresetOptionsTableLayout
            // 
            resources.ApplyResources(this._graphPresetOptionsTableLayout, "_graphPresetOptionsTableLayout");
            this._editSectionTableLayout.SetColumnSpan(this._graphPresetOptionsTableLayout, 2);
            this._graphPresetOptionsTableLayout.Controls.Add(this._addSeriesflowLayout, 0, 5);
            this._graphPresetOptionsTableLayout.Controls.Add(this._selectedSeries, 0, 4);
            this._graphPresetOptionsTableLayout.Controls.Add(this.groupBox4, 1, 2);
            this._graphPresetOptionsTableLayout.Controls.Add(this.groupBox2, 0, 2);
            this._graphPresetOptionsTableLayout.Controls.Add(this._yAxisCategoryGrpBox, 1, 3);
            this._graphPresetOptionsTableLayout.Controls.Add(this._presetNameFlowLayout, 0, 0);
            this._graphPresetOptionsTableLayout.Controls.Add(this.label2, 0, 1);
            this._graphPresetOptionsTableLayout.Controls.Add(this.label3, 1, 1);
            this._graphPresetOptionsTableLayout.Controls.Add(this._xAxisCategoryGrpBox, 0, 3);
            this._graphPresetOptionsTableLayout.Name = "_graphPresetOptionsTableLayout";
            // 
            // _addSeriesflowLayout
            // 
            resources.ApplyResources(this._addSeriesflowLayout, "_addSeriesflowLayout");
            this._graphPresetOptionsTableLayout.SetColumnSpan(this._addSeriesflowLayout, 2);
            this._addSeriesflowLayout.Controls.Add(this._addSeriesBtn);
            this._addSeriesflowLayout.Controls.Add(this._deleteSeriesBtn);
            this._addSeriesflowLayout.Name = "_addSeriesflowLayout";
            // 
            // _addSeriesBtn
            // 
            resources.ApplyResources(this._addSeriesBtn, "_addSeriesBtn");
            this._addSeriesBtn.Name = "_addSeriesBtn";
            this._addSeriesBtn.UseVisualStyleBackColor = true;
            // 
            // _deleteSeriesBtn
            // 
            resources.ApplyResources(this._deleteSeriesBtn, "_deleteSeriesBtn");
            this._deleteSeriesBtn.Name = "_deleteSeriesBtn";
            this._deleteSeriesBtn.UseVisualStyleBackColor = true;
            // 
            // _selectedSeries
            // 
            this._graphPresetOptionsTableLayout.SetColumnSpan(this._selectedSeries, 2);
            resources.ApplyResources(this._selectedSeries, "_selectedSeries");
            this._selectedSeries.FormattingEnabled = true;
            this._selectedSeries.Name = "_selectedSeries";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.tableLayoutPanel4);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this._yAxisUnit, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // _yAxisUnit
            // 
            resources.ApplyResources(this._yAxisUnit, "_yAxisUnit");
            this._yAxisUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._yAxisUnit.FormattingEnabled = true;
            this._yAxisUnit.IgnoreMouseWheelWhenNotFocused = false;
            this._yAxisUnit.Name = "_yAxisUnit";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._xAxisUnit, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _xAxisUnit
            // 
            resources.ApplyResources(this._xAxisUnit, "_xAxisUnit");
            this._xAxisUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._xAxisUnit.FormattingEnabled = true;
            this._xAxisUnit.IgnoreMouseWheelWhenNotFocused = false;
            this._xAxisUnit.Name = "_xAxisUnit";
            // 
            // _yAxisCategoryGrpBox
            // 
            this._yAxisCategoryGrpBox.Controls.Add(this.tableLayoutPanel7);
            resources.ApplyResources(this._yAxisCategoryGrpBox, "_yAxisCategoryGrpBox");
            this._yAxisCategoryGrpBox.Name = "_yAxisCategoryGrpBox";
            this._yAxisCategoryGrpBox.TabStop = false;
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
            this.tableLayoutPanel7.Controls.Add(this._yAxisCategory, 0, 0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // _yAxisCategory
            // 
            resources.ApplyResources(this._yAxisCategory, "_yAxisCategory");
            this._yAxisCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._yAxisCategory.FormattingEnabled = true;
            this._yAxisCategory.IgnoreMouseWheelWhenNotFocused = false;
            this._yAxisCategory.Name = "_yAxisCategory";
            // 
            // _presetNameFlowLayout
            // 
            resources.ApplyResources(this._presetNameFlowLayout, "_presetNameFlowLayout");
            this._graphPresetOptionsTableLayout.SetColumnSpan(this._presetNameFlowLayout, 2);
            this._presetNameFlowLayout.Controls.Add(this.label1, 0, 0);
            this._presetNameFlowLayout.Controls.Add(this._graphName, 1, 0);
            this._presetNameFlowLayout.Name = "_presetNameFlowLayout";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _graphName
            // 
            resources.ApplyResources(this._graphName, "_graphName");
            this._graphName.Name = "_graphName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _xAxisCategoryGrpBox
            // 
            this._xAxisCategoryGrpBox.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this._xAxisCategoryGrpBox, "_xAxisCategoryGrpBox");
            this._xAxisCategoryGrpBox.Name = "_xAxisCategoryGrpBox";
            this._xAxisCategoryGrpBox.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._xAxisCategory, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _xAxisCategory
            // 
            resources.ApplyResources(this._xAxisCategory, "_xAxisCategory");
            this._xAxisCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._xAxisCategory.FormattingEnabled = true;
            this._xAxisCategory.IgnoreMouseWheelWhenNotFocused = false;
            this._xAxisCategory.Name = "_xAxisCategory";
            // 
            // _graphAnnotations
            // 
            resources.ApplyResources(this._graphAnnotations, "_graphAnnotations");
            this._editSectionTableLayout.SetColumnSpan(this._graphAnnotations, 2);
            this._graphAnnotations.Controls.Add(this._graphAnnotationPg);
            this._graphAnnotations.Name = "_graphAnnotations";
            this._graphAnnotations.TabStop = false;
            // 
            // _graphAnnotationPg
            // 
            resources.ApplyResources(this._graphAnnotationPg, "_graphAnnotationPg");
            this._graphAnnotationPg.Name = "_graphAnnotationPg";
            this._graphAnnotationPg.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this._graphAnnotationPg.ToolbarVisible = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this._activeGraphs);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _activeGraphs
            // 
            resources.ApplyResources(this._activeGraphs, "_activeGraphs");
            this._activeGraphs.FormattingEnabled = true;
            this._activeGraphs.Name = "_activeGraphs";
            // 
            // _closeBtn
            // 
            resources.ApplyResources(this._closeBtn, "_closeBtn");
            this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._closeBtn.Name = "_closeBtn";
            this._closeBtn.UseVisualStyleBackColor = true;
            // 
            // _createNewGraphBtn
            // 
            resources.ApplyResources(this._createNewGraphBtn, "_createNewGraphBtn");
            this._createNewGraphBtn.Name = "_createNewGraphBtn";
            this._createNewGraphBtn.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this._createNewGraphBtn);
            this.flowLayoutPanel1.Controls.Add(this._importGraphBtn);
            this.flowLayoutPanel1.Controls.Add(this._deleteGraphBtn);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _importGraphBtn
            // 
            resources.ApplyResources(this._importGraphBtn, "_importGraphBtn");
            this._importGraphBtn.Name = "_importGraphBtn";
            this._importGraphBtn.UseVisualStyleBackColor = true;
            // 
            // _deleteGraphBtn
            // 
            resources.ApplyResources(this._deleteGraphBtn, "_deleteGraphBtn");
            this._deleteGraphBtn.Name = "_deleteGraphBtn";
            this._deleteGraphBtn.UseVisualStyleBackColor = true;
            // 
            // _errorProvider
            // 
            this._errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
            this._errorProvider.ContainerControl = this;
            // 
            // GraphConfiguratorDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this._editSectionTableLayout);
            this.Controls.Add(this._closeBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "GraphConfiguratorDialog";
            this._editSectionTableLayout.ResumeLayout(false);
            this._editSectionTableLayout.PerformLayout();
            this._graphPresetOptionsTableLayout.ResumeLayout(false);
            this._graphPresetOptionsTableLayout.PerformLayout();
            this._addSeriesflowLayout.ResumeLayout(false);
            this._addSeriesflowLayout.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this._yAxisCategoryGrpBox.ResumeLayout(false);
            this._yAxisCategoryGrpBox.PerformLayout();
            this.tableLayoutPanel7.ResumeLayout(false);
            this._presetNameFlowLayout.ResumeLayout(false);
            this._presetNameFlowLayout.PerformLayout();
            this._xAxisCategoryGrpBox.ResumeLayout(false);
            this._xAxisCategoryGrpBox.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this._graphAnnotations.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _editSectionTableLayout;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListBox _activeGraphs;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _graphName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private EvraRen.UI.Controls.AdjustableComboBox _yAxisUnit;
        private System.Windows.Forms.ListBox _selectedSeries;
        private System.Windows.Forms.Button _closeBtn;
        private System.Windows.Forms.Button _deleteSeriesBtn;
        private System.Windows.Forms.Button _createNewGraphBtn;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button _importGraphBtn;
        private System.Windows.Forms.Button _deleteGraphBtn;
        private System.Windows.Forms.TableLayoutPanel _presetNameFlowLayout;
        private System.Windows.Forms.OpenFileDialog _openFileDialog;
        private System.Windows.Forms.GroupBox _xAxisCategoryGrpBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private EvraRen.UI.Controls.AdjustableComboBox _xAxisCategory;
        private System.Windows.Forms.GroupBox _yAxisCategoryGrpBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        private EvraRen.UI.Controls.AdjustableComboBox _yAxisCategory;
        private System.Windows.Forms.FlowLayoutPanel _addSeriesflowLayout;
        private System.Windows.Forms.Button _addSeriesBtn;
        private System.Windows.Forms.ErrorProvider _errorProvider;
        private System.Windows.Forms.TableLayoutPanel _graphPresetOptionsTableLayout;
        private System.Windows.Forms.GroupBox _graphAnnotations;
        private System.Windows.Forms.PropertyGrid _graphAnnotationPg;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private EvraRen.UI.Controls.AdjustableComboBox _xAxisUnit;
    }
}
