// Stand-in for the Evercam high-speed camera API, which no registry serves: only the members 004's
// Evercam driver calls, in the namespace the driver names it in, compiled into 004 (it uses 004's
// CameraStatus and RecordingStoppedEventArgs). It is a device API and finds no camera: FindCameras
// lists none, and a command sent to a camera end point gets no answer (TimeoutException), so no
// status, recording or image packet (MessageReceived) ever comes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    internal enum EvercamSensorType : byte
    {
        Color = 3,
    }

    internal class CameraInitParameters
    {
        public double FPS { get; set; }
        public double ShutterMs { get; set; }
        public int Gain { get; set; }
        public Rectangle AOI { get; set; }
        public bool IsSlaveCamera { get; set; }
        public bool ExternalSyncActive { get; set; }
        public int RecordedSequenceLength { get; set; }
        public int PostTriggerLength { get; set; }
    }

    internal static class Evercam
    {
        /// <summary>
        /// The sensor's gain steps, as the camera reports them; with no camera there are none.
        /// </summary>
        public static readonly double[] GainSensorValues = new double[0];

        /// <summary>Image packets and replies from the cameras.</summary>
        public static event EventHandler<PointToMultipointMsgReceivedEventArgs<byte[]>> MessageReceived;

        /// <summary>Raised when a camera reports that its recording stopped.</summary>
        public static event EventHandler<RecordingStoppedEventArgs> RecordingStopped;

        /// <summary>The cameras that answer on the network: none here.</summary>
        public static IEnumerable<EvercamCameraInfo> FindCameras()
        {
            return new EvercamCameraInfo[0];
        }

        public static CameraStatus InitCamera(CameraInitParameters parameters, IPEndPoint camera) { throw NoAnswer(camera); }
        public static CameraStatus GetCameraStatus(IPEndPoint camera) { throw NoAnswer(camera); }
        public static void StartRecording(IPEndPoint camera) { throw NoAnswer(camera); }
        public static void StopRecording(IPEndPoint camera) { throw NoAnswer(camera); }
        public static void Play(int frameNumber, IPEndPoint camera) { throw NoAnswer(camera); }

        private static TimeoutException NoAnswer(IPEndPoint camera)
        {
            return new TimeoutException("No Evercam camera answers at " + camera + ".");
        }
    }
}
