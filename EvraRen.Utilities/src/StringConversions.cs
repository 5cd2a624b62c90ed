using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Provides extension methods for string formatting and conversions.
    /// </summary>
    public static class StringConversions
    {
        private static CultureInfo CreateCultureInfo(String decimalDelimiter)
        {
            // Cloned from the current culture at type initialization; only the decimal separator
            // changes, so group separators and other settings still follow that culture.
            var result = (CultureInfo)CultureInfo.CurrentCulture.Clone();

            result.NumberFormat.NumberDecimalSeparator = decimalDelimiter;

            return result;
        }

        /// <summary>
        /// Standard numeric format string for general UI use.
        /// </summary>
        private const String StandardNumberFormatInUI = "F3";

        /// <summary>
        /// Standard numeric format string for scientific/exponential format.
        /// </summary>
        private const String StandardExpNumberFormat = "e";

        /// <summary>
        /// Base-10 exponent of |x|, rounded down: 1235000000 gives 9, 0.05 gives -2. Zero gives
        /// negative infinity.
        /// </summary>
        private static readonly Func<double, double> Exponent = x => Math.Floor(Math.Log10(Math.Abs(x)));
        /// <summary>
        /// Scales x into [1,10) with its sign kept: 1235000000 becomes 1.235.
        /// </summary>
        private static readonly Func<double, double> Mantissa = x => x / Math.Pow(10, Exponent(x));

        /// <summary>
        /// Formatting info, used for internal storage formats fixed on US culture with point as a decimal delimiter.
        /// </summary>
        public static readonly CultureInfo PointInfo = CreateCultureInfo(".");

        /// <summary>
        /// Formatting info to emulate number format with comma as a decimal delimiter.
        /// </summary>
        public static readonly CultureInfo CommaInfo = CreateCultureInfo(",");

        private delegate Boolean ExtendedTryParse<T>(String s, NumberStyles style, IFormatProvider provider, out T result)
            where T : struct, IConvertible;

        private delegate Boolean SimpleTryParse<T>(String s, out T result)
            where T : struct, IConvertible;

        /// <summary>
        /// Maps each supported target type to its TryParse; numeric parsers take a style and
        /// provider, DateTime uses the simpler signature with the current culture.
        /// </summary>
        private static readonly IDictionary<Type, Object> _converters = new Dictionary<Type, Object>
        {
            {typeof (SByte), new ExtendedTryParse<SByte>(SByte.TryParse)},
            {typeof (Byte), new ExtendedTryParse<Byte>(Byte.TryParse)},
            {typeof (Int32), new ExtendedTryParse<Int32>(Int32.TryParse)},
            {typeof (UInt32), new ExtendedTryParse<UInt32>(UInt32.TryParse)},
            {typeof (Int64), new ExtendedTryParse<Int64>(Int64.TryParse)},
            {typeof (UInt64), new ExtendedTryParse<UInt64>(UInt64.TryParse)},
            {typeof (Decimal), new ExtendedTryParse<Decimal>(Decimal.TryParse)},
            {typeof (Single), new ExtendedTryParse<Single>(Single.TryParse)},
            {typeof (Double), new ExtendedTryParse<Double>(Double.TryParse)},
            {typeof (DateTime), new SimpleTryParse<DateTime>(DateTime.TryParse)}
        };

        #region Formatting routines

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation.
        /// </summary>
        /// <remarks>
        /// Using current (UI) culture.
        /// </remarks>
        public static String ToStringInUI(this Decimal type)
        {
            // "F3" always gives three decimals in the current culture, so 1.5 becomes "1.500" or
            // "1,500".
            return type.ToString(StandardNumberFormatInUI);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation.
        /// </summary>
        /// <remarks>
        /// Using current (UI) culture.
        /// </remarks>
        public static String ToStringInUI(this Single type)
        {
            return type.ToString(StandardNumberFormatInUI);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation.
        /// </summary>
        /// <remarks>
        /// Using current (UI) culture.
        /// </remarks>
        public static String ToStringInUI(this Double type)
        {
            return type.ToString(StandardNumberFormatInUI);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using point as a decimal separator.
        /// </summary>
        public static String ToStringWithPoint(this Decimal type)
        {
            return type.ToString(PointInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using point as a decimal separator.
        /// </summary>
        public static String ToStringWithPoint(this Single type)
        {
            return type.ToString(PointInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using point as a decimal separator.
        /// </summary>
        public static String ToStringWithPoint(this Double type)
        {
            return type.ToString(PointInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using scientific/exponential format (e.g. 1.000e-009) and point as a decimal separator.
        /// </summary>
        public static String ToExpStringWithPoint(this Decimal type)
        {
            // "e" gives six mantissa digits and a three-digit exponent, so 0.000000001 becomes
            // "1.000000e-009".
            return type.ToString(StandardExpNumberFormat, PointInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using scientific/exponential format (e.g. 1.000e-009) and point as a decimal separator.
        /// </summary>
        public static String ToExpStringWithPoint(this Single type)
        {
            return type.ToString(StandardExpNumberFormat, PointInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using scientific/exponential format (e.g. 1.000e-009) and point as a decimal separator.
        /// </summary>
        public static String ToExpStringWithPoint(this Double type)
        {
            return type.ToString(StandardExpNumberFormat, PointInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using comma as a decimal separator.
        /// </summary>
        public static String ToStringWithComma(this Decimal type)
        {
            return type.ToString(CommaInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using comma as a decimal separator.
        /// </summary>
        public static String ToStringWithComma(this Single type)
        {
            return type.ToString(CommaInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation using comma as a decimal separator.
        /// </summary>
        public static String ToStringWithComma(this Double type)
        {
            return type.ToString(CommaInfo);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation with milliseconds.
        /// </summary>
        public static String ToStringWithMilliseconds(this DateTime time)
        {
            return time.ToString(@"HH:mm:ss.fff");
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation with large units omitted when appropriate.
        /// 
        /// For example 2d 4s would be displayed as '2d 00h:00m:04s' and 4d 1s as '4d 00h:00m:01s', but                         
        ///             1h 4s would be displayed as '1h:00m:04s' and 1d 1s as 1d 00h:00m:01s.
        /// </summary>
        public static String ToStringWithMinimalTimeRepresentation(this TimeSpan timespan)
        {
            // dd  hh:mm:ss     (since .Net 4.0)
            // hh:mm:ss
            // mm:ss
            if (timespan.TotalMinutes < 1.0)
                return String.Format(@"{0}s", timespan.Seconds);

            // Seconds are two digits from minutes upward: 61 s gives "1m:01s", 59 s gives "59s".
            if (timespan.TotalHours < 1.0)
                return String.Format(@"{0}m:{1:D2}s", timespan.Minutes, timespan.Seconds);

            if (timespan.TotalDays < 1.0)
                return String.Format(@"{0}h:{1:D2}m:{2:D2}s", timespan.Hours, timespan.Minutes, timespan.Seconds);

            // TotalDays is truncated, so 26 hours gives "1d 02h:00m:00s".
            return String.Format(@"{0}d {1:D2}h:{2:D2}m:{3:D2}s", (int)timespan.TotalDays, timespan.Hours, timespan.Minutes, timespan.Seconds);
        }

        /// <summary>
        /// Converts the value of the specified instance to its equivalent string representation,
        /// with specified terms. For example 1235000000, 2, false -> 1.24·10^9
        /// Regards internal UI settings for decimal separator. (point or comma).
        /// </summary>
        public static String FormatValue(this Double value, Int32 decimalPlaces, Boolean forcePlaces, Boolean superExponential)
        {
            var stringFormat = GetStringFormat(decimalPlaces, forcePlaces);
            // Zero and values too small for Exponent to work fall back to plain formatting below.
            if (superExponential && Math.Abs(value) > Double.Epsilon)
            {
                var exponent = Exponent(value);
                var mantissa = Mantissa(value);
                // With 2 places, 1235000000 gives "1.24·10^{9}"; the doubled braces print literal
                // braces around the exponent.
                return String.Format("{0:" + stringFormat + "}·10^{{{1:0}}}", mantissa, exponent);
            }

            return String.Format("{0:" + stringFormat + "}", value);
        }

        public static String GetStringFormat(int decimalPlaces, bool forcePlaces)
        {
            // "0" digits always show, while "#" digits drop trailing zeros; 3 places give "0.000"
            // or "0.###".
            var formatString = forcePlaces ? '0' : '#';
            // With zero places the format is "0.", which formats as a whole number.
            return "0." + new String(formatString, decimalPlaces);
        }

        #endregion

        #region Conversion routines

        private static Boolean TryParse<T>(String str, out T result) where T : struct, IConvertible
        {
            if (str == null)
                throw new ArgumentNullException("str");

            Object parser;
            if (!_converters.TryGetValue(typeof(T), out parser))
                throw new NotSupportedException("Specified target type is not supported.");

            // DateTime is parsed with its simple TryParse, so comma replacement does not apply to
            // it.
            var simple = parser as SimpleTryParse<T>;
            if (simple != null)
                return simple(str, out result);

            // parser is for decimal numbers, so string point is normalized
            var extended = parser as ExtendedTryParse<T>;
            if (extended != null)
            {
                // Every comma becomes a point and parsing is invariant, so "1,5" gives 1.5, but a
                // group separator as in "1,000.5" makes parsing fail.
                str = str.Replace(',', '.');
                // NumberStyles.Any also allows currency symbols, thousands separators, and
                // exponents.
                return extended(str, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            }

            throw new InvalidOperationException("Registered converter is not of a known delegate type.");
        }

        /// <summary>
        /// Converts the string, which represents a number in a specified style and culture-specific format, to an equivalent value.
        /// </summary>
        public static T ConvertToDefault<T>(this String str, out Boolean success) where T : struct, IConvertible
        {
            T result;
            // On failure, result is default(T), for example 0.
            success = TryParse(str, out result);
            return result;
        }

        /// <summary>
        /// Converts the string, which represents a number in a specified style and culture-specific format, to an equivalent value.
        /// </summary>
        public static T ConvertTo<T>(this String str) where T : struct, IConvertible
        {
            T result;
            if (TryParse(str, out result))
                return result;
            else
                throw new FormatException("Specified string does not contain a valid value for conversion.");
        }

        /// <summary>
        /// Converts the string, which represents a number in a specified style and culture-specific format, to an equivalent value,
        /// returned value is of type Nullable[T], so it can be used as an assignment to nullable variable.
        /// Null is returned on conversion failure.
        /// </summary>
        public static T? ConvertToNullable<T>(this String str) where T : struct, IConvertible
        {
            T result;
            if (TryParse(str, out result))
                return result;
            else
                return null;
        }

        /// <summary>
        /// Converts the string, which represents a date/time in a specified format and invariant culture to an equivalent value.
        /// </summary>
        public static DateTime ConvertToDateTime(this String str, String format)
        {
            // Throws FormatException when str does not match format exactly.
            return DateTime.ParseExact(str, format, CultureInfo.InvariantCulture);
        }

        #endregion
    }

}
