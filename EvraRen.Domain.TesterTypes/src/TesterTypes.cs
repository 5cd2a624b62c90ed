using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Domain.Testers.Properties;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Defines the type of gauge the Test Rig uses
    /// </summary>
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum GaugeType
    {
        /// <summary>
        /// The attribute names a resource key in TesterTypes; renaming the key without this string
        /// breaks the displayed label.
        /// </summary>
        [LocalizedDescription("StrainGaugeMicroStrain")]
        StrainGaugeMicroStrain,

        [LocalizedDescription("StrainGaugePercentage")]
        StrainGaugePercentage,

        [LocalizedDescription("GeneralGauge")]
        General,

        // Names the Tensoamp settings panel (011) uses; they have no resource text.
        Tensocell,
        MS,
        S
    }

    /// <summary>
    /// Defines which line the digital input sensor should compare against
    /// </summary>
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [DataContract]
    public enum DInSensorType
    {
        /// <summary>
        /// Values start at 1, so a default DInSensorType of 0 matches no member.
        /// </summary>
        [EnumMember]
        [LocalizedDescription("in1")]
        In1 = 1,

        [EnumMember]
        [LocalizedDescription("in2")]
        In2 = 2,

        /// <summary>
        /// The default of a test-rig user value (005).
        /// </summary>
        [EnumMember]
        Active = 3
    }

    /// <summary>
    /// Defines the available bridge configurations
    /// </summary>
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum BridgeConfiguration
    {
        /// <summary>
        /// FullBridge takes the implicit value 0, while the other wirings use explicit values from
        /// 0x10 upward; changing any value changes what callers receive for that wiring.
        /// </summary>
        [LocalizedDescription("FullBridge")]
        FullBridge, //Does not connect Tensoamp third output, if so fill blanc

        [LocalizedDescription("HalfBridge")]
        HalfBridge = 0x10,

        [LocalizedDescription("QuarterBridge120R")]
        QuarterBridge120R = 0x11,

        [LocalizedDescription("QuarterBridge350R")]
        QuarterBridge350R = 0x12,

        [LocalizedDescription("QuarterBridge1000R")]
        QuarterBridge1000R = 0x14,

        // Used by the Tensoamp channel panel (011); its device value is not known.
        Quarter
    }

    /// <summary>
    /// Defines the available excitation sources
    /// </summary>
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum ExcitationSource
    {
        [LocalizedDescription("Dac1")]
        DAC1,

        [LocalizedDescription("Dac2")]
        DAC2,

        [LocalizedDescription("Precise3V")]
        Precise3V,

        [LocalizedDescription("Precise5V")]
        Precise5V,

        // Used by the Tensoamp settings panel (011); its device value is not known.
        Internal
    }

    /// <summary>
    /// Defines the TestRig devide
    /// </summary>
    public enum AnalogOutputDevice
    {
        /// <summary>
        /// This enum has no TypeConverter or descriptions, so it shows by member name only.
        /// </summary>
        Mcc,
        Advantech,
        DigiGauge,
        NotUsed
    }

    /// <summary>
    /// Defines how a DigiGauge measurement is stopped
    /// </summary>
    public enum DigiGaugeStopMode
    {
        /// <summary>
        /// These values are fixed explicitly, so code relying on the numbers stays valid if the
        /// members are reordered; do not renumber them.
        /// </summary>
        Immediately = 72,
        Flush = 70,
        // 'S': stops the outputs together; the letter follows the two above, the device's value
        // is not known.
        Simulatenous = 83
    }

    /// <summary>
    /// Defines the avaialble analog calibration values
    /// </summary>
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum AnalogCalibrationValue
    {
        /// <summary>
        /// Member order sets the implicit values 0, 1 and 2.
        /// </summary>
        [LocalizedDescription("AnalogCalibrationMinValue")]
        Minimum,

        [LocalizedDescription("AnalogCalibrationZeroValue")]
        Zero,

        [LocalizedDescription("AnalogCalibrationMaxValue")]
        Maximum
    }
}
