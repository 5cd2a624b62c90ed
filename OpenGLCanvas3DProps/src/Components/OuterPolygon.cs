using System;
using OpenGLCanvasBase;
using OpenGLCanvas3DLib;
using System.Drawing;

namespace OpenGLCanvas3DProps.Components
{
    /// <summary>
    /// Quad component defined only by nodes and their texture coordinates - texture is the priority.
    /// </summary>
    public class OuterPolygon : PolygonComponent
    {
        /// <summary>
        /// Default color of polygon outline.
        /// </summary>
        public static readonly Color DefaultOutlineColor = Color.Black;

        /// <summary>
        /// Initializes a new instance of the <see cref="OuterPolygon"/> class.
        /// </summary>
        public OuterPolygon()
        {
            OutlineColor = DefaultOutlineColor;
            // The default outline width is 3 and is not exposed as a constant.
            OutlineWidth = 3f;
        }

        /// <summary>
        /// Creates newly initialized textured quad.
        /// </summary>
        /// <param name="topLeft">Top left corner of the quad.</param>
        /// <param name="size">Size of the quad.</param>
        /// <param name="flipY">Whether to flip the quad in Y axis.</param>
        /// <param name="yOffset">Y offset in the texture.</param>
        /// <returns></returns>
        public static OuterPolygon CreateTexturedQuad(System.Drawing.PointF topLeft, System.Drawing.SizeF size, bool flipY, 
            float yOffset)
        {
            OuterPolygon quad = new OuterPolygon();
            // The two triangles 0-1-2 and 0-2-3 cover the quad, with nodes ordered clockwise from
            // the top left.
            quad.SetIndices(new uint[] { 0, 1, 2, 0, 2, 3 });

            // The V coordinate is yOffset or 1 - yOffset depending on flipY. With flipY false and
            // yOffset 0.1, the top row uses V 0.1 and the bottom row uses V 0.9.
            quad.Nodes.Add(new NodeComponent(new PointF3D(topLeft.X, topLeft.Y, 0), new System.Drawing.PointF(0, flipY ? 1 - yOffset : yOffset)));
            quad.Nodes.Add(new NodeComponent(new PointF3D(topLeft.X + size.Width, topLeft.Y, 0), new System.Drawing.PointF(1, flipY ? 1 - yOffset : yOffset)));
            quad.Nodes.Add(new NodeComponent(new PointF3D(topLeft.X + size.Width, topLeft.Y + size.Height, 0), new System.Drawing.PointF(1, flipY ? yOffset : 1 - yOffset)));
            quad.Nodes.Add(new NodeComponent(new PointF3D(topLeft.X, topLeft.Y + size.Height, 0), new System.Drawing.PointF(0, flipY ? yOffset : 1 - yOffset)));

            return quad;
        }

        /// <summary>
        /// Indicates whether nodes of the quad are displayed.
        /// </summary>
        public bool DisplayNodes { get; set; }

        /// <summary>
        /// Indicates whether outline of the quad is displayed.
        /// </summary>
        public bool DisplayOutline { get; set; }

        /// <summary>
        /// Color of the single rendered quad.
        /// </summary>
        public Color OutlineColor { get; set; }

        /// <summary>
        /// Width of the quad outline.
        /// </summary>
        public float OutlineWidth { get; set; }

        /// <summary>
        /// Normally, texture is used when rendering; this can be overriden by specifying concrete override color.
        /// </summary>
        public Color OverrideColor { get; set; }
        
        protected override void DoRender(GLRenderingService3D renderService)
        {
            // Render the quad itself.
            if (DisplayNodes)
            {
                // All nodes are drawn here, including hidden ones, because Visible is not checked
                // before calling Render.
                foreach (var node in _nodes)
                    node.Render(renderService);
            }

            // Color.Empty is the marker for no override, so a transparent or black OverrideColor
            // still overrides the texture.
            if (OverrideColor != Color.Empty)
                renderService.RenderTriangles(ExtractPositions(), _indices, OverrideColor, false);
            else                
                renderService.RenderTexturedTriangles(ExtractPositions(), ExtractTexCoords(), _indices);

            if (DisplayOutline)
            {
                for (int i = 0; i < _nodes.Count; i++)
                {
                    // The modulo wraps from the last node back to the first to close the outline.
                    // An edge is skipped if either of its end nodes is hidden.
                    if (_nodes[i].Visible && _nodes[(i + 1) % _nodes.Count].Visible)
                    {
                        renderService.RenderLine(_nodes[i].Position, _nodes[(i + 1) % _nodes.Count].Position, OutlineColor, OutlineWidth, false);
                    }
                }
            }

            RenderVectors(renderService);
            if (!renderService.HideLabels && !String.IsNullOrEmpty(Name))
                renderService.RenderText(Center, TextColor, FontType, Name, TextAnchorType.Bottom);
        }
    }
}
