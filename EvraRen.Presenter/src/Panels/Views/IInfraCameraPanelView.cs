using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the panel containing an infrared camera emissivity and transmittance setting.
    /// </summary>
    public interface IInfraCameraPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Refreshes the emissivity and transmittance controls from the current settings.
        /// </summary>
        void UpdateValues();

        /// <summary>
        /// Only affects the displayed data. Temperatures and radiance values
        /// are still computed, since they are deterministically computed in
        /// the device's firmware from the settings in UI.
        /// </summary>
        void EnableControls(bool shownTemperatures, bool loadCalibration,
            bool emissivity, bool transmittance);
    }
}
