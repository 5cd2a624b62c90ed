using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Represents the interface for filtering measured points series.
	/// </summary>
	internal interface IValueFilter
	{
		/// <summary>
		/// Estimates the value at targetTime from the series; returns null when no estimate is
		/// possible.
		/// </summary>
		Double? Filter(IEnumerable<ValueTimePair> values, Double targetTime);
	}
}
