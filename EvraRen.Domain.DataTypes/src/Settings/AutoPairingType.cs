/*
 * Automatic pairing choices: Off is the zero default, and Shortest, Optimal, Longest and Random
 * are numbered 1 to 4. The type converter and the LocalizedDescription keys tie each member to
 * display text in the settings resources.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum AutoPairingType
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "pairingTypeOffDesc")]
        Off = 0,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "pairingTypeShortestDesc")]
        Shortest,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "pairingTypeOptimalDesc")]
        Optimal,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "pairingTypeLongestDesc")]
        Longest,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "pairingTypeRandomDesc")]
        Random
    }
}
