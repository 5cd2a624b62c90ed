namespace SpectrumAnalysis_native
{
    /// <summary>
    /// The analyzer's unmanaged state: the frequency grid its settings fix.
    /// </summary>
    internal struct SpectrumAnalyzer
    {
        internal double MinFrequency;
        internal double MaxFrequency;
        internal double FrequencyStep;
    }
}

namespace SpectrumAnalysis
{
    /// <summary>
    /// Reads the frequency grid from the analyzer's unmanaged state.
    /// </summary>
    internal static unsafe class NativeSpectrumAnalyzer
    {
        internal static double GetMinMeasuredFrequency(SpectrumAnalysis_native.SpectrumAnalyzer* analyzer)
        {
            return analyzer->MinFrequency;
        }

        internal static double GetMaxMeasuredFrequency(SpectrumAnalysis_native.SpectrumAnalyzer* analyzer)
        {
            return analyzer->MaxFrequency;
        }

        internal static double GetMeasuredFrequenciesStep(SpectrumAnalysis_native.SpectrumAnalyzer* analyzer)
        {
            return analyzer->FrequencyStep;
        }
    }
}
