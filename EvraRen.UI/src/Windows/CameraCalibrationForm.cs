#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using log4net;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using EvraRen.Domain.Calibrations;

#endregion

namespace EvraRen.UI.Windows {
  public class CameraCalibrationForm : Form, ICameraCalibrationView {
    private static readonly Color NotCalibratedColor = Color.LightCoral;
    private static readonly Color CalibratedColor = Color.LightSeaGreen;
    private static readonly Color NotCalibratedInactiveColor = Color.DarkRed;
    private static readonly Color CalibratedInactiveColor = Color.DarkSeaGreen;
    private Lazy<CameraCalibrationPresenter> Presenter;
    private const int ReprojectionErrorColumnNumber = 3;
    private IContainer components = null;
    private ListView _frameListView;
    private OpenFileDialog _openFileDialog;
    private OpenFileDialog _openCalibrationDialog;
    private ToolStripButton _loadImagesFromDisk;
    private ToolStripButton _loadCalibrationFile;
    private ToolStripButton _captureImage;
    private ToolStripButton _computeCalibration;
    private ToolStripButton _saveCalibrationToFile;
    private Button _applyBtn;
    private Button _cancelBtn;
    private SaveFileDialog _saveCalibrationDialog;
    private ErrorProvider _errorProvider;
    private Label _calibrationResultLabel;
    private Label _averageErrorpx;
    private ToolStripButton _startNewCalibration;
    private Button _cancelButton;
    private FlowLayoutPanel _statusLayoutPanel;
    private ToolTip _toolTip;

    public CameraCalibrationForm() {
      InitializeComponent();
      _applyBtn.Click += (s, e) => Link.RunEventHandler(() => { if (Presenter.Value.ApplyCalibration()) Hide(); });
      _cancelBtn.Click += (s, e) => Link.RunEventHandler(Hide);
      _captureImage.Click += (s, e) => Link.RunEventHandler(Presenter.Value.RequestCameraCalibrationImage);
      _loadImagesFromDisk.Click += (s, e) => Link.RunEventHandler(() => {
        if (_openFileDialog.ShowDialog(this) == DialogResult.OK)
          Presenter.Value.AddCameraCalibrationImagesFromDisk(_openFileDialog.FileNames);
      });
      _loadCalibrationFile.Click += (s, e) => Link.RunEventHandler(() => {
        if (_openCalibrationDialog.ShowDialog(this) == DialogResult.OK)
          Presenter.Value.LoadCameraCalibrationFromFile(_openCalibrationDialog.FileName);
      });
      _saveCalibrationToFile.Click += (s, e) => Link.RunEventHandler(() => {
        if (_saveCalibrationDialog.ShowDialog(this) == DialogResult.OK)
          Presenter.Value.SaveCameraCalibrationToFile(_saveCalibrationDialog.FileName);
      });
      _startNewCalibration.Click += (s, e) => Link.RunEventHandler(Presenter.Value.StartNewCalibration);
      _computeCalibration.Click += ComputeCalibration_Click;
      _frameListView.ItemChecked += FrameListView_ItemChecked;
      KeyDown += (s, e) => Link.RunEventHandler(() => {
                                                  if (_captureImage.Enabled)
                                                    Presenter.Value.ImageRetrievalButtonPossiblyClicked((Domain.DataTypes.PresenterKeyCode)e.KeyCode);
                                                });
      SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
    }

    protected override CreateParams CreateParams {
      get { return base.CreateParams.WithoutCloseButton(); }
    }

    private IList<Button> StatusButtons {
      get { return _statusLayoutPanel.Controls.OfType<Button>().ToList(); }
    }

    private void SetGuiBasedOnLicense(ILicenseMapper mapper) {
      Icon = mapper.CameraCalibrationWinIcon;
    }

    private static Button GenerateStatusButton(int cameraIndex, ToolTip toolTip) {
      Button button = new Button {
        BackColor = NotCalibratedInactiveColor,
        Size = new Size(24, 24), Text = cameraIndex.ToString()
      };
      toolTip.SetToolTip(button, UiStrings.cameraCalibrationStatusButtonToolTip);
      return button;
    }

    #region ICameraCalibrationView Members

    public WindowId Id { get; set; }

    public IUserInterfaceLink Link { get; set; }

    public bool VetoWindowClose { get; set; }

    public bool CloseNotHide { get; set; }

    void IHideableWindowView.Show() {
      Show();
    }

    void IWindowView.Close() {
      Close();
    }

    void IWindowView.Hide() {
      Hide();
    }

    void IWindowView.Activate() {
      Activate();
    }

    bool IView.Enabled {
      get { return Enabled; }
      set { Enabled = value; }
    }

