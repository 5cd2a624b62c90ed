using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvasBase;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// The drawing side of OpenGLCanvas2D: the view settings, the registered overlays and their
	/// input, the bounding rectangle of the scene and the projection. An image point p lands on
	/// the window pixel Flip(C + (WarpCoords(p) - ViewOffset) / ZoomFactor), where C is the window
	/// centre, WarpCoords applies the canvas warp, centres the scene and turns it by the rotation,
	/// and Flip mirrors the window.
	/// </summary>
	internal class GLNativeWindow2D : GLNativeWindowBase
	{
		private readonly OpenGLCanvas2D m_canvas;
		private readonly List<GLOverlayBase> m_overlays = new List<GLOverlayBase>();
		private GLRenderingSettings m_renderingSettings;
		private GLRenderingService2D m_renderingService;
		private RectangleF m_boundingRectangle;
		private Matrix4 m_warp = Matrix4.Identity;
		private bool m_eventsRegistered;

		public GLNativeWindow2D(OpenGLCanvas2D owner)
			: base(owner)
		{
			m_canvas = owner;
			m_renderingSettings.ZoomFactor = 1f;
			m_renderingSettings.VectorMultiplier = 1f;
			m_renderingSettings.TemplateOrientation = new PointF(1f, 0f);
		}

		public GLRenderingSettings RenderingSettings
		{
			get { return m_renderingSettings; }
			set { m_renderingSettings = value; }
		}

		public PointF TemplateOrientation
		{
			get { return m_renderingSettings.TemplateOrientation; }
			set { m_renderingSettings.TemplateOrientation = value; }
		}

		public float VectorMultiplier
		{
			get { return m_renderingSettings.VectorMultiplier; }
			set { m_renderingSettings.VectorMultiplier = value; }
		}

		public bool FlipHoriz
		{
			get { return m_renderingSettings.FlipHorizontally; }
			set { m_renderingSettings.FlipHorizontally = value; }
		}

		public bool FlipVert
		{
			get { return m_renderingSettings.FlipVertically; }
			set { m_renderingSettings.FlipVertically = value; }
		}

		public bool RotateL
		{
			get { return m_renderingSettings.RotateLeft; }
			set { m_renderingSettings.RotateLeft = value; }
		}

		public bool RotateR
		{
			get { return m_renderingSettings.RotateRight; }
			set { m_renderingSettings.RotateRight = value; }
		}

		public bool HideLabels
		{
			get { return m_renderingSettings.HideLabels; }
			set { m_renderingSettings.HideLabels = value; }
		}

		public GLRenderingService2D RenderingService
		{
			get { return m_renderingService; }
		}

		/// <summary>
		/// The union of the extents of the registered scene overlays, in image coordinates.
		/// </summary>
		public RectangleF BoundingRectangle
		{
			get { return m_boundingRectangle; }
		}

		public void RegisterOverlay(GLOverlayBase overlay)
		{
			if (overlay == null)
			{
				throw new ArgumentNullException("overlay");
			}
			m_overlays.Add(overlay);
			overlay.OverlayRegistered = true;
			// The new extent joins the bounding rectangle, and a fitted view is fitted to it.
			m_canvas.NotifyOverlayMetricsChanged();
			// Overlays registered after RegisterEvents take part in the input as well.
			if (m_eventsRegistered)
			{
				RegisterEvents();
			}
		}

		/// <summary>
		/// Hands the canvas input on to the registered overlays, the topmost (last registered)
		/// first: window pixels to the screen overlays (before the canvas handles the event),
		/// image coordinates to the others. Calling it again does not hand anything on twice.
		/// </summary>
		public override void RegisterEvents()
		{
			m_canvas.MouseDown -= OnScreenMouseDown;
			m_canvas.MouseUp -= OnScreenMouseUp;
			m_canvas.MouseMove -= OnScreenMouseMove;
			m_canvas.MouseClick -= OnScreenMouseClick;
			m_canvas.CanvasMouseDown -= OnCanvasMouseDown;
			m_canvas.CanvasMouseUp -= OnCanvasMouseUp;
			m_canvas.CanvasMouseMove -= OnCanvasMouseMove;
			m_canvas.CanvasMouseClick -= OnCanvasMouseClick;
			m_canvas.CanvasKeyDown -= OnCanvasKeyDown;
			m_canvas.MouseDown += OnScreenMouseDown;
			m_canvas.MouseUp += OnScreenMouseUp;
			m_canvas.MouseMove += OnScreenMouseMove;
			m_canvas.MouseClick += OnScreenMouseClick;
			m_canvas.CanvasMouseDown += OnCanvasMouseDown;
			m_canvas.CanvasMouseUp += OnCanvasMouseUp;
			m_canvas.CanvasMouseMove += OnCanvasMouseMove;
			m_canvas.CanvasMouseClick += OnCanvasMouseClick;
			m_canvas.CanvasKeyDown += OnCanvasKeyDown;
			m_eventsRegistered = true;
		}

		public void UpdateBoundingRectangle()
		{
			RectangleF bounds = RectangleF.Empty;
			bool any = false;
			foreach (GLOverlayBase overlay in m_overlays)
			{
				GLSceneOverlayBase sceneOverlay = overlay as GLSceneOverlayBase;
				if (sceneOverlay == null || sceneOverlay.OverlaySize.IsEmpty)
				{
					continue;
				}
				var extent = new RectangleF(sceneOverlay.TopLeft, sceneOverlay.OverlaySize);
				bounds = any ? RectangleF.Union(bounds, extent) : extent;
				any = true;
			}
			m_boundingRectangle = bounds;
		}

		public void SetPerspectiveMatrix(float sxx, float sxy, float syx, float syy, float tx, float ty, float px, float py)
		{
			m_warp = PerspectiveMatrix(sxx, sxy, syx, syy, tx, ty, px, py);
		}

		/// <summary>
		/// Image coordinates to view coordinates: the canvas warp, then the scene centre moved to
		/// the origin, then the rotation (left: x up, y right; right: x down, y left on screen).
		/// </summary>
		public PointF WarpCoords(PointF point)
		{
			return Transform(GetViewMatrix(), point);
		}

		/// <summary>
		/// The inverse of WarpCoords.
		/// </summary>
		public PointF UnwarpCoords(PointF point)
		{
			return Transform(Matrix4.Invert(GetViewMatrix()), point);
		}

		/// <summary>
		/// The homography as a matrix for row vectors (OpenTK's convention, as glLoadMatrix takes
		/// it).
		/// </summary>
		internal static Matrix4 PerspectiveMatrix(float sxx, float sxy, float syx, float syy, float tx, float ty, float px, float py)
		{
			return new Matrix4(
				sxx, syx, 0f, px,
				sxy, syy, 0f, py,
				0f, 0f, 1f, 0f,
				tx, ty, 0f, 1f);
		}

		internal static PointF Transform(Matrix4 matrix, PointF point)
		{
			Vector4 v = Vector4.Transform(new Vector4(point.X, point.Y, 0f, 1f), matrix);
			return new PointF(v.X / v.W, v.Y / v.W);
		}

		private Matrix4 GetViewMatrix()
		{
			RectangleF bounds = m_boundingRectangle;
			var centre = new PointF(bounds.X + bounds.Width * 0.5f, bounds.Y + bounds.Height * 0.5f);
			Matrix4 rotation = Matrix4.Identity;
			if (m_renderingSettings.RotateLeft && !m_renderingSettings.RotateRight)
			{
				rotation = new Matrix4(0f, -1f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f);
			}
			else if (m_renderingSettings.RotateRight && !m_renderingSettings.RotateLeft)
			{
				rotation = new Matrix4(0f, 1f, 0f, 0f, -1f, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f);
			}
			return m_warp * Matrix4.CreateTranslation(-centre.X, -centre.Y, 0f) * rotation;
		}

		/// <summary>
		/// View coordinates to window pixels (y down): offset, zoom, window centre and flips.
		/// </summary>
		private Matrix4 GetWindowMatrix()
		{
			Size size = m_canvas.ClientSize;
			GLRenderingSettings rs = m_renderingSettings;
			float zoom = rs.ZoomFactor > 0f ? rs.ZoomFactor : 1f;
			Matrix4 m = Matrix4.CreateTranslation(-rs.ViewOffset.X, -rs.ViewOffset.Y, 0f)
				* Matrix4.Scale(1f / zoom, 1f / zoom, 1f)
				* Matrix4.CreateTranslation(size.Width * 0.5f, size.Height * 0.5f, 0f);
			if (rs.FlipHorizontally)
			{
				m = m * Matrix4.Scale(-1f, 1f, 1f) * Matrix4.CreateTranslation(size.Width, 0f, 0f);
			}
			if (rs.FlipVertically)
			{
				m = m * Matrix4.Scale(1f, -1f, 1f) * Matrix4.CreateTranslation(0f, size.Height, 0f);
			}
			return m;
		}

		protected override GLRenderingServiceBase CreateRenderingService()
		{
			m_renderingService = new GLRenderingService2D(HDeviceContext, RenderingContext);
			return m_renderingService;
		}

		/// <summary>
		/// Scene overlays first, in registration order, each one above the one before (depth test,
		/// nearer for a larger z); then the screen overlays over all of them in window pixels.
		/// </summary>
		protected override void RenderScene()
		{
			Size size = m_canvas.ClientSize;
			GL.MatrixMode(MatrixMode.Projection);
			Matrix4 projection = Matrix4.CreateOrthographicOffCenter(0f, size.Width, size.Height, 0f, -1000f, 1000f);
			GL.LoadMatrix(ref projection);
			GL.MatrixMode(MatrixMode.Modelview);
			Matrix4 scene = GetViewMatrix() * GetWindowMatrix();
			GL.LoadMatrix(ref scene);
			GL.Enable(EnableCap.PointSmooth);
			GL.LineStipple(2, 0x0F0F);
			GL.Enable(EnableCap.DepthTest);
			GL.DepthFunc(DepthFunction.Lequal);
			int index = 0;
			foreach (GLOverlayBase overlay in m_overlays.ToArray())
			{
				if (overlay is GLScreenOverlayBase)
				{
					continue;
				}
				GLSceneOverlayBase sceneOverlay = overlay as GLSceneOverlayBase;
				bool warped = sceneOverlay != null && sceneOverlay.Warped;
				if (warped)
				{
					GL.PushMatrix();
					Matrix4 overlayMatrix = sceneOverlay.Warp * scene;
					GL.LoadMatrix(ref overlayMatrix);
				}
				RenderOverlay(overlay, index++);
				if (warped)
				{
					GL.PopMatrix();
				}
			}
			GL.Disable(EnableCap.DepthTest);
			GL.LoadIdentity();
			foreach (GLOverlayBase overlay in m_overlays.ToArray())
			{
				if (overlay is GLScreenOverlayBase)
				{
					RenderOverlay(overlay, index++);
				}
			}
		}

		private void RenderOverlay(GLOverlayBase overlay, int index)
		{
			m_renderingService.Reset();
			m_renderingService.SetCurrentOverlay(index);
			m_renderingService.Transparency = overlay.Transparency;
			overlay.Render();
		}

		/// <summary>
		/// The visible overlays of one kind, the topmost first, taken before any handler runs.
		/// </summary>
		private List<GLOverlayBase> InputOverlays(bool screen)
		{
			var result = new List<GLOverlayBase>();
			for (int i = m_overlays.Count - 1; i >= 0; i--)
			{
				GLOverlayBase overlay = m_overlays[i];
				if (overlay.Visible && (overlay is GLScreenOverlayBase) == screen)
				{
					result.Add(overlay);
				}
			}
			return result;
		}

		private void OnScreenMouseDown(object sender, MouseEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(true))
			{
				overlay.HandleMouseDown(sender, new CanvasMouseEventArgs(e.Button, e.X, e.Y));
			}
		}

		private void OnScreenMouseUp(object sender, MouseEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(true))
			{
				overlay.HandleMouseUp(sender, new CanvasMouseEventArgs(e.Button, e.X, e.Y));
			}
		}

		private void OnScreenMouseMove(object sender, MouseEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(true))
			{
				overlay.HandleMouseMove(sender, new CanvasMouseEventArgs(e.Button, e.X, e.Y));
			}
		}

		private void OnScreenMouseClick(object sender, MouseEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(true))
			{
				overlay.HandleMouseClick(sender, new CanvasMouseEventArgs(e.Button, e.X, e.Y));
			}
		}

		private void OnCanvasMouseDown(object sender, CanvasMouseEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(false))
			{
				overlay.HandleMouseDown(sender, e);
			}
		}

		private void OnCanvasMouseUp(object sender, CanvasMouseEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(false))
			{
				overlay.HandleMouseUp(sender, e);
			}
		}

		private void OnCanvasMouseMove(object sender, CanvasMouseEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(false))
			{
				overlay.HandleMouseMove(sender, e);
			}
		}

		private void OnCanvasMouseClick(object sender, CanvasMouseEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(false))
			{
				overlay.HandleMouseClick(sender, e);
			}
		}

		private void OnCanvasKeyDown(object sender, KeyEventArgs e)
		{
			foreach (GLOverlayBase overlay in InputOverlays(false))
			{
				overlay.HandleKeyDown(sender, e);
			}
			foreach (GLOverlayBase overlay in InputOverlays(true))
			{
				overlay.HandleKeyDown(sender, e);
			}
		}
	}
}
