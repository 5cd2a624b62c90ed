using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Geometry {

    /// <summary>
    /// Represents a 3D line with floating point precision
    /// </summary>
    [DataContract(Name = "DL", Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    [ImmutableObject(true)]
    public struct DoubleLine {
        /// <summary>
        /// EmitDefaultValue false omits default points, which deserialize back to invalid points,
        /// so an invalid line round-trips as invalid.
        /// </summary>
        [DataMember(Name = "SP", EmitDefaultValue = false)]
        public readonly DoublePoint StartPoint;

        [DataMember(Name = "EP", EmitDefaultValue = false)]
        public readonly DoublePoint EndPoint;

        /// <summary>
        /// Invalid instance.
        /// </summary>
        public static readonly DoubleLine Invalid = new DoubleLine(DoublePoint.Invalid, DoublePoint.Invalid);

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleLine"/> struct.
        /// </summary>
        /// <param name="startPoint">The start point.</param>
        /// <param name="endPoint">The end point.</param>
        public DoubleLine(DoublePoint startPoint, DoublePoint endPoint) {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid { get { return StartPoint.IsValid && EndPoint.IsValid; } }

        /// <summary>
        /// Gets the length of the line.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public double Length { get { return StartPoint.DistanceTo(EndPoint); } }

        /// <summary>
        /// Nullable Length is used internally, no need to make it public.
        /// </summary>
        internal double? NullableLength { get { return StartPoint.NullableDistanceTo(EndPoint); } }

        /// <summary>
        /// Gets the vector that this line represents.
        /// </summary>
        /// <value>
        /// The vector.
        /// </value>
        public DoublePoint Vector { get { return EndPoint - StartPoint; } }

        /// <summary>
        /// The result is positive when this line is longer than the reference line.
        /// </summary>
        internal double? AbsoluteLengthChangeTo(DoubleLine referenceLine) {
            if(!IsValid || !referenceLine.IsValid) {
                return null;
            }

            var l0 = NullableLength;
            var l1 = referenceLine.NullableLength;

            return l0.HasValue && l1.HasValue ? l0.Value - l1.Value : (double?)null;
        }

        internal double? RelativeLengthChangeTo(DoubleLine referenceLine) {
            if(!IsValid || !referenceLine.IsValid) {
                return null;
            }

            // Gives a percentage. For example, 10.5 against a reference of 10 gives 5. A
            // zero-length reference divides by zero and yields infinity or NaN, not null.
            var absoluteChange = AbsoluteLengthChangeTo(referenceLine) * 100.0;
            var referenceLength = referenceLine.NullableLength;

            return absoluteChange.HasValue && referenceLength.HasValue ? absoluteChange.Value / referenceLength.Value : (double?)null;
        }

        /// <summary>
        /// Gets the angle of this line and another line in the radians.
        /// </summary>
        /// <param name="otherLine">The other line.</param>
        /// <returns>Angle in radians if both lines are valid; otherwise <c>null</c>.</returns>
        public double? AngleRadTo(DoubleLine otherLine) {
            if(!IsValid || !otherLine.IsValid) {
                return null;
            }

            var dirVector = Vector;
            var otherDirVector = otherLine.Vector;

            // For zero-length vectors this divides by zero and cosPhi becomes NaN; the clamp does
            // not remove NaN.
            var cosPhi = (dirVector.X * otherDirVector.X + dirVector.Y * otherDirVector.Y + dirVector.Z * otherDirVector.Z)
                / (dirVector.Length * otherDirVector.Length);

            // Rounding can push the ratio slightly beyond ±1, where Acos would return NaN.
            var clampledCosPhi = Math.Min(Math.Max(cosPhi, -1.0), 1.0);

            return Math.Acos(clampledCosPhi);
        }

        /// <summary>
        /// Adds a point to this line.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="pt">The point.</param>
        /// <returns>Resulting line</returns>
        public static DoubleLine operator +(DoubleLine line, DoublePoint pt) {
            return new DoubleLine(line.StartPoint + pt, line.EndPoint + pt);
        }

        /// <summary>
        /// Subtracts a point from this line.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="pt">The point.</param>
        /// <returns>Resulting line</returns>
        public static DoubleLine operator -(DoubleLine line, DoublePoint pt) {
            return new DoubleLine(line.StartPoint - pt, line.EndPoint - pt);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj) {
            if(!(obj is DoubleLine))
                return false;

            var other = (DoubleLine)obj;

            return other.StartPoint.Equals(StartPoint) && other.EndPoint.Equals(EndPoint);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode() {
            // The hash uses exact coordinates, but Equals compares with a tolerance, so nearly
            // equal lines may hash differently.
            return ((17 * StartPoint.GetHashCode()) + (7 * EndPoint.GetHashCode())) + 29;
        }

        internal DoublePoint Intersect2D(DoubleLine other) {
            if(!IsValid || !other.IsValid) {
                return DoublePoint.Invalid;
            }

            //do the line intersect?
            var a1 = EndPoint.Y - StartPoint.Y;
            var b1 = StartPoint.X - EndPoint.X;
            var c1 = a1 * (StartPoint.X) + b1 * (StartPoint.Y);

            var a2 = other.EndPoint.Y - other.StartPoint.Y;
            var b2 = other.StartPoint.X - other.EndPoint.X;
            var c2 = a2 * (other.StartPoint.X) + b2 * (other.StartPoint.Y);

            var denominator = a1 * b2 - a2 * b1;

            // This catches only an exactly zero denominator; nearly parallel lines still return a
            // distant point.
            if(Math.Abs(denominator) < double.Epsilon) {
                //denominator is zero, the lines are parallel
                return DoublePoint.Invalid;
            }

            var px = (b2 * c1 - b1 * c2) / denominator;
            var py = (a1 * c2 - a2 * c1) / denominator;

            return new DoublePoint(px, py);
        }

        /// <summary>
        /// The default middlePoint is invalid, which selects this line's midpoint. For example,
        /// resizing (0,0)-(4,0) to length 2 gives (1,0)-(3,0).
        /// </summary>
        internal DoubleLine Resize(double newLength, DoublePoint middlePoint = default(DoublePoint)) {
            if(!middlePoint.IsValid) {
                middlePoint = (StartPoint + EndPoint) * 0.5;
            }


            var directionVector = (EndPoint - StartPoint).GetNormalized() * newLength;

            var startPoint = middlePoint - (directionVector * 0.5);
            var endPoint = middlePoint + (directionVector * 0.5);

            return new DoubleLine(startPoint, endPoint);
        }
    }

    /// <summary>
    /// Describes the line y = A + B*x, where A is the intercept and B is the slope.
    /// </summary>
    public struct DoubleLineEquation {
        public double A;
        public double B;

        public DoubleLineEquation(double a, double b) {
            this.A = a;
            this.B = b;
        }

        public DoubleLineEquation(DoublePoint p1, DoublePoint p2) {
            // For a vertical pair with equal X values the slope comes out infinite or NaN.
            this.B = (p2.Y - p1.Y) / (p2.X - p1.X);
            this.A = p1.Y - this.B * p1.X;
        }

        public double GetY(double x) {
            return A + B * x;
        }
    }
}
