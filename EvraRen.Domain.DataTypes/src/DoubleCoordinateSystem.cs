using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// This struct represents storing of a coordinate system defined by double points.
    /// </summary>
    [DataContract(Name = "DCS")]
    public struct DoubleCoordinateSystem
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the DoubleCoordinateSystem struct.
        /// </summary>
        /// <param name="origin">Origin of the Coordinate system.</param>
        /// <param name="xAxis">Line representing x axis of the coordinate system.</param>
        /// <param name="yAxis">Line representing y axis of the coordinate system.</param>
        public DoubleCoordinateSystem(DoublePoint origin, DoubleLine xAxis, DoubleLine yAxis)
        {
            // Points and lines are copied as given, and validity is not checked here; use IsValid
            // for that.
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
        }
        #endregion

        #region Serialization Properities

        [DataMember(EmitDefaultValue = false, Name = "O")]
        public DoublePoint Origin;

        [DataMember(EmitDefaultValue = false, Name = "XA")]
        public DoubleLine XAxis;

        [DataMember(EmitDefaultValue = false, Name = "YA")]
        public DoubleLine YAxis;

        #endregion

        #region Properties

        /// <summary>
        /// Checks the validity of the coordinate system.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // The struct counts as valid only when the origin and both axes are valid; a
                // default-constructed instance is invalid if its parts' defaults are.
                return Origin.IsValid && XAxis.IsValid && YAxis.IsValid;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks if all the three points of the coordinate system are in the rectangle passed.
        /// </summary>
        public bool ArePointsInRectangle(System.Drawing.Rectangle rectangle)
        {
            // The location of the origin and the two axis are checked
            return (rectangle.Contains(Origin.ToPoint()) &&
                rectangle.Contains(XAxis.StartPoint.ToPoint()) &&
                rectangle.Contains(XAxis.EndPoint.ToPoint()) &&
                rectangle.Contains(YAxis.StartPoint.ToPoint()) &&
                rectangle.Contains(YAxis.EndPoint.ToPoint()));
        }

        /// <summary>
        /// Offsets all the points (origin, xaxis and yaxis)
        /// </summary>
        public DoubleCoordinateSystem OffsetPoints(DoublePoint offset)
        {
            // Both ends of each axis are moved by the same offset, so axis direction and length
            // stay the same. For example, with an offset of (10, 5), an origin at (0, 0) moves to
            // (10, 5).
            return new DoubleCoordinateSystem(Origin + offset, XAxis + offset, YAxis + offset);
        }

        #endregion
    }
}
