using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// The child window a canvas draws into, with its GLX rendering context (Mono's X11 WinForms).
	/// It picks a double-buffered framebuffer configuration with depth and stencil buffers (and
	/// multisampling when asked), has Mono create its X window with that configuration's visual,
	/// and shares objects with the contexts made before. The GL entry points are loaded through
	/// OpenTK once a context exists. (OpenTK 1.1's GLControl is not used: its X11 mode selection
	/// drops the stencil buffer the 2D canvas needs.)
	/// </summary>
	internal sealed class GLSurface : Control
	{
		private const string LibGL = "libGL.so.1";
		private const string LibX11 = "libX11.so.6";

		private const int GLX_DOUBLEBUFFER = 5;
		private const int GLX_RED_SIZE = 8;
		private const int GLX_GREEN_SIZE = 9;
		private const int GLX_BLUE_SIZE = 10;
		private const int GLX_DEPTH_SIZE = 12;
		private const int GLX_STENCIL_SIZE = 13;
		private const int GLX_X_VISUAL_TYPE = 0x22;
		private const int GLX_TRUE_COLOR = 0x8002;
		private const int GLX_DRAWABLE_TYPE = 0x8010;
		private const int GLX_RENDER_TYPE = 0x8011;
		private const int GLX_X_RENDERABLE = 0x8012;
		private const int GLX_RGBA_TYPE = 0x8014;
		private const int GLX_SAMPLE_BUFFERS = 100000;
		private const int GLX_SAMPLES = 100001;

		private static readonly Type s_xplatUI = Type.GetType("System.Windows.Forms.XplatUIX11, System.Windows.Forms");
		private static IntPtr s_shareContext;
		private static bool s_entryPointsLoaded;

		private readonly bool m_multisampling;
		private IntPtr m_display;
		private IntPtr m_fbConfig;
		private IntPtr m_visual;
		private IntPtr m_colormap;
		private IntPtr m_context;
		private GraphicsContext m_wrapper;

		public GLSurface(bool multisampling)
		{
			m_multisampling = multisampling;
			SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			if (s_xplatUI == null)
			{
				throw new OpenGLCanvasException("The OpenGL canvas needs Mono's X11 WinForms.");
			}
			m_display = (IntPtr)GetStaticField("DisplayHandle");
			ChooseConfig();
		}

		public bool IsCurrent
		{
			get { return m_context != IntPtr.Zero && IsHandleCreated && glXGetCurrentContext() == m_context && glXGetCurrentDrawable() == Handle; }
		}

		/// <summary>
		/// Makes the context (made on first use) current on this thread with this window.
		/// </summary>
		public void MakeCurrent()
		{
			if (m_context == IntPtr.Zero)
			{
				m_context = glXCreateNewContext(m_display, m_fbConfig, GLX_RGBA_TYPE, s_shareContext, true);
				if (m_context == IntPtr.Zero)
				{
					throw new OpenGLCanvasException("glXCreateNewContext failed.");
				}
				if (s_shareContext == IntPtr.Zero)
				{
					s_shareContext = m_context;
				}
			}
			if (!glXMakeCurrent(m_display, Handle, m_context))
			{
				throw new OpenGLCanvasException("glXMakeCurrent failed.");
			}
			if (m_wrapper == null)
			{
				// OpenTK knows each context by its handle; the entry points are loaded once.
				m_wrapper = new GraphicsContext(new ContextHandle(m_context),
					name => glXGetProcAddressARB(name),
					() => new ContextHandle(glXGetCurrentContext()));
				if (!s_entryPointsLoaded)
				{
					m_wrapper.LoadAll();
					s_entryPointsLoaded = true;
				}
			}
		}

		public void SwapBuffers()
		{
			glXSwapBuffers(m_display, Handle);
		}

		/// <summary>
		/// Releases the context. Objects shared with other contexts live on while one of them does.
		/// </summary>
		public void DestroyContext()
		{
			if (m_context == IntPtr.Zero)
			{
				return;
			}
			if (glXGetCurrentContext() == m_context)
			{
				glXMakeCurrent(m_display, IntPtr.Zero, IntPtr.Zero);
			}
			// The first context stays the one shared with, for as long as the process runs: a new
			// context can share only with a live one.
			if (m_context != s_shareContext)
			{
				m_wrapper.Dispose();
				glXDestroyContext(m_display, m_context);
			}
			m_wrapper = null;
			m_context = IntPtr.Zero;
		}

		/// <summary>
		/// Mono makes its X windows with XplatUIX11's custom visual and colormap when they are
		/// set; they are set to this surface's for the time its window is made.
		/// </summary>
		protected override void CreateHandle()
		{
			object oldVisual = GetStaticField("CustomVisual");
			object oldColormap = GetStaticField("CustomColormap");
			SetStaticField("CustomVisual", m_visual);
			SetStaticField("CustomColormap", m_colormap);
			try
			{
				base.CreateHandle();
			}
			finally
			{
				SetStaticField("CustomVisual", oldVisual);
				SetStaticField("CustomColormap", oldColormap);
			}
		}

		private void ChooseConfig()
		{
			int screen = (int)GetStaticField("ScreenNo");
			IntPtr root = (IntPtr)GetStaticField("RootWindow");
			int[] attributes =
			{
				GLX_X_RENDERABLE, 1, GLX_DRAWABLE_TYPE, 1, GLX_RENDER_TYPE, 1, GLX_X_VISUAL_TYPE, GLX_TRUE_COLOR,
				GLX_RED_SIZE, 8, GLX_GREEN_SIZE, 8, GLX_BLUE_SIZE, 8, GLX_DEPTH_SIZE, 24, GLX_STENCIL_SIZE, 8,
				GLX_DOUBLEBUFFER, 1, GLX_SAMPLE_BUFFERS, m_multisampling ? 1 : 0, GLX_SAMPLES, m_multisampling ? 4 : 0, 0
			};
			int count;
			IntPtr configs = glXChooseFBConfig(m_display, screen, attributes, out count);
			if ((configs == IntPtr.Zero || count == 0) && m_multisampling)
			{
				// No multisampled configuration: the same without it.
				attributes[attributes.Length - 4] = 0;
				attributes[attributes.Length - 2] = 0;
				configs = glXChooseFBConfig(m_display, screen, attributes, out count);
			}
			if (configs == IntPtr.Zero || count == 0)
			{
				throw new OpenGLCanvasException("No GLX framebuffer configuration with depth and stencil buffers.");
			}
			m_fbConfig = Marshal.ReadIntPtr(configs);
			XFree(configs);
			IntPtr visualInfo = glXGetVisualFromFBConfig(m_display, m_fbConfig);
			if (visualInfo == IntPtr.Zero)
			{
				throw new OpenGLCanvasException("The GLX framebuffer configuration has no visual.");
			}
			// XVisualInfo starts with the Visual pointer.
			m_visual = Marshal.ReadIntPtr(visualInfo);
			XFree(visualInfo);
			m_colormap = XCreateColormap(m_display, root, m_visual, 0);
		}

		private static object GetStaticField(string name)
		{
			return s_xplatUI.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(null);
		}

		private static void SetStaticField(string name, object value)
		{
			s_xplatUI.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(null, value);
		}

		[DllImport(LibGL)]
		private static extern IntPtr glXChooseFBConfig(IntPtr display, int screen, int[] attributes, out int count);

		[DllImport(LibGL)]
		private static extern IntPtr glXGetVisualFromFBConfig(IntPtr display, IntPtr config);

		[DllImport(LibGL)]
		private static extern IntPtr glXCreateNewContext(IntPtr display, IntPtr config, int renderType, IntPtr shareList, bool direct);

		[DllImport(LibGL)]
		private static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);

		[DllImport(LibGL)]
		private static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);

		[DllImport(LibGL)]
		private static extern void glXDestroyContext(IntPtr display, IntPtr context);

		[DllImport(LibGL)]
		private static extern IntPtr glXGetCurrentContext();

		[DllImport(LibGL)]
		private static extern IntPtr glXGetCurrentDrawable();

		[DllImport(LibGL)]
		private static extern IntPtr glXGetProcAddressARB(string name);

		[DllImport(LibX11)]
		private static extern IntPtr XCreateColormap(IntPtr display, IntPtr window, IntPtr visual, int alloc);

		[DllImport(LibX11)]
		private static extern int XFree(IntPtr data);
	}
}
