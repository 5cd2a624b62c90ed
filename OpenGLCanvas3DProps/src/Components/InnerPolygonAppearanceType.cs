namespace OpenGLCanvas3DProps.Components
{
    /// <summary>
    /// Enumeration specifying rendering mode of an interpolated polygon.
    /// </summary>
    public enum InnerPolygonAppearanceType
    {
        /// <summary>
        /// Polygon rendered using both texture and node values.
        /// </summary>
        TextureAndValueMappedPolygon,
        
        /// <summary>
        /// Polygon rendered using texture only.
        /// </summary>
        TexturedPolygon,
        
        /// <summary>
        /// Polygon rendered using values only.
        /// </summary>
        ValueMappedPolygon,

        /// <summary>
        /// Value-mapped triangles with plain mesh rendered first to simulated larger tickness.
        /// </summary>
        ValueMappedPolygonWithPlainMesh,

        /// <summary>
        /// Polygon rendered using plain color.
        /// </summary>
        PlainPolygon,

        /// <summary>
        /// Value-mapped mesh.
        /// </summary>
        ValueMappedMesh,

        /// <summary>
        /// Plain mesh which is a mesh covering same area as the plain polygon, but only using lines of one color not making use of triangles
        /// and polygons regardless of the result.
        /// </summary>
        PlainMesh,

        /// <summary>
        /// Polygon rendered as a value-mapped point cloud (no connections between individual points).
        /// </summary>
        ValueMappedPointCloud,

        /// <summary>
        /// Polygon rendered as a plain point cloud (no connections between individual points).
        /// </summary>
        PlainPointCloud,
    }
}
