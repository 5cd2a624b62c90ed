/*
 * Extension methods that convert feed rates between mm/s and mm/min and convert times between
 * milliseconds, seconds and minutes.
 */
namespace EvraRen.Utilities
{
    public static class UnitConverter
    {
        public static double MmPerSecToMmPerMin(this double mmPerSec)
        {
            return mmPerSec * 60;
        }

        public static double MmPerMinToMmPerSec(this double mmPerMin)
        {
            return mmPerMin / 60;
        }

        /// <summary>
        /// Two integer divisions truncate, so 119999 ms becomes 119 s and then 1 min.
        /// </summary>
        public static int MsToMin(this int ms)
        {
            return MsToSec(ms) / 60;
        }

        public static int MsToSec(this int ms)
        {
            return ms / 1000;
        }

        public static int SecToMs(this float sec)
        {
            return (int)(sec * 1000);
        }
    }
}
