using System;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// Raised when the OpenGL canvas cannot do its work (no context, a shader that does not
	/// compile, a logic error). It carries the version of the OpenGL implementation found, so that
	/// the message shown to the user can name it.
	/// </summary>
	[Serializable]
	public class OpenGLCanvasException : Exception
	{
		private readonly string m_versionInfo;

		public OpenGLCanvasException(string message)
			: base(message)
		{
			m_versionInfo = ReadVersionInfo();
		}

		public string VersionInfo
		{
			get { return m_versionInfo; }
		}

		public static void Throw(string message)
		{
			throw new OpenGLCanvasException(message);
		}

		/// <summary>
		/// Vendor, renderer, GL and GLSL version of the current context, or a note that there is
		/// none.
		/// </summary>
		internal static string ReadVersionInfo()
		{
			try
			{
				if (GraphicsContext.CurrentContext == null)
				{
					return "No OpenGL context is current.";
				}
				return string.Format("{0} {1}, OpenGL {2}, GLSL {3}",
					GL.GetString(StringName.Vendor), GL.GetString(StringName.Renderer),
					GL.GetString(StringName.Version), GL.GetString(StringName.ShadingLanguageVersion));
			}
			catch (Exception ex)
			{
				return "Unknown (" + ex.Message + ")";
			}
		}
	}
}
