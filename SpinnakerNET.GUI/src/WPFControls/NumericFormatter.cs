using System.Globalization;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>Formats a feature's number for display.</summary>
    internal static class NumericFormatter
    {
        /// <summary>The number with exactly the given decimal places, e.g. 12.5 with 2 gives "12.50".</summary>
        public static string FormatNumericToString(double value, int decimalPlaces)
        {
            return value.ToString("F" + (decimalPlaces < 0 ? 0 : decimalPlaces), CultureInfo.CurrentCulture);
        }
    }
}
