/*
 * Simulates a high-speed camera from a set of image files, building on CameraFake. The constructor
 * decodes every file in _imageFiles into a grayscale byte buffer of MaxFrameSize. While the camera
 * runs, each NextFrame tick from the shared FrameIndexSequenceGenerator publishes the cached
 * buffer picked by the tick's file index. Recording is only a flag: ReadyCameraRecording arms it
 * and stores the length, and TriggerCameraRecording disarms it and raises FramesExposed with that
 * length. RetrieveHSFrame reads a file from disk again on every call, cropped to the current AOI.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ManagedIO;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    public sealed class CameraFakeHighSpeed : CameraFake, IHighSpeedCamera
    {
        #region Fields 

        /// <summary>
        /// Set by ReadyCameraRecording and cleared by a trigger or a cancel; arming twice without
        /// either in between throws.
        /// </summary>
        private bool _waitingForTrigger;
        private int _requestedSequenceLength;
        private readonly IList<byte[]> _images = new List<byte[]>();
        private int _highSpeedFPS = 500;
        #endregion // Fields 

        internal CameraFakeHighSpeed(double requiredFps, string imageExtension, string imageDirectory,
            FrameIndexSequenceGenerator syncToken) : base(requiredFps, imageExtension, imageDirectory, syncToken)
        {
            // Decoding happens once here, so each tick only indexes an in-memory list whose
            // positions follow the order of _imageFiles.
            LoadImagesToCache();
        }

        private void LoadImagesToCache()
        {
            var aoiRect = new Rectangle(new Point(), MaxFrameSize);
            foreach (var image in _imageFiles)
            {
                // One byte per pixel at full frame size; a 640x480 maximum gives 307200 bytes per
                // image.
                var arrayDest = new byte[MaxFrameSize.Width * MaxFrameSize.Height];
                GrayScaleImageLoader.ImageFromFile(image, aoiRect, arrayDest);
                _images.Add(arrayDest);
            }
        }

        protected override void SyncToken_NextFrame(object sender, FrameIndexSequenceGeneratorEventArgs e)
        {
            if (!IsRunning)
                return;

            var frameInfo =
                new CameraFrameInfo(
                    e.FrameId,
                    DateTime.Now,
                    PerfCounter.Instance.Seconds,
                    null);

            var newFrame = CameraFrameData.CreateCountedRef(MaxFrameSize.Width, MaxFrameSize.Height,
                _images[e.FrameFileIndex]);
            // The using block releases this method's reference once FireNewFrameEvent has
            // returned.
            using (newFrame)
            {
                FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, newFrame));
            }
        }

        #region IHarwareCamera Members


        public override CameraSupportedFeature SupportedFeaturesWhenOpen =>
            CameraSupportedFeature.ShutterMs
            | CameraSupportedFeature.GainISO
            | CameraSupportedFeature.FPS
            | CameraSupportedFeature.HighSNR
            | CameraSupportedFeature.AoiSize
            | CameraSupportedFeature.AoiPosition;

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                return new DeviceCameraInfo
                (
                    brandType: ActiveCameraDeviceBrandType.HighspeedFake,
                    id: "CameraFakeHighSpeed " + _camId,
                    available: true,
                    name: "CameraFake - HighSpeed " + _camId
                );
            }
        }

        #endregion // IHarwareCamera Members

        #region IHighSpeedCamera Members

        public DecimalValueAndRange HighSpeedFPS
        {
            get
            {
                return new DecimalValueAndRange
                {
                    Minimum = 1,
                    Maximum = 1000,
                    Value = _highSpeedFPS
                };
            }
            set
            {
                // The decimal is truncated to int, so 250.7 is stored as 250; the 1 to 1000 range
                // is only reported by the getter.
                _highSpeedFPS = (int)value.Value;
            }
        }

        public bool FPNCorrection { get; set; }

        /// <summary>
        /// Fixed at 1000 frames, whatever the AOI.
        /// </summary>
        public int MaxSequenceLength => 1000;

        public Size FrameSize => new Size(AOI.Width, AOI.Height);

        public void ReadyCameraRecording(int sequenceLength, int preTriggerLength)
        {
            if (_waitingForTrigger)
            {
                throw new InvalidOperationException("Camera is waiting for trigger.");
            }

            _waitingForTrigger = true;
            _requestedSequenceLength = sequenceLength;
        }

        public void CancelCameraRecording()
        {
            _waitingForTrigger = false;
        }

        public void TriggerCameraRecording()
        {
            if (!_waitingForTrigger)
            {
                throw new InvalidOperationException("Camera is not waiting for trigger. Call ReadyCameraRecording().");
            }

            _waitingForTrigger = false;
            // Exposure is simulated as instant: the event fires synchronously inside this call,
            // with the length stored by ReadyCameraRecording.
            FramesExposed.SafeInvoke(this, new FramesExposedEventArgs(_requestedSequenceLength));
        }

        public CountedRef<CameraFrameData> RetrieveHSFrame(int frameNum)
        {
            var data = CameraFrameData.CreateCountedRef(AOI.Width, AOI.Height, false);
            // Files are reused in a cycle: with 12 files, frame 30 reads file 30 % 12 = 6. Only
            // the AOI region of that file is decoded into the new frame.
            GrayScaleImageLoader.ImageFromFile(_imageFiles[frameNum % _imageFiles.Length], AOI, data.Value.Data);
            return data;
        }

        public event EventHandler<FramesExposedEventArgs> FramesExposed;

        #endregion // IHighSpeedCamera Members
    }
}
