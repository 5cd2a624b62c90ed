/*
 * Holds one pylon Camera built from an ICameraInfo and maps the generic shutter, gain, frame rate
 * and AOI properties onto pylon parameters. Parameter names depend on the camera's SFNC version:
 * versions older than 2.0.0 use the Abs and Raw variants. OpenCamera attaches the opened and
 * connection-lost handlers before opening, so the CameraOpened configuration runs on every open,
 * and derived classes extend it by overriding Camera_CameraOpened. Setters raise a
 * property-changed notification after writing, whether or not the write took effect.
 */
using System;
using System.Drawing;
using Basler.Pylon;
using log4net;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using Rectangle = System.Drawing.Rectangle;

namespace EvraRen.Domain.Cameras.Devices
{
    internal abstract class BaslerCameraBase : CameraBase
    {
        protected static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Version Sfnc2_0_0 = new Version(2, 0, 0);
        private readonly Camera _camera;
        private readonly ICameraInfo _cameraInfo;
        private readonly bool _isAvailable;

        protected BaslerCameraBase(ICameraInfo cameraInfo)
        {
            if (cameraInfo == null)
                throw new ArgumentNullException("cameraInfo");

            // Availability is taken once, at construction; a camera that can be opened read-write
            // or read-only counts as available, and any other accessibility does not.
            DeviceAccessibilityInfo accessibility = CameraFinder.GetDeviceAccessibilityInfo(cameraInfo);
            _isAvailable = accessibility == DeviceAccessibilityInfo.OpenReadWrite ||
                           accessibility == DeviceAccessibilityInfo.OpenReadOnly;

            _cameraInfo = cameraInfo;
            _camera = new Camera(cameraInfo);
        }

        protected ICameraInfo CameraInfo
        {
            get { return _cameraInfo; }
        }

        protected Camera Camera
        {
            get { return _camera; }
        }

        /// <summary>
        /// Read from the camera on each use, so the parameter name choices below follow the
        /// connected device.
        /// </summary>
        private Version SfncVersion
        {
            get { return Camera.GetSfncVersion(); }
        }

