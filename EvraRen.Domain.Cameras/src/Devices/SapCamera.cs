/*
 * Drives a camera through the Sapera acquisition-device API by reading and writing named device
 * features for identity, exposure, gain, frame rate, AOI and hardware trigger. The constructor
 * creates the device, and OpenCamera must run next: it creates the shared `_feature` object, which
 * the range-reading getters and `GetValidFeatureValue` fill through `GetFeatureInfo`. OpenCamera
 * then reads the sensor size and current AOI and asks the base class to build the frame buffer and
 * transfer. While trigger mode is "On", the frame rate lives only in `_extTriggerFps`, which
 * `SetExternalSyncOn`, `GetFps` and `SetFpsToCamera` share. Any AOI change tears down and rebuilds
 * the buffer and transfer around the feature writes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using DALSA.SaperaLT.SapClassBasic;

#endregion

namespace EvraRen.Domain.Cameras.Devices
{
    [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
    [SuppressMessage("ReSharper", "AccessToStaticMemberViaDerivedType")]
    internal sealed class SapCamera : SaperaBase, IHardwareSynchronizable
    {
        #region Constructors

        /// <summary>
        /// Binds to device index 0 on the named server and throws if the device object cannot be
        /// created, so a constructed instance always holds a created `_acqDevice`.
        /// </summary>
        public SapCamera(string serverName)
        {
            _location = new SapLocation(serverName, 0);
            _acqDevice = new SapAcqDevice(_location);
            if (!_acqDevice.Create())
                throw new InvalidOperationException("Error during SapAcqDevice creation!");
        }

        #endregion

        #region PropertyCamera Members

        /// <summary>
        /// Both features are checked up front, so a device lacking either one throws
        /// ArgumentException before any value is read.
        /// </summary>
        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                CheckFeatureAvailability(DeviceIdFeature, ModelNameFeature);

                string deviceId;
                _acqDevice.GetFeatureValue(DeviceIdFeature, out deviceId);

                string modelName;
                _acqDevice.GetFeatureValue(ModelNameFeature, out modelName);

                return new DeviceCameraInfo(ActiveCameraDeviceBrandType.Sapera, deviceId, true, modelName, false, 0);
            }
        }

        /// <summary>
        /// The set is fixed in code, not queried from the device.
        /// </summary>
        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                return CameraSupportedFeature.ShutterMs | CameraSupportedFeature.GainISO | CameraSupportedFeature.FPS |
                       CameraSupportedFeature.AoiSize | CameraSupportedFeature.AoiPosition;
            }
        }

        #endregion

        #region IHardwareSynchronizable Members

        /// <summary>
        /// External trigger is the only mode offered; the FireWire-bus, master and slave variants
        /// below throw unconditionally.
        /// </summary>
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
        /// Requires an open, stopped camera. The current rate is captured before trigger mode is
        /// switched on, because from then on `GetFps` reports `_extTriggerFps` instead of the
        /// device's frame-rate feature.
        /// </summary>
        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged();

            CheckFeatureAvailability(TriggerModeFeature, TriggerSourceFeature, TriggerActivationFeature);
            _extTriggerFps = (double)GetFps().Value;

            // Unknown pin numbers fall back to pin 0, so pin 5 gives "Line1", the same as pin 0.
            string triggerSource = PinNumberToLineStringMapper.ContainsKey(slavePars.InputPinNumber)
                                       ? PinNumberToLineStringMapper[slavePars.InputPinNumber]
                                       : PinNumberToLineStringMapper[0];
            string triggerActivation = slavePars.RisingNotFalling ? "RisingEdge" : "FallingEdge";

            _acqDevice.SetFeatureValue(TriggerModeFeature, "On");
            _acqDevice.SetFeatureValue(TriggerSourceFeature, triggerSource);
            _acqDevice.SetFeatureValue(TriggerActivationFeature, triggerActivation);
        }

        /// <summary>
        /// After this, `GetFps` and `SetFpsToCamera` use the device frame-rate feature again.
        /// </summary>
        public void SetSyncOff()
        {
            ThrowWhenSyncCannotBeChanged();

            CheckFeatureAvailability(TriggerModeFeature);
            _acqDevice.SetFeatureValue(TriggerModeFeature, "Off");
        }

        /// <summary>
        /// Sync changes are allowed only when open and not running; a closed camera or a running
        /// one throws.
        /// </summary>
        private void ThrowWhenSyncCannotBeChanged()
        {
            if (!IsOpen || IsRunning)
                throw new InvalidOperationException("Camera must be open and not running.");
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Created in the constructor and destroyed in `Release`; every feature read and write goes
        /// through it.
        /// </summary>
        private SapAcqDevice _acqDevice;
        /// <summary>
        /// Scratch feature-info object, null until OpenCamera and again after CloseCamera; each
        /// `GetFeatureInfo` call overwrites it, so a range must be read out before the next call
        /// refills it.
        /// </summary>
        private SapFeature _feature;

        private const int InputTriggerDelayUs = 50;

        private const string DeviceIdFeature = "DeviceID";
        private const string ModelNameFeature = "DeviceModelName";
        private const string TriggerModeFeature = "TriggerMode";
        private const string TriggerSourceFeature = "TriggerSource";
        private const string TriggerActivationFeature = "TriggerActivation";

        private const string ExposureTimeFeature = "ExposureTimeAbs";
        private const string GainFeature = "GainRaw";
        private const string FrameRateFeature = "AcquisitionFrameRateAbs";
        private const string TriggerDelayFeature = "TriggerDelayAbs";

        /// <summary>
        /// Frame rate reported and kept while trigger mode is on; the device frame-rate feature is
        /// not written in that mode.
        /// </summary>
        private double _extTriggerFps;

        /// <summary>
        /// Shutter in miliseconds.
        /// </summary>
        public override DecimalValueAndRange ShutterMs
        {
            // Device values are divided by 1000 to give milliseconds, e.g. 20000 becomes 20.
            get
            {
                CheckFeatureAvailability(ExposureTimeFeature);

                double expTime;
                _acqDevice.GetFeatureValue(ExposureTimeFeature, out expTime);

                // Refills the shared `_feature` with exposure limits; this throws unless
                // OpenCamera has created `_feature`.
                _acqDevice.GetFeatureInfo(ExposureTimeFeature, _feature);

                double expTimeMin;
                _feature.GetValueMin(out expTimeMin);

                double expTimeMax;
                _feature.GetValueMax(out expTimeMax);

                return new DecimalValueAndRange
                {
                    Minimum = (decimal)expTimeMin / 1000,
                    Maximum = (decimal)expTimeMax / 1000,
                    Value = (decimal)expTime / 1000
                };
            }
            // Only `value.Value` is used; Minimum and Maximum are ignored. 2.5 ms is written as
            // 2500.
            set
            {
                CheckFeatureAvailability(ExposureTimeFeature);

                _acqDevice.SetFeatureValue(ExposureTimeFeature, (double)(value.Value * 1000));
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        /// <summary>
        /// Gain is an integer feature; its raw value and limits are passed through unscaled.
        /// </summary>
        public override DecimalValueAndRange GainISO
        {
            get
            {
                CheckFeatureAvailability(GainFeature);

                int gain;
                _acqDevice.GetFeatureValue(GainFeature, out gain);

                _acqDevice.GetFeatureInfo(GainFeature, _feature);

                int gainMin;
                _feature.GetValueMin(out gainMin);

                int gainMax;
                _feature.GetValueMax(out gainMax);

                return new DecimalValueAndRange
                {
                    Minimum = gainMin,
                    Maximum = gainMax,
                    Value = gain
                };
            }
            set
            {
                CheckFeatureAvailability(GainFeature);
                // The decimal-to-int cast truncates toward zero, so a request of 3.7 writes 3.
                _acqDevice.SetFeatureValue(GainFeature, (int)value.Value);
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        /// <summary>
        /// Outside trigger mode this reports the device frame-rate feature and its range. In
        /// trigger mode the value is `_extTriggerFps` and the maximum is capped by how long one
        /// exposure plus trigger delay takes.
        /// </summary>
        protected override DecimalValueAndRange GetFps()
        {
            CheckFeatureAvailability(TriggerModeFeature);
            CheckFeatureAvailability(FrameRateFeature);

            double fps;
            _acqDevice.GetFeatureValue(FrameRateFeature, out fps);

            // Frame-rate min and max are copied into locals here, before the `ShutterMs` call
            // below refills the shared `_feature` with exposure limits.
            _acqDevice.GetFeatureInfo(FrameRateFeature, _feature);

            double fpsMin;
            _feature.GetValueMin(out fpsMin);

            double fpsMax;
            _feature.GetValueMax(out fpsMax);

            string mode;
            _acqDevice.GetFeatureValue(TriggerModeFeature, out mode);
            if (mode == "On")
            {
                double triggerDelayUs;
                _acqDevice.GetFeatureValue(TriggerDelayFeature, out triggerDelayUs);
                // Adds the fixed offset to the device delay and converts to milliseconds: 100 + 50
                // = 150 gives 0.15 ms.
                double trigerDelayMs = (triggerDelayUs + InputTriggerDelayUs) / 1000;

                // Caps the maximum at one frame per exposure plus delay: with 10 ms shutter and
                // 0.15 ms delay, 1000 / 10.15 gives about 98.5 fps.
                fpsMax = Math.Min(fpsMax, 1000 / ((double)ShutterMs.Value + trigerDelayMs));
                fps = _extTriggerFps;
            }

            return new DecimalValueAndRange
            {
                Minimum = (decimal)fpsMin,
                Maximum = (decimal)fpsMax,
                Value = (decimal)fps
            };
        }

        /// <summary>
        /// Reads the trigger mode to decide where the rate goes: in trigger mode only the stored
        /// value changes, otherwise the device feature is written.
        /// </summary>
        protected override void SetFpsToCamera(decimal fps)
        {
            CheckFeatureAvailability(FrameRateFeature);

            string mode;
            _acqDevice.GetFeatureValue(TriggerModeFeature, out mode);
            if (mode == "On")
                _extTriggerFps = (double)fps;
            else
                _acqDevice.SetFeatureValue(FrameRateFeature, (double)fps);

            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        private const string AOIWidthFeature = "Width";
        private const string AOIHeightFeature = "Height";
        private const string OffsetXFeature = "OffsetX";
        private const string OffsetYFeature = "OffsetY";

        /// <summary>
        /// Cached device AOI, refreshed by OpenCamera and by each AOI set. The setter compares
        /// against it, so it must hold the device's current geometry.
        /// </summary>
        private Rectangle _aoi;

        private const string FrameWidthFeature = "SensorWidth";
        private const string FrameHeightFeature = "SensorHeight";

        /// <summary>
        /// Maps trigger input pin numbers to line names used by the TriggerSource feature.
        /// </summary>
        private readonly Dictionary<int, string> PinNumberToLineStringMapper = new Dictionary<int, string>
        {
            { 0, "Line1" },
            { 1, "Line2" }
        };

        public override Rectangle AOI
        {
            get { return _aoi; }
            // Frees the buffer first because it is sized to the old AOI. Each axis is written in
            // an order chosen by comparing the new offset with the cached one: with cached X 100
            // and new X 200, width is written before OffsetX; otherwise OffsetX goes first. Every
            // value is snapped to its increment and clamped by `GetValidFeatureValue`.
            set
            {
                CheckFeatureAvailability(AOIWidthFeature, AOIHeightFeature, OffsetXFeature, OffsetYFeature);
                ReleaseBufferAndTransfer();
                if (value.X > _aoi.X)
                {
                    _acqDevice.SetFeatureValue(AOIWidthFeature, GetValidFeatureValue(AOIWidthFeature, value.Width));
                    _acqDevice.SetFeatureValue(OffsetXFeature, GetValidFeatureValue(OffsetXFeature, value.X));
                }
                else
                {
                    _acqDevice.SetFeatureValue(OffsetXFeature, GetValidFeatureValue(OffsetXFeature, value.X));
                    _acqDevice.SetFeatureValue(AOIWidthFeature, GetValidFeatureValue(AOIWidthFeature, value.Width));
                }
                if (value.Y > _aoi.Y)
                {
                    _acqDevice.SetFeatureValue(AOIHeightFeature, GetValidFeatureValue(AOIHeightFeature, value.Height));
                    _acqDevice.SetFeatureValue(OffsetYFeature, GetValidFeatureValue(OffsetYFeature, value.Y));
                }
                else
                {
                    _acqDevice.SetFeatureValue(OffsetYFeature, GetValidFeatureValue(OffsetYFeature, value.Y));
                    _acqDevice.SetFeatureValue(AOIHeightFeature, GetValidFeatureValue(AOIHeightFeature, value.Height));
                }
                // The rectangle is read back from the device rather than taken from `value`, so
                // `_aoi` holds the snapped and clamped values actually applied.
                int width;
                _acqDevice.GetFeatureValue(AOIWidthFeature, out width);
                int height;
                _acqDevice.GetFeatureValue(AOIHeightFeature, out height);
                int offsetX;
                _acqDevice.GetFeatureValue(OffsetXFeature, out offsetX);
                int offsetY;
                _acqDevice.GetFeatureValue(OffsetYFeature, out offsetY);
                _aoi = new Rectangle(offsetX, offsetY, width, height);
                // The buffer is rebuilt from the `AOI` getter, so `_aoi` must be updated before
                // this call.
                InitializeBufferAndTransfer();
                FirePropertyChanged(LiveCameraPropertyName.AOI);
            }
        }

        /// <summary>
        /// Creates `_feature` first, because the following reads depend on it. Reads the sensor
        /// size into MaxFrameSize and the current AOI into `_aoi`, then builds the buffer from that
        /// AOI. IsOpen is set last, so a throw along the way leaves the camera reported as closed.
        /// </summary>
        public override void OpenCamera()
        {
            if (IsOpen)
                throw new IOException("Camera device is already opened!");

            _feature = new SapFeature(_location);
            if (!_feature.Create())
                throw new InvalidOperationException("Error during SapFeature creation!");

            CheckFeatureAvailability(FrameWidthFeature, FrameHeightFeature);
            int frameWidth;
            _acqDevice.GetFeatureValue(FrameWidthFeature, out frameWidth);
            int frameHeight;
            _acqDevice.GetFeatureValue(FrameHeightFeature, out frameHeight);
            MaxFrameSize = new Size(frameWidth, frameHeight);

            CheckFeatureAvailability(AOIWidthFeature, AOIHeightFeature, OffsetXFeature, OffsetYFeature);
            int width;
            _acqDevice.GetFeatureValue(AOIWidthFeature, out width);
            int height;
            _acqDevice.GetFeatureValue(AOIHeightFeature, out height);
            int offsetX;
            _acqDevice.GetFeatureValue(OffsetXFeature, out offsetX);
            int offsetY;
            _acqDevice.GetFeatureValue(OffsetYFeature, out offsetY);
            _aoi = new Rectangle(offsetX, offsetY, width, height);

            InitializeBufferAndTransfer();

            IsOpen = true;
        }

        /// <summary>
        /// Destroys and clears the feature-info object, then lets the base release the buffer and
        /// transfer and clear IsOpen.
        /// </summary>
        public override void CloseCamera()
        {
            if (_feature != null)
            {
                if (_feature.Initialized)
                    _feature.Destroy();
                ((SapManager)_feature).Dispose();
                _feature = null;
            }

            base.CloseCamera();
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// Transfers frames from the acquisition device into the buffer the base class just
        /// created.
        /// </summary>
        protected override SapTransfer CreateTransfer(SapBuffer buffer)
        {
            return new SapAcqDeviceToBuf(_acqDevice, buffer);
        }

        /// <summary>
        /// The base closes the camera if open and disposes the location; the device is then
        /// destroyed and nulled, so a second call skips it.
        /// </summary>
        protected override void Release()
        {
            base.Release();

            if (_acqDevice != null)
            {
                if (_acqDevice.Initialized)
                    ((SapXferNode)_acqDevice).Destroy();
                ((SapManager)_acqDevice).Dispose();
                _acqDevice = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Throws ArgumentException on the first missing feature, with the feature name as the
        /// parameter name; an empty list passes.
        /// </summary>
        private void CheckFeatureAvailability(params string[] featureNames)
        {
            foreach (var featureName in featureNames)
                if (!_acqDevice.IsFeatureAvailable(featureName))
                    throw new ArgumentException("Feature is not available for this device!", featureName);
        }

        /// <summary>
        /// Rounds the value down to the feature's increment, then clamps it to the range. For value
        /// 1023, increment 8 and range 16 to 2048: 1023 - 7 = 1016, which is kept. A negative value
        /// keeps its sign under `%` and is then raised to the minimum.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private int GetValidFeatureValue(string featureName, int value)
        {
            CheckFeatureAvailability(featureName);

            _acqDevice.GetFeatureInfo(featureName, _feature);

            int increment;
            _feature.GetValueIncrement(out increment);

            int min;
            _feature.GetValueMin(out min);

            int max;
            _feature.GetValueMax(out max);

            int val = value - value % increment;

            return Math.Min(max, Math.Max(min, val));
        }

        #endregion

        /// <summary>
        /// Always true here, so the base reads each frame's buffer counter stamp as camera time.
        /// </summary>
        protected override bool CameraTimestampSupported
        {
            get { return true; }
        }
    }
}
