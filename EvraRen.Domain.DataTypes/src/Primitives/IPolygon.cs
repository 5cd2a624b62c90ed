/*
 * Shape described only by a read-only, indexed list of vertex points.
 */
using EvraRen.Domain.DataTypes.Geometry;
using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IPolygon
    {
        IReadOnlyList<DoublePoint> Vertices { get; }
    }
}
