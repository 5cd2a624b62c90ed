/*
 * Maps between a 0–1 fraction and a value by linear interpolation, and bins a value into one of
 * colorCount color indices.
 */
using System;

namespace EvraRen.UI.Charts.Common
{
	class LinearColorScaleTransformator : IColorScaleTransformator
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
			return fraction * (maximum - minimum) + minimum;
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
			
			// NaN gets past the range checks because every comparison with NaN is false, so it is
			// caught here and returned as -1.
			if (double.IsNaN(value))
			{
				return -1;
			}
			
			// Range 0–10 with 5 colors: value 10 gives 5, clamped to the last index 4.
			return Math.Max(Math.Min((int)(((value - minimum) / (maximum - minimum)) * colorCount), colorCount - 1), 0);
		}
		#endregion
	}
}
