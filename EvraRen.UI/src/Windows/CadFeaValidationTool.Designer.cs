using EvraRen.UI.Controls;

namespace EvraRen.UI.Windows
{
    partial class CadFeaValidationTool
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CadFeaValidationTool));
            this._loadModelDialog = new System.Windows.Forms.OpenFileDialog();
            this._importBtn = new System.Windows.Forms.Button();
            this._transformControlsLayout = new System.Windows.Forms.TableLayoutPanel();
            this._rotZNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this.label8 = new System.Windows.Forms.Label();
            this._rotYNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this.label7 = new System.Windows.Forms.Label();
            this._rotXNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this.label6 = new System.Windows.Forms.Label();
            this._transZNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this.label5 = new System.Windows.Forms.Label();
            this._transYNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this._transXNum = new EvraRen.UI.Controls.NumericUpDownEx();
            this._alignCentersBtn = new System.Windows.Forms.Button();
            this._flipChb = new System.Windows.Forms.CheckBox();
            this._closeBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._compareValuesChb = new System.Windows.Forms.CheckBox();
            this._compareGeometryChb = new System.Windows.Forms.CheckBox();
            this._exportComparisonBtn = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this._fillCadModelChb = new System.Windows.Forms.CheckBox();
            this._openGLCanvas3D = new OpenGLCanvas3DLib.OpenGLCanvas3D();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._exportFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._transformControlsLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._rotZNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._rotYNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._rotXNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._transZNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._transYNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._transXNum)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _loadModelDialog
            // 
            this._loadModelDialog.DefaultExt = "stl";
            resources.ApplyResources(this._loadModelDialog, "_loadModelDialog");
            // 
            // _importBtn
            // 
            resources.ApplyResources(this._importBtn, "_importBtn");
            this._importBtn.Name = "_importBtn";
            this._importBtn.UseVisualStyleBackColor = true;
            // 
            // _transformControlsLayout
            // 
            resources.ApplyResources(this._transformControlsLayout, "_transformControlsLayout");
            this._transformControlsLayout.Controls.Add(this._rotZNum, 13, 1);
            this._transformControlsLayout.Controls.Add(this.label8, 12, 1);
            this._transformControlsLayout.Controls.Add(this._rotYNum, 11, 1);
            this._transformControlsLayout.Controls.Add(this.label7, 10, 1);
            this._transformControlsLayout.Controls.Add(this._rotXNum, 9, 1);
            this._transformControlsLayout.Controls.Add(this.label6, 8, 1);
            this._transformControlsLayout.Controls.Add(this._transZNum, 5, 1);
            this._transformControlsLayout.Controls.Add(this.label5, 4, 1);
            this._transformControlsLayout.Controls.Add(this._transYNum, 3, 1);
            this._transformControlsLayout.Controls.Add(this.label4, 2, 1);
            this._transformControlsLayout.Controls.Add(this.label1, 0, 0);
            this._transformControlsLayout.Controls.Add(this.label2, 8, 0);
            this._transformControlsLayout.Controls.Add(this.label3, 0, 1);
            this._transformControlsLayout.Controls.Add(this._transXNum, 1, 1);
            this._transformControlsLayout.Controls.Add(this._alignCentersBtn, 6, 1);
            this._transformControlsLayout.Controls.Add(this._flipChb, 14, 1);
            this._transformControlsLayout.Name = "_transformControlsLayout";
            // 
            // _rotZNum
            // 
            resources.ApplyResources(this._rotZNum, "_rotZNum");
            this._rotZNum.DecimalPlaces = 3;
            this._rotZNum.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this._rotZNum.Minimum = new decimal(new int[] {
            360,
            0,
            0,
            -2147483648});
            this._rotZNum.Name = "_rotZNum";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // _rotYNum
            // 
            resources.ApplyResources(this._rotYNum, "_rotYNum");
            this._rotYNum.DecimalPlaces = 3;
            this._rotYNum.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this._rotYNum.Minimum = new decimal(new int[] {
            360,
            0,
            0,
            -2147483648});
            this._rotYNum.Name = "_rotYNum";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // _rotXNum
            // 
            resources.ApplyResources(this._rotXNum, "_rotXNum");
            this._rotXNum.DecimalPlaces = 3;
            this._rotXNum.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this._rotXNum.Minimum = new decimal(new int[] {
            360,
            0,
            0,
            -2147483648});
            this._rotXNum.Name = "_rotXNum";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // _transZNum
            // 
            resources.ApplyResources(this._transZNum, "_transZNum");
            this._transZNum.DecimalPlaces = 3;
            this._transZNum.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this._transZNum.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this._transZNum.Name = "_transZNum";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _transYNum
            // 
            resources.ApplyResources(this._transYNum, "_transYNum");
            this._transYNum.DecimalPlaces = 3;
            this._transYNum.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this._transYNum.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this._transYNum.Name = "_transYNum";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this._transformControlsLayout.SetColumnSpan(this.label1, 7);
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this._transformControlsLayout.SetColumnSpan(this.label2, 7);
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _transXNum
            // 
            resources.ApplyResources(this._transXNum, "_transXNum");
            this._transXNum.DecimalPlaces = 3;
            this._transXNum.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this._transXNum.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this._transXNum.Name = "_transXNum";
            // 
            // _alignCentersBtn
            // 
            resources.ApplyResources(this._alignCentersBtn, "_alignCentersBtn");
            this._alignCentersBtn.Name = "_alignCentersBtn";
            this.toolTip1.SetToolTip(this._alignCentersBtn, resources.GetString("_alignCentersBtn.ToolTip"));
            this._alignCentersBtn.UseVisualStyleBackColor = true;
            // 
            // _flipChb
            // 
            resources.ApplyResources(this._flipChb, "_flipChb");
            this._flipChb.Name = "_flipChb";
            this.toolTip1.SetToolTip(this._flipChb, resources.GetString("_flipChb.ToolTip"));
            this._flipChb.UseVisualStyleBackColor = true;
            // 
            // _closeBtn
            // 
            resources.ApplyResources(this._closeBtn, "_closeBtn");
            this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeBtn.Name = "_closeBtn";
            this._closeBtn.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._transformControlsLayout, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._compareValuesChb, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this._importBtn, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._closeBtn, 5, 0);
            this.tableLayoutPanel3.Controls.Add(this._compareGeometryChb, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this._exportComparisonBtn, 3, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _compareValuesChb
            // 
            resources.ApplyResources(this._compareValuesChb, "_compareValuesChb");
            this._compareValuesChb.Name = "_compareValuesChb";
            this._compareValuesChb.UseVisualStyleBackColor = true;
            // 
            // _compareGeometryChb
            // 
            resources.ApplyResources(this._compareGeometryChb, "_compareGeometryChb");
            this._compareGeometryChb.Name = "_compareGeometryChb";
            this._compareGeometryChb.UseVisualStyleBackColor = true;
            // 
            // _exportComparisonBtn
            // 
            resources.ApplyResources(this._exportComparisonBtn, "_exportComparisonBtn");
            this._exportComparisonBtn.Name = "_exportComparisonBtn";
            this._exportComparisonBtn.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._fillCadModelChb);
            this.panel1.Controls.Add(this._openGLCanvas3D);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _fillCadModelChb
            // 
            resources.ApplyResources(this._fillCadModelChb, "_fillCadModelChb");
            this._fillCadModelChb.Name = "_fillCadModelChb";
            this.toolTip1.SetToolTip(this._fillCadModelChb, resources.GetString("_fillCadModelChb.ToolTip"));
            this._fillCadModelChb.UseVisualStyleBackColor = true;
            // 
            // _openGLCanvas3D
            // 
            this._openGLCanvas3D.AutoRefresh = true;
            this._openGLCanvas3D.BackColor = System.Drawing.Color.DarkGray;
            this._openGLCanvas3D.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this._openGLCanvas3D, "_openGLCanvas3D");
            this._openGLCanvas3D.HideLabels = false;
            this._openGLCanvas3D.InvertColors = false;
            this._openGLCanvas3D.LockRotation = false;
            this._openGLCanvas3D.Name = "_openGLCanvas3D";
            this._openGLCanvas3D.Ortho = false;
            // 
            // _exportFileDialog
            // 
            this._exportFileDialog.DefaultExt = "csv";
            resources.ApplyResources(this._exportFileDialog, "_exportFileDialog");
            // 
            // CadFeaValidationTool
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.MinimizeBox = false;
            this.Name = "CadFeaAnalysisTool";
            this._transformControlsLayout.ResumeLayout(false);
            this._transformControlsLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._rotZNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._rotYNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._rotXNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._transZNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._transYNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._transXNum)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.OpenFileDialog _loadModelDialog;
        private System.Windows.Forms.Button _importBtn;
        private System.Windows.Forms.TableLayoutPanel _transformControlsLayout;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private NumericUpDownEx _rotZNum;
        private NumericUpDownEx _rotYNum;
        private NumericUpDownEx _rotXNum;
        private NumericUpDownEx _transZNum;
        private NumericUpDownEx _transYNum;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label3;
        private NumericUpDownEx _transXNum;
        private System.Windows.Forms.Button _closeBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Button _alignCentersBtn;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox _compareValuesChb;
        private System.Windows.Forms.CheckBox _compareGeometryChb;
        private System.Windows.Forms.Button _exportComparisonBtn;
        private System.Windows.Forms.SaveFileDialog _exportFileDialog;
        private System.Windows.Forms.CheckBox _flipChb;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox _fillCadModelChb;
        private OpenGLCanvas3DLib.OpenGLCanvas3D _openGLCanvas3D;
    }
}
