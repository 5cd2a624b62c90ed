/*
 * Adapts a Spinnaker managed camera to the CameraBase contract. Each exposure, gain, frame-rate
 * and AOI property reads or writes a GenICam node after checking that the node exists and is
 * readable or writable, and throws NotSupportedException otherwise. OpenCamera initializes the
 * device, turns sync off, forces manual, continuous Mono8 acquisition with a chunk timestamp when
 * one is available, records the maximum frame size, and registers an image listener. The handler
 * copies each listener frame into a counted frame buffer and raises it as a new-frame event. The
 * sync methods configure a trigger input or an exposure-active output line and need the camera
 * open and not acquiring. When the frame-rate node cannot be read or written in triggered mode,
 * the rate is held in a local proxy that SetSyncOff writes back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using log4net;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using SpinnakerNET;
using SpinnakerNET.GenApi;

namespace EvraRen.Domain.Cameras.Devices
{
    /// <summary>
    /// A wrapper for the NorraTor Spinnaker .NET interface.
    /// </summary>
    sealed class MELREMEXSpinnakerCamera : CameraBase, IHardwareSynchronizable
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Owned by this wrapper and disposed in Release.
        /// </summary>
        private readonly IManagedCamera _camera;
        /// <summary>
        /// Created and registered in OpenCamera, then detached and unregistered in CloseCamera.
        /// </summary>
        private NorraTorImageEventListener _imageEventListener;
        /// <summary>
        /// Incremented once per frame that reaches the handler while running, and used as the frame
        /// number in CameraFrameInfo.
        /// </summary>
        private int _frameCount;
        /// <summary>
        /// Non-null only between SetExternalSyncOn and SetSyncOff. While it is set, GetFps returns
        /// it and SetFpsToCamera updates it instead of touching the node.
        /// </summary>
        private DecimalValueAndRange? _proxyFps; // FPS may be write-only, in slave mode we must store it locally
        /// <summary>
        /// Line configured by SetMasterSyncOn, kept so ResetOutputParameters knows which line to
        /// restore. It is null when no master output is active.
        /// </summary>
        private LineSelectorEnums? _outputLine;

        internal MELREMEXSpinnakerCamera(IManagedCamera camera)
        {
            _camera = camera;
        }

        #region IRunnableDevice implementation

        /// <summary>
        /// Acquisition starts before IsRunning is set, so any frame arriving in between is ignored
        /// by the capture handler.
        /// </summary>
        protected override void OnRequestStart()
        {
            _camera.BeginAcquisition();
            IsRunning = true;
        }

        /// <summary>
        /// IsRunning is cleared before acquisition ends, so frames delivered while stopping are
        /// dropped by the handler.
        /// </summary>
        protected override void OnRequestStop()
        {
            IsRunning = false;
            _camera.EndAcquisition();
        }

        #endregion

        #region ICamera implementation

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                string deviceModel = String.Empty;
                StringNode deviceModelName;
                // If the model name node is missing or unreadable, the model stays an empty string
                // and only a warning is logged. The serial number below is read without that
                // check.
                if ((deviceModelName = _camera.TLDevice.DeviceModelName) != null && deviceModelName.IsReadable)
                {
                    deviceModel = deviceModelName.Value;
                }
                else
                {
                    _log.Warn(FormatErrorMessage("DeviceModelName", notReadable: true, notWritable: false));
                }
                return new DeviceCameraInfo(ActiveCameraDeviceBrandType.NorraTorSpinnaker, (string) _camera.TLDevice.DeviceSerialNumber, true, deviceModel);
            }
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen => CameraSupportedFeature.ShutterMs | CameraSupportedFeature.GainISO |
                                                                            CameraSupportedFeature.FPS | CameraSupportedFeature.AoiSize | CameraSupportedFeature.AoiPosition;

        /// <summary>
        /// The node value is divided by 1000 for the millisecond property, e.g. a node value of
        /// 20000 gives 20 ms, and the same scale applies to Min and Max.
        /// </summary>
        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                IFloat exposureTime;
                if ((exposureTime = _camera.ExposureTime) == null || !exposureTime.IsReadable)
                {
                    throw new NotSupportedException(FormatErrorMessage("ExposureTime", notReadable: true, notWritable: false));
                }
                return new DecimalValueAndRange
                {
                    Minimum = (decimal) (exposureTime.Min*1e-3),
                    Maximum = (decimal) (exposureTime.Max*1e-3),
                    Value = (decimal) (exposureTime.Value*1e-3)
                };
            }
            set
            {
                IFloat exposureTime;
                if ((exposureTime = _camera.ExposureTime) == null || !exposureTime.IsWritable)
                {
                    throw new NotSupportedException(FormatErrorMessage("ExposureTime", notReadable: false, notWritable: true));
                }
                // Milliseconds are multiplied back by 1000 and clamped to the node range, e.g. 5
                // ms is written as 5000. Only value.Value is used, and the supplied range is
                // ignored.
                SetValueSafely(exposureTime, (double)value.Value*1e3);
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        /// <summary>
        /// Gain is passed through in the node's own units with no scaling, unlike ShutterMs.
        /// </summary>
        public override DecimalValueAndRange GainISO
        {
            get
            {
                IFloat gain;
                if ((gain = _camera.Gain) == null || !gain.IsReadable)
                {
                    throw new NotSupportedException(FormatErrorMessage("Gain", notReadable: true, notWritable: false));
                }
                return new DecimalValueAndRange
                {
                    Minimum = (decimal) gain.Min,
                    Maximum = (decimal) gain.Max,
                    Value = (decimal) gain.Value
                };
            }
            set
            {
                IFloat gain;
                if ((gain = _camera.Gain) == null || !gain.IsWritable)
                {
                    throw new NotSupportedException(FormatErrorMessage("Gain", notReadable: false, notWritable: true));
                }
                // Clamped to the node's Min and Max by SetValueSafely, so out-of-range requests
                // are limited to the range rather than rejected.
                SetValueSafely(gain, (double) value.Value);
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        /// <summary>
        /// The proxy takes precedence, because in triggered mode the frame-rate node may not be
        /// readable.
        /// </summary>
        protected override DecimalValueAndRange GetFps()
        {
            if (_proxyFps != null)
            {
                return _proxyFps.Value;
            }
            IFloat acquisitionFrameRate;
            if ((acquisitionFrameRate = _camera.AcquisitionFrameRate) == null || !acquisitionFrameRate.IsReadable)
            {
                throw new NotSupportedException(FormatErrorMessage("AcquisitionFrameRate", notReadable: true, notWritable: false));
            }
            return new DecimalValueAndRange
            {
                Minimum = (decimal) acquisitionFrameRate.Min,
                Maximum = (decimal) acquisitionFrameRate.Max,
                Value = (decimal) acquisitionFrameRate.Value
            };
        }

        /// <summary>
        /// With no proxy, the rate goes to the node and is clamped. With a proxy, only its Value is
        /// replaced, the stored range is kept, and the new value is not clamped.
        /// </summary>
        protected override void SetFpsToCamera(decimal fps)
        {
            if (_proxyFps == null)
            {
                IFloat acquisitionFrameRate;
                if ((acquisitionFrameRate = _camera.AcquisitionFrameRate) == null || !acquisitionFrameRate.IsWritable)
                {
                    throw new NotSupportedException(FormatErrorMessage("AcquisitionFrameRate", notReadable: false, notWritable: true));
                }
                SetValueSafely(acquisitionFrameRate, (double)fps);
            }
            else
            {
                _proxyFps = new DecimalValueAndRange
                {
                    Value = fps,
                    Minimum = _proxyFps.Value.Minimum,
                    Maximum = _proxyFps.Value.Maximum
                };
            }
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override Rectangle AOI
        {
            get
            {
                IInteger offsetX, offsetY, width, height;
                if ((offsetX = _camera.OffsetX) == null || !offsetX.IsReadable)
                {
                    throw new NotSupportedException(FormatErrorMessage("OffsetX", notReadable: true, notWritable: false));
                }
                if ((offsetY = _camera.OffsetY) == null || !offsetY.IsReadable)
                {
                    throw new NotSupportedException(FormatErrorMessage("OffsetY", notReadable: true, notWritable: false));
                }
                if ((width = _camera.Width) == null || !width.IsReadable)
                {
                    throw new NotSupportedException(FormatErrorMessage("Width", notReadable: true, notWritable: false));
                }
                if ((height = _camera.Height) == null || !height.IsReadable)
                {
                    throw new NotSupportedException(FormatErrorMessage("Height", notReadable: true, notWritable: false));
                }
                // Node values are cast to int to fit Rectangle.
                return new Rectangle((int) offsetX.Value, (int) offsetY.Value, (int) width.Value, (int) height.Value);
            }
            set
            {
                // AOI changes are refused during acquisition.
                if (IsRunning)
                {
                    throw new NotSupportedException("Cannot set AOI property, camera is running.");
                }
                IInteger offsetX, offsetY, width, height;
                if ((offsetX = _camera.OffsetX) == null || !offsetX.IsWritable)
                {
                    throw new NotSupportedException(FormatErrorMessage("OffsetX", notReadable: false, notWritable: true));
                }
                if ((offsetY = _camera.OffsetY) == null || !offsetY.IsWritable)
                {
                    throw new NotSupportedException(FormatErrorMessage("OffsetY", notReadable: false, notWritable: true));
                }
                if ((width = _camera.Width) == null || !width.IsWritable)
                {
                    throw new NotSupportedException(FormatErrorMessage("Width", notReadable: false, notWritable: true));
                }
                if ((height = _camera.Height) == null || !height.IsWritable)
                {
                    throw new NotSupportedException(FormatErrorMessage("Height", notReadable: false, notWritable: true));
                }
                // Offsets and sizes must be multiples of each node's increment.
                var incx = (int) offsetX.Increment;
                var incy = (int) offsetY.Increment;
                var incw = (int) width.Increment;
                var inch = (int) height.Increment;
                // Offsets are rounded down and sizes rounded up to the increment. Example with
                // every increment 4: requested (5, 6, 10, 13) becomes (4, 4, 12, 16).
                Rectangle aoi = new Rectangle(value.X/incx*incx, value.Y/incy*incy,
                    (value.Width + incw - 1)/incw*incw, (value.Height + inch - 1)/inch*inch);
                // Rounding the size up can push the edge past the sensor, which is then pulled
                // back by one increment. Example: MaxFrameSize width 640, X 600, width 41,
                // increment 4 gives width 44, edge 644 > 640, so the width becomes 40.
                if (aoi.X + aoi.Width > MaxFrameSize.Width)
                {
                    aoi.Width -= incw;
                }
                if (aoi.Y + aoi.Height > MaxFrameSize.Height)
                {
                    aoi.Height -= inch;
                }
                // Offsets are zeroed first because the allowed width and height shrink as offsets
                // grow. Setting the size at offset 0 and then the offsets keeps each write inside
                // the limits in force at that moment.
                offsetX.Value = 0;
                offsetY.Value = 0;
                width.Value = aoi.Width;
                height.Value = aoi.Height;
                offsetX.Value = aoi.X;
                offsetY.Value = aoi.Y;
                FirePropertyChanged(LiveCameraPropertyName.AOI);
            }
        }

        /// <summary>
        /// Clamps into [Min, Max] before writing, e.g. Min 10, Max 30000 and a request of 50000
        /// writes 30000.
        /// </summary>
        private static void SetValueSafely(IFloat valueNode, double value)
        {
            valueNode.Value = Math.Min(Math.Max(value, valueNode.Min), valueNode.Max);
        }

        public override bool IsOpen => _camera.IsInitialized();

        public override void OpenCamera()
        {
            // Opening twice is rejected rather than re-initializing the device.
            if (IsOpen)
            {
                throw new IOException("Camera device is already open!");
            }
            // Init must come before any node is accessed and before SetSyncOff, which requires
            // IsOpen. If SetSyncOff throws because TriggerMode is unusable, the device is left
            // initialized.
            _camera.Init();
            SetSyncOff();
            Enumeration acquisitionMode;
            // Each of these setup nodes is optional. A missing or read-only node only logs a
            // warning and opening continues.
            if ((acquisitionMode = _camera.AcquisitionMode) != null && acquisitionMode.IsWritable)
            {
                acquisitionMode.Value = AcquisitionModeEnums.Continuous.ToString();
            }
            else
            {
                _log.Warn(FormatErrorMessage("AcquisitionMode", notReadable: false, notWritable: true));
            }
            Enumeration exposureAuto;
            if ((exposureAuto = _camera.ExposureAuto) != null && exposureAuto.IsWritable)
            {
                exposureAuto.Value = ExposureAutoEnums.Off.ToString();
            }
            else
            {
                _log.Warn(FormatErrorMessage("ExposureAuto", notReadable: false, notWritable: true));
            }
            Enumeration exposureMode;
            if ((exposureMode = _camera.ExposureMode) != null && exposureMode.IsWritable)
            {
                exposureMode.Value = ExposureModeEnums.Timed.ToString();
            }
            else
            {
                _log.Warn(FormatErrorMessage("ExposureMode", notReadable: false, notWritable: true));
            }
            Enumeration gainAuto;
            if ((gainAuto = _camera.GainAuto) != null && gainAuto.IsWritable)
            {
                gainAuto.Value = GainAutoEnums.Off.ToString();
            }
            else
            {
                _log.Warn(FormatErrorMessage("GainAuto", notReadable: false, notWritable: true));
            }
            // Requests gain 0, which SetValueSafely clamps up to the node minimum. Unlike the
            // steps above, an unwritable Gain node throws here and aborts OpenCamera.
            GainISO = new DecimalValueAndRange { Value = 0 };

            INodeMap nodeMap = _camera.GetNodeMap();
            // Looked up by name and only set when present. No warning is logged if it is absent.
            var frameRateAuto = nodeMap.GetNode<IEnum>("AcquisitionFrameRateAuto");
            if (frameRateAuto != null && frameRateAuto.IsWritable)
            {
                frameRateAuto.Value = "Off";
            }
            IBool frameRateEnabled;
            // Prefers the typed AcquisitionFrameRateEnable property and falls back to a node named
            // AcquisitionFrameRateEnabled. Enabling it is what lets later frame-rate writes take
            // effect.
            if ((frameRateEnabled = _camera.AcquisitionFrameRateEnable ?? nodeMap.GetNode<IBool>("AcquisitionFrameRateEnabled")) != null && frameRateEnabled.IsWritable)
            {
                frameRateEnabled.Value = true;
            }
            else
            {
                _log.Warn(FormatErrorMessage("AcquisitionFrameRateEnabled", notReadable: false, notWritable: true));
            }
            Enumeration pixelFormat;
            if ((pixelFormat = _camera.PixelFormat) != null && pixelFormat.IsWritable)
            {
                // Mono8 matches the listener's conversion and the handler's copy of exactly width
                // times height bytes.
                pixelFormat.Value = PixelFormatEnums.Mono8.ToString();
            }
            else
            {
                _log.Warn(FormatErrorMessage("PixelFormat", notReadable: false, notWritable: true));
            }
            BoolNode chunkModeActive;
            // Chunk mode must be active before a chunk such as Timestamp can be selected and
            // enabled below.
            if ((chunkModeActive = _camera.ChunkModeActive) != null && chunkModeActive.IsWritable)
            {
                chunkModeActive.Value = true;
            }
            else
            {
                _log.Warn(FormatErrorMessage("ChunkModeActive", notReadable: false, notWritable: true));
            }

            // Set to true only when the Timestamp entry is selectable and ChunkEnable could be
            // written. The listener uses it to decide whether frames carry a timestamp.
            bool timestampAvailable = false;
            Enumeration chunkSelector;
            var timestampChunkStr = ChunkSelectorEnums.Timestamp.ToString();
            if ((chunkSelector = _camera.ChunkSelector) != null && chunkSelector.IsReadable && chunkSelector.IsWritable &&
                chunkSelector.Entries.Any(item => item.IsAvailable && item.IsReadable && item.Symbolic == timestampChunkStr))
            {
                chunkSelector.Value = timestampChunkStr;
                BoolNode chunkEnable;
                if ((chunkEnable = _camera.ChunkEnable) != null && chunkEnable.IsWritable)
                {
                    chunkEnable.Value = true;
                    timestampAvailable = true;
                }
                else
                {
                    _log.Warn(FormatErrorMessage("ChunkEnable", notReadable: false, notWritable: true));
                }
            }
            else
            {
                _log.Warn(FormatErrorMessage("ChunkSelector", notReadable: true, notWritable: true));
            }
            IInteger widthMax, heightMax;
            // Both maxima must be readable. Otherwise MaxFrameSize keeps its previous value, and
            // the AOI setter clamps against that.
            if ((widthMax = _camera.WidthMax) != null && widthMax.IsReadable && (heightMax = _camera.HeightMax) != null && heightMax.IsReadable)
            {
                MaxFrameSize = new Size((int) widthMax.Value, (int) heightMax.Value);
            }
            else
            {
                _log.Warn("NorraTor Spinnaker camera: Unable to query maximum resolution!");
            }
            // The listener is registered last, after all node setup has succeeded.
            _imageEventListener = new NorraTorImageEventListener(timestampAvailable);
            _imageEventListener.ImageCaptured += ImageEventListener_ImageCaptured;
            _camera.RegisterEvent(_imageEventListener);
        }

        /// <summary>
        /// Reverses OpenCamera: detaches the handler, unregisters the listener, returns exposure to
        /// continuous auto mode when writable, and then deinitializes.
        /// </summary>
        public override void CloseCamera()
        {
            _imageEventListener.ImageCaptured -= ImageEventListener_ImageCaptured;
            _camera.UnregisterEvent(_imageEventListener);
            Enumeration exposureAuto;
            if ((exposureAuto = _camera.ExposureAuto) != null && exposureAuto.IsWritable)
            {
                exposureAuto.Value = ExposureAutoEnums.Continuous.ToString();
            }
            _camera.DeInit();
        }

        #endregion

        #region IHardwareSynchronizable implementation

        /// <summary>
        /// Only these two modes are advertised. SetFwBusSyncOn always throws.
        /// </summary>
        public CameraSyncMode SupportedSyncModes => CameraSyncMode.ExternalTrigger | CameraSyncMode.MasterSlave;

        public void SetFwBusSyncOn(bool broadcast)
        {
            throw new InvalidOperationException("Device does not support this synchronization mode.");
        }

        /// <summary>
        /// Makes this camera drive an output line during exposure. Sync is first reset, so any
        /// previous trigger or output line is cleared. slavePars is not used.
        /// </summary>
        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged();
            SetSyncOff();
            if (_camera.LineSelector == null || !_camera.LineSelector.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("LineSelector", notReadable: false, notWritable: true));
            }
            LineSelectorEnums outputLine;
            // Pin to line mapping: 1 to Line0, 3 to Line2, 4 to Line3, and every other pin,
            // including 2, to Line1. Example: pin 3 selects Line2.
            switch (masterPars.PinNumber)
            {
                case 1:
                    outputLine = LineSelectorEnums.Line0;
                    break;
                case 3:
                    outputLine = LineSelectorEnums.Line2;
                    break;
                case 4:
                    outputLine = LineSelectorEnums.Line3;
                    break;
                default:
                    outputLine = LineSelectorEnums.Line1;
                    break;
            }
            // LineSelector chooses which line the following LineMode, LineSource and LineInverter
            // writes apply to.
            _camera.LineSelector.Value = outputLine.ToString();

            if (_camera.LineMode == null || !_camera.LineMode.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("LineMode", notReadable: false, notWritable: true));
            }

            // A Strobe entry is preferred when the line mode lists one. Otherwise plain Output is
            // used.
            _camera.LineMode.Value = _camera.LineMode.Entries.Any(item => (string) item == "Strobe")
                ? "Strobe"
                : LineModeEnums.Output.ToString();

            // Recorded before the LineSource check, so if a later step throws, SetSyncOff still
            // restores this line.
            _outputLine = outputLine;

            if (_camera.LineSource == null || !_camera.LineSource.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("LineSource", notReadable: false, notWritable: true));
            }
            // ExposureActive makes the line follow each exposure.
            _camera.LineSource.Value = LineSourceEnums.ExposureActive.ToString();

            if (_camera.LineInverter != null && _camera.LineInverter.IsWritable)
            {
                _camera.LineInverter.Value = masterPars.PinPolarity;
            }
            else
            {
                _log.Warn(FormatErrorMessage("LineInverter", notReadable: false, notWritable: true));
            }
            IBool strobeEnabled;
            // Looked up by name and set only when present.
            if ((strobeEnabled = _camera.GetNodeMap().GetNode<IBool>("StrobeEnabled")) != null && strobeEnabled.IsWritable)
            {
                strobeEnabled.Value = true;
            }
            // Only models whose name contains BFLY get the 3.3 V output enabled. Other models stop
            // here.
            if (!_camera.TLDevice.DeviceModelName.Value.Contains("BFLY"))
            {
                return;
            }
            if (_camera.V3_3Enable != null && _camera.V3_3Enable.IsWritable)
            {
                _camera.V3_3Enable.Value = true;
            }
            else
            {
                _log.Warn(FormatErrorMessage("V3_3Enable", notReadable: false, notWritable: true));
            }
        }
        
        /// <summary>
        /// Slave mode is handled the same as an external trigger.
        /// </summary>
        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            SetExternalSyncOn(slavePars);
        }

        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged();
            // The current rate is read before trigger mode is enabled, since the frame-rate node
            // may become unreadable or unwritable afterwards and this value then seeds the proxy.
            DecimalValueAndRange fps = FPS;
            Enumeration triggerSelector;
            if ((triggerSelector = _camera.TriggerSelector) == null || !triggerSelector.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("TriggerSelector", notReadable: false, notWritable: true));
            }

            // FrameStart must be selected so the following mode, source, activation and overlap
            // writes apply to the frame-start trigger.
            triggerSelector.Value = TriggerSelectorEnums.FrameStart.ToString();
            Enumeration triggerMode;
            if ((triggerMode = _camera.TriggerMode) == null || !triggerMode.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("TriggerMode", notReadable: false, notWritable: true));
            }
            triggerMode.Value = TriggerModeEnums.On.ToString();
            Enumeration triggerSource;

            if ((triggerSource = _camera.TriggerSource) == null || !triggerSource.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("TriggerSource", notReadable: false, notWritable: true));
            }
            // Pins 1 to 4 are cast straight to TriggerSourceEnums, so the result depends on that
            // enum's numbering. Any other pin, e.g. 0 or 7, falls back to Line1.
            var triggerSourceEnum = slavePars.InputPinNumber > 0 && slavePars.InputPinNumber < 5
                ? (TriggerSourceEnums) slavePars.InputPinNumber
                : TriggerSourceEnums.Line1;
            triggerSource.Value = triggerSourceEnum.ToString();

            Enumeration triggerActivation;
            if ((triggerActivation = _camera.TriggerActivation) == null || !triggerActivation.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("TriggerActivation", notReadable: false, notWritable: true));
            }
            triggerActivation.Value = (slavePars.RisingNotFalling ? TriggerActivationEnums.RisingEdge : TriggerActivationEnums.FallingEdge).ToString();
            Enumeration triggerOverlap;
            if ((triggerOverlap = _camera.TriggerOverlap) == null || !triggerOverlap.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("TriggerOverlap", notReadable: false, notWritable: true));
            }
            // ReadOut overlap allows a trigger to start the next exposure while the previous frame
            // is still being read out.
            triggerOverlap.Value = TriggerOverlapEnums.ReadOut.ToString();

            IFloat fpsNode;
            // If the node cannot be both read and written in triggered mode, the pre-trigger rate
            // is kept in the proxy.
            if (!(fpsNode = _camera.AcquisitionFrameRate).IsReadable || !fpsNode.IsWritable)
            {
                _proxyFps = fps;
            }
        }

        /// <summary>
        /// Turns the trigger off, returns any proxied rate to the camera, and then restores a
        /// master output line if one was set. Unlike the optional setup nodes, an unusable
        /// TriggerMode node throws.
        /// </summary>
        public void SetSyncOff()
        {
            ThrowWhenSyncCannotBeChanged();
            Enumeration triggerMode;
            if ((triggerMode = _camera.TriggerMode) == null || !triggerMode.IsReadable || !triggerMode.IsWritable)
            {
                throw new NotSupportedException(FormatErrorMessage("TriggerMode", notReadable: true, notWritable: true));
            }
            triggerMode.Value = TriggerModeEnums.Off.ToString();
            if (_proxyFps != null)
            {
                DecimalValueAndRange fps = _proxyFps.Value;
                _proxyFps = null; // Proxy FPS needs to be reset before setting FPS as it would write to the proxy instead of the camera
                // Writes the held rate back through the FPS property now that the proxy is
                // cleared.
                FPS = fps;
            }
            ResetOutputParameters();
        }

        /// <summary>
        /// Returns the line recorded by SetMasterSyncOn to plain output and, on BFLY models,
        /// disables the 3.3 V output. _outputLine is cleared on every path once it was set, so the
        /// reset runs at most once.
        /// </summary>
        private void ResetOutputParameters()
        {
            if (_outputLine == null)
            {
                return;
            }
            if (_camera.LineSelector == null || !_camera.LineSelector.IsWritable)
            {
                _outputLine = null;
                return;
            }
            _camera.LineSelector.Value = _outputLine.ToString();
            if (_camera.LineMode != null && _camera.LineMode.IsWritable)
            {
                _camera.LineMode.Value = LineModeEnums.Output.ToString();    
            }
            else
            {
                _log.Warn(FormatErrorMessage("LineMode", notReadable: false, notWritable: true));
            }
            _outputLine = null;
            if (!_camera.TLDevice.DeviceModelName.Value.Contains("BFLY"))
            {
                return;
            }
            if (_camera.V3_3Enable != null && _camera.V3_3Enable.IsWritable)
            {
                _camera.V3_3Enable.Value = false;
            }
            else
            {
                _log.Warn(FormatErrorMessage("V3_3Enable", notReadable: false, notWritable: true));
            }
        }

        /// <summary>
        /// Sync settings may only change while the camera is open and not acquiring.
        /// </summary>
        private void ThrowWhenSyncCannotBeChanged()
        {
            if (!IsOpen || IsRunning)
            {
                throw new InvalidOperationException("Camera must be open and not running.");
            }
        }

        #endregion

        #region image processing

        private void ImageEventListener_ImageCaptured(object sender, NorraTorImageEventArgs e)
        {
            // Both clocks are sampled before the IsRunning check, so the time is as close to frame
            // arrival as possible.
            double counter = PerfCounter.Instance.Seconds;
            DateTime now = DateTime.Now;
            if (!IsRunning)
            {
                return;
            }
            _frameCount++;
            CameraFrameInfo info = new CameraFrameInfo(_frameCount, now, counter, e.Timestamp);

            // The buffer is sized from the converted image. The counted reference is disposed
            // after the event is raised.
            using (CountedRef<CameraFrameData> frame = CameraFrameData.CreateCountedRef((int)e.Image.Width, (int)e.Image.Height))
            {
                // Copies width times height bytes, which matches one byte per Mono8 pixel with no
                // row padding.
                System.Runtime.InteropServices.Marshal.Copy(e.Image.DataPtr, frame.Value.Data, 0, frame.Value.Width * frame.Value.Height);
                FireNewFrameEvent(new CameraSingleFrameEventArgs(info, frame));
            }
        }

        #endregion

        protected override void Release()
        {
            _camera.Dispose();
        }

        #region private helpers

        /// <summary>
        /// Builds the warning or exception text, e.g. ("Gain", false, true) gives "NorraTor
        /// Spinnaker camera: Gain is not available or not writable!".
        /// </summary>
        private string FormatErrorMessage(string nodeName, bool notReadable, bool notWritable)
        {
            var message = "NorraTor Spinnaker camera: " + nodeName + " is not available";
            if (notReadable)
            {
                message += " or not readable";
            }
            if (notWritable)
            {
                message += " or not writable";
            }
            message += "!";
            return message;
        }

        #endregion
    }
}
