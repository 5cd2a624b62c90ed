/*
 * Lets the user view and edit a tensoamp configuration made of four per-channel settings and two
 * DAC voltages. SetChannelConfigurations pushes a TensoampChannelConfigs into the four channel
 * sub-panels and the two voltage spinners, and GetChannelConfigurations builds a new one back from
 * them. The spinners show volts while the config stores millivolts, so the two methods convert in
 * opposite directions.
 */
using System.ComponentModel;
using System.Windows.Forms;
using EvraRen.Domain.Testers;

namespace EvraRen.UI.Panels
{
    public class TensoampSettingsPanel : UserControl
    {
        private IContainer components;
        private TabControl tabControl1;

        private TabPage _channel1Tab;
        private TabPage _channel2Tab;
        private TableLayoutPanel tableLayoutPanel1;
        private TabPage _channel3Tab;
        private TabPage _channel4Tab;
        private TensoampChannelSettingsPanel _channel1Settings;
        private TensoampChannelSettingsPanel _channel2Settings;
        private Label label1;
        private Label label2;
        /// <summary>
        /// Shown in volts with one decimal place, while the config holds the same value in
        /// millivolts.
        /// </summary>
        private NumericUpDown _dac1V;
        private NumericUpDown _dac2V;
        private TensoampChannelSettingsPanel _channel4Settings;
        private TensoampChannelSettingsPanel _channel3Settings;

        public TensoampSettingsPanel()
        {
            InitializeComponent();
        }

        public void SetChannelConfigurations(TensoampChannelConfigs configs)
        {
            // Divides as decimal so fractions survive, e.g. Dac1mV 1800 shows as 1.8; a value
            // outside the spinner's Minimum/Maximum makes the Value setter throw.
            _dac1V.Value = configs.Dac1mV / (decimal)1000;
            _dac2V.Value = configs.Dac2mV / (decimal)1000;
            _channel1Settings.ChannelConfig = configs.Channel1;
            _channel2Settings.ChannelConfig = configs.Channel2;
            _channel3Settings.ChannelConfig = configs.Channel3;
            _channel4Settings.ChannelConfig = configs.Channel4;
        }

