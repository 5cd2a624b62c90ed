/*
 * Receives Spinnaker image events and drops incomplete or zero-sized frames with a warning. It
 * converts the remaining frames to Mono8 and raises ImageCaptured, adding a chunk timestamp when
 * the camera enabled one. The converted image is disposed as soon as the event call returns, and
 * the source image is released on every path, including early returns and exceptions.
 */
using System;
using log4net;
using EvraRen.Utilities;
using SpinnakerNET;

namespace EvraRen.Domain.Cameras.Devices
{
    class NorraTorImageEventListener : ManagedImageEvent
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly bool _timestampAvailable;

        public NorraTorImageEventListener(bool timestampAvailable)
        {
            _timestampAvailable = timestampAvailable;
        }

        protected override void OnImageEvent(ManagedImage image)
        {
            try
            {
                if (image.IsIncomplete)
                {
                    _log.WarnFormat("NorraTor camera: Image incomplete with image status {0}!", image.ImageStatus);
                    return;
                }
                if (image.Width == 0 || image.Height == 0)
                {
                    _log.Warn("NorraTor camera: The retrieved image is empty!");
                    return;
                }
                // The device timestamp is divided by 1e9, e.g. 2500000000 gives 2.5.
                double? timestamp = _timestampAvailable ? image.TimeStamp/1e9 : (double?) null;

                using (IManagedImage converted = image.Convert(PixelFormatEnums.Mono8, ColorProcessingAlgorithm.NEAREST_NEIGHBOR))
                {
                    ImageCaptured.SafeInvoke(this, new NorraTorImageEventArgs(timestamp, converted));
                }
            }
            finally
            {
                image.Release();
            }
        }

        public event EventHandler<NorraTorImageEventArgs> ImageCaptured;
    }
}
