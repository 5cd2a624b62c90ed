namespace SpectrumAnalysis
{
    /// <summary>
    /// One line of an amplitude spectrum: the amplitude and phase (radians) of the cosine
    /// Amplitude * cos(2 * PI * Frequency * t + Phase) found in the data.
    /// </summary>
    public struct FrequencySpectrumElement
    {
        public FrequencySpectrumElement(double frequency, double amplitude, double phase)
        {
            Frequency = frequency;
            Amplitude = amplitude;
            Phase = phase;
        }

        public double Frequency { get; }

        public double Amplitude { get; }

        public double Phase { get; }
    }

    /// <summary>
    /// The one-sided amplitude spectrum of one data sequence, from 0 Hz up to half the sampling
    /// rate.
    /// </summary>
    public class FrequencySpectrum
    {
        internal FrequencySpectrum(FrequencySpectrumElement[] elements, int windowSize, double frequencyStep)
        {
            Elements = elements;
            WindowSize = windowSize;
            FrequencyStep = frequencyStep;
        }

        public FrequencySpectrumElement[] Elements { get; }

        /// <summary>
        /// Samples per window; line k lies at k * FrequencyStep.
        /// </summary>
        internal int WindowSize { get; }

        internal double FrequencyStep { get; }
    }

    /// <summary>
    /// One line or band of a power spectrum.
    /// </summary>
    public struct PeriodogramElement
    {
        public PeriodogramElement(double frequency, double power, double energy, double amplitude)
        {
            Frequency = frequency;
            Power = power;
            Energy = energy;
            Amplitude = amplitude;
        }

        public double Frequency { get; }

        public double Power { get; }

        public double Energy { get; }

        public double Amplitude { get; }
    }

    /// <summary>
    /// A frequency band between two edges, named by its centre frequency.
    /// </summary>
    public struct OctaveBand
    {
        public OctaveBand(double lowerFrequency, double centerFrequency, double upperFrequency)
        {
            LowerFrequency = lowerFrequency;
            CenterFrequency = centerFrequency;
            UpperFrequency = upperFrequency;
        }

        public double LowerFrequency { get; }

        public double CenterFrequency { get; }

        public double UpperFrequency { get; }
    }

    /// <summary>
    /// Statistics of a signal in the time domain.
    /// </summary>
    public struct SignalInfo
    {
        public SignalInfo(double min, double max, double peak, double peakToPeak, double rms, double crestFactor)
        {
            Min = min;
            Max = max;
            Peak = peak;
            PeakToPeak = peakToPeak;
            Rms = rms;
            CrestFactor = crestFactor;
        }

        public double Min { get; }

        public double Max { get; }

        public double Peak { get; }

        public double PeakToPeak { get; }

        public double Rms { get; }

        public double CrestFactor { get; }
    }
}
