namespace EvraRen.Domain.DataTypes.Vibrography
{
    using SpectrumAnalysis;
    using System;
    using System.Linq;

    /// <summary>
    /// Represents a base class for spectral analysis results.
    /// </summary>
    public class SpectralResults
    {
        /**************************************************************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="SpectralResults"/> class.
        /// </summary>
        /// <param name="manyResults">Setected spectral estimation results.</param>
        public SpectralResults(PeriodogramElement[][] manyResults)
        {
            if (manyResults == null || manyResults.Length == 0)
            {
                throw new ArgumentException("manyResults is null or empty!");
            }

            // The first result fixes the frequency grid; every other result must have at least as
            // many elements or indexing throws.
            FrequencySequence = manyResults[0].Select(item => item.Frequency).ToArray();
            PowerSequence = new double[FrequencySequence.Length];
            EnergySequence = new double[FrequencySequence.Length];

            foreach (var results in manyResults)
            {
                for (int i = 0; i < FrequencySequence.Length; i++)
                {
                    PowerSequence[i] += results[i].Power;
                    EnergySequence[i] += results[i].Energy;
                }
            }

            for (int i = 0; i < FrequencySequence.Length; i++)
            {
                // Power and energy are plain arithmetic means over all results, each weighted
                // equally.
                PowerSequence[i] /= manyResults.Length;
                EnergySequence[i] /= manyResults.Length;
            }
        }

        /**************************************************************************/
        /// <summary>
        /// Gets frequency sequence.
        /// </summary>
        public double[] FrequencySequence { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets power sequence.
        /// </summary>
        public double[] PowerSequence { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets energy sequence.
        /// </summary>
        public double[] EnergySequence { get; private set; }
    }
}
