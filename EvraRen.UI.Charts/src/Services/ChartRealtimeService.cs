using System.Collections.Generic;
using OxyPlot;

namespace EvraRen.UI.Charts.Services
{
	/// <summary>
	/// System for adding Points to a chart in real-time with a point history.
	/// </summary>
	public class ChartRealtimeService
	{
		private readonly IDataPointSeriesChart _chart;
		private readonly object _lockObject = new object();
		/// <summary>
		/// A FIFO of points per series name, replayed into the chart by Invalidate after the chart
		/// is cleared.
		/// </summary>
		private readonly Dictionary<string, Queue<DataPoint>> _seriesHistories = new Dictionary<string, Queue<DataPoint>>();
		/// <summary>
		/// This is 0 until SetHistorySize is called; it is also the initial capacity of new queues.
		/// </summary>
		private int _historySize;
		/// <summary>
		/// Auto scale limits are remembered so RefreshAxesAutoScale can reapply them after
		/// Invalidate.
		/// </summary>
		private double _xAxisMinScale;
		private double _xAxisMaxScale;
		private double _yAxisMinScale;
		private double _yAxisMaxScale;

		/// <summary>
		/// Creates a new ChartRealtimeService for the given chart.
		/// </summary>
		/// <param name="chart">The chart that stores the data.</param>
		public ChartRealtimeService(IDataPointSeriesChart chart)
		{
			_chart = chart;
		}

		/// <summary>
		/// The chart that the ChartRealtimeService is managing.
		/// </summary>
		public IDataPointSeriesChart Chart { get { return _chart; } }

		/// <summary>
		/// Set the axis x auto scaling.
		/// </summary>
		/// <param name="min">The minimum amount the UI can automatically scale down on axis X</param>
		/// <param name="max">The maximum amount the UI can automatically scale down on axis X</param>
		/// <remarks>This setting is remembered and refreshed when the chart automatically rescales.</remarks>
		public void SetAxisXAutoScale(double min, double max)
		{
			_xAxisMinScale = min;
			_xAxisMaxScale = max;
			_chart.SetAxisXAutoScale(min, max);
		}

		/// <summary>
		/// Set the axis Y auto scaling.
		/// </summary>
		/// <param name="min">The minimum amount the UI can automatically scale down on axis Y</param>
		/// <param name="max">The maximum amount the UI can automatically scale down on axis Y</param>
		/// <remarks>This setting is remembered and refreshed when the chart automatically rescales.</remarks>
		public void SetAxisYAutoScale(double min, double max)
		{
			_yAxisMinScale = min;
			_yAxisMaxScale = max;
			_chart.SetAxisYAutoScale(min, max);
		}

		/// <summary>
		/// Refreshes the axes auto scaling values to what was previously set with SetAxisXAutoScale and SetAxisYAutoScale().
		/// </summary>
		public void RefreshAxesAutoScale()
		{
			Chart.SetAxisXAutoScale(_xAxisMinScale, _xAxisMaxScale);
			Chart.SetAxisYAutoScale(_yAxisMinScale, _yAxisMaxScale);
		}

		/// <summary>
		/// Set the size of the chart history in # of data points.
		/// </summary>
		/// <param name="historySize">The number of data points to store for each data series</param>
		/// <remarks>If the chart goes beyond the history size, the oldest points are discarded.</remarks>
		public void SetHistorySize(int historySize)
		{
			_historySize = historySize;
		}

		/// <summary>
		/// Adds a point to the given series. Stores the X and Y values in the series in memory.
		/// </summary>
		/// <param name="seriesName">Name of the series to add the point to.</param>
		/// <param name="x">X value of the point.</param>
		/// <param name="y">Y value of the point.</param>
		public void PushPointToHistory(string seriesName, double x, double y)
		{
			lock (_lockObject)
			{
				var seriesHistory = GetSeriesHistory(seriesName);
				// The limit is checked against this series' queue length; an empty queue has
				// nothing to drop.
				if (seriesHistory.Count > 0 && seriesHistory.Count >= _historySize)
				{
					seriesHistory.Dequeue();
				}
				seriesHistory.Enqueue(new DataPoint(x, y));
			}
		}

		/// <summary>
		/// Creates an empty queue the first time a series name is seen.
		/// </summary>
		private Queue<DataPoint> GetSeriesHistory(string seriesName)
		{
			if (!_seriesHistories.ContainsKey(seriesName))
			{
				var seriesHistory = new Queue<DataPoint>(_historySize);
				lock (_lockObject)
				{
					_seriesHistories.Add(seriesName, seriesHistory);
				}
				return seriesHistory;
			}
			return _seriesHistories[seriesName];
		}

		/// <summary>
		/// Erases all points, including points associated with history.
		/// </summary>
		public void Clear()
		{
			// Histories are dropped too, so a later Invalidate redraws nothing.
			lock (_lockObject)
			{
				_seriesHistories.Clear();
			}
			_chart.Clear();
		}

		/// <summary>
		/// Erases all points in the chart and then adds all the points back from the history.
		/// </summary>
		public void Invalidate()
		{
			// Clears the chart, refills it from history, then reapplies auto scale, and finally
			// redraws once.
			_chart.Clear();
			AddPointsFromHistory();
			RefreshAxesAutoScale();
			_chart.InvalidateChart();
		}

		private void AddPointsFromHistory()
		{
			// The lock is held for the whole replay, because changing a Queue while it is being
			// enumerated throws.
			lock (_lockObject)
			{
				foreach (var seriesName in _seriesHistories.Keys)
				{
					foreach (var point in _seriesHistories[seriesName])
					{
						Chart.AddPoint(seriesName, point.X, point.Y);
					}
				}
			}
		}
	}
}
