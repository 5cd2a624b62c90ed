using System.Globalization;

namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     The Output data Formatter.
    /// </summary>
    public sealed class OutputDataFormatter
    {
        /// <summary>
        ///     The parameters.
        /// </summary>
        private readonly OutputFormatParameters _pars;

        /// <summary>
        ///     The value format.
        /// </summary>
        private readonly CultureInfo _valueFormat;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OutputDataFormatter" /> class.
        /// </summary>
        /// <param name="pars">The parameters.</param>
        public OutputDataFormatter(OutputFormatParameters pars)
        {
            // Decimal places and separator are fixed here for the formatter's lifetime. Delimiters
            // and the not-computed text are read again on each Format call.
            _pars = pars;
            // CurrentCulture may be read-only, so it is cloned to allow its number format to be
            // changed.
            _valueFormat = (CultureInfo) CultureInfo.CurrentCulture.Clone();
            _valueFormat.NumberFormat.NumberDecimalDigits = _pars.DecimalPlaces;
            _valueFormat.NumberFormat.NumberDecimalSeparator = _pars.DecimalPointNotComma ? "." : ",";
        }

        /// <summary>
        ///     Format the specified value.
        /// </summary>
        /// <param name="val">The value.</param>
        /// <param name="appendValueDelimiter">if set to <c>true</c> append value delimiter.</param>
        /// <returns>Formatted value and optional value delimiter as string.</returns>
        public string Format(double? val, bool appendValueDelimiter)
        {
            var valueDelimiter = appendValueDelimiter ? _pars.ValueDelimiterUnescaped : "";
            // "F" without a precision uses NumberDecimalDigits. For example, 2.5 with 4 places and
            // a decimal comma gives "2,5000".
            return val != null
                ? val.Value.ToString("F", _valueFormat) + valueDelimiter
                : _pars.NotComputedValueUnescaped + valueDelimiter;
        }

        /// <summary>
        ///     Format the specified vals - meaning one instance of messages containing specified number of parts.
        /// </summary>
        /// <param name="vals">The vals.</param>
        /// <param name="appendMessageDelimiter">if set to <c>true</c> append message delimiter.</param>
        /// <returns>Formatted message.</returns>
        public string Format(double?[] vals, bool appendMessageDelimiter)
        {
            var s = "";
            for (var i = 0; i < vals.Length; i++)
            {
                // The value delimiter goes between parts, not after the last one. For example, {1,
                // null, 3} gives "1.0000|" + not-computed text + "|3.0000".
                s += Format(vals[i], i < vals.Length - 1);
            }

            // An empty array yields only the message delimiter, or nothing at all.
            return s + (appendMessageDelimiter ? _pars.MessageDelimiterUnescaped : "");
        }
    }
}
