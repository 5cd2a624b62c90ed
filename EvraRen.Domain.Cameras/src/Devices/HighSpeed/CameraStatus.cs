using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    /// <summary>
    /// Field order and packing must match the camera's status layout; reordering or resizing fields
    /// breaks decoding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct CameraStatus
    {
        internal Byte SensorType;
        internal Byte SensorRevision;
        internal Byte SensorOperationFreq;      // Operation Frequency in MHz 

        internal Byte MemoryGb;                 // memory in GB

        internal int SerialNumber;              // camera serial number

        internal int SensorGain;

        internal Rectangle AOI;

        internal double FPS;

        internal double ShutterMs;

        internal Byte ModeControl;

        internal int StartFrame;
        internal int EndFrame;

        internal int PostTriggerLength;

        // Delay in microseconds between two ethernet packets
        internal int PacketDelay;

        internal byte CameraMode;

        internal int RealStartFrame;
        internal int RealEndFrame;

        /// <summary>
        /// Gets value indicating whether camera is slave camera.
        /// </summary>
        internal bool IsSlaveCamera => (ModeControl & 0x01) == 0x01;
    }
}
