using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities.Contracts;
using SharedCvTypes;
using Qualato.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Geometry {
    /// <summary>
    /// Represents a 3D point with floating point precision
    /// </summary>
    [DataContract(Name = "DP", Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    [ImmutableObject(true)]
    public partial struct DoublePoint : IGraphDataProvider {
        /// <summary>
        /// A default(DoublePoint) has IsValid false, so uninitialized points are invalid rather
        /// than the origin.
        /// </summary>
        [DataMember(Name = "V", EmitDefaultValue = false)]
        public readonly bool IsValid;

        [DataMember(EmitDefaultValue = false)]
        public readonly double X;

        [DataMember(EmitDefaultValue = false)]
        public readonly double Y;

        [DataMember(EmitDefaultValue = false)]
        public readonly double Z;

        /// <summary>
        /// Arithmetic on Invalid propagates invalidity instead of producing numbers.
        /// </summary>
        public static readonly DoublePoint Invalid = new DoublePoint(false, 0.0, 0.0, 0.0);

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="isValid">if set to <c>true</c> [is valid].</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public DoublePoint(bool isValid, double x, double y) {
            IsValid = isValid;
            X = x;
            Y = y;
            Z = 0.0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="isValid">if set to <c>true</c> [is valid].</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        public DoublePoint(bool isValid, double x, double y, double z) {
            IsValid = isValid;
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public DoublePoint(double x, double y)
            : this(true, x, y) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="z">The z.</param>
        public DoublePoint(double x, double y, double z)
            : this(true, x, y, z) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="isValid">if set to <c>true</c> [is valid].</param>
        /// <param name="pt">The pt.</param>
        public DoublePoint(bool isValid, PointF pt)
            : this(isValid, pt.X, pt.Y) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(PointF pt)
            : this(true, pt.X, pt.Y) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(Point3F pt)
            : this(true, pt.X, pt.Y, pt.Z) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(Point pt)
            : this(true, pt.X, pt.Y) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(PointD pt)
            : this(true, pt.X, pt.Y) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(PointD3D pt)
            : this(true, pt.X, pt.Y, pt.Z) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(PointD? pt)
            : this(pt.X(), pt.Y()) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(PointD3D? pt)
            : this(pt.X(), pt.Y(), pt.Z()) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(Point2<int> pt)
            : this(pt.X, pt.Y) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(Point2<float> pt)
            : this(pt.X, pt.Y) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoublePoint"/> struct.
        /// </summary>
        /// <param name="pt">The pt.</param>
        public DoublePoint(Point2<double> pt)
            : this(pt.X, pt.Y) {
        }

        /// <summary>
        /// Converts implicit System.Drawing.PointF to EvraRen.Domain.DataTypes.Geometry.DoublePoint
        /// </summary>
        public static implicit operator DoublePoint(PointF point) {
            return new DoublePoint(point);
        }

        /// <summary>
        /// Converts implicit System.Drawing.Point to EvraRen.Domain.DataTypes.Geometry.DoublePoint
        /// </summary>
        public static implicit operator DoublePoint(Point point) {
            return new DoublePoint(point);
        }

        /// <summary>
        /// Converts implicit EvraRen.Domain.DataTypes.Geometry.DoublePoint to System.Drawing.PointF
        /// </summary>
        public static implicit operator PointF(DoublePoint point) {
            return point.ToPointF();
        }

        /// <summary>
        /// Adds two points
        /// </summary>
        /// <param name="p0">The p0.</param>
        /// <param name="p1">The p1.</param>
        /// <returns>The sum of both points</returns>
        public static DoublePoint operator +(DoublePoint p0, DoublePoint p1) {
            if(!p0.IsValid || !p1.IsValid) {
                return Invalid;
            }

            return new DoublePoint(true, p0.X + p1.X, p0.Y + p1.Y, p0.Z + p1.Z);
        }

        /// <summary>
        /// Inverts the specified point.
        /// </summary>
        /// <param name="p">The base point.</param>
        /// <returns>Inverted point.</returns>
        public static DoublePoint operator -(DoublePoint p) {
            return p.IsValid ? new DoublePoint(-p.X, -p.Y, -p.Z) : Invalid;
        }

        /// <summary>
        /// Subtracts two points.
        /// </summary>
        /// <param name="p0">The p0.</param>
        /// <param name="p1">The p1.</param>
        /// <returns>Subtracted point of two points</returns>
        public static DoublePoint operator -(DoublePoint p0, DoublePoint p1) {
            if(!p0.IsValid || !p1.IsValid) {
                return Invalid;
            }

            // Reusing + and unary - keeps validity handling in one place.
            return p0 + -p1;
        }

        /// <summary>
        /// Division of positions
        /// </summary>
        /// <param name="p0">The p0.</param>
        /// <param name="divider">The factor.</param>
        /// <returns>Resulting point</returns>
        public static DoublePoint operator /(DoublePoint p0, double divider) {
            // A zero divider yields Invalid rather than infinite coordinates.
            if(Math.Abs(divider) < double.Epsilon) {
                return Invalid;
            }

            return p0 * (1.0 / divider);
        }

        /// <summary>
        /// Scales a point.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="factor">The factor.</param>
        /// <returns>Scaled point.</returns>
        public static DoublePoint operator *(DoublePoint p, double factor) {
            return p.IsValid ? new DoublePoint(true, p.X * factor, p.Y * factor, p.Z * factor) : Invalid;
        }

        /// <summary>
        /// Scales a point with a nullable operator
        /// </summary>
        public static DoublePoint operator *(DoublePoint p, double? factor) {
            // A null factor hits the 3-argument double constructor with nullable arguments, so it
            // relies on that overload's handling of null coordinates.
            return p.IsValid ? new DoublePoint(p.X * factor, p.Y * factor, p.Z * factor) : Invalid;
        }

        /// <summary>
        /// Scales a point
        /// </summary>
        public static DoublePoint operator *(double factor, DoublePoint p) {
            //just invert params
            return p * factor;
        }

        /// <summary>
        /// Scales a point with a nullable operator
        /// </summary>
        public static DoublePoint operator *(double? factor, DoublePoint p) {
            //just invert params
            return p * factor;
        }

        /// <summary>
        /// Gets the length (Norm) of this point.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        /// <summary>
        /// Computes a euclidean distance between two points
        /// </summary>
        /// <param name="pt">The other point.</param>
        /// <returns>Euclidean distance</returns>
        public double DistanceTo(DoublePoint pt) {
            // When either point is invalid the difference is Invalid, so the distance is 0, not
            // null. Use NullableDistanceTo to tell those cases apart.
            return (pt - this).Length;
        }

        /// <summary>
        /// Gets X value, provides null if the point is invalid.
        /// </summary>
        public double? NullableX { get { return IsValid ? X : (double?)null; } }

        /// <summary>
        /// Gets Y value, provides null if the point is invalid.
        /// </summary>
        public double? NullableY { get { return IsValid ? Y : (double?)null; } }

        /// <summary>
        /// Gets Z value, provides null if the point is invalid.
        /// </summary>
        public double? NullableZ { get { return IsValid ? Z : (double?)null; } }

        /// <summary>
        /// Gets the length (norm) of this vector, provides null if the point is invalid.
        /// </summary>
        public double? NullableLength { get { return IsValid ? Length : (double?)null; } }

        /// <summary>
        /// Converts this point into polar double point.
        /// </summary>
        public PolarDoublePoint ToPolarDoublePoint() {
            if(!IsValid) {
                return PolarDoublePoint.Invalid;
            }

            // This is planar only; Z is discarded.
            var magnitude = Math.Sqrt(X * X + Y * Y);
            var angle = Math.Atan2(Y, X);
            return new PolarDoublePoint(true, magnitude, angle);
        }

        /// <summary>
        /// Converts to the PointD.
        /// </summary>
        public PointD ToIgnoredPointD() {
            // This skips the validity check and returns the stored coordinates even for an invalid
            // point.
            return new PointD(X, Y);
        }

        /// <summary>
        /// Converts this point to a PointD.
        /// </summary>
        /// <returns>Resulting PointD.</returns>
        public PointD ToPointD() {
            if(!IsValid) {
                throw new InvalidOperationException("Cannot convert invalid DoublePoint to PointD.");
            }

            return ToIgnoredPointD();
        }

        /// <summary>
        /// Converts to PointD or null if not valid
        /// </summary>
        public PointD? ToNullablePointD() {
            if(!IsValid) {
                return null;
            }

            return ToIgnoredPointD();
        }

        /// <summary>
        /// Converts to the PointD3D.
        /// </summary>
        private PointD3D ToIgnoredPointD3D() {
            return new PointD3D(X, Y, Z);
        }

        /// <summary>
        /// Converts this point to a PointD3D.
        /// </summary>
        /// <returns>Resulting PointD3D.</returns>
        public PointD3D ToPointD3D() {
            if(!IsValid) {
                throw new InvalidOperationException("Cannot convert invalid DoublePoint to PointD3D.");
            }

            return ToIgnoredPointD3D();
        }

        public Point3F ToPoint3F() {
            if(!IsValid) {
                // The message names PointD3D although the target type is Point3F.
                throw new InvalidOperationException("Cannot convert invalid DoublePoint to PointD3D.");
            }

            return new Point3F((float)X, (float)Y, (float)Z);
        }

        /// <summary>
        /// Converts to Point3F or null if not valid
        /// </summary>
        public Point3F? ToNullablePoint3F() {
            if(!IsValid) {
                return null;
            }

            return new Point3F((float)X, (float)Y, (float)Z);
        }

        /// <summary>
        /// Converts to PointD3D or null if not valid
        /// </summary>
        public PointD3D? ToNullablePointD3D() {
            if(!IsValid) {
                return null;
            }

            return ToIgnoredPointD3D();
        }

        /// <summary>
        /// Converts to the PointF.
        /// </summary>
        public PointF ToPointF() {
            // Invalid points map to PointF.Empty, which cannot be told apart from a real origin.
            return IsValid ? new PointF((float)X, (float)Y) : PointF.Empty;
        }

        /// <summary>
        /// Converts to PointF or null if not valid
        /// </summary>
        public PointF? ToNullablePointF() {
            return IsValid ? new PointF((float)X, (float)Y) : (PointF?)null;
        }

        /// <summary>
        /// Converts to the Point.
        /// </summary>
        public Point ToPoint() {
            // The int cast truncates toward zero, so 1.9 becomes 1 and -1.9 becomes -1.
            return IsValid ? new Point((int)X, (int)Y) : Point.Empty;
        }

        /// <summary>
        /// Just regular distance compute that works with nulls... no need to make it public.
        /// </summary>
        /// <param name="pt">The other point.</param>
        /// <returns>Euclidean distance</returns>
        internal double? NullableDistanceTo(DoublePoint pt) {
            return IsValid && pt.IsValid ? (pt - this).NullableLength : (double?)null;
        }

        /// <summary>
        /// Computes the avarage (centroid) point from the specified array of points.
        /// </summary>
        /// <param name="pts">The pts.</param>
        /// <returns>Resulting point, <c>DoublePoint.Invalid</c> if there is no valid point in the array.</returns>
        public static DoublePoint ComputeAverage(IEnumerable<DoublePoint> pts) {
            // Invalid points are skipped, so they do not pull the average toward the origin.
            var ptsEvaluated = pts.Where(item => item.IsValid).ToArray();
            var n = ptsEvaluated.Length;
            if(n == 0) {
                return Invalid;
            }

            var sum = ptsEvaluated.Aggregate(new DoublePoint(true, 0.0, 0.0, 0.0), (current, pt) => current + pt);
            // For example, (0,0,0) and (2,4,6) average to (1,2,3).
            return sum / n;
        }

        public override bool Equals(object obj) {
            if(obj is DoublePoint) {
                var other = (DoublePoint)obj;

                // The tolerance of 0.0001 makes Equals non-transitive and inconsistent with
                // GetHashCode, so avoid using these as exact hash keys.
                return
                    other.IsValid == IsValid
                    && Math.Abs(other.X - X) <= 0.0001f
                    && Math.Abs(other.Y - Y) <= 0.0001f
                    && Math.Abs(other.Z - Z) <= 0.0001f;
            }

            return false;
        }

        public override int GetHashCode() {
            return 3 * IsValid.GetHashCode() + 5 * X.GetHashCode() + 11 * Y.GetHashCode() + 13 + 71 * Z.GetHashCode();
        }

        public override string ToString() {
            return IsValid ? string.Format("[{0:0.000}; {1:0.000}; {2:0.000}]", X, Y, Z) : "-";
        }

        /// <summary>
        /// Gets the elementwise absolute.
        /// </summary>
        public DoublePoint GetElementwiseAbs() {
            return !IsValid ? Invalid : new DoublePoint(Math.Abs(X), Math.Abs(Y), Math.Abs(Z));
        }

        /// <summary>
        /// returns normalized point or invalid point
        /// </summary>
        public DoublePoint GetNormalized() {
            // A zero-length valid vector yields Invalid through the divide-by-zero guard.
            return IsValid ? this / Length : Invalid;
        }

        /// <summary>
        /// Computes dot product with other, or null if either is invalid
        /// </summary>
        public double? Dot(DoublePoint other) {
            return IsValid && other.IsValid ? X * other.X + Y * other.Y + Z * other.Z : (double?)null;
        }

        /// <summary>
        /// Computes the cross product with other, or invalid point if necessary.
        /// </summary>
        public DoublePoint Cross(DoublePoint other) {
            if(!IsValid || !other.IsValid) {
                return Invalid;
            }

            // This is a right-handed cross product, for example X cross Y gives Z.
            var u = Y * other.Z - other.Y * Z;
            var v = Z * other.X - other.Z * X;
            var w = X * other.Y - other.X * Y;

            return new DoublePoint(u, v, w);
        }

        /// <summary>
        /// Rotates about the origin in the XY plane by angle in radians. Z and IsValid are not
        /// carried over, so the result is always valid with Z = 0.
        /// </summary>
        public DoublePoint Rotate(double angle) {
            var cosAngle = Math.Cos(angle);
            var sinAngle = Math.Sin(angle);
            var xx = X * cosAngle - Y * sinAngle;
            var yy = X * sinAngle + Y * cosAngle;
            return new DoublePoint(xx, yy);
        }

        public double? GetGraphDataValue(GraphDataValueType graphDataValueType) {
            switch(graphDataValueType) {
                case GraphDataValueType.PositionX:
                case GraphDataValueType.DisplacementInX:
                case GraphDataValueType.LengthChangeInX:
                case GraphDataValueType.VelocityX:
                case GraphDataValueType.AccelerationX:
                    return NullableX;
                case GraphDataValueType.LengthInX:
                case GraphDataValueType.WidthInX:
                    // Lengths and widths are the magnitude of a component, so the sign is dropped.
                    return IsValid ? Math.Abs(X) : (double?)null;
                case GraphDataValueType.PositionY:
                case GraphDataValueType.DisplacementInY:
                case GraphDataValueType.LengthChangeInY:
                case GraphDataValueType.VelocityY:
                case GraphDataValueType.AccelerationY:
                    return NullableY;
                case GraphDataValueType.LengthInY:
                case GraphDataValueType.WidthInY:
                    return IsValid ? Math.Abs(Y) : (double?)null;
                case GraphDataValueType.PositionZ:
                case GraphDataValueType.DisplacementInZ:
                case GraphDataValueType.LengthChangeInZ:
                case GraphDataValueType.VelocityZ:
                case GraphDataValueType.AccelerationZ:
                    return NullableZ;
                case GraphDataValueType.LengthInZ:
                    return IsValid ? Math.Abs(Z) : (double?)null;
                case GraphDataValueType.DisplacementEuclidean:
                case GraphDataValueType.LengthEuclidean:
                case GraphDataValueType.WidthEuclidean:
                case GraphDataValueType.Velocity:
                case GraphDataValueType.Acceleration:
                    return NullableLength;
                default:
                    // Types that are not point-based, such as ratios, must not be requested from a
                    // point.
                    throw new InvalidOperationException("selected GraphDataValueType cannot be stored in DoublePoint");
            }
        }
    }
}
