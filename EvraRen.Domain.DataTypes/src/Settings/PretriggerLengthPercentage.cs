/*
 * Pretrigger lengths whose numeric values equal their percentages, so a cast gives the percent
 * directly, e.g. (int)Fifty is 50; Description holds the display text.
 */
using System.ComponentModel;

namespace EvraRen.Domain.DataTypes.Settings
{
    [TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
    public enum PretriggerLengthPercentage
    {
        [Description("0%")]
        Zero = 0,
        [Description("25%")]
        TwentyFive = 25,
        [Description("50%")]
        Fifty = 50,
        [Description("75%")]
        SeventyFive = 75,
        [Description("100%")]
        OneHundred = 100
    }
}
