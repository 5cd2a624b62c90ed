/*
 * Wraps another render context and forwards every drawing call to it. Line and polygon drawing
 * replace the caller's aliased flag with this wrapper's Aliased setting. That lets one switch turn
 * aliasing on or off for all lines and polygons drawn through the wrapper, while text, images,
 * clipping and tooltips pass through unchanged.
 */
namespace EvraRen.UI.Charts.Common {
    using System.Collections.Generic;

    using OxyPlot;

    using Color = System.Drawing.Color;

    internal class RenderingDecorator : RenderContextBase {
        private readonly IRenderContext _rc;
        public RenderingDecorator(IRenderContext rc) {
            _rc = rc;
            // Copied once at construction, so elements that check whether output goes to the
            // screen get the wrapped context's answer.
            this.RendersToScreen = rc.RendersToScreen;
        }

        public bool Aliased { get; set; }

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased) {
            // The aliased argument is ignored: a series that asks for smooth lines is still drawn
            // aliased when Aliased is true.
            _rc.DrawLine(points, stroke, thickness, dashArray, lineJoin, this.Aliased);
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased) {
            _rc.DrawPolygon(points, fill, stroke, thickness, dashArray, lineJoin, this.Aliased);
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight) {
            return _rc.MeasureText(text, fontFamily, fontSize, fontWeight);
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize) {
            _rc.DrawText(p, text, fill, fontFamily, fontSize, fontWeight, rotate, halign, valign, maxSize);
        }

        public override void DrawImage(OxyImage source, double srcX, double srcY, double srcWidth, double srcHeight, double destX, double destY, double destWidth, double destHeight, double opacity, bool interpolate) {
            _rc.DrawImage(source, srcX, srcY, srcWidth, srcHeight, destX, destY, destWidth, destHeight, opacity, interpolate);
        }

        public override void SetToolTip(string text) {
            _rc.SetToolTip(text);
        }

        public override bool SetClip(OxyRect rect) {
            return _rc.SetClip(rect);
        }

        public override void ResetClip() { _rc.ResetClip(); }

        public override void CleanUp() { _rc.CleanUp(); }
    }
}
