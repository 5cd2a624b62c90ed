/*
 * Three section selection modes with explicit values 0 to 2, AbsoluteLength being the default.
 * Each is a data-contract member and maps to a localized description key in the settings
 * resources.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum SectionSelectionMode
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "selectionModeAbsLength")]
        AbsoluteLength = 0,

        [EnumMember, LocalizedDescription(ResourceType.Settings, "selectionModeRelative")]
        RelativeChange = 1,

        [EnumMember, LocalizedDescription(ResourceType.Settings, "selectionModeAbsChange")]
        AbsoluteChange = 2
    }
}
