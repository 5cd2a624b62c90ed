using System.ComponentModel;
using EvraRen.UI.Panels;
using System.Windows.Forms;
using EvraRen.UI.Controls;
namespace EvraRen.UI.Windows
{
    partial class StereoCalibrationForLargeObjectForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        OpenFileDialog _openFileDialog;
        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StereoCalibrationForLargeObjectForm));
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._splitContainer = new System.Windows.Forms.SplitContainer();
            this._correlationSettings = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._leftCanvasPanel = new EvraRen.UI.Panels.CalibrationGLCanvasPanel();
            this._rightCanvasPanel = new EvraRen.UI.Panels.CalibrationGLCanvasPanel();
            this._loadLeftCalibrationBtn = new System.Windows.Forms.Button();
            this._loadRigthCalibrationBtn = new System.Windows.Forms.Button();
            this._specifyProbe3dPositions = new System.Windows.Forms.Button();
            this.parametersPanel1 = new EvraRen.UI.Panels.ParametersPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._applyBtn = new System.Windows.Forms.Button();
            this._closeBtn = new System.Windows.Forms.Button();
            this.miniToolStrip = new System.Windows.Forms.ToolStrip();
            this._addPointBtn = new System.Windows.Forms.ToolStripButton();
            this._clearAllBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._refereshFramesBtn = new System.Windows.Forms.ToolStripButton();
            this._detectBtn = new System.Windows.Forms.ToolStripButton();
            this._detectionSettings = new System.Windows.Forms.ToolStripButton();
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).BeginInit();
            this._splitContainer.Panel1.SuspendLayout();
            this._splitContainer.Panel2.SuspendLayout();
            this._splitContainer.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _openFileDialog
            // 
            this._openFileDialog.DefaultExt = "xml";
            resources.ApplyResources(this._openFileDialog, "_openFileDialog");
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // _splitContainer
            // 
            resources.ApplyResources(this._splitContainer, "_splitContainer");
            this._splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            this._splitContainer.Panel1.Controls.Add(this._correlationSettings);
            this._splitContainer.Panel1.Controls.Add(this.tableLayoutPanel2);
            // 
            // _splitContainer.Panel2
            // 
            this._splitContainer.Panel2.Controls.Add(this.parametersPanel1);
            // 
            // _correlationSettings
            // 
            resources.ApplyResources(this._correlationSettings, "_correlationSettings");
            this._correlationSettings.Name = "_correlationSettings";
            this._correlationSettings.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._leftCanvasPanel, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._rightCanvasPanel, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._loadLeftCalibrationBtn, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._loadRigthCalibrationBtn, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this._specifyProbe3dPositions, 0, 2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _leftCanvasPanel
            // 
            this._leftCanvasPanel.AddMarkerByClickActive = false;
            this._leftCanvasPanel.BackColor = System.Drawing.Color.LightCoral;
            resources.ApplyResources(this._leftCanvasPanel, "_leftCanvasPanel");
            this._leftCanvasPanel.Id = null;
            this._leftCanvasPanel.Link = null;
            this._leftCanvasPanel.Name = "_leftCanvasPanel";
            this._leftCanvasPanel.VetoWindowClose = false;
            // 
            // _rightCanvasPanel
            // 
            this._rightCanvasPanel.AddMarkerByClickActive = false;
            this._rightCanvasPanel.BackColor = System.Drawing.Color.LightCoral;
            resources.ApplyResources(this._rightCanvasPanel, "_rightCanvasPanel");
            this._rightCanvasPanel.Id = null;
            this._rightCanvasPanel.Link = null;
            this._rightCanvasPanel.Name = "_rightCanvasPanel";
            this._rightCanvasPanel.VetoWindowClose = false;
            // 
            // _loadLeftCalibrationBtn
            // 
            resources.ApplyResources(this._loadLeftCalibrationBtn, "_loadLeftCalibrationBtn");
            this._loadLeftCalibrationBtn.Name = "_loadLeftCalibrationBtn";
            this._loadLeftCalibrationBtn.UseVisualStyleBackColor = true;
            // 
            // _loadRigthCalibrationBtn
            // 
            resources.ApplyResources(this._loadRigthCalibrationBtn, "_loadRigthCalibrationBtn");
            this._loadRigthCalibrationBtn.Name = "_loadRigthCalibrationBtn";
            this._loadRigthCalibrationBtn.UseVisualStyleBackColor = true;
            // 
            // _specifyProbe3dPositions
            // 
            resources.ApplyResources(this._specifyProbe3dPositions, "_specifyProbe3dPositions");
            this.tableLayoutPanel2.SetColumnSpan(this._specifyProbe3dPositions, 2);
            this._specifyProbe3dPositions.Name = "_specifyProbe3dPositions";
            this._specifyProbe3dPositions.UseVisualStyleBackColor = true;
            // 
            // parametersPanel1
            // 
            this.parametersPanel1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.parametersPanel1.CorrelationSpeedInTimeVisible = false;
            this.parametersPanel1.CorrelationSpeedWidthVisible = false;
            this.parametersPanel1.Id = null;
            this.parametersPanel1.IncrementalStepVisible = false;
            this.parametersPanel1.Link = null;
            resources.ApplyResources(this.parametersPanel1, "parametersPanel1");
            this.parametersPanel1.Name = "parametersPanel1";
            this.parametersPanel1.TemplateSizeInTimeVisible = false;
            this.parametersPanel1.TemplateSizeWidthVisible = false;
            this.parametersPanel1.TransformTypeInTimeVislibe = false;
            this.parametersPanel1.TransformTypeStereoVisible = true;
            this.parametersPanel1.TransformTypeWidthVisible = false;
            this.parametersPanel1.UiDrivenByScene = false;
            this.parametersPanel1.VectorDensityVisible = false;
            this.parametersPanel1.VectorMultiplierVisible = false;
            this.parametersPanel1.VetoWindowClose = false;
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this._applyBtn);
            this.flowLayoutPanel1.Controls.Add(this._closeBtn);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _applyBtn
            // 
            resources.ApplyResources(this._applyBtn, "_applyBtn");
            this._applyBtn.Name = "_applyBtn";
            this._applyBtn.UseVisualStyleBackColor = true;
            // 
            // _closeBtn
            // 
            this._closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._closeBtn, "_closeBtn");
            this._closeBtn.Name = "_closeBtn";
            this._closeBtn.UseVisualStyleBackColor = true;
            // 
            // miniToolStrip
            // 
            this.miniToolStrip.CanOverflow = false;
            this.miniToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            resources.ApplyResources(this.miniToolStrip, "miniToolStrip");
            this.miniToolStrip.Name = "miniToolStrip";
            this.miniToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // _addPointBtn
            // 
            this._addPointBtn.CheckOnClick = true;
            resources.ApplyResources(this._addPointBtn, "_addPointBtn");
            this._addPointBtn.Name = "_addPointBtn";
            // 
            // _clearAllBtn
            // 
            resources.ApplyResources(this._clearAllBtn, "_clearAllBtn");
            this._clearAllBtn.Name = "_clearAllBtn";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _refereshFramesBtn
            // 
            resources.ApplyResources(this._refereshFramesBtn, "_refereshFramesBtn");
            this._refereshFramesBtn.Name = "_refereshFramesBtn";
            // 
            // _detectBtn
            // 
            resources.ApplyResources(this._detectBtn, "_detectBtn");
            this._detectBtn.Name = "_detectBtn";
            // 
            // _detectionSettings
            // 
            resources.ApplyResources(this._detectionSettings, "_detectionSettings");
            this._detectionSettings.Name = "_detectionSettings";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this._splitContainer, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addPointBtn,
            this._clearAllBtn,
            this.toolStripSeparator2,
            this._refereshFramesBtn,
            this._detectBtn,
            this._detectionSettings});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // StereoCalibrationForLargeObjectForm
            // 
            this.AcceptButton = this._applyBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.KeyPreview = true;
            this.Name = "StereoCalibrationForLargeObjectForm";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this._splitContainer.Panel1.ResumeLayout(false);
            this._splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).EndInit();
            this._splitContainer.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private PictureBox pictureBox1;
        private SplitContainer _splitContainer;
        private CheckBox _correlationSettings;
        private TableLayoutPanel tableLayoutPanel2;
        private CalibrationGLCanvasPanel _leftCanvasPanel;
        private CalibrationGLCanvasPanel _rightCanvasPanel;
        private Button _loadLeftCalibrationBtn;
        private Button _loadRigthCalibrationBtn;
        private ParametersPanel parametersPanel1;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button _applyBtn;
        private Button _closeBtn;
        private ToolStrip miniToolStrip;
        private ToolStripButton _addPointBtn;
        private ToolStripButton _clearAllBtn;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton _refereshFramesBtn;
        private ToolStripButton _detectBtn;
        private ToolStripButton _detectionSettings;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private ToolStrip toolStrip1;
        private Button _specifyProbe3dPositions;
    }
}
