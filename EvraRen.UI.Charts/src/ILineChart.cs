using System.Drawing;
using EvraRen.Domain.DataTypes.Settings;

namespace EvraRen.UI.Charts
{
    /// <summary>
    /// Interface for line and scatter charts.
    /// </summary>
    public interface ILineChart : IDataPointSeriesChart
    {
        /// <summary>
        /// Setts specific type of chart.
        /// </summary>
        void SetSeriesType(SeriesType type);

        /// <summary>
        /// Reverses the effect of all HighlightPoint calls.
        /// </summary>
        void UnhighlightAllPoints();

        /// <summary>
        /// Makes all points on a chart correspodends to arguements X and Y visible, opaque and with given color. 
        /// If chart does not contain any point with both values beginning with given arguments, the new point will be made visible on that position.
        /// If there is such point - only these values will be changed to given arguments.
        /// </summary>
        /// <param name="series"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        void HighlightPoint(SeriesNamePair series, double x, double y, string description = null);
        /// <summary>
        /// Highlights a point in the series identified by name.
        /// </summary>
        void HighlightPoint(string series, double x, double y, string description = null);
        /// <summary>
        /// Highlights a point with the given colour without naming a series.
        /// </summary>
        void HighlightPoint(double x, double y, Color color, string description = null);
    }
}
