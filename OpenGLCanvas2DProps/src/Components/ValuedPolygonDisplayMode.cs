namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// Describes the different display modes for valued polygons.
    /// </summary>
    public enum ValuedPolygonDisplayMode
    {
        /// <summary>
        /// Describes the default value mapping mode only.
        /// </summary>
        PolygonOnly,
        /// <summary>
        /// Describes the fixed mesh mode only.
        /// </summary>
        MeshOnly,
        /// <summary>
        /// Describes value mapping mode with fixed mesh beneath.
        /// </summary>
        PolygonWithMesh
    }
}
