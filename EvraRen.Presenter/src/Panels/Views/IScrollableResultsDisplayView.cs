using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Presenter.Base;
using System;
using System.Collections.Generic;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Common interface of the displacement table in the main window and the peaks table in specialized panels.
    /// </summary>
    public interface IScrollableResultsDisplayView : IPanelView, IDisposable
    {
        /// <summary>
        /// Returns dictionary of visibility flags for all displayed primitives. Used for preserving visibility states across computations.
        /// </summary>
        Dictionary<string, bool> GetVisibilityFlags();

        /// <summary>
        /// Display provided graph frame data. 
        /// </summary>
        void SetDisplayedData(GraphFrameData graphDataMm, bool renamedOnly);

        /// <summary>
        /// Display and identify the specified primitives based on graph frame data.
        /// </summary>
        void RefreshAssociatedServices(GraphFrameData graphFrameData);

        /// <summary>
        /// Enables or disables UI controls.
        /// </summary>
        void SetButtonsEnabled(bool enabled);
    }
}
