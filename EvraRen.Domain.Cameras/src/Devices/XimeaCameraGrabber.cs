using System.Reflection;
using System.Threading;
using log4net;
using xiApi.NET;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras.Devices
{
    /// <summary>
    /// Takes images from a Ximea camera on a background thread; each image is announced by
    /// IdentifiedProgressChanged and stays in CurrentFrameInfo/CurrentFrameData until the next.
    /// </summary>
    internal sealed class XimeaCameraGrabber : BackgroundRunner
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int ImageTimeoutMs = 1000;

        private readonly xiCam _camera;

        public XimeaCameraGrabber(xiCam camera)
            : base("XimeaCameraGrabber")
        {
            _camera = camera;
            LogErrors = true;
        }

        /// <summary>
        /// Off while the camera waits for external triggers, when a missing image is no error.
        /// </summary>
        public bool LogErrors { get; set; }

        public xiImg CurrentFrameInfo { get; private set; }

        public byte[] CurrentFrameData
        {
            get { return CurrentFrameInfo.Pixels; }
        }

        public void Start()
        {
            _camera.StartAcquisition();
            StartAsync();
        }

        public void Stop()
        {
            InterruptJob();
            while (IsTaskRunning)
            {
                Thread.Sleep(1);
            }
            _camera.StopAcquisition();
        }

        protected override void DoRunnerJob()
        {
            while (!_interruptRequested)
            {
                var image = new xiImg();
                try
                {
                    _camera.GetImage(image, ImageTimeoutMs);
                }
                catch (xiExc e)
                {
                    if (LogErrors)
                        _log.Warn("Ximea camera - no image: " + e.Message);
                    continue;
                }
                CurrentFrameInfo = image;
                ReportIdentifiedProgress(0);
            }
        }
    }
}
