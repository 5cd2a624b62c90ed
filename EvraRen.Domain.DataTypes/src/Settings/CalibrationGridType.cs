/*
 * Calibration grid kinds, with Chessboard as the implicit zero default. EnhancedCircleGrid
 * serializes under the literal string in its EnumMember, not under its member name, so that string
 * must not be edited.
 */
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    [System.ComponentModel.TypeConverter(typeof(DescriptionEnumConverter))]
    public enum CalibrationGridType
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "chessboardDesc")]
        Chessboard,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "circleGridDesc")]
        CircleGrid,
        [EnumMember(Value = "EnhancedCricleGrid"), LocalizedDescription(ResourceType.Settings, "enhancedCircleGridDesc")]
        EnhancedCircleGrid
    }
}
