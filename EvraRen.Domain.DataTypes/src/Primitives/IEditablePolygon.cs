using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>A polygon whose vertices can be added, moved and removed.</summary>
    public interface IEditablePolygon
    {
        IReadOnlyList<DoublePoint> Vertices { get; }
        event EventHandler VerticesChanged;
        void AddVertex(DoublePoint location);
        void MoveVertex(int vertexIndex, DoublePoint newLocation);
        void RemoveVertex(int vertexIndex);
    }
}
