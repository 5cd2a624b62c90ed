using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// The GL objects all canvases share: textures (some kept under a label), the bitmap fonts
	/// for text, and the deferred deletion of objects released away from the RC thread. Textures
	/// are made with a live context current (the calling thread's, else that of any canvas, run
	/// on its RC thread). When the last context goes, every object it held is forgotten and the
	/// generation counter tells stale objects apart.
	/// </summary>
	public sealed class GLResourceManager
	{
		private const int FirstGlyph = 32;
		private const int GlyphCount = 224;

		private static readonly GLResourceManager s_instance = new GLResourceManager();

		private readonly object m_lock = new object();
		private readonly Dictionary<string, CountedRef<ManagedTexture>> m_labelledTextures = new Dictionary<string, CountedRef<ManagedTexture>>();
		private readonly Dictionary<string, FontInfo> m_fonts = new Dictionary<string, FontInfo>();
		private int m_generation = 1;

		private GLResourceManager()
		{
		}

		public static GLResourceManager Instance
		{
			get { return s_instance; }
		}

		internal int Generation
		{
			get { return m_generation; }
		}

		#region Fonts

		/// <summary>
		/// The font with its glyph display lists, built on first use with the current context.
		/// The device context is not needed here: glyphs are rasterised with System.Drawing.
		/// </summary>
		public FontInfo GetFont(IntPtr hdc, Font font)
		{
			FontInfo info = GetFontMetrics(font);
			lock (m_lock)
			{
				if (info.GLFontDLs == 0 || info.Generation != m_generation)
				{
					info.GLFontDLs = BuildGlyphLists(font, info);
					info.Generation = m_generation;
				}
			}
			return info;
		}

		/// <summary>
		/// The size in pixels that the text takes when drawn with the font's glyph lists.
		/// </summary>
		internal SizeF MeasureText(Font font, string text)
		{
			FontInfo info = GetFontMetrics(font);
			float width = 0f;
			if (text != null)
			{
				foreach (char c in text)
				{
					int code = c <= '\u00ff' ? c : '?';
					if (code >= FirstGlyph)
					{
						width += info.Advances[code - FirstGlyph];
					}
				}
			}
			return new SizeF(width, info.Height);
		}

		private FontInfo GetFontMetrics(Font font)
		{
			string key = font.Name + "|" + font.SizeInPoints + "|" + (int)font.Style;
			lock (m_lock)
			{
				FontInfo info;
				if (m_fonts.TryGetValue(key, out info))
				{
					return info;
				}
				using (var bitmap = new Bitmap(1, 1))
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.PageUnit = GraphicsUnit.Pixel;
					float height = font.GetHeight(g);
					float emPixels = font.SizeInPoints * g.DpiY / 72f;
					FontFamily family = font.FontFamily;
					float descent = emPixels * family.GetCellDescent(font.Style) / family.GetEmHeight(font.Style);
					var advances = new float[GlyphCount];
					using (var format = (StringFormat)StringFormat.GenericTypographic.Clone())
					{
						format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
						for (int i = 0; i < GlyphCount; i++)
						{
							advances[i] = g.MeasureString(((char)(FirstGlyph + i)).ToString(), font, PointF.Empty, format).Width;
						}
					}
					info = new FontInfo(advances, height, descent);
				}
				m_fonts.Add(key, info);
				return info;
			}
		}

		/// <summary>
		/// One display list per code: a glBitmap of the glyph with its origin on the baseline,
		/// moving the raster position by the glyph's advance.
		/// </summary>
		private static uint BuildGlyphLists(Font font, FontInfo info)
		{
			int listBase = GL.GenLists(GlyphCount);
			if (listBase == 0)
			{
				return 0;
			}
			int height = Math.Max(1, (int)Math.Ceiling(info.Height));
			int maxWidth = 1;
			foreach (float advance in info.Advances)
			{
				maxWidth = Math.Max(maxWidth, (int)Math.Ceiling(advance) + 2);
			}
			int alignment;
			GL.GetInteger(GetPName.UnpackAlignment, out alignment);
			GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);
			using (var bitmap = new Bitmap(maxWidth, height, PixelFormat.Format32bppArgb))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (var format = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				g.PageUnit = GraphicsUnit.Pixel;
				g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				for (int i = 0; i < GlyphCount; i++)
				{
					float advance = info.Advances[i];
					int width = Math.Min(maxWidth, (int)Math.Ceiling(advance) + 2);
					g.Clear(Color.Black);
					g.DrawString(((char)(FirstGlyph + i)).ToString(), font, Brushes.White, 0f, 0f, format);
					byte[] bits = ToBitmapRows(bitmap, width, height);
					GL.NewList(listBase + i, ListMode.Compile);
					GL.Bitmap(width, height, 0f, info.Descent, advance, 0f, bits);
					GL.EndList();
				}
			}
			GL.PixelStore(PixelStoreParameter.UnpackAlignment, alignment);
			return (uint)listBase;
		}

		/// <summary>
		/// The glyph as glBitmap wants it: one bit per pixel, most significant bit first, rows
		/// from the bottom up, each row on whole bytes.
		/// </summary>
		private static byte[] ToBitmapRows(Bitmap bitmap, int width, int height)
		{
			int rowBytes = (width + 7) / 8;
			var bits = new byte[rowBytes * height];
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				var row = new byte[bitmap.Width * 4];
				for (int y = 0; y < height; y++)
				{
					Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
					int target = (height - 1 - y) * rowBytes;
					for (int x = 0; x < width; x++)
					{
						// Green of a white-on-black glyph: above half is ink.
						if (row[x * 4 + 1] >= 128)
						{
							bits[target + x / 8] |= (byte)(0x80 >> (x % 8));
						}
					}
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
			return bits;
		}

		#endregion

		#region Textures

		/// <summary>
		/// The texture kept under the label, or null. The handle stays the manager's: holders
		/// take their own Copy.
		/// </summary>
		public CountedRef<ManagedTexture> FindTexture(string label)
		{
			lock (m_lock)
			{
				CountedRef<ManagedTexture> texture;
				return label != null && m_labelledTextures.TryGetValue(label, out texture) ? texture : null;
			}
		}

		/// <summary>
		/// A texture from a bitmap: a 1D texture of its longer row or column (oneDimensional), else
		/// a 2D texture of the whole image. width limits the texels of a 1D texture (0: all).
		/// </summary>
		public CountedRef<ManagedTexture> CreateOrUpdateTexture(CountedRef<ManagedTexture> oldTexture, string label, Bitmap image, int width,
			bool? oneDimensional = null, bool? nearestFiltering = null, bool immutableStorageOverride = false)
		{
			bool linear = nearestFiltering != true;
			using (var argb = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(argb))
				{
					g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
				}
				BitmapData data = argb.LockBits(new Rectangle(0, 0, argb.Width, argb.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				var bytes = new byte[argb.Width * argb.Height * 4];
				try
				{
					for (int y = 0; y < argb.Height; y++)
					{
						Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * argb.Width * 4, argb.Width * 4);
					}
				}
				finally
				{
					argb.UnlockBits(data);
				}
				if (oneDimensional == true)
				{
					bool vertical = argb.Height > argb.Width;
					int count = vertical ? argb.Height : argb.Width;
					if (width > 0 && width < count)
					{
						count = width;
					}
					var line = new byte[count * 4];
					for (int i = 0; i < count; i++)
					{
						Array.Copy(bytes, (vertical ? i * argb.Width : i) * 4, line, i * 4, 4);
					}
					return Upload(oldTexture, label, TextureTarget.Texture1D, PixelInternalFormat.Rgba8, count, 1,
						OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, line, linear);
				}
				return Upload(oldTexture, label, TextureTarget.Texture2D, PixelInternalFormat.Rgba8, argb.Width, argb.Height,
					OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, bytes, linear);
			}
		}

		/// <summary>
		/// A colour texture of 32-bit ARGB entries (4 bytes each, B G R A in memory), 1D with
		/// width entries, or width x (length / width) in 2D.
		/// </summary>
		public CountedRef<ManagedTexture> CreateOrUpdateTexture(CountedRef<ManagedTexture> oldTexture, string label, byte[] data, int width,
			bool oneDimensional, bool nearestFiltering, bool immutableStorageOverride = false)
		{
			int height = oneDimensional ? 1 : data.Length / (4 * width);
			return Upload(oldTexture, label, oneDimensional ? TextureTarget.Texture1D : TextureTarget.Texture2D, PixelInternalFormat.Rgba8,
				width, height, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data, !nearestFiltering);
		}

		/// <summary>
		/// A 2D image texture: one byte per pixel (grey) or three (R G B), rows from the top,
		/// stride bytes apart (0: packed).
		/// </summary>
		public CountedRef<ManagedTexture> CreateOrUpdateTexture(CountedRef<ManagedTexture> oldTexture, string label, byte[] data, int stride,
			int width, int height, bool isRgb, bool interpolationEnabled = false, bool immutableStorageOverride = false)
		{
			int pixelBytes = isRgb ? 3 : 1;
			byte[] packed = data;
			if (stride != 0 && stride != width * pixelBytes)
			{
				packed = new byte[width * height * pixelBytes];
				for (int y = 0; y < height; y++)
				{
					Array.Copy(data, y * stride, packed, y * width * pixelBytes, width * pixelBytes);
				}
			}
			return Upload(oldTexture, label, TextureTarget.Texture2D, isRgb ? PixelInternalFormat.Rgb8 : PixelInternalFormat.Luminance8,
				width, height, isRgb ? OpenTK.Graphics.OpenGL.PixelFormat.Rgb : OpenTK.Graphics.OpenGL.PixelFormat.Luminance,
				PixelType.UnsignedByte, packed, interpolationEnabled);
		}

		/// <summary>
		/// A 2D mask texture from [row, column] flags: 1.0 where set, 0.0 elsewhere.
		/// </summary>
		public CountedRef<ManagedTexture> CreateOrUpdateTexture(CountedRef<ManagedTexture> oldTexture, bool[,] textureData,
			bool noAnisotropicFiltering, bool doNotUseImmutableTextureStorage)
		{
			int height = textureData.GetLength(0), width = textureData.GetLength(1);
			var bytes = new byte[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					bytes[y * width + x] = textureData[y, x] ? (byte)255 : (byte)0;
				}
			}
			return Upload(oldTexture, null, TextureTarget.Texture2D, PixelInternalFormat.Luminance8, width, height,
				OpenTK.Graphics.OpenGL.PixelFormat.Luminance, PixelType.UnsignedByte, bytes, false);
		}

		/// <summary>
		/// A 2D float texture from [row, column] values, read in the red channel; null where the
		/// GL implementation has no float textures.
		/// </summary>
		public CountedRef<ManagedTexture> CreateOrUpdateTexture(CountedRef<ManagedTexture> oldTexture, float[,] textureData,
			bool noAnisotropicFiltering, bool doNotUseImmutableTextureStorage)
		{
			int height = textureData.GetLength(0), width = textureData.GetLength(1);
			var values = new float[width * height];
			Buffer.BlockCopy(textureData, 0, values, 0, values.Length * sizeof(float));
			bool supported = false;
			RunWithContext(() => supported = FloatTexturesSupported());
			if (!supported)
			{
				return null;
			}
			return Upload(oldTexture, null, TextureTarget.Texture2D, PixelInternalFormat.R32f, width, height,
				OpenTK.Graphics.OpenGL.PixelFormat.Red, PixelType.Float, values, false);
		}

		private static bool FloatTexturesSupported()
		{
			int major;
			GL.GetInteger(GetPName.MajorVersion, out major);
			if (major >= 3)
			{
				return true;
			}
			string extensions = GL.GetString(StringName.Extensions) ?? string.Empty;
			return extensions.Contains("GL_ARB_texture_float") && extensions.Contains("GL_ARB_texture_rg");
		}

		/// <summary>
		/// Writes the pixels into the old texture where it has the same kind and size, else into a
		/// new one. A labelled texture stays the manager's (the labelled handle is returned); an
		/// unlabelled one belongs to the caller (a new handle is returned).
		/// </summary>
		private CountedRef<ManagedTexture> Upload<T>(CountedRef<ManagedTexture> oldTexture, string label, TextureTarget target,
			PixelInternalFormat internalFormat, int width, int height, OpenTK.Graphics.OpenGL.PixelFormat format, PixelType type,
			T[] pixels, bool linear) where T : struct
		{
			CountedRef<ManagedTexture> result = null;
			RunWithContext(() =>
			{
				lock (m_lock)
				{
					ManagedTexture old = null;
					try
					{
						old = oldTexture != null ? oldTexture.Value : null;
					}
					catch (ObjectDisposedException)
					{
					}
					int alignment;
					GL.GetInteger(GetPName.UnpackAlignment, out alignment);
					GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);
					if (old != null && old.Fits(target, internalFormat, width, height, linear))
					{
						GL.BindTexture(target, old.Identifier);
						if (target == TextureTarget.Texture1D)
						{
							GL.TexSubImage1D(target, 0, 0, width, format, type, pixels);
						}
						else
						{
							GL.TexSubImage2D(target, 0, 0, 0, width, height, format, type, pixels);
						}
						GL.BindTexture(target, 0);
						CountedRef<ManagedTexture> labelled;
						result = label != null && m_labelledTextures.TryGetValue(label, out labelled) && ReferenceEquals(labelled, oldTexture)
							? oldTexture
							: oldTexture.Copy();
					}
					else
					{
						int id = GL.GenTexture();
						GL.BindTexture(target, id);
						int filter = (int)(linear ? TextureMinFilter.Linear : TextureMinFilter.Nearest);
						GL.TexParameter(target, TextureParameterName.TextureMinFilter, filter);
						GL.TexParameter(target, TextureParameterName.TextureMagFilter, filter);
						GL.TexParameter(target, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
						GL.TexParameter(target, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
						if (target == TextureTarget.Texture1D)
						{
							GL.TexImage1D(target, 0, internalFormat, width, 0, format, type, pixels);
						}
						else
						{
							GL.TexImage2D(target, 0, internalFormat, width, height, 0, format, type, pixels);
						}
						GL.BindTexture(target, 0);
						result = new CountedRef<ManagedTexture>(new ManagedTexture((uint)id, target, internalFormat, width, height, linear));
						if (label != null)
						{
							CountedRef<ManagedTexture> previous;
							if (m_labelledTextures.TryGetValue(label, out previous))
							{
								previous.Dispose();
							}
							m_labelledTextures[label] = result;
						}
					}
					GL.PixelStore(PixelStoreParameter.UnpackAlignment, alignment);
				}
			});
			return result;
		}

		#endregion

		#region Context housekeeping

		private static void RunWithContext(Action action)
		{
			ManagedRenderingContext rc = ManagedRenderingContext.FindActive();
			if (rc == null)
			{
				throw new OpenGLCanvasException("There is no OpenGL rendering context: call InitGL on a canvas first.");
			}
			rc.RunBlocking(action);
		}

		/// <summary>
		/// Deletes a GL object of the given generation with a live context: now when one is
		/// current on this thread, else on the RC thread of one. Objects of contexts that are all
		/// gone are only forgotten.
		/// </summary>
		internal void DeleteLater(int generation, Action delete)
		{
			if (generation != m_generation)
			{
				return;
			}
			ManagedRenderingContext rc = ManagedRenderingContext.FindActive();
			if (rc == null)
			{
				return;
			}
			if (rc.IsCurrent)
			{
				delete();
				return;
			}
			rc.Run(() =>
			{
				if (generation == m_generation)
				{
					delete();
				}
			});
		}

		/// <summary>
		/// Called while the last context goes: the labelled textures and the font lists go with
		/// it, and objects made before now count as stale.
		/// </summary>
		internal void ReleaseAll()
		{
			lock (m_lock)
			{
				foreach (CountedRef<ManagedTexture> texture in m_labelledTextures.Values)
				{
					texture.Dispose();
				}
				m_labelledTextures.Clear();
				foreach (FontInfo font in m_fonts.Values)
				{
					font.GLFontDLs = 0;
				}
				m_generation++;
			}
		}

		#endregion
	}
}
