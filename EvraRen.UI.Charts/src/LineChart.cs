using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;

namespace EvraRen.UI.Charts
{
	/// <summary>
	/// Line chart
	/// </summary>
	public class LineChart : DataPointSeriesChart, ILineChart
	{
		/// <summary>
		/// Default size of the highlight squares; changing HighlightedSymbolSize later only affects
		/// highlights created afterwards.
		/// </summary>
		private const double DefaultHighlightedSymbolSize = 5;
		/// <summary>
		/// Every highlight created, including those of hidden series that are not currently in the
		/// plot model's annotations, so all of them can be unhooked and removed together.
		/// </summary>
		private readonly IList<PointAnnotation> _highlightedPoints;

		/// <summary>
		/// creates a new line chart
		/// </summary>
		public LineChart()
		{
			HighlightedSymbolSize = DefaultHighlightedSymbolSize;
			_highlightedPoints = new List<PointAnnotation>();
			// On mouse up, labels shown by a Ctrl+left click are hidden again.
			_plotModel.MouseUp += PlotModelOnMouseUp;
		}

		/// <summary>
		/// getter/setter for highlighted symbol size
		/// </summary>
		public double HighlightedSymbolSize { get; set; }

		/// <summary>
		/// setter of the series type
		/// </summary>
		/// <param name="type">type of the series type used</param>
		public void SetSeriesType(SeriesType type)
		{
			foreach (var item in _plotModel.Series)
			{
				var lineSeries = item as LineSeries;
				if (lineSeries != null)
				{
					SetSeriesType(lineSeries, type);
				}
			}
		}

		/// <summary>
		/// Clear all the points
		/// </summary>
		public override void Clear()
		{
			UnhighlightAllPoints();

			// Unhooks the handler attached in AddSeries before the base class clears the chart.
			foreach (var lineSeries in _plotModel.Series.Where(item => item is LineSeries))
			{
				lineSeries.MouseDown -= Series_MouseDown;
			}

			base.Clear();
		}

		/// <summary>
		/// Computes the total points in the chart
		/// </summary>
		/// <returns>returns totalpoints</returns>
		public override int GetTotalPoints()
		{
			// Counts only defined points, so gap points are left out.
			return _plotModel.Series.OfType<LineSeries>()
				.SelectMany(item => item.Points.Where(point => point.IsDefined())).ToList().Count;
		}

		/// <summary>
		/// Clear the list of highlights in the chart
		/// </summary>
		public void UnhighlightAllPoints()
		{
			foreach (var highlightPoint in _highlightedPoints)
			{
				highlightPoint.MouseDown -= AnnotationOnMouseDown;
				_plotModel.Annotations.Remove(highlightPoint);
			}
			_highlightedPoints.Clear();
		}

		/// <summary>
		/// set the point to be highlighted
		/// </summary>
		/// <param name="series">Name of the series</param>
		/// <param name="x">point on x axis</param>
		/// <param name="y">point on y axis</param>
		/// <param name="description">description of the point</param>
		public void HighlightPoint(SeriesNamePair series, double x, double y, string description = null)
		{
			HighlightPoint(series.ToString(), x, y, description);
		}

		/// <summary>
		/// highlights a set point using a pointAnnotation
		/// </summary>
		/// <param name="seriesName">name of the series</param>
		/// <param name="x">point on x axis</param>
		/// <param name="y">point on y axis</param>
		/// <param name="description">description of the point</param>
		public void HighlightPoint(string seriesName, double x, double y, string description = null)
		{
			var series = GetSeries(seriesName) as LineSeries;
			if (series == null)
			{
				return;
			}

			// Picks the palette entry at the series' position among line series, wrapping around;
			// with 12 default colours, line series index 13 gets colour 1.
			var lineSeriesIndex = _plotModel.Series.OfType<LineSeries>()
				.IndexOfFirst(p => p == series) % _plotModel.DefaultColors.Count;
			var annotation = CreateHighlightedAnnotation(_plotModel.DefaultColors[lineSeriesIndex], description);
			// Fills in the annotations
			annotation.X = double.IsNaN(y) ? double.NaN : x;
			annotation.Y = double.IsNaN(x) ? double.NaN : y;

			// A highlight on a hidden series is still tracked; SetSeriesVisibilityFlags adds it
			// once the series becomes visible.
			if (series.IsVisible)
			{
				_plotModel.Annotations.Add(annotation);
			}

			// The Tag ties the highlight to its series for the visibility sync.
			annotation.Tag = series;
			_highlightedPoints.Add(annotation);
		}

