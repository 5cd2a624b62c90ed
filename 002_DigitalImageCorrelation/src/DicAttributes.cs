using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// A transformation the engine computed; maps a point of the reference state to the current one.
	/// </summary>
	public interface ITransformation
	{
		Point3F MapPoint(Point3F point);
	}

	internal static class DicStrings
	{
		internal static readonly ResourceManager ResourceManager =
			new ResourceManager("DigitalImageCorrelation.Properties.DicStrings", typeof(DicStrings).Assembly);
	}

	/// <summary>
	/// Display name read from the part's DicStrings resources.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	internal class DicLocalizedDisplayName : DisplayNameAttribute
	{
		public DicLocalizedDisplayName(string key) : base(DicStrings.ResourceManager.GetString(key))
		{
		}
	}

	/// <summary>
	/// Description read from the part's DicStrings resources.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	internal class DicLocalizedDescription : DescriptionAttribute
	{
		public DicLocalizedDescription(string key) : base(DicStrings.ResourceManager.GetString(key))
		{
		}
	}

	/// <summary>
	/// Shows the members of an enum by their DisplayName or Description where they carry one, and
	/// offers each browsable value once.
	/// </summary>
	internal class DisplayNameEnumCoverter : EnumConverter
	{
		public DisplayNameEnumCoverter(Type type) : base(type)
		{
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var values = EnumType.GetFields(BindingFlags.Public | BindingFlags.Static)
				.Where(field => field.GetCustomAttributes(typeof(BrowsableAttribute), false)
					.Cast<BrowsableAttribute>().All(attribute => attribute.Browsable))
				.Select(field => field.GetValue(null))
				.Distinct()
				.ToArray();
			return new StandardValuesCollection(values);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
			{
				var field = EnumType.GetField(Enum.GetName(EnumType, value) ?? string.Empty);
				var text = field == null ? null : GetText(field);
				if (text != null) return text;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var text = value as string;
			if (text != null)
			{
				var field = EnumType.GetFields(BindingFlags.Public | BindingFlags.Static)
					.FirstOrDefault(item => GetText(item) == text);
				if (field != null) return field.GetValue(null);
			}
			return base.ConvertFrom(context, culture, value);
		}

		static string GetText(FieldInfo field)
		{
			var displayName = field.GetCustomAttributes(typeof(DisplayNameAttribute), false).Cast<DisplayNameAttribute>().FirstOrDefault();
			if (displayName != null) return displayName.DisplayName;
			var description = field.GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().FirstOrDefault();
			return description == null ? null : description.Description;
		}
	}

	/// <summary>
	/// Shows a boolean as Yes or No.
	/// </summary>
	internal class YesNoBooleanConverter : BooleanConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is bool)
			{
				return (bool)value ? "Yes" : "No";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var text = value as string;
			if (text == "Yes") return true;
			if (text == "No") return false;
			return base.ConvertFrom(context, culture, value);
		}
	}
}
