/*
 * Base contract that the mono, stereo and stitched mono scene views extend; it docks panels
 * through IDockContainer, toggles camera and seek panel availability, reference data entry,
 * calibration mode and resizing, and reports extensometer calibration validity per axis.
 */
using System;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Presenter.Base;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the different scene configurations.
    /// </summary>
    public interface IMainSceneView : IWindowView, IDisposable, IDockContainer
    {
        bool CameraPanelAvailable { get; set; }
        bool SeekPanelAvailable { get; set; }
        bool ReferenceDataEntryEnabled { get; set; }
        new void Show();
        void SetUiToCalibrationMode(bool calibrationModeOn);
        void SetResizeEnabledIncludingDockWindow(bool value);
        void UpdateExtensometerCalibrationStatus(bool calibrationValid, MeasurementCalibrationAxis calibrationAxis);
        void SetInfraCameraPanelEnabled(bool enabled);
    }
}
