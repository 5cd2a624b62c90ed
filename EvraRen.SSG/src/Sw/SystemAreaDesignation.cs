/*
 * Line versus full-field choice; None comes first with the implicit value 0, so an unset value
 * shows the Please select prompt.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using EvraRen.Utilities;

namespace EvraRen.SSG.Sw
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [Description("Line or Area")]
    // ReSharper disable once InconsistentNaming
    public enum SystemAreaDesignation
    {
        [Description("Please select...")]
        None,
        [Description("Line")]
        Line,
        [Description("Full-Field")]
        FullField,
    }
}
