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
	/// Offers each browsable value of an enum once (the names callers use besides, marked
	/// Browsable(false), are left out).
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
