/*
 * Wraps a ManagedPTPCamera supplied by the caller and forwards its new-frame events as gray frames
 * while running. Opening attaches the handler, turns color output off, sets a 500 ms period and
 * starts the device. Starting and stopping restart and stop the device, and closing stops it and
 * detaches the handler. Frame rate is expressed through the device's PeriodMs, and shutter is not
 * supported. Only external-trigger sync can be switched, and only while the camera is open and not
 * running.
 */
using System;
using System.Drawing;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using ManagedCameraLib;

namespace EvraRen.Domain.Cameras.Devices
{
    internal sealed class PTPCamera : CameraBase, IHardwareSynchronizable
    {
        private readonly ManagedPTPCamera _camera;
        private int _frameCount;
        
        public PTPCamera(ManagedPTPCamera cam)
        {
            _camera = cam;
        }

        private void Camera_OnNewFrame(object sender, EventArgs e)
        {
            var timeStampSeconds = PerfCounter.Instance.Seconds;
            var frameTime = DateTime.Now;
            // Frames the device sends while not running are dropped and do not advance
            // _frameCount, so ids stay consecutive. This includes frames sent after OpenCamera
            // starts the device.
            if(false == IsRunning)
            {
                return;
            }
            _frameCount++;
            // Only the gray Data buffer is filled, sized from the device's Width and Height.
            using(var data = CameraFrameData.CreateCountedRef(MaxFrameSize.Width, MaxFrameSize.Height, false))
            {
                _camera.CopyFrame(data.Value.Data);
                var frameInfo = new CameraFrameInfo(_frameCount, frameTime, timeStampSeconds);
                FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, data));
            }
        }

        protected override void Release()
        {
            if(_camera != null)
            {
                _camera.Dispose();
            }            
        }

        public override Size MaxFrameSize
        {
            get
            {
                return new Size(_camera.Width, _camera.Height);
            }
        }

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                //Device name
                var cameraName = _camera.Name + " " + _camera.Index;
                return new DeviceCameraInfo(ActiveCameraDeviceBrandType.PTP, 
                                            cameraName,
                                            true,
                                            cameraName,
                                            false, 0);
            }
        }

        /// <summary>
        /// The feature set is the same whether the camera is open or running.
        /// </summary>
        public override CameraSupportedFeature SupportedFeaturesWhenRunning
        {
            get { return SupportedFeaturesWhenOpen; }
        }

        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                // Returns an empty range object, and the setter discards any value.
                return new DecimalValueAndRange();
            }
            set
            {
                //never supported by this camera
            }
        }
        
        public CameraSyncMode SupportedSyncModes
        {
            get { return CameraSyncMode.ExternalTrigger; }
        }

        public void SetFwBusSyncOn(bool broadcast)
        {
            throw new InvalidOperationException("Device does not support this synchronization mode.");
        }

        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            throw new InvalidOperationException("Device does not support this synchronization mode.");
        }

        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            throw new InvalidOperationException("Device does not support this synchronization mode.");
        }

        /// <summary>
        /// Checks that the camera is open and not running, then sets the device's ExternalSync
        /// flag; SetSyncOff clears it under the same check.
        /// </summary>
        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged();
            _camera.ExternalSync = true;
        }

        public void SetSyncOff()
        {
            ThrowWhenSyncCannotBeChanged();
            _camera.ExternalSync = false;
        }

        private void ThrowWhenSyncCannotBeChanged()
        {
            if(IsOpen == false || IsRunning)
            {
                throw new InvalidOperationException("Camera must be open and not running.");
            }
        }

        public override void OpenCamera()
        {
            _camera.ColorOutput = false;
            _camera.OnNewFrame += Camera_OnNewFrame;
            // A 500 ms gap between frames is 2 fps, which GetFps reports as 1000 / 500 = 2.
            _camera.PeriodMs = 500;
            _camera.StartCamera();
            IsOpen = true;
        }

        public override void CloseCamera()
        {
            _camera.StopCamera();
            _camera.OnNewFrame -= Camera_OnNewFrame;
            IsOpen = false;
        }

        protected override void OnRequestStart()
        {
            _camera.StartCamera();
            IsRunning = true;
        }

        protected override void OnRequestStop()
        {
            _camera.StopCamera();
            IsRunning = false;
        }

        /// <summary>
        /// Derived from the period, so PeriodMs 500 gives 2 fps; the 0.1 to 10 range is fixed.
        /// </summary>
        protected override DecimalValueAndRange GetFps()
        {
            return new DecimalValueAndRange
            {
                Minimum = 0.1m, 
                Maximum = 10, 
                Value = 1000 / (decimal)_camera.PeriodMs
            };
        }

        protected override void SetFpsToCamera(decimal fps)
        {
            // The integer cast truncates: 3 fps gives 333 ms, which reads back as about 3.003 fps.
            // A value of 0 fps throws DivideByZeroException from the decimal division, and no
            // property change is raised here.
            _camera.PeriodMs = (int)(1000 / fps);
        }
    }
}
