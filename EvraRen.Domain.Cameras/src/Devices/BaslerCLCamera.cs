/*
 * Wraps a Basler Camera Link device on top of the shared Basler base and exposes its port
 * identifier as the serial port name. The constructor accepts only devices reporting the Camera
 * Link device type. Grabbing start and stop and every hardware sync setter except SetSyncOff throw
 * NotSupportedException, so this class cannot stream or synchronise the camera.
 */
using Basler.Pylon;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Cameras.Devices
{
    class BaslerCLCamera : BaslerCameraBase, ICameraLinkCamera
    {
        public BaslerCLCamera(ICameraInfo cameraInfo)
            : base(cameraInfo)
        {
            // The base constructor has already created the Camera object when this check runs; any
            // other device type makes construction fail with ArgumentException.
            if(cameraInfo[CameraInfoKey.DeviceType] != "BaslerCameraLink")
                throw new System.ArgumentException("Device is not Camera Link camera!");

        }

        public string SerialPortName
        {
            get { return CameraInfo[CameraInfoKey.PortID]; }
        }

        #region IPropertyCamera
        public new bool SupportsDataFlowEvaluation
        {
            get { return true; }
        }
        #endregion IPropertyCamera

        #region IHardwareSynchronizable implementation

        public CameraSyncMode SupportedSyncModes
        {
            get { return CameraSyncMode.None; }
        }

        public void SetFwBusSyncOn(bool broadcast)
        {
            throw new System.NotSupportedException();
        }

        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            throw new System.NotSupportedException();
        }

        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            throw new System.NotSupportedException();
        }

        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Left empty rather than throwing, so callers that turn sync off do not fail on this
        /// device.
        /// </summary>
        public void SetSyncOff()
        {
            // not supported in BCL cameras
        }
        #endregion

        #region CameraBase
        protected override void OnRequestStart()
        {
            throw new System.NotSupportedException();
        }

        protected override void OnRequestStop()
        {
            throw new System.NotSupportedException();
        }

        protected override void Release()
        {
        }
        #endregion CameraBase
    }
}
