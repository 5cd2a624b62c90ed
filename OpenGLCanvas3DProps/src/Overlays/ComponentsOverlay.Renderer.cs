/*
 * Holds nodes, lines, polylines and outer and inner polygons, and draws them through the base
 * overlay's render service with an optional color-scale texture and image texture. Texture setters
 * dispose the held reference, store a copy of the new one, and push its identifier to the renderer
 * on the render-context thread. SetAsReference records node positions, and DoRender draws a line
 * from each recorded position to the node at the same index in MainNodes. PolygonVisibility
 * decides which polygons are drawn and which nodes count as main nodes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OpenGLCanvas3DLib;
using OpenGLCanvas3DProps.Components;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DProps.Overlays
{
    public class ComponentsOverlay : GLSceneOverlayBase
    {
        public static readonly Color DefaultLineColor = Color.BlueViolet;

        /// <summary>
        /// Each texture reference is owned by this overlay: it is disposed on replacement, on null
        /// assignment and in Destroy.
        /// </summary>
        CountedRef<ManagedTexture> _colorScaleTexture;
        CountedRef<ManagedTexture> _imageTexture;

        readonly List<NodeComponent> _nodes = new List<NodeComponent>();
        readonly List<LineComponent> _lines = new List<LineComponent>();
        readonly List<PolylineComponent> _polylines = new List<PolylineComponent>();
        readonly List<OuterPolygon> _outerPolys = new List<OuterPolygon>();
        readonly List<InnerPolygon> _innerPolys = new List<InnerPolygon>();

        /// <summary>
        /// Positions captured by SetAsReference; index i pairs with MainNodes[i], so the pairing
        /// depends on MainNodes keeping the same order.
        /// </summary>
        List<PointF3D> _reference = new List<PointF3D>();

        public ComponentsOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            LineColor = DefaultLineColor;
            LineWidth = 1.5f;
        }

        public Color LineColor { get; set; } 

        public float LineWidth { get; set; }

        public PolygonVisibilityType PolygonVisibility { get; set; }

        /// <summary>
        /// Yields lazily in a fixed order (nodes, lines, polylines, outer, inner), so enumerating
        /// it twice walks the lists twice.
        /// </summary>
        public IEnumerable<GLComponentBase> Components
        {
            get
            {
                foreach (var node in _nodes)
                    yield return (node);

                foreach (var line in _lines)
                    yield return (line);

                foreach (var polyline in _polylines)
                    yield return (polyline);

                foreach (var outer in _outerPolys)
                    yield return outer;

                foreach (var inner in _innerPolys)
                    yield return inner;
            }
        }

        public IList<NodeComponent> Nodes
        {
            get { return _nodes; }
        }

        public IList<LineComponent> Lines
        {
            get { return _lines; }
        }

        public IList<PolylineComponent> Polylines
        {
            get { return _polylines; }
        }

        public IList<OuterPolygon> OuterPolys
        {
            get { return _outerPolys; }
        }

        public IList<InnerPolygon> InnerPolys
        {
            get { return _innerPolys; }
        }

        /// <summary>
        /// Builds a new list on each call, in the order plain nodes, each line's start then end
        /// node, polyline nodes, then outer polygon nodes if outer polygons are visible. Changing
        /// this order or the visibility shifts which reference point pairs with which node.
        /// </summary>
        public List<NodeComponent> MainNodes
        {
            get
            {
                var list = Nodes.ToList();

                foreach (var line in Lines)
                {
                    list.Add(line.StartNode);
                    list.Add(line.EndNode);
                }

                foreach (var polyline in Polylines)
                    list.AddRange(polyline.GetAllNodes());

                if (PolygonVisibility == PolygonVisibilityType.All || PolygonVisibility == PolygonVisibilityType.OuterOnly)
                {
                    foreach (var poly in OuterPolys)
                    {
                        foreach (var node in poly.Nodes)
                            list.Add(node);
                    }
                }

                return list;
            }
        }

        public List<NodeComponent> AllNodes
        {
            get
            {
                // MainNodes returns a fresh list, so appending here does not touch any earlier
                // result.
                var list = MainNodes;

                // This test is the complement of the one in MainNodes for All, OuterOnly,
                // InnerOnly and None, so for these values outer polygon nodes are added exactly
                // once.
                if(PolygonVisibility == PolygonVisibilityType.InnerOnly || PolygonVisibility == PolygonVisibilityType.None)
                {
                    foreach(var poly in OuterPolys)
                        foreach(var node in poly.Nodes)
                            list.Add(node);
                }

                // Inner polygon nodes are always included here, whether or not inner polygons are
                // drawn.
                foreach (var poly in InnerPolys)
                    foreach (var node in poly.Nodes)
                        list.Add(node);

                return list;
            }
        }

        public CountedRef<ManagedTexture> ColorScaleTexture
        {
            get { return _colorScaleTexture; }
            set 
            {
                // Disposes the old reference first; assigning null therefore leaves no texture,
                // and the identifier and width below fall back to 0.
                RemoveColorScaleTextureIfAny();

                if (value != null)
                    _colorScaleTexture = value.Copy();

                // The render service call is deferred to the render-context thread instead of
                // being made on the caller's thread.
                UserInteractive.RunOnRCThread(delegate { RenderService.SetCurrentColorScale(ColorScaleTextureId, ColorScaleTextureWidth); });

                // Refreshes only when inner polygons exist; with none, the window is not
                // refreshed.
                if(_innerPolys.Count > 0)
                    AutoRefreshWindow();
            }
        }

        /// <summary>
        /// Returns 0 when no texture is set, which is what the render service receives for no color
        /// scale.
        /// </summary>
        uint ColorScaleTextureId
        {
            get { return ColorScaleTexture == null ? 0 : ColorScaleTexture.Value.Identifier; }
        }

        int ColorScaleTextureWidth
        {
            get { return ColorScaleTexture == null ? 0 : ColorScaleTexture.Value.Width; }
        }

        public CountedRef<ManagedTexture> ImageTexture
        {
            get { return _imageTexture; }
            set 
            {
                RemoveImageTextureIfAny();

                if (value != null)
                    _imageTexture = value.Copy();

                UserInteractive.RunOnRCThread(delegate { RenderService.SetCurrentImage(ImageTextureId); });

                if (_innerPolys.Count > 0 || _outerPolys.Count > 0)
                    AutoRefreshWindow();
            }
        }

        uint ImageTextureId
        {
            get { return ImageTexture == null ? 0 : ImageTexture.Value.Identifier; }
        }

        public void Clear()
        {
            // Returns early so that clearing an empty overlay does not trigger a refresh.
            if (!Components.Any())
                return;

            // Components are disposed before the lists are emptied; _reference is left as it is.
            foreach (var component in Components)
                component.Dispose();

            _nodes.Clear();
            _lines.Clear();
            _polylines.Clear();
            _outerPolys.Clear();
            _innerPolys.Clear();

            AutoRefreshWindow();
        }

        public void SetAsReference()
        {
            // Captures the positions as they are now, so later node moves show up as lines from
            // these points.
            _reference = MainNodes.Select(item => item.Position).ToList();

            AutoRefreshWindow();
        }

        void RemoveColorScaleTextureIfAny()
        {
            if (_colorScaleTexture != null)
            {
                _colorScaleTexture.Dispose();
                _colorScaleTexture = null;
            }
        }

        void RemoveImageTextureIfAny()
        {
            if (_imageTexture != null)
            {
                _imageTexture.Dispose();
                _imageTexture = null;
            }
        }

        protected override void DoRender()
        {
            // Re-applies both textures at the start of each frame, so the renderer matches the
            // current properties even when a setter's deferred call has not yet run.
            RenderService.SetCurrentColorScale(ColorScaleTextureId, ColorScaleTextureWidth);
            RenderService.SetCurrentImage(ImageTextureId);

            if (PolygonVisibility == PolygonVisibilityType.All || PolygonVisibility == PolygonVisibilityType.OuterOnly)
            {
                foreach (var poly in OuterPolys)
                {
                    // The current VectorMultiplier from the interaction host is copied into each
                    // polygon and node just before it renders.
                    poly.VectorMultiplier = UserInteractive.VectorMultiplier;
                    poly.Render(RenderService);
                }
            }

            if (PolygonVisibility == PolygonVisibilityType.All || PolygonVisibility == PolygonVisibilityType.InnerOnly)
            {
                foreach (var poly in InnerPolys)
                {
                    poly.VectorMultiplier = UserInteractive.VectorMultiplier;
                    poly.Render(RenderService);
                }
            }

            foreach (var line in Lines)
            {
                line.Render(RenderService);
            }

            foreach (var polyline in Polylines)
            {
                polyline.Render(RenderService);
            }

            // Text is drawn for visible lines and polylines only after all line geometry has been
            // rendered.
            foreach (var line in _lines.Concat(_polylines))
                if (line.Visible)
                    line.RenderText(RenderService);

            foreach (var node in Nodes)
            {
                node.VectorMultiplier = UserInteractive.VectorMultiplier;
                node.Render(RenderService);
            }

            var mainNodes = MainNodes;
            // Stops at the shorter of the two lists. For example, 5 main nodes and 3 reference
            // points give lines for the first 3 nodes only, and hidden nodes are skipped.
            for (int i = 0; i < Math.Min(mainNodes.Count, _reference.Count); i++)
            {
                var node = mainNodes[i];

                if (!node.Visible)
                    continue;

                RenderService.RenderLine(_reference[i], node.Position, LineColor, LineWidth, false);
            }
        }

        public override RectangleF3D? CalculateBoundingBox()
        {
            // Uses AllNodes, so hidden polygons still count, but only nodes whose own Visible flag
            // is set are included.
            var nodes = AllNodes.Where(n => n.Visible).ToArray();

            if (nodes.Length == 0)
                return null;

            // Each node is grown by its Size on every side. For example, nodes at X=2 with Size
            // 0.5 and X=5 with Size 1 give a minimum of 1.5, a maximum of 6 and a width of 4.5.
            var minp = new PointF3D(
                nodes.Min(n => n.Position.X - n.Size),
                nodes.Min(n => n.Position.Y - n.Size),
                nodes.Min(n => n.Position.Z - n.Size));

            var dimensions = new PointF3D(
                nodes.Max(n => n.Position.X + n.Size) - minp.X,
                nodes.Max(n => n.Position.Y + n.Size) - minp.Y,
                nodes.Max(n => n.Position.Z + n.Size) - minp.Z);

            return new RectangleF3D(minp, dimensions);
        }

        /// <summary>
        /// Releases both texture references held by the overlay; the components themselves are not
        /// disposed here.
        /// </summary>
        protected override void Destroy()
        {
            RemoveColorScaleTextureIfAny();
            RemoveImageTextureIfAny();
        }
    }
}
