using System;

namespace SpectrumAnalysis
{
    /// <summary>
    /// How the spectrum is estimated from the data.
    /// </summary>
    public enum ComputationMethod
    {
        /// <summary>
        /// One window of WindowSize samples from DataStart.
        /// </summary>
        SingleSpectrum = 0,
        /// <summary>
        /// Welch's method: windows of WindowSize samples, DataStep samples apart, averaged.
        /// </summary>
        Welch
    }

    /// <summary>
    /// The window function applied to each window of data before the transform.
    /// </summary>
    public enum WindowFunctionType
    {
        RectangularWindow = 0,
        HannWindow,
        HammingWindow,
        TukeyWindow,
        BlackmanWindow,
        FlatTopWindow
    }

    /// <summary>
    /// What part of the data the analyzer reads, how it splits it into windows and how far apart
    /// the samples are.
    /// </summary>
    public class SpectrumAnalyzerSettings : IDisposable
    {
        public SpectrumAnalyzerSettings()
        {
            Method = ComputationMethod.SingleSpectrum;
            WindowType = WindowFunctionType.RectangularWindow;
            WindowSize = 256;
            DataStep = 128;
            TimeStep = 1.0;
        }

        public ComputationMethod Method { get; set; }

        public WindowFunctionType WindowType { get; set; }

        /// <summary>
        /// Index of the first sample analysed.
        /// </summary>
        public int DataStart { get; set; }

        /// <summary>
        /// Number of samples analysed from DataStart on.
        /// </summary>
        public int DataLength { get; set; }

        /// <summary>
        /// Samples between the starts of two windows in Welch's method.
        /// </summary>
        public int DataStep { get; set; }

        /// <summary>
        /// Samples in one window; the spectrum has WindowSize / 2 + 1 lines.
        /// </summary>
        public int WindowSize { get; set; }

        /// <summary>
        /// Time between two samples, in milliseconds.
        /// </summary>
        public double TimeStep { get; set; }

        public SpectrumAnalyzerSettings Clone()
        {
            return (SpectrumAnalyzerSettings)MemberwiseClone();
        }

        /// <summary>
        /// Settings are equal when all their values are, so that settings holding them (005's
        /// vibrography parameters) compare by value.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SpectrumAnalyzerSettings;
            return other != null && other.Method == Method && other.WindowType == WindowType &&
                   other.DataStart == DataStart && other.DataLength == DataLength && other.DataStep == DataStep &&
                   other.WindowSize == WindowSize && other.TimeStep.Equals(TimeStep);
        }

        public override int GetHashCode()
        {
            return (((int)Method * 397 ^ (int)WindowType) * 397 ^ WindowSize) * 397 ^ DataStep;
        }

        /// <summary>
        /// The settings hold no unmanaged memory, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
