using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the stitched mono scene configurations.
    /// </summary>
    public interface IStitchedMonoSceneView : IMainSceneView, IDisposable, IDockContainer
    {
        /// <summary>
        /// Sets information about calibration status of all cameras.
        /// </summary>
        void SetCamerasCalibrated(bool calibrated);
    }
}
