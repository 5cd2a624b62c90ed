using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// The drawing side of a canvas: it owns the rendering context and the rendering service,
	/// draws a frame on request (clear, reset the service, RenderScene, swap) and runs GL work on
	/// the RC thread. The 2D and 3D libs derive the window that knows their overlays and view.
	/// </summary>
	public abstract class GLNativeWindowBase : IDisposable
	{
		private readonly GLCanvasBase m_owner;
		private GLSurface m_control;
		private ManagedRenderingContext m_context;
		private GLRenderingServiceBase m_service;

		protected GLNativeWindowBase(GLCanvasBase owner)
		{
			m_owner = owner;
		}

		/// <summary>
		/// The window handle of the GL surface, which stands for the device context.
		/// </summary>
		protected IntPtr HDeviceContext
		{
			get { return m_control != null ? m_control.Handle : IntPtr.Zero; }
		}

		protected ManagedRenderingContext RenderingContext
		{
			get { return m_context; }
		}

		/// <summary>
		/// Makes the rendering service; called on the RC thread once the context exists.
		/// </summary>
		protected abstract GLRenderingServiceBase CreateRenderingService();

		/// <summary>
		/// Draws the scene; the context is current, the viewport set, the buffers cleared and
		/// the service reset.
		/// </summary>
		protected abstract void RenderScene();

		/// <summary>
		/// Hooks the overlays to the canvas input; the windows of the libs override it.
		/// </summary>
		public virtual void RegisterEvents()
		{
		}

		internal void Attach(GLSurface control)
		{
			m_control = control;
			m_context = new ManagedRenderingContext(control);
			m_context.RunBlocking(() =>
			{
				m_service = CreateRenderingService();
				m_service.InitOnRCThread();
			});
			control.Paint += (sender, e) => Render(true);
			control.Resize += (sender, e) => RefreshWindow();
		}

		/// <summary>
		/// Asks for a redraw; the frame is drawn when the window paints next.
		/// </summary>
		public void RefreshWindow()
		{
			GLSurface control = m_control;
			if (control == null || control.IsDisposed)
			{
				return;
			}
			if (control.InvokeRequired)
			{
				control.BeginInvoke(new Action(RefreshWindow));
				return;
			}
			control.Invalidate();
		}

		/// <summary>
		/// Draws a frame at once (on the RC thread).
		/// </summary>
		public void RepaintWindow()
		{
			GLSurface control = m_control;
			if (control == null || control.IsDisposed)
			{
				return;
			}
			if (control.InvokeRequired)
			{
				control.BeginInvoke(new Action(RepaintWindow));
				return;
			}
			Render(true);
		}

		/// <summary>
		/// Runs the action on the RC thread with the context current: at once when called there,
		/// else queued in order.
		/// </summary>
		public void RunOnRCThread(Action action)
		{
			if (m_context == null)
			{
				throw new OpenGLCanvasException("The OpenGL canvas is not initialized: call InitGL first.");
			}
			m_context.Run(action);
		}

		private void Render(bool swap)
		{
			if (m_context == null || m_control == null || m_control.IsDisposed || !m_control.IsHandleCreated)
			{
				return;
			}
			m_context.MakeCurrent();
			Size size = m_control.ClientSize;
			GL.Viewport(0, 0, size.Width, size.Height);
			Color background = m_owner.BackgroundColor;
			GL.ClearColor(background.R / 255f, background.G / 255f, background.B / 255f, background.A / 255f);
			GL.ClearDepth(1.0);
			GL.ClearStencil(0);
			GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit | ClearBufferMask.StencilBufferBit);
			GL.Enable(EnableCap.Blend);
			GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			m_service.Reset();
			RenderScene();
			if (swap)
			{
				m_control.SwapBuffers();
			}
		}

		/// <summary>
		/// Draws a frame and reads the given client area back (rows from the top).
		/// </summary>
		internal Bitmap CaptureImage(Rectangle area, bool includeAlpha)
		{
			Bitmap result = null;
			m_context.RunBlocking(() =>
			{
				Render(false);
				int height = m_control.ClientSize.Height;
				var pixels = new byte[area.Width * area.Height * 4];
				GL.PixelStore(PixelStoreParameter.PackAlignment, 1);
				GL.ReadBuffer(ReadBufferMode.Back);
				GL.ReadPixels(area.X, height - area.Bottom, area.Width, area.Height, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, pixels);
				m_control.SwapBuffers();
				result = new Bitmap(area.Width, area.Height, includeAlpha ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : System.Drawing.Imaging.PixelFormat.Format32bppRgb);
				BitmapData data = result.LockBits(new Rectangle(0, 0, area.Width, area.Height), ImageLockMode.WriteOnly, result.PixelFormat);
				try
				{
					for (int y = 0; y < area.Height; y++)
					{
						Marshal.Copy(pixels, (area.Height - 1 - y) * area.Width * 4, data.Scan0 + y * data.Stride, area.Width * 4);
					}
				}
				finally
				{
					result.UnlockBits(data);
				}
			});
			return result;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing || m_context == null)
			{
				return;
			}
			if (m_control != null && !m_control.IsDisposed && m_control.IsHandleCreated)
			{
				m_context.RunBlocking(() => m_service.DestroyOnRCThread());
			}
			m_service.Dispose();
			m_context.Dispose();
			m_context = null;
		}
	}
}
