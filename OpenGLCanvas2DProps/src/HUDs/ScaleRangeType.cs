namespace OpenGLCanvas2DProps.HUDs
{
    /// <summary>
    /// Describes the different scale range types.
    /// </summary>
    public enum ScaleRangeType
    {
        /// <summary>
        /// The global pixel range of the image is used to generate boundaries.
        /// </summary>
        Global,
        /// <summary>
        /// CrossHairs intersections are considered to determine the value boundaries. This means that only the logical window portion defined by the crosshair position
        /// is considered for rendering scales and that scales adapt to crosshair movements.
        /// </summary>
        Local,
        /// <summary>
        /// Boundaries are set via a protocol based on user-defined interval and margins. Mainly used for projections.
        /// </summary>
        Custom
    }
}
