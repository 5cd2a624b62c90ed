/*
 * Simulates a camera that produces frames without image data. A periodic timer, created at 100 Hz,
 * fires a frame event with null data on each tick. Starting and stopping run and halt the timer,
 * while opening and closing only flip IsOpen. FPS is the only adjustable feature and is read back
 * from the timer's own frequency.
 */
using System;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Cameras.Devices
{
    public class NullCamera : CameraBase
    {
        private const int DefaultFps = 100;
        private readonly PeriodicThreadTimer _timer;
        /// <summary>
        /// Only ever incremented, so frame ids keep rising across stop and start; the first frame
        /// has id 1.
        /// </summary>
        private int _frameCount;

        public NullCamera()
        {
            _timer = TimerFactory.CreateTimerWithRequestedFrequency(DefaultFps);
            _timer.NextTick += Timer_Tick;
        }

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                // Unlike the other devices, passes true and the current frame rate as the last two
                // arguments.
                return new DeviceCameraInfo(ActiveCameraDeviceBrandType.Null, 
                                            "NullCamera", 
                                            true, 
                                            //device name
                                            "Null Camera", 
                                            true, 
                                            GetFps().Value);
            }
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                return CameraSupportedFeature.FPS;
            }
        }

        protected override DecimalValueAndRange GetFps()
        {
            // Reads the timer's frequency, so the value reflects the last ChangeFrequency call;
            // the 0 to 1000 range is fixed.
            return new DecimalValueAndRange
                    {
                        Minimum = 0, 
                        Maximum = 1000, 
                        Value = (decimal)_timer.TimerFrequencyHz
                    };
        }

        protected override void SetFpsToCamera(decimal fps)
        {
            _timer.ChangeFrequency((double)fps);
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override void OpenCamera()
        {
            IsOpen = true;
        }

        public override void CloseCamera()
        {
            IsOpen = false;
        }

        protected override void OnRequestStart()
        {
            _timer.Start();
            IsRunning = true;
        }

        protected override void OnRequestStop()
        {
            _timer.Stop();
            IsRunning = false;
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            _frameCount++;
            // Handlers receive this frame with a null data reference.
            var frameInfo = new CameraFrameInfo(_frameCount, DateTime.Now, PerfCounter.Instance.Seconds);
            //no data
            FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, null));
        }

        protected override void Release()
        {
            // The handler is detached before the timer is disposed, so no tick reaches it during
            // disposal.
            _timer.NextTick -= Timer_Tick;
            _timer.Dispose();
        }
    }
}
