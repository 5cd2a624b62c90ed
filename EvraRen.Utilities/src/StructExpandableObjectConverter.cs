using System;
using System.Collections;
using System.ComponentModel;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Expands a struct in a property grid. A struct is a copy, so an edited member is written back
    /// by creating a new value from all member values.
    /// </summary>
    public class StructExpandableObjectConverter : ExpandableObjectConverter
    {
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            if (context == null || context.PropertyDescriptor == null)
                return base.CreateInstance(context, propertyValues);

            var value = Activator.CreateInstance(context.PropertyDescriptor.PropertyType);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(value))
            {
                if (!property.IsReadOnly && propertyValues.Contains(property.Name))
                    property.SetValue(value, propertyValues[property.Name]);
            }
            return value;
        }
    }
}
