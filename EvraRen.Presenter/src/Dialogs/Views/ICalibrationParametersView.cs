/*
 * Modal view yielding CalibrationParameters; it raises DetectQRButtonClicked and is told the QR
 * detection outcome through ReportQRDetectionResult.
 */
namespace EvraRen.Presenter.Dialogs.Views
{
    using System;

    using EvraRen.Presenter.Base;
    using EvraRen.Domain.DataTypes.Settings;

    /// <summary>
    /// View of 'CalibrationParameters' modal dialog.
    /// </summary>
    public interface ICalibrationParametersView : IModalDialog<CalibrationParameters>
    {
        void ReportQRDetectionResult(bool success);

        event EventHandler DetectQRButtonClicked;
    }
}
