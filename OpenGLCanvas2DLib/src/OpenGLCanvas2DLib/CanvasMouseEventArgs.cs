using System;
using System.Drawing;
using System.Windows.Forms;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// A mouse event in canvas coordinates: image coordinates for the canvas and scene overlays,
	/// window pixels for screen overlays.
	/// </summary>
	public class CanvasMouseEventArgs : EventArgs
	{
		private readonly MouseButtons m_button;
		private readonly float m_x;
		private readonly float m_y;

		public CanvasMouseEventArgs(MouseEventArgs e, PointF imagePoint)
			: this(e.Button, imagePoint.X, imagePoint.Y)
		{
		}

		public CanvasMouseEventArgs(MouseButtons button, float x, float y)
		{
			m_button = button;
			m_x = x;
			m_y = y;
		}

		public MouseButtons Button
		{
			get { return m_button; }
		}

		public float X
		{
			get { return m_x; }
		}

		public float Y
		{
			get { return m_y; }
		}

		public PointF Location
		{
			get { return new PointF(m_x, m_y); }
		}
	}
}
