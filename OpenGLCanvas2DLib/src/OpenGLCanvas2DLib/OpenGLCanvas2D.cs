/*
 * A WinForms control that shows a 2D OpenGL scene and turns mouse and keyboard input into view
 * changes and image-coordinate events. View state such as zoom, view offset, flips, rotation and
 * perspective warp is held by the native window and its rendering settings; the properties here
 * forward to it and refresh when AutoRefresh is set. Settings that change the fit zoom, such as
 * rotation and border size, refit the view while it is fitted to the window. A left-button drag
 * takes MovementLock on mouse down, pans on each move and marks SelectionLock, and mouse up
 * releases both. The wheel zooms about the cursor between a fixed minimum and the fit zoom.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenGLCanvasBase;
#pragma warning disable 109, 1591

namespace OpenGLCanvas2DLib
{
	public partial class OpenGLCanvas2D : GLCanvasBase, IUserInteractive
	{
		/// <summary>
		/// Screen point of the previous drag step; mouse move overwrites it each time, so every pan
		/// step uses only the movement since the last event.
		/// </summary>
		private Point m_LButtonDownPoint;

		/// <summary>
		/// Last image point reported through CanvasMouseMove; a move event is raised only when the
		/// image point differs from this one.
		/// </summary>
		private PointF m_lastImagePoint;

		private bool m_eventHandlingDisabled;

		private bool m_fittedToWindow;

		/// <summary>
		/// While true, a mouse move that changes the image point clears m_customCursor, so the
		/// cursor falls back to Default unless SetCursor is called again.
		/// </summary>
		private bool m_autoCursor;

		/// <summary>
		/// Set by SetCursor and ReplaceCursor; while set, SetCursor does nothing and mouse move
		/// does not reset the cursor to Default.
		/// </summary>
		private bool m_customCursor;

		private bool m_subpixelMode;

		private bool m_clipBackground;

		/// <summary>
		/// Margin added on each side when fitting, as a fraction of the larger bounding-rectangle
		/// dimension; the constructor sets it to 0.02.
		/// </summary>
		private float m_borderRelSize;

		private object m_selectionLock;

		public virtual event EventHandler<CanvasMouseEventArgs> CanvasMouseDown;

		public virtual event EventHandler<CanvasMouseEventArgs> CanvasMouseMove;

		public virtual event EventHandler<CanvasMouseEventArgs> CanvasMouseUp;

		public virtual event EventHandler<CanvasMouseEventArgs> CanvasMouseClick;

		public virtual event KeyEventHandler CanvasKeyDown;

		private GLNativeWindow2D NativeWindow
		{
			get
			{
				return (GLNativeWindow2D)m_nativeWindow;
			}
		}

		public float BorderRelativeSize
		{
			get
			{
				return m_borderRelSize;
			}
			set
			{
				m_borderRelSize = value;
				// The fit zoom depends on the margin, so a fitted view is fitted again at once.
				if (FittedToWindow)
				{
					FitToWindow();
				}
			}
		}

		public bool EventHandlingDisabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_eventHandlingDisabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_eventHandlingDisabled = value;
			}
		}

		public bool FittedToWindow
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_fittedToWindow;
			}
		}

		public bool ZoomedOneToOne
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Exact float comparison, so only a zoom of exactly 1 counts.
				return NativeWindow.RenderingSettings.ZoomFactor == 1f;
			}
		}

		public PointF TemplateOrientation
		{
			get
			{
				return NativeWindow.TemplateOrientation;
			}
			set
			{
				NativeWindow.TemplateOrientation = value;
				if (AutoRefresh)
				{
					RefreshWindow();
				}
			}
		}

		public float VectorMultiplier
		{
			get
			{
				return NativeWindow.VectorMultiplier;
			}
			set
			{
				NativeWindow.VectorMultiplier = value;
				if (AutoRefresh)
				{
					RefreshWindow();
				}
			}
		}

		public bool FlipHorizontally
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeWindow.FlipHoriz;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeWindow.FlipHoriz = value;
				if (AutoRefresh)
				{
					RefreshWindow();
				}
			}
		}

		public bool FlipVertically
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeWindow.FlipVert;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeWindow.FlipVert = value;
				if (AutoRefresh)
				{
					RefreshWindow();
				}
			}
		}

		public bool RotateLeft
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeWindow.RotateL;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeWindow.RotateL = value;
				// Rotation swaps which image axis lies along the window width, which changes the
				// fit zoom, so a fitted view is refitted; FitToWindow refreshes by itself when
				// AutoRefresh is set.
				if (FittedToWindow)
				{
					FitToWindow();
				}
				else if (AutoRefresh)
				{
					RefreshWindow();
				}
			}
		}

		public bool RotateRight
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeWindow.RotateR;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeWindow.RotateR = value;
				if (FittedToWindow)
				{
					FitToWindow();
				}
				else if (AutoRefresh)
				{
					RefreshWindow();
				}
			}
		}

		public bool HideLabels
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeWindow.HideLabels;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeWindow.HideLabels = value;
				if (AutoRefresh)
				{
					RefreshWindow();
				}
			}
		}

		public bool SubpixelModeEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_subpixelMode;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_subpixelMode = value;
			}
		}

		public bool ClipBackground
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_clipBackground;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				m_clipBackground = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual object SelectionLock
		{
			get
			{
				return m_selectionLock;
			}
			set
			{
				m_selectionLock = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual GLRenderingService2D RenderingService
		{
			get
			{
				return NativeWindow.RenderingService;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual GLRenderingSettings RenderingSettings
		{
			get
			{
				return NativeWindow.RenderingSettings;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual RectangleF BoundingRectangle
		{
			get
			{
				return NativeWindow.BoundingRectangle;
			}
		}

		public OpenGLCanvas2D()
		{
			m_autoCursor = true;
			m_borderRelSize = 0.02f;
		}

		public void RegisterOverlay(GLOverlayBase overlay)
		{
			NativeWindow.RegisterOverlay(overlay);
			// The refresh happens only when the overlay would be visible and asks for automatic
			// refresh.
			if (overlay.Visible && overlay.AutoRefresh)
			{
				RefreshWindow();
			}
		}

		public void RegisterEvents()
		{
			NativeWindow.RegisterEvents();
		}

		public override Rectangle GetCapturedAoi()
		{
			// With clipping on, the captured area is the on-screen rectangle covered by the
			// overlay bounding rectangle and not the whole control.
			if (ClipBackground)
			{
				Rectangle result = default(Rectangle);
				RectangleF boundingRectangle = NativeWindow.BoundingRectangle;
				if (boundingRectangle.Width > 0f && boundingRectangle.Height > 0f && Width > 0 && Height > 0)
				{
					Point point = ConvertImageToScreenPoint((int)(double)boundingRectangle.Left, (int)(double)boundingRectangle.Top);
					Point point2 = ConvertImageToScreenPoint((int)(double)boundingRectangle.Right, (int)(double)boundingRectangle.Bottom);
					// Flips and rotation can make either corner the top-left on screen, so min and
					// max are taken per axis and the result is clamped to the client area; for
					// example corners at (-50, 20) and (300, 700) in a 640x480 control give x 0, y
					// 20, width 300, height 460.
					int x = Math.Max(0, Math.Min(point.X, point2.X));
					int y = Math.Max(0, Math.Min(point.Y, point2.Y));
					int num = Math.Min(Width, Math.Max(point.X, point2.X)) - x;
					int num2 = Math.Min(Height, Math.Max(point.Y, point2.Y)) - y;
					result = new Rectangle(x, y, num, num2);
					return result;
				}
				// Returned when the bounding rectangle or the control has no area.
				return Rectangle.Empty;
			}
			return base.GetCapturedAoi();
		}

		public void FitToWindow()
		{
			GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
			renderingSettings.ViewOffset.X = 0f;
			renderingSettings.ViewOffset.Y = 0f;
			// Fitting always centres the view by clearing the offset and uses the zoom that shows
			// the whole padded bounding rectangle.
			renderingSettings.ZoomFactor = GetMaxZoomFactor();
			NativeWindow.RenderingSettings = renderingSettings;
			m_fittedToWindow = true;
			if (AutoRefresh)
			{
				RefreshWindow();
			}
		}

		public void SetZoomOneToOne()
		{
			// Zooms about the window centre, then clamps the offset; the view counts as fitted
			// only if the fit zoom happens to be exactly 1.
			ZoomOnScreenCoords(Width / 2, Height / 2, 1f);
			CorrectViewOffset();
			m_fittedToWindow = (GetMaxZoomFactor() == 1f);
			if (AutoRefresh)
			{
				RefreshWindow();
			}
		}

		public void SetPerspectiveWarp(float sxx, float sxy, float syx, float syy, float tx, float ty, float px, float py)
		{
			NativeWindow.SetPerspectiveMatrix(sxx, sxy, syx, syy, tx, ty, px, py);
			if (AutoRefresh)
			{
				RefreshWindow();
			}
		}

		public void ResetPerspectiveWarp()
		{
			// Identity scale with zero translation and perspective terms.
			NativeWindow.SetPerspectiveMatrix(1f, 0f, 0f, 1f, 0f, 0f, 0f, 0f);
			if (AutoRefresh)
			{
				RefreshWindow();
			}
		}

		public void ReplaceCursor(Cursor cursor)
		{
			// Turning auto cursor off keeps mouse move from ever clearing m_customCursor, so the
			// given cursor stays until RestoreAutoCursor is called.
			m_autoCursor = false;
			m_customCursor = true;
			Cursor = cursor;
		}

		public void RestoreAutoCursor()
		{
			// m_customCursor stays set here; it is cleared by the next mouse move that changes the
			// image point.
			m_autoCursor = true;
			Cursor = Cursors.Default;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool CheckImagePointValidity(float imgX, float imgY)
		{
			RectangleF boundingRectangle = NativeWindow.BoundingRectangle;
			// RectangleF.Contains includes the left and top edges but not the right and bottom
			// edges.
			return boundingRectangle.Contains(imgX, imgY);
		}

		public virtual void NotifyOverlayMetricsChanged()
		{
			// The bounding rectangle is recomputed first because the fit zoom is derived from it.
			NativeWindow.UpdateBoundingRectangle();
			if (FittedToWindow)
			{
				FitToWindow();
			}
		}

		public virtual void RunOnRCThread(Action action)
		{
			NativeWindow.RunOnRCThread(action);
		}

		public virtual void SetCursor(Cursor cursor, [MarshalAs(UnmanagedType.U1)] bool performDirectionCorrection)
		{
			// Once a cursor is set, later calls are ignored until a mouse move clears the flag, so
			// only the first call after a move takes effect.
			if (m_customCursor)
			{
				return;
			}
			if (performDirectionCorrection)
			{
				GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
				bool isRotated = renderingSettings.IsRotated;
				// One flip is a mirror; two flips together are a half turn and mirror nothing.
				bool isMirrored = NativeWindow.FlipHoriz != NativeWindow.FlipVert;
				// A quarter turn or a mirror swaps the two diagonal resize cursors, and both
				// together cancel.
				if (isRotated != isMirrored)
				{
					if (cursor == Cursors.SizeNESW)
					{
						cursor = Cursors.SizeNWSE;
					}
					else if (cursor == Cursors.SizeNWSE)
					{
						cursor = Cursors.SizeNESW;
					}
				}
				// A quarter turn swaps the horizontal and vertical cursor shapes.
				if (isRotated)
				{
					if (cursor == Cursors.SizeNS)
					{
						cursor = Cursors.SizeWE;
					}
					else if (cursor == Cursors.SizeWE)
					{
						cursor = Cursors.SizeNS;
					}
					if (cursor == Cursors.NoMoveHoriz)
					{
						cursor = Cursors.NoMoveVert;
					}
					else if (cursor == Cursors.NoMoveVert)
					{
						cursor = Cursors.NoMoveHoriz;
					}
				}
				// A horizontal flip swaps west and east pan arrows; only when there is no
				// horizontal flip does a vertical flip swap north and south.
				if (NativeWindow.FlipHoriz)
				{
					if (cursor == Cursors.PanWest)
					{
						cursor = Cursors.PanEast;
					}
					else if (cursor == Cursors.PanEast)
					{
						cursor = Cursors.PanWest;
					}
				}
				else if (NativeWindow.FlipVert)
				{
					if (cursor == Cursors.PanNorth)
					{
						cursor = Cursors.PanSouth;
					}
					else if (cursor == Cursors.PanSouth)
					{
						cursor = Cursors.PanNorth;
					}
				}
				bool flipVert = NativeWindow.FlipVert;
				// After the flip step, a quarter turn remaps each pan direction; the target
				// depends on the vertical flip, so for a left turn north becomes west unflipped
				// and east with a vertical flip.
				if (NativeWindow.RenderingSettings.RotateLeft)
				{
					if (cursor == Cursors.PanNorth)
					{
						cursor = (flipVert ? Cursors.PanEast : Cursors.PanWest);
					}
					else if (cursor == Cursors.PanSouth)
					{
						cursor = (flipVert ? Cursors.PanWest : Cursors.PanEast);
					}
					else if (cursor == Cursors.PanWest)
					{
						cursor = (flipVert ? Cursors.PanNorth : Cursors.PanSouth);
					}
					else if (cursor == Cursors.PanEast)
					{
						cursor = (flipVert ? Cursors.PanSouth : Cursors.PanNorth);
					}
				}
				else if (NativeWindow.RenderingSettings.RotateRight)
				{
					if (cursor == Cursors.PanNorth)
					{
						cursor = (flipVert ? Cursors.PanWest : Cursors.PanEast);
					}
					else if (cursor == Cursors.PanSouth)
					{
						cursor = (flipVert ? Cursors.PanEast : Cursors.PanWest);
					}
					else if (cursor == Cursors.PanWest)
					{
						cursor = (flipVert ? Cursors.PanSouth : Cursors.PanNorth);
					}
					else if (cursor == Cursors.PanEast)
					{
						cursor = (flipVert ? Cursors.PanNorth : Cursors.PanSouth);
					}
				}
			}
			Cursor = cursor;
			// Marking the cursor as custom keeps mouse move from resetting it to Default.
			m_customCursor = true;
		}

		protected virtual void raise_CanvasMouseDown(object sender, CanvasMouseEventArgs e)
		{
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot lead to a null invocation.
			EventHandler<CanvasMouseEventArgs> handler = CanvasMouseDown;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected virtual void raise_CanvasMouseMove(object sender, CanvasMouseEventArgs e)
		{
			EventHandler<CanvasMouseEventArgs> handler = CanvasMouseMove;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected virtual void raise_CanvasMouseUp(object sender, CanvasMouseEventArgs e)
		{
			EventHandler<CanvasMouseEventArgs> handler = CanvasMouseUp;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected virtual void raise_CanvasMouseClick(object sender, CanvasMouseEventArgs e)
		{
			EventHandler<CanvasMouseEventArgs> handler = CanvasMouseClick;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected virtual void raise_CanvasKeyDown(object sender, KeyEventArgs e)
		{
			KeyEventHandler handler = CanvasKeyDown;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected unsafe void ImageToScreenCoords(float imgX, float imgY, int* winX, int* winY)
		{
			GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
			PointF pointF = new PointF(imgX, imgY);
			PointF pointF2 = NativeWindow.WarpCoords(pointF);
			imgX = pointF2.X;
			imgY = pointF2.Y;
			// After the warp, screen = Width/2 + (image - offset) / zoom, so zoom is image units
			// per screen pixel; for example Width 800, zoom 2, offset 100 and image x 300 give 400
			// + 100 = 500.
			imgX = (float)(((double)Width * 0.5 * (double)renderingSettings.ZoomFactor + (double)imgX - (double)renderingSettings.ViewOffset.X) / (double)renderingSettings.ZoomFactor);
			imgY = (float)(((double)Height * 0.5 * (double)renderingSettings.ZoomFactor + (double)imgY - (double)renderingSettings.ViewOffset.Y) / (double)renderingSettings.ZoomFactor);
			// For non-negative values the choice between truncated and half-shifted values rounds
			// to nearest, halves up: 3.4 gives 3 and 3.6 gives 4.
			int num = (int)((double)imgX + 0.5);
			int num2 = (int)(double)imgX;
			int num3 = (int)((double)imgY + 0.5);
			int num4 = (int)(double)imgY;
			*winX = ((num < num2 + 1) ? num2 : num);
			*winY = ((num3 < num4 + 1) ? num4 : num3);
			// Flips are applied last, in screen space.
			FlipScreenCoords(winX, winY);
		}

		protected unsafe void FlipScreenCoords(int* winX, int* winY)
		{
			GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
			if (renderingSettings.FlipHorizontally)
			{
				*winX = Width - *winX;
			}
			if (renderingSettings.FlipVertically)
			{
				*winY = Height - *winY;
			}
		}

		protected float GetMaxZoomFactor()
		{
			RectangleF boundingRectangle = NativeWindow.BoundingRectangle;
			if (boundingRectangle.Width > 0f && boundingRectangle.Height > 0f && Width > 0 && Height > 0)
			{
				// For example a 1000x500 bounding rectangle with border 0.02 gets a 20-unit margin
				// per side, giving 1040x540.
				float num = (float)((double)Math.Max(boundingRectangle.Width, boundingRectangle.Height) * (double)m_borderRelSize);
				double num2 = num * 2.0;
				float num3 = (float)((double)boundingRectangle.Width + num2);
				float num4 = (float)((double)boundingRectangle.Height + num2);
				GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
				// Each axis ratio is image units per screen pixel; when rotated, the image height
				// runs along the window width and the image width along the window height.
				float num5 = ((!renderingSettings.IsRotated) ? ((float)((double)num3 / (double)(float)Width)) : ((float)((double)num4 / (double)(float)Width)));
				float num6 = (renderingSettings.IsRotated ? ((float)((double)num3 / (double)(float)Height)) : ((float)((double)num4 / (double)(float)Height)));
				// The larger ratio is the one at which the whole padded image fits; 1040x540 in a
				// 520x540 window gives 2.0 and 1.0, so 2.0.
				float result = (((double)num5 > (double)num6) ? num5 : num6);
				return result;
			}
			// Returned when the bounding rectangle or the control has no area.
			return 0f;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			base.Dispose(disposing);
		}

		protected override OpenGLCanvasBase.GLNativeWindowBase CreateNativeWindow()
		{
			return new GLNativeWindow2D(this);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// A fitted view is refitted to the new size; otherwise only the offset is clamped.
			if (FittedToWindow)
			{
				FitToWindow();
			}
			else
			{
				CorrectViewOffset();
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Control && e.KeyCode == Keys.H)
			{
				FlipHorizontally = !FlipHorizontally;
				base.raise_PropertyChanged(this, EventArgs.Empty);
			}
			else if (e.Control && e.KeyCode == Keys.V)
			{
				FlipVertically = !FlipVertically;
				base.raise_PropertyChanged(this, EventArgs.Empty);
			}
			else if (e.Control && e.KeyCode == Keys.L)
			{
				RotateLeft = !RotateLeft;
				base.raise_PropertyChanged(this, EventArgs.Empty);
			}
			else if (e.Control && e.KeyCode == Keys.R)
			{
				RotateRight = !RotateRight;
				base.raise_PropertyChanged(this, EventArgs.Empty);
			}
			else if (e.Control && e.KeyCode == Keys.I)
			{
				HideLabels = !HideLabels;
				base.raise_PropertyChanged(this, EventArgs.Empty);
			}
			else if (e.Control && e.KeyCode == Keys.D1)
			{
				SetZoomOneToOne();
				// SetZoomOneToOne refreshes only when AutoRefresh is set, so the refresh is done
				// here in the other case.
				if (!AutoRefresh)
				{
					RefreshWindow();
				}
			}
			// CanvasKeyDown is raised for every key, shortcuts included, after they have been
			// handled.
			raise_CanvasKeyDown(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (EventHandlingDisabled)
			{
				return;
			}
			// Focus is taken so that the keyboard shortcuts reach this control.
			Focus();
			PointF arg = ConvertScreenToImagePoint(e.X, e.Y);
			raise_CanvasMouseDown(this, new CanvasMouseEventArgs(e, arg));
			// Only a left press takes MovementLock, and only when nothing else holds it; the
			// handlers run before the lock is taken.
			if (MovementLock == null && e.Button == MouseButtons.Left)
			{
				Point point = new Point(e.X, e.Y);
				m_LButtonDownPoint = point;
				MovementLock = this;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!EventHandlingDisabled)
			{
				PointF arg = ConvertScreenToImagePoint(e.X, e.Y);
				raise_CanvasMouseUp(this, new CanvasMouseEventArgs(e, arg));
				// Each lock is released only when this control holds it.
				if (MovementLock == this)
				{
					MovementLock = null;
				}
				if (SelectionLock == this)
				{
					SelectionLock = null;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (EventHandlingDisabled)
			{
				return;
			}
			// The position is clamped to the client area so a drag outside the control still maps
			// to an image point at the edge.
			PointF pointF = ConvertScreenToImagePoint(Math.Max(0, Math.Min(Width, e.X)), Math.Max(0, Math.Min(Height, e.Y)));
			if ((double)pointF.X != (double)m_lastImagePoint.X || (double)pointF.Y != (double)m_lastImagePoint.Y)
			{
				if (m_autoCursor)
				{
					m_customCursor = false;
				}
				raise_CanvasMouseMove(this, new CanvasMouseEventArgs(e, pointF));
				m_lastImagePoint = pointF;
			}
			if (!m_customCursor)
			{
				Cursor = Cursors.Default;
			}
			// Panning needs the movement lock and a held left button, and is disabled while the
			// view is fitted.
			if (MovementLock == this && e.Button == MouseButtons.Left && !m_fittedToWindow)
			{
				SelectionLock = this;
				GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
				if (renderingSettings.FlipHorizontally)
				{
					// A screen delta times zoom gives image units; normally the offset moves
					// against the drag so the image follows the cursor, and on a flipped axis the
					// screen direction is reversed, so the delta is added. For example zoom 2 and
					// a 10-pixel drag right lower ViewOffset.X by 20.
					double num = (double)(e.X - m_LButtonDownPoint.X) * renderingSettings.ZoomFactor;
					renderingSettings.ViewOffset.X = (float)((double)renderingSettings.ViewOffset.X + num);
				}
				else
				{
					double x = renderingSettings.ViewOffset.X;
					renderingSettings.ViewOffset.X = (float)(x - (double)(float)(e.X - m_LButtonDownPoint.X) * renderingSettings.ZoomFactor);
				}
				if (renderingSettings.FlipVertically)
				{
					double num2 = (double)(e.Y - m_LButtonDownPoint.Y) * renderingSettings.ZoomFactor;
					renderingSettings.ViewOffset.Y = (float)((double)renderingSettings.ViewOffset.Y + num2);
				}
				else
				{
					double y = renderingSettings.ViewOffset.Y;
					renderingSettings.ViewOffset.Y = (float)(y - (double)(float)(e.Y - m_LButtonDownPoint.Y) * renderingSettings.ZoomFactor);
				}
				NativeWindow.RenderingSettings = renderingSettings;
				// The new offset is clamped before the screen point is stored for the next step.
				CorrectViewOffset();
				Point point = new Point(e.X, e.Y);
				m_LButtonDownPoint = point;
				RepaintWindow();
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (!EventHandlingDisabled)
			{
				PointF arg = ConvertScreenToImagePoint(e.X, e.Y);
				raise_CanvasMouseClick(this, new CanvasMouseEventArgs(e, arg));
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (!EventHandlingDisabled && e.Button == MouseButtons.Left)
			{
				// A left double-click fits the view; the repaint is done here only when
				// FitToWindow did not refresh.
				FitToWindow();
				if (!AutoRefresh)
				{
					RepaintWindow();
				}
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
			float zoomFactor = renderingSettings.ZoomFactor;
			// The upper bound is the fit zoom, or the current zoom if that is already larger; the
			// lower bound is 0.01 in subpixel mode and 0.1 otherwise, or the current zoom if
			// smaller.
			float val = Math.Max(zoomFactor, GetMaxZoomFactor());
			float val2 = Math.Min(zoomFactor, m_subpixelMode ? 0.01f : 0.1f);
			double num = zoomFactor;
			// Each whole notch of 120 changes zoom by a fifth, with integer division of the delta,
			// so zoom 1 with delta 120 gives 0.8 and with -240 gives 1.4; a delta below 120 in
			// size leaves zoom unchanged.
			float num2 = (float)(num - (double)(e.Delta / 120) * num / 5.0);
			if ((double)num2 > (double)val)
			{
				num2 = val;
			}
			else if ((double)num2 < (double)val2)
			{
				num2 = val2;
			}
			int x = e.X;
			int y = e.Y;
			// Positions outside the client area zoom about the window centre.
			if (x < 0 || x >= Width || y < 0 || y >= Height)
			{
				x = Width / 2;
				y = Height / 2;
			}
			ZoomOnScreenCoords(x, y, num2);
			// Only zooming out can expose space outside the image, so only then is the offset
			// clamped.
			if ((double)num2 > (double)zoomFactor)
			{
				CorrectViewOffset();
			}
			m_fittedToWindow = false;
			// Reaching the upper bound refits, which also clears the offset and sets the fitted
			// flag again.
			if ((double)num2 == (double)val)
			{
				FitToWindow();
			}
			RepaintWindow();
		}
	}
}
