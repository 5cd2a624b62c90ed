using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// A WinForms control that draws with OpenGL. InitGL puts a GL surface (a child window with
	/// its own rendering context) over its whole client area and hands the surface's mouse and key
	/// input on to this control's own handlers, so that the overrides of the 2D and 3D canvases
	/// see it. The UI thread that owns the control is its render-context thread.
	/// </summary>
	public abstract class GLCanvasBase : UserControl
	{
		private static bool s_toolkitReady;

		protected GLNativeWindowBase m_nativeWindow;

		private GLSurface m_glControl;
		private bool m_autoRefresh = true;
		private object m_movementLock;
		private Color m_backgroundColor = Color.Black;
		private bool m_multisamplingEnabled = true;

		public event EventHandler PropertyChanged;

		protected GLCanvasBase()
		{
			m_nativeWindow = CreateNativeWindow();
		}

		protected abstract GLNativeWindowBase CreateNativeWindow();

		/// <summary>
		/// Redraws after each change made through the canvas and its overlays.
		/// </summary>
		[DefaultValue(true)]
		public bool AutoRefresh
		{
			get { return m_autoRefresh; }
			set { m_autoRefresh = value; }
		}

		/// <summary>
		/// The object that holds the mouse for a drag (the canvas itself or an overlay), or null.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual object MovementLock
		{
			get { return m_movementLock; }
			set { m_movementLock = value; }
		}

		[Browsable(false)]
		public Size CanvasSize
		{
			get { return ClientSize; }
		}

		public Color BackgroundColor
		{
			get { return m_backgroundColor; }
			set
			{
				m_backgroundColor = value;
				if (m_autoRefresh)
				{
					RefreshWindow();
				}
			}
		}

		/// <summary>
		/// Asks for a multisampled surface; it takes effect at InitGL.
		/// </summary>
		[DefaultValue(true)]
		public bool MultisamplingEnabled
		{
			get { return m_multisamplingEnabled; }
			set { m_multisamplingEnabled = value; }
		}

		/// <summary>
		/// Makes the GL surface and its context. It must run (on the UI thread) before any overlay
		/// is made; later calls do nothing. No separate debug context is made: the context is the
		/// same with useDebugContext.
		/// </summary>
		public void InitGL(bool useDebugContext)
		{
			if (m_glControl != null)
			{
				return;
			}
			if (!s_toolkitReady)
			{
				Toolkit.Init(new ToolkitOptions { Backend = PlatformBackend.PreferNative });
				s_toolkitReady = true;
			}
			var control = new GLSurface(m_multisamplingEnabled)
			{
				Dock = DockStyle.Fill,
				TabStop = false
			};
			control.MouseDown += (sender, e) => OnMouseDown(e);
			control.MouseUp += (sender, e) => OnMouseUp(e);
			control.MouseMove += (sender, e) => OnMouseMove(e);
			control.MouseClick += (sender, e) => OnMouseClick(e);
			control.MouseDoubleClick += (sender, e) => OnMouseDoubleClick(e);
			control.MouseWheel += (sender, e) => OnMouseWheel(e);
			control.MouseEnter += (sender, e) => OnMouseEnter(e);
			control.MouseLeave += (sender, e) => OnMouseLeave(e);
			control.KeyDown += (sender, e) => OnKeyDown(e);
			control.KeyUp += (sender, e) => OnKeyUp(e);
			Controls.Add(control);
			m_glControl = control;
			// The context comes with the handle; making it now lets overlays be made before the
			// canvas is shown.
			if (!control.IsHandleCreated)
			{
				IntPtr handle = control.Handle;
			}
			m_nativeWindow.Attach(control);
		}

		public void RefreshWindow()
		{
			m_nativeWindow.RefreshWindow();
		}

		public void RepaintWindow()
		{
			m_nativeWindow.RepaintWindow();
		}

		/// <summary>
		/// The client area that GetDisplayedImage reads: all of it here.
		/// </summary>
		public virtual Rectangle GetCapturedAoi()
		{
			return new Rectangle(Point.Empty, ClientSize);
		}

		/// <summary>
		/// Draws a frame and returns the pixels of the captured area as a bitmap, with the alpha
		/// channel or without it.
		/// </summary>
		public Bitmap GetDisplayedImage(bool includeAlphaChannelToRGB)
		{
			if (m_glControl == null)
			{
				throw new OpenGLCanvasException("The OpenGL canvas is not initialized: call InitGL first.");
			}
			Rectangle area = Rectangle.Intersect(GetCapturedAoi(), new Rectangle(Point.Empty, ClientSize));
			if (area.Width <= 0 || area.Height <= 0)
			{
				return null;
			}
			return m_nativeWindow.CaptureImage(area, includeAlphaChannelToRGB);
		}

		protected void raise_PropertyChanged(object sender, EventArgs e)
		{
			EventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_nativeWindow.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
