using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the mono scene configurations.
    /// </summary>
    public interface IMonoSceneView : IMainSceneView, IDisposable, IDockContainer
    {
        /// <summary>
        /// Same flags as the mono setup panel: whether calibrated, and whether active.
        /// </summary>
        void SetCameraCalibrationStatus(bool calibrated, bool active);
    }
}
