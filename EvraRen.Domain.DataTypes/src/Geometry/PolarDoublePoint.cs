/*
 * Holds an immutable polar value (radius Rho and angle Phi in radians) with a validity flag, and
 * does element-wise arithmetic on it. Every operator and accessor checks the flag first: an
 * invalid operand makes the result Invalid, and the nullable accessors return null, so gaps carry
 * through sums, differences and scaling instead of turning into zeros. GetGraphDataValue maps a
 * requested GraphDataValueType onto the radius or the angle, in radians or degrees, signed or
 * absolute.
 */
using System;
using System.ComponentModel;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Geometry
{
    [ImmutableObject(true)]
    public struct PolarDoublePoint : IGraphDataProvider
    {
        /// <summary>
        /// Private, so callers read the parts only through the nullable accessors;
        /// default(PolarDoublePoint) has this set to false.
        /// </summary>
        private readonly bool IsValid;
        private readonly double Rho;
        private readonly double Phi;

        /// <summary>
        /// Never assigned, so it is the default value: not valid, with Rho and Phi both zero.
        /// </summary>
        public static readonly PolarDoublePoint Invalid;

        public PolarDoublePoint(bool isValid, double rho, double phi)
        {
            this.IsValid = isValid;
            this.Rho = rho;
            this.Phi = phi;
        }

        public PolarDoublePoint(double rho, double phi)
            : this(true, rho, phi)
        {
        }

        public double? NullableRho
        {
            get { return IsValid ? Rho : (double?)null; }
        }

        public double? NullablePhiRad
        {
            get { return IsValid ? Phi : (double?)null; }
        }

        public double? NullablePhiDeg
        {
            // Converts radians to degrees, e.g. Phi = π/2 gives 90.
            get { return IsValid ? Phi / Math.PI * 180d : (double?)null; }
        }

        /// <summary>
        /// Adds radius to radius and angle to angle rather than adding vectors, so (1, π/2) + (1,
        /// π/2) gives (2, π).
        /// </summary>
        public static PolarDoublePoint operator +(PolarDoublePoint p0, PolarDoublePoint p1)
        {
            return p0.IsValid && p1.IsValid ? new PolarDoublePoint(p0.Rho + p1.Rho, p0.Phi + p1.Phi) : Invalid;
        }

        public static PolarDoublePoint operator -(PolarDoublePoint p)
        {
            return p.IsValid ? new PolarDoublePoint(-p.Rho, -p.Phi) : Invalid;
        }

        public static PolarDoublePoint operator -(PolarDoublePoint p0, PolarDoublePoint p1)
        {
            return p0.IsValid && p1.IsValid ? p0 + -p1 : Invalid;
        }

        public static PolarDoublePoint operator *(PolarDoublePoint p, double factor)
        {
            return p.IsValid ? new PolarDoublePoint(p.Rho * factor, p.Phi * factor) : Invalid;
        }

        public static PolarDoublePoint operator /(PolarDoublePoint p0, double divider)
        {
            // double.Epsilon is the smallest positive double, so only a zero divider of either
            // sign yields Invalid; otherwise this multiplies by the reciprocal, and an invalid p0
            // still comes back as Invalid from the multiply.
            return Math.Abs(divider) < double.Epsilon ? Invalid : p0 * (1d / divider);
        }

        public PolarDoublePoint GetElementwiseAbs()
        {
            return IsValid ? new PolarDoublePoint(Math.Abs(Rho), Math.Abs(Phi)) : Invalid;
        }

        /// <summary>
        /// Length and width types return the absolute value, and every other listed type returns
        /// the signed value; any type outside these groups throws InvalidOperationException.
        /// </summary>
        public double? GetGraphDataValue(GraphDataValueType graphDataValueType)
        {
            switch (graphDataValueType)
            {
                case GraphDataValueType.PositionRho:
                case GraphDataValueType.DisplacementInRho:
                case GraphDataValueType.LengthChangeInRho:
                case GraphDataValueType.VelocityRho:
                case GraphDataValueType.AccelerationRho:
                    return NullableRho;

                case GraphDataValueType.LengthInRho:
                case GraphDataValueType.WidthInRho:
                    return IsValid ? Math.Abs(Rho) : (double?) null;

                case GraphDataValueType.PositionPhiRadians:
                case GraphDataValueType.DisplacementInPhiRadians:
                case GraphDataValueType.LengthChangeInPhiRadians:
                case GraphDataValueType.VelocityPhiRadians:
                case GraphDataValueType.AccelerationPhiRadians:
                    return NullablePhiRad;

                case GraphDataValueType.LengthInPhiRadians:
                case GraphDataValueType.WidthInPhiRadians:
                    return IsValid ? Math.Abs(Phi) : (double?) null;

                case GraphDataValueType.PositionPhiDegrees:
                case GraphDataValueType.DisplacementInPhiDegrees:
                case GraphDataValueType.LengthChangeInPhiDegrees:
                case GraphDataValueType.VelocityPhiDegrees:
                case GraphDataValueType.AccelerationPhiDegrees:
                    return NullablePhiDeg;

                case GraphDataValueType.LengthInPhiDegrees:
                case GraphDataValueType.WidthInPhiDegrees:
                    // NullablePhiDeg.Value is read only after the IsValid check, so it cannot
                    // throw here.
                    return IsValid ? Math.Abs(NullablePhiDeg.Value) : (double?) null;

                default:
                    throw new InvalidOperationException("selected GraphDataValueType cannot be stored in PolarDoublePoint");
            }
        }
    }
}
