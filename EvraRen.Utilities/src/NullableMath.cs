using System;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Min and max where a missing value yields the other one.
    /// </summary>
    public static class NullableMath
    {
        public static double? MinOrValue(double? current, double value)
        {
            return current.HasValue ? Math.Min(current.Value, value) : value;
        }

        public static double? MaxOrValue(double? current, double value)
        {
            return current.HasValue ? Math.Max(current.Value, value) : value;
        }
    }
}