        public TensoampChannelConfigs GetChannelConfigurations()
        {
            // Builds a fresh object on each call from the sub-panels' ChannelConfig getters; DAC
            // volts are multiplied by 1000 and cast to ushort, so 1.8 becomes 1800.
            return new TensoampChannelConfigs
            {
                Channel1 = _channel1Settings.ChannelConfig,
                Channel2 = _channel2Settings.ChannelConfig,
                Channel3 = _channel3Settings.ChannelConfig,
                Channel4 = _channel4Settings.ChannelConfig,
                Dac1mV = (ushort)(_dac1V.Value * 1000),
                Dac2mV = (ushort)(_dac2V.Value * 1000)
            };
        }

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TensoampSettingsPanel));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this._channel1Tab = new System.Windows.Forms.TabPage();
			this._channel1Settings = new EvraRen.UI.Panels.TensoampChannelSettingsPanel();
			this._channel2Tab = new System.Windows.Forms.TabPage();
			this._channel2Settings = new EvraRen.UI.Panels.TensoampChannelSettingsPanel();
			this._channel3Tab = new System.Windows.Forms.TabPage();
			this._channel4Tab = new System.Windows.Forms.TabPage();
			this._channel4Settings = new EvraRen.UI.Panels.TensoampChannelSettingsPanel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this._dac1V = new System.Windows.Forms.NumericUpDown();
			this._dac2V = new System.Windows.Forms.NumericUpDown();
			this._channel3Settings = new EvraRen.UI.Panels.TensoampChannelSettingsPanel();
			this.tabControl1.SuspendLayout();
			this._channel1Tab.SuspendLayout();
			this._channel2Tab.SuspendLayout();
			this._channel3Tab.SuspendLayout();
			this._channel4Tab.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._dac1V)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._dac2V)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.tabControl1, 2);
			this.tabControl1.Controls.Add(this._channel1Tab);
			this.tabControl1.Controls.Add(this._channel2Tab);
			this.tabControl1.Controls.Add(this._channel3Tab);
			this.tabControl1.Controls.Add(this._channel4Tab);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// _channel1Tab
			// 
			this._channel1Tab.Controls.Add(this._channel1Settings);
			resources.ApplyResources(this._channel1Tab, "_channel1Tab");
			this._channel1Tab.Name = "_channel1Tab";
			this._channel1Tab.UseVisualStyleBackColor = true;
			// 
			// _channel1Settings
			// 
			resources.ApplyResources(this._channel1Settings, "_channel1Settings");
			this._channel1Settings.BridgeConfig = EvraRen.Domain.Testers.BridgeConfiguration.FullBridge;
			this._channel1Settings.BridgeSensitivityNV = 1000000;
			this._channel1Settings.ChannelConfig = new EvraRen.Domain.Testers.TensoampChannelConfig {
				BridgeConfiguration = EvraRen.Domain.Testers.BridgeConfiguration.FullBridge,
				EquivalentRange = 4000,
				ExcitationSource = EvraRen.Domain.Testers.ExcitationSource.Internal,
				GaugeFactor = 1,
				GaugeType = EvraRen.Domain.Testers.GaugeType.Tensocell,
				InputSensitivityNV = 1000000
			};
			this._channel1Settings.ExcitationSource = EvraRen.Domain.Testers.ExcitationSource.Internal;
			this._channel1Settings.Name = "_channel1Settings";
			this._channel1Settings.SelectedGauge = EvraRen.Domain.Testers.GaugeType.Tensocell;
			// 
			// _channel2Tab
			// 
			this._channel2Tab.Controls.Add(this._channel2Settings);
			resources.ApplyResources(this._channel2Tab, "_channel2Tab");
			this._channel2Tab.Name = "_channel2Tab";
			this._channel2Tab.UseVisualStyleBackColor = true;
			// 
			// _channel2Settings
			// 
			resources.ApplyResources(this._channel2Settings, "_channel2Settings");
			this._channel2Settings.BridgeConfig = EvraRen.Domain.Testers.BridgeConfiguration.FullBridge;
			this._channel2Settings.BridgeSensitivityNV = 1000000;
			this._channel2Settings.ChannelConfig = new EvraRen.Domain.Testers.TensoampChannelConfig {
				BridgeConfiguration = EvraRen.Domain.Testers.BridgeConfiguration.FullBridge,
				EquivalentRange = 4000,
				ExcitationSource = EvraRen.Domain.Testers.ExcitationSource.Internal,
				GaugeFactor = 1,
				GaugeType = EvraRen.Domain.Testers.GaugeType.Tensocell,
				InputSensitivityNV = 1000000
			};
			this._channel2Settings.ExcitationSource = EvraRen.Domain.Testers.ExcitationSource.Internal;
			this._channel2Settings.Name = "_channel2Settings";
			this._channel2Settings.SelectedGauge = EvraRen.Domain.Testers.GaugeType.Tensocell;
			// 
			// _channel3Tab
			// 
			this._channel3Tab.Controls.Add(this._channel3Settings);
			resources.ApplyResources(this._channel3Tab, "_channel3Tab");
			this._channel3Tab.Name = "_channel3Tab";
			this._channel3Tab.UseVisualStyleBackColor = true;
			// 
			// _channel4Tab
			// 
			this._channel4Tab.Controls.Add(this._channel4Settings);
			resources.ApplyResources(this._channel4Tab, "_channel4Tab");
			this._channel4Tab.Name = "_channel4Tab";
			this._channel4Tab.UseVisualStyleBackColor = true;
			// 
			// _channel4Settings
			// 
			resources.ApplyResources(this._channel4Settings, "_channel4Settings");
			this._channel4Settings.BridgeConfig = EvraRen.Domain.Testers.BridgeConfiguration.FullBridge;
			this._channel4Settings.BridgeSensitivityNV = 1000000;
			this._channel4Settings.ChannelConfig = new EvraRen.Domain.Testers.TensoampChannelConfig {
				BridgeConfiguration = EvraRen.Domain.Testers.BridgeConfiguration.FullBridge,
				EquivalentRange = 4000,
				ExcitationSource = EvraRen.Domain.Testers.ExcitationSource.Internal,
				GaugeFactor = 1,
				GaugeType = EvraRen.Domain.Testers.GaugeType.Tensocell,
				InputSensitivityNV = 1000000
			};
			this._channel4Settings.ExcitationSource = EvraRen.Domain.Testers.ExcitationSource.Internal;
			this._channel4Settings.Name = "_channel4Settings";
			this._channel4Settings.SelectedGauge = EvraRen.Domain.Testers.GaugeType.Tensocell;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.tabControl1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this._dac1V, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this._dac2V, 1, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// _dac1V
			// 
			resources.ApplyResources(this._dac1V, "_dac1V");
			this._dac1V.DecimalPlaces = 1;
			this._dac1V.Maximum = new decimal(new int[] {
            55,
            0,
            0,
            65536});
			this._dac1V.Name = "_dac1V";
			this._dac1V.Value = new decimal(new int[] {
            18,
            0,
            0,
            65536});
			// 
			// _dac2V
			// 
			resources.ApplyResources(this._dac2V, "_dac2V");
			this._dac2V.DecimalPlaces = 1;
			this._dac2V.Maximum = new decimal(new int[] {
            55,
            0,
            0,
            65536});
			this._dac2V.Name = "_dac2V";
			this._dac2V.Value = new decimal(new int[] {
            18,
            0,
            0,
            65536});
			// 
			// _channel3Settings
			// 
			resources.ApplyResources(this._channel3Settings, "_channel3Settings");
			this._channel3Settings.BridgeConfig = EvraRen.Domain.Testers.BridgeConfiguration.FullBridge;
			this._channel3Settings.BridgeSensitivityNV = 1000000;
			this._channel3Settings.ChannelConfig = new EvraRen.Domain.Testers.TensoampChannelConfig {
				BridgeConfiguration = EvraRen.Domain.Testers.BridgeConfiguration.FullBridge,
				EquivalentRange = 4000,
				ExcitationSource = EvraRen.Domain.Testers.ExcitationSource.Internal,
				GaugeFactor = 1,
				GaugeType = EvraRen.Domain.Testers.GaugeType.Tensocell,
				InputSensitivityNV = 1000000
			};
			this._channel3Settings.ExcitationSource = EvraRen.Domain.Testers.ExcitationSource.Internal;
			this._channel3Settings.Name = "_channel3Settings";
			this._channel3Settings.SelectedGauge = EvraRen.Domain.Testers.GaugeType.Tensocell;
			// 
			// TensoampSettingsPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "TensoampSettingsPanel";
			this.tabControl1.ResumeLayout(false);
			this._channel1Tab.ResumeLayout(false);
			this._channel1Tab.PerformLayout();
			this._channel2Tab.ResumeLayout(false);
			this._channel2Tab.PerformLayout();
			this._channel3Tab.ResumeLayout(false);
			this._channel3Tab.PerformLayout();
			this._channel4Tab.ResumeLayout(false);
			this._channel4Tab.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._dac1V)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._dac2V)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
    }
}
