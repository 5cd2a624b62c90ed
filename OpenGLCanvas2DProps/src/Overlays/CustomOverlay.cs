/*
 * Draws caller-supplied content in fixed layers. Translucent template quads (alpha 100 of 255) go
 * at each dot when TemplateSize is set, then every enabled line. The lines' text follows in a
 * second pass so no label lies under a later line, and the dots come last as circles.
 */
using System.Collections.Generic;
using System.Drawing;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.Overlays
{
    public class CustomOverlay : GLSceneOverlayBase
    {
        public static readonly Color DefaultTemplateColor = Color.Black;
        public static readonly Color DeafultDotColor = Color.Yellow;
        public static readonly float DeafultDotSize = 1.0f;

        private readonly List<SimpleLine> _lines = new List<SimpleLine>();

        public CustomOverlay(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            DotColor = DeafultDotColor;
            DotSize = DeafultDotSize;
            TemplateColor = DefaultTemplateColor;
        }

        public PointF[] Dots { get; set; }

        public Color DotColor { get; set; }

        public float DotSize { get; set; }

        public IList<SimpleLine> Lines
        { get { return _lines; } }

        public SizeF TemplateSize { get; set; }

        public Color TemplateColor { get; set; }

        protected override void DoRender()
        {
            var ts = TemplateSize;
            if (!ts.IsEmpty && Dots != null && Dots.Length > 0)
                RenderService.RenderOverlappingOrthoQuads(Dots, UserInteractive.RenderingSettings.TemplateOrientation, TemplateSize, Color.FromArgb(100, TemplateColor));

            foreach (SimpleLine l in _lines)
            {
                if (l.IsEnabled)
                    l.Render(UserInteractive.RenderingSettings, RenderService);
            }

            foreach (SimpleLine l in _lines)
            {
                if (l.IsEnabled)
                    l.RenderOptionalText(UserInteractive.RenderingSettings, RenderService);
            }
            
            // DotSize is divided by the zoom factor, so at zoom 2 half of DotSize is passed in; a
            // DotSize of zero or less hides the dots.
            if (Dots != null && DotSize > 0)
                RenderService.RenderCircles(Dots, DotColor, DotSize / UserInteractive.RenderingSettings.ZoomFactor);
        }

        protected override void Destroy()
        {
        }
    }
}
