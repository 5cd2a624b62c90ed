/*
 * Edits a TensoampChannelConfig through three enum combo boxes and three numeric fields. For
 * gauges other than S, the millivolt bridge sensitivity is recomputed from range and gauge factor
 * whenever either of them or the gauge type changes. For S, the sensitivity is typed by hand while
 * bridge configuration, gauge factor and range are locked.
 */
#region Using Directives

using EvraRen.Domain.Testers;
using System;
using System.Windows.Forms;

using EvraRen.UI.Controls;
using EvraRen.Utilities;

#endregion

namespace EvraRen.UI.Panels
{
    public partial class TensoampChannelSettingsPanel : UserControl
    {
        public TensoampChannelSettingsPanel()
        {
            InitializeComponent();
            // The combos are bound before any events are wired, so binding runs no handler.
            // OnGaugeTypeChange then applies the initial gauge state explicitly.
            _gaugeType.DataSource = Enum.GetValues(typeof (GaugeType));
            _bridgeConfigType.DataSource = Enum.GetValues(typeof(BridgeConfiguration));
            _excitationVoltageType.DataSource = Enum.GetValues(typeof(ExcitationSource));

            RegisterUIEvents();

            OnGaugeTypeChange();
        }

        public TensoampChannelConfig ChannelConfig
        {
            get
            {
                return new TensoampChannelConfig
                {
                    GaugeType = SelectedGauge,
                    GaugeFactor = (double) _gaugeFactor.Value,
                    EquivalentRange = (double) _range.Value,
                    BridgeConfiguration = BridgeConfig,
                    ExcitationSource = ExcitationSource,
                    InputSensitivityNV = BridgeSensitivityNV
                };
            }
            // The gauge goes first because its change can force Quarter and a gauge factor of 1,
            // which the later lines overwrite. Sensitivity goes last because the gauge factor and
            // range changes recompute it. A value outside a field's Minimum and Maximum makes
            // NumericUpDown throw.
            set
            {
                SelectedGauge = value.GaugeType;
                _gaugeFactor.Value = (decimal)value.GaugeFactor;
                _range.Value = (decimal)value.EquivalentRange;
                BridgeConfig = value.BridgeConfiguration;
                ExcitationSource = value.ExcitationSource;
                BridgeSensitivityNV = value.InputSensitivityNV;
            }
        }

        public GaugeType SelectedGauge
        {
            get
            {
                // Needs an item to be selected, because a null SelectedItem fails the unboxing
                // cast.
                return (GaugeType) _gaugeType.SelectedItem;
            }
            set
            {
                _gaugeType.SelectedItem = value;
            }
        }

        public BridgeConfiguration BridgeConfig
        {
            get { return (BridgeConfiguration) _bridgeConfigType.SelectedItem; }
            set { _bridgeConfigType.SelectedItem = value; }
        }

        public ExcitationSource ExcitationSource
        {
            get { return (ExcitationSource) _excitationVoltageType.SelectedItem; }
            set { _excitationVoltageType.SelectedItem = value; }
        }

        /// <summary>
        /// Converts the millivolt field to nanovolts with a factor of 1,000,000, clamped to the int
        /// range, so 2.5 mV gives 2,500,000. The setter divides back, so 2,500,000 shows as 2.5.
        /// </summary>
        public int BridgeSensitivityNV
        {
            get
            {
                const decimal nano = 1000*1000;
                var inputSensitivity = _bridgeSensitivityMV.Value * nano;
                return (int) Math.Max(int.MinValue, Math.Min(int.MaxValue, inputSensitivity));
            }
            set
            {
                const decimal nano = 1000*1000;
                _bridgeSensitivityMV.Value = value / nano;
            }
        }

        private void RegisterUIEvents()
        {
            _gaugeType.SelectedIndexChanged += GaugeType_SelectedIndexChanged;

            _gaugeFactor.ValueChanged += (s, e) => UpdateBridgeSensitivity();
            _range.ValueChanged += (s, e) => UpdateBridgeSensitivity();
        }

        private void UpdateBridgeSensitivity()
        {
            // For S the sensitivity is entered by hand, so it is left unchanged.
            if(SelectedGauge == GaugeType.S) return;

            var value = 1;
            if (((GaugeType)_gaugeType.SelectedItem) == GaugeType.MS)
                value = 10000;

            // MS scales the range by 10,000. With the default range of 4000 and gauge factor 1,
            // the result is 0.025 × 4000 × 1 / 1000 = 0.1 mV, and for MS it is 0.025 × 40,000,000
            // × 1 / 1000 = 1000 mV.
            var range = _range.Value*value;
            _bridgeSensitivityMV.SetValueSafely((decimal) 0.025*range * _gaugeFactor.Value / 1000);
        }

        private void GaugeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnGaugeTypeChange();
        }

        private void OnGaugeTypeChange()
        {
            var isStain = SelectedGauge == GaugeType.S;

            if (isStain)
            {
                _bridgeConfigType.SelectedItem = BridgeConfiguration.Quarter;
                // This fires UpdateBridgeSensitivity, which returns at once for S.
                _gaugeFactor.Value = 1;
            }
            _gaugeFactor.Enabled = !isStain;
            _bridgeConfigType.Enabled = !isStain;
            _range.Enabled = !isStain;
            _bridgeSensitivityMV.Enabled = isStain;

            // Recomputes the sensitivity for a non-S gauge; for S it changes nothing.
            UpdateBridgeSensitivity();
        }
    }
}
