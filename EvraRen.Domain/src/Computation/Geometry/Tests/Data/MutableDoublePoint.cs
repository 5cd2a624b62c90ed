/*
 * Mutable copy of a DoublePoint's X and Y, convertible back with GetDoublePoint.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Geometry.Tests.Data
{
    public struct MutableDoublePoint
    {
        /// <summary>
        /// Copies only X and Y; the source's IsValid is not read.
        /// </summary>
        public MutableDoublePoint(DoublePoint point) : this()
        {
            X = point.X;
            Y = point.Y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public DoublePoint GetDoublePoint()
        {
            return new DoublePoint(X, Y);
        }
    }
}
