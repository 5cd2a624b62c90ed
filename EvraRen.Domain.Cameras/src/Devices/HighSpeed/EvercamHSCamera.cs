/*
 * Drives one Evercam high-speed camera for both live viewing and triggered recording. Every
 * parameter change goes through CommitCamParameters, which sends the full set to the camera
 * through Evercam.InitCamera. It then copies back the FPS, gain and AOI the camera reports, so the
 * getters show the values the camera accepted. Live frames come from EvercamCameraGrabber: its
 * progress event makes this class copy the grabber's buffer into a new frame and fire it.
 * ReadyCameraRecording arms a recording and TriggerCameraRecording stops it. The recording is
 * finished when Evercam reports RecordingStopped for this endpoint, which fixes the real frame
 * range and raises FramesExposed. RetrieveHSFrame then fetches frames while live grabbing is
 * stopped.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using AForge.Imaging;
using AForge.Imaging.Filters;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    /// <summary>
    /// Evercam camera implementation, based on Evercam API library.
    /// </summary>
    internal sealed class EvercamHSCamera : CameraBase, IHighSpeedCamera, IHardwareSynchronizable
    {
        private const int FrameXAxisIncrement = 64;
        private const int FrameYAxisIncrement = 32;

        private readonly EvercamCameraInfo _cameraInfo;

        private bool _externalTriggerEnabled;

        private int _frameCount;

        private double _requestedFps = 1000;

        private double _requestedGain;

        private double _requestedShutterMs = 0.25;

        private EvercamCameraGrabber _grabber;

        private Rectangle _aoi;

        private RecordingSequenceRange _recordingSequenceRange;

        private bool _slaveCameraEnabled;

        private bool _waitingForStopRecording;

        private bool _waitingForTrigger;

        public EvercamHSCamera(EvercamCameraInfo camInfo)
        {
            if (camInfo == null) throw new ArgumentNullException(nameof(camInfo));

            _cameraInfo = camInfo;

            // _aoi must be set before the range is built, because MaxSequenceLength divides by the
            // AOI width and height.
            MaxFrameSize = new Size(1280, 864);
            _aoi = new Rectangle(new Point(0, 0), MaxFrameSize);
            _recordingSequenceRange = new RecordingSequenceRange(MaxSequenceLength);

            _grabber = new EvercamCameraGrabber(_cameraInfo.CameraEndPoint);
            _grabber.IdentifiedProgressChanged += Grabber_IdentifiedProgressChanged;
            Evercam.RecordingStopped += Evercam_RecordingStopped;
        }

        #region IHarwareCamera

        public override CameraSupportedFeature SupportedFeaturesWhenRunning =>
            CameraSupportedFeature.ShutterMs
            | CameraSupportedFeature.GainISO
            | CameraSupportedFeature.FPS
            | CameraSupportedFeature.AoiSize
            | CameraSupportedFeature.AoiPosition;

        public override CameraSupportedFeature SupportedFeaturesWhenOpen =>
            CameraSupportedFeature.ShutterMs
            | CameraSupportedFeature.GainISO
            | CameraSupportedFeature.FPS
            | CameraSupportedFeature.AoiSize
            | CameraSupportedFeature.AoiPosition;

        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                return new DecimalValueAndRange
                {
                    Minimum = (decimal) 0.001,
                    Maximum = 5000,
                    Value = (decimal) _requestedShutterMs
                };
            }
            set
            {
                _requestedShutterMs = (double) value.Value;
                // The shutter is sent to the camera but not read back, unlike FPS, gain and AOI.
                CommitCamParameters();
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        public override DecimalValueAndRange GainISO
        {
            get
            {
                return new DecimalValueAndRange
                {
                    Minimum = 0,
                    Maximum = Evercam.GainSensorValues.Length - 1,
                    Value = (decimal) _requestedGain
                };
            }
            set
            {
                _requestedGain = (double) value.Value;
                CommitCamParameters();
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        protected override DecimalValueAndRange GetFps()
        {
            // The maximum rate falls as AOI height grows. With a sensor frequency of 40 MHz and a
            // height of 864: 864/4+6 = 222, 164*222 = 36408, and 40e6/36408 gives about 1099 fps.
            // A height of 480 gives about 1936 fps. Height/4 is integer division.
            return
                new DecimalValueAndRange
                {
                    Minimum = 1,
                    Maximum =
                        (decimal)
                            Math.Round(
                                _cameraInfo.SensorOperationFreq * 1000000.0 / (164.0 * (AOI.Height / 4 + 6))),
                    Value = (decimal) _requestedFps
                };
        }

        protected override void SetFpsToCamera(decimal fps)
        {
            _requestedFps = (double) fps;
            CommitCamParameters();
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override Rectangle AOI
        {
            get
            {
                return _aoi;
            }
            set
            {
                // Each side is clamped first: width to 64..1280, height to 32..864, X to 0..1216
                // and Y to 0..832 for the full sensor.
                int requestedWidth = (int) Math.Min(Math.Max(value.Width, FrameXAxisIncrement), MaxFrameSize.Width);
                int requestedHeight = (int) Math.Min(Math.Max(value.Height, FrameYAxisIncrement), MaxFrameSize.Height);
                int requestedX = (int) Math.Min(Math.Max(value.X, 0), MaxFrameSize.Width - FrameXAxisIncrement);
                int requestedY = (int) Math.Min(Math.Max(value.Y, 0), MaxFrameSize.Height - FrameYAxisIncrement);

                // Each value is then snapped to the nearest multiple of its step, with halves
                // rounding up. Width 100 is 1.5625 steps, giving 128; X 96 is exactly 1.5 steps,
                // which also gives 128.
                _aoi = new Rectangle(
                    (int) Math.Round(requestedX/(double) FrameXAxisIncrement, MidpointRounding.AwayFromZero)*FrameXAxisIncrement,
                    (int) Math.Round(requestedY/(double) FrameYAxisIncrement, MidpointRounding.AwayFromZero)*FrameYAxisIncrement,
                    (int) Math.Round(requestedWidth/(double) FrameXAxisIncrement, MidpointRounding.AwayFromZero)*
                    FrameXAxisIncrement,
                    (int) Math.Round(requestedHeight/(double) FrameYAxisIncrement, MidpointRounding.AwayFromZero)*
                    FrameYAxisIncrement);

                // Must come after the new _aoi is set, since GetFps derives the maximum from it.
                // An FPS above the new maximum is lowered first, and that itself commits once.
                AdjustRequestedFpsIfNeccessary();
                // The camera may still adjust the AOI, and UpdateCameraProperties stores what it
                // reports.
                CommitCamParameters();
                FirePropertyChanged(LiveCameraPropertyName.AOI);
            }
        }

        private void AdjustRequestedFpsIfNeccessary()
        {
            var fpsRange = GetFps();
            if (fpsRange.Value > fpsRange.Maximum)
            {
                SetFpsToCamera(fpsRange.Maximum);
            }
        }

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                string deviceModelName = $"Evercam [{_cameraInfo.InstalledMemoryGB}GB]";
                string deviceInfoStr = deviceModelName + " " + _cameraInfo.CameraId;
                return new DeviceCameraInfo(
                    brandType: ActiveCameraDeviceBrandType.Evercam,
                    id: deviceInfoStr,
                    available: true,
                    name: deviceModelName);
            }
        }

        public override void OpenCamera()
        {
            // IsOpen is set before the first commit, and the status read afterwards decides
            // whether a leftover recording is stopped.
            IsOpen = true;
            CommitCamParameters();
            CameraStatus cameraStatus = Evercam.GetCameraStatus(_cameraInfo.CameraEndPoint);
            if (cameraStatus.CameraMode != 15 && !cameraStatus.IsSlaveCamera)
            {
                // note: recording could continue when camera was closed last time while recording was in progress (camera crash? unplugged ethernet cable?)
                Evercam.StopRecording(_cameraInfo.CameraEndPoint);
            }
        }

        public override void CloseCamera()
        {
            IsOpen = false;
        }

        protected override void OnRequestStart()
        {
            // Recording starts before grabbing, and IsRunning is set last, so the progress handler
            // discards any frames that arrive earlier.
            StartRecording();
            _grabber.StartGrab(_aoi.Width, _aoi.Height);
            IsRunning = true;
        }

        protected override void OnRequestStop()
        {
            // Cleared first so that frames still arriving during shutdown are not published.
            IsRunning = false;
            StopRecording();
            _grabber.StopGrab();
        }

        private void StopRecording()
        {
            // In slave and external-trigger modes, both of which set _slaveCameraEnabled, no start
            // or stop command is sent to this camera.
            if (!_slaveCameraEnabled)
            {
                Evercam.StopRecording(_cameraInfo.CameraEndPoint);
            }
        }

        private void StartRecording()
        {
            if (!_slaveCameraEnabled)
            {
                Evercam.StartRecording(_cameraInfo.CameraEndPoint);
            }
        }

        protected override void Release()
        {
            if (_grabber != null)
            {
                _grabber.Dispose();
                _grabber = null;
            }
        }

        #endregion // IHarwareCamera Members

        #region IHighSpeedCamera

        /// <summary>
        /// Installed memory in bytes divided by the bytes of one frame at the current AOI, in long
        /// arithmetic because 4 GB overflows int. With 4 GB and 1280x864: 4294967296/1280 =
        /// 3355443, then /864 = 3883 frames.
        /// </summary>
        public int MaxSequenceLength => (int) (_cameraInfo.InstalledMemoryGB*1024L*1024L*1024L/_aoi.Width/_aoi.Height);

        public void ReadyCameraRecording(int sequenceLength, int preTriggerLength)
        {
            if (_waitingForTrigger)
            {
                throw new InvalidOperationException("Camera is waiting for trigger.");
            }

            if (sequenceLength <= 0 || sequenceLength > MaxSequenceLength)
            {
                throw new ArgumentOutOfRangeException(nameof(sequenceLength));
            }

            if (preTriggerLength > sequenceLength)
            {
                throw new ArgumentOutOfRangeException(nameof(preTriggerLength));
            }

            // A new range replaces the old one, so frame mapping restarts at 1 until
            // RecordingStopped adjusts it.
            _recordingSequenceRange = new RecordingSequenceRange(sequenceLength);
            int postTriggerLength = sequenceLength - preTriggerLength;
            // Only this commit sends a post-trigger length; every other commit sends 0. For 1000
            // frames with 200 before the trigger, 800 follow it.
            CommitCamParameters(postTriggerLength);

            StartRecording();

            // Set only after the commit and start calls, so a throw from either leaves the camera
            // unarmed.
            _waitingForTrigger = true;
        }

        public void CancelCameraRecording()
        {
            StopRecording();
            _waitingForTrigger = false;
        }

        public void TriggerCameraRecording()
        {
            if (!_waitingForTrigger)
            {
                throw new InvalidOperationException("Camera is not waiting for trigger. Call ReadyCameraRecording().");
            }

            // Set before StopRecording so that a RecordingStopped arriving during the call is
            // still matched.
            _waitingForStopRecording = true;
            StopRecording();
            _waitingForTrigger = false;
            // note: FramesExposed event is triggered once RecordingStopped events occurres
        }

        public CountedRef<CameraFrameData> RetrieveHSFrame(int frameIndex)
        {
            // Checked here against memory capacity; VirtualFrameToReal also rejects indices at or
            // past the recorded length.
            if (frameIndex < 0 || frameIndex >= MaxSequenceLength)
            {
                throw new ArgumentOutOfRangeException(nameof(frameIndex));
            }

            int realSequenceFrameIndex = _recordingSequenceRange.VirtualFrameToReal(frameIndex);
            // RetrieveFrame throws while live grabbing runs, so the camera must be stopped first.
            // Null means all three attempts failed.
            byte[] imageData = _grabber.RetrieveFrame(realSequenceFrameIndex, _aoi.Width, _aoi.Height);
            if (imageData == null)
            {
                return null;
            }
            // Color sensors get a frame with RGB data as well as gray data.
            var data = CameraFrameData.CreateCountedRef(_aoi.Width, _aoi.Height, _cameraInfo.SensorType == EvercamSensorType.Color);
            CopyImageData(imageData, data);
            return data;
        }

        public event EventHandler<FramesExposedEventArgs> FramesExposed;

        #endregion IHighSpeedCamera

        #region IHardwareSynchronizable

        public CameraSyncMode SupportedSyncModes => CameraSyncMode.ExternalTrigger | CameraSyncMode.MasterSlave;

        public void SetFwBusSyncOn(bool broadcast)
        {
            throw new NotSupportedException();
        }

        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            // Master mode clears only the slave flag and pushes the settings, so this camera again
            // receives start and stop commands.
            _slaveCameraEnabled = false;
            CommitCamParameters();
        }

        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            _slaveCameraEnabled = true;
            CommitCamParameters();
        }

        public void SetExternalSyncOn(SlaveCameraTriggerParameters extPars)
        {
            _externalTriggerEnabled = true;
            // External trigger also sets the slave flag, which suppresses this camera's own start
            // and stop commands.
            _slaveCameraEnabled = true;
            CommitCamParameters();
        }

        public void SetSyncOff()
        {
            _slaveCameraEnabled = false;
            _externalTriggerEnabled = false;
            CommitCamParameters();
        }

        #endregion IHardwareSynchronizable

        #region Private Methods

        private void CommitCamParameters(int postTriggerLength = 0)
        {
            // Sends every setting in one call, reading them through the public getters so that
            // they carry the stored requested values.
            CameraStatus cameraStatus = Evercam.InitCamera(new CameraInitParameters
            {
                FPS = (double) FPS.Value,
                ShutterMs = (double) ShutterMs.Value,
                Gain = (int) GainISO.Value,
                AOI = _aoi,
                IsSlaveCamera = _slaveCameraEnabled,
                ExternalSyncActive = _externalTriggerEnabled, 
                RecordedSequenceLength = _recordingSequenceRange.TotalLength,
                PostTriggerLength = postTriggerLength
            }, _cameraInfo.CameraEndPoint);
            UpdateCameraProperties(cameraStatus);
        }

        private void UpdateCameraProperties(CameraStatus cameraStatus)
        {
            // Overwrites the requested values with the camera's report, so a rejected FPS, gain or
            // AOI shows up in the getters.
            _requestedFps = cameraStatus.FPS;
            _requestedGain = cameraStatus.SensorGain;
            _aoi = cameraStatus.AOI;
        }

        private void Grabber_IdentifiedProgressChanged(object sender, IdentifiedProgressEventArgs e)
        {
            var acquireTime = DateTime.Now;
            var acquireTimestamp = PerfCounter.Instance.Seconds;
            // Counted before the IsRunning check, so frames received while stopped, for example
            // during RetrieveHSFrame, still advance the frame id.
            _frameCount++;

            if (!IsRunning)
                return;

            var frameInfo = new CameraFrameInfo(frameId: _frameCount, dateTime: acquireTime,
                computerClockTimeSeconds: acquireTimestamp, cameraInternalTimeSeconds: null);

            // The grabber's shared buffer is copied into a new frame, so handlers never receive
            // the grabber's array directly.
            byte[] data = _grabber.CurrentFrameData;

            var newFrame = CameraFrameData.CreateCountedRef(_aoi.Width, _aoi.Height, _cameraInfo.SensorType == EvercamSensorType.Color);
            // The using block releases this method's reference after FireNewFrameEvent returns.
            using (newFrame)
            {
                CopyImageData(data, newFrame);
                FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, newFrame));
            }
        }

        private void CopyImageData(byte[] bufferData, CountedRef<CameraFrameData> newFrame)
        {
            if (_cameraInfo.SensorType == EvercamSensorType.Color)
            {
                // Color data is a raw GRBG Bayer mosaic. AForge demosaics it to 24-bit RGB, and it
                // is then reduced to gray with the given R, G and B weights.
                var bayerFilter = new BayerFilterOptimized
                {
                    Pattern = BayerPattern.GRBG
                };

                var Grayscale = new Grayscale(0.299, 0.587, 0.113);

                // Pinning keeps the managed buffer in place while UnmanagedImage reads from its
                // address, with a stride equal to the width. The handle is freed after both
                // filters are done.
                GCHandle handle = GCHandle.Alloc(bufferData, GCHandleType.Pinned);
                using (var sourceImage = new UnmanagedImage(handle.AddrOfPinnedObject(), _aoi.Width, _aoi.Height, _aoi.Width, PixelFormat.Format8bppIndexed))
                using (var newImage = bayerFilter.Apply(sourceImage))
                {
                    // Three bytes per pixel: a 640x480 AOI copies 921600 bytes.
                    Marshal.Copy(newImage.ImageData, newFrame.Value.RGBData, 0, _aoi.Width * _aoi.Height * 3);

                    using (var grayImage = Grayscale.Apply(newImage))
                    {
                        Marshal.Copy(grayImage.ImageData, newFrame.Value.Data, 0, _aoi.Width * _aoi.Height);
                    }
                }

                handle.Free();
            }
            else
            {
                // Mono sensors deliver one byte per pixel, which is copied as is.
                Array.Copy(bufferData, newFrame.Value.Data, _aoi.Width * _aoi.Height);
            }
        }

        /// <summary>
        /// Implements synchronisation after exposure when stop recording
        /// command is send to all devices connected to Evercam trigger.
        /// Receiving RecordingStopped event from all camera devices 
        /// implies end of exposure.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Evercam_RecordingStopped(object sender, RecordingStoppedEventArgs e)
        {
            // Stops reported for other endpoints, or arriving without a pending trigger, are
            // ignored.
            if (e.CameraEndPoint.Equals(_cameraInfo.CameraEndPoint) && _waitingForStopRecording)
            {
                int realStart = e.Status.RealStartFrame;
                int realEnd = e.Status.RealEndFrame;
                // The camera's real first and last frame replace the assumed range before
                // listeners learn the frame count.
                _recordingSequenceRange.AdjustStartEnd(realStart, realEnd);

                FramesExposed.SafeInvoke(this,
                    new FramesExposedEventArgs(_recordingSequenceRange.TotalLength));
                _waitingForStopRecording = false;
            }
        }

        #endregion // Private Methods
    } // class EvercamHSCamera
}
