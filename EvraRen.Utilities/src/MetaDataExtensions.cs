using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Reflection helpers that read Browsable, Description and DisplayName attributes from enum
    /// members, types and properties for settings screens.
    /// </summary>
    public static class MetaDataExtensions
    {
        /// <summary>
        /// Check if any of provided flags (enum) value contain Browsable(false).
        /// </summary>
        /// <param name="flags">Enum value.</param>
        /// <returns>True if any of flags contain Browsable(false) attribute; otherwise false.</returns>
        public static bool AreFlagsObsolete(this Enum flags)
        {
            // Each defined member is checked separately, so a combined flags value reports true as
            // soon as one hidden member's bits are all set in it.
            var type = flags.GetType();
            foreach (Enum val in Enum.GetValues(type))
            {
                // GetMember by name relies on ToString giving a single member name; values sharing
                // a number resolve to the first matching name.
                var attributes = type.GetMember(val.ToString())[0].GetCustomAttributes(typeof(BrowsableAttribute), false);
                if (attributes.Length != 0)
                {
                    var browsableAttribute = (BrowsableAttribute)attributes[0];
                    // HasFlag on a member of value zero is always true, so a hidden zero member
                    // makes every value count as obsolete.
                    if (!browsableAttribute.Browsable && flags.HasFlag(val))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if any of provided enum value contain Browsable(false).
        /// </summary>
        /// <param name="value">Enum value.</param>
        /// <returns>True if any of enum values contains Browsable(false) attribute; otherwise false.</returns>
        public static bool IsEnumObsolete(this Enum value)
        {
            var type = value.GetType();
            foreach (Enum val in Enum.GetValues(type))
            {
                var attributes = type.GetMember(val.ToString())[0].GetCustomAttributes(typeof(BrowsableAttribute), false);
                if (attributes.Length != 0)
                {
                    var browsableAttribute = (BrowsableAttribute)attributes[0];
                    // Unlike AreFlagsObsolete this needs an exact match, so a combined value is
                    // reported only if it equals a hidden member.
                    if (!browsableAttribute.Browsable && value.Equals(val))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Return <see cref="DescriptionAttribute"/> for provided property name.
        /// </summary>
        /// <param name="obj">Source object.</param>
        /// <param name="propertyName">Name of the object's property.</param>
        /// <returns>Return description saved in the <see cref="DescriptionAttribute"/>.</returns>
        public static string GetPropertyDescription(this object obj, string propertyName)
        {
            string resultValue = null;
            // Only public instance properties are found; a missing one throws rather than
            // returning null, but a property without a Description returns null.
            var fi = obj.GetType().GetProperty(propertyName);
            if (fi == null)
            {
                throw new ArgumentException("propertyName");
            }

            var attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length != 0)
            {
                var descriptionAttribute = (DescriptionAttribute)attributes[0];
                resultValue = descriptionAttribute.Description;
            }

            return resultValue;
        }

        /// <summary>
        /// Keyed by the boxed enum value, so equal numbers from different enum types are cached
        /// separately. The cache is an unlocked static Dictionary, shared by every caller.
        /// </summary>
        private static readonly Dictionary<Enum, string> EnumToDescription = new Dictionary<Enum, string>();

        // This extension method is broken out so you can use a similar pattern with
        // other MetaData elements in the future. This is your base method for each.
        public static string GetDescription(this Enum value)
        {
            string resultValue = null;

            // Try to get the cached description.
            if (EnumToDescription.ContainsKey(value))
            {
                // Cached description found.
                resultValue = EnumToDescription[value];
            }
            else
            {
                var type = value.GetType();
                // GetName returns null for undefined or combined flag values; such values are
                // cached with a null description.
                var name = Enum.GetName(type, value);

                if (name != null)
                {
                    var field = type.GetField(name);
                    if (field != null)
                    {
                        // Get description, if fails try getting display name, if fails return enum name.
                        var descriptionAttr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                        var displayNameAttr = Attribute.GetCustomAttribute(field, typeof(DisplayNameAttribute)) as DisplayNameAttribute;

                        // Priority is Description, then DisplayName, then the member name itself,
                        // so the result is null only for values with no name.
                        if (descriptionAttr != null && descriptionAttr.Description != null)
                        {
                            resultValue = descriptionAttr.Description;
                        }
                        else if (displayNameAttr != null && displayNameAttr.DisplayName != null)
                        {
                            resultValue = displayNameAttr.DisplayName;
                        }
                        else
                        {
                            resultValue = name;
                        }
                    }
                }

                // Add throws on a duplicate key, so two threads missing the cache for the same
                // value at once can make the second call fail.
                EnumToDescription.Add(value, resultValue); // Cache the description.
            }

            return resultValue;
        }

        /// <summary>
        /// Get <see cref="DescriptionAttribute"/> text for provided enum values.
        /// </summary>
        /// <param name="enumType">Enum type.</param>
        /// <returns>Array of PickDescription texts.</returns>
        public static Array GetBrowsableValues(this Type enumType)
        {
            if (!enumType.IsEnum)
            {
                return null;
            }

            // Unlike GetValuesDescription, hidden members are dropped here, so the two arrays do
            // not line up index for index when any member is Browsable(false).
            var values = Enum.GetValues(enumType);
            var visibleEnums = new List<Object>();

            // If enum name has BrowsableAttribute with value false, it will be excluded from the result array.
            foreach (var value in values)
            {
                var name = Enum.GetName(enumType, value);
                if (name != null)
                {
                    var attribute = Attribute.GetCustomAttribute(enumType.GetField(name), typeof(BrowsableAttribute)) as BrowsableAttribute;
                    if (attribute == null || attribute.Browsable)
                    {
                        visibleEnums.Add(value);
                    }
                }
            }

            return visibleEnums.ToArray();
        }

        /// <summary>
        /// Get <see cref="DescriptionAttribute"/> text for provided enum values.
        /// </summary>
        /// <param name="enumType">Enum type.</param>
        /// <returns>Array of PickDescription texts.</returns>
        public static string[] GetValuesDescription(this Type enumType)
        {
            if (!enumType.IsEnum)
            {
                return null;
            }

            // Values come in order of their numeric value, not declaration order; every member is
            // included, hidden or not.
            var values = Enum.GetValues(enumType);
            var result = new List<string>();

            foreach (Enum value in values)
            {
                result.Add(value.GetDescription());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Gets the <see cref="Attribute"/> for the provided enum value and type of attribute search for.
        /// </summary>
        /// <typeparam name="T">Type of the Attribute.</typeparam>
        /// <param name="value">Enum value.</param>
        /// <returns>Attribute, if type is not found return default.</returns>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            var type = value.GetType();
            var name = Enum.GetName(type, value);
            if (name != null)
            {
                var field = type.GetField(name);
                if (field != null)
                {
                    return Attribute.GetCustomAttribute(field, typeof(T)) as T;
                }
            }

            return default(T);
        }
    }
}