    public void Reinitialize(IPresenterFactory factory) {
      Link.ProcessApplicationEventsWhenClosing = false;
      Presenter = factory.GetPresenter<CameraCalibrationPresenter>() ?? factory.CreatePresenter<CameraCalibrationPresenter>();
    }

    public void ReleaseResources(){}

    public void ReinitializeForNewSceneType(int calibrationCount) {
      Link.RunBlocking(() => {
        _toolTip.RemoveAll();
        for (int i = _statusLayoutPanel.Controls.Count - 1; i >= 0; i--) {
          Control control = _statusLayoutPanel.Controls[i];
          control.Click -= CalibrationStatusBtn_Click;
          control.Dispose();
        }
        _statusLayoutPanel.Controls.Clear();

        for (int i = 0; i < calibrationCount; i++) {
          Button button = GenerateStatusButton(i, _toolTip);
          button.Click += CalibrationStatusBtn_Click;
          _statusLayoutPanel.Controls.Add(button);
        }
      });
    }

    public void AppendCalibrationInfo(CalibrationFrameDescriptionInfo info) {
      Link.RunBlocking(() => {
        ListViewItem listViewItem = new ListViewItem(new[] {
          info.FrameId.ToString(),
          info.Description,
          info.Time.ToLongTimeString(),
          info.ErrorPx.ToStringInUI(),
          info.SpacingMm.ToStringInUI()
        }) { Checked = true };
        _frameListView.Items.Add(listViewItem);
      });
    }

    public void UpdateReprojectionErrors(double averageErrorPx, double[] errorsPx) {
      Link.RunBlocking(() => {
        if (errorsPx.Length != _frameListView.Items.Count)
          throw new ArgumentException(UiStrings.errorPxExceptionStr);
        _averageErrorpx.Text = averageErrorPx.ToStringInUI();
        for (int i = 0; i < errorsPx.Length; i++) {
          _frameListView.Items[i].SubItems[ReprojectionErrorColumnNumber].Text = errorsPx[i].ToStringInUI();
        }
      });
    }

    public void SetGridImageFound(bool good) {
      Link.RunBlocking(() => _errorProvider.SetError(_statusLayoutPanel, good ? string.Empty : UiStrings.gridNotFoundForCameraCalibrationStr));
    }

    public void ClearAllCalibrationData() {
      Link.RunBlocking(() => {
        _averageErrorpx.Text = "N/A";
        _frameListView.Items.Clear();
        _calibrationResultLabel.Text = "";
      });
    }

    public void SetUiState(CameraCalibrationViewState state) {
      Link.RunBlocking(() => {
        _startNewCalibration.Enabled = state.CanStartNewCalibration;
        _captureImage.Enabled = state.CanCaptureCameraImage;
        _loadImagesFromDisk.Enabled = state.CanLoadDiskImages;
        _computeCalibration.Enabled = state.CanComputeCalibration;
        _loadCalibrationFile.Enabled = state.CanLoadCalibrationFile;
        _saveCalibrationToFile.Enabled = state.CanSaveCalibrationFile;
        _statusLayoutPanel.Enabled = state.CanSwitchActiveCalibration;
        _applyBtn.Enabled = state.CanApplyCalibration;
        _cancelBtn.Enabled = state.CanCancelCalibration;
      });
    }

    public void UpdateCalibratedStates(int? currentIndex, bool[] calibrated) {
      Link.RunBlocking(() => {
        if (currentIndex == null) calibrated = StatusButtons.Select(item => false).ToArray();
        if (calibrated.Length != StatusButtons.Count) throw new ArgumentException("Arrays must have the same length.");
        for (int i = 0; i < StatusButtons.Count; i++) {
          if (i == currentIndex)
            StatusButtons[i].BackColor = calibrated[i] ? CalibratedColor : NotCalibratedColor;
          else
            StatusButtons[i].BackColor = calibrated[i] ? CalibratedInactiveColor : NotCalibratedInactiveColor;
        }
      });
    }

    public void SetCameraCalibrationLabel(CameraCalibrationBase calibration) {
      Link.RunBlocking(() => _calibrationResultLabel.Text = calibration != null ? calibration.ToString() : "");
    }

    #endregion

    private void ComputeCalibration_Click(object sender, EventArgs e) {
      Link.RunEventHandler(() => {
        List<bool> selectedIndexes = new List<bool>();
        foreach (ListViewItem item in _frameListView.Items) {
          selectedIndexes.Add(item.Checked);
        }
        Presenter.Value.CalibrateSelected(selectedIndexes.ToArray());
      });
    }

    private void CalibrationStatusBtn_Click(object sender, EventArgs e) {
      Link.RunEventHandler(() => Presenter.Value.SetCurrentCalibrationIndex(StatusButtons.IndexOf((Button)sender)));
    }

