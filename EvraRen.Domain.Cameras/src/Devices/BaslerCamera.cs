/*
 * Drives a Basler camera through the pylon stream grabber and turns each grabbed image into a
 * frame event. Opening runs the base configuration plus this class's chunk, pixel format and
 * trigger setup, then attaches the grab handlers. Starting sets IsRunning before the grabber
 * starts, and stopping clears it afterwards. The hardware and software sync methods reprogram I/O
 * lines and trigger selectors; the setters among them require the camera to be open and not
 * running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Basler.Pylon;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using Rectangle = System.Drawing.Rectangle;

namespace EvraRen.Domain.Cameras.Devices
{
    internal sealed class BaslerCamera : BaslerCameraBase, IHardwareSynchronizable, ISoftwareSynchronizable
    {
        /// <summary>
        /// Counts every ImageGrabbed callback, including images dropped while not running; it
        /// becomes the frame id when no counter chunk is readable.
        /// </summary>
        private int _frameCount;
        /// <summary>
        /// Holds the last grab error code logged, so an error repeating with the same code is
        /// logged only once until a different code appears.
        /// </summary>
        private int _lastErrorCode;
        private bool _timestampChunkAvailable;
        private bool _framecounterChunkAvailable;
        private bool _counterValueChunkAvailable;
        /// <summary>
        /// Divisor that turns chunk timestamp ticks into seconds; it is read from the camera at
        /// open.
        /// </summary>
        private double _timestampTickFrequency;

        /// <summary>
        /// Maps connector pin numbers 1 to 4 to pylon line names; each sync method chooses its own
        /// fallback line for pins not in the table.
        /// </summary>
        readonly Dictionary<int, string> PinNumberToLineStringMapper = new Dictionary<int, string>
        {
            {1, PLCamera.LineSelector.Line3},
            {2, PLCamera.LineSelector.Line1},
            {3, PLCamera.LineSelector.Line4},
            {4, PLCamera.LineSelector.Line2},
        };

        internal BaslerCamera(ICameraInfo cameraInfo)
            : base(cameraInfo)
        {
        }

        protected override void OnRequestStart()
        {
            // Set before the grabber starts because the grab handler discards images while
            // IsRunning is false, so the first frames would otherwise be lost.
            IsRunning = true;
            Camera.StreamGrabber.Start(GrabStrategy.OneByOne, GrabLoop.ProvidedByStreamGrabber);
        }

        protected override void OnRequestStop()
        {
            Camera.StreamGrabber.Stop();
            IsRunning = false;
        }

        public override void OpenCamera()
        {
            // The base opens the device, which raises CameraOpened and runs Camera_CameraOpened
            // before the grab handlers below are attached.
            base.OpenCamera();

            Camera.StreamGrabber.ImageGrabbed += StreamGrabber_ImageGrabbed;
            Camera.StreamGrabber.GrabStopped += StreamGrabber_GrabStopped;
        }

        public override void CloseCamera()
        {
            Camera.StreamGrabber.ImageGrabbed -= StreamGrabber_ImageGrabbed;
            Camera.StreamGrabber.GrabStopped -= StreamGrabber_GrabStopped;
            //close live settings
            Camera.Parameters[PLCamera.ChunkModeActive].TrySetValue(false);
            // Chunk mode is switched off above while the device is still open; only then does the
            // base close it.
            base.CloseCamera();
        }

        protected override void Camera_CameraOpened(object sender, EventArgs e)
        {
            base.Camera_CameraOpened(sender, e);

            //frame size
            var width = (int)Camera.Parameters[PLCamera.SensorWidth].GetValueOrDefault(0);
            var height = (int)Camera.Parameters[PLCamera.SensorHeight].GetValueOrDefault(0);
            // Maximum frame size is the full sensor rather than the current AOI; a dimension the
            // camera does not report becomes 0.
            MaxFrameSize = new Size(width, height);

            //pixel format
            Camera.Parameters[PLCamera.PixelFormat].TrySetValue(PLCamera.PixelFormat.Mono8);

            //basler timestamps
            if (Camera.Parameters[PLCamera.ChunkModeActive].TrySetValue(true))
            {
                // ChunkSelector picks the chunk that the following ChunkEnable applies to, so each
                // select must come before its enable; a false result leaves that flag off and the
                // grab handler ignores that chunk.
                _timestampChunkAvailable = Camera.Parameters[PLCamera.ChunkSelector].TrySetValue(PLCamera.ChunkSelector.Timestamp);
                if (_timestampChunkAvailable)
                {
                    Camera.Parameters[PLCamera.ChunkEnable].TrySetValue(true);
                    // Falls back to 1,000,000,000 ticks per second when unreadable; with that
                    // value a chunk timestamp of 2,500,000,000 becomes 2.5 seconds.
                    _timestampTickFrequency = Camera.Parameters[PLCamera.GevTimestampTickFrequency].GetValueOrDefault(1000000000);
                }

                _framecounterChunkAvailable = Camera.Parameters[PLCamera.ChunkSelector].TrySetValue(PLCamera.ChunkSelector.Framecounter);
                if (_framecounterChunkAvailable)
                {
                    Camera.Parameters[PLCamera.ChunkEnable].TrySetValue(true);
                }

                _counterValueChunkAvailable = Camera.Parameters[PLCamera.ChunkSelector].TrySetValue(PLCamera.ChunkSelector.CounterValue);
                if (_counterValueChunkAvailable)
                {
                    Camera.Parameters[PLCamera.ChunkEnable].SetValue(true);
                    // Counter1 counts frame starts, so its chunk value can serve as frame id when
                    // the frame counter chunk is not readable.
                    Camera.Parameters[PLCamera.CounterSelector].SetValue(PLCamera.CounterSelector.Counter1);
                    Camera.Parameters[PLCamera.CounterEventSource].SetValue(PLCamera.CounterEventSource.FrameStart);
                }
            }

            //trigger
            if (Camera.Parameters[PLCamera.TriggerSelector].TrySetValue(PLCamera.TriggerSelector.FrameBurstStart))
            {
                Camera.Parameters[PLCamera.TriggerMode].TrySetValue(PLCamera.TriggerMode.Off);
            }

            //other
            Camera.Parameters[PLCamera.CenterX].TrySetValue(false);
            Camera.Parameters[PLCamera.CenterY].TrySetValue(false);
            Camera.Parameters[PLCamera.GevSCPSPacketSize].TrySetValue(1500, IntegerValueCorrection.Nearest);

            //these values exist only on new cameras
            Camera.Parameters[PLCameraInstance.MaxNumBuffer].TrySetValue(5, IntegerValueCorrection.Nearest);
        }


        public CameraSyncMode SupportedSyncModes
        {
            get { return CameraSyncMode.ExternalTrigger | CameraSyncMode.MasterSlave; }
        }

        public void SetFwBusSyncOn(Boolean broadcast)
        {
            throw new InvalidOperationException("Device does not support this synchronization mode.");
        }

        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            // Sync may only change while open and not running; SetSyncOff then clears any existing
            // trigger setup before the master output is configured.
            ThrowWhenSyncCannotBeChanged();
            SetSyncOff();

            // Example: pin 3 maps to Line4, while an unmapped pin such as 7 falls back to Line2.
            string line = PinNumberToLineStringMapper.ContainsKey(masterPars.PinNumber) ? PinNumberToLineStringMapper[masterPars.PinNumber]: PLCamera.LineSelector.Line2;
            // If the camera accepts Out1 as a line, Out1 is used regardless of the pin number.
            line = Camera.Parameters[PLCamera.LineSelector].CanSetValue(PLCamera.LineSelector.Out1) ? PLCamera.LineSelector.Out1 : line;
            if (Camera.Parameters[PLCamera.LineSelector].TrySetValue(line))
            {
                if (IsLineBothInputAndOutput(line))
                {
                    Camera.Parameters[PLCamera.LineMode].TrySetValue(PLCamera.LineMode.Output);
                }
                // The line carries the exposure-active signal, and PinPolarity decides whether
                // that signal is inverted.
                Camera.Parameters[PLCamera.LineSource].TrySetValue(PLCamera.LineSource.ExposureActive);
                Camera.Parameters[PLCamera.LineInverter].TrySetValue(masterPars.PinPolarity);
            }
        }

        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            // Slave mode is external trigger mode with the internal frame rate limit turned off,
            // so frame timing follows the trigger.
            SetExternalSyncOn(slavePars);
            Camera.Parameters[PLCamera.AcquisitionFrameRateEnable].TrySetValue(false);
        }

        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowWhenSyncCannotBeChanged();

            string line = PinNumberToLineStringMapper.ContainsKey(slavePars.InputPinNumber) ? PinNumberToLineStringMapper[slavePars.InputPinNumber] : PLCamera.LineSelector.Line1;
            if (IsLineBothInputAndOutput(line)
                && Camera.Parameters[PLCamera.LineSelector].TrySetValue(line))
            {
                Camera.Parameters[PLCamera.LineMode].TrySetValue(PLCamera.LineMode.Input);     
            }

            // Unlike SetMasterSyncOn, this does not call SetSyncOff first, so an acquisition start
            // trigger set earlier stays as it was.
            if (Camera.Parameters[PLCamera.TriggerSelector].TrySetValue(PLCamera.TriggerSelector.FrameStart))
            {
                Camera.Parameters[PLCamera.TriggerMode].TrySetValue(PLCamera.TriggerMode.On);
                // The trigger source is the line chosen from the pin map, with a fallback to
                // Line1; each edge of the chosen polarity starts one frame.
                Camera.Parameters[PLCamera.TriggerSource].TrySetValue(line);
                Camera.Parameters[PLCamera.TriggerActivation].TrySetValue(
                    slavePars.RisingNotFalling
                        ? PLCamera.TriggerActivation.RisingEdge
                        : PLCamera.TriggerActivation.FallingEdge);
            }
        }

        public void SetSyncOff()
        {
            // Turns off both the acquisition start and the frame start triggers and re-enables the
            // frame rate limit that SetSlaveSyncOn disabled; I/O line settings stay unchanged.
            ThrowWhenSyncCannotBeChanged();

            if (Camera.Parameters[PLCamera.TriggerSelector].TrySetValue(PLCamera.TriggerSelector.AcquisitionStart))
                Camera.Parameters[PLCamera.TriggerMode].TrySetValue(PLCamera.TriggerMode.Off);
            
            if (Camera.Parameters[PLCamera.TriggerSelector].TrySetValue(PLCamera.TriggerSelector.FrameStart))
                Camera.Parameters[PLCamera.TriggerMode].TrySetValue(PLCamera.TriggerMode.Off);

            Camera.Parameters[PLCamera.AcquisitionFrameRateEnable].TrySetValue(true);
        }

        private void ThrowWhenSyncCannotBeChanged()
        {
            if (!IsOpen || IsRunning)
                throw new InvalidOperationException("Camera must be open and not running.");
        }

        private Boolean IsLineBothInputAndOutput(string line)
        {
            return line == PLCamera.LineSelector.Line3 || line == PLCamera.LineSelector.Line4;
        }

        #region ISoftwareSynchronizable implementation
        public void SetSoftwareSync(int acquisitionFrameCount)
        {
            ThrowWhenSyncCannotBeChanged();

            // Each software trigger then starts an acquisition of acquisitionFrameCount frames; an
            // out-of-range count only logs a warning, and the count is not applied.
            if (Camera.Parameters[PLCamera.TriggerSelector].TrySetValue(PLCamera.TriggerSelector.AcquisitionStart))
            {
                Camera.Parameters[PLCamera.TriggerMode].TrySetValue(PLCamera.TriggerMode.On);
                Camera.Parameters[PLCamera.TriggerSource].TrySetValue(PLCamera.TriggerSource.Software);
                if (!Camera.Parameters[PLCamera.AcquisitionFrameCount].TrySetValue(acquisitionFrameCount))
                    _log.Warn("AcquisitionFrameCount of camera software trigger is out of range.");
            }
        }

        public void GenerateSoftwareTrigger()
        {
            Camera.ExecuteSoftwareTrigger();
        }
        #endregion ISoftwareSynchronizable implementation

        private void StreamGrabber_ImageGrabbed(object sender, ImageGrabbedEventArgs e)
        {
            var timestamp = DateTime.Now;
            var secondsSinceBoot = PerfCounter.Instance.Seconds;
            _frameCount++;

            if (!IsRunning)
                return;

            IGrabResult ge = e.GrabResult;

            if (ge.GrabSucceeded)
            {
                int frameId = _frameCount;
                // Frame id priority is the hardware frame counter chunk, then the Counter1 value
                // chunk, then the local callback count; with neither chunk readable, the fifth
                // callback gives id 5.
                if (_framecounterChunkAvailable && ge.ChunkData[PLChunkData.ChunkFramecounter].IsReadable)
                {
                    frameId = (int)ge.ChunkData[PLChunkData.ChunkFramecounter].GetValue();
                }
                else if (_counterValueChunkAvailable && ge.ChunkData[PLChunkData.ChunkCounterValue].IsReadable)
                {
                    frameId = (int)ge.ChunkData[PLChunkData.ChunkCounterValue].GetValue();
                }

                double? secondsSinceBoot2 = null;
                if (_timestampChunkAvailable && ge.ChunkData[PLChunkData.ChunkTimestamp].IsReadable)
                {
                    // Camera-side time in seconds, kept next to the host-side secondsSinceBoot; it
                    // stays null when the timestamp chunk is off or unreadable.
                    secondsSinceBoot2 = ge.ChunkData[PLChunkData.ChunkTimestamp].GetValue() / _timestampTickFrequency;
                }

                var info = new CameraFrameInfo(frameId, timestamp, secondsSinceBoot, secondsSinceBoot2);

                int imgWidth = ge.Width;
                int imgHeight = ge.Height;
                var imgData = (byte[])ge.PixelData;

                // The frame buffer is reference counted, and this method's reference is disposed
                // once the event handlers return.
                using (var data = CameraFrameData.CreateCountedRef(imgWidth, imgHeight, false))
                {
                    // Copies width times height bytes, one byte per pixel as in the Mono8 format
                    // requested at open; for example, 640 by 480 copies 307,200 bytes.
                    Array.Copy(imgData, data.Value.Data, imgWidth*imgHeight);
                    FireNewFrameEvent(new CameraSingleFrameEventArgs(info, data));
                }
            }
            else if (_lastErrorCode != ge.ErrorCode)
            {
                _log.Error(string.Format("Basler camera - a grab error occurred: {0} {1}", ge.ErrorCode, ge.ErrorDescription));
                _lastErrorCode = ge.ErrorCode;
            }
        }

        private void StreamGrabber_GrabStopped(object sender, GrabStopEventArgs e)
        {
            // User-requested stops are silent; a stop for any other reason is logged with its
            // message.
            if (e.Reason != GrabStopReason.UserRequest)
            {
                _log.Error(string.Format("Basler camera - a grab error occurred: {0}", e.ErrorMessage));
            }
        }
    }
}
