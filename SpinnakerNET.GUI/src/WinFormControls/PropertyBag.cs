using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SpinnakerNET.GUI.WinFormControls
{
	/// <summary>
	/// An object whose properties are the PropertySpecs it holds, for a WinForms property grid:
	/// the grid asks it for its property descriptors, and each descriptor reads and writes the
	/// value through the bag's GetValue and SetValue events.
	/// </summary>
	internal class PropertyBag : ICustomTypeDescriptor
	{
		private readonly List<PropertySpec> _properties = new List<PropertySpec>();

		public List<PropertySpec> Properties { get { return _properties; } }

		/// <summary>The grid that shows this bag; its editors tell it when the user edits.</summary>
		public PropertyGrid ParentGrid { get; set; }

		public event PropertySpecEventHandler GetValue;
		public event PropertySpecEventHandler SetValue;

		protected virtual void OnGetValue(PropertySpecEventArgs e)
		{
			if (GetValue != null)
				GetValue(this, e);
		}

		protected virtual void OnSetValue(PropertySpecEventArgs e)
		{
			if (SetValue != null)
				SetValue(this, e);
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();
			foreach (PropertySpec spec in _properties)
			{
				List<Attribute> attrs = new List<Attribute>();
				if (spec.Category != null)
					attrs.Add(new CategoryAttribute(spec.Category));
				if (spec.Description != null)
					attrs.Add(new DescriptionAttribute(spec.Description));
				if (spec.EditorTypeName != null)
					attrs.Add(new EditorAttribute(spec.EditorTypeName, typeof(System.Drawing.Design.UITypeEditor)));
				if (spec.ConverterTypeName != null)
					attrs.Add(new TypeConverterAttribute(spec.ConverterTypeName));
				if (spec.IsReadOnly)
					attrs.Add(ReadOnlyAttribute.Yes);
				if (spec.Attributes != null)
					attrs.AddRange(spec.Attributes);
				descriptors.Add(new PropertySpecDescriptor(spec, this, spec.Name, attrs.ToArray()));
			}
			return new PropertyDescriptorCollection(descriptors.ToArray());
		}

		public PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(new Attribute[0]);
		}

		#region ICustomTypeDescriptor: the rest as for any object

		public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
		public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
		public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
		public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
		public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
		public PropertyDescriptor GetDefaultProperty() { return null; }
		public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
		public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
		public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
		public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

		#endregion

		/// <summary>The descriptor of one spec: its value goes through the bag's events.</summary>
		internal class PropertySpecDescriptor : PropertyDescriptor
		{
			private readonly PropertyBag _bag;
			private readonly PropertySpec _item;

			public PropertySpecDescriptor(PropertySpec item, PropertyBag bag, string name, Attribute[] attrs) : base(name, attrs)
			{
				_bag = bag;
				_item = item;
			}

			public PropertySpec GetItem()
			{
				return _item;
			}

			public override Type ComponentType { get { return _item.GetType(); } }
			public override bool IsReadOnly { get { return Attributes.Matches(ReadOnlyAttribute.Yes); } }
			public override Type PropertyType { get { return Type.GetType(_item.TypeName); } }

			public override bool CanResetValue(object component)
			{
				return _item.DefaultValue != null && !GetValue(component).Equals(_item.DefaultValue);
			}

			public override object GetValue(object component)
			{
				PropertySpecEventArgs e = new PropertySpecEventArgs(_item, null);
				_bag.OnGetValue(e);
				return e.Value;
			}

			public override void ResetValue(object component)
			{
				SetValue(component, _item.DefaultValue);
			}

			public override void SetValue(object component, object value)
			{
				_bag.OnSetValue(new PropertySpecEventArgs(_item, value));
			}

			public override bool ShouldSerializeValue(object component)
			{
				object val = GetValue(component);
				return _item.DefaultValue != null || val != null ? !Equals(val, _item.DefaultValue) : false;
			}
		}
	}

	/// <summary>The WinForms property grid that shows a PropertyBag.</summary>
	internal class PropertyGrid : System.Windows.Forms.PropertyGrid
	{
		/// <summary>True once the user has opened one of the bag's editors.</summary>
		public bool UserEditing { get; private set; }

		public void UserIsEditing()
		{
			UserEditing = true;
		}

		/// <summary>The width of the label column, which the grid starts at half its width.</summary>
		public int GetGridLabelWidth()
		{
			return Width / 2;
		}
	}
}
