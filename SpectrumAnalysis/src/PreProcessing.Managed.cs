using System;

namespace SpectrumAnalysis
{
    /// <summary>
    /// Statistics of the signal before any transform.
    /// </summary>
    public partial class PreProcessing
    {
        public static SignalInfo ComputeSignalInfo(double[] data)
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            double sumOfSquares = 0.0;
            foreach (var value in data)
            {
                min = Math.Min(min, value);
                max = Math.Max(max, value);
                sumOfSquares += value * value;
            }
            double peak = Math.Max(Math.Abs(min), Math.Abs(max));
            double rms = Math.Sqrt(sumOfSquares / data.Length);
            return new SignalInfo(min, max, peak, max - min, rms, peak / rms);
        }
    }
}
