using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation
{
    static class GeometryOperations
    {
        /// <summary>
        /// Computes normed tangent vector of the <paramref name="line" />.
        /// </summary>
        internal static DoublePoint ComputeNormedTangentVector(DoubleLine line)
        {
            // An invalid line gives a default DoublePoint instead of throwing.
            if (!line.IsValid)
                return new DoublePoint();

            var vector = line.EndPoint - line.StartPoint;
            // A zero-length line divides by zero here.
            return vector / vector.Length;
        }

        /// <summary>
        /// Computes dot product between given 2 2D vectors.
        /// </summary>
        internal static double? DotProduct(DoublePoint vector0, DoublePoint vector1)
        {
            if (!vector0.IsValid || !vector1.IsValid)
                return null;

            return vector0.X * vector1.X + vector0.Y * vector1.Y;
        }

        /// <summary>
        /// Perpendicularly projects <paramref name="point" /> to the <paramref name="line" />.
        /// </summary>
        internal static DoublePoint ProjectPointOnLine(DoubleLine line, DoublePoint point)
        {
            if (!line.IsValid || !point.IsValid)
                return new DoublePoint();

            var lineTangent = ComputeNormedTangentVector(line);
            var projectionScale = DotProduct(point - line.StartPoint, lineTangent);
            // The projection scale is a nullable dot product, because an invalid input vector
            // yields null.
            return line.StartPoint + lineTangent * projectionScale;
        }
    }
}
