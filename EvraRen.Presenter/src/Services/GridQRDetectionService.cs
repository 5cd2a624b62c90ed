using System;
using System.Diagnostics.CodeAnalysis;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Services
{
    /// <summary>
    /// This service (located in Presenter to have access to the WaitWindow) acts as a service that is used for QR code scanning from calibration images.
    /// </summary>
    [SuppressMessage("ReSharper", "LocalizableElement")]
    static class GridQRDetectionService
    {
        /// <summary>
        /// This method scans QR code from the given frame and use the content to update the persistent computation settings (repository).
        /// </summary>
        /// <param name="frame">The frame to be scaned.</param>
        /// <param name="messageReporter">The object that is used for error reporting a blocking wait-window.</param>
        /// <returns><c>true</c> if the content was successfully detected, <c>false</c> otherwise.</returns>
        public static bool DetectQRCodeGridParameters(CameraFrameData frame, IMessageReporter messageReporter)
        {
            // A null frame is reported as "not detected" rather than as an error.
            if (frame == null)
            {
                return false;
            }

            if (messageReporter == null)
            {
                throw new ArgumentNullException(nameof(messageReporter));
            }

            bool detected = false;

            // The scan and the settings update run inside the blocking reporter, so the wait
            // window covers both and the result is read through the captured flag only after it
            // returns.
            messageReporter.RunBlockingWithReporting(() =>
            {
                GridParameters detectedParams = CustomCalibrations.DetectGridParametersFromQr(frame);
                // Settings change only when a grid was decoded; on failure the stored calibration
                // parameters stay as they were.
                if (detectedParams != null)
                {
                    CalibrationParameters calibParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().CalibrationParameters;
                    // The grid type is set to CircleGrid (a grid of the given size) so that the width, height and
                    // spacing read from the QR code are the ones used.
                    calibParams.GridType = CalibrationGridType.CircleGrid;
                    calibParams.GridWidth = detectedParams.GridSize.Width;
                    calibParams.GridHeight = detectedParams.GridSize.Height;
                    calibParams.GridNullableUnitDistanceMm = detectedParams.SpacingMm;

                    // Commit after all four fields are assigned, so the repository receives the
                    // whole grid description at once.
                    SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();

                    detected = true;
                }
            }, PresenterStrings.detectingGridParamsInfo);

            return detected;
        }
    }
}
