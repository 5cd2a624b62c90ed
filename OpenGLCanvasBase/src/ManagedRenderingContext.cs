using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// The OpenGL rendering context of one canvas. Its "RC thread" is the UI thread that owns the
	/// canvas: work handed in from that thread runs at once with the context made current, work
	/// from any other thread is passed to the UI thread. All contexts share their objects
	/// (textures, shaders, buffers, display lists); when the last one goes, DestroyingLastActiveRC
	/// tells the holders of such objects to drop them.
	/// </summary>
	public sealed class ManagedRenderingContext : IDisposable
	{
		private static readonly List<ManagedRenderingContext> s_active = new List<ManagedRenderingContext>();

		private readonly GLSurface m_control;
		private bool m_disposed;

		/// <summary>
		/// Raised, with the last context current, before the last active context is destroyed.
		/// </summary>
		public static event EventHandler DestroyingLastActiveRC;

		internal ManagedRenderingContext(GLSurface control)
		{
			m_control = control;
			lock (s_active)
			{
				s_active.Add(this);
			}
		}

		public bool IsCurrent
		{
			get { return !m_disposed && m_control.IsCurrent; }
		}

		public void MakeCurrent()
		{
			if (!m_disposed && !m_control.IsCurrent)
			{
				m_control.MakeCurrent();
			}
		}

		/// <summary>
		/// Runs the action with this context current on the RC thread and returns when it has run.
		/// </summary>
		public void RunBlocking(Action action)
		{
			if (m_control.InvokeRequired)
			{
				m_control.Invoke(new Action(() => RunBlocking(action)));
				return;
			}
			MakeCurrent();
			action();
		}

		/// <summary>
		/// Runs the action with this context current on the RC thread: at once when called there,
		/// otherwise queued in order behind the work already passed to it.
		/// </summary>
		public void Run(Action action)
		{
			if (m_control.InvokeRequired)
			{
				m_control.BeginInvoke(new Action(() => Run(action)));
				return;
			}
			MakeCurrent();
			action();
		}

		/// <summary>
		/// A context of the calling thread that is current, else any active one, else null.
		/// </summary>
		internal static ManagedRenderingContext FindActive()
		{
			lock (s_active)
			{
				foreach (ManagedRenderingContext rc in s_active)
				{
					if (rc.IsCurrent)
					{
						return rc;
					}
				}
				return s_active.Count > 0 ? s_active[0] : null;
			}
		}

		public void Dispose()
		{
			if (m_disposed)
			{
				return;
			}
			bool last;
			lock (s_active)
			{
				last = s_active.Count == 1 && s_active[0] == this;
			}
			// The holders of shared objects drop them while this context still counts as active,
			// so that they are deleted with it current.
			if (last && !m_control.IsDisposed && m_control.IsHandleCreated)
			{
				MakeCurrent();
				EventHandler handler = DestroyingLastActiveRC;
				if (handler != null)
				{
					handler(null, EventArgs.Empty);
				}
				GLResourceManager.Instance.ReleaseAll();
			}
			lock (s_active)
			{
				s_active.Remove(this);
			}
			m_control.DestroyContext();
			m_disposed = true;
		}
	}
}
