namespace EvraRen.Domain.DataTypes.Vibrography
{
    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.DataTypes.GraphData;
    using EvraRen.Utilities;
    using SpectrumAnalysis;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents results of fast fourier transform analysis.
    /// </summary>
    public class FftResults
    {
        /**************************************************************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="FftResults"/> class.
        /// </summary>
        /// <param name="nativeResults">Results from the native library.</param>
        /// <param name="freqMin">Minimal frequency.</param>
        /// <param name="freqMax">Maximal frequency.</param>
        /// <param name="freqStep">Frequency step.</param>
        public FftResults(FrequencySpectrum nativeResults, double freqMin, double freqMax, double freqStep)
        {
            // The three sequences are parallel arrays: index i of frequency, amplitude and phase
            // describe the same spectral line, and every consumer indexes them together.
            FrequencySequence = nativeResults.Elements.Select(item => item.Frequency).ToArray();
            AmplitudeSequence = nativeResults.Elements.Select(item => item.Amplitude).ToArray();
            // Phase is stored in units of PI, wrapped to [-1, 1], so 3*PI/2 radians is stored as
            // -0.5; the CSV header "Phase [rad/PI]" relies on this scaling.
            PhaseSequence = nativeResults.Elements.Select(item => SaturatePhase(item.Phase)).ToArray();
            FrequencyMin = freqMin;
            FrequencyMax = freqMax;
            FrequencyStep = freqStep;
        }

        /**************************************************************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="FftResults"/> class.
        /// </summary>
        /// <param name="freqSequece">The sequece of frequencies.</param>
        /// <param name="amplSequence">The sequece of amplitudes.</param>
        /// <param name="phaseSequence">The sequece of phase.</param>
        /// <param name="freqMin">Minimal frequency.</param>
        /// <param name="freqMax">Maximal frequency.</param>
        /// <param name="freqStep">Frequency step.</param>
        public FftResults(double[] freqSequece, double[] amplSequence, double[] phaseSequence, double freqMin, double freqMax, double freqStep)
        {
            // The arrays are stored as given, not copied, and their lengths are not checked; they
            // must be equal-length and phase must already be in PI units.
            FrequencySequence = freqSequece;
            AmplitudeSequence = amplSequence;
            PhaseSequence = phaseSequence;
            FrequencyMin = freqMin;
            FrequencyMax = freqMax;
            FrequencyStep = freqStep;
        }

        /**************************************************************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="FftResults"/> class.
        /// </summary>
        /// <param name="manyResults">Results from sequence analysis.</param>
        /// <param name="zeroValueIndex">
        /// Index of array from <paramref name="manyResults"/> which phase should be treated as zero value.
        /// </param>
        public FftResults(FftResults[] manyResults, int zeroValueIndex = -1)
        {
            // A null array, or one holding only null or empty results, yields an empty instance
            // whose frequency min, max and step stay 0.
            if (manyResults == null || manyResults.All(IsNullOrEmpty))
            {
                this.FrequencySequence = new double[] { };
                this.AmplitudeSequence = new double[] { };
                this.PhaseSequence = new double[] { };
                return;
            }

            /* Use first valid sample for retrieving of basic number series */
            var src = manyResults.First(item => !IsNullOrEmpty(item));
            // Every non-empty result is assumed to share this frequency grid; a shorter amplitude
            // or phase array throws IndexOutOfRangeException in the loop below.
            FrequencySequence = src.FrequencySequence;
            AmplitudeSequence = new double[FrequencySequence.Length];
            PhaseSequence = new double[FrequencySequence.Length];

            // Phases are averaged as unit vectors rather than as numbers, so values near the wrap
            // point do not cancel: 0.9 and -0.9 (in PI units) average to about 1, not 0.
            var phases = PhaseSequence.Select(item => new DoublePoint(0, 0)).ToArray();

            int validCount = 0;
            foreach (var results in manyResults)
            {
                if (IsNullOrEmpty(results))
                {
                    continue;
                }

                for (int i = 0; i < FrequencySequence.Length; i++)
                {
                    /* Add amplitude itself */
                    AmplitudeSequence[i] += results.AmplitudeSequence[i];

                    /* Add difference vector to the argument value */
                    var phase = results.PhaseSequence[i];
                    // Stored phase is in PI units, so it is scaled back to radians before taking
                    // cos and sin.
                    phases[i] += new DoublePoint(Math.Cos(phase * Math.PI), Math.Sin(phase * Math.PI));
                }

                // validCount is at least 1 here because the early return guarantees a non-empty
                // result exists, so the division below never divides by zero.
                validCount++;
            }

