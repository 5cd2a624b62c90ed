namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// Describes the different appearances for node markers.
    /// </summary>
    public enum NodeAppearanceType
    {
        /// <summary>
        /// Describes a normal appearance.
        /// </summary>
        Normal,
        /// <summary>
        /// Marks a node as being the first one.
        /// </summary>
        First,
        /// <summary>
        /// Marks a node as being the last one.
        /// </summary>
        Last,
        /// <summary>
        /// Marks a node as being highlighted.
        /// </summary>
        Highlighted
    }
}
