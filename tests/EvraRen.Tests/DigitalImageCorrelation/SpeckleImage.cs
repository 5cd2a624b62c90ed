/*
 * Builds a grey test image by scattering random Gaussian dots over a padded pattern plane and
 * binning them into 8-px cells. Each pixel is then mapped to pattern coordinates and shaded from
 * the dots in its cell and the eight cells around it.
 */
using System;
using System.Collections.Generic;
using DigitalImageCorrelation;

namespace EvraRen.Tests.DigitalImageCorrelation
{
	/// <summary>
	/// Random speckle patterns for the correlation tests: Gaussian dots of random brightness, drawn
	/// through a mapping from image pixels back to pattern coordinates, so a moved or stretched
	/// pattern is exact to sub-pixel precision.
	/// </summary>
	internal static class SpeckleImage
	{
		public static DicImage Create(int width, int height, int seed, Func<double, double, Tuple<double, double>> pixelToPattern)
		{
			var random = new Random(seed);
			const int cell = 8;
			const double radius = 2.0;
			// The cells cover the image plus a two-cell margin on each side, so dots just outside
			// the image still light the edge pixels; x falls in cell floor((x + 16) / 8).
			int columns = (width + 4 * cell) / cell + 1, rows = (height + 4 * cell) / cell + 1;
			var dots = new List<double[]>[columns * rows];
			for (int i = 0; i < dots.Length; i++) dots[i] = new List<double[]>();
			// About one dot per 12 square pixels of the padded area; for example, a 64×48 image
			// gives 96·80/12 = 640 dots.
			int count = (width + 4 * cell) * (height + 4 * cell) / 12;
			for (int i = 0; i < count; i++)
			{
				double x = random.NextDouble() * (width + 4 * cell) - 2 * cell, y = random.NextDouble() * (height + 4 * cell) - 2 * cell;
				dots[(int)((y + 2 * cell) / cell) * columns + (int)((x + 2 * cell) / cell)].Add(new[] { x, y, 0.5 + random.NextDouble() / 2 });
			}

			var data = new byte[width * height];
			for (int py = 0; py < height; py++)
			{
				for (int px = 0; px < width; px++)
				{
					var p = pixelToPattern(px, py);
					int cx = (int)Math.Floor((p.Item1 + 2 * cell) / cell), cy = (int)Math.Floor((p.Item2 + 2 * cell) / cell);
					double sum = 0;
					// Searching only the neighbouring cells is enough: a dot a full cell (8 px)
					// away adds a factor of exp(-16).
					for (int j = cy - 1; j <= cy + 1; j++)
						for (int i = cx - 1; i <= cx + 1; i++)
						{
							if (i < 0 || j < 0 || i >= columns || j >= rows) continue;
							foreach (var dot in dots[j * columns + i])
							{
								double dx = p.Item1 - dot[0], dy = p.Item2 - dot[1];
								sum += dot[2] * Math.Exp(-(dx * dx + dy * dy) / (radius * radius));
							}
						}
					// Background 30 plus 180 per unit of summed dot weight, clamped to 0–255.
					data[py * width + px] = (byte)Math.Max(0, Math.Min(255, 30 + 180 * sum));
				}
			}
			return new DicImage(width, height, data);
		}
	}
}
