using System;
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.DomainTools
{
    /// <summary>
    ///     A Singleton performance counter wrapper class.
    /// </summary>
    public class PerfCounter
    {
        /// <summary>
        ///     The instance.
        /// </summary>
        private static PerfCounter _instance;

        /// <summary>
        ///     The counter start.
        /// </summary>
        private readonly long _counterStart;

        /// <summary>
        ///     The performance frequency.
        /// </summary>
        private readonly double _pcFreq;

        /// <summary>
        ///     The last seconds.
        /// </summary>
        private double _lastSec;

        /// <summary>
        ///     Prevents a default instance of the <see cref="PerfCounter" /> class from being created.
        /// </summary>
        private PerfCounter()
        {
            // The counter frequency does not change while the system runs, so it is read only
            // once.
            long value;
            QueryPerformanceFrequency(out value);
            _pcFreq = value;
            QueryPerformanceCounter(out value);
            _counterStart = value;
            // Baseline set so that the first GetLastDiffSec measures time from creation.
            _lastSec = Seconds;
        }

        /// <summary>
        ///     Gets the instance of singleton.
        /// </summary>
        /// <value>The instance.</value>
        public static PerfCounter Instance
        {
            // Created on first access.
            get { return _instance ?? (_instance = new PerfCounter()); }
        }

        /// <summary>
        ///     Gets the seconds from start of the counter.
        /// </summary>
        /// <value>The seconds.</value>
        public double Seconds
        {
            get
            {
                long t;
                QueryPerformanceCounter(out t);
                // Elapsed ticks divided by ticks per second. For example, 25,000,000 ticks at a
                // frequency of 10,000,000 gives 2.5 s.
                return (t - _counterStart)/_pcFreq;
            }
        }

        /// <summary>
        ///     Gets the seconds since last query.
        /// </summary>
        /// <returns>System.Double.</returns>
        public double GetLastDiffSec()
        {
            // Each call moves the reference point, so consecutive calls return back-to-back
            // intervals. All users of the singleton share this one reference point.
            var sec = Seconds;
            var diff = sec - _lastSec;
            _lastSec = sec;
            return diff;
        }

        /// <summary>
        ///     The kernel32 DLL external function to query performance counter.
        /// </summary>
        /// <param name="lpPerformanceCount">The lp performance count.</param>
        /// <returns>
        ///     <c>true</c> if succeeded, <c>false</c> otherwise.
        /// </returns>
        [DllImport("Kernel32.dll", EntryPoint = "QueryPerformanceCounter")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        /// <summary>
        ///     The kernel32 DLL external function to query performance frequency.
        /// </summary>
        /// <param name="lpFrequency">The lp frequency.</param>
        /// <returns><c>true</c> if succeeded, <c>false</c> otherwise.</returns>
        [DllImport("Kernel32.dll", EntryPoint = "QueryPerformanceFrequency")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);
    }
}
