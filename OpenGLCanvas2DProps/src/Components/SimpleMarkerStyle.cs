namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// Describes the different styles in which markers can be rendered.
    /// </summary>
    public enum SimpleMarkerStyle
    {
        /// <summary>
        /// Describes a straight-line gradient fill with rectangular outline.
        /// </summary>
        Square,

        /// <summary>
        /// Describes a solid circle outline with background highlight.
        /// </summary>
        Circle
    }
}
