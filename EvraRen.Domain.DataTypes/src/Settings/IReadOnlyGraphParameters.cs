/*
 * Read-only graph settings: history size, point counts, line thickness, scale decimals and format,
 * series type, markers, axis adjustment, and a Poisson ratio min-max range.
 */
namespace EvraRen.Domain.DataTypes.Settings
{
    public interface IReadOnlyGraphParameters
    {
        int HistorySize { get; }
        int HighQualityPointCount { get; }
        int LineThickness { get; }
        int NumberOfDecimalPlacesInScale { get; }
        SeriesType SeriesType { get; }
        bool ShowMarkers { get; }
        bool AdjustAxisRanges { get; }
        bool UseSuperExponentialFormat { get; }
        bool UseExactNumberOfDecimalPlacesInScale { get; }
        double PoissonRatioMin { get; }
        double PoissonRatioMax { get; }
    }
}
