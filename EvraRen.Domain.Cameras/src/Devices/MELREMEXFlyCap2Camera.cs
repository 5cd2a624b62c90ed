/*
 * Connects a FlyCapture2 camera, either a GigE model or another interface, and exposes shutter,
 * gain, frame rate, area of interest and hardware trigger settings through the CameraBase
 * contract. OpenCamera must run first: it connects, turns on the embedded timestamp when the
 * camera lists one, switches exposure controls to manual, reads the AOI limits and step sizes, and
 * creates the background grabber. Start and stop drive that grabber, which pulls buffers on its
 * own thread, converts them to Mono8 and signals the camera class, which copies each image into a
 * new frame event. While external triggering is on, the frame rate last chosen is held in a field
 * instead of being written to the camera.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FlyCapture2Managed;
using log4net;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Cameras.Devices
{
    internal sealed class MELREMEXFlyCap2Camera : CameraBase, IHardwareSynchronizable
    {
        /// <summary>
        /// Width in bits of the trigger mode mask scanned by GetAvailableTriggerModes, one bit per
        /// mode id 0 to 15.
        /// </summary>
        const int NumTriggerModes = 16;
        /// <summary>
        /// Trigger mode chosen for external sync when the camera's mask lists it; otherwise mode 0
        /// is used.
        /// </summary>
        const uint PreferedTriggerMode = 14;

        const int OutputVoltageRegisterAddress = 0x19D0;

        private readonly ManagedCameraBase _camera;
        private readonly CameraInfo _camInfo;
        private readonly ManagedMELREMEXGuid _guid;

        private int _aoiXStep;
        private int _aoiYStep;
        private int _aoiWidthStep;
        private int _aoiHeightStep;

        /// <summary>
        /// Non-null only while external triggering is set up; GetFps then reports this value and
        /// SetFpsToCamera stores into it instead of touching the camera.
        /// </summary>
        private decimal? _preSynchronizationFps;
        private MELREMEXCameraGrabber _backgroundGrabber;
        /// <summary>
        /// Strobe settings applied by SetMasterSyncOn, kept so SetSyncOff can switch the strobe off
        /// again and then clear this field.
        /// </summary>
        private StrobeControl _strobeControl;
        
        /// <summary>
        /// Only picks the managed camera type from the interface; connecting to the camera with
        /// this guid waits until OpenCamera.
        /// </summary>
        internal MELREMEXFlyCap2Camera(ManagedMELREMEXGuid guid, CameraInfo camInfo, InterfaceType ifType)
        {
            if (ifType == InterfaceType.GigE)
            {
                _camera = new ManagedGigECamera();
            }
            else
            {
                _camera = new ManagedCamera();
            }
            _guid = guid;
            _camInfo = camInfo;
        }

        private int _frameCount;
        /// <summary>
        /// Runs for each image the grabber reports; the timestamps are taken first so the time
        /// spent copying is not counted in them.
        /// </summary>
        private void BackgroundGrabber_IdentifiedProgressChanged(object sender, IdentifiedProgressEventArgs e)
        {
            double frameReadyTimestamp = PerfCounter.Instance.Seconds;
            DateTime frameReadyDateTime = DateTime.Now;

            if (!IsRunning) return;
            // Counts frames delivered while running and gives them their sequence number; frames
            // reported after IsRunning turns false are dropped before this step.
            _frameCount++;
            var frameInfo = new CameraFrameInfo(
                _frameCount,
                frameReadyDateTime,
                frameReadyTimestamp,
                _backgroundGrabber.ImageTimestamp);
            
            ManagedImage img = _backgroundGrabber.ImageData;
            unsafe
            {
                // The grabber converts every image to Mono8, so a frame takes cols*rows bytes,
                // e.g. 640x480 gives 307200 bytes to copy.
                using (var dataRef = CameraFrameData.CreateCountedRef((int)img.cols, (int)img.rows, false))
                {
                    // The grabber overwrites the same image on every pass, so the bytes are copied
                    // into the counted frame buffer and the image itself is not kept.
                    Marshal.Copy((IntPtr)img.data, dataRef.Value.Data, 0, (int)(img.cols*img.rows));
                    FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, dataRef));
                }
            }
        }

        protected override void Release()
        {
            if (_backgroundGrabber != null)
            {
                _backgroundGrabber.Dispose();
            }
            if (_camera != null)
            {
                _camera.Dispose();
            }
        }






        #region specific camera funcs

        

        protected override void OnRequestStart()
        {
            // Capture must be running before the grab loop starts calling RetrieveBuffer, and
            // IsRunning is set first so the first frames are not dropped by the handler.
            _camera.StartCapture();
            IsRunning = true;
            _backgroundGrabber.StartGrabLoop();
        }

        protected override void OnRequestStop()
        {
            // Asks the loop to stop, then waits up to 100 polls of 10 ms, about one second, for
            // the task to finish before capture is stopped.
            _backgroundGrabber.StopGrabLoop();
            for (int i = 0; _backgroundGrabber.IsTaskRunning && i < 100; i++)
            {
                System.Threading.Thread.Sleep(10);
            }
            IsRunning = false;
            _camera.StopCapture();
        }

        #endregion





        #region Device info/ set camera properties

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                return new DeviceCameraInfo(ActiveCameraDeviceBrandType.NorraTorFlyCapture2,
                    _camInfo.serialNumber.ToString(), true, _camInfo.modelName, false, 0);
            }
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                return CameraSupportedFeature.ShutterMs |
                    CameraSupportedFeature.GainISO |
                    CameraSupportedFeature.FPS |
                    CameraSupportedFeature.AoiSize |
                    CameraSupportedFeature.AoiPosition;
            }
        }

        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                CameraProperty prop = _camera.GetProperty(PropertyType.Shutter);
                CameraPropertyInfo pInfo = _camera.GetPropertyInfo(PropertyType.Shutter);
                return new DecimalValueAndRange
                {
                    Minimum = (decimal)pInfo.absMin,
                    Maximum = (decimal)pInfo.absMax,
                    Value = (decimal)prop.absValue,
                };
            }
            set
            {
                CameraProperty prop = _camera.GetProperty(PropertyType.Shutter);
                prop.absValue = (float)value.Value;
                _camera.SetProperty(prop);
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        public override DecimalValueAndRange GainISO
        {
            get
            {
                CameraProperty prop = _camera.GetProperty(PropertyType.Gain);
                CameraPropertyInfo pInfo = _camera.GetPropertyInfo(PropertyType.Gain);
                return new DecimalValueAndRange
                {
                    Minimum = (decimal)pInfo.absMin,
                    Maximum = (decimal)pInfo.absMax,
                    Value = (decimal)prop.absValue,
                };
            }
            set
            {
                CameraProperty prop = _camera.GetProperty(PropertyType.Gain);
                prop.absValue = (float)value.Value;
                _camera.SetProperty(prop);
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        protected override DecimalValueAndRange GetFps()
        {
            // While synchronized, the stored frame rate is reported instead of the camera's own
            // frame rate value; the range still comes from the camera.
            decimal? val = _preSynchronizationFps ?? (decimal)_camera.GetProperty(PropertyType.FrameRate).absValue;
            CameraPropertyInfo pInfo = _camera.GetPropertyInfo(PropertyType.FrameRate);
            return new DecimalValueAndRange
            {
                Minimum = (decimal)pInfo.absMin,
                Maximum = (decimal)pInfo.absMax,
                Value = val.Value,
            };
        }

        protected override void SetFpsToCamera(decimal fps)
        {
            // Outside external sync the rate is written as an absolute value with the property
            // turned on; under sync it is only kept, and it is dropped when SetSyncOff clears the
            // field.
            if (!_preSynchronizationFps.HasValue)
            {
                CameraProperty prop = _camera.GetProperty(PropertyType.FrameRate);
                prop.absControl = true;
                prop.onOff = true;
                prop.absValue = (float)fps;
                _camera.SetProperty(prop);
            }
            else
            {
                _preSynchronizationFps = fps;
            }
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override Rectangle AOI
        {
            get
            {
                // Non-GigE cameras report the AOI through their Format7 configuration, GigE
                // cameras through their image settings, and any other type gets an empty
                // rectangle.
                var ff7Cam = _camera as ManagedCamera;
                if (ff7Cam != null)
                {
                    var settings = new Format7ImageSettings();
                    uint bytesPerSecond = 0;
                    float percentage = 0;
                    ff7Cam.GetFormat7Configuration(settings, ref bytesPerSecond, ref percentage);
                    return new Rectangle((int) settings.offsetX,
                        (int) settings.offsetY, (int) settings.width, (int) settings.height);
                }

                var gigECam = _camera as ManagedGigECamera;
                if (gigECam != null)
                {
                    GigEImageSettings settings = gigECam.GetGigEImageSettings();
                    return new Rectangle((int)settings.offsetX,
                       (int)settings.offsetY, (int)settings.width, (int)settings.height);
                }

                return new Rectangle();
            }
            set
            {
                // The AOI can be changed only while stopped; it relies on the step sizes that
                // OpenCamera reads, which stay zero before that.
                if(IsRunning)
                    throw new NotSupportedException("Cannot set AOI property, camera is running.");

                // Offsets are rounded down and sizes rounded up to the camera's step sizes, e.g.
                // with steps of 4, X=10 becomes 8 and Width=10 becomes 12.
                var r = new Rectangle(value.X / _aoiXStep * _aoiXStep,
                    value.Y / _aoiYStep * _aoiYStep,
                    (value.Width + _aoiWidthStep - 1) / _aoiWidthStep * _aoiWidthStep,
                    (value.Height + _aoiHeightStep - 1) / _aoiHeightStep * _aoiHeightStep);
                // If rounding up pushes the area past the sensor, one size step is taken off, e.g.
                // max width 640, X=632, width rounded to 16 gives 648, so width drops to 8.
                if (r.X + r.Width > MaxFrameSize.Width) r.Width -= _aoiWidthStep;
                if (r.Y + r.Height > MaxFrameSize.Height) r.Height -= _aoiHeightStep;
                var ff7Cam = _camera as ManagedCamera;
                if (ff7Cam != null)
                {
                    var settings = new Format7ImageSettings();
                    uint bytesPerSecond = 0;
                    float percentage = 0;
                    ff7Cam.GetFormat7Configuration(settings, ref bytesPerSecond, ref percentage);
                    settings.offsetX = (uint)r.X;
                    settings.offsetY = (uint)r.Y;
                    settings.width = (uint)r.Width;
                    settings.height = (uint)r.Height;
                    bool valid = false;
                    // Validation supplies the packet size passed back with the new Format7
                    // settings; the returned valid flag is not checked.
                    Format7PacketInfo packetInfo = ff7Cam.ValidateFormat7Settings(settings, ref valid);
                    ff7Cam.SetFormat7Configuration(settings, packetInfo.maxBytesPerPacket);
                }
                else if (_camera is ManagedGigECamera)
                {
                    var gigECam = (ManagedGigECamera) _camera;
                    GigEImageSettings settings = gigECam.GetGigEImageSettings();
                    settings.offsetX = (uint) r.X;
                    settings.offsetY = (uint) r.Y;
                    settings.width = (uint) r.Width;
                    settings.height = (uint) r.Height;
                    gigECam.SetGigEImageSettings(settings);
                }
                FirePropertyChanged(LiveCameraPropertyName.AOI);
            } 
        }

        #endregion

        #region common camera functions

        public override bool IsOpen
        {
            get { return _camera.IsConnected(); }
        }

        public override void OpenCamera()
        {
            // Opening twice is refused so the embedded-info and property setup below runs once per
            // connection.
            if (_camera.IsConnected()) throw new IOException("Camera device is already open.");

            _camera.Connect(_guid);

            EmbeddedImageInfo listCheckup = _camera.GetEmbeddedImageInfo();
            bool timestampListed = listCheckup.timestamp.available;
            // The embedded timestamp is switched on only when the camera lists it, and the same
            // flag tells the grabber whether it can report image timestamps.
            if (timestampListed)
            {
                listCheckup.timestamp.onOff = true;
            }
            _camera.SetEmbeddedImageInfo(listCheckup);

            // Auto exposure is turned off, and shutter, gain and frame rate are switched to manual
            // absolute control, so the absolute values set through the properties take effect.
            CameraProperty autoExposureProp = _camera.GetProperty(PropertyType.AutoExposure);
            autoExposureProp.onOff = false;
            _camera.SetProperty(autoExposureProp);

            CameraProperty shutterProp = _camera.GetProperty(PropertyType.Shutter);
            shutterProp.absControl = true;
            shutterProp.autoManualMode = false;
            _camera.SetProperty(shutterProp);

            CameraProperty gainProp = _camera.GetProperty(PropertyType.Gain);
            gainProp.absControl = true;
            gainProp.autoManualMode = false;
            _camera.SetProperty(gainProp);

            CameraProperty fromRateProp = _camera.GetProperty(PropertyType.FrameRate);
            fromRateProp.absControl = true;
            fromRateProp.autoManualMode = false;
            _camera.SetProperty(fromRateProp);

            var ff7Cam = _camera as ManagedCamera;
            if (ff7Cam != null)
            {
                bool valid = false;
                // Format7 mode 0 supplies the full sensor size and the offset and size step sizes
                // that the AOI setter rounds to.
                Format7Info info = ff7Cam.GetFormat7Info(Mode.Mode0, ref valid);
                MaxFrameSize = new Size((int)info.maxWidth, (int)info.maxHeight);

                _aoiXStep = (int)info.offsetHStepSize;
                _aoiYStep = (int)info.offsetVStepSize;
                _aoiWidthStep = (int)info.imageHStepSize;
                _aoiHeightStep = (int)info.imageVStepSize;
            }
            else if (_camera is ManagedGigECamera)
            {
                var gigeCam = (ManagedGigECamera)_camera;
                GigEImageSettingsInfo info = gigeCam.GetGigEImageSettingsInfo();
                MaxFrameSize = new Size((int)info.maxWidth, (int)info.maxHeight);
                _aoiXStep = (int)info.offsetHStepSize;
                _aoiYStep = (int)info.offsetVStepSize;
                _aoiWidthStep = (int)info.imageHStepSize;
                _aoiHeightStep = (int)info.imageVStepSize;
            }

            // The grabber is created only here, so starting or stopping before OpenCamera has
            // nothing to drive.
            _backgroundGrabber = new MELREMEXCameraGrabber(_camera, timestampListed);
            _backgroundGrabber.IdentifiedProgressChanged += BackgroundGrabber_IdentifiedProgressChanged;
        }

        public override void CloseCamera()
        {
            // Only unsubscribes and disconnects; the grabber is disposed later in Release.
            _backgroundGrabber.IdentifiedProgressChanged -= BackgroundGrabber_IdentifiedProgressChanged;
            _camera.Disconnect();
        }

        /// <summary>
        /// The camera sync modes the device supports.
        /// </summary>
        public CameraSyncMode SupportedSyncModes
        {
            get
            {
                return CameraSyncMode.ExternalTrigger | 
                    CameraSyncMode.MasterSlave;
            }
        }

        /// <summary>
        /// Sets external synchronization mode for the camera.
        /// </summary>
        public void SetFwBusSyncOn(bool broadcast)
        {
            throw new InvalidOperationException("Device does not support this synchronization mode.");
        }

        /// <summary>
        /// Sets master synchronization mode for the camera.
        /// </summary>
        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            // Clearing any earlier sync first also switches the strobe off and removes any trigger
            // mode before master output is set up.
            ThrowWhenSyncCannotBeChanged();
            SetSyncOff();

            // For models whose name contains BFLY, bit 0 of the register at
            // OutputVoltageRegisterAddress is set; SetSyncOff clears it again.
            if (_camInfo.modelName.Contains("BFLY"))
            {
                uint val = _camera.ReadRegister(OutputVoltageRegisterAddress);
                val = val | 0x1;
                _camera.WriteRegister(OutputVoltageRegisterAddress, val);
            }
                
            // Pin numbers 1 to 4 map to GPIO ids 0 to 3, and any other value falls back to id 1.
            uint pinId = (uint)((masterPars.PinNumber > 0 && masterPars.PinNumber < 5) ? 
                (masterPars.PinNumber - 1) : 1);
            // Only ids 2 and 3 can change direction; direction 1 is used here for the master
            // output.
            if (IsPinInOut(pinId))
                _camera.SetGPIOPinDirection(pinId, 1);

            StrobeInfo strobeInfo = _camera.GetStrobeInfo(pinId);
            // Without a strobe on this pin, or without on/off support, the method returns quietly
            // after the pin setup, leaving _strobeControl null.
            if (!strobeInfo.present) return;
            if (!strobeInfo.onOffSupported) return;

            _strobeControl = _camera.GetStrobe(pinId);
            _strobeControl.onOff = true;
            if (strobeInfo.polaritySupported)
                _strobeControl.polarity = (uint)(masterPars.PinPolarity ? 1 : 0);
            _camera.SetStrobe(_strobeControl);
        }

        /// <summary>
        /// Sets slave synchronization mode for the camera.
        /// </summary>
        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            SetExternalSyncOn(slavePars);
        }

        /// <summary>
        /// Sets external synchronization mode for the camera.
        /// </summary>
        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged();

            TriggerModeInfo triggerInfo = _camera.GetTriggerModeInfo();
            if (!triggerInfo.present) return;

            IReadOnlyList<uint> availableTriggerModes = GetAvailableTriggerModes(triggerInfo);

            // Input pins 1 to 4 map to GPIO ids 0 to 3, with id 0 as the fallback; a bidirectional
            // pin is set to direction 0 for input.
            uint pinId = (uint)((slavePars.InputPinNumber > 0 && slavePars.InputPinNumber < 5) ?
                (slavePars.InputPinNumber - 1) : 0);
            if (IsPinInOut(pinId))
                _camera.SetGPIOPinDirection(pinId, 0);

            // The current rate is saved before triggering so GetFps keeps reporting it while the
            // camera follows the trigger.
            _preSynchronizationFps = GetFps().Value;

            try
            {
                TriggerMode triggerMode = _camera.GetTriggerMode();
                triggerMode.onOff = true;
                // The preferred mode is used only if the camera lists it, else mode 0; polarity 1
                // means rising edge and the source is the chosen pin.
                triggerMode.mode = (availableTriggerModes.Contains(PreferedTriggerMode) ? 
                    PreferedTriggerMode : 0);
                triggerMode.parameter = 0;
                triggerMode.polarity = (uint)(slavePars.RisingNotFalling ? 1 : 0);
                triggerMode.source = pinId;
                _camera.SetTriggerMode(triggerMode);
            }
            catch (FC2Exception)
            {
                // A failed trigger setup clears the saved rate so the class does not stay in its
                // synchronized state.
                _preSynchronizationFps = null;
                throw;
            }

            CameraPropertyInfo delayInfo = _camera.GetTriggerDelayInfo();
            // Trigger delay is turned off when the camera supports switching it, so frames follow
            // the trigger edge without an added delay.
            if (!delayInfo.present || !delayInfo.onOffSupported) return;
            CameraProperty delay = _camera.GetTriggerDelay();
            delay.onOff = false;
            _camera.SetTriggerDelay(delay);
        }

        private IReadOnlyList<uint> GetAvailableTriggerModes(TriggerModeInfo triggerInfo)
        {
            List<uint> modes = new List<uint>();
            for (int id = 0; id < NumTriggerModes; id++)
            {
                // Mode id 0 sits in bit 15 of the mask and id 15 in bit 0, e.g. mode 14 is tested
                // after shifting right by 1.
                int nRightShifts = NumTriggerModes - id - 1;
                if (((triggerInfo.modeMask >> nRightShifts) & 0x1) == 0x1)
                    modes.Add((uint)id);
            }
            return modes;
        }

        /// <summary>
        /// Sets camera to free running mode (no synchronization).
        /// </summary>
        public void SetSyncOff()
        {
            ThrowWhenSyncCannotBeChanged();

            if (_camInfo.modelName.Contains("BFLY"))
            {
                uint val = _camera.ReadRegister(OutputVoltageRegisterAddress);
                // Undoes SetMasterSyncOn's register bit and strobe, then turns the trigger off and
                // clears the saved frame rate.
                val = val & ~(uint)1;
                _camera.WriteRegister(OutputVoltageRegisterAddress, val);
            }

            if (_strobeControl != null)
            {
                _strobeControl.onOff = false;
                _camera.SetStrobe(_strobeControl);
                _strobeControl = null;
            }

            TriggerMode triggerMode = _camera.GetTriggerMode();
            triggerMode.onOff = false;
            _camera.SetTriggerMode(triggerMode);
            _preSynchronizationFps = null;
        }

        private void ThrowWhenSyncCannotBeChanged()
        {
            // Sync changes are only allowed on an open camera that is not capturing.
            if (!IsOpen || IsRunning) 
                throw new InvalidOperationException("Camera must be open and not running.");
        }

        private bool IsPinInOut(uint pinId)
        {
            return pinId == 2 || pinId == 3;
        }

        #endregion
    }


    /// <summary>
    /// Runs the buffer retrieval loop in the background and keeps the latest Mono8 image and
    /// timestamp for the camera class to read when progress is reported.
    /// </summary>
    class MELREMEXCameraGrabber : BackgroundRunner
    {
        private readonly ManagedCameraBase _camera;
        /// <summary>
        /// Both images are reused on every pass, so ImageData always returns the same instance,
        /// holding whatever image was converted last.
        /// </summary>
        private readonly ManagedImage _processedImage;
        private readonly ManagedImage _rawImage;
        private readonly bool _timestampAvailable;

        public double? ImageTimestamp { get; private set; }
        public ManagedImage ImageData { get { return _processedImage; } }

        public MELREMEXCameraGrabber(ManagedCameraBase camera, bool timestampAvailable)
            : base("MELREMEXCameraGrabber", false)
        {
            _camera = camera;
            _rawImage = new ManagedImage();
            _processedImage = new ManagedImage();
            _timestampAvailable = timestampAvailable;
        }

        #region Grab loop operations

        public void StartGrabLoop()
        {
            StartAsync();
        }

        public void StopGrabLoop()
        {
            InterruptJob();
        }

        #endregion

        protected override void DoRunnerJob()
        {
            while (!_interruptRequested)
            {
                try
                {
                    // A failed retrieval is skipped and the loop tries again until an interrupt is
                    // requested.
                    _camera.RetrieveBuffer(_rawImage);
                }
                catch (FC2Exception)
                {
                    continue;
                }
                TimeStamp timestamp = _rawImage.timeStamp;
                // The timestamp is seconds plus microseconds as a fraction, e.g. 12 s and 250000
                // µs give 12.25; it is null when the embedded timestamp was not available.
                ImageTimestamp = _timestampAvailable ? 
                    ((double)timestamp.seconds + timestamp.microSeconds/1e6) : (double?)null;
                _rawImage.Convert(PixelFormat.PixelFormatMono8, _processedImage);
                ReportIdentifiedProgress(0d);
            }
        }

        public override void Dispose()
        {
            // The images are disposed after the base runner's Dispose.
            base.Dispose();
            _rawImage.Dispose();
            _processedImage.Dispose();
        }
    }
}
