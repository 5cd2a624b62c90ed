/*
 * Gives deformed grids the triangle lists that connect their points, based on a reference grid.
 * When the reference grid has FillHoles set, each deformed grid is triangulated again. Only points
 * that are valid in that grid take part, placed at their reference positions and limited by the
 * reference's included and excluded polygons. Otherwise every deformed grid receives the reference
 * grid's Triangles value. The extension methods pull the grid area and the PIV field out of
 * tracked data, and handle each one only when the reference has it. The real data's area comes
 * first, followed by each image data's area.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using SharedCvTypes;

namespace EvraRen.Domain.Computation
{
    public class AreaTriangulator : IAreaTriangulator
    {
        /// <summary>
        /// Updates triangles for <paramref name="defAreas">image grids</paramref>, which is based on given <paramref name="refArea">reference grid</paramref>.
        /// </summary>
        /// <param name="refArea">Reference grid which serves as base for update.</param>
        /// <param name="defAreas">Image grids which should be updated.</param>
        public void UpdateTrianglesInDeformedAreas(IAggregatedPolygonsWithGrid refArea, IEnumerable<IGridData> defAreas)
        {
            // With FillHoles each deformed area gets its own triangulation, so points that are
            // invalid in that area leave holes instead of being bridged by reference triangles.
            if (refArea.FillHoles)
            {
                // Null entries are passed through and ignored by the null check at the start of
                // UpdateTrianglesInComputeArea.
                foreach (IGridData defArea in defAreas)
                    UpdateTrianglesInComputeArea(refArea, defArea);
            }
            else
            {
                var triangles = refArea.Triangles;
                // A null reference triangle set is reported through Trace.Assert before it is
                // handed to the deformed areas.
                Trace.Assert(triangles != null);

                // Null deformed areas, for example missing real or image data, are skipped, so the
                // output has no entry for them.
                foreach (var defArea in defAreas)
                    if (defArea != null)
                        defArea.Triangles = triangles;
            }
        }

        /// <summary>
        /// Updates triangles of a given deformed grid on image tracking.
        /// </summary>
        /// <param name="computedGrid">Grid whose triangles will be updated.</param>
        public void UpdateTrianglesInComputeArea(IAggregatedPolygonsWithGrid refGrid, IGridData computedGrid)
        {
            // computedGrid is null when no cameras were calibrated and image tracking results were thus not computed
            if (computedGrid == null)
            {
                return;
            }

            // Polygons with fewer than three vertices enclose no area and are dropped before
            // triangulation.
            var includedPolygonPoints = refGrid.IncludedPolygons.Where(item => item.Vertices.Count >= 3)
                .Select(item => item.Vertices
                    .ToArrayOfPoint())
                .ToArray();
            var excludedPolygonPoints = refGrid.ExcludedPolygons.Where(item => item.Vertices.Count >= 3)
                .Select(item => item.Vertices
                    .ToArrayOfPoint())
                .ToArray();

            // points holds only the valid points, packed together, and originalIndexes maps each
            // packed index back to its grid index. For example, with five grid points where 1 and
            // 3 are invalid, the points come from 0, 2 and 4, and originalIndexes is [0, 2, 4].
            var points = new List<Point>();
            var originalIndexes = new List<int>();
            // Validity comes from the computed grid but positions come from the reference grid at
            // the same index, so the reference grid needs at least as many points as the computed
            // grid.
            for (int i = 0; i < computedGrid.GridPoints.Length; ++i)
            {
                if (computedGrid.GridPoints[i].IsValid)
                {
                    points.Add(refGrid.GridPoints[i].ToPoint());
                    originalIndexes.Add(i);
                }
            }
            // The triangulation result is disposed as soon as its triangles have been copied out.
            using (var triangulation = TriangulationComputer.Triangulate(points.ToArray(), includedPolygonPoints, excludedPolygonPoints))
            {
                // Packed triangle indices are mapped back to grid indices, so with the mapping [0,
                // 2, 4] a triangle (0, 1, 2) becomes (0, 2, 4), which matches the full GridPoints
                // array.
                var indexedTriangles =
                    triangulation.GetTriangles()
                                 .Select(t => new Vec3I(originalIndexes[t.A], originalIndexes[t.B], originalIndexes[t.C]))
                                 .ToArray();
                computedGrid.Triangles = indexedTriangles;
            }
        }
    }

    public static class AreaTriangulatorExtensions
    {
        public static void UpdateTrianglesInComputedAreas(this IAreaTriangulator areaTriangulator,
            ReferenceTrackedData referenceTrackedData, RealTrackedData realTrackedData, ICollection<ImageTrackedData> imageTrackedDatas)
        {
            // The grid area and the PIV field are handled independently, and either one is skipped
            // when the reference tracked data has none.
            var referenceGridData = referenceTrackedData.GetGridArea();
            if (referenceGridData != null)
            {
                // A missing real tracked data object yields a null entry, which the deformed-area
                // update skips.
                var realGridData = realTrackedData?.GetGridArea();
                // imageTrackedDatas must not be null, although its elements may be null; the
                // Select runs lazily while the areas are enumerated.
                var imageGridDatas = imageTrackedDatas.Select(a => a?.GetGridArea());
                areaTriangulator.UpdateTrianglesInDeformedAreas(referenceGridData, new[] { realGridData }.Concat(imageGridDatas));
            }

            var referencePolesData = referenceTrackedData.GetPivField();
            if (referencePolesData != null)
            {
                var realPolesData = realTrackedData?.GetPivField();
                var imagePolesDatas = imageTrackedDatas.Select(a => a?.GetPivField());
                areaTriangulator.UpdateTrianglesInDeformedAreas(referencePolesData, new[] { realPolesData }.Concat(imagePolesDatas));
            }
        }

        /// <summary>
        /// Same as UpdateTrianglesInComputedAreas, but only the real tracked data is updated and
        /// image tracked data is left alone.
        /// </summary>
        public static void UpdateTrianglesInPostProcessedAreas(this IAreaTriangulator areaTriangulator,
            ReferenceTrackedData referenceTrackedData, RealTrackedData realTrackedData)
        {
            var referenceGridData = referenceTrackedData.GetGridArea();
            if (referenceGridData != null)
            {
                var realGridData = realTrackedData?.GetGridArea();
                areaTriangulator.UpdateTrianglesInDeformedAreas(referenceGridData, new[] {realGridData});
            }

            var referencePolesData = referenceTrackedData.GetPivField();
            if (referencePolesData != null)
            {
                var realPolesData = realTrackedData?.GetPivField();
                areaTriangulator.UpdateTrianglesInDeformedAreas(referencePolesData, new[] {realPolesData});
            }
        }
    }
}
