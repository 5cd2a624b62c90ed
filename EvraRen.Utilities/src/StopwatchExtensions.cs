using System.Diagnostics;

namespace EvraRen.Utilities
{
    public static class StopwatchExtensions
    {
        /// <summary>
        /// Returns estimated remaining time in seconds.
        /// </summary>
        /// <param name="stopwatch">Stopwatch object.</param>
        /// <param name="percentageCompleted">Completed percentage as a value between 0-100.</param>
        /// <returns>Estimated remaining time in seconds.</returns>
        public static int GetRemainingTimeSeconds(this Stopwatch stopwatch, double percentageCompleted)
        {
            // Written as negated comparisons so NaN also returns 0, along with 0, 100 and anything
            // out of range.
            if (!(percentageCompleted > 0) || !(percentageCompleted < 100))
            {
                return 0;
            }

            double elapsedSeconds = stopwatch.ElapsedMilliseconds / 1000.0;
            // Assumes a constant rate. Example: 25% done after 10 s gives 75 * (10 / 25) = 30 s;
            // the fraction is cut off, not rounded.
            return (int)((100.0 - percentageCompleted) * (elapsedSeconds / percentageCompleted));
        }
    }
}