		/// <summary>
		/// Sets highlights on point in the chart
		/// </summary>
		/// <param name="x">point in the x axis</param>
		/// <param name="y">point in the y axis</param>
		/// <param name="color">color of the point</param>
		/// <param name="description">description of the chart</param>
		public void HighlightPoint(double x, double y, Color color, string description = null)
		{
			// The alpha of the given colour is dropped, so the fill is always opaque.
			var oxyColor = OxyColor.FromRgb(color.R, color.G, color.B);
			var annotation = CreateHighlightedAnnotation(oxyColor, description);
			// This highlight has no series Tag, so visibility changes never hide it.
			annotation.X = double.IsNaN(y) ? double.NaN : x;
			annotation.Y = double.IsNaN(x) ? double.NaN : y;
			_plotModel.Annotations.Add(annotation);
			_highlightedPoints.Add(annotation);
		}

		/// <summary>
		/// Set the visibility of line series based on flags
		/// </summary>
		/// <param name="visibilityFlags">flags indicating the visibility</param>
		public override void SetSeriesVisibilityFlags(Dictionary<string, bool> visibilityFlags)
		{
			var lineSeriesArray = _plotModel.Series.Where(item => item is LineSeries).ToArray();
			for (int i = 0; i < lineSeriesArray.Length; i++)
			{
				var series = lineSeriesArray[i];

				bool visible = IsSeriesVisible(series, visibilityFlags);

				series.IsVisible = visible;
				// Keeps the series' highlights in the annotations only while the series is visible.
				foreach (var highlightingAnnotation in _highlightedPoints.Where(item => item.Tag == series))
				{
					bool annotationIsAdded = _plotModel.Annotations.Contains(highlightingAnnotation);

					if (visible && !annotationIsAdded)
					{
						_plotModel.Annotations.Add(highlightingAnnotation);
					}
					else if (!visible && annotationIsAdded)
					{
						_plotModel.Annotations.Remove(highlightingAnnotation);
					}
				}
			}
		}

		/// <summary>
		/// Adds a new series to the chart
		/// </summary>
		/// <returns>series added</returns>
		protected override OxyPlot.Series.Series AddSeries(object moniker)
		{
			var series = new LineSeries
							 {
								 Tag = moniker,
								 Title = moniker.ToString(),
								 Decimator = Decimator.Decimate,
								 CanTrackerInterpolatePoints = false,
								 BrokenLineStyle = LineStyle.Automatic,
								 BrokenLineColor = OxyColors.Automatic
							 };
			// The series must be in the collection first: SetDefaultBrokenLineStyle throws
			// otherwise and needs its index.
			_plotModel.Series.Add(series);
			series.MouseDown += Series_MouseDown;
			SetDefaultBrokenLineStyle(series);
			SetLineThickness(series, _lineThickness);
			SetMarkersVisibility(series, _showMarkers);
			return series;
		}

		/// <summary>
		/// Set the line style for the given lineseries
		/// </summary>
		/// <param name="series">linseries where the line style is to be set</param>
		private void SetDefaultBrokenLineStyle(LineSeries series)
		{
			if (!_plotModel.Series.Contains(series))
			{
				throw new System.ArgumentException("Series must be added in Series collection.");
			}

			var lineStyle = series.LineStyle;

			if (lineStyle == LineStyle.Automatic)
			{
				// An automatic style becomes the number of palette wrap-arounds modulo 10, cast to
				// LineStyle; with 12 colours, series 0-11 get value 0 and series 12-23 get value
				// 1.
				lineStyle = (LineStyle)(_plotModel.Series.OfType<LineSeries>()
					.IndexOfFirst(p => p == series) / _plotModel.DefaultColors.Count % 10);
			}

			series.BrokenLineStyle = lineStyle;
		}

