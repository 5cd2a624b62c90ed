namespace EvraRen.Domain.Computation
{
    using System;
    using System.Drawing;
    using System.Runtime.Serialization;
    using DataTypes;
    using DataTypes.Geometry;
    #region Class declaration

    /// <summary>
    /// Describes position and optionally size of two coordinate systems with three axes. A typical use 
    /// case is for para-visual optic where two monitors show two (possibly distorted) views of a 3D scene.
    /// </summary>
    [DataContract]
    public class CoordinateSystem3DKeypoints 
    {
        /// <summary>
        /// Do not use. Left for serialization.
        /// </summary>
        internal CoordinateSystem3DKeypoints()
        {
            // default of DoubleCoordinateSystem is zero if it is a struct and null if it is a
            // class, so a deserialized instance relies on the data contract filling both sides.
            Left = default(DoubleCoordinateSystem);
            Right = default(DoubleCoordinateSystem);
        }
        #endregion

        #region Serializable properties

        /// <summary>
        /// Determines whether to align left and right keypoints along X axis.
        /// </summary>
        /// <value>
        /// If true, left and right X coordinates of the keypoints will be equal.
        /// </value>
        [DataMember]
        public bool XAxisAnchored { get; internal set; }

        /// <summary>
        /// Determines whether to align left and right keypoints along Y axis.
        /// </summary>
        /// <value>
        /// If true, left and right Y coordinates of the keypoints will be equal.
        /// </value>
        [DataMember]
        public bool YAxisAnchored { get; internal set; }

        /// <summary>
        /// x0, y0, x, y and an angle are in pixels (xy 2D points), scale is in pixels per mm.
        /// </summary>
        /// <value>
        /// Typically in pixels.
        /// </value>
        [DataMember]
        public DoubleCoordinateSystem Left { get; internal set; }

        /// <summary>
        /// x0, y0, x, y and an angle are in pixels (xy 2D points), scale is in pixels per mm.
        /// </summary>
        /// <value>
        /// Typically in pixels.
        /// </value>
        [DataMember]
        public DoubleCoordinateSystem Right { get; internal set; }

        #endregion
        /// <summary>
        /// The left system is tested only against the left AOI and the right only against the
        /// right; both must pass. If the left check fails, the right one is never evaluated.
        /// </summary>
        internal bool ArePointsInAois(Rectangle leftAoi, Rectangle rightAoi)
        {
            // Containment is decided inside DoubleCoordinateSystem, so its edge rules apply here.
            return Left.ArePointsInRectangle(leftAoi) && Right.ArePointsInRectangle(rightAoi);
        }

        /// <summary>
        /// Offsets are independent per side, so left and right can be shifted by different amounts
        /// to compensate each display separately.
        /// </summary>
        internal void ApplyOffset(DoublePoint leftOffset, DoublePoint rightOffset)
        {
            // The result is assigned back, so OffsetPoints is used as returning a new or shifted
            // system rather than relying on in-place change.
            Left = Left.OffsetPoints(leftOffset);
            Right = Right.OffsetPoints(rightOffset);
        }
    }
}
