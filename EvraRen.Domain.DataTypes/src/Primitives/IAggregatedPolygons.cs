using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>An area made of included polygons, less the excluded ones.</summary>
    public interface IAggregatedPolygons
    {
        IReadOnlyList<PolygonComponent> IncludedPolygons { get; }
        List<PolygonComponent> ExcludedPolygons { get; }
        void AddIncludedPolygon(PolygonComponent includedPolygon);
        void RemoveIncludedPolygonAt(int index);
    }
}
