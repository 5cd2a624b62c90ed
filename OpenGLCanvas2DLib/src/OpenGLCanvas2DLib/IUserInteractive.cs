using System;
using System.Drawing;
using System.Windows.Forms;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// What a 2D overlay sees of its canvas: the locks that decide who owns a drag or a
	/// selection, the view settings, the drawing service and the RC thread.
	/// </summary>
	public interface IUserInteractive
	{
		object MovementLock { get; set; }

		object SelectionLock { get; set; }

		Size CanvasSize { get; }

		void RefreshWindow();

		GLRenderingSettings RenderingSettings { get; }

		void RunOnRCThread(Action action);

		void SetCursor(Cursor cursor, bool performDirectionCorrection);

		float VectorMultiplier { get; }

		RectangleF BoundingRectangle { get; }

		GLRenderingService2D RenderingService { get; }
	}
}
