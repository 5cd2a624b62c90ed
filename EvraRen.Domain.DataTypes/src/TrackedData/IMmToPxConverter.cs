/*
 * Maps millimetre coordinates to pixels, either a single point or a vector anchored at a start
 * point.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    public interface IMmToPxConverter
    {
        DoublePoint ConvertMmToPx(DoublePoint pointMm);
        
        DoublePoint ConvertMmToPx(DoublePoint vectorMm, DoublePoint vectorStartMm);
    }
}
