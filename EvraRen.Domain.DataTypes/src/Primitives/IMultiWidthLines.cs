/*
 * Set of width lines with one selected by id, plus anchor points and a flag enabling them.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IMultiWidthLines
    {
        DoubleLine[] WidthLines { get; }
        int SelectedWidthLineId { get; }

        DoublePoint[] AnchorPoints { get; }
        bool AnchorPointsEnabled { get; }
    }
}
