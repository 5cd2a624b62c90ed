/*
 * Holds the four corner points of an immutable quadrilateral and serializes them by data contract
 * under short member names. The quad is valid only when every corner is valid. The two operators
 * move the quad by offsetting each corner with the same point, so the shape and the corner order
 * stay unchanged.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Geometry {
    [DataContract(Name = "DQ", Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    [ImmutableObject(true)]
    public struct DoubleQuad {
        /// <summary>
        /// With EmitDefaultValue false, a corner equal to the default DoublePoint is left out of
        /// the serialized form. That default has the same fields as DoublePoint.Invalid.
        /// </summary>
        [DataMember(Name = "P0", EmitDefaultValue = false)]
        public readonly DoublePoint Point0;

        [DataMember(Name = "PX", EmitDefaultValue = false)]
        public readonly DoublePoint PointX;

        [DataMember(Name = "PY", EmitDefaultValue = false)]
        public readonly DoublePoint PointY;

        [DataMember(Name = "PXY", EmitDefaultValue = false)]
        public readonly DoublePoint PointXY;

        public DoubleQuad(DoublePoint point0, DoublePoint pointX, DoublePoint pointY, DoublePoint pointXY) {
            Point0 = point0;
            PointX = pointX;
            PointY = pointY;
            PointXY = pointXY;
        }

        /// <summary>
        /// A single invalid corner makes the whole quad invalid.
        /// </summary>
        public bool IsValid {
            get {
                return Point0.IsValid && PointX.IsValid && PointY.IsValid && PointXY.IsValid;
            }
        }

        /// <summary>
        /// Adds a point to this quad.
        /// </summary>
        /// <param name="quad">The quad.</param>
        /// <param name="pt">The point.</param>
        /// <returns>Resulting quad</returns>
        public static DoubleQuad operator +(DoubleQuad quad, DoublePoint pt) {
            // DoublePoint addition returns Invalid when either operand is invalid, so an invalid
            // pt gives four invalid corners. For example, Point0 (1, 2, 0) plus pt (3, 0, 0) gives
            // (4, 2, 0).
            return new DoubleQuad(quad.Point0 + pt, quad.PointX + pt, quad.PointY + pt, quad.PointXY + pt);
        }

        /// <summary>
        /// Subtracts a point from this quad.
        /// </summary>
        /// <param name="quad">The quad.</param>
        /// <param name="pt">The point.</param>
        /// <returns>Resulting quad</returns>
        public static DoubleQuad operator -(DoubleQuad quad, DoublePoint pt) {
            // The same invalid propagation applies here through DoublePoint subtraction.
            return new DoubleQuad(quad.Point0 - pt, quad.PointX - pt, quad.PointY - pt, quad.PointXY - pt);
        }
    }
}
