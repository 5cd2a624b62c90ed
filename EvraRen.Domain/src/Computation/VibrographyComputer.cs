/*
 * Computes frequency spectra of sampled signals with SpectrumAnalyzer, using the vibrography
 * settings from PresentationSettings. Each PerformFft call replaces _lastComputedData.
 * ComputeSpectralDensity and ComputeOctaveBandsSpectrum then derive their results from it, so one
 * of the PerformFft overloads must run first. The static helpers work without that state. They
 * summarize signals, build cosine waves from average, amplitude and phase, and resample
 * irregularly timed full-field series.
 */
using System;
using System.Linq;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.DomainTools;
using SharedCvTypes;
using SpectrumAnalysis;

namespace EvraRen.Domain.Computation
{
    public class VibrographyComputer
    {
        /// <summary>
        /// Settings are fetched once, when the instance is created.
        /// </summary>
        readonly PresentationSettings _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
        /// <summary>
        /// Spectra from the most recent PerformFft call, one per analysed sequence, which the
        /// post-processing methods read.
        /// </summary>
        FrequencySpectrum[] _lastComputedData;

        SpectrumAnalyzerSettings GetAnalyzerSettings(int dataLength, double timeStepMs)
        {
            // Each call starts from the Clone of the configured base settings and then applies the
            // data length and time step.
            var baseSpectralSettings = _presentationSettings.VibrographyParameters.BaseSettings.Clone();

            baseSpectralSettings.DataStart = 0;
            baseSpectralSettings.DataLength = dataLength;
            baseSpectralSettings.TimeStep = timeStepMs;
            // for Welch's method, we need an even window
            // in case of FFT it would override window size to match input data length
            if (baseSpectralSettings.Method != ComputationMethod.Welch)
                baseSpectralSettings.WindowSize = dataLength - dataLength % 2;

            return baseSpectralSettings;
        }

        public FftResults PerformFft(double[] data, double timeStepMs)
        {
            var spectralSettings = GetAnalyzerSettings(data.Length, timeStepMs);
            using (var analyzer = new SpectrumAnalyzer(spectralSettings))
            {
                // A single spectrum is stored as a one-element array so that the post-processing
                // methods treat both overloads alike.
                _lastComputedData = new[] {analyzer.Calculate(data)};
                return new FftResults(_lastComputedData[0],
                    analyzer.MinMeasuredFrequency, analyzer.MaxMeasuredFrequency, analyzer.MeasuredFrequenciesStep);
            }
        }

