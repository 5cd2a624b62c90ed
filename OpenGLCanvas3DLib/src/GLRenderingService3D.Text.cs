using System;
using System.Diagnostics;
using System.Drawing;
using OpenGLCanvasBase;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// The other half of GLRenderingService3D: the transforms the window hands in for each pass
    /// and the text drawing.
    /// </summary>
    public sealed partial class GLRenderingService3D
    {
        private const int TextBackgroundMargin = 2;

        /// <summary>
        /// Sets the model-view and the model-view-projection transform of the pass that follows.
        /// </summary>
        internal void SetTransforms(ManagedMatrix modelView, ManagedMatrix modelViewProjection)
        {
            m_mv = modelView;
            m_mvp = modelViewProjection;
        }

        /// <summary>
        /// Draws the text upright in the window at the projected position, the anchor point of
        /// its rectangle on it, moved by offset pixels (x right, y up). The text is depth-tested
        /// at the depth of the position. With a background, a box of the text's size in the
        /// opposite brightness, m_textBackgroundAlpha opaque, is drawn behind it.
        /// </summary>
        public unsafe void RenderText(PointF3D position, Color color, Font font, string text, TextAnchorType anchor, SizeF offset, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool drawBackround)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (m_mvp == null)
            {
                OpenGLCanvasException.Throw("Logic error - MVP not yet assigned.");
            }
            // A point behind the camera has no place in the window.
            if (m_mv.Transform(position).Z > 0.0f)
            {
                return;
            }
            PointF3D ndc = m_mvp.Transform(position);
            int[] viewport = new int[4];
            GL.GetInteger(GetPName.Viewport, viewport);
            SizeF size = GetTextSize(font, text);
            float x = viewport[0] + (ndc.X * 0.5f + 0.5f) * viewport[2] + offset.Width;
            float y = viewport[1] + (ndc.Y * 0.5f + 0.5f) * viewport[3] + offset.Height;
            float depth = Math.Max(0.0f, Math.Min(1.0f, ndc.Z * 0.5f + 0.5f));
            switch (anchor)
            {
                case TextAnchorType.TopRight:
                    x -= size.Width;
                    y -= size.Height;
                    break;
                case TextAnchorType.Center:
                    x -= size.Width * 0.5f;
                    y -= size.Height * 0.5f;
                    break;
                case TextAnchorType.Bottom:
                    x -= size.Width * 0.5f;
                    break;
            }
            FontInfo abstractedFont = GLResourceManager.Instance.GetFont(HDeviceContext, font);
            uint listBase = abstractedFont.GLFontDLs;
            if (listBase == 0)
            {
                Trace.TraceError("GLRenderingService3D::RenderText(): GetFont() failed.");
                return;
            }
            if (drawBackround)
            {
                int width = (int)Math.Ceiling(size.Width) + 2 * TextBackgroundMargin;
                int height = (int)Math.Ceiling(size.Height) + 2 * TextBackgroundMargin;
                var box = new byte[(width + 7) / 8 * height];
                for (int i = 0; i < box.Length; i++)
                {
                    box[i] = 0xFF;
                }
                float shade = color.GetBrightness() > 0.5f ? 0.0f : 1.0f;
                // The raster colour is taken when the raster position is set.
                GL.Color4(shade, shade, shade, m_textBackgroundAlpha);
                GL.WindowPos3(x, y, depth);
                GL.PushClientAttrib(ClientAttribMask.ClientPixelStoreBit);
                GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);
                GL.Bitmap(width, height, TextBackgroundMargin, TextBackgroundMargin, 0.0f, 0.0f, box);
                GL.PopClientAttrib();
            }
            GL.Color4(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f);
            GL.WindowPos3(x, y, depth);
            GL.PushAttrib(AttribMask.ListBit | AttribMask.CurrentBit);
            GL.ListBase(listBase - 32);
            using (StringToConstChar sptcc = new StringToConstChar(text))
            {
                GL.CallLists(text.Length, ListNameType.UnsignedByte, (IntPtr)(void*)sptcc);
            }
            GL.PopAttrib();
        }
    }
}
