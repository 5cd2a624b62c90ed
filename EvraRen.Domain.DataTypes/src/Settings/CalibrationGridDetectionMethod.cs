/*
 * Calibration grid detection choices with explicit values 0 to 3. FastSimple and AccurateSimple
 * serialize under the EnumMember values Fast and Accurate rather than under their names, so those
 * strings must stay unchanged for previously serialized data to be read back.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
    {
    [DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum CalibrationGridDetectionMethod
    {
        [EnumMember(Value = "Fast"), LocalizedDescription(ResourceType.Settings, "CalibrationGridDetectionMethod_fastSimple")]
        FastSimple=0,

        [EnumMember, LocalizedDescription(ResourceType.Settings, "CalibrationGridDetectionMethod_fastComplex")]
        FastComplex =1,

        [EnumMember(Value = "Accurate"), LocalizedDescription(ResourceType.Settings, "CalibrationGridDetectionMethod_accurateSimple")]
        AccurateSimple=2,

        [EnumMember, LocalizedDescription(ResourceType.Settings, "CalibrationGridDetectionMethod_accurateComplex")]
        AccurateComplex=3
    }
}
