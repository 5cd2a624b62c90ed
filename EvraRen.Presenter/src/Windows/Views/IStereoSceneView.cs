using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the stereo scene configurations.
    /// </summary>
    public interface IStereoSceneView : IMainSceneView, IDisposable, IDockContainer
    {
        /// <summary>
        /// Sets the information describing info whether stereo camera is calibrated or not.
        /// </summary>
        void SetStereoCameraCalibrated(bool calibrated);
    }
}
