using EvraRen.Domain.Computation.Filtering;
using EvraRen.Presenter.Base;
using System;
using System.Collections.Generic;

namespace EvraRen.Presenter.Panels.Views
{
	/// <summary>
	/// Panel that provides GUI for filtering by value based on the value in a data column 
	/// at the same row as the column to filter.
	/// </summary>
	public interface IValueFilteringView : IPanelView, IDisposable
	{
		/// <summary>
		/// Replaces the shown list with the given filters; an empty list clears it.
		/// </summary>
		void UpdateFilterList(IReadOnlyList<ValueFilter> filters);
	}
}
