/*
 * Draws a main named marker with a variable number of arrowed lines fanning out from it, each
 * ending in its own named marker. Every anchor line is built with the main marker as its start
 * marker. ChangeAnchors grows or trims the set of lines, the indexer reaches their end markers,
 * and rendering draws all lines before the main marker.
 */
using System.Collections.Generic;
using System.Drawing;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Components
{
    public class AnchoredMarker : GLComponentBase
    {
        public static readonly Color DefaultMainColor = Color.SaddleBrown;
        public static readonly Color DefaultTextColor = Color.Yellow;
        public const float DefaultLineWidth = 2.0f;

        /// <summary>
        /// Ordered anchor lines. Position i here is the same index the indexer uses, and only
        /// ChangeAnchors adds or removes entries.
        /// </summary>
        private readonly List<MarkerLine> _anchorLines = new List<MarkerLine>();

        public AnchoredMarker() : this(null) { }
        public AnchoredMarker(string name) : this(name, null) { }
        public AnchoredMarker(PointF position) : this(null, null, position) { }
        public AnchoredMarker(string name, PointF position) : this(name, null, position) { }
        public AnchoredMarker(string name, PointF position, Color color) : this(name, null, position, color) { }
        public AnchoredMarker(string name, string info) : this(name, info, new PointF()) { }
        public AnchoredMarker(string name, string info, PointF position) : this(name, info, position, DefaultMainColor) { }

        /// <summary>
        /// Every shorter constructor funnels into this one. Whatever they omit is filled with a
        /// null name or info, a (0,0) position and SaddleBrown.
        /// </summary>
        public AnchoredMarker(string name, string info, PointF position, Color color)
        {
            IsEnabled = true;
            MainMarker = new NamedMarker(name, info, position, color);
        }

        public bool IsEnabled { get; set; }

        public NamedMarker MainMarker { get; set; }

        /// <summary>
        /// These forwarders read and write MainMarker directly, so replacing MainMarker changes
        /// what they reach, and a null MainMarker makes them throw.
        /// </summary>
        public PointF Position { get { return MainMarker.Position; } set { MainMarker.Position = value; } }
        public Color Color { get { return MainMarker.MarkerColor; } set { MainMarker.MarkerColor = value; } }
        public string Name { get { return MainMarker.Name; } set { MainMarker.Name = value; } }
        public string Info { get { return MainMarker.Info; } set { MainMarker.Info = value; } }

        public SizeF TemplateSize { get { return MainMarker.TemplateSize; } set { MainMarker.TemplateSize = value; } }
        public Color TemplateColor { get { return MainMarker.TemplateColor; } set { MainMarker.TemplateColor = value; } }
        public PointF Vector { get { return MainMarker.Vector; } set { MainMarker.Vector = value; } }
        public Color VectorColor { get { return MainMarker.VectorColor; } set { MainMarker.VectorColor = value; } }
        public float VectorWidth { get { return MainMarker.VectorWidth; } set { MainMarker.VectorWidth = value; } }
        public bool VectorReversed { get { return MainMarker.VectorReversed; } set { MainMarker.VectorReversed = value; } }

        /// <summary>
        /// Returns the end marker of the anchor line at index. An index outside 0..Count-1 throws,
        /// as List indexing does.
        /// </summary>
        public NamedMarker this[int index]
        {
            get { return _anchorLines[index].EndMarker; }
        }

        public IReadOnlyList<MarkerLine> AnchorLines
        {
            // AsReadOnly wraps the live list rather than copying it, so the view reflects later
            // ChangeAnchors calls.
            get { return _anchorLines.AsReadOnly(); }
        }

        /// <summary>
        /// Appends default anchors at the end, or removes them from the end, until exactly count
        /// remain, so surviving lines keep their indexes. For example, with 3 lines, count 5
        /// appends two and count 1 drops the last two. Zero or a negative count removes every line.
        /// </summary>
        public void ChangeAnchors(int count)
        {
            while (_anchorLines.Count < count)
            {
                var endMarker = new NamedMarker
                {
                    MarkerColor = DefaultMainColor,
                    TextColor = DefaultTextColor
                };

                var anchorLine = new MarkerLine(MainMarker, endMarker)
                {
                    LineColor = DefaultMainColor,
                    LineWidth = DefaultLineWidth,
                    TextColor = DefaultTextColor,
                    StartMarkerShared = true,
                    EndsWithArrow = true
                };

                _anchorLines.Add(anchorLine);
            }

            while (_anchorLines.Count > count)
            {
                _anchorLines.RemoveAt(_anchorLines.Count - 1);
            }
        }

        protected override void DoRender(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, OpenGLCanvasBase.ManagedShader activeShader)
        {
            // Lines are drawn before the main marker, so the marker is rendered after them where
            // they meet. The main marker is skipped when its own IsEnabled is false.
            foreach (var anchorLine in _anchorLines)
            {
                anchorLine.Render(renderingSettings, renderService);
            }

            if (MainMarker.IsEnabled)
            {
                MainMarker.Render(renderingSettings, renderService);
            }
        }
    }
}
