/*
 * Valid-or-not item that exposes one position as a double point.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IPoint : IValidity
    {
        DoublePoint Position { get; }
    }
}
