namespace EvraRen.Domain.Computation
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.Serialization;
    using DataTypes.Geometry;

    /// <summary>
    /// A matrix for projection 2d surface of two monitors to a common surface of 3d parallel optics.
    /// A user defines projection at key detected points.
    /// </summary>
    [DataContract]
    // ReSharper disable once InconsistentNaming
    public class CoordinateSystem3DCustomPoints
    {
        #region Constructors

        /// <summary>
        /// The four arrays are stored as given, without copying and without a length check; callers
        /// keep index i meaning the same point in every array.
        /// </summary>
        internal CoordinateSystem3DCustomPoints(string[] names, DoublePoint[] pointsMm,
            DoublePoint[] leftPointsPx, DoublePoint[] rightPointsPx)
        {
            // Only nulls are rejected; empty arrays are accepted.
            if (names == null) { throw new ArgumentNullException("names"); }
            if (pointsMm == null) { throw new ArgumentNullException("pointsMm"); }
            if (leftPointsPx == null) { throw new ArgumentNullException("leftPointsPx"); }
            if (rightPointsPx == null) { throw new ArgumentNullException("rightPointsPx"); }
            Names = names;
            PointsMm = pointsMm;
            LeftPointsPx = leftPointsPx;
            RightPointsPx = rightPointsPx;
        }
        #endregion

        #region Serializeable Properties
        /// <summary>
        /// A name to identify projection adjustment surface.
        /// </summary>
        [DataMember]
        public string[] Names { get; private set; }

        /// <summary>
        /// The points in the real world.
        /// </summary>
        /// <value>
        /// Typically millimeters.
        /// </value>
        [DataMember]
        public DoublePoint[] PointsMm { get; private set; }

        /// <summary>
        /// The points detected on a left display.
        /// </summary>
        /// <value>
        /// Typically pixels.
        /// </value>
        [DataMember]
        public DoublePoint[] LeftPointsPx { get; private set; }

        /// <summary>
        /// The points detected on a right display.
        /// </summary>
        /// <value>
        /// Typically pixels.
        /// </value>
        [DataMember]
        public DoublePoint[] RightPointsPx { get; private set; }
        #endregion

        internal bool ArePointsInAois(Rectangle leftAoi, Rectangle rightAoi)
        {
            // Each point is converted with ToPoint before the test, so containment is judged on
            // integer coordinates. Rectangle.Contains includes the left and top edges but excludes
            // the right and bottom ones. Empty point arrays always pass.
            return LeftPointsPx.All(pt => leftAoi.Contains(pt.ToPoint()))
                   && RightPointsPx.All(pt => rightAoi.Contains(pt.ToPoint()));
        }
    }
}