    private void FrameListView_ItemChecked(object sender, ItemCheckedEventArgs e) {
      Link.RunEventHandler(() => {
        var index = e.Item.Index;

        var status = _frameListView.Items[index].Checked;
        var totalDevicesPerCalibration = Presenter.Value.CameraCountPerCalibration;

        Enumerable.Range(index/totalDevicesPerCalibration*totalDevicesPerCalibration, totalDevicesPerCalibration).ForEach(i => _frameListView.Items[i].Checked = status);
      });
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("WinFormsDesigner", "1.0.0.0")]
    private void InitializeComponent() {
      components = new Container();
      var resources = new ComponentResourceManager(typeof(CameraCalibrationForm));
      ColumnHeader cameraCol;
      ColumnHeader descCol;
      ColumnHeader reprojCol;
      Label reprojectionErrorLbl;
      _startNewCalibration = new ToolStripButton();
      _captureImage = new ToolStripButton();
      _loadImagesFromDisk = new ToolStripButton();
      _computeCalibration = new ToolStripButton();
      ToolStripEx toolStrip = new ToolStripEx();
      ToolStripSeparator toolStripSeparator2 = new ToolStripSeparator();
      _loadCalibrationFile = new ToolStripButton();
      _saveCalibrationToFile = new ToolStripButton();
      FlowLayoutPanel flowLayoutPanel1 = new FlowLayoutPanel();
      reprojectionErrorLbl = new Label();
      _averageErrorpx = new Label();
      _frameListView = new ListView();
      ColumnHeader timeCol = new ColumnHeader();
      ColumnHeader clmSpacing = new ColumnHeader();
      _openFileDialog = new OpenFileDialog();
      _applyBtn = new Button();
      _cancelBtn = new Button();
      _openCalibrationDialog = new OpenFileDialog();
      _saveCalibrationDialog = new SaveFileDialog();
      _errorProvider = new ErrorProvider(components);
      _calibrationResultLabel = new Label();
      _cancelButton = new Button();
      _statusLayoutPanel = new FlowLayoutPanel();
      _toolTip = new ToolTip(components);
      cameraCol = new ColumnHeader();
      descCol = new ColumnHeader();
      reprojCol = new ColumnHeader();
      toolStrip.SuspendLayout();
      flowLayoutPanel1.SuspendLayout();
      ((ISupportInitialize)(this._errorProvider)).BeginInit();
      SuspendLayout();
      // 
      // cameraCol
      // 
      resources.ApplyResources(cameraCol, "columnHeader1");
      // 
      // descCol
      // 
      resources.ApplyResources(descCol, "columnHeader2");
      // 
      // reprojCol
      // 
      resources.ApplyResources(reprojCol, "columnHeader4");
      // 
      // timeCol
      // 
      resources.ApplyResources(timeCol, "columnHeader5");
      // 
      // reprojectionErrorLbl
      // 
      resources.ApplyResources(reprojectionErrorLbl, "_reprojectionErrorLbl");
      reprojectionErrorLbl.Name = "_reprojectionErrorLbl";
      // 
      // toolStrip1
      // 
      toolStrip.ClickThrough = true;
      resources.ApplyResources(toolStrip, "toolStrip1");
      toolStrip.GripStyle = ToolStripGripStyle.Hidden;
      toolStrip.Items.AddRange(new ToolStripItem[] {
            this._startNewCalibration,
            this._captureImage,
            this._loadImagesFromDisk,
            this._computeCalibration,
            toolStripSeparator2,
            this._loadCalibrationFile,
            this._saveCalibrationToFile});
      toolStrip.Name = "toolStrip1";
      toolStrip.RenderMode = ToolStripRenderMode.System;
      // 
      // _startNewCalibration
      // 
      resources.ApplyResources(this._startNewCalibration, "_startNewCalibration");
      this._startNewCalibration.Name = "_startNewCalibration";
      // 
      // _captureImage
      // 
      this._captureImage.AutoToolTip = false;
      resources.ApplyResources(this._captureImage, "_captureImage");
      this._captureImage.Name = "_captureImage";
      // 
      // _loadImagesFromDisk
      // 
      this._loadImagesFromDisk.AutoToolTip = false;
      resources.ApplyResources(this._loadImagesFromDisk, "_loadImagesFromDisk");
      this._loadImagesFromDisk.Name = "_loadImagesFromDisk";
      // 
      // _computeCalibration
      // 
      this._computeCalibration.AutoToolTip = false;
      resources.ApplyResources(this._computeCalibration, "_computeCalibration");
      this._computeCalibration.Name = "_computeCalibration";
      // 
      // toolStripSeparator2
      // 
      toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
      // 
      // _loadCalibrationFile
      // 
      this._loadCalibrationFile.AutoToolTip = false;
      resources.ApplyResources(this._loadCalibrationFile, "_loadCalibrationFile");
      this._loadCalibrationFile.Name = "_loadCalibrationFile";
      // 
      // _saveCalibrationToFile
      // 
      this._saveCalibrationToFile.AutoToolTip = false;
      resources.ApplyResources(this._saveCalibrationToFile, "_saveCalibrationToFile");
      this._saveCalibrationToFile.Name = "_saveCalibrationToFile";
      // 
      // flowLayoutPanel1
      // 
      resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
      flowLayoutPanel1.Controls.Add(reprojectionErrorLbl);
      flowLayoutPanel1.Controls.Add(this._averageErrorpx);
      flowLayoutPanel1.Name = "flowLayoutPanel1";
      // 
      // _averageErrorpx
      // 
      resources.ApplyResources(this._averageErrorpx, "_averageErrorpx");
      this._averageErrorpx.Name = "_averageErrorpx";
      // 
      // clmSpacing
      // 
      resources.ApplyResources(clmSpacing, "columnHeader3");
      // 
      // _frameListView
      // 
      resources.ApplyResources(this._frameListView, "_frameListView");
      this._frameListView.CheckBoxes = true;
      this._frameListView.Columns.AddRange(new ColumnHeader[] {
            cameraCol,
            timeCol,
            descCol,
            reprojCol,
            clmSpacing});
      this._frameListView.FullRowSelect = true;
      this._frameListView.GridLines = true;
      this._frameListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
      this._frameListView.MultiSelect = false;
      this._frameListView.Name = "_frameListView";
      this._frameListView.UseCompatibleStateImageBehavior = false;
      this._frameListView.View = View.Details;
      // 
      // _openFileDialog
      // 
      resources.ApplyResources(this._openFileDialog, "_openFileDialog");
      this._openFileDialog.Multiselect = true;
      // 
      // _applyBtn
      // 
      resources.ApplyResources(this._applyBtn, "_applyBtn");
      this._applyBtn.DialogResult = DialogResult.OK;
      this._applyBtn.Name = "_applyBtn";
      this._applyBtn.UseVisualStyleBackColor = true;
      // 
      // _cancelBtn
      // 
      resources.ApplyResources(this._cancelBtn, "_cancelBtn");
      this._cancelBtn.DialogResult = DialogResult.Cancel;
      this._cancelBtn.Name = "_cancelBtn";
      this._cancelBtn.UseVisualStyleBackColor = true;
      // 
      // _openCalibrationDialog
      // 
      this._openCalibrationDialog.DefaultExt = "xml";
      resources.ApplyResources(this._openCalibrationDialog, "_openCalibrationDialog");
      // 
      // _saveCalibrationDialog
      // 
      this._saveCalibrationDialog.DefaultExt = "xml";
      resources.ApplyResources(this._saveCalibrationDialog, "_saveCalibrationDialog");
      // 
      // _errorProvider
      // 
      this._errorProvider.ContainerControl = this;
      // 
      // _calibrationResultLabel
      // 
      resources.ApplyResources(this._calibrationResultLabel, "_calibrationResultLabel");
      this._calibrationResultLabel.BorderStyle = BorderStyle.FixedSingle;
      this._calibrationResultLabel.Name = "_calibrationResultLabel";
      // 
      // _cancelButton
      // 
      resources.ApplyResources(this._cancelButton, "_cancelButton");
      this._cancelButton.Name = "_cancelButton";
      this._cancelButton.UseVisualStyleBackColor = true;
      // 
      // _statusLayoutPanel
      // 
      resources.ApplyResources(this._statusLayoutPanel, "_statusLayoutPanel");
      this._statusLayoutPanel.Name = "_statusLayoutPanel";
      // 
      // CameraCalibrationForm
      // 
      AcceptButton = this._applyBtn;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = this._cancelBtn;
      ControlBox = false;
      this.Controls.Add(this._statusLayoutPanel);
      this.Controls.Add(flowLayoutPanel1);
      this.Controls.Add(this._calibrationResultLabel);
      this.Controls.Add(toolStrip);
      this.Controls.Add(this._cancelBtn);
      this.Controls.Add(this._applyBtn);
      this.Controls.Add(this._frameListView);
      FormBorderStyle = FormBorderStyle.SizableToolWindow;
      KeyPreview = true;
      this.Name = "CameraCalibrationForm";
      toolStrip.ResumeLayout(false);
      toolStrip.PerformLayout();
      flowLayoutPanel1.ResumeLayout(false);
      flowLayoutPanel1.PerformLayout();
      ((ISupportInitialize)(this._errorProvider)).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion
  }
}
