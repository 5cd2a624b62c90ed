using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using EvraRen.Utilities.DomainTools;

// ReSharper disable once CheckNamespace

namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     Parameters specifying send message format.
    /// </summary>
    [Serializable]
    public class OutputFormatParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Backing field so that the setter can enforce the 0 to 99 range.
        /// </summary>
        private int _decimalPlaces;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OutputFormatParameters" /> class.
        /// </summary>
        public OutputFormatParameters()
        {
            // Kept in escaped form. This verbatim string holds four characters, backslash r
            // backslash n, which MessageDelimiterUnescaped turns into CR LF.
            MessageDelimiter = @"\r\n";
            ValueDelimiter = "|";
            // Written in place of a missing value. It is stored escaped, like the delimiters.
            NotComputedValue = @"";
            // Four places by default, so 3.14159 is written as 3.1416.
            DecimalPlaces = 4;
            DecimalPointNotComma = true;
        }

        /// <summary>
        ///     Gets or sets the message delimiter - character establishing separation among two messages.
        /// </summary>
        /// <value>The message delimiter - escaped sequences are also accepted.</value>
        [LocalizedDisplayName("messageDelimiter")]
        [LocalizedDescription("messageDelimiterDesc")]
        public string MessageDelimiter { get; set; }

        /// <summary>
        ///     Gets the unescaped message delimiter - character establishing separation among two messages.
        /// </summary>
        /// <value>The message delimiter - escape sequences are <b>not</b> accepted.</value>
        internal string MessageDelimiterUnescaped
        {
            // Unescaped on every read. An invalid escape, such as a lone trailing backslash,
            // throws here and not when the property is set. A null delimiter also throws here.
            get { return Regex.Unescape(MessageDelimiter); }
        }

        /// <summary>
        ///     Gets or sets the value delimiter - character establishing separation among parts of messages.
        /// </summary>
        /// <value>The value delimiter - escaped sequences are also accepted.</value>
        [LocalizedDisplayName("valueDelimiter")]
        [LocalizedDescription("valueDelimiterDesc")]
        public string ValueDelimiter { get; set; }

        /// <summary>
        ///     Gets the unescaped value delimiter - character establishing separation among parts of messages.
        /// </summary>
        /// <value>The value delimiter - escape sequences are <b>not</b> accepted.</value>
        internal string ValueDelimiterUnescaped
        {
            get { return Regex.Unescape(ValueDelimiter); }
        }

        /// <summary>
        ///     Gets or sets the not computed value - used in case of not appropriate measurements.
        /// </summary>
        /// <value>The not computed value - escaped sequences are also accepted.</value>
        [LocalizedDisplayName("notComputedValue")]
        [LocalizedDescription("notComputedValueDesc")]
        public string NotComputedValue { get; set; }

        /// <summary>
        ///     Gets the unescaped not computed value - used in case of not appropriate measurements.
        /// </summary>
        /// <value>The not computed value - escape sequences are <b>not</b> accepted.</value>
        internal string NotComputedValueUnescaped
        {
            get { return Regex.Unescape(NotComputedValue); }
        }

        /// <summary>
        ///     Gets or sets the decimal places effective in output message.
        /// </summary>
        /// <value>The decimal places - must be in range 0 to 99.</value>
        /// <exception cref="ArgumentOutOfRangeException">Specified value is not valid.</exception>
        [LocalizedDisplayName("decimalPlaces")]
        [LocalizedDescription("decimalPlacesDesc")]
        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set
            {
                // OutputDataFormatter assigns this value to NumberFormatInfo.NumberDecimalDigits,
                // which itself only accepts 0 to 99.
                if (value < 0 || value > 99)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                _decimalPlaces = value;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether decimal point is used instead of decimal comma.
        /// </summary>
        /// <value>
        ///     <c>True</c> if decimal point is used instead of decimal comma; otherwise, <c>false</c> - meaning decimal
        ///     comma is used instead of decimal point.
        /// </value>
        [LocalizedDisplayName("decimalPoint")]
        [LocalizedDescription("decimalPointDesc")]
        [TypeConverter(typeof(DotCommaBooleanConverter))]
        public bool DecimalPointNotComma { get; set; }
    }
}
