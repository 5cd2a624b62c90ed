/*
 * Carries the frame count that a camera reports through its FramesExposed event after a recording.
 */
using System;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    public class FramesExposedEventArgs : EventArgs
    {
        public FramesExposedEventArgs(int recordedFrameCount)
        {
            RecordedFrameCount = recordedFrameCount;
        }

        public int RecordedFrameCount { get; private set; }
    }
}
