/*
 * Draws a polyline through a start node, any divider nodes and an end node, in that order. It
 * renders the nodes unless PlainLineOnly is set, and draws a segment between each pair of
 * consecutive nodes that are both visible. Optional DivisionLabels are placed at segment
 * midpoints. GetAllNodes builds the ordered chain that rendering, labelling and Center all use.
 */
using System.Collections.Generic;
using System.Linq;
using OpenGLCanvas3DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DProps.Components
{
    public class PolylineComponent : LineComponent
    {
        private readonly List<NodeComponent> _dividerNodes = new List<NodeComponent>();

        public PolylineComponent()
        { }

        public PolylineComponent(NodeComponent startNode, NodeComponent endNode, params NodeComponent[] dividerNodes)
            : base(startNode, endNode)
        {
            _dividerNodes.AddRange(dividerNodes);
        }

        /// <summary>
        /// Returns the live list, so adding or removing items here changes what is rendered.
        /// </summary>
        public IList<NodeComponent> DividerNodes
        {
            get { return _dividerNodes; }
        }

        public string[] DivisionLabels { get; set; }

        public override PointF3D Center
        {
            get
            {
                // At least one node must be visible, because Enumerable.Average throws on an empty
                // sequence.
                NodeComponent[] allNodes = GetAllNodes().Where(item => item.Visible).ToArray();
                return new PointF3D(
                    allNodes.Average(item => item.Position.X),
                    allNodes.Average(item => item.Position.Y),
                    allNodes.Average(item => item.Position.Z));
            }
        }

        /// <summary>
        /// Builds a new list on every call in chain order: start, dividers, end. With two dividers
        /// this gives four nodes and three segments.
        /// </summary>
        internal IList<NodeComponent> GetAllNodes()
        {
            List<NodeComponent> allNodes = new List<NodeComponent> {StartNode};
            allNodes.AddRange(DividerNodes);
            allNodes.Add(EndNode);
            return allNodes;
        }

        internal override void RenderText(GLRenderingService3D renderService)
        {
            if (DivisionLabels != null)
            {
                IList<NodeComponent> allNodes = GetAllNodes();
                // Label i belongs to the segment from node i to node i+1. Extra labels are ignored
                // and missing ones leave later segments blank. With three segments and five
                // labels, only the first three are drawn.
                for (int i = 0; i < allNodes.Count-1 && i < DivisionLabels.Length; i++)
                {
                    NodeComponent node1 = allNodes[i];
                    NodeComponent node2 = allNodes[i+1];
                    // A hidden endpoint suppresses that label, but indexing still advances, so the
                    // remaining labels stay on their own segments.
                    if (node1.Visible && node2.Visible)
                       renderService.RenderText((node1.Position + node2.Position)*0.5f, TextColor, FontType, DivisionLabels[i], TextAnchorType.Center);
                }
            }

            base.RenderText(renderService);
        }

        // Invoked automatically by base.
        protected override void DoRender(GLRenderingService3D renderService)
        {
            // The same ordered chain is used for nodes and segments so both stay aligned.
            var allNodes = GetAllNodes();
            if (!PlainLineOnly)
            {
                foreach (var node in allNodes)
                    node.Render(renderService);
            }

            for (int i = 0; i < allNodes.Count - 1; i++)
            {
                NodeComponent node1 = allNodes[i];
                NodeComponent node2 = allNodes[i + 1];
                // A hidden node breaks the line on both sides rather than bridging to the next
                // visible node.
                if (node1.Visible && node2.Visible)
                    renderService.RenderLine(node1.Position, node2.Position, LineColor, LineWidth, false);
            }
        }
    }
}
