using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the panel enabling set up of basic displacement calculation settings.
    /// </summary>
    public interface IMonoSceneSetupPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Sets whether the camera calibration is done.
        /// </summary>
        void SetCameraCalibrationStatus(bool cameraCalibrated, bool active);

        /// <summary>
        /// Write-only: the presenter owns this state and the view only draws it.
        /// </summary>
        bool DistortionsMapShown { set; }
        /// <summary>
        /// The first flag marks a calibration project, the second whether that calibration is
        /// currently running.
        /// </summary>
        void SetExtensometerCalibrationActive(bool calibrationProject, bool active);
    }
}
