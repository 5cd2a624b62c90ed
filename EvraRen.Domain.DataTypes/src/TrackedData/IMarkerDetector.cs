/*
 * Finds marker positions, returning suggested names through an out array and using a
 * pixel-to-millimetre converter.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    public interface IMarkerDetector
    {
        DoublePoint[] Detect(out string[] suggestedNames, IPxToMmPointConverter converter);
    }
}
