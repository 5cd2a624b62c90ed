using System;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// A GL texture object (1D or 2D). Disposing it deletes the texture, on the RC thread of a
	/// live context; a texture whose contexts are all gone is only forgotten.
	/// </summary>
	public sealed class ManagedTexture : IDisposable
	{
		private uint m_identifier;
		private readonly int m_generation;

		internal ManagedTexture(uint identifier, TextureTarget target, PixelInternalFormat internalFormat,
			int width, int height, bool interpolationEnabled)
		{
			m_identifier = identifier;
			m_generation = GLResourceManager.Instance.Generation;
			Target = target;
			InternalFormat = internalFormat;
			Width = width;
			Height = height;
			InterpolationEnabled = interpolationEnabled;
		}

		/// <summary>
		/// The GL texture name, 0 once disposed.
		/// </summary>
		public uint Identifier
		{
			get { return m_identifier; }
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>
		/// Whether the texture is sampled with linear filtering (else nearest texel).
		/// </summary>
		public bool InterpolationEnabled { get; private set; }

		internal TextureTarget Target { get; private set; }

		internal PixelInternalFormat InternalFormat { get; private set; }

		internal bool Fits(TextureTarget target, PixelInternalFormat internalFormat, int width, int height, bool interpolationEnabled)
		{
			return m_identifier != 0 && m_generation == GLResourceManager.Instance.Generation && Target == target
				&& InternalFormat == internalFormat && Width == width && Height == height
				&& InterpolationEnabled == interpolationEnabled;
		}

		public void Dispose()
		{
			uint id = m_identifier;
			m_identifier = 0;
			if (id != 0)
			{
				GLResourceManager.Instance.DeleteLater(m_generation, () => GL.DeleteTexture(id));
			}
		}
	}
}
