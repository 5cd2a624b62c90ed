using System.Collections.Generic;
using EvraRen.Domain.DataTypes.IO;

namespace EvraRen.Presenter.Base.Panels.Views
{
    /// <summary>
    /// Interface for IO Services Panel View.
    /// </summary>
    public interface IOServicesPanelView : IPanelView
    {
        /// <summary>
        /// Refreshes the shown list from the given services.
        /// </summary>
        void UpdateUIServiceList(IReadOnlyList<IService> services);

        /// <summary>
        /// Marks the list as stale so it is redrawn.
        /// </summary>
        void InvalidateUIServiceList();

        /// <summary>
        /// Updates the start/stop button from the current service state.
        /// </summary>
        void UpdateStartStopButton();
    }
}
