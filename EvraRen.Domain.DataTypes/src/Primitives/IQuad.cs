/*
 * Valid-or-not quadrilateral with a separately exposed center point.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IQuad : IValidity
    {
        DoubleQuad Quad { get; }

        DoublePoint Center { get; }
    }
}
