using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the panel containing settings of the camera synchronization box.
    /// </summary>
    public interface ISynchronizationBoxView : IPanelView, IDisposable
    {
        /// <summary>
        /// Updates the UI with the actively detected input signal frequency (or upper limit of the frequency).
        /// </summary>
        void SetDetectedInputSignalFreqHz(double? signalFreqHz);
    }
}
