namespace OpenGLCanvas3DProps.Overlays
{
    /// <summary>
    /// Polygon visibility type enumeration.
    /// </summary>
    public enum PolygonVisibilityType
    {
        /// <summary>
        /// All polygons are visible.
        /// </summary>
        All,

        /// <summary>
        /// Only outer polygons are visible.
        /// </summary>
        OuterOnly,

        /// <summary>
        /// Only inner polygons are visible.
        /// </summary>
        InnerOnly,

        /// <summary>
        /// No polygons are visible.
        /// </summary>
        None,
    }
}
