using System;
using System.Drawing;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// The conversions between window pixels and image coordinates and the zoom and offset
	/// handling of OpenGLCanvas2D (the other half of the class).
	/// </summary>
	public partial class OpenGLCanvas2D
	{
		/// <summary>
		/// The image point under the window pixel: the inverse of ImageToScreenCoords.
		/// </summary>
		public PointF ConvertScreenToImagePoint(int x, int y)
		{
			GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
			float winX = renderingSettings.FlipHorizontally ? Width - x : x;
			float winY = renderingSettings.FlipVertically ? Height - y : y;
			var viewPoint = new PointF(
				(float)(((double)winX - Width * 0.5) * renderingSettings.ZoomFactor + renderingSettings.ViewOffset.X),
				(float)(((double)winY - Height * 0.5) * renderingSettings.ZoomFactor + renderingSettings.ViewOffset.Y));
			return NativeWindow.UnwarpCoords(viewPoint);
		}

		/// <summary>
		/// The window pixel (rounded) that shows the image point.
		/// </summary>
		public unsafe Point ConvertImageToScreenPoint(int x, int y)
		{
			int winX;
			int winY;
			ImageToScreenCoords(x, y, &winX, &winY);
			return new Point(winX, winY);
		}

		/// <summary>
		/// Sets the zoom factor and moves the view so that the image point under the window pixel
		/// stays under it.
		/// </summary>
		protected void ZoomOnScreenCoords(int x, int y, float zoom)
		{
			GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
			double winX = renderingSettings.FlipHorizontally ? Width - x : x;
			double winY = renderingSettings.FlipVertically ? Height - y : y;
			double dx = winX - Width * 0.5;
			double dy = winY - Height * 0.5;
			renderingSettings.ViewOffset.X = (float)(renderingSettings.ViewOffset.X + dx * (renderingSettings.ZoomFactor - zoom));
			renderingSettings.ViewOffset.Y = (float)(renderingSettings.ViewOffset.Y + dy * (renderingSettings.ZoomFactor - zoom));
			renderingSettings.ZoomFactor = zoom;
			NativeWindow.RenderingSettings = renderingSettings;
		}

		/// <summary>
		/// Keeps the view over the scene: along an axis where the scene is narrower than the
		/// window the view is centred on it, elsewhere the window may not leave it.
		/// </summary>
		protected void CorrectViewOffset()
		{
			RectangleF bounds = NativeWindow.BoundingRectangle;
			GLRenderingSettings renderingSettings = NativeWindow.RenderingSettings;
			if (bounds.Width <= 0f || bounds.Height <= 0f || renderingSettings.ZoomFactor <= 0f)
			{
				return;
			}
			// The view axes run along the image's height when the view is turned.
			float sceneWidth = renderingSettings.IsRotated ? bounds.Height : bounds.Width;
			float sceneHeight = renderingSettings.IsRotated ? bounds.Width : bounds.Height;
			float maxX = Math.Max(0f, (sceneWidth - Width * renderingSettings.ZoomFactor) * 0.5f);
			float maxY = Math.Max(0f, (sceneHeight - Height * renderingSettings.ZoomFactor) * 0.5f);
			renderingSettings.ViewOffset.X = Math.Max(-maxX, Math.Min(maxX, renderingSettings.ViewOffset.X));
			renderingSettings.ViewOffset.Y = Math.Max(-maxY, Math.Min(maxY, renderingSettings.ViewOffset.Y));
			NativeWindow.RenderingSettings = renderingSettings;
		}
	}
}
