/*
 * Shows a test rig's name and its force, position and extension readings, and offers a tare split
 * button whose selected context-menu item decides which sensors a click tares. Readings and the
 * enabled state come from the presenter through the view methods inside Link.RunBlocking. Tare
 * clicks go to a lazily created TestRigPanelPresenter via Link.RunEventHandler, so Reinitialize
 * must have run before the first click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Domain.Testers;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Panels
{
  public class TestRigPanel : UserControl, ITestRigPanelView
  {
    private Lazy<TestRigPanelPresenter> Presenter;

    private IContainer components;
    private TextBox _currentForceN;
    private ToolTip _toolTip;
    private TextBox _currentPositionMm;
    private TextBox _currentExtensionMm;
    private Label label1;
    private Label _testRigName;
    private Splitter splitter1;
    private StateSplitCheckbox _tare;
    private ContextMenuStrip _tareContextMenu;
    private ToolStripMenuItem _tareAll;
    private ToolStripMenuItem _tareForce;
    private ToolStripMenuItem _tarePosition;
    private ToolStripMenuItem _tareExtension;

    #region Construction

    public TestRigPanel()
    {
      InitializeComponent();

      if (FormExtensions.IsInDesignMode()) return;

      // The menu is attached before the default item is chosen, so the split button already holds
      // the items it selects from.
      _tare.InitializeContextMenuStrip(_tareContextMenu);

      // Handlers are wired before the default selection, so the tooltip handler is already
      // attached when Tare All is chosen.
      RegisterUIEvents();

      _tare.SelectedItem = _tareAll;
    }

    private void RegisterUIEvents()
    {
      _tare.Click += Tare_Click;
      _tare.SelectedItemChanged += Tare_SelectedItemChanged;
    }

    #endregion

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
      Presenter = factory.CreatePresenter<TestRigPanelPresenter>();
    }

    public void ReleaseResources()
    {
    }

    #endregion

    #region ITestRigPanel

    public void ShowSensorData(SensorData sensorData)
    {
      Link.RunBlocking(() =>
      {
        // A missing reading clears its box, and a present one is shown with three decimals in the
        // current culture, e.g. 12.3456 becomes 12.346.
        var forceStr = sensorData.ForceN.HasValue ? string.Format("{0:0.000}", sensorData.ForceN.Value) : "";
        var positionStr = sensorData.PositionMm.HasValue ? string.Format("{0:0.000}", sensorData.PositionMm.Value) : "";
        var extensionStr = sensorData.ExtensionMm.HasValue ? string.Format("{0:0.000}", sensorData.ExtensionMm.Value) : "";

        _currentForceN.Text = forceStr;
        _currentPositionMm.Text = positionStr;
        _currentExtensionMm.Text = extensionStr;
      });
    }

    public string TestRigName { set { _testRigName.Text = value; } }

    public void UIEnabled(bool enabled)
    {
      Link.RunBlocking(() =>
      {
        // Only the tare button is switched, because the reading boxes are read-only in any case.
        _tare.Enabled = enabled;
      });
    }

    #endregion

    #region Event handlers

    private void Tare_Click(object sender, EventArgs e)
    {
      // The selected menu item picks the action, not the menu click itself; an item that matches
      // none of the four does nothing.
      if (_tare.SelectedItem == _tareAll)
        Link.RunEventHandler(Presenter.Value.TareAllTestingMachineSensors);
      else if (_tare.SelectedItem == _tareForce)
        Link.RunEventHandler(Presenter.Value.TareForceSensor);
      else if (_tare.SelectedItem == _tarePosition)
        Link.RunEventHandler(Presenter.Value.TarePositionSensor);
      else if (_tare.SelectedItem == _tareExtension)
        Link.RunEventHandler(Presenter.Value.TareExtensionSensor);
    }

    private void Tare_SelectedItemChanged(object sender, EventArgs e)
    {
      // The button's tooltip follows the tooltip text of the chosen item.
      _toolTip.SetToolTip(_tare, _tare.SelectedItem.ToolTipText);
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

    /// <summary>
    /// Passing components to the tooltip, context menu and tare button lets Dispose release them
    /// with the container; the table stacks the name, readings and labels in rows 0 to 8, with the
    /// tare button spanning two columns.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      Label _forceLbl;
      ComponentResourceManager resources = new ComponentResourceManager(typeof(TestRigPanel));
      _tare = new StateSplitCheckbox(components);
      _currentExtensionMm = new TextBox();
      _currentPositionMm = new TextBox();
      _currentForceN = new TextBox();
      label1 = new Label();
      _testRigName = new Label();
      splitter1 = new Splitter();
      _toolTip = new ToolTip(components);
      _tareContextMenu = new ContextMenuStrip(components);
      _tareAll = new ToolStripMenuItem();
      _tareForce = new ToolStripMenuItem();
      _tarePosition = new ToolStripMenuItem();
      _tareExtension = new ToolStripMenuItem();
      _forceLbl = new Label();
      TableLayoutPanel tableLayoutPanel1 = new TableLayoutPanel();
      Label _positionLbl = new Label();
      tableLayoutPanel1.SuspendLayout();
      _tareContextMenu.SuspendLayout();
      SuspendLayout();
      // 
      // _forceLbl
      // 
      resources.ApplyResources(_forceLbl, "_forceLbl");
      _forceLbl.Name = "_forceLbl";
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
      tableLayoutPanel1.Controls.Add(_tare, 0, 8);
      tableLayoutPanel1.Controls.Add(_currentExtensionMm, 0, 7);
      tableLayoutPanel1.Controls.Add(_currentPositionMm, 0, 5);
      tableLayoutPanel1.Controls.Add(_positionLbl, 0, 4);
      tableLayoutPanel1.Controls.Add(_currentForceN, 0, 3);
      tableLayoutPanel1.Controls.Add(_forceLbl, 0, 2);
      tableLayoutPanel1.Controls.Add(label1, 0, 6);
      tableLayoutPanel1.Controls.Add(_testRigName, 0, 0);
      tableLayoutPanel1.Controls.Add(splitter1, 0, 1);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // _tare
      // 
      resources.ApplyResources(_tare, "_tare");
      _tare.AutoCheck = false;
      tableLayoutPanel1.SetColumnSpan(_tare, 2);
      _tare.Name = "_tare";
      _tare.UseVisualStyleBackColor = true;
      // 
      // _currentExtensionMm
      // 
      _currentExtensionMm.BackColor = Color.Black;
      resources.ApplyResources(_currentExtensionMm, "_currentExtensionMm");
      _currentExtensionMm.ForeColor = Color.FromArgb(255, 128, 0);
      _currentExtensionMm.Name = "_currentExtensionMm";
      _currentExtensionMm.ReadOnly = true;
      _toolTip.SetToolTip(_currentExtensionMm, resources.GetString("_currentExtensionMm.ToolTip"));
      // 
      // _currentPositionMm
      // 
      _currentPositionMm.BackColor = Color.Black;
      resources.ApplyResources(_currentPositionMm, "_currentPositionMm");
      _currentPositionMm.ForeColor = Color.FromArgb(255, 128, 0);
      _currentPositionMm.Name = "_currentPositionMm";
      _currentPositionMm.ReadOnly = true;
      _toolTip.SetToolTip(_currentPositionMm, resources.GetString("_currentPositionMm.ToolTip"));
      // 
      // _positionLbl
      // 
      resources.ApplyResources(_positionLbl, "_positionLbl");
      _positionLbl.Name = "_positionLbl";
      // 
      // _currentForceN
      // 
      _currentForceN.BackColor = Color.Black;
      resources.ApplyResources(_currentForceN, "_currentForceN");
      _currentForceN.ForeColor = Color.FromArgb(255, 128, 0);
      _currentForceN.Name = "_currentForceN";
      _currentForceN.ReadOnly = true;
      _toolTip.SetToolTip(_currentForceN, resources.GetString("_currentForceN.ToolTip"));
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // _testRigName
      // 
      _testRigName.AutoEllipsis = true;
      resources.ApplyResources(_testRigName, "_testRigName");
      _testRigName.Name = "_testRigName";
      // 
      // splitter1
      // 
      splitter1.BackColor = SystemColors.ControlDarkDark;
      resources.ApplyResources(splitter1, "splitter1");
      splitter1.Name = "splitter1";
      splitter1.TabStop = false;
      // 
      // _tareContextMenu
      // 
      _tareContextMenu.Items.AddRange(new ToolStripItem[]
      {
        _tareAll,
        _tareForce,
        _tarePosition,
        _tareExtension
      });
      _tareContextMenu.Name = "contextMenuStrip1";
      _tareContextMenu.RenderMode = ToolStripRenderMode.System;
      _tareContextMenu.ShowImageMargin = false;
      resources.ApplyResources(_tareContextMenu, "_tareContextMenu");
      // 
      // _tareAll
      // 
      _tareAll.Name = "_tareAll";
      resources.ApplyResources(_tareAll, "_tareAll");
      // 
      // _tareForce
      // 
      _tareForce.Name = "_tareForce";
      resources.ApplyResources(_tareForce, "_tareForce");
      // 
      // _tarePosition
      // 
      _tarePosition.Name = "_tarePosition";
      resources.ApplyResources(_tarePosition, "_tarePosition");
      // 
      // _tareExtension
      // 
      _tareExtension.Name = "_tareExtension";
      resources.ApplyResources(_tareExtension, "_tareExtension");
      // 
      // TestRigPanel
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(tableLayoutPanel1);
      Name = "TestRigPanel";
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      _tareContextMenu.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion
  }
}
