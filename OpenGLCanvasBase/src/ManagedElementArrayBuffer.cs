/*
 * Holds uint indices in a GL element buffer and draws them against whatever vertex arrays are set
 * up at the time. The buffer is made again once GLResourceManager's generation has moved on, and
 * its deletion is handed to that manager, tagged with the generation it was made in.
 */
using System;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// An element (index) buffer object of uint indices into the array buffer that is active when
	/// it renders.
	/// </summary>
	public class ManagedElementArrayBuffer : IDisposable
	{
		private int m_buffer;
		private int m_generation;
		private int m_count;

		public bool Empty
		{
			get { return m_count == 0; }
		}

		public void LoadIndices(uint[] indices)
		{
			// A handle from an earlier generation is stale, so a new buffer is generated before
			// loading.
			if (m_buffer == 0 || m_generation != GLResourceManager.Instance.Generation)
			{
				m_buffer = GL.GenBuffer();
				m_generation = GLResourceManager.Instance.Generation;
			}
			GL.BindBuffer(BufferTarget.ElementArrayBuffer, m_buffer);
			GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(indices.Length * sizeof(uint)), indices, BufferUsageHint.DynamicDraw);
			GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
			m_count = indices.Length;
		}

		public void Render(GLPrimitiveType type)
		{
			Render(type, 0, m_count);
		}

		/// <summary>
		/// Draws count indices starting at index start.
		/// </summary>
		public void Render(GLPrimitiveType type, int start, int count)
		{
			if (m_count == 0 || count <= 0)
			{
				return;
			}
			GL.BindBuffer(BufferTarget.ElementArrayBuffer, m_buffer);
			// The offset is in bytes: start 3 gives 3 * 4 = 12.
			GL.DrawElements((PrimitiveType)type, count, DrawElementsType.UnsignedInt, (IntPtr)(start * sizeof(uint)));
			GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
		}

		public void Dispose()
		{
			// Copied into a local so the deferred delete keeps this handle after the field is
			// zeroed.
			int buffer = m_buffer;
			m_buffer = 0;
			m_count = 0;
			if (buffer != 0)
			{
				GLResourceManager.Instance.DeleteLater(m_generation, () => GL.DeleteBuffer(buffer));
			}
		}
	}
}
