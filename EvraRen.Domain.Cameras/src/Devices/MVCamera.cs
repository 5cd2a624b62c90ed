/*
 * Wraps a mvIMPACT Acquire device as a camera with manual shutter and gain, Mono8 output, and
 * external edge triggering as its only sync mode. OpenCamera opens the device, switches off auto
 * exposure and auto gain, selects Mono8, and sets up a request provider whose ready event feeds
 * the frame handler. Start and stop turn acquisition on and off and set IsRunning, which the
 * handler checks before copying each image into a frame event. Settings and the request provider
 * exist only after OpenCamera, so property access, sync changes and start or stop depend on it
 * being called first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using mv.impact.acquire;
using mv.impact.acquire.helper;

namespace EvraRen.Domain.Cameras.Devices
{
    internal sealed class MVCamera : CameraBase, IHardwareSynchronizable
    {
        #region fields

        private readonly Device _mvDevice;
        /// <summary>
        /// Created in OpenCamera; all property and trigger access goes through it.
        /// </summary>
        private CameraSettingsBlueFOX _blueFoxSettings;
        private RequestProvider _requestProvider;

        #endregion

        internal MVCamera(Device mvDevice)
        {
            _mvDevice = mvDevice;
        }

        private void RequestProvider_onRequestReady(object sender, RequestReadyEventArgs e)
        {
            double frameReadyTimestamp = PerfCounter.Instance.Seconds;
            DateTime frameReadyDateTime = DateTime.Now;

            // The event data is disposed at the end of this block, including on the early returns,
            // so each request is given back whether or not a frame is sent.
            using (RequestReadyEventData d = e.data)
            {
                if (!IsRunning) return;
                // Requests that are not OK are dropped, so frame numbers seen downstream can have
                // gaps.
                if (!d.request.isOK) return;
                var frameInfo = new CameraFrameInfo(
                    (int)d.request.infoFrameNr.read(),
                    frameReadyDateTime,
                    frameReadyTimestamp,
                    d.request.infoTimeStamp_us.read()/1e6);
                int width = d.request.imageWidth.read();
                int height = d.request.imageHeight.read();
                IntPtr src = d.request.imageData.read();
                using (var dataRef = CameraFrameData.CreateCountedRef(width, height, false))
                {
                    // The pixel format was set to Mono8 in OpenCamera, so width*height bytes cover
                    // the whole image.
                    Marshal.Copy(src, dataRef.Value.Data, 0, width*height);
                    FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, dataRef));
                }
            }
        }
        
        protected override void Release()
        {
            
        }

        protected override void OnRequestStart()
        {
            // Acquisition starts before IsRunning is set, so requests that arrive in between are
            // dropped by the handler.
            _requestProvider.acquisitionStart();
            IsRunning = true;
        }

        protected override void OnRequestStop()
        {
            // IsRunning is cleared before acquisition stops, so requests still in flight are
            // discarded instead of sent as frames.
            IsRunning = false;
            _requestProvider.acquisitionStop();
        }


        #region Device info/ set camera properties

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                return new DeviceCameraInfo(ActiveCameraDeviceBrandType.MatrixVision,
                    _mvDevice.serial.read(), true, _mvDevice.family.read(), false, 0);
            }
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                return CameraSupportedFeature.ShutterMs |
                       CameraSupportedFeature.GainISO |
                       CameraSupportedFeature.AoiSize |
                       CameraSupportedFeature.AoiPosition;
            }
        }

        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                // The device works in microseconds and the property in milliseconds, e.g. 2500 µs
                // reads as 2.5 ms.
                return new DecimalValueAndRange
                {
                    Minimum = _blueFoxSettings.expose_us.minValue / 1000m,
                    Maximum = _blueFoxSettings.expose_us.maxValue / 1000m,
                    Value = _blueFoxSettings.expose_us.read() / 1000m,
                };
            }
            set
            {
                // Milliseconds are scaled to microseconds and truncated, e.g. 2.5004 ms is written
                // as 2500 µs.
                _blueFoxSettings.expose_us.write((int)(value.Value * 1000m));
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        public override DecimalValueAndRange GainISO
        {
            get
            {
                // Gain is passed through in dB with no conversion.
                return new DecimalValueAndRange
                {
                    Minimum = (decimal)_blueFoxSettings.gain_dB.minValue,
                    Maximum = (decimal)_blueFoxSettings.gain_dB.maxValue,
                    Value = (decimal)_blueFoxSettings.gain_dB.read(),
                };
            }
            set
            {
                _blueFoxSettings.gain_dB.write((float)value.Value);
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        #endregion

        #region common camera functions

        public override bool IsOpen
        {
            get { return _mvDevice.isOpen; }
        }

        public override void OpenCamera()
        {
            // Opening twice is refused so the settings object and the event subscription are
            // created only once per open.
            if (_mvDevice.isOpen) throw new IOException("Camera device is already open.");
            _mvDevice.open();
            _blueFoxSettings = new CameraSettingsBlueFOX(_mvDevice);
            _blueFoxSettings.autoExposeControl.write(TAutoExposureControl.aecOff);
            _blueFoxSettings.autoGainControl.write(TAutoGainControl.agcOff);
            _blueFoxSettings.pixelFormat.write(TImageBufferPixelFormat.ibpfMono8);

            _requestProvider = new RequestProvider(_mvDevice);
            _requestProvider.onRequestReady += RequestProvider_onRequestReady;
        }

        public override void CloseCamera()
        {
            _requestProvider.onRequestReady -= RequestProvider_onRequestReady;
            _mvDevice.close();
        }

        /// <summary>
        /// The camera sync modes the device supports.
        /// </summary>
        public CameraSyncMode SupportedSyncModes
        {
            get
            {
                return CameraSyncMode.ExternalTrigger;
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
            throw new InvalidOperationException("Device does not support this synchronization mode.");
        }

        /// <summary>
        /// Sets slave synchronization mode for the camera.
        /// </summary>
        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            throw new InvalidOperationException("Device does not support this synchronization mode.");
        }

        /// <summary>
        /// Sets external synchronization mode for the camera.
        /// </summary>
        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged();
            // Only the trigger edge is chosen here; which input is used is not set by this method.
            _blueFoxSettings.triggerMode.write(slavePars.RisingNotFalling
                ? TCameraTriggerMode.ctmOnRisingEdge
                : TCameraTriggerMode.ctmOnFallingEdge);
        }

        /// <summary>
        /// Sets camera to free running mode (no synchronization).
        /// </summary>
        public void SetSyncOff()
        {
            ThrowWhenSyncCannotBeChanged();
            // Continuous mode makes the camera run freely again.
            _blueFoxSettings.triggerMode.write(TCameraTriggerMode.ctmContinuous);
        }

        private void ThrowWhenSyncCannotBeChanged()
        {
            if (!IsOpen || IsRunning) 
                throw new InvalidOperationException("Camera must be open and not running.");
        }

        #endregion
    }
}