        /// <summary>
        /// Same as PerformFft, but ignoring empty (or null) references in data source, and only for them is output computed.
        /// </summary>
        public FftResults[] PerformFft(double[][] data, double timeStepMs)
        {
            var input = data.Where(a => a != null && a.Length > 0).ToArray();
            if (input.Length == 0)
                throw new ArgumentException("There are no valid data present among the input sequences!");

            // Analyzer settings come from the first valid sequence's length, and all sequences are
            // analysed with them.
            var spectralSettings = GetAnalyzerSettings(input[0].Length, timeStepMs);
            using (var analyzer = new SpectrumAnalyzer(spectralSettings))
            {
                _lastComputedData = analyzer.Calculate(input);
                // Results keep the indexes of the input, and outI walks the packed spectra. For
                // example, data [a, null, b] yields [result(a), null, result(b)].
                var results = new FftResults[data.Length];
                int outI = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i] != null && data[i].Length > 0)
                    {
                        results[i] = new FftResults(_lastComputedData[outI],
                            analyzer.MinMeasuredFrequency, analyzer.MaxMeasuredFrequency,
                            analyzer.MeasuredFrequenciesStep);
                        ++outI;
                    }
                    else
                    {
                        results[i] = null;
                    }
                }
                return results;
            }
        }

        public SpectralResults ComputeSpectralDensity()
        {
            if (_lastComputedData == null)
                throw new InvalidOperationException("FFT is not computed yet!");

            // One spectral density is produced per sequence analysed by the last FFT, in the same
            // order.
            return new SpectralResults(_lastComputedData.Select(PostProcessing.ComputeSpectralDensities).ToArray());
        }

        public SpectralResults ComputeOctaveBandsSpectrum()
        {
            if (_lastComputedData == null)
                throw new InvalidOperationException("FFT is not computed yet!");

            var parms = _presentationSettings.VibrographyParameters.OctaveAnalysisParameters;
            // Octave bands are rebuilt from the current settings on every call, so changes to the
            // settings apply without running the FFT again.
            var octaveBands = PostProcessing.ComputeOctaveBands(
                parms.FirstNominalCenter,
                parms.OctaveFraction,
                parms.MaxAllowedCenter
            );

            return new OctaveAnalysisResults(_lastComputedData.Select(item => PostProcessing.ComputeOctaveBandSpectrum(item, octaveBands)).ToArray());
        }

        public static SignalInfoResults ComputeSignalInfo(double[][] data)
        {
            // Null and empty sequences are dropped, so the results are not aligned with input
            // indexes: [a, null, b] gives two entries.
            return new SignalInfoResults(data.Where(item => item != null && item.Length > 0).Select(PreProcessing.ComputeSignalInfo).ToArray());
        }

        public static double[] ComputeWave(double[] times, double average, double amplitude, double phase, double frequency)
        {
            if (times == null) throw new ArgumentNullException("times");

            var results = new double[times.Length];
            for (int i = 0; i < times.Length; ++i)
                results[i] = average + amplitude * Math.Cos(phase * Math.PI + 2 * Math.PI * times[i] * frequency);
            return results;
        }

        /// <summary>
        /// Recovers waves from array of average, amplitude and phase using sinusoidal model Avg + Amp*cos(2*pi*f*t+phi)
        /// </summary>
        /// <param name="averages">Average values for individual waves.</param>
        /// <param name="amplitudes">Amplitudes for individual waves.</param>
        /// <param name="phases">Phases for individual waves.</param>
        /// <param name="frequency">Common frequency for all waves.</param>
        /// <param name="resolution">How many samples of the wave to compute.</param>
        public static double[][] ComputeWaves(double?[] averages, double?[] amplitudes, double?[] phases, double frequency, int resolution)
        {
            if (averages == null) throw new ArgumentNullException("averages");
            if (amplitudes == null) throw new ArgumentNullException("amplitudes");
            if (phases == null) throw new ArgumentNullException("phases");
            if (averages.Length != amplitudes.Length) throw new ArgumentException("Lengths of averages and amplitudes must match!");
            if (averages.Length != phases.Length) throw new ArgumentException("Lengths of averages and phases must match!");
            if (frequency <= 0) throw new ArgumentOutOfRangeException("frequency");

            var waves = new double[averages.Length][];
            double period = 1.0/frequency;
            // Samples span one period and leave out its end. With frequency 2 and resolution 4 the
            // period is 0.5, giving times 0, 0.125, 0.25 and 0.375. A negative resolution makes
            // Enumerable.Range throw.
            var timeSamples = Enumerable.Range(0, resolution).Select(item => (double)item / resolution * period).ToArray();

            for (int i = 0; i < waves.Length; ++i)
            {
                var avg = averages[i];
                var amp = amplitudes[i];
                var phi = phases[i];
                // A wave with any missing parameter becomes an empty array instead of being
                // removed, so output indexes still match input indexes.
                if (avg == null || amp == null || phi == null)
                {
                    waves[i] = new double[0];
                    continue;
                }

                // the wave is modeled as avg + amp*cos(2*pi*f*t + phi)
                waves[i] = ComputeWave(timeSamples, avg.Value, amp.Value, phi.Value, frequency);
            }

            return waves;
        }

        public static PointD[][] UnifyFullfieldData(double[] times, double?[][] values)
        {
            if (times == null) throw new ArgumentNullException("times");
            if (values == null) throw new ArgumentNullException("values");
            LegacyContract.Requires<ArgumentException>(values.Length != 0);
            LegacyContract.Requires<ArgumentNullException>(values[0] != null, "values[0]");

            // With fewer than two time stamps nothing is resampled, and the result holds one null
            // entry per value series.
            if (times.Length < 2)
                return new PointD[values.Length][];

            var options = new DataUnifierOptions();
            // The window size is capped at half the number of time stamps using integer division,
            // so 7 time stamps allow at most 3.
            options.WindowSize = Math.Min(options.WindowSize, times.Length/2);
            var unified = DataUnifier.Unify(times, values, options);

            // The unifier must return exactly one series for each input value series.
            LegacyContract.Assert(unified != null && unified.Length == values.Length);
            return unified;
        }
    }
}
