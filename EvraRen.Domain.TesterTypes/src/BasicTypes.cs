/*
 * Declares the enumerations that describe test rig settings and rig kinds; none of them holds
 * logic. Most are marked with DescriptionEnumConverter and give each member a LocalizedDescription
 * key, while SpecimenShape is a data contract instead. A member without an explicit value takes
 * the previous value plus one, so reordering or inserting members shifts their numbers.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum MoveDirection
  {
    [LocalizedDescription("up")]
    Up,
    [LocalizedDescription("down")]
    Down
  } //end move direction

  /// <summary>
  /// Its members have no LocalizedDescription keys. ACTIVE is 0 and NOT_ACTIVE is explicitly 2, so
  /// no member has the value 1.
  /// </summary>
  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum PreloadLimitMode
  {
    ACTIVE,
    NOT_ACTIVE = 2
  }//end enum PreloadLimitMode

  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum WaveForm
  {
    /// <summary>
    /// Values start at -1 so that COSINE lands on 0. Unknown has no explicit value and follows
    /// PULSE = 5, so it is 6, and it has no description key.
    /// </summary>
    [LocalizedDescription("waveFormSine")]
    Sine = -1,
    [LocalizedDescription("waveFormCosine")]
    COSINE = 0,
    [LocalizedDescription("waveFormTriangle")]
    TRIANGLE = 1,
    [LocalizedDescription("waveFormRectangle")]
    RECTANGLE = 2,
    [LocalizedDescription("waveFormSawTooth")]
    SAW_TOOTH = 3,
    [LocalizedDescription("waveFormSawToothInv")]
    SAW_TOOTH_INV = 4,
    [LocalizedDescription("waveFormPulse")]
    PULSE = 5,
    // Not chosen: the EDC rig runs a sine wave instead.
    Unknown
  }//end enum WaveForm

  //needs to be located in non-test assy as xml object serialization with NUnit.Core 2.5.2 fails
  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum TestRigType
  {
    /// <summary>
    /// Members are numbered implicitly from None = 0 to LabSystem = 9, so inserting a member before
    /// the end renumbers every later rig type.
    /// </summary>
    [LocalizedDescription("none")]
    None,
    [LocalizedDescription("doliEdc")]
    DoliEdc,
    [LocalizedDescription("talraraECU")]
    TalraraECU,
    [LocalizedDescription("mccAnalogInput")]
    MccAnalogInput,
    [LocalizedDescription("advantechAnalogInput")]
    AdvantechAnalogInput,
    [LocalizedDescription("tensoampAnalogInput")]
    TensoampAnalogInput,
    [LocalizedDescription("tensoampAnalogBridgeInput")]
    TensoampAnalogBridgeInput,
    [LocalizedDescription("digitalInput")]
    DigitalInput,
    // Controllable rigs (005's TestRigParameters.IsControllableTestRigActive); no resource text.
    TiraTest2300,
    LabSystem
  }

  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum SweepMode
  {
    [LocalizedDescription("sweepModeOff")]
    OFF,
    [LocalizedDescription("sweepModeLinear")]
    LINEAR,
    [LocalizedDescription("sweepModeLogarithmic")]
    LOGARITHMIC,
    [LocalizedDescription("sweepModeLinearStartEnd")]
    LINEAR_START_END,
    [LocalizedDescription("sweepModeLogarithmicStartEnd")]
    LOGARITHMIC_START_END,
  };

  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum SuperpositionMode
  {
    [LocalizedDescription("superpositionModeOff")]
    OFF,
    [LocalizedDescription("superpositionModeOn")]
    ON
  };

  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum SupervisionMode
  {
    [LocalizedDescription("supervisionModeBelow")]
    BELOW,
    [LocalizedDescription("supervisionModeAbove")]
    ABOVE,
    [LocalizedDescription("supervisionModePercentMax")]
    PERCENT_MAX,
    [LocalizedDescription("supervisionModePercentMin")]
    PERCENT_MIN
  };

  /// <summary>
  /// Unlike the other enumerations here, this one has no TypeConverter. Every member is marked
  /// EnumMember without a Value, so each is serialized under its own name, and renaming one changes
  /// the serialized form.
  /// </summary>
  [DataContract]
  public enum SpecimenShape
  {
    [EnumMember]
    [LocalizedDescription("specimenRectangularShape")]
    Rectangular,
    [EnumMember]
    [LocalizedDescription("specimenCircularShape")]
    Circular,
    [EnumMember]
    [LocalizedDescription("specimenTubeShape")]
    Tube,
    [EnumMember]
    [LocalizedDescription("specimenCustomShape")]
    Custom
  }
}
