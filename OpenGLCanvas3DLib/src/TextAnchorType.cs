namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// The point of a text's bounding rectangle that is placed at the text position.
    /// </summary>
    public enum TextAnchorType
    {
        BottomLeft,
        TopRight,
        Center,
        Bottom
    }
}
