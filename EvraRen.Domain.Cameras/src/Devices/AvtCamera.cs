/*
 * Wraps an Allied Vision UniControl camera as a CameraBase device that can also be
 * hardware-synchronized. Opening the camera sets a full-frame area of interest and calls the SDK's
 * PrepareFreeGrab, which may adjust both the AOI and the bus load. The accepted bus load is turned
 * into a maximum frame rate, and later changes to the AOI, the bus load or the FPS repeat that
 * preparation. Exposure, gain and HighSNR map directly onto SDK features, and the sync methods
 * configure the trigger, the input pins and the output pins. Each SDK frame-ready callback copies
 * the image into a counted frame buffer under the AOI lock, decodes an embedded bus timestamp when
 * the camera has one, and raises the base class's new-frame event.
 */
using System;
using System.Drawing;
using System.Reflection;
using AlliedVisionTech.UniControlNet;
using AlliedVisionTech.UniFoundationNet;
using AlliedVisionTech.UniTransformNet;
using log4net;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Cameras.Devices
{
    internal sealed class AvtCamera : CameraBase, IHardwareSynchronizable
    {
        #region Properties and member variables

        private static readonly ILog _log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The SDK camera handle; every hardware call goes through it, and the constructor rejects
        /// null.
        /// </summary>
        private readonly UniCamera _camera;

#pragma warning disable 414
        private readonly EthernetCameraParameters _ethernetParameters;
#pragma warning restore 414

        /// <summary>
        /// Frames remaining before the next FireWire sync burst must be sent. SetFwBusSyncOn loads
        /// it with the feature maximum, and CameraFrameReady reloads it from the camera.
        /// </summary>
        private uint _cameraBurstCount;
        /// <summary>
        /// Whole seconds added to the decoded bus time. It grows by 128 each time the bus seconds
        /// counter wraps, so reported camera times keep increasing.
        /// </summary>
        private int _firewireBusOffsetSec;
        /// <summary>
        /// Counts both delivered and dropped frames, so the number passed with each frame shows
        /// gaps where frames were dropped.
        /// </summary>
        private int _frameCount;
        /// <summary>
        /// Set by SetFwBusSyncOn. When true, a burst is broadcast at grab start and again whenever
        /// the burst countdown reaches zero.
        /// </summary>
        private bool _fwBroadcast;

        /// <summary>
        /// Cached after the first read of DeviceCameraInfo, including the fallback built on
        /// failure, so the camera is not queried again.
        /// </summary>
        private DeviceCameraInfo _deviceCameraInfo;

        /// <summary>
        /// The area of interest as last adjusted by PrepareFreeGrab. It sizes both the grab setup
        /// and each frame buffer.
        /// </summary>
        private Rectangle _aoi;
        /// <summary>
        /// Held by the AOI setter and by the frame callback, so the AOI cannot change while a frame
        /// is being copied into a buffer sized from it.
        /// </summary>
        private readonly object _aoiLock = new object();

        // Firewire-specific - variables for tracking bus time changes
        private double _lastBusTimeSec = -1;

        // currently requested bus load
        private uint _maxRequestedBusLoad = 1000;

        // Acta and max frame rates; the actual may by decimated and we don't know
        // how much in advance. Actual - lower or equal to max!
        private decimal _actualFPS = 1, _maxFPS = 100;

        /// <summary>
        /// Row index passed to the SDK both when copying the native image and when extracting the
        /// SIS data.
        /// </summary>
        private const int EmbeddedSISLine = 0;
        private const int FirewireMaxBytePerPacket = 8192;
        private const int GigEthMaxBandwidth = 110100480;

        #endregion properties and member variables

        /// <summary>
        /// ethPars is stored without a null check, but OpenCamera reads its packet size on Ethernet
        /// cameras.
        /// </summary>
        internal AvtCamera(UniCamera underlyingCamera, EthernetCameraParameters ethPars)
        {
            if (underlyingCamera == null)
                throw new ArgumentNullException("underlyingCamera");

            _camera = underlyingCamera;
            _ethernetParameters = ethPars;
        }

        /// <summary>
        /// Stores the bus load limit used by later grab preparations, then re-prepares the grab at
        /// once. This also resets the actual FPS to the new maximum. The camera must be open and
        /// idle, and the value must be in 1–1000.
        /// </summary>
        internal void SetMaxRequestedBusLoad(uint requestedBusLoad)
        {
            if (1 > requestedBusLoad || requestedBusLoad > 1000)
            {
                const string s = "The specified bus load must be between 1-1000.";
                throw new ArgumentOutOfRangeException("requestedBusLoad", s);
            }

            if (!IsOpen)
                throw new InvalidOperationException("Camera must be opened.");

            if (IsRunning)
                throw new InvalidOperationException("Camera cannot be running");

            _maxRequestedBusLoad = requestedBusLoad;
            PrepareFreeGrabAndSetMaxFPS();
        }

        #region Overrides

        protected override void Release()
        {
            // camera closes itself when released
        }

        // those are accessible any time
        public override Size MaxFrameSize
        {
            get
            {
                return new Size((int)_camera.MaxImageWidth, (int)_camera.MaxImageHeight);
            }
        }

        /// <summary>
        /// IsRunning is set only after GrabStart succeeds and, in broadcast mode, after the first
        /// burst is sent. An SDK failure is rethrown as IOException and leaves IsRunning unchanged.
        /// </summary>
        protected override void OnRequestStart()
        {
            try
            {
                _camera.GrabStart(2000);

                // when broadcasting...
                if (_fwBroadcast)
                {
                    BroadcastFwBurst();
                }

                IsRunning = true;
            }
            catch (UniControlException) // PrepareForGrab has not beed called
            {
                throw new System.IO.IOException("Failed to start the camera. The requested bandwidth is probably too large.");
            }
        }

        protected override void OnRequestStop()
        {
            // IsRunning is cleared before the grab stops, so a frame callback arriving during the
            // stop returns without copying.
            IsRunning = false;
            _camera.GrabStop(enUniStopOption.UniGrabStopFinalizeFrame);
        }

        // following are accessible only when the camera is open
        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                // Built once. If the camera is closed, it is opened read-only just for this query
                // and closed again, but only when no SDK call failed.
                if (_deviceCameraInfo == null)
                {
                    var wasOpen = IsOpen;
                    var openingFailed = false;
                    try
                    {
                        if (!wasOpen)
                            _camera.OpenReadOnly();


                        // Ethernet cameras count as available when not controlled externally;
                        // other interfaces use the SDK's Available flag.
                        var isAvailable = _camera.InterfaceType == enUniInterfaceType.UniInterfaceETH ? !_camera.IsControlledExternally : _camera.Available;
                        _deviceCameraInfo = new DeviceCameraInfo(ActiveCameraDeviceBrandType.AvtProsilica, _camera.SerialNumber.ToString(), isAvailable, _camera.ModelName, false, 0m);
                    }
                    catch (UniControlException e)
                    {
                        // Any SDK failure here skips the Close in the finally block. It also
                        // caches an entry marked unavailable, with the serial number in the
                        // position that otherwise holds the model name.
                        openingFailed = true;

                        _log.Warn("DeviceCameraInfo obtaining failed! " + e.Message);
                        _deviceCameraInfo = new DeviceCameraInfo(ActiveCameraDeviceBrandType.AvtProsilica, _camera.SerialNumber.ToString(), false, _camera.SerialNumber.ToString(), false, 0m);
                    }
                    finally
                    {
                        if (!wasOpen && !openingFailed)
                            _camera.Close();
                    }
                }

                return _deviceCameraInfo;
            }
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                return CameraSupportedFeature.ShutterMs |
                       CameraSupportedFeature.GainISO |
                       CameraSupportedFeature.FPS |
                       CameraSupportedFeature.HighSNR |
                       CameraSupportedFeature.AoiSize |
                       CameraSupportedFeature.AoiPosition;
            }
        }

        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                // The raw exposure feature values are divided by 1000, so a raw value of 15000 is
                // reported as 15.
                return new DecimalValueAndRange
                {
                    Minimum = _camera.GetFeatureMin(enUniFeature.UniFeatureAGC_ExposureTimeAbs) / (decimal)1000,
                    Maximum = _camera.GetFeatureMax(enUniFeature.UniFeatureAGC_ExposureTimeAbs) / (decimal)1000,
                    Value = _camera.GetFeatureValue(enUniFeature.UniFeatureAGC_ExposureTimeAbs) / (decimal)1000
                };
            }

            set
            {
                // Only Value is used; it is multiplied by 1000 and truncated to uint, so 12.3456
                // becomes 12345. The range is not checked here.
                _camera.SetFeatureValue(enUniFeature.UniFeatureAGC_ExposureTimeAbs, (uint)(value.Value * 1000));
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        public override DecimalValueAndRange GainISO
        {
            get
            {
                return new DecimalValueAndRange
                {
                    Minimum = _camera.GetFeatureMin(enUniFeature.UniFeatureGainRaw),
                    Maximum = _camera.GetFeatureMax(enUniFeature.UniFeatureGainRaw),
                    Value = _camera.GetFeatureValue(enUniFeature.UniFeatureGainRaw)
                };
            }

            set
            {
                // Only Value is used, truncated to uint; Minimum and Maximum are ignored.
                _camera.SetFeatureValue(enUniFeature.UniFeatureGainRaw, (uint)value.Value);
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        protected override DecimalValueAndRange GetFps()
        {
            // Maximum follows the bandwidth-derived _maxFPS. Value is whatever SetFpsToCamera or
            // PrepareFreeGrabAndSetMaxFPS last stored.
            return new DecimalValueAndRange
            {
                Minimum = 0.01m,
                Maximum = _maxFPS,
                Value = _actualFPS
            };
        }

        protected override void SetFpsToCamera(decimal fps)
        {
            _actualFPS = fps;
            // The bus load returned by PrepareFreeGrab is discarded here, so _actualFPS keeps the
            // requested value.
            PrepareFreeGrab(GetBusLoadForFPS((double)fps));
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override DecimalValueAndRangeItems HighSNR
        {
            get
            {
                // Use High SNR mode if available
                var value = 0.0m;
                var items = new System.Collections.Generic.List<decimal>();

                // Without this feature, the result is a value of 0 with an empty item list.
                if (this._camera.HasFeature(enUniFeature.UniFeatureGainDualnitrogen))
                {
                    // HighSNR is a discreet value
                    if (this._camera.GetFeatureStatus(enUniFeature.UniFeatureGainDualnitrogen) == enUniFeatureState.UniFeatureON)
                    {
                        // The feature value is reported only while the feature is switched on;
                        // otherwise the value stays 0.
                        value = (decimal)this._camera.GetFeatureValue(enUniFeature.UniFeatureGainDualnitrogen);
                    }

                    items = GetHighSNRValues(0, this._camera.GetFeatureMax(enUniFeature.UniFeatureGainDualnitrogen));
                }

                return new DecimalValueAndRangeItems
                {
                    Value = value,
                    RangeItems = items,
                };
            }

            set
            {
                if (IsRunning)
                    throw new NotSupportedException("Cannot set HighSNR property, camera is running.");

                // SetHighSNR switches the mode off for 0 or 1 and sets the value for 2 and above.
                var highSNR = (uint)value.Value;
                SetHighSNR(highSNR);
                FirePropertyChanged(LiveCameraPropertyName.HighSNR);
            }
        }

        public override System.Drawing.Rectangle AOI
        {
            get
            {
                return _aoi;
            }

            set
            {
                if (IsRunning)
                    throw new NotSupportedException("Cannot set AOI property, camera is running.");

                // Acquire the AOI lock to avoid race-condition for AOI setting
                lock (_aoiLock)
                {
                    _aoi = value;
                    // PrepareFreeGrab may adjust the rectangle and overwrites _aoi, so the getter
                    // can return a different rectangle than the one assigned.
                    var usedBandwidth = PrepareFreeGrab(_maxRequestedBusLoad);
                    // Only the maximum is recomputed; _actualFPS is left as it was.
                    _maxFPS = (decimal)GetMaxFPSForAOI(usedBandwidth);
                }

                FirePropertyChanged(LiveCameraPropertyName.AOI);
            }
        }

        public override bool IsOpen
        {
            get { return _camera.IsOpen; }
        }

        public override void OpenCamera()
        {
            // Any already-open handle, including one opened by this same instance, is rejected
            // with IOException.
            if (_camera.IsOpen)
            {
                throw new System.IO.IOException("Camera device is already being used by another process.");
            }

            try
            {
                _camera.Open();
            }
            catch (UniControlException)
            {
                throw new System.IO.IOException("Failed to open specified camera. It is probably being used by some other program.");
            }

            // Must come before PrepareFreeGrabAndSetMaxFPS, which reads the AOI; the full sensor
            // size becomes the starting AOI.
            _aoi = new Rectangle(new Point(), MaxFrameSize);

            // try to increase Eth packet size
            if (_camera.InterfaceType == enUniInterfaceType.UniInterfaceETH)
                _camera.SetFeatureValue(enUniFeature.UniFeatureDeviceStreamChannelPacketsize, _ethernetParameters.NetworkPacketSizeMTU);

            PrepareFreeGrabAndSetMaxFPS();

            // Switching this feature on is what makes SupportedSyncModes offer FWBusSync on
            // FireWire cameras.
            if (_camera.HasFeature(enUniFeature.UniFeatureDeviceEnableFirewirecyclesynch))
            {
                _camera.SetFeatureStatus(enUniFeature.UniFeatureDeviceEnableFirewirecyclesynch, enUniFeatureState.UniFeatureON);
                _camera.SetFeatureValue(enUniFeature.UniFeatureDeviceEnableFirewirecyclesynch, 0);
            }

            // switch HighSNR mode off
            SetHighSNR(0);

            // Handlers are attached last, after the grab is prepared; CloseCamera detaches them
            // before closing the handle.
            _camera.OnFrameReady += CameraFrameReady;
            _camera.OnFrameDropped += CameraFrameDropped;
        }

        public override void CloseCamera()
        {
            _camera.OnFrameReady -= CameraFrameReady;
            _camera.OnFrameDropped -= CameraFrameDropped;
            _camera.Close();
        }

        #endregion overrides

        #region Implementation of IHardwareSyncronizable

        public CameraSyncMode SupportedSyncModes
        {
            get
            {
                // ExternalTrigger and MasterSlave are offered on every interface; FWBusSync is
                // added only for FireWire cameras with cycle sync switched on.
                var modes = CameraSyncMode.ExternalTrigger | CameraSyncMode.MasterSlave;
                if (this._camera.InterfaceType == enUniInterfaceType.UniInterfaceFW)
                {
                    // FW specific mode - make it available
                    if (this._camera.HasFeature(enUniFeature.UniFeatureDeviceEnableFirewirecyclesynch) &&
                        this._camera.GetFeatureStatus(enUniFeature.UniFeatureDeviceEnableFirewirecyclesynch) == enUniFeatureState.UniFeatureON)
                        modes |= CameraSyncMode.FWBusSync;
                }
                return modes;
            }
        }

        public void SetFwBusSyncOn(bool broadcast)
        {
            // Starts from the largest burst count the camera allows. It then turns off hard-sync
            // frame start, which SetSyncOff has just turned back on for FWBusSync-capable cameras.
            ThrowWhenSyncCannotBeChanged(CameraSyncMode.FWBusSync);
            SetSyncOff(); // Guarantees proper behavior when changing sync modes - see SetSyncOff() function comments

            // try it - if not successful...
            try
            {
                this._cameraBurstCount = this._camera.GetFeatureMax(enUniFeature.UniFeatureDeviceFirewirecyclesynchburstcount);
                this._camera.SetFeatureValue(enUniFeature.UniFeatureDeviceFirewirecyclesynchburstcount, this._cameraBurstCount);
                this._camera.SetFeatureStatus(enUniFeature.UniFeatureDeviceEnableHardsynchframestart, enUniFeatureState.UniFeatureOFF);
                this._fwBroadcast = broadcast;
            }
            catch (UniControlException)
            {
                throw new InvalidOperationException("Failed to activate FW synchronization.");
            }
        }

        private void BroadcastFwBurst()
        {
            // Setting this command feature's status sends the burst. It is called at grab start
            // and whenever the burst countdown runs out.
            this._camera.SetFeatureStatus(enUniFeature.UniFeatureCommandsFirewiresendcyclesynchburst, enUniFeatureState.UniFeatureReadWrite);
        }

        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged(CameraSyncMode.MasterSlave);
            SetSyncOff(); // Guarantees proper behavior when changing sync modes - see SetSyncOff() function comments

            try
            {
                // The output pin settings are read, changed to triggerable mode with the master's
                // polarity, and written back through the indexer.
                var info = this._camera.OutputPin[masterPars.PinNumber];
                info.OutputMode = enOutputMode.UniOutputTriggerable;
                info.Polarity = masterPars.PinPolarity;
                this._camera.OutputPin[masterPars.PinNumber] = info;
            }
            catch (UniControlException)
            {
                throw new InvalidOperationException("Failed to set output pin mode.");
            }
        }

        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            // Checks for MasterSlave support; SetExternalSyncOn then checks for ExternalTrigger
            // and does the setup. Both modes are always in SupportedSyncModes.
            ThrowWhenSyncCannotBeChanged(CameraSyncMode.MasterSlave);
            SetExternalSyncOn(slavePars);
        }

        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged(CameraSyncMode.ExternalTrigger);
            SetSyncOff(); // Guarantees proper behavior when changing sync modes - see SetSyncOff() function comments

            try
            {
                // Every input pin except the chosen one is switched off, so only one pin can
                // trigger. The chosen pin is set to trigger mode afterwards.
                for (var i = 0; i < this._camera.InputPin.Count; i++)
                {
                    if (i != slavePars.InputPinNumber)
                    {
                        SetCameraInputPin(i, enInputMode.UniInputOFF);
                    }
                }

                SetCameraInputPin(slavePars.InputPinNumber, enInputMode.UniInputTrigger);

                // The trigger is activated last, after the pins are configured; Mode is cast
                // directly to the AVT trigger enum.
                this.SetTriggerStatus(true, slavePars.RisingNotFalling, (AvtCameraTriggerMode)slavePars.Mode);
            }
            catch (UniControlException)
            {
                throw new InvalidOperationException("Failed to set up external trigger.");
            }
        }

        /// <summary>
        /// Sets external trigger, master-slave mode and FW bus syncrhonization functions off.
        /// This operation is neccessary when changing the sync mode from one active mode to another.
        /// </summary>
        public void SetSyncOff()
        {
            // None skips the support check, so this needs only a camera that is open and not
            // running.
            ThrowWhenSyncCannotBeChanged(CameraSyncMode.None);

            try
            {
                // The edge and mode passed here are written along with Active = false.
                this.SetTriggerStatus(false, false, AvtCameraTriggerMode.E_TRIGGERMODE_HW_FIXED_SHUTTER);
                // Hard-sync frame start is turned back on only where FWBusSync is available;
                // SetFwBusSyncOn turns it off again.
                if (this.SupportedSyncModes.HasFlag(CameraSyncMode.FWBusSync))
                {
                    this._camera.SetFeatureStatus(enUniFeature.UniFeatureDeviceEnableHardsynchframestart, enUniFeatureState.UniFeatureON);
                }
            }
            catch (UniControlException)
            {
                throw new InvalidOperationException("Failed to deactivate HW synchronization.");
            }
        }

        #region Syncronization helper functions

        private void SetTriggerStatus(bool onNotOff, bool risingNotFalling, AvtCameraTriggerMode mode)
        {
            // Fields are set on the trigger object and take effect only when Update is called.
            var ti = this._camera.Trigger;
            ti.Invert = risingNotFalling;
            ti.Mode = (uint)mode;
            ti.Active = onNotOff;
            ti.Update();
        }

        private void SetCameraInputPin(int pinNumber, enInputMode mode)
        {
            // Polarity is always reset to false; the modified settings are assigned back through
            // the indexer.
            var ii = this._camera.InputPin[pinNumber];
            ii.Polarity = false;
            ii.InputMode = mode;
            this._camera.InputPin[pinNumber] = ii;
        }

        private void ThrowWhenSyncCannotBeChanged(CameraSyncMode mode)
        {
            // Every sync change requires a camera that is open and not running.
            if (!IsOpen || IsRunning)
                throw new InvalidOperationException("Camera must be open and not running.");

            if (mode != CameraSyncMode.None && !this.SupportedSyncModes.HasFlag(mode))
                throw new InvalidOperationException("Synchronization mode not supported.");
        }
        #endregion

        #endregion

        #region AVT-specific helper methods

        // returns value in FPS, bus bandwith in 0.1 percent of the maximum (should be 1-1000)
        private double GetMaxFPSForAOI(uint busLoad)
        {
            // FireWire example with bus load 1000 and a 640x480 AOI: 8192 / (307200 × 0.000125 =
            // 38.4) ≈ 213.3 fps. The Ethernet branch divides by the full sensor width times the
            // AOI height.
            return this._camera.InterfaceType == enUniInterfaceType.UniInterfaceFW ?
                busLoad * 0.001 * FirewireMaxBytePerPacket / (this.AOI.Width * this.AOI.Height * 0.000125) :
                busLoad * 0.001 * GigEthMaxBandwidth / (this.MaxFrameSize.Width * this.AOI.Height);
        }

        // returns the bus load for the given fps; for Ethernet it is capped at 1000
        private uint GetBusLoadForFPS(double fps)
        {
            // FireWire example: 100 fps at 640x480 gives 100 × 38.4 / 8192 × 1000 = 468.75,
            // truncated to 468. This branch has no cap.
            if (this._camera.InterfaceType == enUniInterfaceType.UniInterfaceFW)
                return (uint)(fps * this.AOI.Width * this.AOI.Height * 0.000125 / FirewireMaxBytePerPacket * 1000);

            // Ethernet example: 30 fps at 1000x1000 gives 3e10 / 110100480 ≈ 272.5, returned as
            // 272. At 200 fps the result would be about 1816, capped to 1000.
            var busLoad = fps * this.AOI.Width * this.AOI.Height * 1000 / GigEthMaxBandwidth;
            return (uint)(busLoad > 1000 ? 1000 : busLoad);
        }

        private void SetHighSNR(uint highSNR)
        {
            if (this._camera.HasFeature(enUniFeature.UniFeatureGainDualnitrogen))
            {
                // Values 0 and 1 both switch the mode off; 2 and above switch it on with that
                // value. Cameras without the feature are left untouched.
                if (highSNR >= 2)
                {
                    this._camera.SetFeatureStatus(enUniFeature.UniFeatureGainDualnitrogen, enUniFeatureState.UniFeatureON);
                    this._camera.SetFeatureValue(enUniFeature.UniFeatureGainDualnitrogen, highSNR);
                }
                else
                {
                    this._camera.SetFeatureStatus(enUniFeature.UniFeatureGainDualnitrogen, enUniFeatureState.UniFeatureOFF);
                }
            }
        }

        // wraps the PrepareFreeGrab & sets max FPS
        private void PrepareFreeGrabAndSetMaxFPS()
        {
            // Both the maximum and the actual rate come from the bus load the SDK accepted, so
            // OpenCamera and SetMaxRequestedBusLoad always end at the full rate.
            var usedBandWidth = PrepareFreeGrab(_maxRequestedBusLoad);
            _actualFPS = _maxFPS = (decimal)GetMaxFPSForAOI(usedBandWidth);
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        // specifies the required bus load, returns the resulting bus load (which may not be the same)
        private uint PrepareFreeGrab(uint requestedBusLoad)
        {
            // All arguments are passed by ref, so the SDK may change any of them; only the
            // geometry and the bus load are read back.
            uint frameCount = 0;
            var colorCode = enUniColorCode.UniColorMono8;
            uint numberOfFrameData = 3; // image + auxiliary data (timing, SIS)

            uint width, height, offsetX, offsetY;

            width = (uint)AOI.Width;
            height = (uint)AOI.Height;
            offsetX = (uint)AOI.Left;
            offsetY = (uint)AOI.Top;
            _camera.PrepareFreeGrab(ref frameCount,
                                     ref colorCode,
                                     ref width,
                                     ref height,
                                     ref numberOfFrameData,
                                     ref offsetX,
                                     ref offsetY,
                                     ref requestedBusLoad);

            // Replaced by the SDK-accepted geometry, which later frame buffers and rate
            // calculations use.
            _aoi = new Rectangle { X = (int)offsetX, Y = (int)offsetY, Width = (int)width, Height = (int)height };

            // The bus load as the SDK adjusted it; callers turn it into a maximum FPS.
            return requestedBusLoad;
        }

        /// <summary>
        /// Copies the frame into the caller's buffer. When the camera has the FireWire cycle-sync
        /// feature, it also returns a continuously increasing bus time in seconds; otherwise, or
        /// when the copy fails, the timestamp is null.
        /// </summary>
        private void CopyFrameData(byte[] allocatedFrameBuffer, out double? cameraTimeSeconds)
        {
            enUniColorCode outputFormat;

            // retrieving the format information copies additional stuff to raw frameinfo
            // which we need for better Firewire timestamps.
            var uniFrameInfo = new UniTransportFormatInfo();

            try
            {
                // this actually copies data
                this._camera.GetNativeImageEx(allocatedFrameBuffer, uniFrameInfo, (uint)EmbeddedSISLine);
                // Read before the finally block disposes the format info, because it is needed
                // later to locate the SIS data.
                outputFormat = uniFrameInfo.ColorCode;
            }
            catch (UniControlException)
            {
                // A failed copy yields a null timestamp and resets the last bus time to 0, leaving
                // the accumulated offset unchanged.
                this._lastBusTimeSec = 0;
                cameraTimeSeconds = null;
                return;
            }
            finally
            {
                uniFrameInfo.Dispose();
            }

            // now, we should actuall get SIS - just as a precation, we check whether some is there....
            if (this._camera.HasFeature(enUniFeature.UniFeatureDeviceEnableFirewirecyclesynch))
            {
                var busTimeSec = 0d;
                // we get the seconds - offset 25, 7 bit
                // cycle offset (the missing fraction of second) - offset 12, 13 bit (8000 cycle offset = 1 sec)
                // sync offset - offset -, 12 bit (3072 sync offset = 1 cycle offset)
                using (var cameraTimeData = new SISData())
                {
                    UniTransform.GetSIS(cameraTimeData, allocatedFrameBuffer, (uint)AOI.Width, (uint)AOI.Height, outputFormat,
                        (uint)EmbeddedSISLine, this._camera.SISType);

                    var secs = (cameraTimeData.CycleCounter & 0xFE000000) >> 25; // 0xFE000000=11111110'00000000'00000000'00000000
                    var cycleOffs = (cameraTimeData.CycleCounter & 0x01FFF000) >> 12; // 0x01FFF000=00000001'11111111'11110000'00000000
                    var syncOffs = (cameraTimeData.CycleCounter & 0x00000FFF); // 0x00000FFF=00000000'00000000'00001111'11111111

                    // Example: secs 5, cycle offset 4000 and sync offset 1536 give 5 + 0.5 + 1536
                    // / 24,000,000 = 5.500064 s. Secs has 7 bits, so it runs 0–127, hence the 128
                    // s wrap below.
                    busTimeSec = secs + cycleOffs / 8000.0 + syncOffs / (8000.0 * 3072);
                }

                // detect change of overlap - keep always positive
                if (busTimeSec < this._lastBusTimeSec)
                {
                    // overlap - add value of max bus time (128 s)
                    this._firewireBusOffsetSec += 128;
                }

                // Example: a last time of 127.9 s and a new time of 0.2 s add 128 to the offset,
                // so 128.2 s is reported. The initial -1 means the first frame never counts as a
                // wrap.
                this._lastBusTimeSec = busTimeSec;
                cameraTimeSeconds = this._firewireBusOffsetSec + busTimeSec;
            }
            else
            {
                // Both trackers are cleared and no camera time is reported.
                this._lastBusTimeSec = 0;
                this._firewireBusOffsetSec = 0;
                cameraTimeSeconds = null;
            }
        }

        private void CameraFrameReady()
        {
            // Host timestamps are taken first, before any SDK call, so they stay close to the
            // callback time.
            var absTime = PerfCounter.Instance.Seconds;
            var timestamp = System.DateTime.Now;
            // The frame number advances even for frames that are ignored below because IsRunning
            // is false.
            _frameCount++;

            // retrigger the FireWire
            if (_fwBroadcast && --_cameraBurstCount == 0)
            {
                // When the countdown reaches zero, a new burst is sent and the count is reloaded
                // from the camera's current burst-count value.
                BroadcastFwBurst();
                _cameraBurstCount = _camera.GetFeatureValue(enUniFeature.UniFeatureDeviceFirewirecyclesynchburstcount);
            }

            // Frames arriving while stopped are counted and may retrigger bursts, but they are
            // neither copied nor reported.
            if (!IsRunning)
                return;

            // ok acquire camera mutex and copy
            lock (this._aoiLock)
            using (var frameData = CameraFrameData.CreateCountedRef(this.AOI.Width, this.AOI.Height, false))
            {
                double? cameraTimeSeconds;
                // The buffer is sized from the AOI while the lock is held, so the AOI setter waits
                // until the frame event has returned. The counted reference is disposed after the
                // event.
                this.CopyFrameData(frameData.Value.Data, out cameraTimeSeconds);
                var frameInfo = new CameraFrameInfo(_frameCount, timestamp, absTime, cameraTimeSeconds);
                this.FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, frameData));
            }
        }

        private void CameraFrameDropped()
        {
            // A dropped frame consumes a frame number, so receivers see a gap in the numbering.
            _frameCount++;
        }

        #endregion
    }
}
