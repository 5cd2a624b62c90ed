using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
	/// <summary>
	/// Panel that provides GUI for filtering points in a graph based on x-value minimum and maximum.
	/// </summary>
	public interface IPointFilteringView : IPanelView, IDisposable
	{
		/// <summary>
		/// Loads the x-range limits into the panel's controls.
		/// </summary>
		void SetPointFilteringParams(PointFilteringParameters parameters);
	}
}
