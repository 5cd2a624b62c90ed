namespace EvraRen.Domain.DataTypes.Vibrography
{
    using SpectrumAnalysis;
    using System;

    /// <summary>
    /// Represents results of signal info analysis.
    /// </summary>
    public class SignalInfoResults
    {
        /**************************************************************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalInfoResults"/> class.
        /// </summary>
        /// <param name="manyResults">Results from the native library.</param>
        public SignalInfoResults(SignalInfo[] manyResults)
        {
            // Rejecting empty input keeps the divisions below from producing NaN.
            if (manyResults == null || manyResults.Length == 0)
            {
                throw new ArgumentException("manyResults is null or empty!");
            }

            foreach (var result in manyResults)
            {
                // Each statistic is the arithmetic mean across runs; crest factor is averaged
                // directly rather than recomputed from the averaged peak and RMS.
                this.Minimum += result.Min;
                this.Maximum += result.Max;
                this.Peak += result.Peak;
                this.PeakToPeak += result.PeakToPeak;
                this.RootMeanSquare += result.Rms;
                this.CrestFactor += result.CrestFactor;
            }

            // Averaging Minimum and Maximum gives mean extremes, not the overall extremes of all
            // runs; e.g. minima -2 and -4 give -3, not -4.
            Minimum /= manyResults.Length;
            Maximum /= manyResults.Length;
            Peak /= manyResults.Length;
            PeakToPeak /= manyResults.Length;
            RootMeanSquare /= manyResults.Length;
            CrestFactor /= manyResults.Length;
        }

        /**************************************************************************/
        /// <summary>
        /// Gets the minimum value of signal.
        /// </summary>
        public double Minimum { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the maximum value of signal.
        /// </summary>
        public double Maximum { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the peak value of signal.
        /// </summary>
        public double Peak { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the peak-to-peak value of signal.
        /// </summary>
        public double PeakToPeak { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the root mean square value of signal.
        /// </summary>
        public double RootMeanSquare { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the crest factor of signal.
        /// </summary>
        public double CrestFactor { get; private set; }
    }
}
