using System;
using System.Collections.Generic;
using System.Linq;
using SharedCvTypes;

namespace SpectrumAnalysis
{
    /// <summary>
    /// Options of <see cref="DataUnifier"/>.
    /// </summary>
    public class DataUnifierOptions
    {
        public DataUnifierOptions()
        {
            WindowSize = 5;
        }

        /// <summary>
        /// Number of neighbouring samples (this one included) against whose median a sample is
        /// checked.
        /// </summary>
        public int WindowSize { get; set; }
    }

    /// <summary>
    /// Turns the time series of many points (one row per point, one column per time, null where
    /// the point was not measured) into (time, value) series ready for resampling: missing
    /// samples are left out, and so are spikes, samples further from the median of their window
    /// than three scaled median absolute deviations.
    /// </summary>
    public static class DataUnifier
    {
        public static PointD[][] Unify(double[] times, double?[][] values, DataUnifierOptions options)
        {
            if (times == null) throw new ArgumentNullException("times");
            if (values == null) throw new ArgumentNullException("values");
            if (options == null) throw new ArgumentNullException("options");

            return values.Select(row => row == null ? null : UnifyRow(times, row, Math.Max(1, options.WindowSize))).ToArray();
        }

        private static PointD[] UnifyRow(double[] times, double?[] row, int windowSize)
        {
            var samples = new List<PointD>();
            for (int i = 0; i < times.Length && i < row.Length; i++)
            {
                if (row[i].HasValue && !double.IsNaN(row[i].Value) && !double.IsInfinity(row[i].Value))
                    samples.Add(new PointD(times[i], row[i].Value));
            }
            samples.Sort((a, b) => a.X.CompareTo(b.X));
            if (windowSize < 3 || samples.Count < windowSize)
                return samples.ToArray();

            var result = new List<PointD>(samples.Count);
            for (int i = 0; i < samples.Count; i++)
            {
                int start = Math.Max(0, Math.Min(i - windowSize / 2, samples.Count - windowSize));
                var window = samples.Skip(start).Take(windowSize).Select(p => p.Y).ToArray();
                double median = Median(window);
                double mad = 1.4826 * Median(window.Select(v => Math.Abs(v - median)).ToArray());
                if (mad == 0 || Math.Abs(samples[i].Y - median) <= 3 * mad)
                    result.Add(samples[i]);
            }
            return result.ToArray();
        }

        private static double Median(double[] values)
        {
            var sorted = values.OrderBy(v => v).ToArray();
            int n = sorted.Length;
            return n % 2 == 1 ? sorted[n / 2] : (sorted[n / 2 - 1] + sorted[n / 2]) / 2;
        }
    }
}
