/*
 * Stateless 2D geometry and color helpers working on System.Drawing points and WPF Vector values.
 * PointInPolygonTest sums the signed angles from ComputeOrientedAngle, which normalizes both
 * offsets and takes its sign from ComputeVectorOrientation. PointOnLineTest and
 * ClosestPolygonNodeToPoint use plain distances.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;

namespace OpenGLCanvas2DProps
{
    internal static class CanvasUtils
    {
        /// <summary>
        /// Linear blend per channel: key 0 gives colorFirst and key 1 gives colorSecond. For
        /// example, alpha 200 and 100 at key 0.25 gives 200*0.75 + 100*0.25 = 175. Results are
        /// truncated to int, and a key outside [0, 1] can push a channel outside 0..255, which
        /// Color.FromArgb rejects with an exception.
        /// </summary>
        public static Color MixColors(Color colorFirst, Color colorSecond, float key)
        {
            float invKey = 1.0f - key;
            return Color.FromArgb(
                (int)(colorFirst.A * invKey + colorSecond.A * key),
                (int)(colorFirst.R * invKey + colorSecond.R * key),
                (int)(colorFirst.G * invKey + colorSecond.G * key),
                (int)(colorFirst.B * invKey + colorSecond.B * key));
        }

        /// <summary>
        /// Returns the index of the nearest vertex no farther than maxDistance, or -1 for an empty
        /// polygon or when every vertex is too far. The strict less-than keeps the first of equally
        /// near vertices.
        /// </summary>
        public static int ClosestPolygonNodeToPoint(PointF point, PointF[] polygon, float maxDistance)
        {
            int match = -1;
            float minDistance = float.MaxValue;

            for (int i = 0; i < polygon.Length; i++)
            {
                Vector distance = new Vector(point.X - polygon[i].X, point.Y - polygon[i].Y);
                float len = (float)distance.Length;

                if (len <= maxDistance && len < minDistance)
                {
                    match = i;
                    minDistance = len;
                }
            }

            return match;
        }

        /// <summary>
        /// Winding test: the signed angles at point for each edge, including the closing edge from
        /// the last vertex to the first, add up to about ±2π (6.2831855) inside and about 0
        /// outside. Abs makes vertex order irrelevant, and Round absorbs float error.
        /// </summary>
        public static bool PointInPolygonTest(PointF point, PointF[] polygon)
        {
            if (polygon.Length < 3)
                return false;

            return Math.Round(Math.Abs(polygon.Select((t, i) =>
                ComputeOrientedAngle(t, polygon[(i + 1) % polygon.Length], point)).Sum()) / 6.2831855f) == 1;
        }

        /// <summary>
        /// Center of the axis-aligned bounding box, not the area centroid; an empty array gives (0,
        /// 0).
        /// </summary>
        public static PointF ComputePolygonCenter(PointF[] polygon)
        {
            if (polygon.Length == 0)
                return new PointF();

            float minX = polygon.Min(item => item.X);
            float maxX = polygon.Max(item => item.X);
            float minY = polygon.Min(item => item.Y);
            float maxY = polygon.Max(item => item.Y);

            return new PointF((minX + maxX) * 0.5f, (minY + maxY) * 0.5f);
        }

        public static float ComputeOrientedAngle(PointF point1, PointF point2, PointF origin)
        {
            Vector vector1 = new Vector(point1.X - origin.X, point1.Y - origin.Y);
            if (Math.Abs(vector1.X) > double.Epsilon || Math.Abs(vector1.Y) > double.Epsilon)
                vector1.Normalize();

            Vector vector2 = new Vector(point2.X - origin.X, point2.Y - origin.Y);
            if (Math.Abs(vector2.X) > double.Epsilon || Math.Abs(vector2.Y) > double.Epsilon)
                vector2.Normalize();

            return ComputeOrientedAngle(vector1, vector2);
        }

        /// <summary>
        /// Expects unit vectors, since the dot product is used directly as the cosine. The result
        /// lies in [-π, π] and is positive only for a positive cross product, so opposite vectors
        /// give -π.
        /// </summary>
        public static float ComputeOrientedAngle(Vector vector1, Vector vector2)
        {
            float orientation = ComputeVectorOrientation(vector1, vector2);

            double dot = Vector.Multiply(vector1, vector2);
            // Rounding can push the dot of two unit vectors just past ±1, where Acos would return
            // NaN; such cases yield 0.
            if (dot < -1.0 || dot > 1.0)
                return 0.0f;

            float radianAngle = (float)Math.Acos(dot);
            radianAngle = orientation > 0 ? radianAngle : -radianAngle;

            return radianAngle;
        }

        public static float ComputeVectorOrientation(Vector vector1, Vector vector2)
        {
            return (float)(vector1.X * vector2.Y - vector1.Y * vector2.X);
        }

        /// <summary>
        /// Rotation by angle in radians; (1, 0) rotated by π/2 gives about (0, 1).
        /// </summary>
        public static Vector RotateVector(Vector vector, float angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);

            double x = vector.X * cos - vector.Y * sin;
            double y = vector.X * sin + vector.Y * cos;

            return new Vector(x, y);
        }

        /// <summary>
        /// k places the projection of point on the segment, 0 at the start and 1 at the end.
        /// Example: start (0, 0), end (10, 0) and point (5, 2.7) give k 0.5 and projection (5, 0).
        /// The distance 2.7 floors to 2, so lineWidth 2 passes.
        /// </summary>
        public static bool PointOnLineTest(PointF point, PointF lineStartPoint, PointF lineEndPoint, float lineWidth)
        {
            Vector vLineStart = new Vector(point.X - lineStartPoint.X, point.Y - lineStartPoint.Y);
            Vector vLineEnd = new Vector(lineEndPoint.X - lineStartPoint.X, lineEndPoint.Y - lineStartPoint.Y);

            // A zero-length segment makes k NaN; every comparison with NaN is false, so the method
            // ends false at the last comparison.
            double k = Vector.Multiply(vLineStart, vLineEnd) / (vLineEnd * vLineEnd);
            if (k < 0.0 || k > 1.0) // out of bounds
                return false;

            PointF proj = new PointF(lineStartPoint.X + (float)(vLineEnd.X * k), lineStartPoint.Y + (float)(vLineEnd.Y * k));
            Vector vProj = new Vector(point.X - proj.X, point.Y - proj.Y);

            return (float)Math.Floor(vProj.Length) <= lineWidth;
        }

        /// <summary>
        /// Crosses the unbounded line origin + t * direction with the four edge lines and keeps
        /// hits inside the rectangle, inclusive. Points come in left, right, top, bottom order. A
        /// corner hit appears twice, and a near-zero direction gives an empty array.
        /// </summary>
        public static PointF[] IntersectLineWithRectangle(PointF origin, PointF direction, RectangleF rectangle)
        {
            var points = new System.Collections.Generic.List<PointF>();

            // A near-zero X component means the line runs parallel to the left and right edges, so
            // they are skipped rather than divided by zero.
            if (Math.Abs(direction.X) > double.Epsilon)
            {
                float x1 = rectangle.Left;
                float t1 = (x1 - origin.X) / direction.X;
                float y1 = origin.Y + t1 * direction.Y;
                var p1 = new PointF(x1, y1);
                if (p1.X >= rectangle.Left && p1.X <= rectangle.Right && p1.Y >= rectangle.Top && p1.Y <= rectangle.Bottom)
                    points.Add(p1);

                float x2 = rectangle.Right;
                float t2 = (x2 - origin.X) / direction.X;
                float y2 = origin.Y + t2 * direction.Y;
                var p2 = new PointF(x2, y2);
                if (p2.X >= rectangle.Left && p2.X <= rectangle.Right && p2.Y >= rectangle.Top && p2.Y <= rectangle.Bottom)
                    points.Add(p2);
            }

            if (Math.Abs(direction.Y) > double.Epsilon)
            {
                float y3 = rectangle.Top;
                float t3 = (y3 - origin.Y) / direction.Y;
                float x3 = origin.X + t3 * direction.X;
                var p3 = new PointF(x3, y3);
                if (p3.X >= rectangle.Left && p3.X <= rectangle.Right && p3.Y >= rectangle.Top && p3.Y <= rectangle.Bottom)
                    points.Add(p3);

                float y4 = rectangle.Bottom;
                float t4 = (y4 - origin.Y) / direction.Y;
                float x4 = origin.X + t4 * direction.X;
                var p4 = new PointF(x4, y4);
                if (p4.X >= rectangle.Left && p4.X <= rectangle.Right && p4.Y >= rectangle.Top && p4.Y <= rectangle.Bottom)
                    points.Add(p4);
            }

            return points.ToArray();
        }
    }
}
