using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Represents a filter of measured points, ensuring that gaps where no point was measured are filled by interpolated points.
	/// </summary>
	internal interface IPointFilter
	{
		/// <summary>
		/// Returns points for measurementTime, filling gaps with interpolated points; batchFinished
		/// marks the end of a batch.
		/// </summary>
		IReadOnlyList<DoublePoint> Filter(IReadOnlyList<DoublePoint> measuredPoints, Double measurementTime, Boolean batchFinished);
	}
}
