namespace EvraRen.Domain.DataTypes.Vibrography
{
    using SpectrumAnalysis;
    using System;

    /// <summary>
    /// Represents results of octave band analysis.
    /// </summary>
    /// <seealso cref="EvraRen.Domain.DataTypes.Vibrography.SpectralResults" />
    public class OctaveAnalysisResults : SpectralResults
    {
        /**************************************************************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="OctaveAnalysisResults"/> class.
        /// </summary>
        /// <param name="manyResults">Setected spectral estimation results.</param>
        public OctaveAnalysisResults(PeriodogramElement[][] manyResults)
            : base(manyResults)
        {
            // Uses the frequency grid and result count checked by the base constructor, so
            // manyResults is known to be non-null and non-empty here.
            AmplitudeSequence = new Double[FrequencySequence.Length];

            foreach (var results in manyResults)
            {
                for (int i = 0; i < FrequencySequence.Length; i++)
                {
                    // Each result must be at least as long as the base frequency grid, the same
                    // assumption the base class makes.
                    AmplitudeSequence[i] += results[i].Amplitude;
                }
            }

            for (int i = 0; i < FrequencySequence.Length; i++)
            {
                AmplitudeSequence[i] /= manyResults.Length;
            }
        }

        /**************************************************************************/
        /// <summary>
        /// Gets the averaged amplitude sequence.
        /// </summary>
        public double[] AmplitudeSequence { get; private set; }
    }
}
