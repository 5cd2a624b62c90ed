namespace EvraRen.UI.Windows
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.ToolStripProgressBar ProgressBar;
        internal System.Windows.Forms.ToolStripStatusLabel StatusLabel;
        private System.Windows.Forms.OpenFileDialog _loadProjectDialog;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.MenuStrip _menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _newProjectMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _loadProjectMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _saveMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _saveAsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _closeMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem _exitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importMainMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importMeasuredDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _exportMainMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _exportGraphDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _vibrographyMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _cadFeaMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _flcFldMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _settingsMainMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _systemSettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _presentationSettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _computationSettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _examplesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _ssgMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _viewHelpMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem _aboutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _checkForUpdatesMenuItem;
        private System.Windows.Forms.ToolStripSeparator _checkForUpdatesSeparator;
        private System.Windows.Forms.ToolStripMenuItem _exportAreaDataMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _exportStlModelMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _exportExampleMenuItem;
        private System.Windows.Forms.SaveFileDialog _saveLiteViewShortcut;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem _createLiteViewMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _requestLicenseMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _upgradeLicenseMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.OpenFileDialog _openLicenseFileDialog;
        private System.Windows.Forms.ToolStripMenuItem _newRealtimeProjectMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _newFromExistingImagesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _newFromVideoMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _newFromExistingProjectMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _newExtensometerCalibMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem _newTestingMachineMenuItem;
        private System.Windows.Forms.SaveFileDialog _newProjectDialog;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.SplitContainer _splitContainer1;
        private EvraRen.UI.Panels.GraphsPanel _graphsPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private EvraRen.UI.Panels.SeekPanel _seekPanel;
        private System.Windows.Forms.Button _showSidePanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _projectManagementGroup;
        private EvraRen.UI.Panels.ProjectManagementPanel _projectManagementPanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _testRigGroup;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private EvraRen.UI.Panels.TestRigControlPanel _testRigControlPanel;
        private EvraRen.UI.Panels.TestRigPanel _testRigPanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _ioServicesGroup;
        private EvraRen.UI.Base.Panels.IOServicesPanel _ioServicesPanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _projectNotesGroup;
        private System.Windows.Forms.ToolStripMenuItem _changePasswordMenuItem;
        private EvraRen.UI.Controls.ToolStripDiskSpaceStatusViewer _diskSpaceStatusViewer;
        private EvraRen.UI.Controls.CollapsibleGroupControl _cameraSyncGroup;
        private EvraRen.UI.Panels.CameraSynchronizationPanel _cameraSyncPanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _digitalSyncGroup;
        private EvraRen.UI.Panels.SynchronizationBoxPanel _synchronizationBoxPanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _pointFilteringGroup;
        private EvraRen.UI.Panels.PointFilteringPanel _pointFilteringPanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _extensometerCalibrationGroup;
        private EvraRen.UI.Panels.ExtensometerCalibrationPanel _extensometerCalibrationPanel;
        private EvraRen.UI.Controls.CollapsibleGroupControl _valueFilteringGroup;
        private EvraRen.UI.Panels.ValueFilteringPanel valueFilteringPanel1;
        private EvraRen.UI.Panels.ProjectNotesPanel _projectNotesPanel;
        private EvraRen.UI.Panels.MeasurementPanel _measurementPanel;
        private System.Windows.Forms.SplitContainer _splitContainer2;
        private EvraRen.UI.Panels.ScrollableResultsDisplay scrollableResultsDisplay1;
        private System.Windows.Forms.ToolStripMenuItem _exportVtkModelMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importProbesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importProjectSettingsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _generateReportMenuItem;
        private System.Windows.Forms.SaveFileDialog _generateReportDialog;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.StatusStrip _statusStrip;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            EvraRen.Domain.Cameras.CameraSyncParameters cameraSyncParameters1 = new EvraRen.Domain.Cameras.CameraSyncParameters();
            this.ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.scrollableResultsDisplay1 = new EvraRen.UI.Panels.ScrollableResultsDisplay();
            this._showSidePanel = new System.Windows.Forms.Button();
            this._graphsPanel = new EvraRen.UI.Panels.GraphsPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._projectManagementGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._projectManagementPanel = new EvraRen.UI.Panels.ProjectManagementPanel();
            this._testRigGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this._testRigControlPanel = new EvraRen.UI.Panels.TestRigControlPanel();
            this._testRigPanel = new EvraRen.UI.Panels.TestRigPanel();
            this._ioServicesGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._ioServicesPanel = new EvraRen.UI.Base.Panels.IOServicesPanel();
            this._projectNotesGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._projectNotesPanel = new EvraRen.UI.Panels.ProjectNotesPanel();
            this._cameraSyncGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._cameraSyncPanel = new EvraRen.UI.Panels.CameraSynchronizationPanel();
            this._digitalSyncGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._synchronizationBoxPanel = new EvraRen.UI.Panels.SynchronizationBoxPanel();
            this._pointFilteringGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._pointFilteringPanel = new EvraRen.UI.Panels.PointFilteringPanel();
            this._extensometerCalibrationGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this._extensometerCalibrationPanel = new EvraRen.UI.Panels.ExtensometerCalibrationPanel();
            this._valueFilteringGroup = new EvraRen.UI.Controls.CollapsibleGroupControl();
            this.valueFilteringPanel1 = new EvraRen.UI.Panels.ValueFilteringPanel();
            this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._loadProjectDialog = new System.Windows.Forms.OpenFileDialog();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._seekPanel = new EvraRen.UI.Panels.SeekPanel();
            this._measurementPanel = new EvraRen.UI.Panels.MeasurementPanel();
            this._menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._newProjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._newRealtimeProjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._newExtensometerCalibMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this._newFromExistingImagesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._newFromVideoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._newFromExistingProjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this._newTestingMachineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._loadProjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._saveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._closeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importMainMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importMeasuredDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importProbesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importProjectSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._exportMainMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._exportGraphDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._exportAreaDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._exportStlModelMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._exportVtkModelMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._exportExampleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._generateReportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._vibrographyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._cadFeaMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._flcFldMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._createLiteViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._settingsMainMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._systemSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._presentationSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._computationSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._changePasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._examplesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ssgMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._checkForUpdatesSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._checkForUpdatesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._requestLicenseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._upgradeLicenseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this._viewHelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._diskSpaceStatusViewer = new EvraRen.UI.Controls.ToolStripDiskSpaceStatusViewer();
            this._saveLiteViewShortcut = new System.Windows.Forms.SaveFileDialog();
            this._openLicenseFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._newProjectDialog = new System.Windows.Forms.SaveFileDialog();
            this._generateReportDialog = new System.Windows.Forms.SaveFileDialog();
            _statusStrip = new System.Windows.Forms.StatusStrip();
            _statusStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer1)).BeginInit();
            this._splitContainer1.Panel1.SuspendLayout();
            this._splitContainer1.Panel2.SuspendLayout();
            this._splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer2)).BeginInit();
            this._splitContainer2.Panel1.SuspendLayout();
            this._splitContainer2.Panel2.SuspendLayout();
            this._splitContainer2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this._projectManagementGroup.WorkingArea.SuspendLayout();
            this._testRigGroup.WorkingArea.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this._ioServicesGroup.WorkingArea.SuspendLayout();
            this._projectNotesGroup.WorkingArea.SuspendLayout();
            this._cameraSyncGroup.WorkingArea.SuspendLayout();
            this._digitalSyncGroup.WorkingArea.SuspendLayout();
            this._pointFilteringGroup.WorkingArea.SuspendLayout();
            this._extensometerCalibrationGroup.WorkingArea.SuspendLayout();
            this._valueFilteringGroup.WorkingArea.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _statusStrip
            // 
            _statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ProgressBar,
            this.StatusLabel});
            resources.ApplyResources(_statusStrip, "_statusStrip");
            _statusStrip.Name = "_statusStrip";
            // 
            // ProgressBar
            // 
            this.ProgressBar.Name = "ProgressBar";
            resources.ApplyResources(this.ProgressBar, "ProgressBar");
            this.ProgressBar.Step = 5;
            // 
            // _splitContainer1
            // 
            resources.ApplyResources(this._splitContainer1, "_splitContainer1");
            this._splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this._splitContainer1.Name = "_splitContainer1";
            // 
            // _splitContainer1.Panel1
            // 
            this._splitContainer1.Panel1.Controls.Add(this._splitContainer2);
            // 
            // _splitContainer1.Panel2
            // 
            resources.ApplyResources(this._splitContainer1.Panel2, "_splitContainer1.Panel2");
            this._splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this._splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel3);
            // 
            // _splitContainer2
            // 
            resources.ApplyResources(this._splitContainer2, "_splitContainer2");
            this._splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this._splitContainer2.Name = "_splitContainer2";
            // 
            // _splitContainer2.Panel1
            // 
            this._splitContainer2.Panel1.Controls.Add(this.scrollableResultsDisplay1);
            // 
            // _splitContainer2.Panel2
            // 
            this._splitContainer2.Panel2.Controls.Add(this._showSidePanel);
            this._splitContainer2.Panel2.Controls.Add(this._graphsPanel);
            // 
            // scrollableResultsDisplay1
            // 
            this.scrollableResultsDisplay1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.scrollableResultsDisplay1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.scrollableResultsDisplay1, "scrollableResultsDisplay1");
            this.scrollableResultsDisplay1.Id = null;
            this.scrollableResultsDisplay1.Link = null;
            this.scrollableResultsDisplay1.Name = "scrollableResultsDisplay1";
            this.scrollableResultsDisplay1.VetoWindowClose = false;
            // 
            // _showSidePanel
            // 
            resources.ApplyResources(this._showSidePanel, "_showSidePanel");
            this._showSidePanel.Name = "_showSidePanel";
            this._showSidePanel.UseVisualStyleBackColor = true;
            // 
            // _graphsPanel
            // 
            resources.ApplyResources(this._graphsPanel, "_graphsPanel");
            this._graphsPanel.Id = null;
            this._graphsPanel.InteractivityEnabled = false;
            this._graphsPanel.Link = null;
            this._graphsPanel.Name = "_graphsPanel";
            this._graphsPanel.VetoWindowClose = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._projectManagementGroup, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._testRigGroup, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this._ioServicesGroup, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this._projectNotesGroup, 0, 8);
            this.tableLayoutPanel3.Controls.Add(this._cameraSyncGroup, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this._digitalSyncGroup, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this._pointFilteringGroup, 0, 5);
            this.tableLayoutPanel3.Controls.Add(this._extensometerCalibrationGroup, 0, 7);
            this.tableLayoutPanel3.Controls.Add(this._valueFilteringGroup, 0, 6);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _projectManagementGroup
            // 
            resources.ApplyResources(this._projectManagementGroup, "_projectManagementGroup");
            this._projectManagementGroup.Collapsed = true;
            this._projectManagementGroup.Image = ((System.Drawing.Image)(resources.GetObject("_projectManagementGroup.Image")));
            this._projectManagementGroup.Name = "_projectManagementGroup";
            // 
            // _projectManagementGroup.WorkingArea
            // 
            this._projectManagementGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._projectManagementGroup.WorkingArea.Controls.Add(this._projectManagementPanel);
            resources.ApplyResources(this._projectManagementGroup.WorkingArea, "_projectManagementGroup.WorkingArea");
            this._projectManagementGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _projectManagementPanel
            // 
            resources.ApplyResources(this._projectManagementPanel, "_projectManagementPanel");
            this._projectManagementPanel.Id = null;
            this._projectManagementPanel.Link = null;
            this._projectManagementPanel.Name = "_projectManagementPanel";
            this._projectManagementPanel.VetoWindowClose = false;
            // 
            // _testRigGroup
            // 
            resources.ApplyResources(this._testRigGroup, "_testRigGroup");
            this._testRigGroup.Collapsed = true;
            this._testRigGroup.Image = ((System.Drawing.Image)(resources.GetObject("_testRigGroup.Image")));
            this._testRigGroup.Name = "_testRigGroup";
            // 
            // _testRigGroup.WorkingArea
            // 
            this._testRigGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._testRigGroup.WorkingArea.Controls.Add(this.tableLayoutPanel4);
            resources.ApplyResources(this._testRigGroup.WorkingArea, "_testRigGroup.WorkingArea");
            this._testRigGroup.WorkingArea.Name = "WorkingArea";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this._testRigControlPanel, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this._testRigPanel, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // _testRigControlPanel
            // 
            resources.ApplyResources(this._testRigControlPanel, "_testRigControlPanel");
            this._testRigControlPanel.Id = null;
            this._testRigControlPanel.Link = null;
            this._testRigControlPanel.Name = "_testRigControlPanel";
            this._testRigControlPanel.VetoWindowClose = false;
            // 
            // _testRigPanel
            // 
            resources.ApplyResources(this._testRigPanel, "_testRigPanel");
            this._testRigPanel.Id = null;
            this._testRigPanel.Link = null;
            this._testRigPanel.Name = "_testRigPanel";
            this._testRigPanel.VetoWindowClose = false;
            // 
            // _ioServicesGroup
            // 
            resources.ApplyResources(this._ioServicesGroup, "_ioServicesGroup");
            this._ioServicesGroup.Collapsed = true;
            this._ioServicesGroup.Image = ((System.Drawing.Image)(resources.GetObject("_ioServicesGroup.Image")));
            this._ioServicesGroup.Name = "_ioServicesGroup";
            // 
            // _ioServicesGroup.WorkingArea
            // 
            this._ioServicesGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._ioServicesGroup.WorkingArea.Controls.Add(this._ioServicesPanel);
            resources.ApplyResources(this._ioServicesGroup.WorkingArea, "_ioServicesGroup.WorkingArea");
            this._ioServicesGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _ioServicesPanel
            // 
            resources.ApplyResources(this._ioServicesPanel, "_ioServicesPanel");
            this._ioServicesPanel.Id = null;
            this._ioServicesPanel.Link = null;
            this._ioServicesPanel.Name = "_ioServicesPanel";
            this._ioServicesPanel.VetoWindowClose = false;
            // 
            // _projectNotesGroup
            // 
            resources.ApplyResources(this._projectNotesGroup, "_projectNotesGroup");
            this._projectNotesGroup.Collapsed = true;
            this._projectNotesGroup.Image = ((System.Drawing.Image)(resources.GetObject("_projectNotesGroup.Image")));
            this._projectNotesGroup.Name = "_projectNotesGroup";
            // 
            // _projectNotesGroup.WorkingArea
            // 
            this._projectNotesGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._projectNotesGroup.WorkingArea.Controls.Add(this._projectNotesPanel);
            resources.ApplyResources(this._projectNotesGroup.WorkingArea, "_projectNotesGroup.WorkingArea");
            this._projectNotesGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _projectNotesPanel
            // 
            resources.ApplyResources(this._projectNotesPanel, "_projectNotesPanel");
            this._projectNotesPanel.Id = null;
            this._projectNotesPanel.Link = null;
            this._projectNotesPanel.Name = "_projectNotesPanel";
            this._projectNotesPanel.VetoWindowClose = false;
            // 
            // _cameraSyncGroup
            // 
            resources.ApplyResources(this._cameraSyncGroup, "_cameraSyncGroup");
            this._cameraSyncGroup.Collapsed = true;
            this._cameraSyncGroup.Image = ((System.Drawing.Image)(resources.GetObject("_cameraSyncGroup.Image")));
            this._cameraSyncGroup.Name = "_cameraSyncGroup";
            // 
            // _cameraSyncGroup.WorkingArea
            // 
            this._cameraSyncGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._cameraSyncGroup.WorkingArea.Controls.Add(this._cameraSyncPanel);
            resources.ApplyResources(this._cameraSyncGroup.WorkingArea, "_cameraSyncGroup.WorkingArea");
            this._cameraSyncGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _cameraSyncPanel
            // 
            resources.ApplyResources(this._cameraSyncPanel, "_cameraSyncPanel");
            this._cameraSyncPanel.CameraSyncChecked = false;
            cameraSyncParameters1.MasterCameraId = "";
            cameraSyncParameters1.Mode = EvraRen.Domain.Cameras.CameraSyncMode.None;
            this._cameraSyncPanel.CameraSyncParameters = cameraSyncParameters1;
            this._cameraSyncPanel.Id = null;
            this._cameraSyncPanel.Link = null;
            this._cameraSyncPanel.Name = "_cameraSyncPanel";
            this._cameraSyncPanel.VetoWindowClose = false;
            // 
            // _digitalSyncGroup
            // 
            resources.ApplyResources(this._digitalSyncGroup, "_digitalSyncGroup");
            this._digitalSyncGroup.Collapsed = true;
            this._digitalSyncGroup.Image = ((System.Drawing.Image)(resources.GetObject("_digitalSyncGroup.Image")));
            this._digitalSyncGroup.Name = "_digitalSyncGroup";
            // 
            // _digitalSyncGroup.WorkingArea
            // 
            this._digitalSyncGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._digitalSyncGroup.WorkingArea.Controls.Add(this._synchronizationBoxPanel);
            resources.ApplyResources(this._digitalSyncGroup.WorkingArea, "_digitalSyncGroup.WorkingArea");
            this._digitalSyncGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _synchronizationBoxPanel
            // 
            resources.ApplyResources(this._synchronizationBoxPanel, "_synchronizationBoxPanel");
            this._synchronizationBoxPanel.Id = null;
            this._synchronizationBoxPanel.Link = null;
            this._synchronizationBoxPanel.Name = "_synchronizationBoxPanel";
            this._synchronizationBoxPanel.VetoWindowClose = false;
            // 
            // _pointFilteringGroup
            // 
            resources.ApplyResources(this._pointFilteringGroup, "_pointFilteringGroup");
            this._pointFilteringGroup.Collapsed = true;
            this._pointFilteringGroup.Image = ((System.Drawing.Image)(resources.GetObject("_pointFilteringGroup.Image")));
            this._pointFilteringGroup.Name = "_pointFilteringGroup";
            // 
            // _pointFilteringGroup.WorkingArea
            // 
            this._pointFilteringGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._pointFilteringGroup.WorkingArea.Controls.Add(this._pointFilteringPanel);
            resources.ApplyResources(this._pointFilteringGroup.WorkingArea, "_pointFilteringGroup.WorkingArea");
            this._pointFilteringGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _pointFilteringPanel
            // 
            resources.ApplyResources(this._pointFilteringPanel, "_pointFilteringPanel");
            this._pointFilteringPanel.Id = null;
            this._pointFilteringPanel.Link = null;
            this._pointFilteringPanel.Name = "_pointFilteringPanel";
            this._pointFilteringPanel.VetoWindowClose = false;
            // 
            // _extensometerCalibrationGroup
            // 
            resources.ApplyResources(this._extensometerCalibrationGroup, "_extensometerCalibrationGroup");
            this._extensometerCalibrationGroup.Collapsed = true;
            this._extensometerCalibrationGroup.Image = ((System.Drawing.Image)(resources.GetObject("_extensometerCalibrationGroup.Image")));
            this._extensometerCalibrationGroup.Name = "_extensometerCalibrationGroup";
            // 
            // _extensometerCalibrationGroup.WorkingArea
            // 
            this._extensometerCalibrationGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._extensometerCalibrationGroup.WorkingArea.Controls.Add(this._extensometerCalibrationPanel);
            resources.ApplyResources(this._extensometerCalibrationGroup.WorkingArea, "_extensometerCalibrationGroup.WorkingArea");
            this._extensometerCalibrationGroup.WorkingArea.Name = "WorkingArea";
            // 
            // _extensometerCalibrationPanel
            // 
            resources.ApplyResources(this._extensometerCalibrationPanel, "_extensometerCalibrationPanel");
            this._extensometerCalibrationPanel.Id = null;
            this._extensometerCalibrationPanel.Link = null;
            this._extensometerCalibrationPanel.Name = "_extensometerCalibrationPanel";
            this._extensometerCalibrationPanel.VetoWindowClose = false;
            // 
            // _valueFilteringGroup
            // 
            resources.ApplyResources(this._valueFilteringGroup, "_valueFilteringGroup");
            this._valueFilteringGroup.Collapsed = true;
            this._valueFilteringGroup.Image = ((System.Drawing.Image)(resources.GetObject("_valueFilteringGroup.Image")));
            this._valueFilteringGroup.Name = "_valueFilteringGroup";
            // 
            // _valueFilteringGroup.WorkingArea
            // 
            this._valueFilteringGroup.WorkingArea.BackColor = System.Drawing.Color.Transparent;
            this._valueFilteringGroup.WorkingArea.Controls.Add(this.valueFilteringPanel1);
            resources.ApplyResources(this._valueFilteringGroup.WorkingArea, "_valueFilteringGroup.WorkingArea");
            this._valueFilteringGroup.WorkingArea.Name = "WorkingArea";
            // 
            // valueFilteringPanel1
            // 
            resources.ApplyResources(this.valueFilteringPanel1, "valueFilteringPanel1");
            this.valueFilteringPanel1.Id = null;
            this.valueFilteringPanel1.Link = null;
            this.valueFilteringPanel1.Name = "valueFilteringPanel1";
            this.valueFilteringPanel1.VetoWindowClose = false;
            // 
            // StatusLabel
            // 
            this.StatusLabel.Name = "StatusLabel";
            resources.ApplyResources(this.StatusLabel, "StatusLabel");
            // 
            // _loadProjectDialog
            // 
            this._loadProjectDialog.DefaultExt = "mpr";
            resources.ApplyResources(this._loadProjectDialog, "_loadProjectDialog");
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._splitContainer1, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._seekPanel, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this._measurementPanel, 0, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _seekPanel
            // 
            resources.ApplyResources(this._seekPanel, "_seekPanel");
            this._seekPanel.Id = null;
            this._seekPanel.Link = null;
            this._seekPanel.Name = "_seekPanel";
            this._seekPanel.VetoWindowClose = false;
            // 
            // _measurementPanel
            // 
            resources.ApplyResources(this._measurementPanel, "_measurementPanel");
            this._measurementPanel.Id = null;
            this._measurementPanel.Link = null;
            this._measurementPanel.Name = "_measurementPanel";
            this._measurementPanel.VetoWindowClose = false;
            // 
            // _menuStrip
            // 
            this._menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this._importMainMenuItem,
            this._exportMainMenuItem,
            this.toolsToolStripMenuItem,
            this._settingsMainMenuItem,
            this.helpToolStripMenuItem,
            this._diskSpaceStatusViewer});
            resources.ApplyResources(this._menuStrip, "_menuStrip");
            this._menuStrip.Name = "_menuStrip";
            this._menuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._menuStrip.ShowItemToolTips = true;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._newProjectMenuItem,
            this._loadProjectMenuItem,
            this._saveMenuItem,
            this._saveAsMenuItem,
            this._closeMenuItem,
            this.toolStripSeparator1,
            this._exitMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // _newProjectMenuItem
            // 
            this._newProjectMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._newRealtimeProjectMenuItem,
            this._newExtensometerCalibMenuItem,
            this.toolStripSeparator6,
            this._newFromExistingImagesMenuItem,
            this._newFromVideoMenuItem,
            this._newFromExistingProjectMenuItem,
            this.toolStripSeparator7,
            this._newTestingMachineMenuItem});
            resources.ApplyResources(this._newProjectMenuItem, "_newProjectMenuItem");
            this._newProjectMenuItem.Name = "_newProjectMenuItem";
            // 
            // _newRealtimeProjectMenuItem
            // 
            this._newRealtimeProjectMenuItem.Name = "_newRealtimeProjectMenuItem";
            resources.ApplyResources(this._newRealtimeProjectMenuItem, "_newRealtimeProjectMenuItem");
            // 
            // _newExtensometerCalibMenuItem
            // 
            this._newExtensometerCalibMenuItem.Name = "_newExtensometerCalibMenuItem";
            resources.ApplyResources(this._newExtensometerCalibMenuItem, "_newExtensometerCalibMenuItem");
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // _newFromExistingImagesMenuItem
            // 
            this._newFromExistingImagesMenuItem.Name = "_newFromExistingImagesMenuItem";
            resources.ApplyResources(this._newFromExistingImagesMenuItem, "_newFromExistingImagesMenuItem");
            // 
            // _newFromVideoMenuItem
            // 
            this._newFromVideoMenuItem.Name = "_newFromVideoMenuItem";
            resources.ApplyResources(this._newFromVideoMenuItem, "_newFromVideoMenuItem");
            // 
            // _newFromExistingProjectMenuItem
            // 
            this._newFromExistingProjectMenuItem.Name = "_newFromExistingProjectMenuItem";
            resources.ApplyResources(this._newFromExistingProjectMenuItem, "_newFromExistingProjectMenuItem");
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // _newTestingMachineMenuItem
            // 
            this._newTestingMachineMenuItem.Name = "_newTestingMachineMenuItem";
            resources.ApplyResources(this._newTestingMachineMenuItem, "_newTestingMachineMenuItem");
            // 
            // _loadProjectMenuItem
            // 
            resources.ApplyResources(this._loadProjectMenuItem, "_loadProjectMenuItem");
            this._loadProjectMenuItem.Name = "_loadProjectMenuItem";
            // 
            // _saveMenuItem
            // 
            resources.ApplyResources(this._saveMenuItem, "_saveMenuItem");
            this._saveMenuItem.Name = "_saveMenuItem";
            // 
            // _saveAsMenuItem
            // 
            this._saveAsMenuItem.Name = "_saveAsMenuItem";
            resources.ApplyResources(this._saveAsMenuItem, "_saveAsMenuItem");
            // 
            // _closeMenuItem
            // 
            this._closeMenuItem.Name = "_closeMenuItem";
            resources.ApplyResources(this._closeMenuItem, "_closeMenuItem");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _exitMenuItem
            // 
            this._exitMenuItem.Name = "_exitMenuItem";
            resources.ApplyResources(this._exitMenuItem, "_exitMenuItem");
            // 
            // _importMainMenuItem
            // 
            this._importMainMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._importMeasuredDataMenuItem,
            this._importProbesMenuItem,
            this._importProjectSettingsMenuItem});
            this._importMainMenuItem.Name = "_importMainMenuItem";
            resources.ApplyResources(this._importMainMenuItem, "_importMainMenuItem");
            // 
            // _importMeasuredDataMenuItem
            // 
            this._importMeasuredDataMenuItem.Name = "_importMeasuredDataMenuItem";
            resources.ApplyResources(this._importMeasuredDataMenuItem, "_importMeasuredDataMenuItem");
            // 
            // _importProbesMenuItem
            // 
            this._importProbesMenuItem.Name = "_importProbesMenuItem";
            resources.ApplyResources(this._importProbesMenuItem, "_importProbesMenuItem");
            // 
            // _importProjectSettingsMenuItem
            // 
            this._importProjectSettingsMenuItem.Name = "_importProjectSettingsMenuItem";
            resources.ApplyResources(this._importProjectSettingsMenuItem, "_importProjectSettingsMenuItem");
            // 
            // _exportMainMenuItem
            // 
            this._exportMainMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._exportGraphDataMenuItem,
            this._exportAreaDataMenuItem,
            this._exportStlModelMenuItem,
            this._exportVtkModelMenuItem,
            this._exportExampleMenuItem,
            this._generateReportMenuItem});
            this._exportMainMenuItem.Name = "_exportMainMenuItem";
            resources.ApplyResources(this._exportMainMenuItem, "_exportMainMenuItem");
            // 
            // _exportGraphDataMenuItem
            // 
            this._exportGraphDataMenuItem.Name = "_exportGraphDataMenuItem";
            resources.ApplyResources(this._exportGraphDataMenuItem, "_exportGraphDataMenuItem");
            // 
            // _exportAreaDataMenuItem
            // 
            this._exportAreaDataMenuItem.Name = "_exportAreaDataMenuItem";
            resources.ApplyResources(this._exportAreaDataMenuItem, "_exportAreaDataMenuItem");
            // 
            // _exportStlModelMenuItem
            // 
            this._exportStlModelMenuItem.Name = "_exportStlModelMenuItem";
            resources.ApplyResources(this._exportStlModelMenuItem, "_exportStlModelMenuItem");
            // 
            // _exportVtkModelMenuItem
            // 
            this._exportVtkModelMenuItem.Name = "_exportVtkModelMenuItem";
            resources.ApplyResources(this._exportVtkModelMenuItem, "_exportVtkModelMenuItem");
            // 
            // _exportExampleMenuItem
            // 
            this._exportExampleMenuItem.Name = "_exportExampleMenuItem";
            resources.ApplyResources(this._exportExampleMenuItem, "_exportExampleMenuItem");
            // 
            // _generateReportMenuItem
            // 
            this._generateReportMenuItem.Name = "_generateReportMenuItem";
            resources.ApplyResources(this._generateReportMenuItem, "_generateReportMenuItem");
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._vibrographyMenuItem,
            this._cadFeaMenuItem,
            this._flcFldMenuItem,
            this.toolStripSeparator4,
            this._createLiteViewMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            resources.ApplyResources(this.toolsToolStripMenuItem, "toolsToolStripMenuItem");
            // 
            // _vibrographyMenuItem
            // 
            resources.ApplyResources(this._vibrographyMenuItem, "_vibrographyMenuItem");
            this._vibrographyMenuItem.Name = "_vibrographyMenuItem";
            // 
            // _cadFeaMenuItem
            // 
            resources.ApplyResources(this._cadFeaMenuItem, "_cadFeaMenuItem");
            this._cadFeaMenuItem.Name = "_cadFeaMenuItem";
            // 
            // _flcFldMenuItem
            // 
            resources.ApplyResources(this._flcFldMenuItem, "_flcFldMenuItem");
            this._flcFldMenuItem.Name = "_flcFldMenuItem";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // _createLiteViewMenuItem
            // 
            this._createLiteViewMenuItem.Name = "_createLiteViewMenuItem";
            resources.ApplyResources(this._createLiteViewMenuItem, "_createLiteViewMenuItem");
            // 
            // _settingsMainMenuItem
            // 
            this._settingsMainMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._systemSettingsMenuItem,
            this._presentationSettingsMenuItem,
            this._computationSettingsMenuItem,
            this._changePasswordMenuItem});
            this._settingsMainMenuItem.Name = "_settingsMainMenuItem";
            resources.ApplyResources(this._settingsMainMenuItem, "_settingsMainMenuItem");
            // 
            // _systemSettingsMenuItem
            // 
            this._systemSettingsMenuItem.Name = "_systemSettingsMenuItem";
            resources.ApplyResources(this._systemSettingsMenuItem, "_systemSettingsMenuItem");
            // 
            // _presentationSettingsMenuItem
            // 
            this._presentationSettingsMenuItem.Name = "_presentationSettingsMenuItem";
            resources.ApplyResources(this._presentationSettingsMenuItem, "_presentationSettingsMenuItem");
            // 
            // _computationSettingsMenuItem
            // 
            this._computationSettingsMenuItem.Name = "_computationSettingsMenuItem";
            resources.ApplyResources(this._computationSettingsMenuItem, "_computationSettingsMenuItem");
            // 
            // _changePasswordMenuItem
            // 
            this._changePasswordMenuItem.Name = "_changePasswordMenuItem";
            resources.ApplyResources(this._changePasswordMenuItem, "_changePasswordMenuItem");
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._examplesMenuItem,
            this._ssgMenuItem,
            this._checkForUpdatesSeparator,
            this._checkForUpdatesMenuItem,
            this.toolStripSeparator2,
            this._requestLicenseMenuItem,
            this._upgradeLicenseMenuItem,
            this.toolStripSeparator5,
            this._viewHelpMenuItem,
            this._aboutMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // _examplesMenuItem
            // 
            resources.ApplyResources(this._examplesMenuItem, "_examplesMenuItem");
            this._examplesMenuItem.Name = "_examplesMenuItem";
            // 
            // _ssgMenuItem
            // 
            this._ssgMenuItem.Name = "_ssgMenuItem";
            resources.ApplyResources(this._ssgMenuItem, "_ssgMenuItem");
            // 
            // _checkForUpdatesSeparator
            // 
            this._checkForUpdatesSeparator.Name = "_checkForUpdatesSeparator";
            resources.ApplyResources(this._checkForUpdatesSeparator, "_checkForUpdatesSeparator");
            // 
            // _checkForUpdatesMenuItem
            // 
            this._checkForUpdatesMenuItem.Name = "_checkForUpdatesMenuItem";
            resources.ApplyResources(this._checkForUpdatesMenuItem, "_checkForUpdatesMenuItem");
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _requestLicenseMenuItem
            // 
            this._requestLicenseMenuItem.Name = "_requestLicenseMenuItem";
            resources.ApplyResources(this._requestLicenseMenuItem, "_requestLicenseMenuItem");
            // 
            // _upgradeLicenseMenuItem
            // 
            this._upgradeLicenseMenuItem.Name = "_upgradeLicenseMenuItem";
            resources.ApplyResources(this._upgradeLicenseMenuItem, "_upgradeLicenseMenuItem");
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // _viewHelpMenuItem
            // 
            this._viewHelpMenuItem.Name = "_viewHelpMenuItem";
            resources.ApplyResources(this._viewHelpMenuItem, "_viewHelpMenuItem");
            // 
            // _aboutMenuItem
            // 
            this._aboutMenuItem.Name = "_aboutMenuItem";
            resources.ApplyResources(this._aboutMenuItem, "_aboutMenuItem");
            // 
            // _diskSpaceStatusViewer
            // 
            this._diskSpaceStatusViewer.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._diskSpaceStatusViewer.Margin = new System.Windows.Forms.Padding(2);
            this._diskSpaceStatusViewer.Name = "_diskSpaceStatusViewer";
            resources.ApplyResources(this._diskSpaceStatusViewer, "_diskSpaceStatusViewer");
            // 
            // _saveLiteViewShortcut
            // 
            this._saveLiteViewShortcut.DefaultExt = "lnk";
            resources.ApplyResources(this._saveLiteViewShortcut, "_saveLiteViewShortcut");
            // 
            // _openLicenseFileDialog
            // 
            this._openLicenseFileDialog.DefaultExt = "lic";
            resources.ApplyResources(this._openLicenseFileDialog, "_openLicenseFileDialog");
            // 
            // _newProjectDialog
            // 
            this._newProjectDialog.DefaultExt = "mpr";
            this._newProjectDialog.FileName = "project_v2.6.mpr";
            resources.ApplyResources(this._newProjectDialog, "_newProjectDialog");
            this._newProjectDialog.RestoreDirectory = true;
            // 
            // _generateReportDialog
            // 
            this._generateReportDialog.DefaultExt = "pdf";
            this._generateReportDialog.FileName = "Report.pdf";
            resources.ApplyResources(this._generateReportDialog, "_generateReportDialog");
            this._generateReportDialog.RestoreDirectory = true;
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(_statusStrip);
            this.Controls.Add(this._menuStrip);
            this.KeyPreview = true;
            this.MainMenuStrip = this._menuStrip;
            this.Name = "MainForm";
            _statusStrip.ResumeLayout(false);
            _statusStrip.PerformLayout();
            this._splitContainer1.Panel1.ResumeLayout(false);
            this._splitContainer1.Panel2.ResumeLayout(false);
            this._splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer1)).EndInit();
            this._splitContainer1.ResumeLayout(false);
            this._splitContainer2.Panel1.ResumeLayout(false);
            this._splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer2)).EndInit();
            this._splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this._projectManagementGroup.WorkingArea.ResumeLayout(false);
            this._projectManagementGroup.WorkingArea.PerformLayout();
            this._testRigGroup.WorkingArea.ResumeLayout(false);
            this._testRigGroup.WorkingArea.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this._ioServicesGroup.WorkingArea.ResumeLayout(false);
            this._ioServicesGroup.WorkingArea.PerformLayout();
            this._projectNotesGroup.WorkingArea.ResumeLayout(false);
            this._cameraSyncGroup.WorkingArea.ResumeLayout(false);
            this._cameraSyncGroup.WorkingArea.PerformLayout();
            this._digitalSyncGroup.WorkingArea.ResumeLayout(false);
            this._digitalSyncGroup.WorkingArea.PerformLayout();
            this._pointFilteringGroup.WorkingArea.ResumeLayout(false);
            this._pointFilteringGroup.WorkingArea.PerformLayout();
            this._extensometerCalibrationGroup.WorkingArea.ResumeLayout(false);
            this._extensometerCalibrationGroup.WorkingArea.PerformLayout();
            this._valueFilteringGroup.WorkingArea.ResumeLayout(false);
            this._valueFilteringGroup.WorkingArea.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this._menuStrip.ResumeLayout(false);
            this._menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
