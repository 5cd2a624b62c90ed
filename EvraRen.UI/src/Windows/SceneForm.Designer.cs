using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.UI.Controls;
using EvraRen.UI.Panels;
using EvraRen.UI.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace EvraRen.UI.Windows
{
    partial class SceneForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SceneForm));
            this._splitContainer = new System.Windows.Forms.SplitContainer();
            this._showSidePanel = new System.Windows.Forms.Button();
            this._dockContainer = new EvraRen.UI.Controls.DockContainer();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._seekGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this.compactSeekPanel1 = new EvraRen.UI.Panels.CompactSeekPanel();
            this._parametersGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._parametersPanel = new EvraRen.UI.Panels.ParametersPanel();
            this._groupOperationsGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._groupOperationsPanel = new EvraRen.UI.Panels.GroupOperationsPanel();
            this._probesGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._probesAndMarkersPanel = new EvraRen.UI.Panels.ProbesAndMarkers();
            this._stereoSceneSetupGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._stereoSceneSetupPanel = new EvraRen.UI.Panels.StereoSceneSetupPanel();
            this._monoSceneSetupGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._monoSceneSetupPanel = new EvraRen.UI.Panels.MonoSceneSetupPanel();
            this._liveCameraGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._cameraPanel = new EvraRen.UI.Panels.CameraPanel();
            this._infraCameraGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this.infraCameraPanel1 = new EvraRen.UI.Panels.InfraCameraPanel();
            this._cameraCalibrationStatus = new System.Windows.Forms.ToolStripButton();
            this._extensometerCalibrationStatus = new System.Windows.Forms.ToolStripButton();
            System.Windows.Forms.StatusStrip _statusStrip = new System.Windows.Forms.StatusStrip();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).BeginInit();
            this._splitContainer.Panel1.SuspendLayout();
            this._splitContainer.Panel2.SuspendLayout();
            this._splitContainer.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this._seekGroup.WorkingArea.SuspendLayout();
            this._parametersGroup.WorkingArea.SuspendLayout();
            this._groupOperationsGroup.WorkingArea.SuspendLayout();
            this._probesGroup.WorkingArea.SuspendLayout();
            this._stereoSceneSetupGroup.WorkingArea.SuspendLayout();
            this._monoSceneSetupGroup.WorkingArea.SuspendLayout();
            this._liveCameraGroup.WorkingArea.SuspendLayout();
            this._infraCameraGroup.WorkingArea.SuspendLayout();
            _statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _splitContainer
            // 
            resources.ApplyResources(this._splitContainer, "_splitContainer");
            this._splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this._splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            this._splitContainer.Panel1.Controls.Add(this._showSidePanel);
            this._splitContainer.Panel1.Controls.Add(this._dockContainer);
            // 
            // _splitContainer.Panel2
            // 
            resources.ApplyResources(this._splitContainer.Panel2, "_splitContainer.Panel2");
            this._splitContainer.Panel2.Controls.Add(this.tableLayoutPanel3);
            // 
            // _showSidePanel
            // 
            resources.ApplyResources(this._showSidePanel, "_showSidePanel");
            this._showSidePanel.Name = "_showSidePanel";
            this._showSidePanel.UseVisualStyleBackColor = true;
            // 
            // _dockContainer
            // 
            this._dockContainer.AlwaysShowTabs = true;
            this._dockContainer.BackColor = System.Drawing.SystemColors.ControlLight;
            this._dockContainer.DefaultFloatWindowSize = new System.Drawing.Size(640, 480);
            resources.ApplyResources(this._dockContainer, "_dockContainer");
            this._dockContainer.DockBottomPortion = 0.5D;
            this._dockContainer.DockLeftPortion = 0.5D;
            this._dockContainer.DockRightPortion = 0.5D;
            this._dockContainer.DockTopPortion = 0.5D;
            this._dockContainer.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;
            this._dockContainer.Name = "_dockContainer";
            this._dockContainer.ShowAutoHideContentOnHover = false;
            this._dockContainer.ShowDocumentIcon = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._seekGroup, 0, 7);
            this.tableLayoutPanel3.Controls.Add(this._parametersGroup, 0, 6);
            this.tableLayoutPanel3.Controls.Add(this._groupOperationsGroup, 0, 5);
            this.tableLayoutPanel3.Controls.Add(this._probesGroup, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this._stereoSceneSetupGroup, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this._monoSceneSetupGroup, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this._liveCameraGroup, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._infraCameraGroup, 0, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _seekGroup
            // 
            resources.ApplyResources(this._seekGroup, "_seekGroup");
            this._seekGroup.Collapsed = true;
            this._seekGroup.Image = ((System.Drawing.Image)(resources.GetObject("_seekGroup.Image")));
            this._seekGroup.Name = "_seekGroup";
            // 
            // _seekGroup.WorkingArea
            // 
            this._seekGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._seekGroup.WorkingArea.Controls.Add(this.compactSeekPanel1);
            resources.ApplyResources(this._seekGroup.WorkingArea, "_seekGroup.WorkingArea");
            this._seekGroup.WorkingArea.Name = "WorkingArea";
            // 
            // compactSeekPanel1
            // 
            resources.ApplyResources(this.compactSeekPanel1, "compactSeekPanel1");
            this.compactSeekPanel1.Id = null;
            this.compactSeekPanel1.Link = null;
            this.compactSeekPanel1.Name = "compactSeekPanel1";
            this.compactSeekPanel1.VetoWindowClose = false;
            // 
            // _parametersGroup
            // 
            resources.ApplyResources(this._parametersGroup, "_parametersGroup");
            this._parametersGroup.Collapsed = true;
            this._parametersGroup.Image = ((System.Drawing.Image)(resources.GetObject("_parametersGroup.Image")));
            this._parametersGroup.Name = "_parametersGroup";
            // 
            // _parametersGroup.WorkingArea
            // 
            this._parametersGroup.WorkingArea.Controls.Add(this._parametersPanel);
            resources.ApplyResources(this._parametersGroup.WorkingArea, "_parametersGroup.WorkingArea");
            this._parametersGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _parametersPanel
            // 
            resources.ApplyResources(this._parametersPanel, "_parametersPanel");
            this._parametersPanel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this._parametersPanel.Id = null;
            this._parametersPanel.Link = null;
            this._parametersPanel.Name = "_parametersPanel";
            this._parametersPanel.TransformTypeStereoVisible = true;
            this._parametersPanel.VetoWindowClose = false;
            // 
            // _groupOperationsGroup
            // 
            resources.ApplyResources(this._groupOperationsGroup, "_groupOperationsGroup");
            this._groupOperationsGroup.Collapsed = true;
            this._groupOperationsGroup.Image = ((System.Drawing.Image)(resources.GetObject("_groupOperationsGroup.Image")));
            this._groupOperationsGroup.Name = "_groupOperationsGroup";
            // 
            // _groupOperationsGroup.WorkingArea
            // 
            this._groupOperationsGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._groupOperationsGroup.WorkingArea.Controls.Add(this._groupOperationsPanel);
            resources.ApplyResources(this._groupOperationsGroup.WorkingArea, "_groupOperationsGroup.WorkingArea");
            this._groupOperationsGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _groupOperationsPanel
            // 
            resources.ApplyResources(this._groupOperationsPanel, "_groupOperationsPanel");
            this._groupOperationsPanel.Id = null;
            this._groupOperationsPanel.Link = null;
            this._groupOperationsPanel.Name = "_groupOperationsPanel";
            this._groupOperationsPanel.VetoWindowClose = false;
            // 
            // _probesGroup
            // 
            resources.ApplyResources(this._probesGroup, "_probesGroup");
            this._probesGroup.Collapsed = true;
            this._probesGroup.Image = ((System.Drawing.Image)(resources.GetObject("_probesGroup.Image")));
            this._probesGroup.Name = "_probesGroup";
            // 
            // _probesGroup.WorkingArea
            // 
            this._probesGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._probesGroup.WorkingArea.Controls.Add(this._probesAndMarkersPanel);
            resources.ApplyResources(this._probesGroup.WorkingArea, "_probesGroup.WorkingArea");
            this._probesGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _probesAndMarkersPanel
            // 
            resources.ApplyResources(this._probesAndMarkersPanel, "_probesAndMarkersPanel");
            this._probesAndMarkersPanel.Id = null;
            this._probesAndMarkersPanel.Link = null;
            this._probesAndMarkersPanel.Name = "_probesAndMarkersPanel";
            this._probesAndMarkersPanel.VetoWindowClose = false;
            // 
            // _stereoSceneSetupGroup
            // 
            resources.ApplyResources(this._stereoSceneSetupGroup, "_stereoSceneSetupGroup");
            this._stereoSceneSetupGroup.Collapsed = true;
            this._stereoSceneSetupGroup.Image = ((System.Drawing.Image)(resources.GetObject("_stereoSceneSetupGroup.Image")));
            this._stereoSceneSetupGroup.Name = "_stereoSceneSetupGroup";
            // 
            // _stereoSceneSetupGroup.WorkingArea
            // 
            this._stereoSceneSetupGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._stereoSceneSetupGroup.WorkingArea.Controls.Add(this._stereoSceneSetupPanel);
            resources.ApplyResources(this._stereoSceneSetupGroup.WorkingArea, "_stereoSceneSetupGroup.WorkingArea");
            this._stereoSceneSetupGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _stereoSceneSetupPanel
            // 
            resources.ApplyResources(this._stereoSceneSetupPanel, "_stereoSceneSetupPanel");
            this._stereoSceneSetupPanel.Id = null;
            this._stereoSceneSetupPanel.Link = null;
            this._stereoSceneSetupPanel.Name = "_stereoSceneSetupPanel";
            this._stereoSceneSetupPanel.VetoWindowClose = false;
            // 
            // _monoSceneSetupGroup
            // 
            resources.ApplyResources(this._monoSceneSetupGroup, "_monoSceneSetupGroup");
            this._monoSceneSetupGroup.Collapsed = true;
            this._monoSceneSetupGroup.Image = ((System.Drawing.Image)(resources.GetObject("_monoSceneSetupGroup.Image")));
            this._monoSceneSetupGroup.Name = "_monoSceneSetupGroup";
            // 
            // _monoSceneSetupGroup.WorkingArea
            // 
            this._monoSceneSetupGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._monoSceneSetupGroup.WorkingArea.Controls.Add(this._monoSceneSetupPanel);
            resources.ApplyResources(this._monoSceneSetupGroup.WorkingArea, "_monoSceneSetupGroup.WorkingArea");
            this._monoSceneSetupGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _monoSceneSetupPanel
            // 
            resources.ApplyResources(this._monoSceneSetupPanel, "_monoSceneSetupPanel");
            this._monoSceneSetupPanel.Id = null;
            this._monoSceneSetupPanel.Link = null;
            this._monoSceneSetupPanel.Name = "_monoSceneSetupPanel";
            this._monoSceneSetupPanel.VetoWindowClose = false;
            // 
            // _liveCameraGroup
            // 
            resources.ApplyResources(this._liveCameraGroup, "_liveCameraGroup");
            this._liveCameraGroup.Collapsed = true;
            this._liveCameraGroup.Image = ((System.Drawing.Image)(resources.GetObject("_liveCameraGroup.Image")));
            this._liveCameraGroup.Name = "_liveCameraGroup";
            // 
            // _liveCameraGroup.WorkingArea
            // 
            this._liveCameraGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._liveCameraGroup.WorkingArea.Controls.Add(this._cameraPanel);
            resources.ApplyResources(this._liveCameraGroup.WorkingArea, "_liveCameraGroup.WorkingArea");
            this._liveCameraGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _cameraPanel
            // 
            this._cameraPanel.AoiFrameSize = new System.Drawing.Size(0, 0);
            this._cameraPanel.AoiSelectionActiveButtonChecked = false;
            resources.ApplyResources(this._cameraPanel, "_cameraPanel");
            this._cameraPanel.Id = null;
            this._cameraPanel.Link = null;
            this._cameraPanel.Name = "_cameraPanel";
            this._cameraPanel.RunCameraButtonChecked = false;
            this._cameraPanel.VetoWindowClose = false;
            // 
            // _infraCameraGroup
            // 
            resources.ApplyResources(this._infraCameraGroup, "_infraCameraGroup");
            this._infraCameraGroup.Collapsed = false;
            this._infraCameraGroup.Image = ((System.Drawing.Image)(resources.GetObject("_infraCameraGroup.Image")));
            this._infraCameraGroup.Name = "_infraCameraGroup";
            // 
            // _infraCameraGroup.WorkingArea
            // 
            this._infraCameraGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._infraCameraGroup.WorkingArea.Controls.Add(this.infraCameraPanel1);
            resources.ApplyResources(this._infraCameraGroup.WorkingArea, "_infraCameraGroup.WorkingArea");
            this._infraCameraGroup.WorkingArea.Name = "WorkingArea";
            // 
            // infraCameraPanel1
            // 
            resources.ApplyResources(this.infraCameraPanel1, "infraCameraPanel1");
            this.infraCameraPanel1.Id = null;
            this.infraCameraPanel1.Link = null;
            this.infraCameraPanel1.Name = "infraCameraPanel1";
            this.infraCameraPanel1.VetoWindowClose = false;
            // 
            // _statusStrip
            // 
            _statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._cameraCalibrationStatus,
            this._extensometerCalibrationStatus});
            resources.ApplyResources(_statusStrip, "_statusStrip");
            _statusStrip.Name = "_statusStrip";
            // 
            // _cameraCalibrationStatus
            // 
            resources.ApplyResources(this._cameraCalibrationStatus, "_cameraCalibrationStatus");
            this._cameraCalibrationStatus.AutoToolTip = false;
            this._cameraCalibrationStatus.BackColor = System.Drawing.Color.DarkSeaGreen;
            this._cameraCalibrationStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._cameraCalibrationStatus.Name = "_cameraCalibrationStatus";
            // 
            // _extensometerCalibrationStatus
            // 
            resources.ApplyResources(this._extensometerCalibrationStatus, "_extensometerCalibrationStatus");
            this._extensometerCalibrationStatus.AutoToolTip = false;
            this._extensometerCalibrationStatus.BackColor = System.Drawing.SystemColors.Window;
            this._extensometerCalibrationStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._extensometerCalibrationStatus.Name = "_extensometerCalibrationStatus";
            // 
            // SceneForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._splitContainer);
            this.Controls.Add(_statusStrip);
            this.KeyPreview = true;
            this.Name = "SceneForm";
            this._splitContainer.Panel1.ResumeLayout(false);
            this._splitContainer.Panel2.ResumeLayout(false);
            this._splitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).EndInit();
            this._splitContainer.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this._seekGroup.WorkingArea.ResumeLayout(false);
            this._parametersGroup.WorkingArea.ResumeLayout(false);
            this._parametersGroup.WorkingArea.PerformLayout();
            this._groupOperationsGroup.WorkingArea.ResumeLayout(false);
            this._groupOperationsGroup.WorkingArea.PerformLayout();
            this._probesGroup.WorkingArea.ResumeLayout(false);
            this._probesGroup.WorkingArea.PerformLayout();
            this._stereoSceneSetupGroup.WorkingArea.ResumeLayout(false);
            this._stereoSceneSetupGroup.WorkingArea.PerformLayout();
            this._monoSceneSetupGroup.WorkingArea.ResumeLayout(false);
            this._monoSceneSetupGroup.WorkingArea.PerformLayout();
            this._liveCameraGroup.WorkingArea.ResumeLayout(false);
            this._liveCameraGroup.WorkingArea.PerformLayout();
            this._infraCameraGroup.WorkingArea.ResumeLayout(false);
            this._infraCameraGroup.WorkingArea.PerformLayout();
            _statusStrip.ResumeLayout(false);
            _statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SplitContainer _splitContainer;
        private System.Windows.Forms.Button _showSidePanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private EvraRen.UI.Controls.CollapsibleGroupControl _parametersGroup;
        private EvraRen.UI.Controls.CollapsibleGroupControl _groupOperationsGroup;
        private EvraRen.UI.Controls.CollapsibleGroupControl _probesGroup;
        private EvraRen.UI.Panels.ParametersPanel _parametersPanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _liveCameraGroup;
        private EvraRen.UI.Panels.GroupOperationsPanel _groupOperationsPanel;
        private EvraRen.UI.Panels.ProbesAndMarkers _probesAndMarkersPanel;
        private EvraRen.UI.Panels.CameraPanel _cameraPanel;
        protected System.Windows.Forms.ToolStripButton _cameraCalibrationStatus;
        protected EvraRen.UI.Controls.CollapsibleGroupControl _stereoSceneSetupGroup;
        protected EvraRen.UI.Controls.CollapsibleGroupControl _monoSceneSetupGroup;
        private EvraRen.UI.Panels.StereoSceneSetupPanel _stereoSceneSetupPanel;
        private EvraRen.UI.Panels.MonoSceneSetupPanel _monoSceneSetupPanel;
        private System.Windows.Forms.ToolStripButton _extensometerCalibrationStatus;
        protected EvraRen.UI.Controls.DockContainer _dockContainer;
        private EvraRen.UI.Controls.CollapsibleGroupControl _seekGroup;
        private EvraRen.UI.Panels.CompactSeekPanel compactSeekPanel1;
        private EvraRen.UI.Controls.CollapsibleGroupControl _infraCameraGroup;
        private EvraRen.UI.Panels.InfraCameraPanel infraCameraPanel1;
    }
}
