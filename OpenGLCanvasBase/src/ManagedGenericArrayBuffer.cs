using System;
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// A vertex buffer object of floats. One allocation holds several blocks one after another
	/// (positions, texture coordinates, colours, generic attributes), each loaded at its float
	/// offset; the vertex count comes from the position block. Every call needs a current context
	/// on the RC thread; the buffer object itself is made on first use.
	/// </summary>
	public class ManagedGenericArrayBuffer : IDisposable
	{
		private struct AttribBlock
		{
			public int Location;
			public int Components;
			public int Offset;
		}

		private int m_buffer;
		private int m_generation;
		private int m_capacity;
		private int m_vertexCount;
		private int m_vertexComponents;
		private int m_vertexOffset = -1;
		private int m_texCoordOffset = -1;
		private int m_colorOffset = -1;
		private readonly List<AttribBlock> m_attribs = new List<AttribBlock>();
		private bool m_active;

		/// <summary>
		/// True while no positions are loaded.
		/// </summary>
		public bool Empty
		{
			get { return m_vertexCount == 0; }
		}

		/// <summary>
		/// Makes room for the given number of floats and forgets the blocks loaded before.
		/// </summary>
		public void Reallocate(int floatCount)
		{
			EnsureBuffer();
			m_vertexCount = 0;
			m_vertexOffset = -1;
			m_texCoordOffset = -1;
			m_colorOffset = -1;
			m_attribs.Clear();
			GL.BindBuffer(BufferTarget.ArrayBuffer, m_buffer);
			if (floatCount != m_capacity)
			{
				GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(floatCount * sizeof(float)), IntPtr.Zero, BufferUsageHint.DynamicDraw);
				m_capacity = floatCount;
			}
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
		}

		public void LoadVertices(float[] vertices, int componentsPerVertex, int offset)
		{
			Load(vertices, offset);
			m_vertexComponents = componentsPerVertex;
			m_vertexOffset = offset;
			m_vertexCount = vertices.Length / componentsPerVertex;
		}

		/// <summary>
		/// Two floats (s, t) per vertex for texture unit 0.
		/// </summary>
		public void LoadTextureCoords(float[] texCoords, int offset)
		{
			Load(texCoords, offset);
			m_texCoordOffset = offset;
		}

		/// <summary>
		/// Four floats (r, g, b, a) per vertex.
		/// </summary>
		public void LoadRgbaColors(float[] colors, int offset)
		{
			Load(colors, offset);
			m_colorOffset = offset;
		}

		/// <summary>
		/// A generic vertex attribute of the active shader. A location the shader does not have
		/// (GetAttributeLocation gave -1) is left out.
		/// </summary>
		public void LoadVertexAttribs(float[] values, int componentsPerVertex, int offset, uint attribLocation)
		{
			Load(values, offset);
			if ((int)attribLocation >= 0)
			{
				m_attribs.Add(new AttribBlock { Location = (int)attribLocation, Components = componentsPerVertex, Offset = offset });
			}
		}

		/// <summary>
		/// Binds the buffer and points the vertex arrays at its blocks.
		/// </summary>
		public void Activate()
		{
			EnsureBuffer();
			GL.BindBuffer(BufferTarget.ArrayBuffer, m_buffer);
			if (m_vertexOffset >= 0)
			{
				GL.EnableClientState(ArrayCap.VertexArray);
				GL.VertexPointer(m_vertexComponents, VertexPointerType.Float, 0, (IntPtr)(m_vertexOffset * sizeof(float)));
			}
			if (m_texCoordOffset >= 0)
			{
				GL.ClientActiveTexture(TextureUnit.Texture0);
				GL.EnableClientState(ArrayCap.TextureCoordArray);
				GL.TexCoordPointer(2, TexCoordPointerType.Float, 0, (IntPtr)(m_texCoordOffset * sizeof(float)));
			}
			if (m_colorOffset >= 0)
			{
				GL.EnableClientState(ArrayCap.ColorArray);
				GL.ColorPointer(4, ColorPointerType.Float, 0, (IntPtr)(m_colorOffset * sizeof(float)));
			}
			foreach (AttribBlock attrib in m_attribs)
			{
				GL.EnableVertexAttribArray(attrib.Location);
				GL.VertexAttribPointer(attrib.Location, attrib.Components, VertexAttribPointerType.Float, false, 0, (IntPtr)(attrib.Offset * sizeof(float)));
			}
			m_active = true;
		}

		public void Deactivate()
		{
			GL.DisableClientState(ArrayCap.VertexArray);
			GL.DisableClientState(ArrayCap.TextureCoordArray);
			GL.DisableClientState(ArrayCap.ColorArray);
			foreach (AttribBlock attrib in m_attribs)
			{
				GL.DisableVertexAttribArray(attrib.Location);
			}
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
			m_active = false;
		}

		/// <summary>
		/// Draws all loaded vertices; the buffer is activated around the call unless it already
		/// is.
		/// </summary>
		public void Render(GLPrimitiveType type)
		{
			if (m_vertexCount == 0)
			{
				return;
			}
			bool wasActive = m_active;
			if (!wasActive)
			{
				Activate();
			}
			GL.DrawArrays((PrimitiveType)type, 0, m_vertexCount);
			if (!wasActive)
			{
				Deactivate();
			}
		}

		public void Dispose()
		{
			int buffer = m_buffer;
			m_buffer = 0;
			m_capacity = 0;
			if (buffer != 0)
			{
				GLResourceManager.Instance.DeleteLater(m_generation, () => GL.DeleteBuffer(buffer));
			}
		}

		private void Load(float[] data, int offset)
		{
			EnsureBuffer();
			if (offset + data.Length > m_capacity)
			{
				throw new ArgumentException("The data does not fit into the allocated buffer.");
			}
			GL.BindBuffer(BufferTarget.ArrayBuffer, m_buffer);
			GL.BufferSubData(BufferTarget.ArrayBuffer, (IntPtr)(offset * sizeof(float)), (IntPtr)(data.Length * sizeof(float)), data);
			GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
		}

		private void EnsureBuffer()
		{
			// A buffer made under contexts that are all gone no longer exists.
			if (m_buffer == 0 || m_generation != GLResourceManager.Instance.Generation)
			{
				m_buffer = GL.GenBuffer();
				m_generation = GLResourceManager.Instance.Generation;
				m_capacity = 0;
			}
		}
	}
}
