/*
 * Reflection helpers for finding the interfaces a type adds itself, pulling type arguments from
 * generic interfaces, moving between generic definitions and constructed types, and reading a
 * type's single DescriptionAttribute.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace EvraRen.Utilities
{
    public static class TypeExtensions
    {
        public static Type[] GetTopLevelInterfaces(this Type type)
        {
            // A type without a base type, such as object or an interface, gets the same exception
            // as null.
            if (type == null || type.BaseType == null)
            {
                throw new ArgumentNullException("type");
            }

            Type[] allInterfaces = type.GetInterfaces();

            // Example: a class deriving from object and implementing IList<int> keeps only
            // IList<int>, because ICollection<int>, IEnumerable<int> and IEnumerable are inherited
            // from it.
            return
                allInterfaces
                    .Where(x => !allInterfaces.Any(y => y.GetInterfaces().Contains(x)))
                    .Except(type.BaseType.GetInterfaces())
                    .ToArray();
        }

        /// <summary>
        /// interfaceType must be an open definition such as typeof(IEnumerable&lt;&gt;); a
        /// List&lt;string&gt; then yields typeof(string).
        /// </summary>
        public static Type[] GetFirstArgumentTypesOfGenericInterface(this Type type, Type interfaceType)
        {
            return type.GetInterfaces()
              .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == interfaceType)
              .Select(item => item.GetGenericArguments()[0])
              .ToArray();
        }

        public static Type GetGenericTypeDefinitionIfApplicable(this Type type)
        {
            return type.IsGenericType ? type.GetGenericTypeDefinition() : type;
        }

        public static Type GetConcreteTypeFromGenericTypeIfApplicable(this Type type, Type concreteType)
        {
            // type must be an open definition with as many parameters as concreteType has type
            // arguments, or MakeGenericType throws.
            return type.IsGenericType ?
                type.MakeGenericType(concreteType.GetGenericArguments()) :
                type;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Description.</returns>
        public static string TryGetDescription(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            var descriptionAttributes =
                type.GetCustomAttributes(typeof(DescriptionAttribute), false)
                    .Cast<DescriptionAttribute>()
                    .ToArray();
            
            // Only attributes declared on the type itself count, since inherited ones are not
            // searched.
            switch (descriptionAttributes.Length)
            {
                case 0:
                    return null;
                case 1:
                    return descriptionAttributes[0].Description;
                default:
                    throw new ArgumentException("More than one DescriptionAttribute specified for the type.");
            }
        }
    }
}
