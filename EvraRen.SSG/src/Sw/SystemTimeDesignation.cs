/*
 * Real-time versus post-processing requirement; None, implicitly 0, is the default value and shows
 * the Please select prompt.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using EvraRen.Utilities;

namespace EvraRen.SSG.Sw
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [Description("Time Requirements")]
    // ReSharper disable once InconsistentNaming
    public enum SystemTimeDesignation
    {
        [Description("Please select...")]
        None,
        [Description("Real-Time")]
        RealTime,
        [Description("Post-Processing")]
        PostProcess
    }
}
