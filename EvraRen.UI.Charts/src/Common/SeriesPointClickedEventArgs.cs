using System;

namespace EvraRen.UI.Charts.Common
{
	/// <summary>
	/// Contains information about which series point was clicked.
	/// </summary>
	public class SeriesPointClickedEventArgs : EventArgs
	{
		/// <summary>
		/// Creates a new SeriesPointClickedEventArgs instance.
		/// </summary>
		/// <param name="pointIndex">Index of point that was clicked.</param>
		public SeriesPointClickedEventArgs(int pointIndex)
		{
			// The index is stored as given, with no range check.
			PointIndex = pointIndex;
		}

		/// <summary>
		/// Index of point that was clicked.
		/// </summary>
		public int PointIndex { get; private set; }
	}
}
