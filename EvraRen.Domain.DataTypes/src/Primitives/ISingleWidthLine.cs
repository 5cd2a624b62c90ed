/*
 * One settable width line, its anchor point and a width-tracked flag.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface ISingleWidthLine
    {
        DoublePoint WidthAnchorPoint { get; }

        DoubleLine WidthLine { get; set; }

        bool IsWidthTracked { get; }
    }
}
