/*
 * Maps between a 0–1 fraction and a value on a logarithmic scale, replacing non-positive bounds
 * with small positive ones before any logarithm is taken.
 */
using System;

namespace EvraRen.UI.Charts.Common
{
	class LogColorScaleTransformator : IColorScaleTransformator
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

			// Geometric interpolation: minimum 1, maximum 100 and fraction 0.5 give 100^0.5 ·
			// 1^0.5 = 10.
			return Math.Pow(maximum, fraction) * Math.Pow(minimum, 1 - fraction);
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

			if (minimum <= 0)
			{
				minimum = 1e-6;
			}
			if (maximum <= 0)
			{
				maximum = 1e-5;
			}

			if (value <= 0 || double.IsNaN(value))
			{
				return -1;
			}

			var lnValue = Math.Log(value);
			var lnMin = Math.Log(minimum);
			var lnMax = Math.Log(maximum);
			var step = 1d / colorCount;
			// key reduces to (lnMax - lnMin) / (lnValue - lnMin), so 1 / (key · step) is
			// colorCount times the value's log-scale position: minimum 1, maximum 100, value 10
			// and 10 colors give key 2 and index 5.
			var key = ((lnMax - lnValue) / (lnValue - lnMin)) + 1;

			return Math.Max(Math.Min((int)(1 / (key * step)), colorCount - 1), 0);
		}
		#endregion
	}
}
