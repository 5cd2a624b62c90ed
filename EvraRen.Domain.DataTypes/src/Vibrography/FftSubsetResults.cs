namespace EvraRen.Domain.DataTypes.Vibrography
{
    using EvraRen.Domain.DataTypes.GraphData;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents results of <c>FftSubset</c> analysis.
    /// </summary>
    public class FftSubsetResults
    {
        /**************************************************************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="FftSubsetResults"/> class.
        /// </summary>
        /// <param name="subsetResults">Results from subset analysis.</param>
        /// <param name="subsetInfo">Info about signal subset.</param>
        /// <param name="signalInfo">Information about input signal.</param>
        public FftSubsetResults(FftResults[] subsetResults, FftSubsetInfo[] subsetInfo, SignalInfoResults[] signalInfo)
        {
            // All three arrays are parallel per subset, so their lengths must match; the arrays
            // are stored without copying.
            if (subsetResults == null)
            {
                throw new ArgumentNullException("subsetResults");
            }
            if (subsetInfo == null)
            {
                throw new ArgumentNullException("subsetInfo");
            }
            if (signalInfo == null)
            {
                throw new ArgumentNullException("signalInfo");
            }
            if (subsetResults.Length != subsetInfo.Length)
            {
                throw new ArgumentException("subsetResults length and subsetInfo length must equal.");
            }
            if (subsetResults.Length != signalInfo.Length)
            {
                throw new ArgumentException("signalInfo length and subsetInfo length must equal.");
            }

            SubsetResults = subsetResults;
            SubsetInfo = subsetInfo;
            SubsetSignalInfo = signalInfo;
        }

        /**************************************************************************/
        /// <summary>
        /// Gets the results from subset analysis.
        /// </summary>
        public IReadOnlyList<FftResults> SubsetResults { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the info about signal subset.
        /// </summary>
        public IReadOnlyList<FftSubsetInfo> SubsetInfo { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the signal information.
        /// </summary>
        public IReadOnlyList<SignalInfoResults> SubsetSignalInfo { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Quantizes the <see cref="SubsetResults"/> using its own frequencies.
        /// </summary>
        /// <param name="binCount">Count of bins which will be used for quantization.</param>
        public FftSubsetResults QuantizeSubsetResults(int binCount)
        {
            // At least two bins are needed because the bin width is read as ranges[1] - ranges[0].
            if (binCount < 2)
            {
                throw new ArgumentException("binCount must be at least two bins.");
            }

            var newResults = new List<FftResults>();
            foreach (var result in SubsetResults)
            {
                newResults.Add(this.Quantize(result, binCount));
            }

            // Subset info and signal info are passed on unchanged, so only the spectra are
            // replaced by their binned form.
            return new FftSubsetResults(newResults.ToArray(), this.SubsetInfo.ToArray(), this.SubsetSignalInfo.ToArray());
        }

        /**************************************************************************/
        /// <summary>
        /// Quantizes the specified result.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="binCount">Count of bins.</param>
        private FftResults Quantize(FftResults result, int binCount)
        {
            // Bins span the min and max frequency across all subsets, so every subset is quantized
            // onto the same grid.
            var ranges = this.GetFreqBinRanges(binCount);
            var freq = new double[binCount];
            var ampl = new double[binCount];
            var phase = new double[binCount];
            var count = new int[binCount];

            for (var i = 0; i < result.FrequencySequence.Length; i++)
            {
                int index = 0;
                // ranges holds upper bin edges; a frequency lands in the first bin whose edge it
                // does not exceed, and anything above the last edge falls into the last bin.
                while (index < binCount - 1 && result.FrequencySequence[i] > ranges[index])
                {
                    index++;
                }

                ampl[index] += result.AmplitudeSequence[i];
                // Phase is averaged arithmetically here, unlike the vector averaging in
                // FftResults, so bins containing values across the wrap point can average toward
                // 0.
                phase[index] += result.PhaseSequence[i];
                count[index]++;
            }
            // Bin centre is its upper edge minus half a width; e.g. min 0, max 100, 4 bins give
            // edges 25, 50, 75, 100 and centres 12.5, 37.5, 62.5, 87.5.
            double step = ranges[1] - ranges[0];
            for (int i = 0; i < binCount; i++)
            {
                freq[i] = ranges[i] - step / 2;
                // A bin with no samples keeps zero amplitude and phase.
                if (count[i] > 0)
                {
                    ampl[i] = ampl[i] / count[i];
                    phase[i] = phase[i] / count[i];
                }
            }

            return new FftResults(freq, ampl, phase, freq.Min(), freq.Max(), step);
        }

        /**************************************************************************/
        /// <summary>
        /// Gets the frequency bin ranges.
        /// </summary>
        /// <param name="binCount">Count of bins.</param>
        private double[] GetFreqBinRanges(int binCount)
        {
            var ranges = new List<double>();

            double max = SubsetResults.Select(item => item.FrequencyMax).Max();
            double min = SubsetResults.Select(item => item.FrequencyMin).Min();
            // If every subset has equal min and max, step is 0 and all edges collapse onto min.
            double step = (max - min) / (binCount);

            for (int i = 1; i <= binCount; i++)
            {
                ranges.Add(step * i + min);
            }

            return ranges.ToArray();
        }

        /**************************************************************************/
        /// <summary>
        /// Extracts the CSV headers.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <returns>IEnumerable of strings with headers.</returns>
        public static IEnumerable<string> ExtractCsvHeaders(GraphPhysicalUnit unit)
        {
            // The header order must match ExtractCsvValues: subset info columns first, then the
            // frequency, amplitude and phase columns.
            return FftSubsetInfo.ExtractCsvHeadersStatic().Concat(FftResults.ExtractCsvHeaders(unit));
        }

        /**************************************************************************/
        /// <summary>
        /// Extracts the CSV values of specified subset index of results.
        /// </summary>
        /// <param name="subsetIndex">Index of the subset in the <see cref="SubsetResults"/>.</param>
        public IEnumerable<string> ExtractCsvValues(int subsetIndex)
        {
            if (subsetIndex < 0 || subsetIndex >= this.SubsetResults.Count)
            {
                throw new IndexOutOfRangeException("subsetIndex must be in the SubsetResults range.");
            }

            // Each subset contributes one CSV row, taken at its strongest spectral line.
            var resultsCsv = SubsetResults[subsetIndex].ExtractCsvValuesAtMaxAmplitude();
            return SubsetInfo[subsetIndex].ExtractCsvValues().Concat(resultsCsv);
        }
    }
}
