/*
 * Draws a small square marker on the screen plane as two centered quads, a background square with
 * a 1-unit border around a colored square, and hit-tests points against the colored square only.
 */
using System.Drawing;
using OpenGLCanvas3DLib;
using OpenGLCanvasBase;
using Color = System.Drawing.Color;

namespace OpenGLCanvas3DProps.Components
{
    internal class HudMarker : GLComponentBase
    {
        public static readonly Color DefaultColor = Color.DarkRed;

        public HudMarker()
        {
            Size = 7.5f;
            MarkerColor = DefaultColor;
            BackgroundColor = Color.FromArgb(191, 64, 64, 64);
        }

        public PointF Position { get; set; }
        public float Size { get; set; }
        public Color MarkerColor { get; set; }
        public Color BackgroundColor { get; set; }

        public override PointF3D Center
        {
            get { return new PointF3D(Position.X, Position.Y, 0); }
        }

        /// <summary>
        /// The background is drawn first so the marker quad covers it. With the default Size of
        /// 7.5, the background is 9.5 wide, so a 1-unit border shows on each side.
        /// </summary>
        protected override void DoRender(GLRenderingService3D renderService)
        {
            float bgSize = Size + 2;

            renderService.RenderZAlignedOrthoQuad(Center - new PointF3D(bgSize * 0.5f, bgSize * 0.5f, 0), bgSize, bgSize, BackgroundColor, true);
            renderService.RenderZAlignedOrthoQuad(Center - new PointF3D(Size * 0.5f, Size * 0.5f, 0), Size, Size, MarkerColor, true);
        }

        /// <summary>
        /// Edges count as hits. The background border is outside the tested square.
        /// </summary>
        public bool HitTest(PointF location)
        {
            PointF corner = new PointF(Position.X - Size * 0.5f, Position.Y - Size * 0.5f);
            return location.X >= corner.X && location.X <= corner.X + Size && location.Y >= corner.Y && location.Y <= corner.Y + Size;
        }
    }
}