		/// <summary>
		/// Sets the thickness of the lines in the chart
		/// </summary>
		/// <param name="lineSeries">the line series</param>
		/// <param name="thickness">thickness of the line</param>
		protected override void SetLineThickness(LineSeries lineSeries, int thickness)
		{
			// Broken segments are drawn at the same thickness as the line.
			lineSeries.BrokenLineThickness = thickness;
			base.SetLineThickness(lineSeries, thickness);
		}

		/// <summary>
		/// Setting the type of the line series
		/// </summary>
		/// <param name="lineSeries">line series clicked</param>
		/// <param name="type">type of the line series</param>
		private void SetSeriesType(LineSeries lineSeries, SeriesType type)
		{
			if (type == SeriesType.Point)
			{
				// Scatter draws neither line nor broken line, only square markers.
				lineSeries.LineStyle = LineStyle.None;
				lineSeries.BrokenLineStyle = LineStyle.None;
				lineSeries.MarkerType = MarkerType.Square;
			}
			else
			{
				lineSeries.LineStyle = LineStyle.Automatic;
				SetDefaultBrokenLineStyle(lineSeries);
			}
			// Smoothing is on only for SeriesType.Spline, and is reset for every other type.
			lineSeries.InterpolationAlgorithm = type == SeriesType.Spline ? InterpolationAlgorithms.CanonicalSpline : null;
		}

		/// <summary>
		/// Settle up highlights on chart
		/// </summary>
		/// <param name="color">color of the highlight</param>
		/// <param name="description">description of the highlights</param>
		/// <returns>returns highlight to be created</returns>
		private PointAnnotation CreateHighlightedAnnotation(OxyColor color, string description)
		{
			var annotation = new PointAnnotation
			{
				Shape = MarkerType.Square,
				Fill = color,
				Size = HighlightedSymbolSize,
				Stroke = OxyColors.Black,
				StrokeThickness = 1
			};

			// The label text starts transparent; a Ctrl+left click reveals it and the next mouse
			// up hides it again.
			if (!string.IsNullOrEmpty(description))
			{
				annotation.Text = description;
				annotation.TextColor = OxyColors.Transparent;
				annotation.TextVerticalAlignment = VerticalAlignment.Bottom;
			}
			annotation.MouseDown += AnnotationOnMouseDown;
			return annotation;
		}

		/// <summary>
		/// Checks if the number of visible points exceeds the high quality point count
		/// </summary>
		/// <returns>boolean, true of false</returns>
		protected override bool IsMaxHighQualityPointCountReached()
		{
			// Counts points that pass IsPointVisible, unlike GetTotalPoints, which counts defined
			// points.
			var series = _plotModel.Series.Where(item => item is LineSeries).Cast<LineSeries>();
			int pointCount = 0;
			foreach (var lineSeries in series)
			{
				foreach (var dataPoint in lineSeries.Points)
				{
					if (IsPointVisible(dataPoint))
					{
						++pointCount;
					}
				}
			}
			return pointCount > HighQualityPointCount;
		}

		/// <summary>
		/// controls the behavior of the highlighted points when clicked
		/// </summary>
		/// <param name="sender">object that sends the event</param>
		/// <param name="args">highlighted point</param>
		private void AnnotationOnMouseDown(object sender, OxyMouseDownEventArgs args)
		{
			var highlightedPoint = sender as PointAnnotation;
			// The tracker is turned off while a label is shown, and the click is marked handled so
			// it is not processed further.
			if (args.IsControlDown && args.ChangedButton == OxyMouseButton.Left && highlightedPoint != null)
			{
				highlightedPoint.TextColor = OxyColors.Automatic;
				if (_isInteractivityEnabled)
				{
					TrackerManipulator.Enabled = false;
				}
				InvalidateChart();
				args.Handled = true;
			}
		}

		/// <summary>
		/// Controls the highlighting behavior of the chart
		/// </summary>
		/// <param name="sender">object sending the event</param>
		/// <param name="args">list of highlighted points</param>
		private void PlotModelOnMouseUp(object sender, OxyMouseEventArgs args)
		{
			// Any mouse up hides all highlight labels and turns the tracker back on.
			foreach (var highlightedPoint in _highlightedPoints)
			{
				highlightedPoint.TextColor = OxyColors.Transparent;

				if (_isInteractivityEnabled)
				{
					TrackerManipulator.Enabled = true;
				}

				InvalidateChart();
			}
		}
	}
}
