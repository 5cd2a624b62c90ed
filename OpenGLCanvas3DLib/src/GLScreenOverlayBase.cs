using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// An overlay drawn in window pixels (y down, z 0) over the scene, such as a HUD. After the
    /// canvas's RegisterEvents it gets the canvas's mouse input in window pixels.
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
        protected Point ClampPointCoordsToWindow(Point point, int offset)
        {
            Size size = UserInteractive.CanvasSize;
            int x = Math.Max(offset, Math.Min(size.Width - offset, point.X));
            int y = Math.Max(offset, Math.Min(size.Height - offset, point.Y));
            return new Point(x, y);
        }

        protected virtual void OnMouseDown(object sender, MouseEventArgs e)
        {
        }

        protected virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
        }

        protected virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
        }

        protected virtual void OnMouseClick(object sender, MouseEventArgs e)
        {
        }

        internal void HandleMouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(sender, e);
        }

        internal void HandleMouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(sender, e);
        }

        internal void HandleMouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(sender, e);
        }

        internal void HandleMouseClick(object sender, MouseEventArgs e)
        {
            OnMouseClick(sender, e);
        }
    }
}
