using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.Testers;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    /// Interface for calibratable services, that have button "Calibrate" in Add/Edit service dialog.
    /// </summary>
    public interface ICalibratableAnalogService
    {
        /// <summary>
        /// True while the service is running.
        /// </summary>
        bool IsRunning { get; }
        /// <summary>
        /// Tells whether calibration is supported, e.g. to show the Calibrate button.
        /// </summary>
        bool CalibrationSupported { get; }

        /// <summary>
        /// Current service state; ErrorMessage describes a failure.
        /// </summary>
        ServiceState ServiceState { get; }
        string ErrorMessage { get; }

        /// <summary>
        /// Calibrates one channel with the given value; channelIndex selects the channel.
        /// </summary>
        void CalibrateChannel(int channelIndex, AnalogCalibrationValue value);
        /// <summary>
        /// Completes calibration after the channels have been calibrated.
        /// </summary>
        void FinalizeCalibration();
    }
}
