/*
 * Renders a filled, outlined polygon from a list of node markers and draws the node markers too
 * unless HideNodes is set. It supports hit tests on both the whole shape and individual nodes.
 * IsUnfinished switches to an in-progress look: the first and last nodes get distinct appearances,
 * the closing edge is omitted and the edge into the last node is drawn thinner.
 */
using System;
using System.Drawing;
using System.Linq;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Components
{
    public class ColoredPolygon : PolygonComponent
    {
        public static readonly Font FontType = new Font("Verdana", 12, FontStyle.Bold);
        public static readonly Color DefaultBaseColor = Color.Gray;
        public static readonly Color LineColor = Color.Black;
        public static readonly float LineWidth = 2.5f;
        
        public ColoredPolygon() : this(DefaultBaseColor) { }

        public ColoredPolygon(Color baseColor, float opacity = .5f)
        {
            BaseColor = baseColor;
            // Opacity becomes an alpha of (int)(255 * Opacity) when filling, so it must stay
            // within 0..1 or Color.FromArgb throws. The default 0.5 gives 127.
            Opacity = opacity;

            VectorDotsVisible = false;
        }

        public Color BaseColor { get; set; }
        public float Opacity { get; set; }
        public bool IsUnfinished { get; set; }
        public bool HideNodes { get; set; }

        protected override void DoRender(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, OpenGLCanvasBase.ManagedShader activeShader)
        {
            // Invalid nodes are left out of the filled outline.
            var renderNodes = _nodes.Where(item => item.IsValid).Select(item => item.Position).ToArray();

            if (!HideNodes)
            {
                foreach (var node in _nodes)
                {
                    if (!node.IsValid) continue;

                    // Last is checked before First, so an unfinished polygon with a single node
                    // shows that node as Last.
                    if (IsUnfinished && node == _nodes.Last())
                    {
                        node.Appearance = NodeAppearanceType.Last;
                    }
                    else if (IsUnfinished && node == _nodes.First())
                    {
                        node.Appearance = NodeAppearanceType.First;
                    }
                    else
                    {
                        node.Appearance = NodeAppearanceType.Normal;
                    }

                    node.Render(renderingSettings, renderService);
                }
            }

            renderService.SetCurrentLayer(LayerType.AdminLevelArea);
            renderService.RenderPolygon(renderNodes, Color.FromArgb((int)(255 * Opacity), BaseColor));

            renderService.SetCurrentLayer(LayerType.AdminLevelLine);
            // Edge j joins node j to node j+1, wrapping back to node 0. With 4 unfinished nodes,
            // edges 0-1 and 1-2 are full width, 2-3 is half width and the closing edge 3-0 is
            // skipped. Any edge touching an invalid node is skipped.
            for (int j = 0; j < _nodes.Count; ++j)
            {
                if (j == _nodes.Count - 1 && IsUnfinished) continue;
                if (!_nodes[j].IsValid || !_nodes[(j + 1) % _nodes.Count].IsValid) continue;

                renderService.RenderLine(
                    _nodes[j].Position,
                    _nodes[(j + 1) % _nodes.Count].Position,
                    LineColor,
                    j == _nodes.Count - 2 && IsUnfinished ? LineWidth * .5f : LineWidth,
                    false);
            }

            RenderVectors(renderService, renderingSettings);
            RenderText(renderService, renderingSettings);
        }

        internal NodeMarker GetHitNodeIfAny(PointF location)
        {
            if (HideNodes) return null;

            // Searches from the last node back, the reverse of drawing order, so where nodes
            // overlap the one drawn later wins. No node can be hit while HideNodes is set.
            foreach (var node in _nodes.AsEnumerable().Reverse())
            {
                if (node.HitTest(location)) return node;
            }

            return null;
        }

        internal override bool HitTest(PointF location)
        {
            var vertices = Nodes.Select(item => item.Position).ToArray();
            return CanvasUtils.PointInPolygonTest(location, vertices);
        }
    }
}
