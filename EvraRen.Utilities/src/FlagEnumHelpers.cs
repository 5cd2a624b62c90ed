using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Bit helpers for flag enums whose underlying type fits in 32 or 64 bits.
    /// </summary>
    public static class FlagEnumHelpers
    {
        public static int GetFlagEnum32Count<T>() where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("Specified type is not an enum type.");
            }

            var result = 0;
            // Casting each value to int requires an int-based enum; other underlying types throw
            // InvalidCastException here.
            foreach (int enumValue in Enum.GetValues(typeof(T)))
            {
                result |= enumValue;
            }

            // Returns the position of the highest set bit plus one. Example: values 1, 2, 8 OR to
            // 11, the top bit is 3, result 4. A negative combined value never shifts down to
            // exactly 1, so it ends at 0.
            for (int i = 31; i >= 0; i--)
            {
                if ((result >> i) == 1)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        public static int[] GetFlagEnum32Indices<T>(T enumValue) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("Specified type is not an enum type.");
            }

            var result = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                // Bit positions are zero based. Example: 5 gives [0, 2].
                if (((Convert.ToInt32(enumValue) >> i) & 1) == 1)
                {
                    result.Add(i);
                }
            }

            return result.ToArray();
        }

        /// <summary>Enumerates all enum values contained within <paramref name="input"/>.</summary>
        /// <remarks>All flags present in result values are present in <paramref name="input"/>.</remarks>
        public static IEnumerable<Enum> EnumerateFlags(this Enum input, bool ignoreZeroValue = true)
        {
            long inputNum = Convert.ToInt64(input);

            foreach (Enum val in Enum.GetValues(input.GetType()))
            {
                long valNum = Convert.ToInt64(val);
                // A member is yielded only if all its bits are in the input, so a composite member
                // such as ReadWrite = 3 appears together with its parts.
                if ((valNum & inputNum) == valNum)
                {
                    // A zero member always passes the mask test, so ignoreZeroValue is what keeps
                    // it out.
                    if (!ignoreZeroValue || (valNum != 0))
                    {
                        yield return val;
                    }
                }
            }
        }

        /// <summary>
        /// Return 'or' of all specified enum values.
        /// </summary>
        /// <typeparam name="T">Enum type.</typeparam>
        /// <returns>Result value.</returns>
        public static T AllEnums<T>() where T : struct, IConvertible
        {
            return Enum.GetValues(typeof(T)).OfType<T>().EnumsBitOr<T>();
        }

        /// <summary>
        /// Get intersection of all provided enum values.
        /// </summary>
        /// <typeparam name="T">Enum type.</typeparam>
        /// <param name="enums">Enums.</param>
        /// <returns>T.</returns>
        public static T EnumsBitAnd<T>(this IEnumerable<T> enums) where T : struct, IConvertible
        {
            return enums.EnumsBitOperation<T>(true);
        }

        /// <summary>
        /// Get merge of all provided enum values.
        /// </summary>
        /// <typeparam name="T">Enum type.</typeparam>
        /// <param name="enums">Enums.</param>
        /// <returns>T.</returns>
        public static T EnumsBitOr<T>(this IEnumerable<T> enums) where T : struct, IConvertible
        {
            return enums.EnumsBitOperation<T>(false);
        }

        /// <summary>
        /// Make bit operation (and, or) of enum array
        /// </summary>
        /// <typeparam name="T">enum type</typeparam>
        /// <param name="enums">enums</param>
        /// <param name="andNotOr">true use AND bit operation, false use or bit operation</param>
        /// <returns>resut of bit operation of arrays</returns>
        private static T EnumsBitOperation<T>(this IEnumerable<T> enums, bool andNotOr) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("Specified type is not an enum type.");
            }

            long result = 0;
            // The first value seeds the result so that AND does not start from zero; an empty
            // sequence gives the enum value 0 for both AND and OR.
            var firstAssign = true;

            foreach (var currentEnum in enums)
            {
                long num = Convert.ToInt64(currentEnum);
                if (firstAssign)
                {
                    firstAssign = false;
                    result = num;
                }
                else
                {
                    result = andNotOr ? result & num : result | num;
                }
            }

            return (T)Enum.ToObject(typeof(T), result);
        }
    }
}
