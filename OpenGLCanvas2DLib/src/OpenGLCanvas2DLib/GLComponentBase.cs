using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// A part an overlay draws (marker, line, polygon ...). It gets the view settings, the
	/// drawing service and the overlay's active shader, if any, on each Render call.
	/// </summary>
	public abstract class GLComponentBase : IDisposable
	{
		private bool m_alwaysShowLabels;

		protected GLComponentBase()
		{
		}

		/// <summary>
		/// Draws the labels even when the canvas hides labels.
		/// </summary>
		public bool AlwaysShowLabels
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_alwaysShowLabels; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_alwaysShowLabels = value; }
		}

		protected abstract void DoRender(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, ManagedShader activeShader);

		public void Render(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, ManagedShader activeShader = null)
		{
			DoRender(renderingSettings, renderService, activeShader);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
