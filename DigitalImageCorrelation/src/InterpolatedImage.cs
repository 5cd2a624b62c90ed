using System;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// Grey values and gradients of an image at sub-pixel positions, with the interpolation the
	/// correlation options name: bilinear, Keys bicubic, Lanczos (three lobes) or cubic B-spline
	/// (on prefiltered coefficients). Positions outside the image take the nearest edge pixel.
	/// </summary>
	internal class InterpolatedImage
	{
		readonly int m_width;
		readonly int m_height;
		readonly float[] m_coefficients;
		readonly CorrelationInterpolation m_interpolation;
		readonly int m_support;
		readonly int m_before;

		public InterpolatedImage(byte[] data, int width, int height, CorrelationInterpolation interpolation)
		{
			m_width = width;
			m_height = height;
			m_interpolation = interpolation;
			m_coefficients = new float[width * height];
			for (int i = 0; i < m_coefficients.Length; i++) m_coefficients[i] = data[i];

			switch (interpolation)
			{
				case CorrelationInterpolation.Linear:
					m_support = 2; m_before = 0;
					break;
				case CorrelationInterpolation.Lanczos:
					m_support = 6; m_before = 2;
					break;
				case CorrelationInterpolation.BSpline:
					m_support = 4; m_before = 1;
					PrefilterBSpline(m_coefficients, width, height);
					break;
				default:
					m_support = 4; m_before = 1;
					m_interpolation = CorrelationInterpolation.Cubic;
					break;
			}
		}

		public int Width { get { return m_width; } }

		public int Height { get { return m_height; } }

		/// <summary>
		/// The grey value at (x, y) and its derivatives along x and y.
		/// </summary>
		public unsafe double Sample(double x, double y, out double gradientX, out double gradientY)
		{
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			double tx = x - x0, ty = y - y0;
			double* wx = stackalloc double[m_support];
			double* dwx = stackalloc double[m_support];
			double* wy = stackalloc double[m_support];
			double* dwy = stackalloc double[m_support];
			Weights(tx, wx, dwx);
			Weights(ty, wy, dwy);

			double value = 0, gx = 0, gy = 0;
			for (int j = 0; j < m_support; j++)
			{
				int row = Clamp(y0 - m_before + j, m_height) * m_width;
				double rowValue = 0, rowDerivative = 0;
				for (int i = 0; i < m_support; i++)
				{
					double c = m_coefficients[row + Clamp(x0 - m_before + i, m_width)];
					rowValue += c * wx[i];
					rowDerivative += c * dwx[i];
				}
				value += rowValue * wy[j];
				gx += rowDerivative * wy[j];
				gy += rowValue * dwy[j];
			}
			gradientX = gx;
			gradientY = gy;
			return value;
		}

		/// <summary>
		/// The stored value of a pixel (the grey value itself, except for B-spline coefficients);
		/// pixels outside take the nearest edge pixel.
		/// </summary>
		public double Pixel(int x, int y)
		{
			return m_coefficients[Clamp(y, m_height) * m_width + Clamp(x, m_width)];
		}

		public double Sample(double x, double y)
		{
			double gx, gy;
			return Sample(x, y, out gx, out gy);
		}

		static int Clamp(int index, int size)
		{
			return index < 0 ? 0 : (index >= size ? size - 1 : index);
		}

		/// <summary>
		/// Kernel weights (and their derivatives) of the samples at floor - before ... for the
		/// fractional offset t.
		/// </summary>
		unsafe void Weights(double t, double* w, double* dw)
		{
			switch (m_interpolation)
			{
				case CorrelationInterpolation.Linear:
					w[0] = 1 - t; w[1] = t;
					dw[0] = -1; dw[1] = 1;
					break;
				case CorrelationInterpolation.BSpline:
				{
					double s = 1 - t;
					w[0] = s * s * s / 6;
					w[1] = (3 * t * t * t - 6 * t * t + 4) / 6;
					w[2] = (-3 * t * t * t + 3 * t * t + 3 * t + 1) / 6;
					w[3] = t * t * t / 6;
					dw[0] = -s * s / 2;
					dw[1] = (3 * t * t - 4 * t) / 2;
					dw[2] = (-3 * t * t + 2 * t + 1) / 2;
					dw[3] = t * t / 2;
					break;
				}
				case CorrelationInterpolation.Lanczos:
					for (int i = 0; i < m_support; i++)
					{
						double d = t - (i - m_before);
						double derivative;
						w[i] = Lanczos(d, out derivative);
						dw[i] = derivative;
					}
					break;
				default:
					for (int i = 0; i < m_support; i++)
					{
						double d = t - (i - m_before);
						double derivative;
						w[i] = Keys(d, out derivative);
						dw[i] = derivative;
					}
					break;
			}
		}

		/// <summary>
		/// Keys' cubic kernel (a = -0.5) at distance d, and its derivative with respect to d.
		/// </summary>
		static double Keys(double d, out double derivative)
		{
			const double a = -0.5;
			double sign = d < 0 ? -1 : 1;
			double x = Math.Abs(d);
			if (x < 1)
			{
				derivative = sign * (3 * (a + 2) * x * x - 2 * (a + 3) * x);
				return (a + 2) * x * x * x - (a + 3) * x * x + 1;
			}
			if (x < 2)
			{
				derivative = sign * (3 * a * x * x - 10 * a * x + 8 * a);
				return a * x * x * x - 5 * a * x * x + 8 * a * x - 4 * a;
			}
			derivative = 0;
			return 0;
		}

		/// <summary>
		/// Lanczos kernel with three lobes at distance d, and its derivative with respect to d.
		/// </summary>
		static double Lanczos(double d, out double derivative)
		{
			const double lobes = 3;
			if (Math.Abs(d) < 1e-9)
			{
				derivative = 0;
				return 1;
			}
			if (Math.Abs(d) >= lobes)
			{
				derivative = 0;
				return 0;
			}
			double px = Math.PI * d, pxa = px / lobes;
			double s1 = Math.Sin(px), s2 = Math.Sin(pxa);
			double value = s1 * s2 / (px * pxa);
			derivative = Math.PI * (Math.Cos(px) * s2 + s1 * Math.Cos(pxa) / lobes) / (px * pxa) - 2 * value / d;
			return value;
		}

		/// <summary>
		/// Turns grey values into cubic B-spline coefficients (recursive filter, pole sqrt(3) - 2,
		/// mirrored edges), so that the B-spline through them passes through the pixels.
		/// </summary>
		static void PrefilterBSpline(float[] image, int width, int height)
		{
			var line = new double[Math.Max(width, height)];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++) line[x] = image[y * width + x];
				FilterLine(line, width);
				for (int x = 0; x < width; x++) image[y * width + x] = (float)line[x];
			}
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++) line[y] = image[y * width + x];
				FilterLine(line, height);
				for (int y = 0; y < height; y++) image[y * width + x] = (float)line[y];
			}
		}

		static void FilterLine(double[] c, int n)
		{
			if (n < 2) return;
			double z = Math.Sqrt(3) - 2;
			const double gain = 6;
			for (int i = 0; i < n; i++) c[i] *= gain;

			// Causal start: the sum over the mirrored past, cut where z^k is negligible.
			int horizon = Math.Min(n, 30);
			double sum = c[0], zk = z;
			for (int k = 1; k < horizon; k++)
			{
				sum += zk * c[k];
				zk *= z;
			}
			c[0] = sum;
			for (int i = 1; i < n; i++) c[i] += z * c[i - 1];

			c[n - 1] = z / (z * z - 1) * (c[n - 1] + z * c[n - 2]);
			for (int i = n - 2; i >= 0; i--) c[i] = z * (c[i + 1] - c[i]);
		}
	}
}
