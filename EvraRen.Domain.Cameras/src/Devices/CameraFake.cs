/*
 * Emulates a camera by replaying image files from a directory, in name order, as grayscale frames.
 * A FrameIndexSequenceGenerator raises NextFrame at the set rate; it is either passed in and
 * shared with other fakes or created for this camera. Each event that arrives while running loads
 * the file at the event's file index and fires it as a new frame. Open, start, stop and close must
 * come in that order, and each throws NotSupportedException when called out of turn. Shutter,
 * gain, FPS and high-SNR values are kept in fields, and the sync setters only check that the
 * camera is open and not running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using ManagedIO;

namespace EvraRen.Domain.Cameras.Devices
{
    /// <summary>
    /// A camera fake that loads an image from a given directory.
    /// Images in the directory must be files whose name is the frame index, padded with zeroes to 6 positions.
    /// For example, the image for the first frame would be "000001.tif".
    /// All indexes must be consecutive and higher than zero.
    /// </summary>
    public class CameraFake : CameraBase,
                              IHardwareSynchronizable
    {
        /// <summary>
        /// Shared by all instances. Each constructor takes the current value as its id and then
        /// increments it, so fakes get ids 0, 1, 2 in creation order.
        /// </summary>
        private static int CameraFakeCount;
        protected readonly int _camId;
        protected readonly string[] _imageFiles;
        protected readonly long _initialTimeTicks;

        /// <summary>
        /// The getters return these fields. The setters overwrite them without checking the
        /// reported ranges, and a file name ending in "ms" can also change the shutter value during
        /// playback.
        /// </summary>
        private decimal _actualShutterMs  = 40;
        private decimal _actualGainISO    = 0;
        /// <summary>
        /// Starts at 10 whatever requiredFps is passed to the constructor; only SetFpsToCamera
        /// changes it.
        /// </summary>
        private decimal _actualFPS        = 10;
        private readonly decimal _maxFPS  = 1000;
        private decimal _actualHighSNR    = 4;

        internal CameraFake(double requiredFps, 
                            string imageExtension, 
                            string imageDirectory,
                            FrameIndexSequenceGenerator syncToken)
        {
            _initialTimeTicks = DateTime.Now.Ticks;
            if(!Directory.Exists(imageDirectory))
            {
                throw new ArgumentException(imageDirectory + " directory does not exist.");
            }
            // Only files with the given extension count; with "tif" the pattern is "*.tif".
            var files = Directory.GetFiles(imageDirectory, "*." + imageExtension);
            // Fewer than two matching files, including an empty directory, rejects the directory.
            if(files.Length < 2)
            {
                throw new ArgumentException("Need at least 2 files with the " + imageExtension + " extension.");
            }
            //Filenames are sorted alphabetically and not necessarily in sequential order
            //thus, we sort the names explicitly to ensure we open them in the correct sequence
            Array.Sort(files);
            // The sorted array is the playback order, and a frame event's FrameFileIndex indexes
            // straight into it.
            _imageFiles = files;
            _camId = CameraFakeCount++;

            // A shared token lets several fakes step through frames together. Without one, a new
            // generator is built from this camera's requiredFps and its file count.
            SyncToken
                = syncToken
                ?? new FrameIndexSequenceGenerator(requiredFps, this, _imageFiles.Length);

            // A newly built generator uses _imageFiles.Length and so passes this check. A shared
            // one fails it when another fake was built with a different number of files.
            if(SyncToken.TotalFrameCount != _imageFiles.Length)
            {
                throw new ArgumentException(
                    "The number of frames in the directory must be the same for all synchronized camera fakes.",
                    "syncToken");
            }

            // Stays subscribed for the camera's lifetime. Events that arrive while not running are
            // dropped in the handler, and Release unsubscribes.
            SyncToken.NextFrame += SyncToken_NextFrame;
            EmulateOpenCloseDelay = false;
            //read image to get the fixed frame size
            Int32 Width, Height;
            var dataRef = new byte[0];
            // The first file sets the frame size for every later frame. The pixel data read here
            // is not kept; only Width and Height are used.
            GrayScaleImageLoader.ImageFromFile(_imageFiles[0], ref dataRef, out Width, out Height);
            MaxFrameSize = new Size(Width, Height);
        }

        public FrameIndexSequenceGenerator SyncToken { get; private set; }

        private bool EmulateOpenCloseDelay { get; set; }

        /// <summary>
        /// Runs on each tick of SyncToken. With a shared token every synchronized fake receives the
        /// same FrameId and FrameFileIndex, so their frames line up.
        /// </summary>
        protected virtual void SyncToken_NextFrame(object sender, FrameIndexSequenceGeneratorEventArgs e)
        {
            if(false == IsRunning)
            {
                return;
            }
            // The wall-clock time and the PerfCounter seconds are taken when the event is handled,
            // before the file is read.
            var frameInfo = new CameraFrameInfo(e.FrameId, DateTime.Now, PerfCounter.Instance.Seconds);
            // The buffer always has the size of the first file. The using block releases this
            // method's reference after FireNewFrameEvent returns.
            using(var data = CameraFrameData.CreateCountedRef(MaxFrameSize.Width, MaxFrameSize.Height, false))
            {
                var filename = _imageFiles[e.FrameFileIndex];
                GrayScaleImageLoader.ImageFromFile(filename, MaxAOI, data.Value.Data);
                //use file name to change properties with test values
                var name = Path.GetFileNameWithoutExtension(filename);
                // A file named for example "12.5ms" sets the shutter to 12.5 before its frame is
                // fired. If the rest of the name does not convert, the value is left as it was.
                // The new value stays for later frames and is stored directly, not through the
                // ShutterMs setter, so no property change is raised.
                if(name.EndsWith("ms"))
                {
                    var value = StringConversions.ConvertToNullable<decimal>(name.Remove(name.Length - 2));
                    if(value.HasValue)
                    {
                        _actualShutterMs = value.Value;
                    }
                }
                FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, data));
            }
        }

        protected override void Release()
        {
            // The handler is detached before SyncToken.Release, so it cannot run on a released
            // token; SyncToken is null afterwards.
            SyncToken.NextFrame -= SyncToken_NextFrame;
            SyncToken.Release(this);
            SyncToken = null;
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                return CameraSupportedFeature.ShutterMs 
                     | CameraSupportedFeature.GainISO
                     | CameraSupportedFeature.FPS 
                     | CameraSupportedFeature.HighSNR
                     | CameraSupportedFeature.AoiSize 
                     | CameraSupportedFeature.AoiPosition;
            }
        }

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                return new DeviceCameraInfo(ActiveCameraDeviceBrandType.RegularFake,
                                            "CameraFake " + _camId,
                                            true,
                                            "CameraFake " + _camId,
                                            false,
                                            0);
            }
        }

        /// <summary>
        /// Readable only while open. The range of 0.01 to 1000 ms is fixed, and Value is the last
        /// value set, either through this setter or from a file name ending in "ms".
        /// </summary>
        public override DecimalValueAndRange ShutterMs
        {
            get
            {
                if(IsOpen == false)
                {
                    throw new NotSupportedException("Cannot query property, camera closed.");
                }
                return new DecimalValueAndRange
                {
                    Minimum = 0.01m,
                    Maximum = 1000, 
                    Value = _actualShutterMs
                };
            }
            set
            {
                // Only value.Value is taken. The Minimum and Maximum of the passed object are
                // ignored, and no range check is made.
                _actualShutterMs = value.Value;
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        public override DecimalValueAndRange GainISO
        {
            get
            {
                if(IsOpen == false)
                {
                    throw new NotSupportedException("Cannot query property, camera closed.");
                }
                // Returns a fixed range of 0 to 680 with the stored value; readable only while
                // open.
                return new DecimalValueAndRange
                {
                    Minimum = 0,
                    Maximum = 680, //this is the max available in the NorraTor cameras
                    Value = _actualGainISO
                };
            }
            set
            {
                _actualGainISO = value.Value;
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        /// <summary>
        /// Unlike the other getters, this one does not require the camera to be open.
        /// </summary>
        protected override DecimalValueAndRange GetFps()
        {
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
            // When the token is shared, changing its frequency changes the frame rate of every
            // fake that uses it.
            SyncToken.ChangeFrequency((double)fps);
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override DecimalValueAndRangeItems HighSNR
        {
            get
            {
                if(IsOpen == false)
                {
                    throw new NotSupportedException("Cannot query property, camera closed.");
                }
                return new DecimalValueAndRangeItems
                {
                    Value = _actualHighSNR,
                    //NOTE: this decimal count is based on a NorraTor Flea 3, camera's documentation.
                    RangeItems = GetHighSNRValues(0, 64)
                };
            }
            set
            {
                _actualHighSNR = value.Value;
                FirePropertyChanged(LiveCameraPropertyName.HighSNR);
            }
        }

        public override void OpenCamera()
        {
            if(IsRunning)
            {
                throw new NotSupportedException("Cannot open camera which is already running.");
            }
            if(IsOpen)
            {
                throw new NotSupportedException("Cannot open camera which is already opened.");
            }
            // With EmulateOpenCloseDelay on, opening blocks the calling thread for 3 seconds and
            // closing for 1 second; the constructor turns it off.
            if(EmulateOpenCloseDelay)
            {
                //to emulate the forcing of the UI thread to wait
                Thread.Sleep(3 * 1000); //3 seconds
            }
            IsOpen = true;
        }

        public override void CloseCamera()
        {
            if(IsRunning)
            {
                throw new NotSupportedException("Cannot close camera which is running.");
            }
            if(IsOpen == false)
            {
                throw new NotSupportedException("Cannot close camera which is already closed.");
            }
            if(EmulateOpenCloseDelay)
            {
                //to emulate the forcing of the UI thread to wait
                Thread.Sleep(1 * 1000); //1 second
            }
            IsOpen = false;
        }

        protected override void OnRequestStart()
        {
            if(IsOpen == false)
            {
                throw new NotSupportedException("Cannot start camera which has not been opened.");
            }
            // IsRunning is set before SyncToken.Start, so the first NextFrame event is not dropped
            // by the handler's IsRunning check.
            if(false == IsRunning)
            {
                IsRunning = true;
                SyncToken.Start();
            }
            else
            {
                throw new NotSupportedException("Cannot start camera which is already running.");
            }
        }

        protected override void OnRequestStop()
        {
            if(IsOpen == false)
            {
                throw new NotSupportedException("Cannot stop camera which has not been opened.");
            }
            if(IsRunning)
            {
                // IsRunning is cleared first, so events raised while the token is stopping are
                // ignored by the handler.
                IsRunning = false;
                SyncToken.Stop();
            }
            else
            {
                throw new NotSupportedException("Cannot stop camera which is not running.");
            }
        }
        
        /// <summary>
        /// Reports three modes, but the Set...SyncOn methods below only validate state and change
        /// nothing.
        /// </summary>
        public CameraSyncMode SupportedSyncModes
        {
            get
            {
                return CameraSyncMode.FWBusSync
                     | CameraSyncMode.ExternalTrigger
                     | CameraSyncMode.MasterSlave;
            }
        }

        public void SetFwBusSyncOn(bool broadcast)
        {
            ThrowOnInvalidStateWhenSettingSync();
        }

        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            ThrowOnInvalidStateWhenSettingSync();
        }

        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowOnInvalidStateWhenSettingSync();
        }

        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            ThrowOnInvalidStateWhenSettingSync();
        }

        /// <summary>
        /// Unlike the setters, turning sync off has no state precondition here.
        /// </summary>
        public void SetSyncOff()
        {
        }

        /// <summary>
        /// Shared precondition for the sync setters: the camera must be open and not running,
        /// otherwise InvalidOperationException is thrown.
        /// </summary>
        private void ThrowOnInvalidStateWhenSettingSync()
        {
            if(IsOpen == false || IsRunning)
            {
                throw new InvalidOperationException("Camera must be open and not running.");
            }
        }
    }
}
