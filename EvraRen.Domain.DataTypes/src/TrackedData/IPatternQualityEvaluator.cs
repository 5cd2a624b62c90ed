/*
 * Rates marker template quality at one position, with width-marker and stereo flags, or at several
 * positions together.
 */
using static DigitalImageCorrelation.PatternAnalyzer;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    public interface IPatternQualityEvaluator
    {
        Quality EvaluateMarkerTemplate(DoublePoint position, bool isWidthMarker, bool isInStereo);
        Quality EvaluateMarkerTemplate(DoublePoint[] positions, bool areInStereo);
    }
}
