using System;
using System.Drawing;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// Base of the drawing services of the 2D and 3D canvases. It holds the context it draws
	/// with and the shared working buffers that each draw call refills. Init runs on the RC
	/// thread once the context exists, Destroy before it goes, Reset before each frame.
	/// </summary>
	public abstract class GLRenderingServiceBase : IDisposable
	{
		private readonly IntPtr m_hdc;
		private readonly ManagedRenderingContext m_glrc;
		private readonly ManagedGenericArrayBuffer m_vbo = new ManagedGenericArrayBuffer();
		private readonly ManagedElementArrayBuffer m_ebo = new ManagedElementArrayBuffer();

		protected GLRenderingServiceBase(IntPtr hdc, ManagedRenderingContext glrc)
		{
			m_hdc = hdc;
			m_glrc = glrc;
		}

		protected ManagedGenericArrayBuffer VBO
		{
			get { return m_vbo; }
		}

		protected ManagedElementArrayBuffer EBO
		{
			get { return m_ebo; }
		}

		/// <summary>
		/// The handle of the window drawn into (it stands for the device context).
		/// </summary>
		protected IntPtr HDeviceContext
		{
			get { return m_hdc; }
		}

		protected ManagedRenderingContext GLRC
		{
			get { return m_glrc; }
		}

		/// <summary>
		/// The size in pixels of the text drawn with the font.
		/// </summary>
		public SizeF GetTextSize(Font font, string text)
		{
			return GLResourceManager.Instance.MeasureText(font, text);
		}

		protected virtual void Init()
		{
		}

		protected virtual void Destroy()
		{
			m_vbo.Dispose();
			m_ebo.Dispose();
		}

		public virtual void Reset()
		{
		}

		internal void InitOnRCThread()
		{
			Init();
		}

		internal void DestroyOnRCThread()
		{
			Destroy();
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
