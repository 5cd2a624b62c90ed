/*
 * Valid-or-not item that exposes a single line geometry.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface ILine : IValidity
    {
        DoubleLine Line { get; }
    }
}
