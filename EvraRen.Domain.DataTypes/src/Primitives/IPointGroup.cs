/*
 * Point that also carries a read-only list of member points.
 */
using EvraRen.Domain.DataTypes.Geometry;
using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IPointGroup : IPoint
    {
        IReadOnlyList<DoublePoint> Points { get; }
    }
}
