using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Testers;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Dialogs;
using EvraRen.UI.Properties;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Side panel of the test rig: the active preset (edited in the presets dialog), whether a live
    /// test starts the rig, and the manual controls (motor, free run, cross-head moves, preload,
    /// halt, analog bridge channel settings).
    /// </summary>
    public class TestRigControlPanel : UserControl, ITestRigControlPanelView
    {
        private readonly ComboBox _presetsCmb;
        private readonly Button _presetsBtn;
        private readonly CheckBox _autoStart;
        private readonly CheckBox _motor;
        private readonly CheckBox _freeRun;
        private readonly CheckBox _slow;
        private readonly Button _up;
        private readonly Button _down;
        private readonly Button _stepUp;
        private readonly Button _stepDown;
        private readonly Button _preload;
        private readonly Button _halt;
        private readonly Button _settingsBtn;
        /// <summary>
        /// These controls are switched together by EnableUiControls. The preset box, the two
        /// options and the Channels button are not among them.
        /// </summary>
        private readonly Control[] _manualControls;
        /// <summary>
        /// Set while the view changes its own controls, so their change events do not reach the
        /// presenter.
        /// </summary>
        private bool _updating;

        /// <summary>
        /// Created in Reinitialize. Every handler reads Presenter.Value, so Reinitialize must run
        /// before the user can touch a control.
        /// </summary>
        private Lazy<TestRigControlPanelPresenter> Presenter;

        public TestRigControlPanel()
        {
            _presetsCmb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            _presetsBtn = new Button { Text = "...", Width = 30 };
            _autoStart = new CheckBox { Text = "Start with live test", AutoSize = true, Checked = true };
            _motor = new CheckBox { Appearance = Appearance.Button, Text = UiStrings.motorOn, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
            _freeRun = new CheckBox { Appearance = Appearance.Button, Text = UiStrings.freeRun, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
            _slow = new CheckBox { Text = "Slow", AutoSize = true, Checked = true };
            _up = new Button { Text = "Up", Dock = DockStyle.Fill };
            _down = new Button { Text = "Down", Dock = DockStyle.Fill };
            _stepUp = new Button { Text = "Step up", Dock = DockStyle.Fill };
            _stepDown = new Button { Text = "Step down", Dock = DockStyle.Fill };
            _preload = new Button { Text = "Preload", Dock = DockStyle.Fill };
            _halt = new Button { Text = "Halt", Dock = DockStyle.Fill };
            // Starts disabled. Only EnableSettings turns it on, and only while the presenter
            // reports the tensoamp as connected.
            _settingsBtn = new Button { Text = "Channels...", Dock = DockStyle.Fill, Enabled = false };

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            var presetRow = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Height = 28 };
            presetRow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            presetRow.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            presetRow.Controls.Add(_presetsCmb, 0, 0);
            presetRow.Controls.Add(_presetsBtn, 1, 0);
            table.Controls.Add(presetRow, 0, 0);
            table.SetColumnSpan(presetRow, 2);
            table.Controls.Add(_autoStart, 0, 1);
            table.Controls.Add(_slow, 1, 1);
            table.Controls.Add(_motor, 0, 2);
            table.Controls.Add(_freeRun, 1, 2);
            table.Controls.Add(_up, 0, 3);
            table.Controls.Add(_stepUp, 1, 3);
            table.Controls.Add(_down, 0, 4);
            table.Controls.Add(_stepDown, 1, 4);
            table.Controls.Add(_preload, 0, 5);
            table.Controls.Add(_halt, 1, 5);
            table.Controls.Add(_settingsBtn, 0, 6);
            Controls.Add(table);
            Height = 210;

            _manualControls = new Control[] { _motor, _freeRun, _up, _down, _stepUp, _stepDown, _preload, _halt };

            // In the designer no handlers are registered, because Link and Presenter are not set
            // there.
            if (FormExtensions.IsInDesignMode())
                return;

            RegisterUiEvents();
        }

        /// <summary>
        /// Whether starting and stopping a live test also starts and stops the test rig.
        /// </summary>
        public bool TestRigAutoStart
        {
            get { return _autoStart.Checked; }
        }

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
            Presenter = factory.CreatePresenter<TestRigControlPanelPresenter>();
        }

        public void ReleaseResources()
        {
        }

        #region ITestRigControlPanelView

        public void UpdatePresetListInUI(IReadOnlyList<TestRigPreset> presets, TestRigPreset activePreset)
        {
            Link.RunBlocking(() =>
            {
                // Clearing and refilling the list and setting SelectedItem raise
                // SelectedIndexChanged. The flag keeps those changes from being sent back to the
                // presenter as a new active preset.
                _updating = true;
                _presetsCmb.Items.Clear();
                _presetsCmb.Items.AddRange(presets.Cast<object>().ToArray());
                _presetsCmb.SelectedItem = activePreset;
                _updating = false;
            });
        }

        public void TestFinished()
        {
            Link.RunBlocking(() =>
            {
                _updating = true;
                // Unchecking from code does not call StopFreeRun; the button just follows the test
                // that has already ended.
                _freeRun.Checked = false;
                _updating = false;
            });
        }

        public void EnableUiControls(bool enabled)
        {
            Link.RunBlocking(() =>
            {
                foreach (var control in _manualControls)
                    control.Enabled = enabled;
            });
        }

        public void EnableSettings()
        {
            // The presenter is read on the UI thread through RunBlocking, each time this is
            // called.
            Link.RunBlocking(() => _settingsBtn.Enabled = Presenter.Value.TensoampConnected);
        }

        #endregion

        private void RegisterUiEvents()
        {
            _presetsCmb.SelectedIndexChanged += (s, e) =>
            {
                var preset = _presetsCmb.SelectedItem as TestRigPreset;
                // A null item also arrives while the list is being cleared.
                if (_updating || preset == null)
                    return;
                Link.RunEventHandler(() =>
                {
                    Presenter.Value.PresetManager.ActivePreset = preset;
                    Presenter.Value.SetActivePresetName(preset.Name);
                });
            };

            _presetsBtn.Click += (s, e) => Link.RunEventHandler(() =>
            {
                // The dialog edits the preset manager directly.
                var presenter = Presenter.Value;
                using (var dialog = new TestRigPresetsDialog(presenter.PresetManager, presenter.AppFilePaths))
                    dialog.ShowDialog(this);
                // Runs whatever the dialog result was. It stores the active preset's name and
                // rebuilds the list, so ActivePreset must not be null when the dialog closes.
                presenter.SetActivePresetName(presenter.PresetManager.ActivePreset.Name);
                UpdatePresetListInUI(presenter.PresetManager.Presets, presenter.PresetManager.ActivePreset);
            });

            _motor.CheckedChanged += (s, e) =>
            {
                // The text names the action of the next click. It is updated even while _updating,
                // so it follows a state set from code.
                _motor.Text = _motor.Checked ? UiStrings.motorOff : UiStrings.motorOn;
                if (!_updating)
                    Link.RunEventHandler(() => Presenter.Value.SetMotorState(_motor.Checked));
            };

            _freeRun.CheckedChanged += (s, e) =>
            {
                // A change made from code, such as TestFinished, does not start or stop free
                // running.
                if (_updating)
                    return;
                Link.RunEventHandler(() =>
                {
                    if (_freeRun.Checked)
                        Presenter.Value.StartFreeRun();
                    else
                        Presenter.Value.StopFreeRun();
                });
            };

            // Up and Down move while pressed; the step buttons move by the preset's step.
            _up.MouseDown += (s, e) => Link.RunEventHandler(() => Presenter.Value.MoveCrossHead(true, _slow.Checked));
            _down.MouseDown += (s, e) => Link.RunEventHandler(() => Presenter.Value.MoveCrossHead(false, _slow.Checked));
            // Releasing Up or Down halts the machine, just as Halt does. These two buttons respond
            // only to the mouse, not to keyboard clicks.
            _up.MouseUp += (s, e) => Link.RunEventHandler(Presenter.Value.HaltTheMachine);
            _down.MouseUp += (s, e) => Link.RunEventHandler(Presenter.Value.HaltTheMachine);
            _stepUp.Click += (s, e) => Link.RunEventHandler(() => Presenter.Value.StepCrossHead(true, _slow.Checked));
            _stepDown.Click += (s, e) => Link.RunEventHandler(() => Presenter.Value.StepCrossHead(false, _slow.Checked));
            _preload.Click += (s, e) => Link.RunEventHandler(Presenter.Value.Preload);
            _halt.Click += (s, e) => Link.RunEventHandler(Presenter.Value.HaltTheMachine);

            _settingsBtn.Click += (s, e) => Link.RunEventHandler(() =>
            {
                // Channel settings come from the hidden system info. Only OK sends the edited
                // configuration to the presenter; Cancel changes nothing.
                var configs = SettingsLocator.Instance.GetSettings<SystemSettings>().HiddenSystemInfo.TensoampChannelConfigs;
                using (var dialog = new TensoampSettingsDialog(configs))
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        Presenter.Value.ConfigureTensoampChannels(dialog.GetChannelConfigurations());
                }
            });
        }
    }
}
