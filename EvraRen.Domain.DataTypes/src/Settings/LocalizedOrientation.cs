/*
 * Orientation choices with localized display text; Horizontal is 1 and Vertical is 0, so a
 * zero-initialized value reads as Vertical.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum LocalizedOrientation
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "Orientation_Horizontal")]
        Horizontal = 1,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "Orientation_Vertical")]
        Vertical = 0
    }
}
