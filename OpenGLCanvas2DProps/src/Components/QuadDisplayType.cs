namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// Describes the different appearances for quad HUD components.
    /// </summary>
    public enum QuadDisplayType
    {
        /// <summary>
        /// Describes a filled quad.
        /// </summary>
        Fill,
        /// <summary>
        /// Describes a quad with outline only.
        /// </summary>
        Outline,
        /// <summary>
        /// Describes a quad drawn by its lines only, whose area grabs the whole quad.
        /// </summary>
        None,
        /// <summary>
        /// Describes a quad drawn with its template markers and fill.
        /// </summary>
        Template
    }
}
