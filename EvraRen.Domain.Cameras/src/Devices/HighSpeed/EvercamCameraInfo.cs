/*
 * Holds what is known about one discovered Evercam camera; every value is set through the
 * constructor.
 */
using System.Net;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    internal class EvercamCameraInfo
    {
        public EvercamCameraInfo(IPEndPoint camEndPoint, int installedMemGB, 
            int sensorOperationFreq, EvercamSensorType sensorType)
        {
            CameraEndPoint = camEndPoint;
            InstalledMemoryGB = installedMemGB;
            SensorOperationFreq = sensorOperationFreq;
            SensorType = sensorType;
        }

        public IPEndPoint CameraEndPoint { get; private set; }

        /// <summary>
        /// The fourth byte of the endpoint's address; DeviceCameraInfo uses it to identify the
        /// camera.
        /// </summary>
        public int CameraId => CameraEndPoint.Address.GetAddressBytes()[3];

        public int InstalledMemoryGB { get; }

        public int SensorOperationFreq { get; }

        public EvercamSensorType SensorType { get; }
    }
}
