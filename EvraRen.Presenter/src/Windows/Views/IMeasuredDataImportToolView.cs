/*
 * Declares a modal dialog that yields MeasuredDataImportParams; the presenter fills a series
 * selector with identifiers, tracks the chosen one through ActiveSeriesIndex, and adds measured
 * and imported series as separate x and y arrays under a series name.
 */
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Presenter.Base;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// View interface for the measured data import tool.
    /// </summary>
    public interface IMeasuredDataImportToolView : IModalDialog<MeasuredDataImportParams>
    {
        int ActiveSeriesIndex { get; set; }

        void SetGraphParameters(GraphParameters parameters);

        void SetMeasuredGraphSeriesSelectorItems(GraphDataSeriesIdentifier[] outputValue);

        void AddMeasuredData(string seriesName, double[] xValues, double[] yValues);

        void AddImportedData(string seriesName, double[] xValues, double[] yValues);
    }
}
