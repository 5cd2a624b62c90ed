using System;

namespace EvraRen.Utilities
{
    /// <summary>
    /// General purpose tools.
    /// <remarks>To be collected together and classified</remarks>
    /// </summary>
    public static class CommonUtilities
    {
        public static void Swap<T>(ref T x1, ref T y1)
        {
            T tmp = x1;
            x1 = y1;
            y1 = tmp;
        }

        /// <returns><c>true</c> if switched, <c>false</c> if not</returns>
        public static bool SwapIfGreater<T>(ref T smaller, ref T greater) where T : IComparable<T>
        {
            // Swaps only when smaller compares strictly greater, so equal values stay in place and
            // false is returned.
            bool doSwitch = smaller.CompareTo(greater) > 0;
            if (doSwitch)
                Swap(ref smaller, ref greater);
            return doSwitch;
        }
    }
}
