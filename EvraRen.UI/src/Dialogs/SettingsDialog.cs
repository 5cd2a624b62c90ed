#region Using

using System;
using System.Drawing;
using System.Windows.Forms;

using EvraRen.UI.Base.Properties;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.UI.Properties;
#endregion

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    ///     Advanced modal dialog class for setting custom properties.
    /// </summary>
    public class SettingsDialog : Form
    {
        #region Data Members

        readonly ComputationSettings _computationSettings;
        readonly PresentationSettings _presentationSettings;
        readonly SystemSettings _systemSettings;

        System.ComponentModel.IContainer components;
        System.Windows.Forms.Button _close;
        System.Windows.Forms.Button _computationSettingsSaveAsDefaultsBtn;
        EvraRen.UI.Controls.EnhancedTabControl _settingsTabControl;
        System.Windows.Forms.TabPage _systemSettingsTab;
        System.Windows.Forms.TabPage _computationSettingsTab;
        EvraRen.UI.Controls.RichPropertyDisplay _systemSettingsDisplay;
        EvraRen.UI.Controls.RichPropertyDisplay _computationSettingsDisplay;
        System.Windows.Forms.Button _computationSettingsLoadDefaultsBtn;
        System.Windows.Forms.Button _computationSettingsFactoryResetBtn;
        System.Windows.Forms.Button _systemSettingsFactoryResetBtn;
        System.Windows.Forms.TabPage _presentationSettingsTab;
        System.Windows.Forms.Button _presentationSettingsLoadDefaultsBtn;
        System.Windows.Forms.Button _presentationSettingsFactoryResetBtn;
        System.Windows.Forms.Button _presentationSettingsSaveAsDefaultsBtn;
        EvraRen.UI.Controls.RichPropertyDisplay _presentationSettingsDisplay;
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        System.Windows.Forms.Label _presentationSettingsNotAvailableLbl;
        System.Windows.Forms.Label _computationSettingsNotAvailableLbl;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public SettingsDialog()
        {
            InitializeComponent();

            _systemSettingsFactoryResetBtn.Click += SystemSettingsFactoryResetBtn_Click;
            _presentationSettingsFactoryResetBtn.Click += PresentationSettingsFactoryResetBtn_Click;
            _presentationSettingsSaveAsDefaultsBtn.Click += PresentationSettingsSaveAsDefaultsBtn_Click;
            _presentationSettingsLoadDefaultsBtn.Click += PresentationSettingsLoadDefaultsBtn_Click;
            _computationSettingsFactoryResetBtn.Click += ComputationSettingsFactoryResetBtn_Click;
            _computationSettingsSaveAsDefaultsBtn.Click += ComputationSettingsSaveAsDefaultsBtn_Click;
            _computationSettingsLoadDefaultsBtn.Click += ComputationSettingsLoadDefaultsBtn_Click;
        }

        /// <summary>
        /// Settings ctor
        /// </summary>
        /// <param name="systemSettings">options being edited</param>
        public SettingsDialog(SystemSettings systemSettings)
            : this()
        {
            _systemSettings = systemSettings;

            _systemSettingsDisplay.PropertyObject = systemSettings;
            _settingsTabControl.HideTabPageByName(_presentationSettingsTab.Name);
            _settingsTabControl.HideTabPageByName(_computationSettingsTab.Name);

            FormClosing += delegate
                               {
                                   Settings.Default.Save();
                               };
        }

        /// <summary>
        /// Settings ctor
        /// </summary>
        /// <param name="presentationSettings">options being edited</param>
        public SettingsDialog(PresentationSettings presentationSettings)
            : this()
        {
            if (presentationSettings == null)
            {
                throw new ArgumentNullException();
            }

            _presentationSettings = presentationSettings;
            _presentationSettingsDisplay.PropertyObject = presentationSettings;
            _settingsTabControl.HideTabPageByName(_systemSettingsTab.Name);
            _settingsTabControl.HideTabPageByName(_computationSettingsTab.Name);
        }

        /// <summary>
        /// Settings ctor
        /// </summary>
        /// <param name="computationSettings">options being edited</param>
        public SettingsDialog(ComputationSettings computationSettings)
            : this()
        {
            if (computationSettings == null)
            {
                throw new ArgumentNullException();
            }

            _computationSettings = computationSettings;
            _computationSettingsDisplay.PropertyObject = computationSettings;
            _settingsTabControl.HideTabPageByName(_systemSettingsTab.Name);
            _settingsTabControl.HideTabPageByName(_presentationSettingsTab.Name);
        }
        #endregion

        #region Methods

        /// <summary>
        ///     Disposes of the components used by the class.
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
        ///     Initialize components method.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCode("WinFormsDesigner", "1.0.0.0")]
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsDialog));
            this._close = new System.Windows.Forms.Button();
            this._computationSettingsSaveAsDefaultsBtn = new System.Windows.Forms.Button();
            this._settingsTabControl = new EvraRen.UI.Controls.EnhancedTabControl();
            this._systemSettingsTab = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._systemSettingsDisplay = new EvraRen.UI.Controls.RichPropertyDisplay();
            this._systemSettingsFactoryResetBtn = new System.Windows.Forms.Button();
            this._presentationSettingsTab = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._presentationSettingsDisplay = new EvraRen.UI.Controls.RichPropertyDisplay();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this._presentationSettingsFactoryResetBtn = new System.Windows.Forms.Button();
            this._presentationSettingsSaveAsDefaultsBtn = new System.Windows.Forms.Button();
            this._presentationSettingsLoadDefaultsBtn = new System.Windows.Forms.Button();
            this._presentationSettingsNotAvailableLbl = new System.Windows.Forms.Label();
            this._computationSettingsTab = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._computationSettingsDisplay = new EvraRen.UI.Controls.RichPropertyDisplay();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this._computationSettingsFactoryResetBtn = new System.Windows.Forms.Button();
            this._computationSettingsLoadDefaultsBtn = new System.Windows.Forms.Button();
            this._computationSettingsNotAvailableLbl = new System.Windows.Forms.Label();
            this._settingsTabControl.SuspendLayout();
            this._systemSettingsTab.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this._presentationSettingsTab.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this._computationSettingsTab.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _close
            // 
            resources.ApplyResources(this._close, "_close");
            this._close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._close.Name = "_close";
            this._close.UseVisualStyleBackColor = false;
            // 
            // _computationSettingsSaveAsDefaultsBtn
            // 
            resources.ApplyResources(this._computationSettingsSaveAsDefaultsBtn, "_computationSettingsSaveAsDefaultsBtn");
            this._computationSettingsSaveAsDefaultsBtn.Name = "_computationSettingsSaveAsDefaultsBtn";
            this._computationSettingsSaveAsDefaultsBtn.UseVisualStyleBackColor = false;
            // 
            // _settingsTabControl
            // 
            resources.ApplyResources(this._settingsTabControl, "_settingsTabControl");
            this._settingsTabControl.Controls.Add(this._systemSettingsTab);
            this._settingsTabControl.Controls.Add(this._presentationSettingsTab);
            this._settingsTabControl.Controls.Add(this._computationSettingsTab);
            this._settingsTabControl.Name = "_settingsTabControl";
            this._settingsTabControl.SelectedIndex = 0;
            // 
            // _systemSettingsTab
            // 
            this._systemSettingsTab.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this._systemSettingsTab, "_systemSettingsTab");
            this._systemSettingsTab.Name = "_systemSettingsTab";
            this._systemSettingsTab.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._systemSettingsDisplay, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._systemSettingsFactoryResetBtn, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _systemSettingsDisplay
            // 
            resources.ApplyResources(this._systemSettingsDisplay, "_systemSettingsDisplay");
            this._systemSettingsDisplay.Name = "_systemSettingsDisplay";
            // 
            // _systemSettingsFactoryResetBtn
            // 
            resources.ApplyResources(this._systemSettingsFactoryResetBtn, "_systemSettingsFactoryResetBtn");
            this._systemSettingsFactoryResetBtn.Name = "_systemSettingsFactoryResetBtn";
            this._systemSettingsFactoryResetBtn.UseVisualStyleBackColor = false;
            // 
            // _presentationSettingsTab
            // 
            this._presentationSettingsTab.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this._presentationSettingsTab, "_presentationSettingsTab");
            this._presentationSettingsTab.Name = "_presentationSettingsTab";
            this._presentationSettingsTab.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._presentationSettingsDisplay, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.flowLayoutPanel1, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _presentationSettingsDisplay
            // 
            resources.ApplyResources(this._presentationSettingsDisplay, "_presentationSettingsDisplay");
            this._presentationSettingsDisplay.Name = "_presentationSettingsDisplay";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this._presentationSettingsFactoryResetBtn);
            this.flowLayoutPanel1.Controls.Add(this._presentationSettingsSaveAsDefaultsBtn);
            this.flowLayoutPanel1.Controls.Add(this._presentationSettingsLoadDefaultsBtn);
            this.flowLayoutPanel1.Controls.Add(this._presentationSettingsNotAvailableLbl);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // _presentationSettingsFactoryResetBtn
            // 
            resources.ApplyResources(this._presentationSettingsFactoryResetBtn, "_presentationSettingsFactoryResetBtn");
            this._presentationSettingsFactoryResetBtn.Name = "_presentationSettingsFactoryResetBtn";
            this._presentationSettingsFactoryResetBtn.UseVisualStyleBackColor = false;
            // 
            // _presentationSettingsSaveAsDefaultsBtn
            // 
            resources.ApplyResources(this._presentationSettingsSaveAsDefaultsBtn, "_presentationSettingsSaveAsDefaultsBtn");
            this._presentationSettingsSaveAsDefaultsBtn.Name = "_presentationSettingsSaveAsDefaultsBtn";
            this._presentationSettingsSaveAsDefaultsBtn.UseVisualStyleBackColor = false;
            // 
            // _presentationSettingsLoadDefaultsBtn
            // 
            resources.ApplyResources(this._presentationSettingsLoadDefaultsBtn, "_presentationSettingsLoadDefaultsBtn");
            this._presentationSettingsLoadDefaultsBtn.Name = "_presentationSettingsLoadDefaultsBtn";
            this._presentationSettingsLoadDefaultsBtn.UseVisualStyleBackColor = true;
            // 
            // _presentationSettingsNotAvailableLbl
            // 
            resources.ApplyResources(this._presentationSettingsNotAvailableLbl, "_presentationSettingsNotAvailableLbl");
            this._presentationSettingsNotAvailableLbl.Name = "_presentationSettingsNotAvailableLbl";
            // 
            // _computationSettingsTab
            // 
            this._computationSettingsTab.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this._computationSettingsTab, "_computationSettingsTab");
            this._computationSettingsTab.Name = "_computationSettingsTab";
            this._computationSettingsTab.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._computationSettingsDisplay, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.flowLayoutPanel2, 0, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _computationSettingsDisplay
            // 
            resources.ApplyResources(this._computationSettingsDisplay, "_computationSettingsDisplay");
            this._computationSettingsDisplay.Name = "_computationSettingsDisplay";
            // 
            // flowLayoutPanel2
            // 
            resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
            this.flowLayoutPanel2.Controls.Add(this._computationSettingsFactoryResetBtn);
            this.flowLayoutPanel2.Controls.Add(this._computationSettingsSaveAsDefaultsBtn);
            this.flowLayoutPanel2.Controls.Add(this._computationSettingsLoadDefaultsBtn);
            this.flowLayoutPanel2.Controls.Add(this._computationSettingsNotAvailableLbl);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // _computationSettingsFactoryResetBtn
            // 
            resources.ApplyResources(this._computationSettingsFactoryResetBtn, "_computationSettingsFactoryResetBtn");
            this._computationSettingsFactoryResetBtn.Name = "_computationSettingsFactoryResetBtn";
            this._computationSettingsFactoryResetBtn.UseVisualStyleBackColor = false;
            // 
            // _computationSettingsLoadDefaultsBtn
            // 
            resources.ApplyResources(this._computationSettingsLoadDefaultsBtn, "_computationSettingsLoadDefaultsBtn");
            this._computationSettingsLoadDefaultsBtn.Name = "_computationSettingsLoadDefaultsBtn";
            this._computationSettingsLoadDefaultsBtn.UseVisualStyleBackColor = true;
            // 
            // _computationSettingsNotAvailableLbl
            // 
            resources.ApplyResources(this._computationSettingsNotAvailableLbl, "_computationSettingsNotAvailableLbl");
            this._computationSettingsNotAvailableLbl.Name = "_computationSettingsNotAvailableLbl";
            // 
            // SettingsDialog
            // 
            this.AcceptButton = this._close;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._close;
            this.Controls.Add(this._settingsTabControl);
            this.Controls.Add(this._close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "SettingsDialog";
            this._settingsTabControl.ResumeLayout(false);
            this._systemSettingsTab.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this._presentationSettingsTab.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this._computationSettingsTab.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Factory reset the system settings to factory defaults
        /// </summary>
        /// <param name="sender">the object sending the event</param>
        /// <param name="e">the args</param>
        void SystemSettingsFactoryResetBtn_Click(object sender, EventArgs e)
        {
            if (_systemSettings == null)
            {
                throw new InvalidOperationException("SystemSettings have not been set.");
            }

            // Save settings that should not be changed (e.g. password)
            var settingsCache = new SystemSettings
                                    {
                                        ApplicationParameters =
                                            {
                                                HashedPassword =
                                                    _systemSettings.ApplicationParameters.HashedPassword
                                            },
                                        HiddenSystemInfo =
                                            (HiddenSystemInfo)_systemSettings.HiddenSystemInfo.Clone()
                                    };

            // Factory reset the settings
            _systemSettings.AssignFrom(settingsCache);
            _systemSettingsDisplay.PropertyObject = _systemSettings;

            MessageBox.Show(UiStrings.systemSettingsResetStr);
        }

        /// <summary>
        /// handle the factory reset button click
        /// </summary>
        /// <param name="sender">the object sending the event</param>
        /// <param name="e">the args</param>
        void PresentationSettingsFactoryResetBtn_Click(object sender, EventArgs e)
        {
            if (_presentationSettings == null)
            {
                throw new InvalidOperationException("PresentationSettings have not been set.");
            }

            // Factory reset the settings
            _presentationSettings.AssignFrom(new PresentationSettings());
            _presentationSettingsDisplay.PropertyObject = _presentationSettings;

            MessageBox.Show(UiStrings.presentationSettingsResetStr);
        }

        /// <summary>
        /// Save current control property settings as default
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="e">the args</param>
        void PresentationSettingsSaveAsDefaultsBtn_Click(object sender, EventArgs e)
        {
            if (_presentationSettings == null)
            {
                throw new InvalidOperationException("PresentationSettings have not been set.");
            }

            Settings.Default.DefaultPresentationParameters = (PresentationSettings)_presentationSettings.Clone();
            Settings.Default.Save();

            MessageBox.Show(UiStrings.projectSettingsSaveStr);
        }

        /// <summary>
        /// Load default presentation settings
        /// </summary>
        /// <param name="sender">sending object</param>
        /// <param name="e">args</param>
        private void PresentationSettingsLoadDefaultsBtn_Click(object sender, EventArgs e)
        {
            if (_presentationSettings == null)
            {
                throw new InvalidOperationException("PresentationSettings have not been set.");
            }

            _presentationSettings.AssignFrom((PresentationSettings)Settings.Default.DefaultPresentationParameters.Clone());
            _presentationSettingsDisplay.PropertyObject = _presentationSettings;

            MessageBox.Show(UiStrings.projectSettingsLoadStr);
        }

        /// <summary>
        /// Method to handle clicking of the factory reset button for the computation settings
        /// </summary>
        /// <param name="sender">the object sending the event</param>
        /// <param name="e">the args</param>
        void ComputationSettingsFactoryResetBtn_Click(
            object sender, EventArgs e)
        {
            if (_computationSettings == null)
            {
                throw new InvalidOperationException("ComputationSettings have not been set.");
            }

            // Factory reset the settings
            _computationSettings.AssignFrom(new ComputationSettings());
            _computationSettingsDisplay.PropertyObject = _computationSettings;

            MessageBox.Show(UiStrings.computationSettingsResetStr);
        }

        /// <summary>
        /// Save current control property settings as default
        /// </summary>
        /// <param name="sender">the sending object</param>
        /// <param name="arg">the args</param>
        void ComputationSettingsSaveAsDefaultsBtn_Click(object sender, EventArgs arg)
        {
            if (_computationSettings == null)
            {
                throw new InvalidOperationException("ComputationSettings have not been set.");
            }

            Settings.Default.DefaultComputationParameters = (ComputationSettings)_computationSettings.Clone();
            Settings.Default.Save();

            MessageBox.Show(UiStrings.projectSettingsSaveStr);
        }

        /// <summary>
        /// Method to handle loading of default computation settings
        /// </summary>
        /// <param name="sender">the object sending events</param>
        /// <param name="e">the args</param>
        void ComputationSettingsLoadDefaultsBtn_Click(object sender, EventArgs e)
        {
            if (_computationSettings == null)
            {
                throw new InvalidOperationException("ComputationSettings have not been set.");
            }

            _computationSettings.AssignFrom((ComputationSettings)Settings.Default.DefaultComputationParameters.Clone());
            _computationSettingsDisplay.PropertyObject = _computationSettings;

            MessageBox.Show(UiStrings.projectSettingsLoadStr);
        }
        #endregion
    }
}
