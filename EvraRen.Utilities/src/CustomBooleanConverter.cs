using System;
using System.ComponentModel;
using System.Globalization;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Shows a boolean with the two given texts and parses them back.
    /// </summary>
    public class CustomBooleanConverter : BooleanConverter
    {
        private readonly string _trueText;
        private readonly string _falseText;

        public CustomBooleanConverter(string trueText, string falseText)
        {
            _trueText = trueText;
            _falseText = falseText;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? _trueText : _falseText;

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == _trueText)
                return true;
            if (text == _falseText)
                return false;

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Decimal point (true) or decimal comma (false).
    /// </summary>
    public class DotCommaBooleanConverter : CustomBooleanConverter
    {
        public DotCommaBooleanConverter()
            : base(Properties.Utilities.dotStr, Properties.Utilities.commaStr)
        {
        }
    }

    public class YesNoBooleanConverter : CustomBooleanConverter
    {
        public YesNoBooleanConverter()
            : base(Properties.Utilities.yesStr, Properties.Utilities.noStr)
        {
        }
    }

    /// <summary>
    /// X axis (true) or Y axis (false).
    /// </summary>
    public class AxisBooleanConverter : CustomBooleanConverter
    {
        public AxisBooleanConverter()
            : base(Properties.Utilities.xAxisStr, Properties.Utilities.yAxisStr)
        {
        }
    }
}
