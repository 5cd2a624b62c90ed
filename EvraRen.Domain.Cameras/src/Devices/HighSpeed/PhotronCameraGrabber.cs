using System.Reflection;
using System.Threading;
using log4net;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    /// <summary>
    /// Reads the live image of a Photron camera on a background thread; each image is announced
    /// by IdentifiedProgressChanged and stays in CurrentFrameData until the next.
    /// </summary>
    internal sealed class PhotronCameraGrabber : BackgroundRunner
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const uint ChildNo = 1;
        private const uint BitDepth = 8;

        private readonly uint _deviceNo;

        public PhotronCameraGrabber(uint deviceNo)
            : base("PhotronCameraGrabber")
        {
            _deviceNo = deviceNo;
        }

        public byte[] CurrentFrameData { get; private set; }

        public void Start()
        {
            StartAsync();
        }

        public void Stop()
        {
            InterruptJob();
            // Stop returns only after the background job has ended, polling every millisecond.
            while (IsTaskRunning)
            {
                Thread.Sleep(1);
            }
        }

        protected override void DoRunnerJob()
        {
            while (!_interruptRequested)
            {
                uint width, height, retCode;
                // The resolution is read for every frame, so the buffer always fits the current
                // size.
                if (PhotronSdk.PDC_GetResolution(_deviceNo, ChildNo, out width, out height, out retCode) != 1)
                {
                    _log.Error("Photron camera - PDC_GetResolution failed: " + (PdcErrorCode)retCode);
                    // A failed call ends the job. No further frames are announced, and
                    // CurrentFrameData keeps the last good image.
                    return;
                }

                // One byte per pixel, matching BitDepth. For example, 1024 x 1024 gives 1,048,576
                // bytes.
                var data = new byte[width * height];
                if (PhotronSdk.PDC_GetLiveImageData(_deviceNo, ChildNo, BitDepth, data, out retCode) != 1)
                {
                    _log.Error("Photron camera - PDC_GetLiveImageData failed: " + (PdcErrorCode)retCode);
                    return;
                }

                // A new array is made per frame, so a reader still holding the previous image does
                // not see it overwritten.
                CurrentFrameData = data;
                ReportIdentifiedProgress(0);
            }
        }
    }
}
