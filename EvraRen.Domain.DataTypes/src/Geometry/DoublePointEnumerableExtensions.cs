using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Qualato.Geometry;
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes.Geometry
{
    /// <summary>
    /// Extensions that convert DoublePoint sequences to other point types. The Prune methods drop
    /// points whose IsValid is false, and the Expand methods put the results back at the positions
    /// of the valid points.
    /// </summary>
    public static class DoublePointEnumerableExtensions
    {
        /// <summary>
        /// calculates the arithmetic average of a list of points
        /// </summary>
        /// <param name="origList">the list source</param>
        /// <returns>the average of the list elements</returns>
        public static DoublePoint Average(this IEnumerable<DoublePoint> origList)
        {
            // Materialized once so the sum and the count come from the same enumeration. An empty
            // list divides by zero, so the result then depends on how DoublePoint handles division
            // by zero.
            var list = origList.ToArray();
            // Sums from a zero point, then divides by the count, e.g. (1,2,0) and (3,4,0) give
            // (2,3,0).
            return list.Aggregate(new DoublePoint(0, 0, 0), (seed, next) => seed + next) / list.Length;
        }

        /// <summary>
        /// transforms an IEnumerable of DoubePoints to an array of PointD (no differences in dimension: x/y)
        /// </summary>
        /// <param name="points">an IEnumerable of DoubePoints</param>
        /// <returns>an array of PointD</returns>
        public static PointD[] ToArrayOfPointD(this IEnumerable<DoublePoint> points)
        {
            return points.Select(p => p.ToPointD()).ToArray();
        }

        /// <summary>
        /// transforms an IEnumerable of DoubePoints to an array of PointF (no differences in dimension: x/y)
        /// </summary>
        /// <param name="points">an IEnumerable of DoubePoints</param>
        /// <returns>an array of PointF</returns>
        public static PointF[] ToArrayOfPointF(this IEnumerable<DoublePoint> points)
        {
            return points.Select(p => p.ToPointF()).ToArray();
        }

        /// <summary>
        /// transforms an IEnumerable of DoubePoints to an array of Point3F
        /// </summary>
        /// <param name="points">an IEnumerable of DoubePoints</param>
        /// <returns>an array of Point3F</returns>
        public static Point3F[] ToArrayOfPoint3F(this IEnumerable<DoublePoint> points)
        {
            return points.Select(p => p.ToPoint3F()).ToArray();
        }

        /// <summary>
        /// transforms an IEnumerable of DoubePoints to an array of Point
        /// </summary>
        /// <param name="points">an IEnumerable of DoubePoints</param>
        /// <returns>an array of Point</returns>
        public static Point[] ToArrayOfPoint(this IEnumerable<DoublePoint> points)
        {
            return points.Select(p => p.ToPoint()).ToArray();
        }

        /// <summary>
        /// transforms an IEnumerable of DoubePoints to an array of nullable PointD's (no differences in dimension: x/y)
        /// </summary>
        /// <param name="points">an IEnumerable of DoubePoints</param>
        /// <returns>an array of nullable PointD's</returns>
        public static PointD?[] ToArrayOfNullablePointD(this IEnumerable<DoublePoint> points)
        {
            return points.Select(p => p.ToNullablePointD()).ToArray();
        }

        /// <summary>
        /// prunes invalid points and transforms
        /// </summary>
        public static IEnumerable<PointD> PruneToPointD(this IEnumerable<DoublePoint> origList)
        {
            // Lazy: the source is enumerated again on each enumeration of the result. Invalid
            // points are dropped, so indices no longer match the source.
            return origList.Where(item => item.IsValid).Select(item => item.ToPointD());
        }

        /// <summary>
        /// prunes invalid points and transforms
        /// </summary>
        public static IEnumerable<PointF> PruneToPointF(this IEnumerable<DoublePoint> origList)
        {
            return origList.Where(item => item.IsValid).Select(item => item.ToPointF());
        }

        /// <summary>
        /// prunes invalid points and transforms
        /// </summary>
        public static IEnumerable<Point3F> PruneToPoint3F(this IEnumerable<DoublePoint> origList)
        {
            return origList.Where(item => item.IsValid).Select(item => item.ToPoint3F());
        }

        /// <summary>
        /// transforms an IEnumerable of DoubePoints to an array of PointD3D
        /// </summary>
        /// <param name="points">an IEnumerable of DoubePoints</param>
        /// <returns>an array of PointD3D</returns>
        public static PointD3D[] ToArrayOfPointD3D(this IEnumerable<DoublePoint> points)
        {
            return points.Select(p => p.ToPointD3D()).ToArray();
        }

        /// <summary>
        /// transforms an IEnumerable of DoubePoints to an array of nullable PointD3Ds
        /// </summary>
        /// <param name="points">an IEnumerable of DoubePoints</param>
        /// <returns>an array of nullable PointD3D</returns>
        public static PointD3D?[] ToArrayOfNullablePointD3D(this IEnumerable<DoublePoint> points)
        {
            return points.Select(p => p.ToNullablePointD3D()).ToArray();
        }

        /// <summary>
        /// prunes invalid points and transforms
        /// </summary>
        public static IEnumerable<PointD3D> PruneToPointD3D(this IEnumerable<DoublePoint> origList)
        {
            return origList.Where(item => item.IsValid).Select(item => item.ToPointD3D());
        }

        /// <summary>
        /// uses a list of correponding values of the valid points
        /// to expand the list of valid into the same dimension than the start
        /// </summary>
        public static IEnumerable<DoublePoint> ExpandFromPrunedPointD(this IEnumerable<DoublePoint> origList, IList<PointD> prunedList)
        {
            // Counts only the valid source points, so prunedList must hold exactly one entry per
            // valid point, in source order. Fewer entries make the indexer throw.
            var offs = 0;
            // Invalid positions come back as default(DoublePoint). Because offs is captured,
            // enumerating the result a second time continues counting from where the first pass
            // ended, so materialize it only once.
            return origList.Select(item => item.IsValid ? new DoublePoint(prunedList[offs++]) : default(DoublePoint));
        }

        /// <summary>
        /// uses a list of correponding values of the valid points
        /// to expand the list of valid into the same dimension than the start
        /// </summary>
        public static IEnumerable<DoublePoint> ExpandFromPrunedNullablePointD(this IEnumerable<DoublePoint> origList, IList<PointD?> prunedList)
        {
            var offs = 0;
            // The && short-circuits, so offs advances only for valid points. A valid point whose
            // pruned value is null also becomes default(DoublePoint). offs - 1 reads the entry the
            // test just consumed.
            return origList.Select(item => item.IsValid && prunedList[offs++].HasValue ? new DoublePoint(prunedList[offs - 1]) : default(DoublePoint));
        }

        /// <summary>
        /// uses a list of correponding values of the valid points
        /// to expand the list of valid into the same dimension than the start
        /// </summary>
        public static IEnumerable<DoublePoint> ExpandFromPrunedPointF(this IEnumerable<DoublePoint> origList, IList<PointF> prunedList)
        {
            var offs = 0;
            // Same index rule as the PointD variant: one entry per valid point, read in order,
            // with a single enumeration only.
            return origList.Select(item => item.IsValid ? new DoublePoint(prunedList[offs++]) : default(DoublePoint));
        }

        /// <summary>
        /// uses a list of correponding values of the valid points
        /// to expand the list of valid into the same dimension than the start
        /// </summary>
        public static IEnumerable<DoublePoint> ExpandFromPrunedPoint3F(this IEnumerable<DoublePoint> origList, IList<Point3F> prunedList)
        {
            var offs = 0;
            // Same index rule as the PointD variant: one entry per valid point, read in order,
            // with a single enumeration only.
            return origList.Select(item => item.IsValid ? new DoublePoint(prunedList[offs++]) : default(DoublePoint));
        }

        /// <summary>
        /// uses a list of correponding values of the valid points
        /// to expand the list of valid into the same dimension than the start
        /// </summary>
        public static IEnumerable<DoublePoint> ExpandFromPrunedPointD3D(this IEnumerable<DoublePoint> origList, IList<PointD3D> prunedList)
        {
            var offs = 0;
            // Same index rule as the PointD variant: one entry per valid point, read in order,
            // with a single enumeration only.
            return origList.Select(item => item.IsValid ? new DoublePoint(prunedList[offs++]) : default(DoublePoint));
        }
    }
}