        #region CameraBase
        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                string modelName = CameraInfo[CameraInfoKey.ModelName];
                string serialNumber = CameraInfo[CameraInfoKey.SerialNumber];
                // Built anew on each read from the stored device info; availability is the value
                // fixed at construction.
                return new DeviceCameraInfo(ActiveCameraDeviceBrandType.Basler, serialNumber, _isAvailable, modelName);
            }
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                return CameraSupportedFeature.ShutterMs | CameraSupportedFeature.GainISO | CameraSupportedFeature.FPS | CameraSupportedFeature.AoiSize | CameraSupportedFeature.AoiPosition;
            }
        }

        public override bool IsOpen
        {
            get { return Camera.IsOpen; }
        }

        #region Shutter Time

        private FloatName ShutterMsParamName
        {
            // Example: a camera reporting SFNC 1.x uses ExposureTimeAbs, and one reporting 2.0.0
            // or later uses ExposureTime.
            get { return (SfncVersion < Sfnc2_0_0) ? PLCamera.ExposureTimeAbs : PLCamera.ExposureTime; }
        }

        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                // The camera works in microseconds and this property in milliseconds, so values
                // are scaled by 0.001; for example, 10,000 µs reads as 10 ms.
                double ms_Min = Camera.Parameters[ShutterMsParamName].GetMinimum() * 0.001;
                double ms_Max = Camera.Parameters[ShutterMsParamName].GetMaximum() * 0.001;
                double ms_Val = Camera.Parameters[ShutterMsParamName].GetValueOrDefault(0) * 0.001;
                return new DecimalValueAndRange { Minimum = (decimal)ms_Min, Maximum = (decimal)ms_Max, Value = (decimal)ms_Val };
            }
            set
            {
                // Scaled back by 1000, so 2.5 ms is written as 2500 µs and rounded to the nearest
                // value the camera accepts.
                Camera.Parameters[ShutterMsParamName].TrySetValue((double)value.Value * 1000, FloatValueCorrection.Nearest);
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }
        #endregion

        #region Gain

        public override DecimalValueAndRange GainISO
        {
            get
            {
                // Gain is exposed as a percentage of the camera's gain range, so the range is
                // always 0 to 100 whatever the device units; the midpoint of the range reads as
                // 50.
                double valPct = (SfncVersion < Sfnc2_0_0)
                                    ? Camera.Parameters[PLCamera.GainRaw].GetValuePercentOfRange()
                                    : Camera.Parameters[PLCamera.Gain].GetValuePercentOfRange();
                return new DecimalValueAndRange { Minimum = 0, Maximum = 100, Value = (decimal)valPct };
            }
            set
            {
                if (SfncVersion < Sfnc2_0_0)
                    Camera.Parameters[PLCamera.GainRaw].TrySetValuePercentOfRange((double)value.Value);
                else
                    Camera.Parameters[PLCamera.Gain].TrySetValuePercentOfRange((double)value.Value);

                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }
        #endregion

        #region FPS

        private FloatName FPSParamName
        {
            get { return (SfncVersion < Sfnc2_0_0) ? PLCamera.AcquisitionFrameRateAbs : PLCamera.AcquisitionFrameRate; }
        }

        private FloatName FPSResultParamName
        {
            get { return (SfncVersion < Sfnc2_0_0) ? PLCamera.ResultingFrameRateAbs : PLCamera.ResultingFrameRate; }
        }
        #endregion

        #region AOI

        public override Rectangle AOI
        {
            get
            {
                var x = (int)Camera.Parameters[PLCamera.OffsetX].GetValueOrDefault(0);
                var y = (int)Camera.Parameters[PLCamera.OffsetY].GetValueOrDefault(0);
                var width = (int)Camera.Parameters[PLCamera.Width].GetValueOrDefault(0);
                var height = (int)Camera.Parameters[PLCamera.Height].GetValueOrDefault(0);
                return new Rectangle(x, y, width, height);
            }
            set
            {
                // AOI geometry cannot change while grabbing, so this throws instead of stopping
                // the camera.
                if (IsRunning)
                    throw new BaslerCameraException("Cannot set AOI property, camera is running.");

                // Offsets go to their minimum first so the new width and height fit the sensor;
                // with offset X at 100 on a 1920-wide sensor, a width of 1920 can only be set once
                // offset X is back at 0.
                Camera.Parameters[PLCamera.OffsetX].TrySetToMinimum();
                Camera.Parameters[PLCamera.OffsetY].TrySetToMinimum();

                Camera.Parameters[PLCamera.Width].TrySetValue(value.Width, IntegerValueCorrection.Nearest);
                Camera.Parameters[PLCamera.Height].TrySetValue(value.Height, IntegerValueCorrection.Nearest);
                // Offsets are applied last, after the size, and each value is rounded to the
                // nearest one the camera accepts.
                Camera.Parameters[PLCamera.OffsetX].TrySetValue(value.X, IntegerValueCorrection.Nearest);
                Camera.Parameters[PLCamera.OffsetY].TrySetValue(value.Y, IntegerValueCorrection.Nearest);

                FirePropertyChanged(LiveCameraPropertyName.AOI);
            }
        }
        #endregion

        /// <summary>
        /// The range comes from the settable frame rate parameter but the value comes from the
        /// resulting frame rate, so it shows what the camera achieves rather than what was
        /// requested.
        /// </summary>
        protected override DecimalValueAndRange GetFps()
        {
            double value_Min = Camera.Parameters[FPSParamName].GetMinimum();
            double value_Max = Camera.Parameters[FPSParamName].GetMaximum();
            double value_Val = Camera.Parameters[FPSResultParamName].GetValueOrDefault(0);
            return new DecimalValueAndRange { Minimum = (decimal)value_Min, Maximum = (decimal)value_Max, Value = (decimal)value_Val };
        }

        protected override void SetFpsToCamera(decimal fps)
        {
            // fps is narrowed to float before writing, and the notification fires even if the
            // camera refused the value.
            Camera.Parameters[FPSParamName].TrySetValue((float)fps, FloatValueCorrection.Nearest);
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override void OpenCamera()
        {
            // Opening twice throws; otherwise the handlers below would be attached a second time.
            if (IsOpen)
                throw new BaslerCameraException("Camera device is already open.");

            // Subscribed before Open so that Camera_CameraOpened runs as part of opening and
            // configures the device.
            Camera.CameraOpened += Camera_CameraOpened;
            Camera.ConnectionLost += Camera_ConnectionLost;
            Camera.Open();
        }

        public override void CloseCamera()
        {
            // Handlers are detached after Close, so calling CloseCamera and then OpenCamera
            // attaches them exactly once again.
            Camera.Close();
            Camera.CameraOpened -= Camera_CameraOpened;
            Camera.ConnectionLost -= Camera_ConnectionLost;
        }

        protected virtual void Camera_CameraOpened(object sender, EventArgs e)
        {
            // Starts from pylon's continuous acquisition configuration; the steps below then
            // adjust it.
            Configuration.AcquireContinuous(sender, e);

            // Set trigger mode to 'acquisition start trigger'
            if (Camera.Parameters[PLCamera.TriggerSelector].TrySetValue(PLCamera.TriggerSelector.AcquisitionStart))
            {
                Camera.Parameters[PLCamera.TriggerMode].TrySetValue(PLCamera.TriggerMode.Off);
            }

            // Exposure auto should be switched off. Users can change exposure time manually only. Using exposure auto also leads 
            // to lags (optical + processing) and in camera sync it causes problems.
            Camera.Parameters[PLCamera.ExposureAuto].TrySetValue(PLCamera.ExposureAuto.Off);

            // Also switch gain auto off for the same reasons as for exposure auto.
            Camera.Parameters[PLCamera.GainAuto].TrySetValue(PLCamera.GainAuto.Off);

            // Set to all gains at once.
            Camera.Parameters[PLCamera.GainSelector].TrySetValue(PLCamera.GainSelector.All);

            // To use whole framerate capability set this property to false.
            Camera.Parameters[PLCamera.AcquisitionFrameRateEnable].TrySetValue(true);

        }

        private void Camera_ConnectionLost(object sender, EventArgs e)
        {
            // Runs on the thread that raises the connection-lost event, where nothing handles
            // exceptions, so the loss is logged.
            _log.Error("Basler camera - connection lost!");
        }

        protected override void Release()
        {
            // Disposes the pylon Camera created in the constructor.
            Camera.Dispose();
        }
        #endregion
    }
}
