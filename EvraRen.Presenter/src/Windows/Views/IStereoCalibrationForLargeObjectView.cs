using EvraRen.Presenter.Base;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// View of the modal window that builds a stereo calibration for a large object from two mono
    /// calibrations and the 3D positions of probes.
    /// </summary>
    public interface IStereoCalibrationForLargeObjectView : IModalDialog
    {
    }
}
