/*
 * Declares a modal, closeable capture dialog whose read-write properties carry the frame rate with
 * its range, frame limits, camera count, sequence length unit and pretrigger percentage between
 * view and presenter, plus calls that report a finished recording and show a frame.
 */
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the high-speed capture tool.
    /// </summary>
    public interface IHighSpeedCaptureToolView : IModalDialog, ICloseableWindowView, IDisposable
    {
        DecimalValueAndRange Fps { get; set; }

        int MaxRecordedFrames { get; set; }

        int SequenceLengthInFrames { get; set; }

        int CameraCount { get; set; }

        SequenceLengthUnit SequenceLengthUnit { get; set; }

        PretriggerLengthPercentage PretriggerLengthPercentage { get; set; }

        void NotifyRecordingFinished(int recordedFramesCount);
        void DisplayFrame(CameraFrameData frame);
    }
}
