/*
 * Converts between a 0–1 color-scale fraction and a value on a decibel scale relative to the
 * maximum, and maps a value back to a color index; non-positive bounds become small positive ones
 * so the logarithm stays defined.
 */
using System;

namespace EvraRen.UI.Charts.Common
{
	class DecibelColorScaleTransformator : IColorScaleTransformator
	{
		#region IColorScaleTransformator

		public double Transform(double minimum, double maximum, double fraction)
		{
			if (fraction < 0 || fraction > 1)
			{
				throw new ArgumentException("fraction must be in the range 0 - 1");
			}
			if (minimum > maximum)
			{
				throw new ArgumentException("maximum must be greater than minimum");
			}

			if (minimum <= 0)
			{
				minimum = 1e-6;
			}
			if (maximum <= 0)
			{
				maximum = 1e-5;
			}

			double temp = fraction * (maximum - minimum) + minimum;
			// Interpolates linearly, then expresses the result in decibels against maximum:
			// minimum 1, maximum 100 and fraction 0 give 10·log10(0.01) = -20.
			return 10 * Math.Log10(temp / maximum);
		}

		public int InverseTransform(double value, double minimum, double maximum, int colorCount)
		{
			if (value < minimum || value > maximum)
			{
				throw new ArgumentException("Value is not in min-max range.");
			}
			if (minimum > maximum)
			{
				throw new ArgumentException("maximum must be greater than minimum");
			}
			if (colorCount <= 0)
			{
				throw new ArgumentException("colorCount must be greater than 0.");
			}

			if (double.IsNaN(value))
			{
				return -1;
			}

			if (minimum <= 0)
			{
				minimum = 1e-6;
			}
			if (maximum <= 0)
			{
				maximum = 1e-5;
			}

			double valueInDecibel = 10 * Math.Log10(value / maximum);
			double normMinimum = 10 * Math.Log10(minimum / maximum);
			const double normMaximum = 0;

			// Rescales from [normMinimum, 0] to a color index clamped to 0..colorCount-1: minimum
			// 1, maximum 100, value 10 and 10 colors give (-10 + 20) / 20 · 10 = 5.
			return Math.Max(Math.Min((int)(((valueInDecibel - normMinimum)/(normMaximum - normMinimum))*colorCount), colorCount - 1), 0);
		}
		#endregion
	}
}
