/*
 * Hosts a vertical tool strip of scene-setup buttons and passes each click or toggle to a lazily
 * created MonoSceneSetupPanelPresenter through Link.RunEventHandler. The presenter sends state
 * back through the view members, which apply it inside Link.RunBlocking. Reinitialize must run
 * before any button is used, because every handler reads Presenter.Value and the field stays null
 * until then. Licence checks at construction can hide the camera-calibration and
 * extensometer-calibration items, and the stored extensometer flag later decides whether
 * calibration-state updates change the tool strip at all.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.LicenseManager;
using EvraRen.Presenter;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Panels
{
  public class MonoSceneSetupPanel : UserControl, IMonoSceneSetupPanelView
  {
    /// <summary>
    /// Cached from the licence at construction; SetExtensometerCalibrationActive does nothing while
    /// this is false.
    /// </summary>
    private bool _extensometerCalibrationAllowed = false;

    /// <summary>
    /// Lazy, so the presenter is built on the first handler call rather than inside Reinitialize.
    /// </summary>
    private Lazy<MonoSceneSetupPanelPresenter> Presenter;

    private IContainer components;
    private ToolStripButton _coordinateSystem;
    private ToolStripButton _cameraCalibration;
    private ToolStripButton _distortionsShown;
    private ToolStripSeparator _toolStripSeparator;
    private ToolStripButton _loadCalibrationBtn;
    private ToolStripButton _unloadCalibrationBtn;
    private OpenFileDialog _openCalibrationFileDialog;

    #region Construction

    /// <summary>
    /// constructor
    /// </summary>
    public MonoSceneSetupPanel()
    {
      InitializeComponent();

      // In the designer the licence lookup and event wiring are skipped, leaving only the layout.
      if (FormExtensions.IsInDesignMode()) return;

      RegisterUIEvents();
      SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);
    }

    private void RegisterUIEvents()
    {
      #region Tool strip buttons

      _coordinateSystem.Click += (s, e) => Link.RunEventHandler(Presenter.Value.DefineCoordinateSystem);
      _cameraCalibration.Click += (s, e) => Link.RunEventHandler(Presenter.Value.DefineCameraCalibration);
      _distortionsShown.CheckedChanged += (s, e) => Link.RunEventHandler(() => { Presenter.Value.DistortionsShown = _distortionsShown.Checked; });

      // Nothing is loaded when the dialog is cancelled.
      _loadCalibrationBtn.Click += (s, e) => Link.RunEventHandler(() =>
      {
        if (_openCalibrationFileDialog.ShowDialog() == DialogResult.OK)
          Presenter.Value.LoadCalibrationFile(_openCalibrationFileDialog.FileName);
      });

      _unloadCalibrationBtn.Click += (s, e) => Link.RunEventHandler(() => Presenter.Value.UnloadCalibration());

      #endregion

    }

    #endregion

    private void SetGuiBasedOnLicense(ILicenseMapper mapper)
    {
      // The &= can only turn an item off: a button that is already unavailable stays hidden even
      // when the feature is licensed, and an available one becomes unavailable when the feature is
      // not licensed.
      _cameraCalibration.Available &= mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_CameraCalibrationForm);
      _distortionsShown.Available &= mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_CameraCalibrationForm);

      _extensometerCalibrationAllowed =
        mapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExtensometerCalibration);
      _toolStripSeparator.Available &= _extensometerCalibrationAllowed;
      _loadCalibrationBtn.Available &= _extensometerCalibrationAllowed;
      _unloadCalibrationBtn.Available &= _extensometerCalibrationAllowed;
    }
    #region IView

    public WindowId Id { get; set; }

    public IUserInterfaceLink Link { get; set; }

    public bool VetoWindowClose { get; set; }

    bool IView.Enabled
    {
      get { return Enabled; }
      set { Enabled = value; }
    }

    public void Reinitialize(IPresenterFactory factory)
    {
      Presenter = factory.CreatePresenter<MonoSceneSetupPanelPresenter>();
    }

    public void ReleaseResources()
    {
    }

    #endregion

    #region IPanelView
    public bool DistortionsMapShown { set { Link.RunBlocking(() => _distortionsShown.Checked = value); } }

    public void SetCameraCalibrationStatus(bool cameraCalibrated, bool active)
    {
      Link.RunBlocking(() =>
      {
        // The toggle is usable only when the camera is calibrated and the panel is active; either
        // flag false disables it.
        _distortionsShown.Enabled = cameraCalibrated && active;
      });
    }

    public void SetExtensometerCalibrationActive(bool calibrationProject, bool active)
    {
      // Returning early leaves the licence-hidden items as SetGuiBasedOnLicense set them.
      if (!_extensometerCalibrationAllowed) return;
      Link.RunBlocking(() =>
      {
        // Load and unload exclude each other: outside a calibration project, active=true shows
        // only Unload and active=false shows only Load; inside a calibration project, all three
        // items are hidden.
        _toolStripSeparator.Visible = !calibrationProject;
        _loadCalibrationBtn.Visible = !calibrationProject && !active;
        _unloadCalibrationBtn.Visible = !calibrationProject && active;
      });
    }

    #endregion

    #region Component Designer generated code

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      ToolStripEx _toolStrip;
      ComponentResourceManager resources = new ComponentResourceManager(typeof(MonoSceneSetupPanel));
      _cameraCalibration = new ToolStripButton();
      _coordinateSystem = new ToolStripButton();
      _distortionsShown = new ToolStripButton();
      _toolStripSeparator = new ToolStripSeparator();
      _loadCalibrationBtn = new ToolStripButton();
      _unloadCalibrationBtn = new ToolStripButton();
      _openCalibrationFileDialog = new OpenFileDialog();
      _toolStrip = new ToolStripEx();
      _toolStrip.SuspendLayout();
      SuspendLayout();
      // 
      // _toolStrip
      // 
      _toolStrip.BackColor = SystemColors.ButtonHighlight;
      _toolStrip.ClickThrough = true;
      resources.ApplyResources(_toolStrip, "_toolStrip");
      _toolStrip.GripStyle = ToolStripGripStyle.Hidden;
      _toolStrip.Items.AddRange(new ToolStripItem[]
      {
        _cameraCalibration,
        _coordinateSystem,
        _distortionsShown,
        _toolStripSeparator,
        _loadCalibrationBtn,
        _unloadCalibrationBtn
      });
      _toolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
      _toolStrip.Name = "_toolStrip";
      _toolStrip.RenderMode = ToolStripRenderMode.System;
      // 
      // _cameraCalibration
      // 
      _cameraCalibration.AutoToolTip = false;
      resources.ApplyResources(_cameraCalibration, "_cameraCalibration");
      _cameraCalibration.Name = "_cameraCalibration";
      // 
      // _coordinateSystem
      // 
      _coordinateSystem.AutoToolTip = false;
      resources.ApplyResources(_coordinateSystem, "_coordinateSystem");
      _coordinateSystem.Name = "_coordinateSystem";
      // 
      // _distortionsShown
      // 
      _distortionsShown.AutoToolTip = false;
      _distortionsShown.CheckOnClick = true;
      resources.ApplyResources(_distortionsShown, "_distortionsShown");
      _distortionsShown.Name = "_distortionsShown";
      // 
      // _toolStripSeparator
      // 
      _toolStripSeparator.Name = "_toolStripSeparator";
      resources.ApplyResources(_toolStripSeparator, "_toolStripSeparator");
      // 
      // _loadCalibrationBtn
      // 
      _loadCalibrationBtn.AutoToolTip = false;
      resources.ApplyResources(_loadCalibrationBtn, "_loadCalibrationBtn");
      _loadCalibrationBtn.Name = "_loadCalibrationBtn";
      // 
      // _unloadCalibrationBtn
      // 
      _unloadCalibrationBtn.AutoToolTip = false;
      resources.ApplyResources(_unloadCalibrationBtn, "_unloadCalibrationBtn");
      _unloadCalibrationBtn.Name = "_unloadCalibrationBtn";
      // 
      // _openCalibrationFileDialog
      // 
      resources.ApplyResources(_openCalibrationFileDialog, "_openCalibrationFileDialog");
      // 
      // MonoSceneSetupPanel
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(_toolStrip);
      Name = "MonoSceneSetupPanel";
      _toolStrip.ResumeLayout(false);
      _toolStrip.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion
  }
}
