using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.UI.Charts.Annotations;
using EvraRen.UI.Charts.Common;

namespace EvraRen.UI.Charts
{
    /// <summary>
    /// Common interface for all chart types so users can work with charts by one "language" without caring about concrete chart type or data inside.
    /// </summary>
    public interface IChart : IDisplayedChartImageProvider, IDisposable
    {
        /// <summary>
        /// Axes are exposed through IAxis so callers do not depend on the chart library.
        /// </summary>
        IAxis AxisX { get; }
        IAxis AxisY { get; }
        
        /// <summary>
        /// Title of a chart corresponding to plotted series
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Indicates whether user can move with axis vertically 
        /// </summary>
        bool IsEnabledVPan { get; set; }

        /// <summary>
        /// Indicates whether user can move with axis horizontally 
        /// </summary>
        bool IsEnabledHPan { get; set; }

        /// <summary>
        /// Indicates whether user can zoom in/out vertically 
        /// </summary>
        bool IsEnabledVZoom { get; set; }

        /// <summary>
        /// Indicates whether user can zoom in/out horizontally 
        /// </summary>
        bool IsEnabledHZoom { get; set; }

        /// <summary>
        /// Indicates whether specific chart use super exponential format.
        /// </summary>
        bool UseSuperExponentialFormat { get; set; }

        /// <summary>
        /// Sets specific chart to display precisely the number of decimal places as set by NumberOfDecimalPlaces.
        /// </summary>
        /// <remarks>
        /// In xxxDefaultChart it either propagate to OxyPlot which causes it to display trailing zeros or overrides OxyPlot and sets everything to defaults.
        /// </remarks>
        bool UseExactNumberOfDecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the number of digits displayed after the decimal point
        /// </summary>
        int NumberOfDecimalPlaces { get; set; }

        /// <summary>
        /// Blocking function that redraws the whole chart.
        /// </summary>
        void InvalidateChart();

        /// <summary>
        /// Blocking function that updates the whole chart, if validation should happens it will take some effect.
        /// </summary>
        void UpdateChart();

        /// <summary>
        /// Antialiasing may not be available, so turning it on can have no effect.
        /// </summary>
        void TurnOnAntialiasingIfPossible();

        void TurnOffAntialiasing();

        /// <summary>
        /// Clears everything drawn on chart.
        /// </summary>
        void Clear();

        /// <summary>
        /// Sets scale of the y axe, even if it is turned off and can set own scale.
        /// </summary>
        /// <param name="minBound"></param>
        /// <param name="maxBound"></param>
        void SetAxisYAutoScale(double minBound, double maxBound);

        /// <summary>
        /// Sets scale of the x axe, even if it is turned off and can set own scale.
        /// </summary>
        /// <param name="minBound"></param>
        /// <param name="maxBound"></param>
        void SetAxisXAutoScale(double minBound, double maxBound);

        /// <summary>
        /// Sets axis titles displayed in chart to given titles.
        /// </summary>
        /// <param name="xAxisTitle"></param>
        /// <param name="yAxisTitle"></param>
        void SetAxisTitles(string xAxisTitle, string yAxisTitle);

        /// <summary>
        /// Takes picture of displayed chart and copy it to clipboard (still valid after close of the program).
        /// </summary>
        void CopyToClipboard();

        /// <summary>
        /// Saves chart in .png format to a given file
        /// </summary>
        /// <param name="fileName"></param>
        void SaveToFile(string fileName);

        /// <summary>
        /// Switches between charts that can work with draggable lines and with not working draggable lines
        /// </summary>
        /// <param name="enabled"></param>
        void EnableInteractivity(bool enabled);

        /// <summary>
        /// Keys are series names and values say whether that series is shown.
        /// </summary>
        void SetSeriesVisibilityFlags(Dictionary<string, bool> visibilityFlags);

        /// <summary>
        /// Adds a line or marker annotation, such as a draggable line, to the chart.
        /// </summary>
        void AddChartAnnotation(IChartAnnotation annotationLine);

        /// <summary>
        /// Sets the mouse cursor shown over the chart.
        /// </summary>
        void SetCursor(Cursor cursor);

        /// <summary>
        /// Returns the axes to their default range after panning or zooming.
        /// </summary>
        void ResetAxes();

        /// <summary>
        /// Returns array of names of all valid series or prepared to be valid series in order in which they were inserted. 
        /// Valid series are the series who are not OxyPlot annotations etc.
        /// </summary>
        /// <returns></returns>
        string[] GetSeriesNames();

        /// <summary>
        /// Returns array of all visibility flags of valid series or prepared to be valid series in order in which they were inserted. 
        /// Visibility flags defines whether series are visible in the chart. Valid series are the series who are not OxyPlot annotations etc.
        /// </summary>
        /// <returns></returns>
        bool[] GetSeriesVisibilityFlags();

        /// <summary>
        /// Sets visibility flags of all valid series or prepared to be valid series in order in which they were inserted.
        /// Visibility flags defines whether series are visible in the chart. Valid series are the series who are not OxyPlot annotations etc.
        /// </summary>
        /// <param name="flags"></param>
        void SetSeriesVisibilityFlags(bool[] flags);
    }
}
