using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Presenter.Base.Panels.Views
{
    /// <summary>
    /// View interface for Lite Results Display panel view.
    /// </summary>
    public interface ILiteResultsDisplayView : IPanelView
    {
        /// <summary>
        /// Clears all shown results.
        /// </summary>
        void ClearDisplay();

        /// <summary>
        /// Graph data are in millimetres.
        /// </summary>
        void SetDisplayedData(GraphFrameData graphDataMm);
    }
}
