using System;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    /// <summary>
    /// A camera that records a sequence into its own memory on a trigger; the frames are fetched
    /// afterwards.
    /// </summary>
    public interface IHighSpeedCamera : IPropertyCamera
    {
        int MaxSequenceLength { get; }
        void ReadyCameraRecording(int sequenceLength, int preTriggerLength);
        void TriggerCameraRecording();
        void CancelCameraRecording();
        CountedRef<CameraFrameData> RetrieveHSFrame(int frameNum);

        event EventHandler<FramesExposedEventArgs> FramesExposed;
    }
}
