/*
 * Connects a camera-synchronization panel to its presenter. The presenter fills the mode and
 * master-camera lists through PopulateCameraIdsAndSyncFeatures and pushes state through
 * CameraSyncChecked and CameraSyncParameters. User changes go back through SetCameraSync and
 * RunHighSpeedCaptureTool. Updates from the presenter run inside Link.RunBlocking, and UI handlers
 * run inside Link.RunEventHandler. EnableUIControls keeps the two combos in step with the
 * checkbox: it runs after the checkbox is set, after the lists are filled and on every mode
 * change. Reinitialize must set the presenter before any handler fires, and Link must be set
 * before the populate and high-speed calls, which use it without a null check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using EvraRen.Utilities;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Panel for setup of camera synchronization
    /// </summary>
    public class CameraSynchronizationPanel : UserControl, ICameraSynchronizationView
    {
        /// <summary>
        /// Rendered as name then id, e.g. camera "Left" with id "A1" shows "Left [A1]".
        /// </summary>
        private const string MasterCameraNameFormat = "{0} [{1}]";

        /// <summary>
        /// Lazy, so the presenter is built on first Value access. Reinitialize must run before any
        /// UI handler fires.
        /// </summary>
        private Lazy<CameraSynchronizationPresenter> Presenter;

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        public CameraSynchronizationPanel()
        {
            InitializeComponent();

            // The handlers use Link and Presenter, which are not set in the designer.
            if (this.IsInDesignMode())
                return;

            this.RegisterUiEvents();
        }

        #region Register UI Events

        private void RegisterUiEvents()
        {
            // The new checked state and a fresh read of the combos go to the presenter together. A
            // false return means the change was refused.
            _cameraSync.CheckedChanged += (s, e) => Link.RunEventHandler(() =>
            {
                // A refused change is reverted. Setting Checked back raises CheckedChanged again,
                // so this handler runs once more with the restored state.
                if (!this.Presenter.Value.SetCameraSync(_cameraSync.Checked, this.CameraSyncParameters))
                    Link.RunBlocking(() =>
                    {
                        _cameraSync.Checked = !_cameraSync.Checked; // caused a change, restore back
                    });
            });

            // A mode change can enable or disable the master combo, because only MasterSlave
            // allows choosing a master.
            _syncModeCmb.SelectedIndexChanged += (s, e) => Link.RunEventHandler(this.EnableUIControls);

            _captureToolBtn.Click += CaptureToolBtn_Click;
        }

        #endregion

        #region IView/IPanelView Implementation

        public void Reinitialize(IPresenterFactory factory)
        {
            // Each call replaces the presenter with a newly created one, even if one already
            // exists.
            this.Presenter = factory.CreatePresenter<CameraSynchronizationPresenter>();
        }

        public void ReleaseResources()
        {
        }

        bool IView.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        #endregion

        #region ICameraSynchronizationView Implementation

        /// <summary>
        /// The getter reads the checkbox directly. Only the setter goes through Link.
        /// </summary>
        public bool CameraSyncChecked
        {
            get
            {
                return _cameraSync.Checked;
            }
            set
            {
                // Ignored while Link is null, so values set before a link exists are lost.
                if (this.Link != null)
                    this.Link.RunBlocking(() =>
                    {
                        _cameraSync.Checked = value;
                        this.EnableUIControls();
                    });
            }
        }

        /// <summary>
        /// Each read builds a new parameters object from the current combo selections.
        /// </summary>
        public CameraSyncParameters CameraSyncParameters
        {
            get
            {
                // With no master camera selected the id is an empty string. With no mode selected
                // the mode is None.
                var masterCameraId = string.Empty;
                if (_masterCameraCmb.SelectedItem != null)
                    masterCameraId = (string)((ComboBoxItemWithTag)_masterCameraCmb.SelectedItem).Tag;
                // The mode combo is filled from the flags of a CameraSyncMode, so a selected item
                // is cast straight back to that enum.
                return new CameraSyncParameters { MasterCameraId = masterCameraId, Mode = (CameraSyncMode)(_syncModeCmb.SelectedItem ?? CameraSyncMode.None) };
            }
            set
            {
                if (this.Link != null)
                    this.Link.RunBlocking(() =>
                    {
                        var setSelection = false;
                        // Cameras are matched by the id held in each item's Tag.
                        foreach (ComboBoxItemWithTag item in _masterCameraCmb.Items)
                        {
                            // For example, MasterCameraId "A1" selects the item tagged "A1". An id
                            // that is not in the list falls through to the first item.
                            if ((string)item.Tag == value.MasterCameraId)
                            {
                                _masterCameraCmb.SelectedItem = item;
                                setSelection = true;
                                break;
                            }
                        }
                        // auto select first item if there's any
                        if (!setSelection && _masterCameraCmb.Items.Count > 0)
                            _masterCameraCmb.SelectedIndex = 0;

                        // A changed selection raises SelectedIndexChanged, so the mode handler
                        // reruns EnableUIControls.
                        _syncModeCmb.SelectedItem = value.Mode;
                    });
            }
        }

        public void PopulateCameraIdsAndSyncFeatures(DeviceCameraInfo[] infos, CameraSyncMode syncModes)
        {
            Link.RunBlocking(() =>
            {
                // The mode list is replaced on each call, and the first mode is preselected.
                _syncModeCmb.DataSource = syncModes.EnumerateFlags(true).ToArray();
                // With no flags the combo stays unselected, and the getter then reports None.
                if (_syncModeCmb.Items.Count > 0)
                    _syncModeCmb.SelectedIndex = 0;

                // Cleared first so repeated calls don't duplicate cameras.
                _masterCameraCmb.Items.Clear();
                // Each item shows the formatted name and keeps the camera id in its Tag, which is
                // the value the parameters getter and setter match on.
                Array.ForEach(infos, i =>
                {
                    var name = string.Format(MasterCameraNameFormat, i.CameraName, i.CameraId);
                    _masterCameraCmb.Items.Add(new ComboBoxItemWithTag(name, i.CameraId));
                });

                // Widens the drop-down after its items change.
                _masterCameraCmb.UpdateDropDownWidth();
                // The control states are recomputed because the mode selection may have changed.
                this.EnableUIControls();
            });
        }

        public void HighSpeedEnabled(bool enabled)
        {
            // Enabling or disabling the group box also enables or disables the capture button
            // inside it.
            this.Link.RunBlocking(() => _highSpeedGroupBox.Enabled = enabled);
        }

        #endregion

        /// <summary>
        /// Mode and master are locked while sync is on. A master camera can only be chosen in
        /// Master mode.
        /// </summary>
        private void EnableUIControls()
        {
            _syncModeCmb.Enabled = !_cameraSync.Checked;
            // With sync off and MasterSlave selected, both combos are enabled. With any other mode
            // or no selection, only the mode combo is enabled. With sync on, both are disabled.
            _masterCameraCmb.Enabled = !_cameraSync.Checked && _syncModeCmb.SelectedItem != null && (CameraSyncMode)_syncModeCmb.SelectedItem == CameraSyncMode.MasterSlave;
        }

        private void CaptureToolBtn_Click(object sender, EventArgs e)
        {
            // The presenter method itself is the handler, so the presenter must already be set
            // when the button is clicked.
            Link.RunEventHandler(this.Presenter.Value.RunHighSpeedCaptureTool);
        }

        #region Component Designer generated code

        private IContainer components;
        private CheckBox _cameraSync;
        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox groupBox1;
        private TableLayoutPanel tableLayoutPanel2;
        private GroupBox _highSpeedGroupBox;
        private TableLayoutPanel tableLayoutPanel3;
        private Button _captureToolBtn;
        private Label _syncModeLbl;
        private AdjustableComboBox _syncModeCmb;
        private Label _masterCameraLbl;
        private AdjustableComboBox _masterCameraCmb;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CameraSynchronizationPanel));
            this._cameraSync = new CheckBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.groupBox1 = new GroupBox();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this._masterCameraCmb = new AdjustableComboBox();
            this._syncModeCmb = new AdjustableComboBox();
            this._syncModeLbl = new Label();
            this._masterCameraLbl = new Label();
            this._highSpeedGroupBox = new GroupBox();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this._captureToolBtn = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this._highSpeedGroupBox.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // _cameraSync
            // 
            resources.ApplyResources(this._cameraSync, "_cameraSync");
            this._cameraSync.Name = "_cameraSync";
            this._cameraSync.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._highSpeedGroupBox, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.tableLayoutPanel2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._masterCameraCmb, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this._syncModeCmb, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this._cameraSync, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._syncModeLbl, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this._masterCameraLbl, 0, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _masterCameraCmb
            // 
            resources.ApplyResources(this._masterCameraCmb, "_masterCameraCmb");
            this._masterCameraCmb.DropDownStyle = ComboBoxStyle.DropDownList;
            this._masterCameraCmb.FormattingEnabled = true;
            this._masterCameraCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._masterCameraCmb.Name = "_masterCameraCmb";
            // 
            // _syncModeCmb
            // 
            resources.ApplyResources(this._syncModeCmb, "_syncModeCmb");
            this._syncModeCmb.DropDownStyle = ComboBoxStyle.DropDownList;
            this._syncModeCmb.FormattingEnabled = true;
            this._syncModeCmb.IgnoreMouseWheelWhenNotFocused = false;
            this._syncModeCmb.Name = "_syncModeCmb";
            // 
            // _syncModeLbl
            // 
            resources.ApplyResources(this._syncModeLbl, "_syncModeLbl");
            this._syncModeLbl.Name = "_syncModeLbl";
            // 
            // _masterCameraLbl
            // 
            resources.ApplyResources(this._masterCameraLbl, "_masterCameraLbl");
            this._masterCameraLbl.Name = "_masterCameraLbl";
            // 
            // _highSpeedGroupBox
            // 
            resources.ApplyResources(this._highSpeedGroupBox, "_highSpeedGroupBox");
            this._highSpeedGroupBox.Controls.Add(this.tableLayoutPanel3);
            this._highSpeedGroupBox.Name = "_highSpeedGroupBox";
            this._highSpeedGroupBox.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._captureToolBtn, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _captureToolBtn
            // 
            resources.ApplyResources(this._captureToolBtn, "_captureToolBtn");
            this._captureToolBtn.Name = "_captureToolBtn";
            this._captureToolBtn.UseVisualStyleBackColor = true;
            // 
            // CameraSynchronizationPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CameraSynchronizationPanel";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this._highSpeedGroupBox.ResumeLayout(false);
            this._highSpeedGroupBox.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
