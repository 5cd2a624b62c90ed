using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using Utilities.Ext;

namespace EvraRen.Domain.Computation.Geometry
{
    public static class Intersections
    {
        /// <summary>
        /// Compute intersection of a line with a dataset
        /// </summary>
        /// <param name="line">Line equation</param>
        /// <param name="dataset">Points dataset</param>
        /// <returns>Intersection between the line and the dataset. Not valid if there's no intersection
        /// with the dataset</returns>
        public static DoublePoint LineAndDatasetIntersection(DoubleLineEquation line, PointF[] dataset)
        {
            if (dataset == null) throw new ArgumentNullException("dataset");

            // Fewer than two points form no segment.
            if (dataset.Length < 2) return new DoublePoint(false, 0, 0);

            var lineSegments = from i in Enumerable.Range(0, dataset.Length - 1)
                               select new Tuple<PointF, PointF>(dataset[i], dataset[i + 1]);

            var validIntersections = new List<DoublePoint>();

            foreach (var segment in lineSegments)
            {
                DoublePoint inter = LineAndLineSegmentIntersection(line, segment);
                if (inter.IsValid)
                {
                    validIntersections.Add(inter);
                    continue;
                }

                // After at least one hit, scanning stops at the first segment whose nearer end is
                // farther from the line than the segment is long, so only the first cluster of
                // crossings is averaged.
                if (validIntersections.Count > 0 && LineAndLineSegmentDistance(line, segment) > LineSegmentLength(segment))
                {
                    break;
                }
            }

            if (validIntersections.Count == 0)
                return new DoublePoint(false, 0, 0);
            else
                return DoublePoint.ComputeAverage(validIntersections);
        }

        /// <summary>
        /// Compute the intersection of a line equation with a line segment
        /// </summary>
        /// <param name="line">Line equation</param>
        /// <param name="lineSegment">Line segment</param>
        /// <returns>Valid intersection point or invalid if there's no intersection</returns>
        public static DoublePoint LineAndLineSegmentIntersection(DoubleLineEquation line, Tuple<PointF, PointF> lineSegment)
        {
            if (lineSegment == null) throw new ArgumentNullException("lineSegment");
            // A degenerate segment has no direction and cannot be intersected.
            if (lineSegment.Item1 == lineSegment.Item2) return new DoublePoint(false, 0, 0);

            var denominator = line.B * (lineSegment.Item2.X - lineSegment.Item1.X) -
                              (lineSegment.Item2.Y - lineSegment.Item1.Y);
            // Only an exactly parallel segment is rejected here; a near-parallel one gives a large
            // ratio that falls outside [0, 1].
            if (Math.Abs(denominator) < double.Epsilon)
            {
                // If both are parallel there is no intersection
                return new DoublePoint(false, 0, 0);
            }

            // The numerator is used to find the distance from the line segment's origin
            var numerator = lineSegment.Item1.Y - line.A - line.B*lineSegment.Item1.X;
            // This will be the ratio where the intersection point is with respect to the
            // line segment direction
            double ratio = numerator/denominator;

            // Point is in valid range
            if (ratio >= 0 && ratio <= 1)
            {
                return new DoublePoint(
                     true,
                     lineSegment.Item1.X + ratio * (lineSegment.Item2.X - lineSegment.Item1.X),
                     lineSegment.Item1.Y + ratio * (lineSegment.Item2.Y - lineSegment.Item1.Y));
            }
            else
            {
                return new DoublePoint(false, 0, 0);
            }
        }

        private static double LineAndLineSegmentDistance(DoubleLineEquation line, Tuple<PointF, PointF> lineSegment)
        {
            return Math.Min(LinePointDistance(line, lineSegment.Item1), LinePointDistance(line, lineSegment.Item2));
        }

        private static double LinePointDistance(DoubleLineEquation line, PointF point)
        {
            // Unsigned distance, so points on either side of the line compare alike in
            // LineAndDatasetIntersection.
            return Math.Abs(line.B*point.X - point.Y + line.A)/Math.Sqrt(line.B*line.B + 1);
        }

        private static double LineSegmentLength(Tuple<PointF, PointF> lineSegment)
        {
            var dx = lineSegment.Item1.X - lineSegment.Item2.X;
            var dy = lineSegment.Item1.Y - lineSegment.Item2.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
