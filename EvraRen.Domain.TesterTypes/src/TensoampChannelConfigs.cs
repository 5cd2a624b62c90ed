/*
 * Holds the setup for four amplifier channels plus two DAC excitation voltages in mV, with
 * defaults set in the constructors. GetAllConfigs builds a new array on each call that holds the
 * four channel objects in order Channel1 to Channel4, so edits made through it reach these same
 * objects.
 */
using System.Collections.Generic;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    public class TensoampChannelConfigs : MemberwiseEqualityAndClonableObject
    {
        public TensoampChannelConfigs()
        {
            Channel1 = new TensoampChannelConfig();
            Channel2 = new TensoampChannelConfig();
            Channel3 = new TensoampChannelConfig();
            Channel4 = new TensoampChannelConfig();
            // 1800 mV lies inside the 0–5500 mV range that SetDacExcitationVoltage clamps to.
            Dac1mV = 1800;
            Dac2mV = 1800;
        }

        public TensoampChannelConfig Channel1 { get; set; }
        public TensoampChannelConfig Channel2 { get; set; }
        public TensoampChannelConfig Channel3 { get; set; }
        public TensoampChannelConfig Channel4 { get; set; }
        public ushort Dac1mV { get; set; }
        public ushort Dac2mV { get; set; }

        public IReadOnlyList<TensoampChannelConfig> GetAllConfigs()
        {
            return new [] {Channel1, Channel2, Channel3, Channel4};
        }
    }

    public class TensoampChannelConfig : MemberwiseEqualityAndClonableObject
    {
        public TensoampChannelConfig()
        {
            GaugeType = GaugeType.StrainGaugeMicroStrain;
            GaugeFactor = 1;
            InputSensitivityNV = 1000000; // 1 mV/V
            EquivalentRange = 4000; // micro-strain
            BridgeConfiguration = BridgeConfiguration.FullBridge;
            ExcitationSource = ExcitationSource.Precise3V;
        }
        
        public GaugeType GaugeType { get; set; }
        public double GaugeFactor { get; set; }
        public double EquivalentRange { get; set; }
        /// <summary>
        /// ConfigureChannelToBridge sends this integer as four bytes, high byte first; 1000000 goes
        /// out as 00 0F 42 40.
        /// </summary>
        public int InputSensitivityNV { get; set; }
        public BridgeConfiguration BridgeConfiguration { get; set; }
        public ExcitationSource ExcitationSource { get; set; }
    }
}
