namespace OpenGLCanvas3DProps.HUDs
{
    /// <summary>
    /// Scale range type enumeration.
    /// </summary>
    public enum ScaleRangeType
    {
        /// <summary>
        /// Global scale range is used; the same one which mesh uses.
        /// </summary>
        Global,

        /// <summary>
        /// Local scale range is used; the same one which slices use.
        /// </summary>
        Local,

        /// <summary>
        /// Custom, user-defined scale range is used.
        /// </summary>
        Custom,
    }
}
