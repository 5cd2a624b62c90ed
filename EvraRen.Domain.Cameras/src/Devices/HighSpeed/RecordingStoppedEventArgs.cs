using System;
using System.Net;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    /// <summary>
    /// Implements synchronisation after exposure when stop recording
    /// command is send to all devices connected to Evercam trigger.
    /// Receiving RecordingStopped event from all camera devices 
    /// implies end of exposure.
    /// </summary>
    internal class RecordingStoppedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the status reported when a recording stopped, including the real start and end
        /// frames.
        /// </summary>
        internal RecordingStoppedEventArgs(IPEndPoint cameraEndPoint, CameraStatus status)
        {
            CameraEndPoint = cameraEndPoint;
            Status = status;
        }

        internal IPEndPoint CameraEndPoint { get; private set; }

        internal CameraStatus Status { get; private set; }
    }
}
