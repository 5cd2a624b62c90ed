namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// Describes the possible directions for batch-defined training lines.
    /// </summary>
    public enum LineDirection
    {
        /// <summary>
        /// Describes a vertical line.
        /// </summary>
        Vertical,
        /// <summary>
        /// Describes a horizontal line.
        /// </summary>
        Horizontal
    }
}
