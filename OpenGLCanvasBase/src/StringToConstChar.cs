using System;
using System.Runtime.InteropServices;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// Holds a string as single-byte characters (Latin-1, '?' for what it cannot hold) in
	/// unmanaged memory for as long as it lives, so that its pointer can be handed to GL calls
	/// such as glCallLists. The bytes index the font display lists built for codes 32 to 255.
	/// </summary>
	public sealed unsafe class StringToConstChar : IDisposable
	{
		private IntPtr m_buffer;

		public StringToConstChar(string text)
		{
			text = text ?? string.Empty;
			m_buffer = Marshal.AllocHGlobal(text.Length + 1);
			byte* p = (byte*)m_buffer;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				p[i] = c <= '\u00ff' ? (byte)c : (byte)'?';
			}
			p[text.Length] = 0;
		}

		public static explicit operator void*(StringToConstChar value)
		{
			return (void*)value.m_buffer;
		}

		public void Dispose()
		{
			if (m_buffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(m_buffer);
				m_buffer = IntPtr.Zero;
			}
		}
	}
}
