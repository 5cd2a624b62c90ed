/*
 * Hardware system choices shown through their descriptions; None has the implicit value 0, so an
 * unset field defaults to the Please select HW first prompt.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using EvraRen.Utilities;

namespace EvraRen.SSG.Sw
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [Description("Global HW System Type")]
    // ReSharper disable once InconsistentNaming
    public enum HwSystemType
    {
        [Description("Please select HW first...")]
        None,
        [Description("Mevix")]
        Mevix,
        [Description("Mono MCR / BFLY")]
        SingleMcrBfly,
        [Description("Stitched MCR / BFLY")]
        CombinedMcrBfly,
    }
}
