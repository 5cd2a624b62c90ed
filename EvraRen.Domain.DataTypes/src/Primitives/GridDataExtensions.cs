/*
 * Evaluates selections against a grid: a selected point is a weighted sum of grid points or of
 * their values, and a path becomes running distances between its resolved points.
 */
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public static class GridDataExtensions
    {
        public static DoublePoint GetSelectedPoint(this IGridData gridData, ISelectedPoint point)
        {
            if (point == null) { return DoublePoint.Invalid; }
            if (point.AssociatedGridPoints.Any(id => gridData.GridPoints.Length <= id)) { return DoublePoint.Invalid; }

            // Zip pairs ids with weights and stops at the shorter list, so ids [3,7] with weights
            // [0.25,0.75] give 0.25*P3 + 0.75*P7. Aggregate has no seed, so at least one id is
            // needed.
            var res = point.AssociatedGridPoints.Zip(point.AssociatedGridPointsWeights, (a, b) => new { Id = a, Weight = b }).Select(a => (double) a.Weight*gridData.GridPoints[a.Id]).Aggregate((a, b) => a + b);

            return res;
        }

        public static double? GetSelectedPointValue(this IGridData gridData, ISelectedPoint point, GraphDataValueType valueType)
        {
            if (point == null) { return null; }
            if (point.AssociatedGridPoints.Any(id => gridData.GridPoints.Length <= id)) { return null; }

            var res = point.AssociatedGridPoints.Zip(point.AssociatedGridPointsWeights, (a, b) => new { Id = a, Weight = b })
                .Select(a =>
                    {
                        var weight = (double)a.Weight;
                        var val = gridData.GetValues(valueType)[a.Id];
                        // Sum skips null terms, so missing values are dropped without reweighting
                        // the rest, and a selection whose values are all missing gives 0.
                        if (val == null) { return (double?)null; }
                        return weight*val.Value;
                    }
                )
                .Sum();

            return res;
        }

        public static List<double?> GetPathPointsPositions(this ISelectedPath path, IGridData gridData)
        {
            // Null is returned for an empty path, and also when no point resolves to a valid
            // position.
            if (path.Points.Count == 0) { return null; }

            var pathPos = new List<double?>();
            var pathPts = path.Points.Select(gridData.GetSelectedPoint).ToArray();


            var lastValid = pathPts.FirstOrDefault(item => item.IsValid);
            var dist = 0.0;

            if (!lastValid.IsValid) { return null; }
            for (var i = 0; i < pathPts.Length; i++)
            {
                // Invalid points get null and leave lastValid unchanged, so valid A, invalid X,
                // valid B give [0, null, A.DistanceTo(B)].
                if (pathPts[i].IsValid)
                {
                    dist = lastValid.DistanceTo(pathPts[i]) + dist;
                    lastValid = pathPts[i];

                    pathPos.Add(dist);
                }
                else
                {
                    pathPos.Add(null);
                }
            }

            return pathPos;
        }
    }
}
