using System;

namespace EvraRen.UI.Charts
{
    /// <summary>
    /// Common interface for chart types that inherits from DataPointSeries and so can work with DataPoints.
    /// </summary>
    public interface IDataPointSeriesChart : IChart
    {
        /// <summary>
        /// Maximum number of points to be rendered when a series is in high quality mode. 
        /// </summary>
        int HighQualityPointCount { get; set; }

        /// <summary>
        /// Returns minimum of X from whole chart.
        /// </summary>
        /// <returns></returns>
        double MinX();

        /// <summary>
        /// Returns maximum of X from whole chart.
        /// </summary>
        /// <returns></returns>
        double MaxX();

        /// <summary>
        /// Returns minimum of Y from whole chart.
        /// </summary>
        /// <returns></returns>
        double MinY();

        /// <summary>
        /// Returns maximum of Y from whole chart.
        /// </summary>
        /// <returns></returns>
        double MaxY();

        /// <summary>
        /// Adds one point to the series with the given name.
        /// </summary>
        void AddPoint(string seriesName, double x, double y);

        /// <summary>
        /// Adds point with coordinates {x, y} to the series identified by the given series name pair.
        /// </summary>
        /// <param name="seriesNamePair"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        void AddPoint(SeriesNamePair seriesNamePair, double x, double y);

        /// <summary>
        /// Adds a series that samples the function n times between x0 and x1.
        /// </summary>
        void AddFunctionSeries(string seriesName, Func<double, double> function, double x0, double x1, int n);

        /// <summary>
        /// Setts the data series' thickness. Thickness is number of pixels in drawing process.
        /// </summary>
        /// <param name="thickness"></param>
        void SetLineThickness(int thickness);

        /// <summary>
        /// Setts the visibility of markers of all series.
        /// </summary>
        /// <param name="showMarkers"></param>
        void SetMarkersVisibility(bool showMarkers);

        /// <summary>
        /// Marks the point of the scatter series with RMS closest to max 
        /// </summary>
        /// <param name="desc"></param>
        void ShowSeriesMaxY(string desc);

        /// <summary>
        /// Hides the point with max RMS on the chart. 
        /// </summary>
        void HideSeriesMaxY();

        /// <summary>
        /// Marks the point of the scatter series with RMS closest to min value 
        /// </summary>
        /// <param name="desc"></param>
        void ShowSeriesMinY(string desc);

        /// <summary>
        /// Hides the point with min RMS on the chart. 
        /// </summary>
        void HideSeriesMinY();

        /// <summary>
        /// Bounds follow the same rules as yield strength: relative values are fractions 0 to 1 of
        /// the largest value on the chosen axis.
        /// </summary>
        void ShowLinearRegressionLine(string label, double slopeFactor, double minimum, double maximum, bool isRelative, bool xAxisNotY); //min and max are relative
        void ShowLinearRegressionLine(string label, double slopeFactor, double minimum, bool isRelative, bool xAxisNotY); // min is relative

        /// <summary>
        /// Removes the regression line added by either overload above.
        /// </summary>
        void HideLinearRegressionLine();

        /// <summary>
        /// Yield-strength line over the range between both bounds.
        /// </summary>
        void ShowYieldStrength(double minimum, double maximum, bool isRelative, bool xAxisNotY); //min and max are relative
        /// <summary>
        /// Yield-strength line from the lower bound on, ending where the linear part ends.
        /// </summary>
        void ShowYieldStrength(double minimum, bool isRelative, bool xAxisNotY); //min is relative

        void HideYieldStrength();

        /// <summary>
        /// Returns the total number of points across the chart's series.
        /// </summary>
        int GetTotalPoints();
    }
}
