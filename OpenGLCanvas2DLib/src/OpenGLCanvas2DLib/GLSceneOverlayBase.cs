using System;
using System.Drawing;
using System.Runtime.InteropServices;
using OpenTK;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// An overlay drawn in image coordinates. Its extent (TopLeft, OverlaySize) joins the
	/// canvas's bounding rectangle, which fitting and panning follow. It may draw through a
	/// perspective warp of its own; mouse positions are then taken back through the warp before
	/// its handlers see them.
	/// </summary>
	public abstract class GLSceneOverlayBase : GLOverlayBase
	{
		private PointF m_topLeft;
		private Size m_overlaySize;
		private Matrix4 m_warp = Matrix4.Identity;
		private Matrix4 m_inverseWarp = Matrix4.Identity;
		private bool m_warped;

		protected GLSceneOverlayBase(IUserInteractive userInteraction, [MarshalAs(UnmanagedType.U1)] bool autoRefresh)
			: base(userInteraction, autoRefresh)
		{
		}

		public PointF TopLeft
		{
			get { return m_topLeft; }
			set
			{
				if (m_topLeft != value)
				{
					m_topLeft = value;
					NotifyMetricsChanged();
				}
			}
		}

		/// <summary>
		/// The extent from TopLeft; an empty size adds nothing to the bounding rectangle.
		/// </summary>
		public Size OverlaySize
		{
			get { return m_overlaySize; }
			set
			{
				if (m_overlaySize != value)
				{
					m_overlaySize = value;
					NotifyMetricsChanged();
				}
			}
		}

		/// <summary>
		/// Draws the overlay through the perspective transform x' = (sxx x + sxy y + tx) / w,
		/// y' = (syx x + syy y + ty) / w, w = px x + py y + 1.
		/// </summary>
		public void SetPerspectiveWarp(float sxx, float sxy, float syx, float syy, float tx, float ty, float px, float py)
		{
			m_warp = GLNativeWindow2D.PerspectiveMatrix(sxx, sxy, syx, syy, tx, ty, px, py);
			m_inverseWarp = Matrix4.Invert(m_warp);
			m_warped = m_warp != Matrix4.Identity;
			AutoRefreshWindow();
		}

		public void ResetPerspectiveWarp()
		{
			SetPerspectiveWarp(1f, 0f, 0f, 1f, 0f, 0f, 0f, 0f);
		}

		internal bool Warped
		{
			get { return m_warped; }
		}

		internal Matrix4 Warp
		{
			get { return m_warp; }
		}

		internal override PointF ToCanvasCoords(PointF location)
		{
			return m_warped ? GLNativeWindow2D.Transform(m_warp, location) : location;
		}

		internal override PointF ToOverlayCoords(PointF location)
		{
			return m_warped ? GLNativeWindow2D.Transform(m_inverseWarp, location) : location;
		}

		private void NotifyMetricsChanged()
		{
			OpenGLCanvas2D canvas = UserInteractive as OpenGLCanvas2D;
			if (canvas != null && OverlayRegistered)
			{
				canvas.NotifyOverlayMetricsChanged();
			}
		}
	}
}
