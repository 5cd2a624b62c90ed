/*
 * Supplies the shared state of a draggable canvas marker: position, size scaled by zoom, colors, a
 * square hit test and an optional template quad on the scene background layer. While Grabbed is
 * set, BackgroundColor reads as the RGB inverse of the stored color. BackgroundInvertedColor
 * always returns the opposite of whatever BackgroundColor currently reads.
 */
using System.Drawing;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Components
{
    public abstract class MarkerComponent : GLComponentBase
    {
        public static readonly Color DefaultTemplateColor = Color.Black;

        private Color _backgroundColor;

        protected MarkerComponent()
        {
            // The default background is mid-grey at alpha 191; while grabbed it reads back as
            // (191, 64, 64, 64).
            BackgroundColor = Color.FromArgb(191, 191, 191, 191);
            TemplateColor = DefaultTemplateColor;
        }

        public PointF Position { get; set; }
        public float Size { get; set; }
        public float GrabFactor { get; set; }

        public Color MarkerColor { get; set; }

        public Color BackgroundColor
        {
            get
            {
                // Each colour channel becomes 255 minus itself and alpha is kept. The stored value
                // itself never changes when the marker is grabbed.
                if (Grabbed)
                    return System.Drawing.Color.FromArgb(_backgroundColor.A,
                        255 - _backgroundColor.R,
                        255 - _backgroundColor.G,
                        255 - _backgroundColor.B);

                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
            }
        }

        public Color BackgroundInvertedColor
        {
            get
            {
                if (Grabbed)
                    return _backgroundColor;

                return System.Drawing.Color.FromArgb(_backgroundColor.A,
                        255 - _backgroundColor.R,
                        255 - _backgroundColor.G,
                        255 - _backgroundColor.B);
            }
        }


        public SizeF TemplateSize { get; set; }
        public Color TemplateColor { get; set; }


        protected float Zoom { get; set; }

        /// <summary>
        /// Size is multiplied by Zoom, and the grab area by GrabFactor on top of that. Size 10,
        /// Zoom 2 and GrabFactor 1.5 give a 30-unit grab square.
        /// </summary>
        internal float ActualSize { get { return Size * Zoom; } }
        protected float GrabSize { get { return GrabFactor * ActualSize; } }

        /// <summary>
        /// Marks the marker as currently 'active' (dragged around).
        /// </summary>
        internal bool Grabbed { get; set; }

        /// <summary>
        /// Checks if the given location lies over the marker.
        /// </summary>
        /// <param name="location">Checked location.</param>
        /// <returns>True if a 'hit' - otherwise false.</returns>
        public bool HitTest(PointF location)
        {
            // Tests a square of side GrabSize centred on Position, with its edges included. With
            // GrabSize 30 around (100,100), any point from (85,85) to (115,115) hits.
            var size = GrabSize;
            var realPosition = new PointF(Position.X - size * 0.5f, Position.Y - size * 0.5f);

            return
                location.X >= realPosition.X &&     // in X range
                location.X <= realPosition.X + size &&
                location.Y >= realPosition.Y &&     // in Y range
                location.Y <= realPosition.Y + size;
        }

        internal void RenderTemplate(GLRenderingSettings renderingSettings, GLRenderingService2D renderService)
        {
            // SizeF.IsEmpty is true only when width and height are both zero, so a template with
            // just one zero side still renders.
            if (TemplateSize.IsEmpty) return;

            renderService.SetCurrentLayer(LayerType.SceneObjectsBackground);
            // Alpha is fixed at 100, replacing whatever alpha TemplateColor carries.
            renderService.RenderOrthoQuad(Position, renderingSettings.TemplateOrientation, TemplateSize,
                Color.FromArgb(100, TemplateColor));
        }
    }
}
