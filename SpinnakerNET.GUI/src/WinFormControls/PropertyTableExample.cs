/*
 * Provides a property bag that keeps its values in memory, plus a converter that shows expandable
 * objects with blank text. PropertyTable stores values in a hashtable keyed by each spec's display
 * Name and answers the bag's get and set hooks from it before calling the base class.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace SpinnakerNET.GUI.WinFormControls
{
	internal class BagConverter : ExpandableObjectConverter
	{

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}


		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string)) {
				// An empty summary leaves the collapsed row blank, while the child rows still come
				// from ExpandableObjectConverter.
				return string.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}


	internal class PropertyTable : PropertyBag
	{
		// Local storage area
		private Hashtable propValues;

		public PropertyTable()
		{
			// Constructor
			propValues = new Hashtable();
		}

		// Default Indexer
		public Object this[string key] {
			// Hashtable returns null for a missing key, so unset entries read as null.
			get { return propValues[key]; }
			set { propValues[key] = value; }
		}

		protected override void OnGetValue(PropertySpecEventArgs e)
		{
			// The key is Name, not InternalName, so two specs with the same display name share one
			// value.
			e.Value = propValues[e.Property.Name];
			base.OnGetValue(e);
		}

		protected override void OnSetValue(PropertySpecEventArgs e)
		{
			propValues[e.Property.Name] = e.Value;
			base.OnSetValue(e);
		}

	}
}
