using System;
using System.Diagnostics;
using System.Drawing;
using OpenGLCanvasBase;
using OpenTK.Graphics.OpenGL;

using static OpenGLCanvas2DLib.GL2;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// Text drawing of GLRenderingService2D (the other half of the class).
	/// </summary>
	public sealed partial class GLRenderingService2D
	{
		private const int TextBackgroundMargin = 2;

		/// <summary>
		/// Draws the text with its lower-left corner at the position (image coordinates, at the
		/// current depth), upright in the window whatever the view's flips and rotation. With a
		/// background, a dark box of textSize pixels with a small margin is drawn behind it first.
		/// </summary>
		private unsafe void RenderText(Font font, string text, PointF position, Color color, SizeF textSize, bool withBackground)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			FontInfo abstractedFont = GLResourceManager.Instance.GetFont(HDeviceContext, font);
			uint listBase = abstractedFont.GLFontDLs;
			if (listBase == 0)
			{
				Trace.TraceError("GLRenderingService::RenderText(): GetFont() failed.");
				return;
			}
			float alpha = 1.0f - m_transparency;
			if (withBackground)
			{
				int width = (int)Math.Ceiling(textSize.Width) + 2 * TextBackgroundMargin;
				int height = (int)Math.Ceiling(textSize.Height) + 2 * TextBackgroundMargin;
				int rowBytes = (width + 7) / 8;
				var box = new byte[rowBytes * height];
				for (int i = 0; i < box.Length; i++)
				{
					box[i] = 0xFF;
				}
				// The raster colour is taken when the raster position is set.
				glColor4f(0.0f, 0.0f, 0.0f, m_textBackgroundAlpha * alpha);
				GL.RasterPos3(position.X, position.Y, ZIndex);
				GL.PushClientAttrib(ClientAttribMask.ClientPixelStoreBit);
				GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);
				fixed (byte* bits = box)
				{
					glBitmap(width, height, TextBackgroundMargin, TextBackgroundMargin, 0.0f, 0.0f, (IntPtr)bits);
				}
				GL.PopClientAttrib();
			}
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * alpha);
			GL.RasterPos3(position.X, position.Y, ZIndex);
			glPushAttrib(GL2.GL_LIST_BIT | GL2.GL_CURRENT_BIT);
			glListBase(listBase - 32);
			using (StringToConstChar sptcc = new StringToConstChar(text))
			{
				glCallLists(text.Length, GL2.GL_UNSIGNED_BYTE, (void*)sptcc);
			}
			glPopAttrib();
		}
	}
}
