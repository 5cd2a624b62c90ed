/*
 * Records frames from a camera either as numbered image files or as a single video file, driven by
 * two threads that share this control's fields. The camera side calls AppendImage for each frame;
 * that method either overwrites one latest-frame buffer or deep-copies the frame into a queue,
 * then signals an auto-reset event. The start button validates the form, sets the capture-mode
 * flags, packs the settings into a struct and hands it to a BackgroundWorker. The worker loops on
 * that event, takes frames from the queue or the latest-frame buffer, and saves or appends them
 * until a frame or time limit is met or the user stops. Queue access is guarded by Monitor on the
 * control instance, and the latest-frame buffer is guarded by a lock on itself. The counters are
 * notifying properties that the XAML binds through DataContext.
 */
using Microsoft.Win32;
using Microsoft.VisualBasic.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SpinnakerNET;
using SpinnakerNET.Video;
using SpinnakerNET.GUI.Display;
using System.Runtime.ExceptionServices;

using log4net;
using log4net.Appender;
using log4net.Core;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Recorder Control
    /// </summary>
    public partial class RecorderControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Signalled by AppendImage after every frame and by the stop button. The worker waits on
        /// it only while the queue is empty. Being auto-reset, several Set calls made before a wait
        /// collapse into one wake-up, and each wake-up releases a single wait.
        /// </summary>
        private AutoResetEvent _imageReadyEvent;
        /// <summary>
        /// Created once and reused across browses. Only its FileName is read back, and overwrite
        /// prompting is turned off because recordings write timestamped names beside the chosen
        /// file rather than the file itself.
        /// </summary>
        private SaveFileDialog _saveImageDialog;
        /// <summary>
        /// Queue of deep-copied frames used only in buffer mode. AppendImage enqueues and the
        /// worker dequeues through the same reference passed in the start struct, both under
        /// Monitor on this control. A fresh queue is made at every start, and the completion
        /// handler clears it and sets it to null.
        /// </summary>
        private QueueSet<ManagedImage> _images;
        /// <summary>
        /// Last path taken from the file name box or the browse dialog; the start handler reads its
        /// directory and base name from here.
        /// </summary>
        private string _filePath;
        private BackgroundWorker _worker;
        /// <summary>
        /// Latest-frame buffer for stream (non-buffer) mode. It is also the lock object between
        /// AppendImage and the worker, so it is created once in the constructor and must never be
        /// replaced.
        /// </summary>
        private ManagedImage _image;
        /// <summary>
        /// Set just before the worker starts; every elapsed-time check in the worker is measured
        /// from this instant.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Time of the last frame enqueued in time-interval buffer mode. It starts at the recording
        /// start, so no frame is queued until one interval has passed.
        /// </summary>
        private DateTime _skippedTime;
        /// <summary>
        /// Pixel format of the first frame of a recording, compared with later frames to detect a
        /// change.
        /// </summary>
        private PixelFormatEnums _previousImagePixelFormat;
        private static readonly ILog log = LogManager.GetLogger(typeof(RecorderControl));

        /// <summary>
        /// Enum to choose video type.
        /// </summary>
        private enum VideoFileType
        {
            /// <summary>
            /// The member names are the video combo box text, because PopulateComboBoxes lists them
            /// and the start handler parses the selection back with Enum.Parse. The format handler
            /// also looks for "264" and "jpg" in the lowercased names, so renaming a member changes
            /// both the UI and that matching.
            /// </summary>
            Uncompressed,
            Mjpg,
            H264
        };

        /// <summary>
        /// Settings handed to the recording worker.
        /// </summary>
        private struct RecorderThreadStartHelper
        {
            public string DirectoryPath;
            public string FileName;
            public string FileExtension;
            /// <summary>
            /// Number of saved images or appended frames after which the worker stops. A value of
            /// zero disables the count check in both worker loops.
            /// </summary>
            public int ImageToCapture;
            /// <summary>
            /// Capture time limit in milliseconds, compared against elapsed TotalMilliseconds. Zero
            /// disables the time checks.
            /// </summary>
            public int TimeToCapture;
            public bool SaveAsImageFiles;
            public bool BufferImages;
            /// <summary>
            /// Set from the image combo box. The worker chooses save options from FileExtension,
            /// not from this field.
            /// </summary>
            public ImageFileFormat ImageFormat;
            public VideoFileType VideoFileTypeToUse;
            public float VideoFileFrameRate;
            public bool CaptureFixedNumberofFrames;
            public bool CaptureFixedLengthofTime;
            public bool CaptureFramesByFrameInterval;
            public bool CaptureFramesByTimeInterval;
            /// <summary>
            /// Interval used by stream-mode frame decimation in the worker. Buffer mode decimates
            /// in AppendImage using the field copy instead.
            /// </summary>
            public int FramesToSkip;
            public int TimeToSkip;
            public bool WaitForMaualStop;
            /// <summary>
            /// Arrival-count limit that the stream-mode video loop compares with ImagesGrabbed. It
            /// is set only in the fixed-frame and frame-interval modes.
            /// </summary>
            public int TotalImagesToGrab;
            public QueueSet<ManagedImage> Images;
            public bool PPMPGMSaveAsBinaryFile;
            public bool JPEGSaveProgressive;
            public int JPEGQuality;
            public int JPEG2000Quality;
            public TiffOption TiffCompressionMethod;
            public bool PNGSaveInterleaved;
            public uint PNGCompressionLevel;
            public int H264Bitrate;
            public int MJPGQuality;
            /// <summary>
            /// Handed to SetMaximumFileSize before the video is opened.
            /// </summary>
            public uint VideoFileSplitSize;
        }

        /// <summary>
        /// Backing field that AppendImage checks. The start handler clears it directly without
        /// notification, and the worker sets it through the property once its loop begins.
        /// </summary>
        private bool _recordingInProgress = false;
        private bool _recordingNotInProgress = true;
        /// <summary>
        /// Condition of both worker loops. The worker sets it when it starts a loop; it is cleared
        /// by reaching a limit, by a second stop click, by a size or format change, or by the stop
        /// branch once the queue is empty. AppendImage ignores frames while it is false.
        /// </summary>
        private bool _keepAlive = false;
        private int _totalframesToSave = 0;
        private int _totalTimeToRun = 0;
        /// <summary>
        /// These four mode flags mirror the four capture radio buttons for AppendImage. The start
        /// handler sets exactly one of them to true before each run.
        /// </summary>
        private bool _captureFixedNumberofFrames = true;
        private bool _captureFixedLengthofTime = false;
        private bool _captureNFramesfromNFrames = false;
        private bool _captureNFramesfromNPeriod = false;
        private bool _waitForManualStop = false; // secondary flag for cap modes 1-3
        private bool _saveFramesToImageFiles = false;
        /// <summary>
        /// Backing counter for saved images. The worker increments it through the property and also
        /// reads the field directly in its stop checks.
        /// </summary>
        private int _imageSaved = 0;
        /// <summary>
        /// Elapsed milliseconds, written only by the worker's time checks, so AppendImage sees a
        /// value that lags by up to one loop pass.
        /// </summary>
        private uint _timeElapsed = 0;
        private IManagedCamera _cameraObject = null;
        /// <summary>
        /// Counts frames accepted by AppendImage while the active limit has not been passed. The
        /// stream-mode video loop compares it with TotalImagesToGrab.
        /// </summary>
        private int _totalGrabbedFramesSinceStart = 0;
        /// <summary>
        /// Counts frames actually enqueued in buffer mode. The frame-count tests in AppendImage
        /// compare it with _totalframesToSave.
        /// </summary>
        private int _totalQueuedFramesSinceStart = 0;
        private int _currentQueueCount = 0;
        private int _dequeuedImages = 0;
        /// <summary>
        /// True when the buffer radio button is checked at start. False selects stream mode, where
        /// only the latest frame is kept.
        /// </summary>
        private bool _bufferIncomingImages = true;
        /// <summary>
        /// Set by the first stop click or by the low-memory check. In buffer mode this means stop
        /// enqueuing but keep saving what is already queued.
        /// </summary>
        private bool _userCancelled = false;
        /// <summary>
        /// Decimation counter for frame-interval buffer mode, counting frames passed over since the
        /// last enqueue.
        /// </summary>
        private UInt32 _imagesSkipped = 0;
        private int _framesToSkip = 0;
        private int _timeToSkip = 0;
        private int _totalFramesToGrab = 0;
        /// <summary>
        /// True while the worker is draining the queue after a stop, which makes the progress
        /// handler relabel the stop button as an abort.
        /// </summary>
        private bool _flushingBuffer = false;
        /// <summary>
        /// Cleared after the first frame of a recording, whose size and format become the reference
        /// for change detection.
        /// </summary>
        private bool _grabbingfirstImage = true;
        private UInt32 _previousImageWidth = 0;
        private UInt32 _previousImageHeight = 0;

        /// <summary>
        /// Total number of frames being dequeued.
        /// </summary>
        public int DequedImages
        {
            get
            {
                // Each counter setter raises PropertyChanged so the bound labels refresh. Several
                // of these setters are called from the worker thread, through the ++ operator in
                // DoWork.
                return _dequeuedImages;
            }
            set
            {
                _dequeuedImages = value;
                NotifyPropertyChanged("DequedImages");
            }
        }

        /// <summary>
        /// Total number of frames grabbed since start of recording
        /// </summary>
        public int ImagesGrabbed
        {
            get
            {
                return _totalGrabbedFramesSinceStart;
            }
            set
            {
                _totalGrabbedFramesSinceStart = value;
                NotifyPropertyChanged("ImagesGrabbed");
            }
        }

        /// <summary>
        /// Number of images in queue
        /// </summary>
        public int QueueCount
        {
            get
            {
                return _currentQueueCount;
            }
            set
            {
                _currentQueueCount = value;
                NotifyPropertyChanged("QueueCount");
            }
        }

        /// <summary>
        /// Total queued frames since start of recording
        /// </summary>
        public int ImagesQueued
        {
            get
            {
                return _totalQueuedFramesSinceStart;
            }
            set
            {
                _totalQueuedFramesSinceStart = value;
                NotifyPropertyChanged("ImagesQueued");
            }
        }

        /// <summary>
        /// Triggers an event upon change
        /// </summary>
        public bool RecordingInProgress
        {
            get
            {
                return _recordingInProgress;
            }
            set
            {
                _recordingInProgress = value;
                // Keeps the complementary flag in step, so XAML can bind IsEnabled-style
                // properties to either sense without a converter.
                RecordingNotInProgress = !_recordingInProgress;
                NotifyPropertyChanged("RecordingInProgress");
            }
        }

        /// <summary>
        /// Triggers an event upon change
        /// </summary>
        public bool RecordingNotInProgress
        {
            get
            {
                return _recordingNotInProgress;
            }
            set
            {
                _recordingNotInProgress = value;
                NotifyPropertyChanged("RecordingNotInProgress");
            }
        }

        /// <summary>
        /// Total number of images saved
        /// </summary>
        public int ImageSaved
        {
            get
            {
                return _imageSaved;
            }
            set
            {
                _imageSaved = value;
                NotifyPropertyChanged("ImageSaved");
            }
        }

        /// <summary>
        /// Time elapsed since start of recording
        /// </summary>
        public UInt32 TimeElapsed
        {
            get
            {
                return _timeElapsed;
            }
            set
            {
                _timeElapsed = value;
                NotifyPropertyChanged("TimeElapsed");
            }
        }

        /// <summary>
        /// Camera object to record from
        /// </summary>
        public IManagedCamera CameraObject
        {
            get { return _cameraObject; }
            set
            {
                // Setting the camera also pre-fills the frame rate box from its
                // AcquisitionFrameRate node.
                _cameraObject = value;
                try
                {
                    // Any failure, such as a null camera or an unreadable node, is swallowed and
                    // leaves the frame rate text as it was.
                    txt_frameRate.Text = (_cameraObject.AcquisitionFrameRate.Value).ToString();
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Constructor for view-model
        /// </summary>
        public RecorderControl()
        {
            // Must run first, because PopulateComboBoxes and the lines after it touch controls
            // created by the XAML.
            InitializeComponent();

            // Makes the control its own binding source, which is how the counter properties reach
            // the XAML.
            this.DataContext = this;

            PopulateComboBoxes();

            // Created once here and never reassigned, because both threads lock on this object.
            _image = new ManagedImage();
            // Placeholder queue. The start handler replaces it before every recording.
            _images = new QueueSet<ManagedImage>();
             
            _saveImageDialog = new SaveFileDialog();
            _saveImageDialog.Filter = string.Format("Bitmap files (*.bmp)|*.bmp|Portable Pixelmap (*.ppm)|*.ppm|" +
                                        "Portable Greymap (*.pgm)|*.pgm|JPEG files (*.jpg , *.jpeg)|*.jpg,*.jpeg|" +
                                        "Tagged Image File Format (*.tiff)|*.tiff|Portable Network Graphics (*.png)|*.png|" +
                                        "Raw format (*.raw)|*.raw|All files (*.*)|*.*");
            _saveImageDialog.OverwritePrompt = false;

            // Starts unsignalled so the worker's first wait blocks until a frame or a stop click
            // arrives.
            _imageReadyEvent = new AutoResetEvent(false);

            _worker = new BackgroundWorker();
            // Progress reporting carries the status text to the UI thread. Cancellation support is
            // enabled, but stopping is done through the shared flags instead.
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.ProgressChanged += _worker_ProgressChanged;
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;

            // For the friendly user interface, the image default save location will be the user's "Videos" folder.
            var userPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            // The trailing separator makes GetDirectoryName return the Videos folder and the base
            // file name come out empty, which the start handler turns into "temp".
            txt_fileName.Text = userPath + "\\";
            txt_status.Text = "Ready";
        }

        protected void NotifyPropertyChanged(String propertyName)
        {
            // The handler is invoked on whatever thread changed the property, which includes the
            // worker thread.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Append image for recording
        /// </summary>
        /// <param name="image">new image</param>
        public void AppendImage(IManagedImage image)
        {
            // Frames are dropped until the worker has set both flags, so frames arriving between
            // the start click and the worker loop starting are not recorded.
            if (!_recordingInProgress || !_keepAlive)
                return;

            // The first accepted frame of each recording fixes the reference height, width and
            // pixel format.
            if (_grabbingfirstImage)
            {
                _previousImageHeight = image.Height;
                _previousImageWidth = image.Width;
                _previousImagePixelFormat = image.PixelFormat;
                _grabbingfirstImage = false;
            }

            // Comparison is skipped when the reference has a zero dimension or an unknown format.
            if ((_previousImageHeight != 0) && (_previousImageWidth != 0) && (_previousImagePixelFormat != PixelFormatEnums.Unknown))
            {
                // A change stops only video recording; in image-file mode every frame is saved on
                // its own, so differing frames are accepted. A video stream is opened once with a
                // single configuration.
                if ((_previousImageHeight != image.Height ||
                    _previousImageWidth != image.Width || _previousImagePixelFormat != image.PixelFormat) && _saveFramesToImageFiles != true)
                {
                    if (_previousImageHeight != image.Height || _previousImageWidth != image.Width)
                    {
                        // MessageBox.Show is modal, so the calling thread is held here until the
                        // user dismisses it.
                        MessageBox.Show("Image size change detected. Stopping video recording!",
                            "Image Size Changed", MessageBoxButton.OK, MessageBoxImage.Hand);

                        // Clearing the flag ends the worker loop after its current pass. The event
                        // set at the end of this method wakes the worker if it is waiting.
                        _keepAlive = false;
                    }

                    if (_previousImagePixelFormat != image.PixelFormat)
                    {
                        MessageBox.Show("Image pixel format change detected. Stopping video recording!",
                        "Image Pixel Format Changed", MessageBoxButton.OK, MessageBoxImage.Hand);

                        _keepAlive = false;
                    }
                }
            }

            // Counts arrivals per mode until the limit is passed. For example, with a
            // frame-interval total of 10 the test allows increments while the count is 0 through
            // 10, so the counter stops at 11. A manual-stop run counts without limit.
            if (_captureNFramesfromNFrames && !_userCancelled)
            {
                if ((ImagesGrabbed <= _totalFramesToGrab) || _waitForManualStop)
                    ImagesGrabbed++;
            }
            else if (_captureFixedNumberofFrames && !_userCancelled)
            {
                // In fixed-frame mode the count continues while the saved count has not passed the
                // target, so it keeps rising while the worker catches up.
                if ((ImageSaved <= _totalFramesToGrab) || _waitForManualStop)
                    ImagesGrabbed++;
            }
            else if ((_captureFixedLengthofTime || _captureNFramesfromNPeriod) && !_userCancelled)
            {
                // Time modes count while the elapsed time last written by the worker is within the
                // limit.
                if ((TimeElapsed <= _totalTimeToRun) || _waitForManualStop)
                {
                    ImagesGrabbed++;
                }
            }

            // Stream mode keeps only the newest frame. If the worker is slower than the camera,
            // the frames in between are overwritten and never saved.
            if (!_bufferIncomingImages)
            {
                lock (_image)
                {
                    _image.DeepCopy(image);
                }
            }
            else
            {
                // Despite its name, a true value means this frame is enqueued further down.
                bool skip = false;

                // Frame-count modes, meaning fixed frames or a frame interval.
                if (_captureFixedNumberofFrames || _captureNFramesfromNFrames)
                {
                    // Because && binds before ||, fixed-frame mode enqueues while fewer than the
                    // target have been queued, and a manual-stop run enqueues every frame. For
                    // example, with a target of 5, frames 1 to 5 are queued and the 6th is not.
                    if (!_captureNFramesfromNFrames && ImagesQueued < _totalframesToSave || _waitForManualStop)
                    {
                        skip = true;
                    }

                    // Frame-interval decimation. With _framesToSkip = 3 the counter goes 1, 2, 3
                    // on the first three frames without queuing, then the fourth frame resets it
                    // to 0 and is queued, so one frame in four is kept, beginning with the fourth.
                    if (_captureNFramesfromNFrames && !_waitForManualStop)
                    {
                        // Decimation continues while the queued count is at or below the target,
                        // so one more frame can be queued after the count equals the target,
                        // unless the saved-count check below has already turned it off.
                        if (ImagesQueued <= _totalframesToSave)
                        {
                            if (_imagesSkipped < _framesToSkip)
                            {
                                _imagesSkipped++;
                                skip = false;
                            }
                            else
                            {
                                _imagesSkipped = 0;
                                skip = true;
                            }
                        }
                        else if (ImagesQueued > _totalframesToSave)
                        {
                            skip = false;
                        }
                    }
                    else if (_captureNFramesfromNFrames && _waitForManualStop)
                    {
                        if (_imagesSkipped < _framesToSkip)
                        {
                            _imagesSkipped++;
                            skip = false;
                        }
                        else
                        {
                            _imagesSkipped = 0;
                            skip = true;
                        }
                    }

                    // Once the worker has saved the target number of images, no further frames are
                    // queued. This applies to both frame-count modes unless the run waits for a
                    // manual stop.
                    if (ImageSaved >= _totalframesToSave && !_waitForManualStop)
                    {
                        skip = false;
                    }
                }
                else if (_captureFixedLengthofTime || _captureNFramesfromNPeriod)
                {
                    // Fixed-time mode enqueues every frame while the elapsed time is under the
                    // limit; a manual-stop run enqueues every frame.
                    if (!_captureNFramesfromNPeriod && TimeElapsed < _totalTimeToRun || _waitForManualStop)
                    {
                        skip = true;
                    }

                    // Time-interval decimation. With _timeToSkip = 100, a frame 40 ms after the
                    // last queued one is passed over and a frame at 120 ms is queued, which
                    // restarts the timer.
                    if (_captureNFramesfromNPeriod && !_waitForManualStop)
                    {
                        if (ImagesQueued <= _totalframesToSave)
                        {
                            if ((DateTime.Now - _skippedTime).TotalMilliseconds > _timeToSkip)
                            {
                                skip = true;
                                _skippedTime = DateTime.Now;
                            }
                            else
                            {
                                skip = false;
                            }
                        }
                        else if (ImagesQueued > _totalframesToSave)
                        {
                            skip = false;
                        }
                    }
                    else if (_captureNFramesfromNPeriod && _waitForManualStop)
                    {
                        if ((DateTime.Now - _skippedTime).TotalMilliseconds > _timeToSkip)
                        {
                            skip = true;
                            _skippedTime = DateTime.Now;
                        }
                        else
                        {
                            skip = false;
                        }
                    }
                }

                // After a stop no frame is queued, so the worker only drains what is already
                // buffered.
                if (_userCancelled)
                {
                    skip = false;
                }

                // To stop acquiring more images when user has clicked STOP button
                try
                {
                    if (skip)
                    {
                        // Waits at most 100 ms for the lock that the worker also takes around
                        // Dequeue. If the lock is not obtained in time, the frame is dropped
                        // rather than blocking the caller.
                        if (Monitor.TryEnter(this, 100))
                        {
                            // Lock threads to avoid race conditions! 
                            try
                            {
                                // The queue holds its own deep copy, which the worker disposes
                                // after saving or the completion handler disposes if the copy is
                                // left over.
                                ManagedImage img = new ManagedImage();
                                img.DeepCopy(image);
                                _images.Enqueue(img);
                                ImagesQueued++;
                                // The worker reads QueueCount to decide whether to wait on the
                                // event, so it must be refreshed on every enqueue.
                                QueueCount = _images.Count;

                                // Checked on every enqueue. With 0.8 and 16 GB of physical memory,
                                // recording stops once less than 3.2 GB is available. Setting
                                // _userCancelled has the same effect as a first stop click, so the
                                // queue is still flushed to disk.
                                if (_bufferIncomingImages && ShouldRecordingStopBasedOnMemoryConsumption(0.8))
                                {
                                    _userCancelled = true;
                                    MessageBox.Show("Available system memory is low. Stopping recording!", "Low Memory",
                                        MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                            finally
                            {
                                Monitor.Exit(this);
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    log.Error("Problem appending new image.", e);
                }
            }
            // Signalled on every accepted call, even when nothing was queued, so the worker wakes
            // to copy the latest frame in stream mode or to re-check its stop conditions.
            _imageReadyEvent.Set();
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, after
        /// DoWork returns by any path.
        /// </summary>
        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RecordingInProgress = false;
            btn_start.IsEnabled = true;
            if (_userCancelled)
            {
                // The stop button and the low-memory check both set _userCancelled, so either one
                // produces this message.
                txt_status.Text = "Recording has been stopped.";
            }
            else
            {
                txt_status.Text = "Done.";
            }

            // Disposes frames still queued, for example after a second stop click aborted the
            // flush or a limit was reached with frames still buffered.
            foreach (ManagedImage image in _images)
            {
                if (image != null)
                    image.Dispose();
            }

            _images.Clear();
            // Dropping the queue releases it; the next start creates a new one before anything
            // reads it.
            _images = null;
            // Restores the label that the progress handler changes while the buffer is flushed.
            btn_stop.Content = "Stop Recording";
            btn_stop.ToolTip = "Stop Recording";
        }


        /// <summary>
        /// Runs on the UI thread for each ReportProgress call. UserState always carries the status
        /// string passed by the worker.
        /// </summary>
        private void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string statusMessage = (string)e.UserState;
            txt_status.Text = statusMessage;
            QueueCount = _images.Count;
            // While a stopped recording is still flushing, the stop button becomes an abort, and
            // its second click clears _keepAlive in btn_stop_Click.
            if (_userCancelled && _flushingBuffer)
            {
                btn_stop.Content = "Abort Saving";
                btn_stop.ToolTip = "Stop saving remaining images in buffer.";
            }
        }

        /// <summary>
        /// In .NET Framework this lets corrupted-state exceptions raised by native code, such as
        /// access violations, reach the catch blocks in this method instead of ending the process.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker sendingWorker = sender as BackgroundWorker;

            // Unboxing copies the struct, so later form edits cannot change this run's settings.
            RecorderThreadStartHelper recorderThreadStartHelper = (RecorderThreadStartHelper)e.Argument;

            sendingWorker.ReportProgress(0, "Starting Recording Loop...");

            // In stream mode this one object is reused for every copy. In buffer mode it is
            // replaced by each dequeued image.
            ManagedImage imageToSave = new ManagedImage();
            ManagedImage previousImage = new ManagedImage();

            PgmOption pgmOption = null;
            PpmOption ppmOption = null;
            JpegOption jpegOption = null;
            Jpg2Option jpeg2000Option = null;
            TiffOption tiffOption = null;
            PngOption pngOption = null;
            // Frame counter for stream-mode frame-interval decimation, which counts worker passes
            // rather than camera frames.
            UInt32 skipCount = 0;
            // Last save time for stream-mode time-interval decimation. It starts at the worker
            // start, so the first save waits one interval.
            DateTime lastSaveTime = DateTime.Now;

            // Save options are built once from the format name that was used as the extension. The
            // jpeg test excludes "2000" so that JPEG 2000 reaches its own branch. Formats with no
            // branch, and every video type name, get no option object.
            if (recorderThreadStartHelper.FileExtension.ToLower().Contains("pgm"))
            {
                pgmOption = new PgmOption();
                pgmOption.binaryFile = recorderThreadStartHelper.PPMPGMSaveAsBinaryFile;
            }
            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("ppm"))
            {
                ppmOption = new PpmOption();
                ppmOption.binaryFile = recorderThreadStartHelper.PPMPGMSaveAsBinaryFile;
            }
            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("jpeg") && !recorderThreadStartHelper.FileExtension.ToLower().Contains("2000"))
            {
                jpegOption = new JpegOption();
                jpegOption.progressive = recorderThreadStartHelper.JPEGSaveProgressive;
                jpegOption.quality = (UInt32)recorderThreadStartHelper.JPEGQuality;
            }
            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("jpeg2000"))
            {
                jpeg2000Option = new Jpg2Option();
                jpeg2000Option.quality = (UInt32)recorderThreadStartHelper.JPEG2000Quality;
            }
            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("tiff"))
            {
                tiffOption = new TiffOption();
                tiffOption.compression = recorderThreadStartHelper.TiffCompressionMethod.compression;
            }
            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("png"))
            {
                pngOption = new PngOption();
                pngOption.compressionLevel = recorderThreadStartHelper.PNGCompressionLevel;
                pngOption.interlaced = recorderThreadStartHelper.PNGSaveInterleaved;
            }

            // Image-file mode. The matching video loop below has the same structure but appends to
            // one file.
            if (recorderThreadStartHelper.SaveAsImageFiles)
            {
                // Frames start being accepted only from here, because AppendImage checks both of
                // these flags.
                _keepAlive = true;
                RecordingInProgress = true;
                while (_keepAlive)
                {
                    sendingWorker.ReportProgress(0, "Recording in Progress...");

                    // Waits only when nothing is queued. In stream mode QueueCount stays 0, so
                    // each pass waits for one frame signal and the saving rate follows frame
                    // arrival.
                    if (QueueCount == 0)
                    {
                        _imageReadyEvent.WaitOne();
                    }

                    // After a stop, stream mode ends right away, while buffer mode keeps looping
                    // until the queue is empty. In both cases this pass still runs to the end,
                    // because nothing breaks here.
                    if (_userCancelled)
                    {
                        if(recorderThreadStartHelper.BufferImages == false)
                        {
                            _keepAlive = false;
                        }
                        else
                        {
                            if (QueueCount > 0)
                            {
                                _flushingBuffer = true;
                                sendingWorker.ReportProgress(0, "Flushing buffer to disk...");
                            }
                            else
                            {
                                _flushingBuffer = false;
                                _keepAlive = false;
                            }
                        }
                    }

                    // The name is base name, timestamp and the saved-image count, so two images
                    // saved in the same second still differ. Only the fallback save below appends
                    // an extension here.
                    string now = String.Format("{0:MMddyyyyHHHmmss}", DateTime.Now);
                    string path = String.Format("{0}-{1}-{2}", recorderThreadStartHelper.FileName, now, ImageSaved);
                    string filepath = System.IO.Path.Combine(recorderThreadStartHelper.DirectoryPath, path);

                    try
                    {
                        if (recorderThreadStartHelper.BufferImages == true)
                        {
                            // Cleared first so that a failed or timed-out dequeue leaves nothing
                            // to save, rather than saving the previously disposed image again.
                            imageToSave = null;
                            // Same lock that AppendImage holds while enqueuing. If the 100 ms wait
                            // or the Dequeue call fails, this pass saves nothing and the loop
                            // tries again.
                            if (Monitor.TryEnter(this, 100))
                            {
                                // Lock threads to avoid race conditions!
                                try
                                {
                                    imageToSave = recorderThreadStartHelper.Images.Dequeue();
                                    DequedImages++;
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                                finally
                                {
                                    Monitor.Exit(this);
                                }
                            }
                        }
                        else lock (_image)
                        {
                            // Recreated after a decimation pass set the reference to null.
                            if (imageToSave == null)
                            {
                                imageToSave = new ManagedImage();
                            }

                            // Stream-mode decimation counts worker passes. With FramesToSkip = 2
                            // the pattern is skip, skip, save, then repeats.
                            if (recorderThreadStartHelper.CaptureFramesByFrameInterval)
                            {
                                if (skipCount < recorderThreadStartHelper.FramesToSkip)
                                {
                                    skipCount++;
                                    imageToSave = null;
                                }
                                else
                                {
                                    skipCount = 0;
                                    imageToSave.DeepCopy(_image);
                                }
                            }
                            else if (recorderThreadStartHelper.CaptureFramesByTimeInterval)
                            {
                                // Saves only when more than _timeToSkip milliseconds have passed
                                // since the last save. For example, with 500 a pass at 300 ms
                                // saves nothing and a pass at 520 ms saves and restarts the timer.
                                if ((DateTime.Now - lastSaveTime).TotalMilliseconds <= _timeToSkip)
                                {
                                    imageToSave = null;
                                }
                                else
                                {
                                    lastSaveTime = DateTime.Now;
                                    imageToSave.DeepCopy(_image);
                                }
                            }
                            else
                            {
                                imageToSave.DeepCopy(_image);
                            }
                        }

                        // The format tests are in the same order as the option construction above,
                        // so each branch uses the option object built for it. Bitmap and raw fall
                        // through to the plain save with an explicit extension.
                        if (imageToSave != null)
                        {
                            if (recorderThreadStartHelper.FileExtension.ToLower().Contains("pgm"))
                            {
                                imageToSave.Save(filepath, pgmOption);
                            }
                            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("ppm"))
                            {
                                imageToSave.Save(filepath, ppmOption);
                            }
                            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("jpeg") && !recorderThreadStartHelper.FileExtension.ToLower().Contains("2000"))
                            {
                                imageToSave.Save(filepath, jpegOption);
                            }
                            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("2000"))
                            {
                                imageToSave.Save(filepath, jpeg2000Option);
                            }
                            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("tiff"))
                            {
                                imageToSave.Save(filepath, tiffOption);
                            }
                            else if (recorderThreadStartHelper.FileExtension.ToLower().Contains("png"))
                            {
                                imageToSave.Save(filepath, pngOption);
                            }
                            else
                            {
                                imageToSave.Save(filepath + "." + recorderThreadStartHelper.FileExtension);
                            }

                            sendingWorker.ReportProgress(0, "Saving Image...");
                            // Only dequeued images are disposed here. The stream-mode image is
                            // reused on the next pass and disposed once after the loop.
                            if (recorderThreadStartHelper.BufferImages == true)
                            {
                                imageToSave.Dispose();
                            }

                            //Increment Image Saved number
                            ImageSaved++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed save is logged and the loop continues. The counter did not
                        // advance, so the next file reuses the same number.
                        log.Error(string.Format("Problem saving image {0}.", ImageSaved), ex);
                    }

                    // Count limit. For frame interval, ImageToCapture is total frames divided by
                    // the interval, so 100 frames at an interval of 4 stop after 25 images. A
                    // manual-stop run skips this check. A break here leaves any remaining queued
                    // frames for the completion handler to dispose.
                    if ((recorderThreadStartHelper.CaptureFramesByFrameInterval || recorderThreadStartHelper.CaptureFixedNumberofFrames)
                        && recorderThreadStartHelper.ImageToCapture > 0)
                    {
                        if (_imageSaved >= recorderThreadStartHelper.ImageToCapture && !_waitForManualStop)
                        {
                            _keepAlive = false;
                            break;
                        }
                    }

                    if ((recorderThreadStartHelper.CaptureFramesByTimeInterval || recorderThreadStartHelper.CaptureFixedLengthofTime)
                        && recorderThreadStartHelper.TimeToCapture > 0)
                    {
                        // This is the only place TimeElapsed is updated, and AppendImage reads it
                        // for its time checks.
                        var timeElapsed = DateTime.Now - _startTime;
                        TimeElapsed = (uint)timeElapsed.TotalMilliseconds;

                        // Fixed-time mode stops only when the time is up and the queue is empty,
                        // so every frame buffered before the deadline is still written.
                        if (recorderThreadStartHelper.CaptureFixedLengthofTime && timeElapsed.TotalMilliseconds > recorderThreadStartHelper.TimeToCapture && QueueCount == 0)
                        {
                            _keepAlive = false;
                            break;
                        }
                        if (recorderThreadStartHelper.CaptureFramesByTimeInterval)
                        {
                            if (recorderThreadStartHelper.BufferImages)
                            {
                                // Buffered time-interval mode stops on the computed image count;
                                // for example, 10000 ms at a 500 ms interval stops after 20
                                // images.
                                if (_imageSaved >= _totalframesToSave)
                                {
                                    _keepAlive = false;
                                    break;
                                }
                            }
                            else
                            {
                                // Stream-mode time interval stops once the total time has passed,
                                // whatever the number of images saved.
                                if ((DateTime.Now - _startTime).TotalMilliseconds > recorderThreadStartHelper.TimeToCapture)
                                {
                                    _keepAlive = false;
                                    break;
                                }
                            }
                        }
                    }
                } // End image loop
            } // End image mode
            else
            {
                // Video save mode
                var spinVideo = new ManagedSpinVideo();

                // One base name per recording, with no counter. Any splitting of the file is left
                // to the video writer's maximum file size.
                string now = String.Format("{0:MMddyyyyHHHmmss}", DateTime.Now);
                string path = String.Format("{0}-{1}", recorderThreadStartHelper.FileName, now);
                string filepath = System.IO.Path.Combine(recorderThreadStartHelper.DirectoryPath, path);
                bool videoOpen = false;

                // Must be set before Open, which happens on the first frame inside the loop.
                spinVideo.SetMaximumFileSize(recorderThreadStartHelper.VideoFileSplitSize);

                _keepAlive = true;
                RecordingInProgress = true;
                while (_keepAlive)
                {
                    // Same wait, stop and fetch logic as the image loop above, except that frames
                    // are appended to the video.
                    if (QueueCount == 0)
                    {
                        _imageReadyEvent.WaitOne();
                    }

                    if (_userCancelled)
                    {
                        if (recorderThreadStartHelper.BufferImages == false)
                        {
                            _keepAlive = false;
                        }
                        else
                        {
                            if (QueueCount > 0)
                            {
                                _flushingBuffer = true;
                                sendingWorker.ReportProgress(0, "Flushing buffer to disk...");
                            }
                            else
                            {
                                _flushingBuffer = false;
                                _keepAlive = false;
                            }
                        }
                    }
                    if (recorderThreadStartHelper.BufferImages == true)
                    {
                        imageToSave = null;
                        if (Monitor.TryEnter(this, 100))
                        {
                            // Lock threads to avoid race conditions!
                            try
                            {
                                imageToSave = recorderThreadStartHelper.Images.Dequeue();
                                DequedImages++;
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                            finally
                            {
                                Monitor.Exit(this);
                            }
                        }
                    }
                    else lock (_image)
                    {
                        if (imageToSave == null)
                        {
                            imageToSave = new ManagedImage();
                        }

                        if (recorderThreadStartHelper.CaptureFramesByFrameInterval)
                        {
                            if (skipCount < recorderThreadStartHelper.FramesToSkip)
                            {
                                skipCount++;
                                imageToSave = null;
                            }
                            else
                            {
                                skipCount = 0;
                                imageToSave.DeepCopy(_image);
                            }
                        }
                        else if (recorderThreadStartHelper.CaptureFramesByTimeInterval)
                        {
                            if ((DateTime.Now - lastSaveTime).TotalMilliseconds <= _timeToSkip)
                            {
                                imageToSave = null;
                            }
                            else
                            {
                                lastSaveTime = DateTime.Now;
                                imageToSave.DeepCopy(_image);
                            }
                        }
                        else
                        {
                            imageToSave.DeepCopy(_image);
                        }
                    }

                    // The video is opened lazily with the first available frame so that H.264 can
                    // take its width and height from that frame. Every type uses the frame rate
                    // from the form, and the uncompressed type uses the AVI option.
                    if (videoOpen == false && imageToSave != null)
                    {
                        // Open video stream when we have the first image from the queue
                        switch (recorderThreadStartHelper.VideoFileTypeToUse)
                        {
                            case VideoFileType.Uncompressed:
                                var aviOption = new AviOption();
                                aviOption.frameRate = recorderThreadStartHelper.VideoFileFrameRate;
                                spinVideo.Open(filepath, aviOption);
                                break;
                            case VideoFileType.Mjpg:
                                var mjpgOption = new MJPGOption();
                                mjpgOption.frameRate = recorderThreadStartHelper.VideoFileFrameRate;
                                mjpgOption.quality = recorderThreadStartHelper.MJPGQuality;
                                spinVideo.Open(filepath, mjpgOption);
                                break;
                            case VideoFileType.H264:
                                var h264Option = new H264Option();
                                h264Option.bitrate = recorderThreadStartHelper.H264Bitrate;
                                h264Option.frameRate = recorderThreadStartHelper.VideoFileFrameRate;
                                h264Option.height = Convert.ToInt32(imageToSave.Height);
                                h264Option.width = Convert.ToInt32(imageToSave.Width);
                                spinVideo.Open(filepath, h264Option);
                                break;
                        }

                        videoOpen = true;
                    }
                    try
                    {
                        if (imageToSave != null)
                        {
                            // Frames are appended in the order they were fetched. Buffered images
                            // are disposed at once, while the stream-mode image is reused on the
                            // next pass.
                            spinVideo.Append(imageToSave);
                            sendingWorker.ReportProgress(0, "Appending Image to AVI...");
                            if (recorderThreadStartHelper.BufferImages == true)
                            {
                                imageToSave.Dispose();
                            }

                            //Increment Image Saved number
                            ImageSaved++;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Problem saving image {0}.", ImageSaved), ex);
                    }

                    // Buffer mode stops on the appended count. Stream mode stops on arrivals
                    // counted by AppendImage, so 100 arrivals at an interval of 4 yield about 25
                    // appended frames.
                    if ((recorderThreadStartHelper.CaptureFramesByFrameInterval || recorderThreadStartHelper.CaptureFixedNumberofFrames)
                        && recorderThreadStartHelper.ImageToCapture > 0)
                    {
                        if (recorderThreadStartHelper.BufferImages)
                        {
                            if (_imageSaved >= recorderThreadStartHelper.ImageToCapture)
                            {
                                _keepAlive = false;
                                break;
                            }
                        }
                        else
                        {
                            if (ImagesGrabbed >= recorderThreadStartHelper.TotalImagesToGrab)
                            {
                                _keepAlive = false;
                                break;
                            }
                        }
                    }

                    // Same time limits as the image loop. TimeElapsed is refreshed here for
                    // AppendImage.
                    if ((recorderThreadStartHelper.CaptureFramesByTimeInterval || recorderThreadStartHelper.CaptureFixedLengthofTime)
                        && recorderThreadStartHelper.TimeToCapture > 0)
                    {
                        var timeElapsed = DateTime.Now - _startTime;
                        TimeElapsed = (uint)timeElapsed.TotalMilliseconds;

                        if (recorderThreadStartHelper.CaptureFixedLengthofTime && timeElapsed.TotalMilliseconds > recorderThreadStartHelper.TimeToCapture && QueueCount == 0)
                        {
                            _keepAlive = false;
                            break;
                        }
                        if (recorderThreadStartHelper.CaptureFramesByTimeInterval)
                        {
                            if (recorderThreadStartHelper.BufferImages)
                            {
                                if (_imageSaved >= _totalframesToSave)
                                {
                                    _keepAlive = false;
                                    break;
                                }
                            }
                            else
                            {
                                if ((DateTime.Now - _startTime).TotalMilliseconds > recorderThreadStartHelper.TimeToCapture)
                                {
                                    _keepAlive = false;
                                    break;
                                }
                            }
                        }
                    }
                } // End video loop

                // Closes the video after the loop ends by any route, which finishes the file or
                // its last split.
                spinVideo.Close();
            } // End video mode

            // Releases the last fetched image. In buffer mode it may already have been disposed
            // after saving, so any exception from Dispose is ignored.
            if (imageToSave != null)
            {
                try
                {
                    imageToSave.Dispose();
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// Handles button click event and shows a dialog box to allow user to select a file.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void btn_Browse_Click(object sender, RoutedEventArgs e)
        {
            // The dialog result is not checked; a cancel leaves FileName at its earlier value,
            // which is empty if nothing was ever chosen, and an empty value leaves the text box as
            // it is.
            _saveImageDialog.ShowDialog(); 
            _filePath = _saveImageDialog.FileName;

            //Update filename textbox
            if (!String.IsNullOrEmpty(_filePath))
            {
                // Selecting the matching format fires the format combo's change handler, which
                // then rewrites the extension in the text box.
                txt_fileName.Text = _filePath;

                //Get current file format
                string fileExtension = System.IO.Path.GetExtension(_filePath);

                //Update items on GUI to reflect new file extension
                UpdateImageFormatCombobox(fileExtension);
            }
        }

        /// <summary>
        /// Opens folder of saved images and videos
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void btn_Open_Click(object sender, RoutedEventArgs e)
        {
            // The directory is quoted so that paths containing spaces reach Explorer as a single
            // argument.
            if (!string.IsNullOrEmpty(txt_fileName.Text))
                Process.Start("explorer.exe", "\"" + System.IO.Path.GetDirectoryName(txt_fileName.Text) + "\"");
        }

        /// <summary>
        /// Copies the file path to the saved images and videos to the clipboard
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void btn_Copy_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txt_fileName.Text))
                Clipboard.SetText(txt_fileName.Text);
        }

        /// <summary>
        /// Update the selection on the GUI based on file extension.
        /// </summary>
        /// <param name="extension">File extension.</param>
        private void UpdateImageFormatCombobox(string extension)
        {
            // The first item whose lowercased name appears inside the extension is selected. For
            // example, ".tiff" matches an item containing "tiff", but ".tif" does not. With no
            // match the selection is left unchanged.
            foreach (var imageFormat in cbo_imageFormats.Items)
            {
                if (extension.ToLower().Contains(imageFormat.ToString().ToLower()))
                {
                    cbo_imageFormats.SelectedItem = imageFormat;
                    break;
                }
            }
        }

        /// <summary>
        /// Handles button click event and starts frame recording based on object inputs provided for the mode chosen.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void btn_start_Click(object sender, RoutedEventArgs e)
        {
            // All run state is reset before validation, so a start that fails validation still
            // clears the previous counters.
            _filePath = txt_fileName.Text;
            // Written without the property, so no change notification is raised here; the worker
            // raises it when its loop starts.
            _recordingInProgress = false;
            _keepAlive = false;
            _totalframesToSave = 0;
            _totalTimeToRun = 0;
            ImageSaved = 0;
            TimeElapsed = 0;
            ImagesQueued = 0;
            ImagesGrabbed = 0;
            QueueCount = 0;
            DequedImages = 0;
            // New queue for this run. The completion handler of the previous run has already
            // cleared the old one and set it to null.
            _images = new QueueSet<ManagedImage>();
            _userCancelled = false;
            _waitForManualStop = false;
            _imagesSkipped = 0;
            _framesToSkip = 0;
            _timeToSkip = 0;
            _totalFramesToGrab = 0;
            _userCancelled = false;
            _saveFramesToImageFiles = false;
            // Makes the first frame of this run the new reference for size and format checks.
            _grabbingfirstImage = true;

            if(txt_fileName.Text.Length == 0)
            {
                MessageBox.Show("Please enter a valid file name.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Stops here if a probe file cannot be created in the target directory.
            if (!CheckSaveFilePath(txt_fileName.Text))
            {
                return;
            }

            string path = "";
            string fileExtension = "";
            ImageFileFormat imageFormat = ImageFileFormat.Bmp;
            VideoFileType videoFileType = VideoFileType.Uncompressed;

            // The selected tab decides image or video mode. The combo item text becomes
            // FileExtension and is parsed back to its enum; with neither tab selected nothing
            // starts and no message is shown.
            if (tab_Images.IsSelected)
            {
                fileExtension = cbo_imageFormats.SelectedItem.ToString();
                path = System.IO.Path.GetDirectoryName(_filePath);
                imageFormat = (ImageFileFormat)Enum.Parse(typeof(ImageFileFormat), cbo_imageFormats.SelectedItem.ToString());
            }
            else if (tab_Videos.IsSelected)
            {
                fileExtension = cbo_videoFormat.SelectedItem.ToString();
                path = System.IO.Path.GetDirectoryName(_filePath);
                videoFileType = (VideoFileType)Enum.Parse(typeof(VideoFileType), cbo_videoFormat.SelectedItem.ToString());
            }
            else
            {
                return;
            }

            float frameRate = 0;
            // Negative or unparsable values are rejected. The frame rate is used only by the video
            // options.
            if (!float.TryParse(txt_frameRate.Text, out frameRate) || frameRate < 0)
            {
                MessageBox.Show("Please enter a valid framerate.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_frameRate.Focus();
                txt_frameRate.SelectAll();
                return;
            }

            // Get the estimated maximum video file size. A value of 0 means an infinite chunk size.
            UInt32 maximumVideoSize = 0;
            // A negative entry fails to parse as an unsigned value, so the parse test is what
            // rejects it.
            if (!UInt32.TryParse(txt_maxVideoFileSize.Text, out maximumVideoSize) || maximumVideoSize < 0)
            {
                MessageBox.Show("Please enter a Video File Split Size.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_maxVideoFileSize.Focus();
                txt_maxVideoFileSize.SelectAll();
                return;
            }


            // Checked only for the fixed-frame mode. Zero is accepted and later means record until
            // stopped.
            int totalframesToSave = 0;
            // Requires int data type to work with Convert.ToInt32
            if (rdo_captureFrames.IsChecked == true && !int.TryParse(txt_frameToCapture.Text, out totalframesToSave))
            {
                MessageBox.Show("Please enter a valid # of frames to capture.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_frameToCapture.Focus();
                txt_frameToCapture.SelectAll();
                return;
            }
            else if (rdo_captureFrames.IsChecked == true && totalframesToSave < 0)
            {
                MessageBox.Show("Please enter valid # of frames to capture.", "Frames to capture can not be less than 0",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_frameToCapture.Focus();
                txt_frameToCapture.SelectAll();
                return;
            }

            // Milliseconds for fixed-time mode; zero also means record until stopped.
            int totalTimeToRun = 0;
            // Requires int data type to work with Convert.ToInt32
            if (rdo_captureTime.IsChecked == true && !int.TryParse(txt_timeToCapture.Text, out totalTimeToRun))
            {

                MessageBox.Show("Please enter valid time to capture.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_timeToCapture.Focus();
                txt_timeToCapture.SelectAll();
                return;
            }
            else if (rdo_captureTime.IsChecked == true && totalTimeToRun < 0)
            {
                MessageBox.Show("Please enter valid time to capture.", "Time to capture can not be less than 0",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_timeToCapture.Focus();
                txt_timeToCapture.SelectAll();
                return;
            }

            int totalFramesToGrab = 0;
            // Requires int data type to work with Convert.ToInt32
            int framesToSkip = 0;
            // Frame-interval mode needs a total of zero or more and an interval above zero. The
            // interval may not exceed the total unless the total is zero.
            if (rdo_captureFramesByFrameInterval.IsChecked == true && !int.TryParse(txt_totalframeToGrabDuringIntervalCapture.Text, out totalFramesToGrab))
            {
                MessageBox.Show("Please enter a valid # of frames to capture.", "Frames to capture must be an integer",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_totalframeToGrabDuringIntervalCapture.Focus();
                txt_totalframeToGrabDuringIntervalCapture.SelectAll();
                return;
            }
            else if (rdo_captureFramesByFrameInterval.IsChecked == true && totalFramesToGrab < 0)
            {
                MessageBox.Show("Please enter valid # of frames to capture.", "Frames to capture can not be less than 0",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_totalframeToGrabDuringIntervalCapture.Focus();
                txt_totalframeToGrabDuringIntervalCapture.SelectAll();
                return;
            }
            if (rdo_captureFramesByFrameInterval.IsChecked == true && !int.TryParse(txt_frameToSkipDuringIntervalCapture.Text, out framesToSkip))
            {
                MessageBox.Show("Please enter a valid # of frames to capture.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_frameToSkipDuringIntervalCapture.Focus();
                txt_frameToSkipDuringIntervalCapture.SelectAll();
                return;
            }
            else if (rdo_captureFramesByFrameInterval.IsChecked == true && framesToSkip <= 0)
            {
                MessageBox.Show("Please enter a valid # of frames interval.", "Frame interval can not be zero",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_frameToSkipDuringIntervalCapture.Focus();
                txt_frameToSkipDuringIntervalCapture.SelectAll();
                return;
            }
            else if (framesToSkip > totalFramesToGrab && totalFramesToGrab != 0)
            {
                MessageBox.Show("Frame interval can not be more than total frames to capture.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_frameToSkipDuringIntervalCapture.Focus();
                txt_frameToSkipDuringIntervalCapture.SelectAll();
                return;
            }

            int totalTimeToGrab = 0;
            // Requires int data type to work with Convert.ToInt32
            int timeToSkip = 0;
            // Same rules for time-interval mode, in milliseconds: a total of zero or more and an
            // interval above zero that is no longer than the total, unless the total is zero.
            if (rdo_captureFramesByTimeInterval.IsChecked == true && !int.TryParse(txt_totalTimeIntervalToSaveFrame.Text, out totalTimeToGrab))
            {
                MessageBox.Show("Please enter valid time to capture.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_totalTimeIntervalToSaveFrame.Focus();
                txt_totalTimeIntervalToSaveFrame.SelectAll();
                return;
            }
            else if (rdo_captureFramesByTimeInterval.IsChecked == true && totalTimeToGrab < 0)
            {
                MessageBox.Show("Please enter valid time to capture.", "Time to capture can not be less than 0",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_totalTimeIntervalToSaveFrame.Focus();
                txt_totalTimeIntervalToSaveFrame.SelectAll();
                return;
            }
            if (rdo_captureFramesByTimeInterval.IsChecked == true && !int.TryParse(txt_timeIntervalToSaveAFrame.Text, out timeToSkip))
            {
                MessageBox.Show("Please enter valid time interval to capture.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_timeIntervalToSaveAFrame.Focus();
                txt_timeIntervalToSaveAFrame.SelectAll();
                return;
            }
            else if (rdo_captureFramesByTimeInterval.IsChecked == true && timeToSkip <= 0)
            {
                MessageBox.Show("Please enter valid time interval.", "Time interval can not be zero", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_timeIntervalToSaveAFrame.Focus();
                txt_timeIntervalToSaveAFrame.SelectAll();
                return;
            }
            else if (timeToSkip > totalTimeToGrab && totalTimeToGrab != 0)
            {
                MessageBox.Show("Time interval can not be longer than total time to capture.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                txt_timeIntervalToSaveAFrame.Focus();
                txt_timeIntervalToSaveAFrame.SelectAll();
                return;
            }

            // Initializing recorder thread
            var recorderThreadStartHelper = new RecorderThreadStartHelper();

            // Initializting image format options
            if (tab_Images.IsSelected)
            {
                // The indices follow the order in which PopulateComboBoxes added the
                // ImageFileFormat names, so reordering that enum changes which branch each format
                // reaches.
                switch (cbo_imageFormats.SelectedIndex)
                {
                    case 0: // PGM
                        // PGM is allowed only when the camera's current pixel format is Mono8 or
                        // Mono16. This reads _cameraObject, so a camera must have been assigned.
                        string pixelFormat = _cameraObject.PixelFormat.Value;
                        if (pixelFormat != "Mono8" && pixelFormat != "Mono16")
                        {
                            string message = "Current pixel format not supported: "
                                             + pixelFormat + "\nPlease set pixel format to Mono8 or Mono16 before saving as PGM.";
                            MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        recorderThreadStartHelper.PPMPGMSaveAsBinaryFile = (bool)chk_saveBinary.IsChecked;
                        break;
                    case 1: // PPM
                        recorderThreadStartHelper.PPMPGMSaveAsBinaryFile = (bool)chk_saveBinary.IsChecked;
                        break;
                    case 2: // BMP
                        break;
                    case 3: // JPEG
                        recorderThreadStartHelper.JPEGSaveProgressive = (bool)chk_saveProgressive.IsChecked;
                        int jpegQuality = 0;
                        // JPEG quality must be an integer from 1 to 100.
                        if (!int.TryParse(txt_JPEGQuality.Text, out jpegQuality) || jpegQuality < 1 ||
                            jpegQuality > 100)
                        {
                            MessageBox.Show("Please enter valid JPEG quality.", "Error", MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                            txt_JPEGQuality.Focus();
                            txt_JPEGQuality.SelectAll();
                            return;
                        }
                        recorderThreadStartHelper.JPEGQuality = jpegQuality;
                        break;
                    case 4: //JPEG2000
                        // JPEG 2000 quality must be an integer from 1 to 512.
                        int jpeg2000Quality = 0;
                        if (!int.TryParse(txt_JPEG2000Quality.Text, out jpeg2000Quality) || jpeg2000Quality < 1 ||
                            jpeg2000Quality > 512)
                        {
                            MessageBox.Show("Please enter valid JPEG2000 compression quality.", "Error", MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                            txt_JPEG2000Quality.Focus();
                            txt_JPEG2000Quality.SelectAll();
                            return;
                        }
                        recorderThreadStartHelper.JPEG2000Quality = jpeg2000Quality;
                        break;
                    case 5: // TIFF
                        recorderThreadStartHelper.TiffCompressionMethod = new TiffOption();
                        // The combo index is cast straight to the compression enum, so the TIFF
                        // list order must line up with that enum's values.
                        recorderThreadStartHelper.TiffCompressionMethod.compression =
                            (TiffOption.CompressionMethod)cbo_tiff.SelectedIndex;
                        break;
                    case 6: // PNG
                        recorderThreadStartHelper.PNGSaveInterleaved = (bool)chk_saveAsInterleaved.IsChecked;
                        // The PNG compression level is the selected index of its combo box.
                        recorderThreadStartHelper.PNGCompressionLevel = (uint)cbo_png.SelectedIndex;
                        break;
                    case 7: // RAW
                        break;
                    default: break;
                }
            }
            else if (tab_Videos.IsSelected)
            {
                // Setting Video settings
                switch (cbo_videoFormat.SelectedIndex)
                {
                    case 1: // MJPEG
                        int mjpgQuality = 0;
                        if (!int.TryParse(txt_MJPEGQuality.Text, out mjpgQuality) || mjpgQuality < 1 ||
                            mjpgQuality > 100)
                        {
                            MessageBox.Show("Please enter valid MJPEG compression quality.", "Error", MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                            txt_MJPEGQuality.Focus();
                            txt_MJPEGQuality.SelectAll();
                            return;
                        }
                        recorderThreadStartHelper.MJPGQuality = mjpgQuality;
                        break;

                    case 2: // H264
                        int h264Bitrate;
                        if (!int.TryParse(txt_h264Bitrate.Text, out h264Bitrate) || h264Bitrate < 0)
                        {
                            MessageBox.Show("Please enter valid H264 Bitrate.", "Error", MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                            txt_h264Bitrate.Focus();
                            txt_h264Bitrate.SelectAll();
                            return;
                        }
                        recorderThreadStartHelper.H264Bitrate = h264Bitrate;
                        break;
                }
            }

            // Initialize recording schema
            _totalTimeToRun = totalTimeToRun;
            // These copies feed AppendImage. Each mode branch below may overwrite them.
            _totalframesToSave = totalframesToSave;
            _framesToSkip = framesToSkip;
            _timeToSkip = timeToSkip;

            recorderThreadStartHelper.ImageToCapture = totalframesToSave;
            recorderThreadStartHelper.TimeToCapture = totalTimeToRun;
            recorderThreadStartHelper.FileExtension = fileExtension;
            recorderThreadStartHelper.VideoFileTypeToUse = videoFileType;
            recorderThreadStartHelper.VideoFileFrameRate = frameRate;
            recorderThreadStartHelper.ImageFormat = imageFormat;
            recorderThreadStartHelper.BufferImages = (bool)rdo_buffer.IsChecked;
            recorderThreadStartHelper.DirectoryPath = path;
            recorderThreadStartHelper.FileName = System.IO.Path.GetFileNameWithoutExtension(_filePath);
            recorderThreadStartHelper.VideoFileSplitSize = maximumVideoSize;

            // An empty base name, such as a path ending in a separator, falls back to "temp", and
            // the text box shows the resulting path.
            if (string.IsNullOrEmpty(recorderThreadStartHelper.FileName))
            {
                recorderThreadStartHelper.FileName = "temp";
                txt_fileName.Text = System.IO.Path.Combine(recorderThreadStartHelper.DirectoryPath, recorderThreadStartHelper.FileName);
            }

            recorderThreadStartHelper.SaveAsImageFiles = tab_Images.IsSelected;
            _saveFramesToImageFiles = tab_Images.IsSelected;
            recorderThreadStartHelper.Images = _images;

            // The same choice is stored in the struct for the worker and in the field for
            // AppendImage.
            _bufferIncomingImages = (bool)rdo_buffer.IsChecked;

            // This method will determine what is the total number of frames to be saved based on the save option chosen
            if (rdo_captureFrames.IsChecked == true)
            {
                recorderThreadStartHelper.CaptureFixedNumberofFrames = true;
                recorderThreadStartHelper.CaptureFixedLengthofTime = false;
                recorderThreadStartHelper.CaptureFramesByFrameInterval = false;
                recorderThreadStartHelper.CaptureFramesByTimeInterval = false;
                _captureFixedNumberofFrames = true;
                _captureFixedLengthofTime = false;
                _captureNFramesfromNFrames = false;
                _captureNFramesfromNPeriod = false;

                _totalframesToSave = totalframesToSave;
                _totalTimeToRun = totalTimeToRun;

                recorderThreadStartHelper.ImageToCapture = totalframesToSave;
                recorderThreadStartHelper.TimeToCapture = totalTimeToRun;
                recorderThreadStartHelper.TotalImagesToGrab = totalframesToSave;

                // A frame target of zero switches the run to waiting for the stop button.
                if(totalframesToSave == 0)
                {
                    recorderThreadStartHelper.WaitForMaualStop = true;
                    _waitForManualStop = true;
                }
            }
            else if (rdo_captureTime.IsChecked == true)
            {
                recorderThreadStartHelper.CaptureFixedNumberofFrames = false;
                recorderThreadStartHelper.CaptureFixedLengthofTime = true;
                recorderThreadStartHelper.CaptureFramesByFrameInterval = false;
                recorderThreadStartHelper.CaptureFramesByTimeInterval = false;
                _captureFixedNumberofFrames = false;
                _captureFixedLengthofTime = true;
                _captureNFramesfromNFrames = false;
                _captureNFramesfromNPeriod = false;

                _totalframesToSave = totalframesToSave;
                _totalTimeToRun = totalTimeToRun;

                recorderThreadStartHelper.ImageToCapture = totalframesToSave;
                recorderThreadStartHelper.TimeToCapture = totalTimeToRun;

                // A time limit of zero also means record until stopped.
                if (totalTimeToRun == 0)
                {
                    recorderThreadStartHelper.WaitForMaualStop = true;
                    _waitForManualStop = true;
                }
            }
            else if (rdo_captureFramesByFrameInterval.IsChecked == true)
            {
                recorderThreadStartHelper.CaptureFixedNumberofFrames = false;
                recorderThreadStartHelper.CaptureFixedLengthofTime = false;
                recorderThreadStartHelper.CaptureFramesByFrameInterval = true;
                recorderThreadStartHelper.CaptureFramesByTimeInterval = false;
                _captureFixedNumberofFrames = false;
                _captureFixedLengthofTime = false;
                _captureNFramesfromNFrames = true;
                _captureNFramesfromNPeriod = false;

                // Integer division gives the number of images to keep, for example 100 frames at
                // an interval of 4 gives 25. Validation keeps the interval no larger than the
                // total, so the result is zero only when the total is zero, which selects manual
                // stop.
                _totalframesToSave = totalFramesToGrab / framesToSkip;

                recorderThreadStartHelper.ImageToCapture = _totalframesToSave;
                recorderThreadStartHelper.FramesToSkip = framesToSkip;
                recorderThreadStartHelper.TotalImagesToGrab = totalFramesToGrab;


                if (_totalframesToSave == 0)
                {
                    recorderThreadStartHelper.WaitForMaualStop = true;
                    _waitForManualStop = true;
                }
            }
            else if (rdo_captureFramesByTimeInterval.IsChecked == true)
            {
                recorderThreadStartHelper.CaptureFixedNumberofFrames = false;
                recorderThreadStartHelper.CaptureFixedLengthofTime = false;
                recorderThreadStartHelper.CaptureFramesByFrameInterval = false;
                recorderThreadStartHelper.CaptureFramesByTimeInterval = true;
                _captureFixedNumberofFrames = false;
                _captureFixedLengthofTime = false;
                _captureNFramesfromNFrames = false;
                _captureNFramesfromNPeriod = true;

                // For example, 10000 ms at a 500 ms interval gives 20 images. TotalImagesToGrab
                // stays 0 in this mode.
                _totalframesToSave = totalTimeToGrab / timeToSkip;
                _totalTimeToRun = totalTimeToGrab;

                recorderThreadStartHelper.TimeToCapture = _totalTimeToRun;
                recorderThreadStartHelper.TimeToSkip = timeToSkip;

                if (totalTimeToGrab == 0)
                {
                    recorderThreadStartHelper.WaitForMaualStop = true;
                    _waitForManualStop = true;
                }
            }
            else 
            {
                // Reached only when none of the four capture radios is checked.
                MessageBox.Show("An unsupported saving option was specified.");
                return;
            }

            // Copied for the arrival counting in AppendImage. It is zero in the time modes.
            _totalFramesToGrab = recorderThreadStartHelper.TotalImagesToGrab;

            // Clears any signal left over from a stop click or a late frame after the previous
            // run, so the worker's first wait really waits.
            _imageReadyEvent.Reset();

            // Time limits and the time-interval timer both start here, slightly before the worker
            // loop begins.
            _startTime = DateTime.Now;
            _skippedTime = DateTime.Now;
           
            // RunWorkerAsync throws if the worker is still busy, which is why the start button is
            // disabled right after it and only re-enabled by the completion handler.
            _worker.RunWorkerAsync(recorderThreadStartHelper);
            btn_start.IsEnabled = false;
        }


        /// <summary>
        /// Populate combo boxes with appropriate values
        /// </summary>
        private void PopulateComboBoxes()
        {
            foreach (string val in EnumToList<ImageFileFormat>())
            {
                // Enum names containing "fileextension" are left out of the format list, and the
                // remaining order defines the indices used in the start handler.
                if (val.ToLower().Contains("fileextension"))
                    continue;

                cbo_imageFormats.Items.Add(val);
            }

            if (cbo_imageFormats.Items.Count > 0)
            {
                // Choosing the first item here raises the selection handlers, so the
                // format-dependent panels are set up from the start.
                cbo_imageFormats.SelectedIndex = 0;
            }

            foreach (string val in EnumToList<VideoFileType>())
            {
                cbo_videoFormat.Items.Add(val);
            }

            if (cbo_videoFormat.Items.Count > 0)
            {
                cbo_videoFormat.SelectedIndex = 0;
            }

            // The start handler casts this combo's selected index to the TIFF compression enum, so
            // this list's order must match that enum.
            foreach (string val in EnumToList<TiffCompressOption>())
            {
                cbo_tiff.Items.Add(val);
            }

            if (cbo_tiff.Items.Count > 0)
            {
                cbo_tiff.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Calculate if recording should be stopped based on system memory consumption.
        /// </summary>
        /// <param name="targetMaxPercentage">Threshold of system memory consumption.</param>
        /// <returns></returns>
        private bool ShouldRecordingStopBasedOnMemoryConsumption(double targetMaxPercentage)
        {
            // Accepts a fraction from 0 to 1, not a percentage; other values throw.
            if (targetMaxPercentage > 1 || targetMaxPercentage < 0)
            {
                throw new InvalidEnumArgumentException("Percentage is not valid");
            }

            ComputerInfo ci = new ComputerInfo();

            // Returns true when free physical memory is below the unused share of the total. For
            // example, with 0.8 and 8 GB total the threshold is 1.6 GB.
            return (ci.AvailablePhysicalMemory) < ci.TotalPhysicalMemory * (1.0 - (targetMaxPercentage));
        }

        /// <summary>
        /// Check whether file can be saved to the target directory.
        /// </summary>
        /// <param name="dirPath">Full file path of to be saved file.</param>
        /// <returns></returns>
        private bool CheckSaveFilePath(string dirPath)
        {
            // A bare file name has no directory part, so the current directory is probed instead.
            var dir = System.IO.Path.GetDirectoryName(dirPath);
            if (string.IsNullOrEmpty(dir))
            {
                dir = Environment.CurrentDirectory;
            }

            try
            {
                // Creating a randomly named file with DeleteOnClose tests write access and leaves
                // no file behind once the using block ends.
                using (File.Create(System.IO.Path.Combine(dir, System.IO.Path.GetRandomFileName()), 1,
                    FileOptions.DeleteOnClose))
                { }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // Missing permission gets its own message; any other failure, such as a malformed
                // path or a missing folder, gets the generic one below.
                MessageBox.Show("File can not be saved to target directory. Access denied.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid save path. Please make sure a valid path has been entered.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// Returns list of string based on Enum provided.
        /// </summary>
        /// <typeparam name="T">Enum data type.</typeparam>
        /// <returns>List of string.</returns>
        public static List<string> EnumToList<T>()
        {
            // Enum cannot be used as a generic constraint in this code, so the type is checked at
            // run time instead.
            var enumType = typeof(T);

            // Can't use type constraints on value types, so have to do check like this
            if (enumType.BaseType != typeof(Enum))
                throw new ArgumentException("T must be of type System.Enum");

            var enumValArray = Enum.GetValues(enumType);

            var enumValList = new List<T>(enumValArray.Length);
            // Each value is unboxed as int, so an enum whose underlying type is not int fails at
            // this cast. The number is then parsed back into the enum type.
            enumValList.AddRange(from int val in enumValArray select (T)Enum.Parse(enumType, val.ToString(System.Globalization.CultureInfo.InvariantCulture)));

            // The resulting names are the strings the combo boxes show, and they are later parsed
            // back with Enum.Parse.
            return (enumValList.ConvertAll(value => value.ToString()));
        }

        /// <summary>
        /// Handles button click event and stops frame recording. The button is also used to abort saving of image buffer to disk.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void btn_stop_Click(object sender, RoutedEventArgs e)
        {
            // Stopping takes two stages. The first click sets the cancel flag and wakes the
            // worker: stream mode ends, and buffer mode goes on saving what is queued. A second
            // click, under the abort label, clears _keepAlive so the worker quits and the
            // completion handler disposes the rest.
            if (!_userCancelled)
            {
                _userCancelled = true;
                _imageReadyEvent.Set();
            }
            else
            {
                _imageReadyEvent.Set();
                _keepAlive = false;
            }
            txt_status.Text = "Stopping...";
        }

        /// <summary>
        /// Handles button click event and gets frame rate from camera. Granted that the camera supports such feature.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void btn_useCamFrameRate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the camera's current acquisition frame rate into the box. Failures,
                // including no camera being assigned, are reported in a message box instead of
                // being thrown.
                txt_frameRate.Text = (CameraObject.AcquisitionFrameRate.Value).ToString();
            }
            catch (Exception ex)
            {
                var message = string.Format("There was a problem retrieving camera frame rate {0}", ex.Message);
                MessageBox.Show(message);
            }
        }

        /// <summary>
        /// Handles image combobox change events. Changes the display components based on the new format selected (ie to display png interleaved).
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void cbo_imageFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Display extra boxes based on format chosen
            string currentFormat = cbo_imageFormats.SelectedItem.ToString().ToLower();

            // All option panels are hidden first, so at most one is visible afterwards.
            HideAllImageGroupboxes();

            // The tests run in order, and "jpeg2000" is checked before plain "jpeg" so that JPEG
            // 2000 gets its own panel.
            if (currentFormat.Contains("ppm") || currentFormat.Contains("pgm"))
            {
                PPMGroupBox.Visibility = Visibility.Visible;
            }

            else if (currentFormat.Contains("tiff"))
            {
                TiffGroupBox.Visibility = Visibility.Visible;
                // Every time TIFF is chosen, its compression combo is reset to the second entry.
                cbo_tiff.SelectedIndex = 1;
            }

            else if (currentFormat.Contains("jpeg2000"))
            {
                Jpeg2000GroupBox.Visibility = Visibility.Visible;
            }
            else if (currentFormat.Contains("jpeg") && !currentFormat.Contains("2000"))
            {
                JpegGroupBox.Visibility = Visibility.Visible;
            }

            else if (currentFormat.Contains("png"))
            {
                PNGGroupBox.Visibility = Visibility.Visible;
            }

            // The file name box always carries the chosen format as its extension, for example
            // "run.bmp" becomes "run.png".
            UpdateFileExtension();
        }

        /// <summary>
        /// Hides the settings menu for all image formats
        /// </summary>
        private void HideAllImageGroupboxes()
        {
            PPMGroupBox.Visibility = Visibility.Collapsed;
            Jpeg2000GroupBox.Visibility = Visibility.Collapsed;
            JpegGroupBox.Visibility = Visibility.Collapsed;
            TiffGroupBox.Visibility = Visibility.Collapsed;
            PNGGroupBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the settings menu for all the settings menu for the different video types
        /// </summary>
        private void HideAllVideoGroupBoxes()
        {
            h264GroupBox.Visibility = Visibility.Collapsed;
            MJpegGroupBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles video combobox change events. Changes the display components based on the new format selected.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void cbo_videoFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // All panels are reset, then the one for the chosen type is shown.
            HideAllVideoGroupBoxes();
            videoFileSizePanel.Visibility = Visibility.Visible;

            // Display extra boxes based on format chosen
            string format = cbo_videoFormat.SelectedItem.ToString().ToLower();

            if (format.Contains("264"))
            {
                h264GroupBox.Visibility = Visibility.Visible;
                // The split-size panel is hidden for H.264, but the start handler still parses its
                // text for every video type.
                videoFileSizePanel.Visibility = Visibility.Collapsed;
            }
            else if (format.Contains("jpg"))
            {
                MJpegGroupBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Updates the file extension based on selection box.
        /// </summary>
        private void UpdateFileExtension()
        {
            try
            {
                // ChangeExtension replaces an existing extension or adds one; any exception from
                // an invalid path is only logged at debug level.
                txt_fileName.Text = System.IO.Path.ChangeExtension(txt_fileName.Text, "." + cbo_imageFormats.SelectedItem.ToString().ToLower());
            }
            catch (Exception e)
            {
                log.Debug(e.Message);
            }

        }

        private void rdo_stream_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the stream option always selects buffering, so one of the two recording
            // methods stays chosen.
            rdo_buffer.IsChecked = true;
        }
    }
}
