using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// Base of the overlays drawn on a 2D canvas. An overlay starts visible but unregistered, so
	/// nothing repaints for it until the canvas registers it. After the canvas's RegisterEvents it
	/// gets the canvas's mouse and key input through the virtual handlers.
	/// </summary>
	public abstract class GLOverlayBase : IDisposable
	{
		private readonly IUserInteractive m_userInteraction;
		private bool m_visible;
		private bool m_overlayRegistered;
		private bool m_autoRefresh;
		private float m_transparency;

		protected GLOverlayBase(IUserInteractive userInteraction, [MarshalAs(UnmanagedType.U1)] bool autoRefresh)
		{
			// A null RenderingService means the canvas is not yet initialized; creation fails
			// then, so RenderService and refreshes can rely on both objects existing.
			if (userInteraction != null && userInteraction.RenderingService != null)
			{
				m_userInteraction = userInteraction;
				m_visible = true;
				m_autoRefresh = autoRefresh;
			}
			else
			{
				throw new InvalidOperationException("OpenGL canvas is not properly initialized!" + "Please make sure that the InitGL() method of the control is called before creating overlays.");
			}
		}

		protected abstract void DoRender();

		protected abstract void Destroy();

		public virtual bool Visible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_visible; }
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (m_visible != value)
				{
					m_visible = value;
					if (m_overlayRegistered && m_autoRefresh)
					{
						m_userInteraction.RefreshWindow();
					}
				}
			}
		}

		public bool OverlayRegistered
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_overlayRegistered; }
			[param: MarshalAs(UnmanagedType.U1)]
			internal set { m_overlayRegistered = value; }
		}

		public bool AutoRefresh
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_autoRefresh; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { m_autoRefresh = value; }
		}

		/// <summary>
		/// 0 draws the overlay opaque, 1 makes it vanish; every alpha it draws is scaled by
		/// (1 - Transparency).
		/// </summary>
		public float Transparency
		{
			get { return m_transparency; }
			set
			{
				if (m_transparency != value)
				{
					m_transparency = value;
					AutoRefreshWindow();
				}
			}
		}

		public IUserInteractive UserInteractive
		{
			get { return m_userInteraction; }
		}

		public GLRenderingService2D RenderService
		{
			get { return m_userInteraction.RenderingService; }
		}

		/// <summary>
		/// Repaints only when the overlay is visible, registered and auto-refreshing.
		/// </summary>
		protected void AutoRefreshWindow()
		{
			if (m_visible && m_overlayRegistered && m_autoRefresh)
			{
				m_userInteraction.RefreshWindow();
			}
		}

		/// <summary>
		/// Sets the canvas cursor, turned to match the view's flips and rotation.
		/// </summary>
		protected void SetCursor(Cursor cursor)
		{
			m_userInteraction.SetCursor(cursor, true);
		}

		/// <summary>
		/// Takes a mouse position of this overlay's own coordinates back to those of the canvas,
		/// undoing what was done to it on the way in (a scene overlay's perspective warp), for the
		/// events the overlay raises.
		/// </summary>
		protected CanvasMouseEventArgs TransformOutgoingMouseCoords(CanvasMouseEventArgs e)
		{
			PointF location = ToCanvasCoords(e.Location);
			return new CanvasMouseEventArgs(e.Button, location.X, location.Y);
		}

		internal virtual PointF ToCanvasCoords(PointF location)
		{
			return location;
		}

		internal virtual PointF ToOverlayCoords(PointF location)
		{
			return location;
		}

		protected virtual void OnMouseDown(object sender, CanvasMouseEventArgs e)
		{
		}

		protected virtual void OnMouseUp(object sender, CanvasMouseEventArgs e)
		{
		}

		protected virtual void OnMouseMove(object sender, CanvasMouseEventArgs e)
		{
		}

		protected virtual void OnMouseClick(object sender, CanvasMouseEventArgs e)
		{
		}

		protected virtual void OnKeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Whether the overlay's parts follow the mouse while a button is held (dragging).
		/// </summary>
		public bool MovementEnabled { get; set; } = true;

		/// <summary>
		/// Whether the overlay takes mouse presses and clicks (selecting its parts).
		/// </summary>
		public bool SelectionEnabled { get; set; } = true;

		internal void HandleMouseDown(object sender, CanvasMouseEventArgs e)
		{
			if (SelectionEnabled)
			{
				OnMouseDown(sender, ToOverlayEvent(e));
			}
		}

		internal void HandleMouseUp(object sender, CanvasMouseEventArgs e)
		{
			if (SelectionEnabled)
			{
				OnMouseUp(sender, ToOverlayEvent(e));
			}
		}

		internal void HandleMouseMove(object sender, CanvasMouseEventArgs e)
		{
			if (MovementEnabled || e.Button == MouseButtons.None)
			{
				OnMouseMove(sender, ToOverlayEvent(e));
			}
		}

		internal void HandleMouseClick(object sender, CanvasMouseEventArgs e)
		{
			if (SelectionEnabled)
			{
				OnMouseClick(sender, ToOverlayEvent(e));
			}
		}

		internal void HandleKeyDown(object sender, KeyEventArgs e)
		{
			OnKeyDown(sender, e);
		}

		private CanvasMouseEventArgs ToOverlayEvent(CanvasMouseEventArgs e)
		{
			PointF location = ToOverlayCoords(e.Location);
			return new CanvasMouseEventArgs(e.Button, location.X, location.Y);
		}

		/// <summary>
		/// A hidden overlay skips DoRender entirely.
		/// </summary>
		internal void Render()
		{
			if (m_visible)
			{
				DoRender();
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			Destroy();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
