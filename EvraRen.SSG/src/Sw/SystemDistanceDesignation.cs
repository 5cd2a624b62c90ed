/*
 * Length, width or both; None, implicitly 0, is the default value and shows the Please select
 * prompt.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using EvraRen.Utilities;

namespace EvraRen.SSG.Sw
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [Description("Line or Width")]
    // ReSharper disable once InconsistentNaming
    public enum SystemDistanceDesignation
    {
        [Description("Please select...")]
        None,
        [Description("Length")]
        Length,
        [Description("Width")]
        Width,
        [Description("Length + Width")]
        LengthAndWidth,
    }
}
