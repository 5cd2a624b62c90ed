/*
 * Units for a sequence length, frames (0) or milliseconds (1), with localized text but no
 * data-contract markings.
 */
using System.ComponentModel;

namespace EvraRen.Domain.DataTypes.Settings
{
    [TypeConverter(typeof(EvraRen.Utilities.DescriptionEnumConverter))]
    public enum SequenceLengthUnit
    {
        [LocalizedDescription(ResourceType.Settings, "NumberOfFrames")]
        NumberOfFrames = 0,
        [LocalizedDescription(ResourceType.Settings, "Milliseconds")]
        Milliseconds = 1
    }
}
