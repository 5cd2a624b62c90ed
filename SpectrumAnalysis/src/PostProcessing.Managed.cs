using System;
using System.Collections.Generic;

namespace SpectrumAnalysis
{
    /// <summary>
    /// Power spectra computed from an amplitude spectrum.
    /// </summary>
    public partial class PostProcessing
    {
        /// <summary>
        /// Octave bands use the base-ten ratio 10^(3/10), so nominal centres such as 10 Hz, 1 kHz
        /// and 20 kHz are exact centres.
        /// </summary>
        private const double OctaveRatio = 1.9952623149688795;

        private const double ReferenceFrequency = 1000.0;

        /// <summary>
        /// Power spectral density (unit^2 / Hz) and energy spectral density (unit^2 s / Hz) of each
        /// line, with its amplitude.
        /// </summary>
        public static PeriodogramElement[] ComputeSpectralDensities(FrequencySpectrum spectrum)
        {
            var elements = spectrum.Elements;
            var result = new PeriodogramElement[elements.Length];
            double step = spectrum.FrequencyStep;
            for (int k = 0; k < elements.Length; k++)
            {
                double density = LinePower(spectrum, k) / step;
                // The energy over the window's duration, which is 1 / step seconds.
                result[k] = new PeriodogramElement(elements[k].Frequency, density, density / step, elements[k].Amplitude);
            }
            return result;
        }

        /// <summary>
        /// The 1/octaveFraction octave bands whose centres lie from the first nominal centre up to
        /// the highest allowed one, each rounded to the nearest exact centre.
        /// </summary>
        public static OctaveBand[] ComputeOctaveBands(double firstNominalCenter, int octaveFraction, double maxAllowedCenter)
        {
            // For an even fraction the exact centres lie half a band off the reference frequency.
            double offset = octaveFraction % 2 == 0 ? 0.5 : 0.0;
            int first = (int)Math.Round(BandIndex(firstNominalCenter, octaveFraction) - offset);
            int last = (int)Math.Round(BandIndex(maxAllowedCenter, octaveFraction) - offset);
            var bands = new List<OctaveBand>();
            for (int x = first; x <= last; x++)
            {
                double center = ReferenceFrequency * Math.Pow(OctaveRatio, (x + offset) / octaveFraction);
                double halfBand = Math.Pow(OctaveRatio, 0.5 / octaveFraction);
                bands.Add(new OctaveBand(center / halfBand, center, center * halfBand));
            }
            return bands.ToArray();
        }

        /// <summary>
        /// The power (unit^2) and energy (unit^2 s) in each band, and the amplitude of the cosine
        /// carrying that power.
        /// </summary>
        public static PeriodogramElement[] ComputeOctaveBandSpectrum(FrequencySpectrum spectrum, OctaveBand[] bands)
        {
            var elements = spectrum.Elements;
            var result = new PeriodogramElement[bands.Length];
            for (int b = 0; b < bands.Length; b++)
            {
                double power = 0.0;
                for (int k = 0; k < elements.Length; k++)
                {
                    if (elements[k].Frequency >= bands[b].LowerFrequency && elements[k].Frequency < bands[b].UpperFrequency)
                    {
                        power += LinePower(spectrum, k);
                    }
                }
                result[b] = new PeriodogramElement(bands[b].CenterFrequency, power, power / spectrum.FrequencyStep, Math.Sqrt(2.0 * power));
            }
            return result;
        }

        private static double BandIndex(double frequency, int octaveFraction)
        {
            return octaveFraction * Math.Log(frequency / ReferenceFrequency) / Math.Log(OctaveRatio);
        }

        /// <summary>
        /// The mean square of line k: A^2 / 2 for a cosine, A^2 at 0 Hz and at half the sampling
        /// rate, where the line holds no second half.
        /// </summary>
        private static double LinePower(FrequencySpectrum spectrum, int k)
        {
            double amplitude = spectrum.Elements[k].Amplitude;
            bool single = k == 0 || 2 * k == spectrum.WindowSize;
            return single ? amplitude * amplitude : amplitude * amplitude / 2.0;
        }
    }
}
