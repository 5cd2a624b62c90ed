/*
 * Builds a 2D point locator over a triangle mesh and, for a query point, finds a triangle
 * containing it together with its barycentric coordinates. Create renumbers the valid input points
 * compactly and hands the points to a PCL k-d tree. It also rewrites the triangles into that
 * compact numbering and records which triangles touch each point. LocatePoint asks the tree for
 * nearby points, tests only the triangles of those points, and maps the triangle it finds back to
 * the caller's original point indexes. After Dispose releases the tree, LocatePoint throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DigitalImageCorrelation;
using MaNet;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using PCL_NET;
using PCL_NET.Search;
using SharedCvTypes;
using Utilities.Ext;

namespace EvraRen.Domain.Computation.Geometry
{
    /// <summary>
    /// This class implements a point locator in 2D using PCL's KdTree, and allows find the
    /// correct triangle and a triangle position to which the point belongs.
    /// </summary>
    public class PointLocator : IDisposable
    {
        /// <summary>
        /// Maps each compact point index back to that point's index in the list given to Create.
        /// </summary>
        private int[] _originalIndexes;
        private PointF[] _points;
        private KdTree_PointXYZ _tree;
        /// <summary>
        /// For each compact point index, the ids into _triangles of every kept triangle that uses
        /// the point.
        /// </summary>
        private List<int>[] _trianglesByPoint;
        /// <summary>
        /// Vertices here are compact indexes, not indexes into the list given to Create.
        /// </summary>
        private Vec3I[] _triangles;

        private PointLocator()
        {}

        public void Dispose()
        {
            if (_tree.DisposeIfValid())
            {
                // A null tree marks the locator as disposed, which LocatePoint checks before
                // searching.
                _tree = null;
            }
        }

        /// <summary>
        /// Creates a point locator instance
        /// </summary>
        /// <param name="points2d">2D points</param>
        /// <param name="triangles">Triangles</param>
        public static PointLocator Create(IList<DoublePoint> points2d, IList<Vec3I> triangles)
        {
            if (points2d == null) throw new ArgumentNullException("points2d");
            if (triangles == null) throw new ArgumentNullException("triangles");

            var locator = new PointLocator();

            try
            {

                // Example: validity [valid, invalid, valid] gives [0, 2].
                locator._originalIndexes = (from indexed in
                                                (from indexed in points2d.Select((p, i) => new {p, i})
                                                 where indexed.p.IsValid
                                                 select indexed)
                                            select indexed.i).ToArray();

                locator._points = points2d.PruneToPointF().ToArray();

                var validPointsCount = 0;
                // Inverse of _originalIndexes: maps an input index to its compact index, or null
                // for an invalid point, so the same example gives [0, null, 1]; validPointsCount
                // ends as the number of valid points.
                var validIndexes = (from p in points2d
                                    select p.IsValid ? (int?) (validPointsCount++) : null).ToArray();

                var tree = locator._tree = new KdTree_PointXYZ();
                using (var input = new PointCloud_PointXYZ(points2d.PruneToPoint3F().ToArray()))
                {
                    tree.SetInputCloud(input);
                }

                var trianglesByPoint = locator._trianglesByPoint = new List<int>[validPointsCount];
                for (int n = 0; n < validPointsCount; ++n) trianglesByPoint[n] = new List<int>();

                var newTriangles = new List<Vec3I>();
                foreach (var t in triangles)
                {
                    var points = new[] { t.A, t.B, t.C };
                    // A triangle with any invalid vertex is skipped; a vertex index outside the
                    // input list throws here, and the catch below disposes the locator.
                    if (points.Any(a => !validIndexes[a].HasValue)) continue;

                    var newTriangleId = newTriangles.Count;
                    newTriangles.Add(new Vec3I(validIndexes[t.A].Value, validIndexes[t.B].Value, validIndexes[t.C].Value));
                    // Each kept triangle is listed under all three of its vertices so it can be
                    // found from any of them.
                    foreach (var p in points) trianglesByPoint[validIndexes[p].Value].Add(newTriangleId);
                }

                locator._triangles = newTriangles.ToArray();
            }
            catch (Exception)
            {
                // Releases the tree if it was already built before the exception is rethrown to
                // the caller.
                locator.Dispose();
                throw;
            }

            return locator;
        }

        /// <summary>
        /// Locates the point in the mesh, and returns the triangle and the 3D position within it. Positions
        /// are normalized triangle points, where the sum of them is 1.
        /// </summary>
        /// <param name="point">Point to locate</param>
        /// <param name="triangle">Triangle containing the point</param>
        /// <param name="trianglePosition">Position within the triangle</param>
        /// <returns>True if the point was located</returns>
        public bool LocatePoint(DoublePoint point, out Vec3I triangle, out Vec3F trianglePosition)
        {
            LegacyContract.Requires<ArgumentException>(point.IsValid);

            if (_tree == null) throw new ObjectDisposedException("this");

            // Only triangles touching these six nearest points are tested, so a point inside a
            // triangle none of whose vertices is among the six is reported as not located.
            const int searchPointsCount = 6;
            var pointToSearch = new PointXYZ { Point = point.ToPoint3F() };
            
            int[] indices;
            float[] sqrdDists;
            _tree.NearestKSearch(pointToSearch, searchPointsCount, out indices, out sqrdDists);

            // Distinct stops a triangle shared by several nearby points from being tested more
            // than once.
            var relevantTrianglesIds = indices.SelectMany(GetTrianglesOfPoint).Distinct().ToArray(); 
            var pointF = point.ToPointF();
            foreach (var tId in relevantTrianglesIds)
            {
                var pos = GetPositionInTriangle(tId, pointF);
                // Coordinates down to -0.01 are accepted, so points on an edge or just past it
                // still match; the first candidate that passes is returned.
                const float minBarycentricCoord = 1.0e-2f;
                if (pos.X < -minBarycentricCoord || 
                    pos.Y < -minBarycentricCoord || 
                    pos.Z < -minBarycentricCoord) continue;

                trianglePosition = pos;
                var t = _triangles[tId];
                // Converts compact indexes back to the caller's input indexes.
                triangle = new Vec3I(_originalIndexes[t.A], _originalIndexes[t.B], _originalIndexes[t.C]);
                return true;
            }

            trianglePosition = new Vec3F();
            triangle = new Vec3I();
            return false;
        }

        /// <summary>
        /// Solves the 2x2 system b0(p0 - p2) + b1(p1 - p2) = p - p2 and sets b2 = 1 - b0 - b1.
        /// Example: for triangle (0,0), (1,0), (0,1) and point (0.25, 0.25), this gives b1 = 0.25,
        /// b0 = 0.5 and b2 = 0.25.
        /// </summary>
        private Vec3F GetPositionInTriangle(int triangleId, PointF position)
        {
            int p0Idx = _triangles[triangleId].A;
            int p1Idx = _triangles[triangleId].B;
            int p2Idx = _triangles[triangleId].C;

            var point0 = new[] { _points[p0Idx].X, _points[p0Idx].Y };
            var point1 = new[] { _points[p1Idx].X, _points[p1Idx].Y };
            var point2 = new[] { _points[p2Idx].X, _points[p2Idx].Y };
            var p = new[] { position.X, position.Y };

            var A = new Matrix(2, 2);
            var B = new Matrix(2, 1);
            var beta = new float[3];
            for (int i = 0; i < 2; ++i)
            {
                A.Set(i, 0, point0[i] - point2[i]);
                A.Set(i, 1, point1[i] - point2[i]);
                B.Set(i, 0, p[i] - point2[i]);
            }

            var x = A.Solve(B);
            beta[0] = (float) x.Get(0, 0);
            beta[1] = (float) x.Get(1, 0);
            beta[2] = 1 - beta[0] - beta[1];

            return new Vec3F(beta[0], beta[1], beta[2]);
        }

        private IEnumerable<int> GetTrianglesOfPoint(int pointId)
        {
            return _trianglesByPoint[pointId];
        }
    }
}
