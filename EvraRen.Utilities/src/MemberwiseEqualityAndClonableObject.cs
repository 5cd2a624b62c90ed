using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Base of data objects that compare member by member and clone deeply. Event handlers are
    /// neither compared nor copied: a clone starts without subscribers.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class MemberwiseEqualityAndClonableObject : ICloneable
    {
        /// <summary>
        /// Deep copy: every field is copied, objects and collections they refer to are copied too.
        /// </summary>
        public virtual object Clone()
        {
            return DeepCopy(this, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj == null || obj.GetType() != GetType()) return false;

            return GetFields(GetType()).All(f => MemberEquals(f.GetValue(this), f.GetValue(obj)));
        }

        /// <summary>
        /// Built from the fields of simple types only, so that equal objects always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = GetType().GetHashCode();
                foreach (var field in GetFields(GetType()))
                {
                    var value = field.GetValue(this);
                    if (value != null && IsSimple(value.GetType()))
                        hash = hash * 31 + value.GetHashCode();
                }
                return hash;
            }
        }

        private static bool MemberEquals(object a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null) return false;
            if (a is string || !(a is IEnumerable) || !(b is IEnumerable)) return a.Equals(b);

            var left = ((IEnumerable)a).Cast<object>().ToList();
            var right = ((IEnumerable)b).Cast<object>().ToList();
            return left.Count == right.Count && left.Zip(right, MemberEquals).All(equal => equal);
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                   || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        private static IEnumerable<FieldInfo> GetFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
                        yield return field;
                }
            }
        }

        private static object DeepCopy(object source, IDictionary<object, object> copies)
        {
            if (source == null) return null;

            var type = source.GetType();
            if (IsSimple(type) || type.IsPointer || source is Type || source is Delegate || source is MemberInfo)
                return source;

            object copy;
            if (copies.TryGetValue(source, out copy)) return copy;

            var array = source as Array;
            if (array != null)
            {
                var arrayCopy = (Array)array.Clone();
                copies[source] = arrayCopy;
                if (!IsSimple(type.GetElementType()))
                {
                    var indices = new int[array.Rank];
                    for (var i = 0; i < array.Length; i++)
                    {
                        var rest = i;
                        for (var d = array.Rank - 1; d >= 0; d--)
                        {
                            var length = array.GetLength(d);
                            indices[d] = array.GetLowerBound(d) + rest % length;
                            rest /= length;
                        }
                        arrayCopy.SetValue(DeepCopy(array.GetValue(indices), copies), indices);
                    }
                }
                return arrayCopy;
            }

            var cloneable = source as ICloneable;
            if (cloneable != null && !(source is MemberwiseEqualityAndClonableObject))
            {
                copy = cloneable.Clone();
                copies[source] = copy;
                return copy;
            }

            // An object with a Clone() of its own type (e.g. the correlation options, or a wrapper
            // of native memory, which a field copy would share) copies itself.
            var cloneMethod = type.GetMethod("Clone", BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
            if (cloneMethod != null && cloneMethod.ReturnType == type && !(source is MemberwiseEqualityAndClonableObject))
            {
                copy = cloneMethod.Invoke(source, null);
                copies[source] = copy;
                return copy;
            }

            copy = MemberwiseCloneMethod.Invoke(source, null);
            copies[source] = copy;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                        field.SetValue(copy, null);
                    else if (!IsSimple(field.FieldType))
                        field.SetValue(copy, DeepCopy(field.GetValue(source), copies));
                }
            }
            return copy;
        }

        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
