using EvraRen.Domain.DataTypes.Geometry;
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>An aggregated area with its grid of points and their triangulation.</summary>
    public interface IAggregatedPolygonsWithGrid : IAggregatedPolygons
    {
        DoublePoint[] GridPoints { get; }
        bool UserDefinedGridPoints { get; set; }
        /// <summary>
        /// Points, sector lengths and triangles have no setters and are replaced together through
        /// this one call.
        /// </summary>
        void SetGridPoints(DoublePoint[] gridPoints, int[] sectorLengths, Vec3I[] triangles);
        int[] SectorLengths { get; }
        Vec3I[] Triangles { get; }
        bool[] VectorVisibilityFlags { get; set; }
        bool HideGridPoints { get; set; }
        bool EditMesh { get; set; }
        bool SectorsIndependent { get; set; }
        bool FillHoles { get; set; }
        int GetGridDensity(int sectorIndex);
        void SetGridDensity(int sectorIndex, int value);
    }
}