            for (var i = 0; i < FrequencySequence.Length; i++)
            {
                /* Average amplitude value */
                AmplitudeSequence[i] /= validCount;

                /* Compute difference between current and zero point */
                double phase = Math.Abs(phases[i].X) > double.Epsilon ? Math.Atan2(phases[i].Y, phases[i].X) : 0;
                // The reference phase is taken from the raw, unaveraged entry at zeroValueIndex;
                // that entry must be non-null and on the same grid or this throws.
                if (zeroValueIndex != -1)
                {
                    var zeroPhase = manyResults[zeroValueIndex].PhaseSequence[i];
                    // The reference is converted from PI units to radians so the subtraction is in
                    // the same unit as the Atan2 result.
                    phase -= zeroPhase * Math.PI;
                }

                // SaturatePhase divides by PI, returning the result to [-1, 1] PI units; e.g.
                // 1.2*PI - (-0.9*PI) = 2.1*PI becomes 0.1.
                PhaseSequence[i] = SaturatePhase(phase);
            }
            FrequencyMin = src.FrequencyMin;
            FrequencyMax = src.FrequencyMax;
            FrequencyStep = src.FrequencyStep;
        }

        /**************************************************************************/
        /// <summary>
        /// Gets the sequence of frequency.
        /// </summary>
        public double[] FrequencySequence { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the sequence of amplitude.
        /// </summary>
        public double[] AmplitudeSequence { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the sequence of phase.
        /// </summary>
        public double[] PhaseSequence { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the minimal frequency.
        /// </summary>
        public double FrequencyMin { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the maximal frequency.
        /// </summary>
        public double FrequencyMax { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the frequency step.
        /// </summary>
        public double FrequencyStep { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        public bool IsEmpty { get { return FrequencySequence.Length == 0; } }

        /**************************************************************************/
        /// <summary>
        /// Determines whether the specified results is null or empty.
        /// </summary>
        /// <param name="results">Results to determine.</param>
        public static bool IsNullOrEmpty(FftResults results)
        {
            return results == null || results.IsEmpty;
        }

        /**************************************************************************/
        /// <summary>
        /// Saturate the specified phase value to [-1, 1] constant range.
        /// </summary>
        /// <param name="phase">The phase value.</param>
        private static double SaturatePhase(double phase)
        {
            // Converts radians to PI units first; the loops then shift by whole turns (2 in these
            // units) until the value lies in [-1, 1].
            phase /= Math.PI;
            // NaN fails both comparisons and passes through unchanged; infinities would never
            // leave the loops.
            while (phase > 1.0)
            {
                phase -= 2.0;
            }
            while (phase < -1.0)
            {
                phase += 2.0;
            }
            return phase;
        }

        /**************************************************************************/
        /// <summary>
        /// Extracts the headers of CSV.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <returns>IEnumerable of strings with headers.</returns>
        public static IEnumerable<string> ExtractCsvHeaders(GraphPhysicalUnit unit)
        {
            var descr = unit.GetDescription();

            return new[]
                       {
                           "Frequency [Hz]",
                           "Amplitude " + descr,
                           "Phase [rad/PI]",
                       };
        }

        /**************************************************************************/
        /// <summary>
        /// Extracts the csv values at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public IEnumerable<string> ExtractCsvValuesAtIndex(int index)
        {
            return new[]
                       {
                           this.FrequencySequence[index].ToStringWithPoint(),
                           this.AmplitudeSequence[index].ToStringWithPoint(),
                           this.PhaseSequence[index].ToStringWithPoint(),
                       };
        }

        /**************************************************************************/
        /// <summary>
        /// Extracts the csv values at the maximal amplitude.
        /// </summary>
        public IEnumerable<string> ExtractCsvValuesAtMaxAmplitude()
        {
            // Starting at double.MinValue lets any finite amplitude win; ties keep the first index
            // because the comparison is strict.
            double maxAmpl = double.MinValue;
            int maxIndex = -1;

            for (int i = 0; i < AmplitudeSequence.Length; i++)
            {
                if (AmplitudeSequence[i] > maxAmpl)
                {
                    maxAmpl = AmplitudeSequence[i];
                    maxIndex = i;
                }
            }

            // An empty sequence gives three null entries so the row still matches the three
            // headers in width.
            return maxIndex != -1 ? this.ExtractCsvValuesAtIndex(maxIndex) : new string[3];
        }
    }
}
