/*
 * Adapts a WebCamera device to CameraBase, turning each of its OnNewFrame callbacks into a frame
 * that carries an 8-bit gray image and an RGB image, both converted from YUV411. The handler is
 * attached in OpenCamera and detached in CloseCamera, while the device's StartCamera and
 * StopCamera bracket the running state. Frames that arrive while not running are counted but not
 * fired. Frame size, shutter, gain and FPS are read from and written to the device directly, and
 * the reported ranges are fixed.
 */
using System;
using System.Drawing;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using ManagedCameraLib;

namespace EvraRen.Domain.Cameras.Devices
{
    /// <summary>
    /// A DirectShow camera.
    /// </summary>
    internal sealed class DirectShowCamera : CameraBase
    {
        private readonly WebCamera _camera;
        private int _frameCount;

        internal DirectShowCamera(int cameraIndex, 
                                  int defaultWidth, 
                                  int defaultHeight, 
                                  bool isMaxResolution,
                                  double fps)
        {
            // If the WebCamera cannot be created, Dispose runs before the exception is rethrown
            // and _camera stays null, which is why Release checks for null.
            try
            {
                _camera = new WebCamera(cameraIndex, defaultWidth, defaultHeight, isMaxResolution) { FPS = fps };
            }
            catch(Exception)
            {
                Dispose();
                throw;
            }
        }

        private void Camera_OnNewFrame(object sender, CameraEventArgs e)
        {
            // Timestamps are taken first, before any copying, so they mark when the callback
            // arrived.
            var timeStampSeconds = PerfCounter.Instance.Seconds;
            var frameTime = DateTime.Now;
            // Incremented before the IsRunning check, so frames dropped while not running still
            // use up ids. After a stop and restart, ids continue from the old count with gaps.
            _frameCount++;
            if(false == IsRunning)
            {
                return;
            }

            var frameInfo = new CameraFrameInfo(_frameCount, frameTime, timeStampSeconds);

            // The true flag goes with filling RGBData below. The buffer takes the device's current
            // Width and Height through MaxFrameSize.
            using(var data = CameraFrameData.CreateCountedRef(MaxFrameSize.Width, MaxFrameSize.Height, true))
            {
                // Both conversions read the same device frame, once into the gray Data buffer and
                // once into RGBData.
                _camera.CopyFrameData(ImageConversionMethod.YUV411To8BitGray, true, data.Value.Data);
                _camera.CopyFrameData(ImageConversionMethod.YUV411To8BitRGBData, true, data.Value.RGBData);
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

        /// <summary>
        /// Queried from the device on each call, so it follows whatever Width and Height the device
        /// currently reports.
        /// </summary>
        public override Size MaxFrameSize
        {
            get
            {
                return new Size(_camera.Width, _camera.Height);
            }
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                return CameraSupportedFeature.ShutterMs
                     | CameraSupportedFeature.GainISO
                     | CameraSupportedFeature.FPS
                     | CameraSupportedFeature.ConfigurationDialog
                     | CameraSupportedFeature.AoiSize
                     | CameraSupportedFeature.AoiPosition;
            }
        }

        /// <summary>
        /// Same as when open but without FPS, so frame rate is offered for change only while not
        /// running.
        /// </summary>
        public override CameraSupportedFeature SupportedFeaturesWhenRunning
        {
            get
            {
                return CameraSupportedFeature.ShutterMs
                     | CameraSupportedFeature.GainISO
                     | CameraSupportedFeature.ConfigurationDialog
                     | CameraSupportedFeature.AoiSize
                     | CameraSupportedFeature.AoiPosition;
            }
        }

        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                return new DecimalValueAndRange
                {
                    Minimum = 0, //whatever DirectShow API gives
                    Maximum = 1000, //whatever DirectShow API gives
                    Value = (decimal)_camera.ShutterMs //whatever DirectShow API gives
                };
            }
            set
            {
                _camera.ShutterMs = (double)value.Value;
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        public override DecimalValueAndRange GainISO
        {
            get
            {
                // Value is the device gain as an integer. The 0 to 100000 range is fixed, not read
                // from the device.
                return new DecimalValueAndRange
                {
                    Minimum = 0, //whatever DirectShow API gives
                    Maximum = 100000, //whatever DirectShow API gives
                    Value = _camera.Gain //whatever DirectShow API gives
                };
            }
            // Math.Floor(x + 0.5) rounds halves upward: 2.4 becomes 2, 2.5 becomes 3, and -2.5
            // becomes -2.
            set
            {
                //this camera cannot handle decimals, rounding to nearest
                _camera.Gain = (int)Math.Floor(value.Value + 0.5m);
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        /// <summary>
        /// Value comes from the device, but the 0.1 to 100 range is fixed.
        /// </summary>
        protected override DecimalValueAndRange GetFps()
        {
            return new DecimalValueAndRange
            {
                //whatever DirectShow API gives
                Value = (decimal)_camera.FPS,
                //whatever DirectShow API gives
                Minimum = .1m,
                Maximum = 100
            };
        }

        protected override void SetFpsToCamera(decimal fps)
        {
            _camera.FPS = (double)fps;
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                var name = _camera.CameraName + " " + _camera.Index;
                return new DeviceCameraInfo(
                        ActiveCameraDeviceBrandType.DirectShow,
                        name,
                        true,
                        name,
                        false, 0);
            }
        }

        public override void ShowConfigDialog()
        {
            _camera.DisplayCameraPropertiesDialog();
        }

        /// <summary>
        /// Opening an instance that is already open throws IOException. The handler is attached
        /// here, so no frames reach this class before opening.
        /// </summary>
        public override void OpenCamera()
        {
            if(IsOpen)
            {
                throw new System.IO.IOException("Camera device is already being used by another process.");
            }
            _camera.OnNewFrame += Camera_OnNewFrame;
            IsOpen = true;
        }

        /// <summary>
        /// Has no state checks. Closing detaches the handler even while running, after which no
        /// more frames are fired.
        /// </summary>
        public override void CloseCamera()
        {
            _camera.OnNewFrame -= Camera_OnNewFrame;
            IsOpen = false;
        }

        /// <summary>
        /// The device starts before IsRunning is set, so frames that arrive in between are counted
        /// but dropped.
        /// </summary>
        protected override void OnRequestStart()
        {
            _camera.StartCamera();
            IsRunning = true;
        }

        protected override void OnRequestStop()
        {
            // IsRunning is cleared first, so frames that arrive while the device stops are
            // dropped.
            IsRunning = false;
            _camera.StopCamera();
        }
    }
}
