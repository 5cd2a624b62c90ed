/*
 * Three scene layouts, each with a display description; the explicit values 0 to 2 keep each
 * member's number fixed if the members are reordered.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using EvraRen.Utilities;

namespace EvraRen.SSG.Hw
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    internal enum SpecimenSceneType
    {
        [Description("Sample Elongation Only - Testing machine configuration is not known")]
        ElongationOnly = 0,
        [Description("Aligned Samples - Distance between clamp and closest L0 starting point is known")]
        AlignedSpecimens = 1,
        [Description("Centered Samples - Initial distance between clamps is known")]
        CenteredSpecimens = 2,
    }
}
