using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Presenter.Base;
using EvraRen.Tests.PresenterBase;
using EvraRen.UI.Base.Panels;
using NUnit.Framework;
using OpenGLCanvas2DLib;

namespace EvraRen.Tests.UIBase
{
	/// <summary>
	/// The merged canvas panel of a stitched scene of two imported cameras, over the application's
	/// services: with no coordinate system the two frames lie side by side; the toolbar's flip and
	/// rotate buttons turn the view.
	/// </summary>
	[TestFixture]
	[Apartment(ApartmentState.STA)]
	public class MergedGLCanvasPanelTests
	{
		private const int Width = 64, Height = 48;

		/// <summary>Left camera: a ramp from dark (left) to bright (right).</summary>
		private static byte Ramp(int x, int y) { return (byte)(40 + 3 * x); }

		/// <summary>Right camera: dark and bright vertical stripes 8 pixels wide.</summary>
		private static byte Stripes(int x, int y) { return (byte)(x / 8 % 2 == 0 ? 30 : 220); }

		[Test]
		public void TheFramesOfBothCamerasAreShownSideBySideAndTheViewFlipsAndRotates()
		{
			using (var environment = new UiEnvironment())
			using (var window = new Form { ClientSize = new Size(660, 400), StartPosition = FormStartPosition.Manual, Location = Point.Empty })
			{
				var group = new SceneGroupConfig(SceneGroupConfigType.StitchedMono);
				group.AddImportedCamera(string.Join(Environment.NewLine, MakeImages(Path.Combine(environment.Domain.Folder, "left"), Ramp)));
				group.AddImportedCamera(string.Join(Environment.NewLine, MakeImages(Path.Combine(environment.Domain.Folder, "right"), Stripes)));
				environment.Services.ProjectManager.ImportFilesOrVideo(Path.Combine(environment.Domain.Folder, "stitched.dit"), new PresentationSettings(),
					UiEnvironment.ComputationSettings, new SceneSetup(new[] { group }), new FpsTimestampProvider(10), true, false);

				var panel = new MergedGLCanvasPanel { Dock = DockStyle.Fill, Link = new InlineLink(),
					Id = new WindowId(typeof(ICommonApplicationMainView), 0, 2, SceneGroupConfigType.StitchedMono, 0) };
				window.Controls.Add(panel);
				window.Show();
				PresenterLocator locator = environment.CreateLocator(panel);
				locator.SetRequiredView(panel);
				panel.Reinitialize(locator);
				locator.SetRequiredView(null);
				locator.InitializePresentersIfNotInitialized();
				environment.Project.ShownFramesManager.SeekToFrame(0, false);
				var canvas = Field<OpenGLCanvas2D>(panel, "_openGLCanvas");
				UiEnvironment.PumpUntil(() => panel.GetDisplayedImageSize.Width > 0);
				// The canvas's X window takes its size a moment after the form's layout.
				Settle(window, 1200);
				Field<ToolStripButton>(panel, "_fitToWindow").PerformClick();
				Settle(window, 300);
				Screenshot("merged.png");

				// Side by side: the ramp from 0 to 63, the stripes from 64 to 127.
				Bitmap shown = panel.AcquireDisplayedImage(false);
				Assert.Less(Shown(shown, canvas, 2, 24), 80);
				Assert.Greater(Shown(shown, canvas, 60, 24), 180);
				Assert.Less(Shown(shown, canvas, Width + 4, 24), 80);
				Assert.Greater(Shown(shown, canvas, Width + 12, 24), 180);
				Point leftEnd = canvas.ConvertImageToScreenPoint(0, 24), rightEnd = canvas.ConvertImageToScreenPoint(2 * Width - 1, 24);
				Assert.Less(leftEnd.X, rightEnd.X);

				// Flip: the view is the mirror image of what it was.
				ToolStripButton flip = Field<ToolStripButton>(panel, "_flipHorizontally");
				flip.PerformClick();
				Settle(window, 300);
				Assert.IsTrue(canvas.FlipHorizontally);
				Bitmap flipped = panel.AcquireDisplayedImage(false);
				Assert.Less(MeanDifference(flipped, shown, true), 8, "the mirror image");
				Assert.Greater(MeanDifference(flipped, shown, false), 20, "not the same image");
				Screenshot("merged-flipped.png");
				flip.PerformClick();
				Settle(window, 300);

				// Rotate: the scene's rows run down the view, the frames still drawn where they lie.
				Field<ToolStripButton>(panel, "_rotateLeft").PerformClick();
				Settle(window, 300);
				Screenshot("merged-rotated.png");
				Bitmap rotated = panel.AcquireDisplayedImage(false);
				leftEnd = canvas.ConvertImageToScreenPoint(0, 24);
				rightEnd = canvas.ConvertImageToScreenPoint(2 * Width - 1, 24);
				Assert.Greater(Math.Abs(leftEnd.Y - rightEnd.Y), 10 * Math.Abs(leftEnd.X - rightEnd.X) + 10, "the scene's row is vertical");
				Assert.Less(Shown(rotated, canvas, 2, 24), 80);
				Assert.Greater(Shown(rotated, canvas, 60, 24), 180);
				Assert.Greater(Shown(rotated, canvas, Width + 12, 24), 180);
			}
		}

