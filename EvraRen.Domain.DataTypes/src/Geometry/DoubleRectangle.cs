using EvraRen.Utilities.Contracts;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Geometry {

    /// <summary>
    /// Represents rectangle or box with floating point precision
    /// </summary>
    [DataContract(Name = "DR", Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    [ImmutableObject(true)]
    public struct DoubleRectangle {

        /// <summary>
        /// TopLeft holds the minimum and BottomRight the maximum on every axis. IsPointInside
        /// depends on that ordering.
        /// </summary>
        [DataMember(Name = "TL", EmitDefaultValue = false)]
        public readonly DoublePoint TopLeft;

        [DataMember(Name = "BR", EmitDefaultValue = false)]
        public readonly DoublePoint BottomRight;

        /// <summary>
        /// The dimensions are full extents centered on center. For example, center (10,10) with
        /// width 4 gives X from 8 to 12.
        /// </summary>
        public DoubleRectangle(DoublePoint center, double width, double height, double depth = 0.0) {
            if(center.IsValid) {
                TopLeft = new DoublePoint(center.X - width / 2.0, center.Y - height / 2.0, center.Z - depth / 2.0);
                BottomRight = new DoublePoint(center.X + width / 2.0, center.Y + height / 2.0, center.Z + depth / 2.0);
            } else {
                // An invalid center leaves both corners at default, which are invalid points.
                TopLeft = default(DoublePoint);
                BottomRight = default(DoublePoint);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleRectangle" /> struct.
        /// </summary>
        /// <param name="topLeft">The top left.</param>
        /// <param name="bottomRight">The bottom right.</param>
        public DoubleRectangle(DoublePoint topLeft, DoublePoint bottomRight) {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid { get { return TopLeft.IsValid && BottomRight.IsValid; } }

        public DoublePoint Center {
            get {
                // This returns Invalid if either corner is invalid.
                return (TopLeft + BottomRight) / 2.0;
            }
        }

        /// <summary>
        /// Width, Height and Depth do not check IsValid and are negative if the corners are
        /// reversed.
        /// </summary>
        public double Width { get { return BottomRight.X - TopLeft.X; } }
        public double Height { get { return BottomRight.Y - TopLeft.Y; } }
        public double Depth { get { return BottomRight.Z - TopLeft.Z; } }

        /// <summary>
        /// The tolerance widens the box on every side, and boundary points count as inside.
        /// Validity is not checked, so an invalid point is tested using its stored coordinates.
        /// </summary>
        public bool IsPointInside(DoublePoint point, double tolerance) {
            LegacyContract.Requires<System.ArgumentException>(tolerance >= 0);
            return IsLessOrEqual(TopLeft, point, tolerance) && IsLessOrEqual(point, BottomRight, tolerance);
        }

        private static bool IsLessOrEqual(DoublePoint a, DoublePoint b, double tolerance) {
            return a.X <= b.X + tolerance && a.Y <= b.Y + tolerance && a.Z <= b.Z + tolerance;
        }

    }
}
