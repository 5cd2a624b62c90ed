/*
 * Window function choices for vibrography, numbered in declaration order from RectangularWindow =
 * 0 through FlatTopWindow = 5. Each is a data-contract member serialized by its name, so renaming
 * one changes its serialized form, and each has a localized description key in the settings
 * resources.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum VibrographyWindowFunctionType
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "vibrographyRectangularWindowDesc")]
        RectangularWindow = 0,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "vibrographyHannWindowDesc")]
        HannWindow,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "vibrographyHammingWindowDesc")]
        HammingWindow,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "vibrographyTukeyWindowDesc")]
        TukeyWindow,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "vibrographyBlackmanWindowDesc")]
        BlackmanWindow,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "vibrographyFlatTopWindowDesc")]
        FlatTopWindow
    }
}
