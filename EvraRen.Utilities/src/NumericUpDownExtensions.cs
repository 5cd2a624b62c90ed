/*
 * Sets a NumericUpDown value after widening Minimum or Maximum to include it, so setting Value
 * stays in range.
 */
using System;
using System.Windows.Forms;

namespace EvraRen.Utilities
{
    public static class NumericUpDownExtensions
    {
        public static void SetValueSafely(this NumericUpDown numeric, decimal value)
        {
            numeric.Minimum = Math.Min(numeric.Minimum, value);
            numeric.Maximum = Math.Max(numeric.Maximum, value);
            numeric.Value = value;
        }
    }
}
