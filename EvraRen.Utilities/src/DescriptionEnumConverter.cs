using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Shows enum values by their [Description] text (see <see cref="MetaDataExtensions.GetDescription"/>)
    /// and parses that text back; members marked Browsable(false) are not offered.
    /// </summary>
    public class DescriptionEnumConverter : EnumConverter
    {
        private readonly Type _enumType;

        public DescriptionEnumConverter(Type type)
            : base(type)
        {
            _enumType = type;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var enumValue = value as Enum;
            if (destinationType == typeof(string) && enumValue != null && Enum.IsDefined(_enumType, value))
                return enumValue.GetDescription();

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                foreach (Enum enumValue in Enum.GetValues(_enumType))
                {
                    if (enumValue.GetDescription() == text)
                        return enumValue;
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(_enumType.GetBrowsableValues().Cast<object>().ToArray());
        }
    }
}
