using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// An overlay drawn in window pixels (y down) over the scene, such as a HUD. Its mouse
	/// handlers get window pixels too.
	/// </summary>
	public abstract class GLScreenOverlayBase : GLOverlayBase
	{
		protected GLScreenOverlayBase(IUserInteractive userInteraction, [MarshalAs(UnmanagedType.U1)] bool autoRefresh)
			: base(userInteraction, autoRefresh)
		{
		}

		/// <summary>
		/// Keeps the point at least offset pixels inside the window.
		/// </summary>
		protected PointF ClampPointCoordsToWindow(PointF point, float offset)
		{
			Size size = UserInteractive.CanvasSize;
			float x = Math.Max(offset, Math.Min(size.Width - offset, point.X));
			float y = Math.Max(offset, Math.Min(size.Height - offset, point.Y));
			return new PointF(x, y);
		}
	}
}
