using System;
using System.Linq;
using NUnit.Framework;
using PatternFinding;
using PatternFinding.Interop;
using Qualato.Geometry;
using ZXing;
using ZXing.QrCode;

namespace EvraRen.Tests.PatternFinding
{
	[TestFixture]
	public class PatternFindingTests
	{
		/// <summary>
		/// The matrix takes height before width, and its data holds width * height values in one
		/// flat array.
		/// </summary>
		private static Matrix<byte> Image(int width, int height, byte background)
		{
			return new Matrix<byte>(height, width, Enumerable.Repeat(background, width * height).ToArray(), false);
		}

		/// <summary>
		/// Paints the pixels whose centres the shape holds.
		/// </summary>
		private static void Paint(Matrix<byte> image, byte value, Func<double, double, bool> shape)
		{
			// Each pixel is tested at its integer coordinates, so a shape centred at .5 covers a
			// symmetric set of pixels.
			for (int y = 0; y < image.Height; ++y)
				for (int x = 0; x < image.Width; ++x)
					if (shape(x, y)) image.Set(y, x, value);
		}

		private static void Disc(Matrix<byte> image, double cx, double cy, double r, byte value)
		{
			Paint(image, value, (x, y) => (x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r);
		}

		private static void Plus(Matrix<byte> image, double cx, double cy, double arm, double halfWidth, byte value)
		{
			Paint(image, value, (x, y) => (Math.Abs(x - cx) <= halfWidth && Math.Abs(y - cy) <= arm)
				|| (Math.Abs(y - cy) <= halfWidth && Math.Abs(x - cx) <= arm));
		}

		private static void AssertPoints(Point2<float>[] found, params double[] xy)
		{
			// The counts must match first, so no found point is left unaccounted for; each
			// expected point must then lie within 0.3 px of some found one on both axes.
			Assert.AreEqual(xy.Length / 2, found.Length, string.Join(" ", found));
			for (int i = 0; i < xy.Length; i += 2)
			{
				Assert.IsTrue(found.Any(p => Math.Abs(p.X - xy[i]) < 0.3 && Math.Abs(p.Y - xy[i + 1]) < 0.3),
					"({0}, {1}) not in {2}", xy[i], xy[i + 1], string.Join(" ", found));
			}
		}

		[Test]
		public void CirclesAndCrossesAreFoundWhereDrawn()
		{
			var image = Image(200, 120, 230);
			Disc(image, 40.3, 30.7, 8, 20);
			Disc(image, 150, 90, 5, 20);
			Plus(image, 100.5, 40.5, 12, 2, 20);
			Plus(image, 60, 90, 15, 1.5, 20);
			// A square is neither.
			Paint(image, 20, (x, y) => Math.Abs(x - 100) <= 6 && Math.Abs(y - 95) <= 6);

			using (var circles = new CircleMarkerFinder())
			{
				AssertPoints(circles.Find(image), 40.3, 30.7, 150, 90);
			}
			AssertPoints(new CrossFinder().Find(image), 100.5, 40.5, 60, 90);
		}

		[Test]
		public void DisposedCircleFinderRefusesToFind()
		{
			var finder = new CircleMarkerFinder();
			finder.Dispose();
			// A second Dispose must not throw.
			finder.Dispose();
			Assert.Throws<ObjectDisposedException>(() => finder.Find(Image(10, 10, 0)));
		}

		[TestCase("T7 9 10", 30.0, false, 0)]
		[TestCase("37", -60.0, true, 37)]
		public void QrCodeIsReadWithTextAndRotation(string text, double degrees, bool isCustom, int intData)
		{
			var code = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 0, 0);
			const int module = 6;
			var image = Image(320, 320, 255);
			double angle = degrees * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
			Paint(image, 0, (x, y) =>
			{
				// The image pixel turned back into the code's frame, centred on the image.
				double u = x - 160, v = y - 140;
				// A pixel is turned back by the code's angle and scaled into 6-px modules, with
				// the code's middle at (160, 140). For example, pixel (160, 140) lands on module
				// (Width / 2, Height / 2).
				int col = (int)Math.Floor((u * cos + v * sin) / module + code.Width / 2.0);
				int row = (int)Math.Floor((-u * sin + v * cos) / module + code.Height / 2.0);
				return col >= 0 && row >= 0 && col < code.Width && row < code.Height && code[col, row];
			});

			var codes = new QrReader().Read(image);

			Assert.AreEqual(1, codes.Length);
			Assert.AreEqual(text, codes[0].StringData);
			Assert.AreEqual(degrees, codes[0].RotationInDegrees, 2);
			// The code was drawn centred at (160, 140), so the reported location must be that
			// point.
			Assert.AreEqual(160, codes[0].Location.X, 3);
			Assert.AreEqual(140, codes[0].Location.Y, 3);
			Assert.AreEqual(isCustom, codes[0].IsCustom);
			Assert.AreEqual(intData, codes[0].IntData);
		}

