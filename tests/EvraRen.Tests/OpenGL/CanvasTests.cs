using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;
using OpenGLCanvas3DLib;
using OpenGLCanvas3DProps.Components;
using OpenGLCanvas3DProps.Overlays;
using OpenGLCanvasBase;

namespace EvraRen.Tests.OpenGL
{
	/// <summary>
	/// The 2D and 3D canvases drawing into a real GL context: they need an X display (run the
	/// tests under xvfb-run) and are ignored without one.
	/// </summary>
	[TestFixture]
	[Apartment(ApartmentState.STA)]
	public class CanvasTests
	{
		private Form _form;

		/// <summary>
		/// Exposes the protected OnMouseWheel so a test can send a wheel event at a given point.
		/// </summary>
		private class WheelCanvas : OpenGLCanvas2D
		{
			public void Wheel(int x, int y, int delta)
			{
				OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, x, y, delta));
			}
		}

		[SetUp]
		public void RequireDisplay()
		{
			// GL contexts need an X display, so without DISPLAY the test is ignored rather than
			// failed.
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
				Assert.Ignore("No X display: run the tests under xvfb-run.");
		}

		[TearDown]
		public void CloseForm()
		{
			if (_form != null)
				_form.Dispose();
			_form = null;
		}

		private void Show(GLCanvasBase canvas)
		{
			_form = new Form { ClientSize = new Size(400, 300), FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
			canvas.Dock = DockStyle.Fill;
			_form.Controls.Add(canvas);
			_form.Show();
			// Lets the shown form process its pending messages before the GL context is set up.
			Application.DoEvents();
			canvas.InitGL(false);
		}

		private static ImageOverlay ShowImage(OpenGLCanvas2D canvas, int width, int height)
		{
			var image = new ImageOverlay(canvas, true);
			using (var texture = GLResourceManager.Instance.CreateOrUpdateTexture(null, null, new byte[width * height], 0, width, height, false))
				image.ImageTexture = texture;
			canvas.RegisterOverlay(image);
			canvas.FitToWindow();
			return image;
		}

		private static void AssertNear(PointF expected, PointF actual, float tolerance)
		{
			Assert.AreEqual(expected.X, actual.X, tolerance, "X");
			Assert.AreEqual(expected.Y, actual.Y, tolerance, "Y");
		}

		[Test]
		public void ZoomKeepsTheImagePointUnderTheCursorAndScreenImageConversionsAgree()
		{
			var canvas = new WheelCanvas();
			Show(canvas);
			ShowImage(canvas, 200, 100);
			float fitted = canvas.RenderingSettings.ZoomFactor;
			// Fitted: the image centre (texel centres 0..199, 0..99) is at the window centre.
			AssertNear(new PointF(99.5f, 49.5f), canvas.ConvertScreenToImagePoint(200, 150), 0.01f);

			PointF underCursor = canvas.ConvertScreenToImagePoint(120, 90);
			canvas.Wheel(120, 90, 240);
			// A wheel delta of 240 scales the zoom factor by 0.6.
			Assert.AreEqual(fitted * 0.6f, canvas.RenderingSettings.ZoomFactor, 1e-4f);
			AssertNear(underCursor, canvas.ConvertScreenToImagePoint(120, 90), 0.01f);

			foreach (bool flip in new[] { false, true })
			{
				canvas.FlipHorizontally = flip;
				Point screen = canvas.ConvertImageToScreenPoint(60, 30);
				// The screen point is rounded to whole pixels, so the round trip may be off by up
				// to ZoomFactor image units.
				AssertNear(new PointF(60f, 30f), canvas.ConvertScreenToImagePoint(screen.X, screen.Y), canvas.RenderingSettings.ZoomFactor);
			}
			// A horizontal flip mirrors the window about its centre.
			canvas.FlipHorizontally = false;
			int unflipped = canvas.ConvertImageToScreenPoint(60, 30).X;
			canvas.FlipHorizontally = true;
			// Mirrored about the centre of the 400-pixel width, within 1 pixel for rounding.
			Assert.AreEqual(400 - unflipped, canvas.ConvertImageToScreenPoint(60, 30).X, 1);
		}

		[Test]
		public void ConcavePolygonOverlayIsFilledInsideItsOutlineOnly()
		{
			// A blue background tells the area outside the image apart from the black image.
			var canvas = new OpenGLCanvas2D { BackgroundColor = Color.Blue };
			Show(canvas);
			ShowImage(canvas, 200, 100);
			var areas = new MonoAreaOverlay(canvas, true);
			var polygon = new ColoredPolygon(Color.Red, 1f) { HideNodes = true };
			// A U shape: its notch lies inside the polygon's bounding box but outside the polygon.
			foreach (var p in new[] { new PointF(20, 20), new PointF(180, 20), new PointF(180, 80), new PointF(120, 80), new PointF(120, 40), new PointF(80, 40), new PointF(80, 80), new PointF(20, 80) })
				polygon.Nodes.Add(new NodeMarker(p) { IsValid = true });
			areas.ColoredPolygons.Add(polygon);
			canvas.RegisterOverlay(areas);

			using (Bitmap shot = canvas.GetDisplayedImage(false))
			{
				Func<int, int, Color> pixelAt = (x, y) =>
				{
					Point s = canvas.ConvertImageToScreenPoint(x, y);
					return shot.GetPixel(s.X, s.Y);
				};
				// (50, 60) is in the left arm of the U; (100, 65) is in the notch between x 80 and
				// 120, below y 40.
				Color inside = pixelAt(50, 60);
				Assert.That(inside.R > 200 && inside.G < 50 && inside.B < 50, "inside the polygon: " + inside);
				Color notch = pixelAt(100, 65);
				Assert.That(notch.R < 50 && notch.G < 50 && notch.B < 50, "in the notch (black image): " + notch);
				// Screen (2, 2) lies in the band the fitted 2:1 image leaves above it in the 4:3
				// window.
				Color outsideImage = shot.GetPixel(2, 2);
				Assert.That(outsideImage.B > 200 && outsideImage.R < 50, "background: " + outsideImage);
			}
		}

		[Test]
		public void ValuedMeshIsColouredThroughTheColourScale()
		{
			var canvas = new OpenGLCanvas3D { BackgroundColor = Color.Black };
			Show(canvas);
			// 12 entries: the out-of-range colour at each end and ten levels; level 3 is green.
			var colours = new uint[12];
			for (int i = 0; i < colours.Length; i++)
				colours[i] = (uint)(i == 3 ? Color.Lime : Color.FromArgb(255, 20 * i, 0, 255 - 20 * i)).ToArgb();
			var bytes = new byte[colours.Length * 4];
			// The uint colours are copied into bytes in machine byte order.
			Buffer.BlockCopy(colours, 0, bytes, 0, bytes.Length);
			using (var scale = GLResourceManager.Instance.CreateOrUpdateTexture(null, null, bytes, colours.Length, true, true))
			{
				var overlay = new ComponentsOverlay(canvas, true) { ColorScaleTexture = scale };
				var mesh = new InnerPolygon { Appearance = InnerPolygonAppearanceType.ValueMappedPolygon, MinValue = 0f, MaxValue = 1f };
				// A flat square of two triangles facing the camera, every node valued 0.25 (level 3).
				foreach (var p in new[] { new PointF3D(0, 0, 0), new PointF3D(1, 0, 0), new PointF3D(1, 1, 0), new PointF3D(0, 1, 0) })
					mesh.Nodes.Add(new NodeComponent(p, 0.25f));
				mesh.SetIndices(new uint[] { 0, 1, 2, 0, 2, 3 });
				overlay.InnerPolys.Add(mesh);
				canvas.RegisterOverlay(overlay);

				using (Bitmap shot = canvas.GetDisplayedImage(false))
				{
					// The centre of the 400x300 window.
					Color centre = shot.GetPixel(200, 150);
					Assert.That(centre.G > 200 && centre.R < 50 && centre.B < 50, "mesh centre: " + centre);
					Color corner = shot.GetPixel(2, 2);
					Assert.That(corner.R < 30 && corner.G < 30 && corner.B < 30, "background: " + corner);
				}
			}
		}
	}
}
