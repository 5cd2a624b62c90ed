using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the panel enabling set up of basic displacement calculation settings.
    /// </summary>
    public interface IStereoSceneSetupPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Sets whether the stereo camera calibration is done.
        /// </summary>
        bool StereoCameraCalibrated { set; }
        /// <summary>
        /// Each flag sets the state of its own control group independently.
        /// </summary>
        void SetStateOfControls(bool customCoordSystemChecked, bool motionRemovalChecked, bool customPointsActive);
        /// <summary>
        /// Same meaning as in the mono setup panel: calibration project, then running calibration.
        /// </summary>
        void SetExtensometerCalibrationActive(bool calibrationProject, bool active);
    }
}
