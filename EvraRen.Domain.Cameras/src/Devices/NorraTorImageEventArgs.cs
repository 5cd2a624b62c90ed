/*
 * Carries one converted frame and its optional timestamp from the image listener to the camera's
 * capture handler.
 */
using System;
using SpinnakerNET;

namespace EvraRen.Domain.Cameras.Devices
{
    class NorraTorImageEventArgs:EventArgs
    {
        public NorraTorImageEventArgs(double? timestamp, IManagedImage image)
        {
            Timestamp = timestamp;
            Image = image;
        }

        public double? Timestamp { get; private set; }
        public IManagedImage Image { get; private set; }
    }
}
