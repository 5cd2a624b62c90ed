/*
 * Declares the calibration window contract: the presenter reinitializes it for a calibration
 * count, sets action availability through a CameraCalibrationViewState, appends per-frame info,
 * marks calibrated states, and reports reprojection errors in pixels, grid detection and the
 * active calibration label.
 */
using EvraRen.Domain.Calibrations;
using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// View interface of the camera calibration window shown before the main UI.
    /// </summary>
    public interface ICameraCalibrationView : IHideableWindowView, IDisposable
    {
        void ReinitializeForNewSceneType(int calibrationCount);

        void SetUiState(CameraCalibrationViewState state);

        void UpdateCalibratedStates(int? currentIndex, bool[] calibrated);

        void ClearAllCalibrationData();

        void AppendCalibrationInfo(CalibrationFrameDescriptionInfo info);

        void UpdateReprojectionErrors(double averageErrorPx, double[] errorsPx);

        void SetGridImageFound(bool good);

        void SetCameraCalibrationLabel(CameraCalibrationBase calibration);
    }
}
