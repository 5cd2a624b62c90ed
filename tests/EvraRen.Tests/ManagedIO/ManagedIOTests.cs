using System;
using System.Drawing;
using System.IO;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.ManagedIO
{
	[TestFixture]
	public class ManagedIOTests
	{
		/// <summary>
		/// The 4x2 test image, row by row. Both the 8-bit and the 16-bit file must load to these
		/// same 8-bit values.
		/// </summary>
		private static readonly byte[] Pixels = { 0, 64, 128, 255, 10, 100, 200, 250 };

		private static string DataFile(string name)
		{
			return Path.Combine(TestContext.CurrentContext.TestDirectory, "ManagedIO", "Data", name);
		}

		[TestCase("gray8.png")]
		[TestCase("gray16.png")]
		public void GreyImageLoadsAsEightBitFrame(string name)
		{
			// Passed by ref at length 0; the loader must hand back an array that holds the 8
			// pixels.
			byte[] buffer = new byte[0];
			int width, height;
			GrayScaleImageLoader.ImageFromFile(DataFile(name), ref buffer, out width, out height);
			Assert.AreEqual(4, width);
			Assert.AreEqual(2, height);
			CollectionAssert.AreEqual(Pixels, buffer);

			var aoi = new byte[4];
			// Columns 1 and 2 of both rows: 64, 128 from the first row and 100, 200 from the
			// second.
			GrayScaleImageLoader.ImageFromFile(DataFile(name), new Rectangle(1, 0, 2, 2), aoi);
			CollectionAssert.AreEqual(new byte[] { 64, 128, 100, 200 }, aoi);
		}

		[Test]
		public void FileThatIsNoImageThrowsArgumentException()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "no image");
				byte[] buffer = null;
				int width, height;
				Assert.Throws<ArgumentException>(() => GrayScaleImageLoader.ImageFromFile(file, ref buffer, out width, out height));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Test]
		public void WrittenVideoReadsBackFrameByFrame()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".avi");
			var levels = new[] { 30, 90, 150, 210 };
			try
			{
				// Frames are written with the xvid codec.
				int fourCC = SimpleVideoWriter.FourCC((sbyte)'x', (sbyte)'v', (sbyte)'i', (sbyte)'d');
				using (var writer = new SimpleVideoWriter(file, fourCC, 10.0, new Size(32, 24), true))
				{
					foreach (int level in levels)
					{
						using (Bitmap frame = DataToBitmapConverter.CreateGrayscaleBitmap(32, 24))
						{
							var data = new byte[32 * 24];
							for (int i = 0; i < data.Length; i++)
							{
								data[i] = (byte)level;
							}
							DataToBitmapConverter.CopyDataToBitmap(32, data, frame);
							writer.Write(frame);
						}
					}
				}

				using (var reader = new SimpleVideoReader(file))
				{
					Assert.AreEqual(levels.Length, reader.FrameCount);
					Assert.AreEqual(32, reader.Width);
					Assert.AreEqual(24, reader.Height);
					var gray = new byte[32 * 24];
					int index;
					DateTime timestamp;
					for (int f = 0; f < levels.Length; f++)
					{
						Assert.IsTrue(reader.GetNextFrame(gray, out index, out timestamp));
						Assert.AreEqual(f, index);
						// The centre pixel (row 12, column 16) may differ by up to 4 levels, since
						// the codec is lossy.
						Assert.AreEqual(levels[f], gray[32 * 12 + 16], 4);
					}
					// After the last frame the reader returns false.
					Assert.IsFalse(reader.GetNextFrame(gray, out index, out timestamp));
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
