using System.Drawing;


namespace OpenGLCanvas2DProps.Overlays
{
    /// <summary>
    /// Represents chunk data usually being sent to the FIS.
    /// </summary>
    internal struct ImageGridData
    {
        /// <summary>
        /// Contains a list of positions to set up a chunk.
        /// </summary>
        public PointF[] Positions;
        /// <summary>
        /// Contains a list of texture coordinates to set up a chunk.
        /// </summary>
        public PointF[] TexCoords;
        /// <summary>
        /// Contains a list of indices - the chunks indices.
        /// </summary>
        public uint[] Indices;
    }
}
