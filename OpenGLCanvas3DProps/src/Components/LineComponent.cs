/*
 * Models a line between two node components. DoRender draws both nodes unless PlainLineOnly is
 * set, then the segment between them. Center gives a label anchor that falls back to one node when
 * the other is hidden, and RenderText draws the name there through its own call.
 */
using System.Drawing;
using OpenGLCanvas3DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DProps.Components
{
    public class LineComponent : GLComponentBase
    {
        public LineComponent()
            : this(new NodeComponent(), new NodeComponent())
        { }

        /// <summary>
        /// The component keeps the given node references as they are passed in and does not copy
        /// them.
        /// </summary>
        public LineComponent(NodeComponent startNode, NodeComponent endNode)
        {
            StartNode = startNode;
            EndNode = endNode;
            LineColor = DefaultLineColor;
            LineWidth = 3.0f;
            TextColor = DefaultTextColor;
        }

        public NodeComponent StartNode { get; set; }
        public NodeComponent EndNode { get; set; }
        public Color LineColor { get; set; }
        public float LineWidth { get; set; }
        public Color TextColor { get; set; }
        public bool PlainLineOnly { get; set; }

        public override PointF3D Center
        {
            get
            {
                // When EndNode is hidden, StartNode's position is returned even if StartNode is
                // hidden too.
                if (!EndNode.Visible)
                    return StartNode.Position;
                if (!StartNode.Visible)
                    return EndNode.Position;
                // Midpoint of the two ends: (0,0,0) and (2,4,6) give (1,2,3).
                return (StartNode.Position + EndNode.Position) * 0.5f;
            }
        }

        internal virtual void RenderText(GLRenderingService3D renderService)
        {
            // Nothing is drawn when the service hides labels or Name is null or empty.
            if (!renderService.HideLabels && !string.IsNullOrEmpty(Name))
            {
                renderService.RenderText(Center, TextColor, FontType, Name, TextAnchorType.Center);
            }
        }

        protected override void DoRender(GLRenderingService3D renderService)
        {
            if (!PlainLineOnly)
            {
                StartNode.Render(renderService);
                EndNode.Render(renderService);
            }
            // The segment needs both ends visible, but the nodes themselves are still passed to
            // Render either way.
            if (StartNode.Visible && EndNode.Visible)
            {
                renderService.RenderLine(StartNode.Position, EndNode.Position, LineColor, LineWidth, false);
            }
        }

        public static readonly Color DefaultLineColor = Color.Black;
        public static readonly Color DefaultTextColor = Color.Gold;
        /// <summary>
        /// One font instance is shared by every line's label.
        /// </summary>
        public static readonly Font FontType = new Font("Verdana", 12.0f, FontStyle.Bold);
    }
}
