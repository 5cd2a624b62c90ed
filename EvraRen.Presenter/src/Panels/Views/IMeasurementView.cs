using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the displaying, configuration etc. of results from one or multiple visible cameras.
    /// </summary>
    public interface IMeasurementView : IPanelView, IDisposable
    {
        /// <summary>
        /// Updates controls for the provided live testing and measurement parameters.
        /// </summary>
        void SetLiveTestParameters(LiveTestParameters pars);

        /// <summary>
        /// Makes the UI appropriate for computing displacements post-recording (after a live test), or computing displacements in-real-time.
        /// </summary>
        void SetPostProcessingVisible(bool postProcessingVisible);

        /// <summary>
        /// Makes the UI appropriate for working in PoSM camera calibration live mode.
        /// </summary>
        void SetUiToCalibrationMode(bool calibrationModeOn);

        /// <summary>
        /// Re-evaluates which controls are enabled from the present test and mode state, so call it
        /// after any such state change.
        /// </summary>
        void UpdateUIState();
    }
}