		[Test]
		public void EdgeAcrossTheWalkIsFoundAtItsPlace()
		{
			// Dark left of column 50, bright from it on: the edge lies at 49.5.
			var image = Image(100, 60, 200);
			Paint(image, 40, (x, y) => x < 50);
			var detector = new SimpleEdgeDetector();
			var options = new SimpleEdgeDetectorOptions
			{
				Direction = Orientation.X,
				Center = new Point2<float>(0.2f, 0.5f),
				AfterCenterCount = 1,
				BeforeCenterCount = 0
			};

			var edges = detector.Detect(image, options);
			Assert.AreEqual(1, edges.Length);
			Assert.AreEqual(49.5, edges[0].X, 0.1);
			Assert.AreEqual(0.5 * 59, edges[0].Y, 1e-4);

			// Looked for before the centre, or not far enough, it is not found.
			options.AfterCenterCount = 0;
			// The walk then only goes towards x = 0, away from the edge.
			options.BeforeCenterCount = 1;
			Assert.IsFalse(detector.Detect(image, options).Any());
			options.AfterCenterCount = 1;
			// The edge is about 30 px from the centre, so a 20 px reach misses it and a 40 px
			// reach finds it.
			options.MaxDistanceFromCenter = 20;
			Assert.IsFalse(detector.Detect(image, options).Any());
			options.MaxDistanceFromCenter = 40;
			Assert.AreEqual(1, detector.Detect(image, options).Length);
		}

		[Test]
		public void LineDetectorReportsTheLinesNearestTheCentreWithinTheLengths()
		{
			// Vertical dark lines at x = 20, 60 and 90 (40 px long) and a short one at 70.
			var image = Image(120, 80, 220);
			// Each long line covers rows 20 to 59, so its midpoint is at y = 39.5.
			Paint(image, 30, (x, y) => (x == 20 || x == 60 || x == 90) && y >= 20 && y < 60);
			Paint(image, 30, (x, y) => x == 70 && y >= 35 && y < 45);
			var options = new LineDetectorOptions
			{
				Orientation = Orientation.X,
				Center = new Point2<float>(0.5f, 0.5f),
				Count = 2,
				MinLineLength = 20,
				MaxLineLength = 100
			};

			// The centre is x = 59.5. The short line at 70 is under MinLineLength, and of the
			// rest, 60 and 90 are nearer than 20.
			AssertPoints(new LineDetector().Detect(image, options), 60, 39.5, 90, 39.5);
		}

		[Test]
		public void ImageWithoutMarkerReturnsNoPoints()
		{
			// The fixed seed keeps the noise the same on every run. Values of 100 to 115 leave no
			// contrast for any finder to take as a marker.
			var random = new Random(7);
			var image = Image(160, 120, 0);
			for (int i = 0; i < image.Data.Length; ++i) image.Data[i] = (byte)random.Next(100, 116);

			using (var circles = new CircleMarkerFinder())
			{
				Assert.IsEmpty(circles.Find(image));
			}
			Assert.IsEmpty(new CrossFinder().Find(image));
			Assert.IsEmpty(new DotsFinder().Find(image));
			Assert.IsEmpty(new MarkedLineFinder().Find(image));
			// The line detector reports nothing found as null, not as an empty array.
			Assert.IsNull(new LineDetector().Detect(image, new LineDetectorOptions()));
			Assert.IsEmpty(new SimpleEdgeDetector().Detect(image, new SimpleEdgeDetectorOptions()));
			Assert.IsEmpty(new QrReader().Read(image));
		}
	}
}
