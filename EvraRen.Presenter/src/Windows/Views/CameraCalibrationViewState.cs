/*
 * Groups per-action enable flags passed as one value to ICameraCalibrationView.SetUiState; as a
 * struct it is copied on passing, and unset fields default to false.
 */
namespace EvraRen.Presenter.Windows.Views
{
    public struct CameraCalibrationViewState
    {
        public bool CanStartNewCalibration;
        public bool CanCaptureCameraImage;
        public bool CanLoadDiskImages;
        public bool CanComputeCalibration;
        public bool CanLoadCalibrationFile;
        public bool CanSaveCalibrationFile;
        public bool CanSwitchActiveCalibration;
        public bool CanApplyCalibration;
        public bool CanCancelCalibration;
    }
}