		private static string[] MakeImages(string folder, Func<int, int, byte> pixel)
		{
			Directory.CreateDirectory(folder);
			var data = new byte[Width * Height];
			for (int y = 0; y < Height; y++)
				for (int x = 0; x < Width; x++)
					data[y * Width + x] = pixel(x, y);
			return Enumerable.Range(1, 2).Select(n =>
			{
				string path = Path.Combine(folder, n.ToString("000000") + ".png");
				global::ManagedIO.GrayScaleImageLoader.ImageToFile(path, Width, Height, data, Width);
				return path;
			}).ToArray();
		}

		/// <summary>The brightness shown where the scene's point (x, y) is drawn.</summary>
		private static int Shown(Bitmap shown, OpenGLCanvas2D canvas, int x, int y)
		{
			Point screen = canvas.ConvertImageToScreenPoint(x, y);
			Color color = shown.GetPixel(screen.X, screen.Y);
			return (color.R + color.G + color.B) / 3;
		}

		/// <summary>The mean grey difference of two views, the second one mirrored or not.</summary>
		private static double MeanDifference(Bitmap a, Bitmap b, bool mirrorB)
		{
			Assert.AreEqual(a.Size, b.Size);
			double sum = 0;
			for (int y = 0; y < a.Height; y += 2)
				for (int x = 0; x < a.Width; x += 2)
				{
					Color ca = a.GetPixel(x, y), cb = b.GetPixel(mirrorB ? a.Width - 1 - x : x, y);
					sum += Math.Abs((ca.R + ca.G + ca.B) - (cb.R + cb.G + cb.B)) / 3.0;
				}
			return sum / ((a.Height + 1) / 2 * ((a.Width + 1) / 2));
		}

		/// <summary>
		/// Pumps the messages for the time given, then once more after an answer of the X server
		/// (PointToScreen asks it): the window sizes Mono takes from the server's configure events
		/// are then those of every resize made before, however slow the server was.
		/// </summary>
		private static void Settle(Control window, int milliseconds)
		{
			var watch = Stopwatch.StartNew();
			while (watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
			window.PointToScreen(Point.Empty);
			Application.DoEvents();
		}

		/// <summary>With UIBASE_SCREENSHOTS set to a folder, the screen goes there under the name.</summary>
		private static void Screenshot(string name)
		{
			string folder = Environment.GetEnvironmentVariable("UIBASE_SCREENSHOTS");
			if (string.IsNullOrEmpty(folder)) return;
			using (Process import = Process.Start("import", "-window root \"" + Path.Combine(folder, name) + "\""))
				import.WaitForExit();
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}
	}
}
