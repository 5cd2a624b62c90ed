/*
 * Read-mostly view of a grid's display state: points, sector lengths, range tables, visibility
 * options, selected points and paths, triangles and per-vector visibility flags. Only
 * DisplayedDataType, SelectedPaths and the inherited HideVectors can be set through it.
 */
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IGridInfo : IVectorInfo
    {
        string Name { get; }

        DoublePoint[] GridPoints { get; }

        int[] SectorLengths { get; }

        TableOfRangeTypes SelectedRangeTypes { get; }

        TableOfRanges GlobalRanges { get; }

        TableOfRanges CustomRanges { get; }

        bool HideGridPoints { get; }

        bool SectorsIndependent { get; }

        bool FillHoles { get; }

        /// <summary>
        /// A sorted set, so selected ids come back in ascending order with no duplicates.
        /// </summary>
        SortedSet<int> SelectedGridPointIds { get; }

        GraphDataValueType DisplayedDataType { get; set; }

        string DisplayedDataDescription { get; }

        ISelectedPath[] SelectedPaths { get; set; }

        Vec3I[] Triangles { get; }

        bool[] VectorVisibilityFlags { get; }
    }
}
