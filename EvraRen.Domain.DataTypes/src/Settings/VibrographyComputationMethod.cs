/*
 * Two vibrography computation methods, SingleSpectrum = 0 and WelchsMethod = 1, each a
 * data-contract member with a localized description key.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum VibrographyComputationMethod
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "vibrographySingleSpectrumDesc")]
        SingleSpectrum = 0,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "vibrographyWelchsMethodDesc")]
        WelchsMethod
    }
}
