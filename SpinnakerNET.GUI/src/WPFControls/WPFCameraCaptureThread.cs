/*
 * Runs a background loop that pulls frames from a camera, keeps the latest raw frame and a
 * display-ready converted frame, and signals a drawing window when a converted frame is ready.
 * StartCapture resets the image buffers and counters under a lock, then starts a thread running
 * GrabLoop. StopCapture clears the run flag, wakes the loop through the window's ready event,
 * joins the thread for a bounded time and ends acquisition. The raw and converted images are
 * shared with other threads through two mutexes that the loop holds while replacing them; readers
 * take the same mutexes with a one-second timeout. In polarization mode the raw frame is
 * rearranged into quadrant, heat-map or Stokes layouts before display.
 */
using System;
using System.Threading;
using System.Windows;
using log4net;
using log4net.Core;
using SpinnakerNET;
using SpinnakerNET.GenApi;
using System.Runtime.ExceptionServices;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Struct containing relevent image information.
    /// </summary>
    internal struct ImageInfo
    {
        public uint Width;
        public uint Height;
        public string PixelFormat;
        public uint BPP;
        /// <summary>
        /// Timestamp and FrameId are refreshed on every grabbed frame; the other fields are filled
        /// only from the first frame after StartCapture.
        /// </summary>
        public UInt64 Timestamp;
        public UInt64 FrameId;

        /// <summary>
        /// Copies every field of another instance; because ImageInfo is a struct, a plain
        /// assignment yields the same copy.
        /// </summary>
        public ImageInfo(ImageInfo info)
        {
            Width = info.Width;
            Height = info.Height;
            PixelFormat = info.PixelFormat;
            BPP = info.BPP;
            Timestamp = info.Timestamp;
            FrameId = info.FrameId;
        }
    }

    internal class WPFCameraCaptureThread : IDisposable
    {
        #region Private Vars

        private static readonly ILog log = LogManager.GetLogger(typeof(WPFCameraCaptureThread));
        private readonly IManagedCamera _camera;
        private IManagedImage _rawImage;
        private IManagedImage _convertedImage;
        private IManagedImage _polarizedImage;
        /// <summary>
        /// Volatile because StopCapture clears it on another thread while GrabLoop polls it between
        /// steps and breaks out as soon as it reads false.
        /// </summary>
        private volatile bool _runStatus;
        private Thread _grabImageThread;
        private readonly DXImageDrawingWindow _drawingWindow;
        /// <summary>
        /// Guards replacement and reads of _convertedImage between the grab thread and outside
        /// readers; a Mutex is owned by the thread that acquired it, so each successful WaitOne
        /// must be released on that same thread.
        /// </summary>
        private readonly Mutex _convertedImageMutex;
        /// <summary>
        /// Held by GrabLoop while it releases the previous frame and fetches the next one, and
        /// taken by RawImage and CopiedRawImage with a one-second timeout.
        /// </summary>
        private readonly Mutex _rawImageMutex;
        private Point _cursorPosition;
        private ImageInfo _imageInfo;
        /// <summary>
        /// Serializes reads and writes of the pixel readout string, which GrabLoop writes and other
        /// threads read.
        /// </summary>
        private readonly Mutex _pixelValueMutex;
        /// <summary>
        /// Read from the drawing window in StartCapture; true routes conversion through
        /// GetPolarizationImage instead of a plain BGRa8 conversion.
        /// </summary>
        private bool _isPolar;
        #endregion

        #region Private Vars

        /// <summary>
        /// The processed rate counts only frames that were converted and signalled to the window;
        /// the received rate counts every frame returned by GetNextImage.
        /// </summary>
        private readonly FrameRateCalculator _processedFrameRate = new FrameRateCalculator(20);
        private readonly FrameRateCalculator _receivedFrameRate = new FrameRateCalculator();

        private bool _backBufferReady = true;
        /// <summary>
        /// Counts successful grabs since StartCapture; zero marks the first frame, which is not
        /// released beforehand and fills the whole ImageInfo.
        /// </summary>
        private long _grabbedImages = 0;
        private string _serialNumber = "";
        private string _pixelValue = "";
        private bool _isDisposed = false;
        /// <summary>
        /// Zero disables drop detection, so the comparison starts with the frame after the first
        /// one that has a nonzero FrameID.
        /// </summary>
        private double _previousFrameID = 0;
        private PolarizationMethod _polarizationMethod = PolarizationMethod.POLAR_OFF;

        #endregion

        #region Public Properties

        /// <summary>
        /// Handlers receive _rawImage by reference, so a handler can replace the image that
        /// recording and conversion use after the event.
        /// </summary>
        internal delegate void RawImageGrabbedEvent(ref IManagedImage image);
        internal event RawImageGrabbedEvent OnRawImageGrabbed;

        /// <summary>
        /// The constructor for the WPFCameraCaptureThread class.
        /// </summary>
        /// <param name="initCamera"></param>
        /// <param name="window"></param>
        public WPFCameraCaptureThread(IManagedCamera initCamera, DXImageDrawingWindow window)
        {
            _camera = initCamera;
            _convertedImageMutex = new Mutex();
            _rawImageMutex = new Mutex();
            _pixelValueMutex = new Mutex();
            _drawingWindow = window;
            _runStatus = false;
            _imageInfo = new ImageInfo();
        }

        /// <summary>
        /// The deconstructor for the WPFCameraCaptureThread class.
        /// </summary>
        ~WPFCameraCaptureThread()
        {
            // The finalizer passes false, so the managed images are left alone and only the
            // disposed flag is set.
            Dispose(false);
        }

        /// <summary>
        /// Public Implementation of <see cref="IDisposable"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Set desired polarization method
        /// </summary>
        /// <param name="polarizationMethod"></param>
        internal void SetPolarizationMethod(PolarizationMethod polarizationMethod)
        {
            // Takes effect on the next polar conversion in GrabLoop; StartCapture overwrites it
            // with the drawing window's algorithm.
            _polarizationMethod = polarizationMethod;
        }

        /// <summary>
        /// Disposes all open resources.
        /// </summary>
        /// <param name="disposing">A value indicating whether the class is disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return at once after the first. The images are disposed only on the
            // explicit Dispose path, and each reference is nulled afterwards.
            if (_isDisposed) return;

            if (disposing)
            {
                if (_rawImage != null)
                {
                    _rawImage.Dispose();
                    _rawImage = null;
                }

                if (_convertedImage != null)
                {
                    _convertedImage.Dispose();
                    _convertedImage = null;
                }

                if (_polarizedImage != null)
                {
                    _polarizedImage.Dispose();
                    _polarizedImage = null;
                }
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Sets or gets the properties of the raw camera image. Includes frame id,
        /// width, height, etc...
        /// </summary>
        internal ImageInfo RawImageInfo
        {
            // Returns a copy of the struct, so a caller's value does not change as the loop
            // updates frame id and timestamp.
            get { return _imageInfo; }
            set { _imageInfo = value; }
        }

        /// <summary>
        /// Gets the converted image mutex. This needs to be locked before accessing
        /// the converted image since the image is constantly being updated in the 
        /// <see cref="GrabLoop"/>.
        /// </summary>
        internal Mutex ConvertedImageMutex
        {
            // A caller holding this mutex delays GrabLoop; if it is held past one second, the loop
            // skips conversion for that frame and moves on.
            get { return _convertedImageMutex; }
        }

        /// <summary>
        /// Thread safe get/set of converted image pixel value.
        /// </summary>
        internal string ConvertedImagePixelValue
        {
            get
            {
                // If waiting throws, the getter returns an empty string; the finally then calls
                // ReleaseMutex.
                try
                {
                    _pixelValueMutex.WaitOne();
                    return _pixelValue;
                }
                catch
                {
                    return "";
                }
                finally
                {
                    _pixelValueMutex.ReleaseMutex();
                }
            }

            set
            {
                // Exceptions from waiting or assigning are swallowed, so a failed write leaves the
                // previous value in place.
                try
                {
                    _pixelValueMutex.WaitOne();
                    _pixelValue = value;
                }
                catch
                {
                }
                finally
                {
                    _pixelValueMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Gets or sets the cursor position.
        /// </summary>
        internal Point CursorPosition
        {
            get { return _cursorPosition; }
            set { _cursorPosition = value; }
        }

        /// <summary>
        /// Thread safe access to the raw image.
        /// </summary>
        public IManagedImage RawImage
        {
            get
            {
                // Waits up to one second and returns null on timeout or exception; the mutex
                // covers only reading the reference, and it is released only if the wait
                // succeeded.
                var rawImageMutexAcquired = false;
                try
                {
                    rawImageMutexAcquired = _rawImageMutex.WaitOne(1000);
                    if (rawImageMutexAcquired)
                    {
                        return _rawImage;
                    }
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    if (rawImageMutexAcquired)
                    {
                        _rawImageMutex.ReleaseMutex();
                    }
                }
            }

            // Assigns the field directly without taking the raw image mutex.
            internal set { _rawImage = value; }
        }

        /// <summary>
        /// Grabs the latest raw image and provides a deep copy. The caller is responsible
        /// for releasing the image using ManagedImage.Release().
        /// </summary>
        public IManagedImage CopiedRawImage
        {
            get
            {
                // Unlike RawImage, the deep copy is made while the mutex is held, so the caller
                // gets pixel data the grab loop will not change later. It returns null on a
                // one-second timeout or if creating or copying the image throws.
                var rawImageMutexAcquired = false;
                try
                {
                    rawImageMutexAcquired = _rawImageMutex.WaitOne(1000);
                    if (!rawImageMutexAcquired)
                    {
                        return null;
                    }
                    IManagedImage copiedRawImage = new ManagedImage();
                    copiedRawImage.DeepCopy(_rawImage);
                    return copiedRawImage;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    if (rawImageMutexAcquired)
                    {
                        _rawImageMutex.ReleaseMutex();
                    }
                }
            }
        }

        /// <summary>
        /// Thread safe access to the converted image.
        /// </summary>
        public IManagedImage ConvertedImage
        {
            get
            {
                // Same pattern as RawImage: up to a one-second wait, null on timeout or exception,
                // and a release only when the wait succeeded.
                var convertedImageMutexAcquired = false;
                try
                {
                    convertedImageMutexAcquired = _convertedImageMutex.WaitOne(1000);
                    if (convertedImageMutexAcquired)
                    {
                        return _convertedImage;
                    }
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    if (convertedImageMutexAcquired)
                    {
                        _convertedImageMutex.ReleaseMutex();
                    }
                }
            }

            // Assigns the field directly without taking the converted image mutex.
            internal set { _convertedImage = value; }
        }

        /// <summary>
        /// Read-only access to the BackBufferReady flag.
        /// </summary>
        public bool BackBufferReady
        {
            // GrabLoop sets this true at the start of every iteration.
            get { return _backBufferReady; }
        }

        /// <summary>
        /// Read-only access to the number of grabbed images.
        /// </summary>
        public long GrabbedImages
        {
            // Reset to zero by StartCapture and incremented once per successful GetNextImage.
            get { return _grabbedImages; }
        }
        #endregion

        #region Capture Methods

        /// <summary>
        /// Starts image capturing and displaying on a new thread.
        /// </summary>
        public void StartCapture()
        {
            // Thread pooling not needed in this WPF example because there will only be 1 thread at a time.
            _grabImageThread = new Thread(GrabLoop)
            {
                Priority = ThreadPriority.Normal,
            };

            // Takes the same lock as StopCapture. It disposes images left from a previous run,
            // allocates fresh empty ones, resets the grab counter so the first frame refills
            // ImageInfo, and reads the polarization settings from the drawing window. The thread
            // is created before the lock but started only after it, so GrabLoop starts from this
            // state.
            lock (this)
            {
                if (_rawImage != null)
                {
                    _rawImage.Dispose();
                }
                if (_convertedImage != null)
                {
                    _convertedImage.Dispose();
                }
                if (_polarizedImage != null)
                {
                    _polarizedImage.Dispose();
                }

                _rawImage = new ManagedImage();
                _convertedImage = new ManagedImage();
                _polarizedImage = new ManagedImage();
                _runStatus = true;
                _grabbedImages = 0;
                _polarizationMethod = _drawingWindow.GetPolarAlgorithm();
                _isPolar = _drawingWindow.GetIsPolar();

                // The serial number is used only as a log prefix; if reading the device ID fails,
                // the prefix is left empty and capture still starts.
                try
                {
                    // Attempt to grab serial number.
                    DeviceInformation devInfo = new DeviceInformation(_camera.GetTLDeviceNodeMap());
                    _serialNumber = !string.IsNullOrEmpty(devInfo.DeviceID)
                        ? string.Format("[SN:{0}] ", devInfo.DeviceID)
                        : "";
                }
                catch (Exception exception)
                {
                    log.Warn("There was a problem fetching DeviceID.", exception);
                    _serialNumber = "";
                }
            }
            _grabImageThread.Start();
            return;
        }

        /// <summary>
        /// Stops image capturing.
        /// </summary>
        public void StopCapture()
        {
            // Does nothing when the loop is not running. Clearing _runStatus first makes each
            // check inside GrabLoop exit. The ready event releases a loop blocked on the window.
            if (IsRunning())
            {
                lock (this)
                {
                    log.Debug(string.Format("{0}Stopping grab loop.", _serialNumber));

                    _runStatus = false;

                    try
                    {
                        //
                        // GrabLoop() might be waiting forever for the signal to draw the next image
                        // which will never happen because runStatus has been set to false already.
                        // Send the busy event to make sure that GrabLoop() exists.
                        //
                        if (_drawingWindow != null)
                        {
                            _drawingWindow.SetImageReadyEvent();
                        }

                        // Waits at most 1.5 seconds, so EndAcquisition below runs even if GrabLoop
                        // has not yet left.
                        _grabImageThread.Join(1500);
                    }
                    catch (Exception e)
                    {
                        PrintError(e.Message);
                    }

                    try
                    {
                        // Any exception is swallowed; GrabLoop also calls EndAcquisition on its
                        // way out, so this may run after the loop has already ended acquisition.
                        _camera.EndAcquisition();
                    }
                    catch
                    {
                        // no-op
                        // This exception may be expected due to pending disposal.
                    }
                    // Logs at Notice level how many frames were grabbed since the last
                    // StartCapture.
                    log.Logger.Log(null, Level.Notice, string.Format("{1}Acquisition Ended. [{0}] images grabbed.", _grabbedImages, _serialNumber), null);
                }
            }
        }

        /// <summary>
        /// Returns whether or not the thread is using the camera.
        /// </summary>
        public bool IsRunning()
        {
            return _runStatus;
        }

        /// <summary>
        /// The loop used to capture images. Runs during <see cref="_runStatus"/> is
        /// true.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public unsafe void GrabLoop()
        {
            // Each iteration has two phases. First, holding the raw mutex, it releases the
            // previous frame, fetches the next one and updates the info and counters. Then, unless
            // the window is still painting, it converts the frame while holding the converted
            // mutex and signals the window. A continue anywhere skips the rest of the iteration
            // and goes straight to the next grab.
            log.Debug(string.Format("{0}Entering grab loop.", _serialNumber));
            var rawImageMutexAcquired = false;
            var convertedImageMutexAcquired = false;

            while (_runStatus)
            {
                if (!_runStatus)
                {
                    break;
                }
                try
                {
                    // Reset at the start of every iteration.
                    _backBufferReady = true;

                    try
                        {
                            // Try to acquire a mutex for ownership of raw image.
                            if (!_rawImageMutex.WaitOne(1000))
                            {
                                // On timeout the flag is left false, so the finally below does not
                                // release a mutex this iteration never acquired.
                                rawImageMutexAcquired = false;
                                continue;
                            }
                            rawImageMutexAcquired = true;

                            // Free raw image to let the system reuse the buffer.
                            if (_rawImage != null && _grabbedImages != 0)
                            {
                                // Release hands the buffer back to the camera. It is skipped on
                                // the first grab, when _rawImage is still the empty image from
                                // StartCapture, and after an error has set _rawImage to null.
                                _rawImage.Release();
                            }

                            // Waits up to 1000 ms for a frame; a timeout is handled by the
                            // SpinnakerException branch below, which logs it at debug level and
                            // retries.
                            _rawImage = _camera.GetNextImage(1000);
                            _receivedFrameRate.UpdateFrameRate();

                            // Update image info if this is the first grab.
                            if (_grabbedImages == 0)
                            {
                                // The first frame after StartCapture records the full geometry and
                                // format; later frames update only frame id and timestamp.
                                _imageInfo.Width = _rawImage.Width;
                                _imageInfo.Height = _rawImage.Height;
                                _imageInfo.PixelFormat = _rawImage.PixelFormatName;
                                _imageInfo.BPP = _rawImage.BitsPerPixel;
                                _imageInfo.FrameId = _rawImage.FrameID;
                                _imageInfo.Timestamp = _rawImage.TimeStamp;
                            }
                            else
                            {
                                _imageInfo.FrameId = _rawImage.FrameID;
                                _imageInfo.Timestamp = _rawImage.TimeStamp;
                            }

                            // Counted before the incomplete check, so incomplete frames that are
                            // skipped still raise GrabbedImages.
                            _grabbedImages++;

                            // Check for frame drops.
                            if (_previousFrameID != 0)
                            {
                                UInt64 frameID = _rawImage.FrameID;
                                // Both IDs are cast to int and the absolute difference is taken.
                                // Example: previous 10 and current 13 give diff 3, so 2 dropped
                                // images are logged. A current ID of 0 or 1 is treated as a
                                // counter wrap and not reported.
                                int diff = (int)Math.Abs((int)frameID - (int)_previousFrameID);

                                // Verify that there is:
                                // a dropped frame
                                // it is not an overflow of the maximum frame ID value
                                if (diff > 1 && frameID != 0 && frameID != 1)
                                {
                                    log.Warn(string.Format("{1} Application detected {0} Image{2} dropped.", diff - 1, _serialNumber, diff > 2 ? "s" : ""));
                                }
                            }

                            // Stored for every frame, including incomplete ones, so the next drop
                            // check compares against this frame.
                            _previousFrameID = (double)_rawImage.FrameID;

                            // Incomplete frames are always logged. If the window is set not to
                            // display them, the iteration ends here, skipping the event, recording
                            // and conversion.
                            if (_rawImage.IsIncomplete)
                            {
                                log.Warn(string.Format("Image received with incomplete status \"{0}\".",
                                    _rawImage.ImageStatus.ToString()));

                                if (_drawingWindow.DisplayIncomplete == false)
                                {
                                    continue;
                                }
                            }
                        }
                        catch (SpinnakerException se)
                        {
                            // Errors raised after _runStatus is cleared are ignored. While
                            // running, a timeout is logged at debug level, an I/O error ends the
                            // loop, and anything else is logged as an error. In the timeout and
                            // other non-I/O cases, _rawImage is then set to null so the next
                            // iteration does not call Release on it.
                            if (_runStatus)
                            {
                                if (se.ErrorCode == Error.SPINNAKER_ERR_TIMEOUT)
                                {
                                    log.Debug(se.Message);
                                }
                                else if (se.ErrorCode == Error.SPINNAKER_ERR_IO)
                                {
                                    log.Error(se.Message);
                                    log.Error("Stopping Image Grabbing Thread.");
                                    break;
                                }
                                else
                                {
                                    log.Error(se.Message);
                                }

                                _rawImage = null;
                            }
                            continue;
                        }
                        catch (Exception e)
                        {
                            if (_runStatus)
                            {
                                log.Error(e.Message);
                                _rawImage = null;
                            }
                            continue;
                        }
                        finally
                        {
                            // Release lock on raw image so that the system can use new camera buffer
                            if (rawImageMutexAcquired)
                            {
                                // Runs on every way out of the try block, including continue and
                                // break, and releases the mutex only if it was acquired in this
                                // iteration.
                                _rawImageMutex.ReleaseMutex();
                            }
                        }

                    // Send event to obtain spectral separation pixel values
                    if (OnRawImageGrabbed != null)
                    {
                        // Raised after the raw mutex is released; because the image is passed by
                        // reference, a handler can swap the frame used by recording and
                        // conversion.
                        OnRawImageGrabbed(ref _rawImage);
                    }

                    // if video recording is started, write the image
                    if (_drawingWindow.RecordingInProgress == true)
                    {
                        // Every frame that reaches this point is recorded, whether or not it gets
                        // converted for display.
                        _drawingWindow.RecorderControl.AppendImage(_rawImage);
                    }

                    // Checked here so a stop during the event handler or recording skips
                    // conversion.
                    if (!_runStatus)
                    {
                        break;
                    }
                }
                catch (SpinnakerException sre)
                {
                    // Not being run.
                    if (!_runStatus)
                    {
                        break;
                    }

                    // A SpinnakerException from the event or recording pauses the loop for 100 ms,
                    // and nulling _rawImage keeps the next grab from releasing it.
                    log.Warn(string.Format("{0}Grab loop had an error.", _serialNumber), sre);
                    Thread.Sleep(100);
                    _rawImage = null;
                    continue;
                }

                // Conversion is skipped while the window is still painting the previous image.
                // Frames that arrive faster than the display can paint are still grabbed and
                // recorded, but they are not converted or counted in the processed rate.
                if (!_drawingWindow.BusyPaintingLastImage())
                {
                    try
                    {
                        try
                        {
                            // Try to acquire a mutex for converted image.
                            if (!_convertedImageMutex.WaitOne(1000))
                            {
                                convertedImageMutexAcquired = false;
                                // On a one-second timeout this frame is not converted; the finally
                                // sees the flag false and does not release.
                                continue;
                            }
                            convertedImageMutexAcquired = true;

                            // dispose of converted while not currently being painted.
                            _convertedImage.Dispose();

                            // Convert image.
                            if (_isPolar)
                            {
                                // In polar mode the previous polarized buffer is disposed before
                                // GetPolarizationImage builds a new one.
                                _polarizedImage.Dispose();
                                GetPolarizationImage();
                            }
                            else
                            {
                                // Non-polar frames are always converted to BGRa8 for display.
                                _convertedImage = _rawImage.Convert(PixelFormatEnums.BGRa8);
                            }

                            // A successful conversion clears any error text left by an earlier
                            // failed conversion.
                            _drawingWindow.SetErrorTextMessage(String.Empty);

                            var defaultColorProcessing = ManagedImage.GetDefaultColorProcessing();
                            // The pixel readout is refreshed only when the library's default color
                            // processing is NO_COLOR_PROCESSING; otherwise
                            // ConvertedImagePixelValue keeps its last value.
                            if (defaultColorProcessing == ColorProcessingAlgorithm.NO_COLOR_PROCESSING)
                            {
                                // If pixel being requested is valid...
                                if (_cursorPosition.Y > 0 && _cursorPosition.Y < _rawImage.Height
                                        && _cursorPosition.X > 0 && _cursorPosition.X < _rawImage.Width)
                                {
                                    // Compute index and bytes per pixel
                                    var bytesPerPixel = _rawImage.BitsPerPixel / 8;
                                    // The cursor must lie strictly inside the image, so 0 on
                                    // either axis counts as outside. Example: cursor (10.7, 3.2)
                                    // on an 8-bit image with stride 640 gives bytesPerPixel 1 and
                                    // index 3 * 640 + 10 = 1930.
                                    var pixelIndex = (int)Math.Floor(_cursorPosition.Y) * (int)_rawImage.Stride + (int)Math.Floor(_cursorPosition.X) * (int)bytesPerPixel;

                                    // Collect pixel data
                                    var pixelData = new byte[Math.Max(4u, bytesPerPixel)];
                                    // The buffer holds at least four bytes so ToInt32 always has
                                    // enough, and unused high bytes stay zero. Bytes are combined
                                    // in machine byte order. For example, a 16-bit pixel stored as
                                    // 0x34, 0x12 reads as 0x1234 = 4660 on a little-endian
                                    // machine.
                                    for (var index = 0; index < bytesPerPixel; index++)
                                    {
                                        pixelData[index] = _rawImage.NativeData[pixelIndex + index];
                                    }

                                    // convert byte array to 32-bit integer
                                    Int32 pixelValue = BitConverter.ToInt32(pixelData, 0);
                                    // Stored through the mutex-guarded property so another thread
                                    // can read it safely while the loop writes.
                                    ConvertedImagePixelValue = string.Format("({1}: {0})", pixelValue, _rawImage.PixelFormatName);
                                }
                                else
                                {
                                    // Shown whenever the cursor is outside the raw image bounds.
                                    ConvertedImagePixelValue = "(N/A)";
                                }
                            }

                            // If histogram exists, update the image
                            if (_drawingWindow.HistogramInSession)
                            {
                                // The histogram receives both the raw frame and the freshly
                                // converted bitmap from this iteration.
                                _drawingWindow.HistogramControl.UpdateCameraImage(_rawImage, _convertedImage.bitmap);
                            }
                        }
                        catch (SpinnakerException se)
                        {
                            // When conversion fails, the transport-layer pixel format code is
                            // matched against the camera's PixelFormat entries to show a readable
                            // name. If nothing matches or the lookup throws, the code is shown in
                            // hexadecimal.
                            UInt64 pixelFormat = _rawImage.TLPixelFormat;
                            string pixelName = "";
                            bool nameFound = false;
                            // Find pixel format name
                            try
                            {
                                foreach (EnumEntry entry in _camera.PixelFormat.Entries)
                                {
                                    if (entry.Value == (long)pixelFormat)
                                    {
                                        pixelName = entry.DisplayName;
                                        nameFound = true;
                                        break;
                                    }
                                }
                            }
                            catch { }

                            log.Warn(string.Format("{0}Convert() call failed.", _serialNumber), se);
                            // The message stays in the window until a later successful conversion
                            // or the end of the loop clears it.
                            _drawingWindow.SetErrorTextMessage(string.Format("Pixel format {1} cannot be displayed due to following error:\n{0}", se.Message, (nameFound ? pixelName : pixelFormat.ToString("X"))));
                        }
                        finally
                        {
                            // Release lock on converted image so that it can be updated in the image grabbing thread.
                            if (convertedImageMutexAcquired)
                            {
                                // Released only if this iteration acquired it, so outside readers
                                // can take the converted image again.
                                _convertedImageMutex.ReleaseMutex();
                            }
                        }
                        
                        if (!_runStatus)
                        {
                            break;
                        }

                        // Reached even after a Convert failure that was caught above, so such
                        // frames are still counted and signalled to the window.
                        _processedFrameRate.UpdateFrameRate();

                        // Wakes the drawing window so it paints the new converted image.
                        _drawingWindow.SetImageReadyEvent();

                        if (!_runStatus)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Other exceptions during conversion are logged, and the loop continues
                        // with the next frame unless stopped.
                        if (!_runStatus)
                        {
                            break;
                        }

                        log.Warn(string.Format("{0}There was a problem converting raw image.", _serialNumber), e);
                    }
                }
                if (!_runStatus)
                {
                    break;
                }
            }

            // After the loop exits, the window is signalled once more so a waiter is not left
            // blocked; then both mutexes are released and acquisition is ended. An exception in
            // any step is logged at debug level and skips the steps after it.
            try
            {
                // Send busy event in the case
                _drawingWindow.SetImageReadyEvent();
                _convertedImageMutex.ReleaseMutex();
                _rawImageMutex.ReleaseMutex();
                _camera.EndAcquisition();
            }
            catch (Exception e)
            {
                log.Debug(e);
                // no-op
                // This exception may be expected due to pending disposal.
            }

            // Clears any conversion error text so it does not outlive the capture session.
            _drawingWindow.SetErrorTextMessage(String.Empty);
            log.Debug(string.Format("{0}Leaving grab loop.", _serialNumber));
        }

        /// <summary>
        /// Returns the processed FPS.
        /// </summary>
        public double GetProcessedFPS()
        {
            // Rate taken from the calculator that is updated once per converted frame.
            return _processedFrameRate.GetFrameRate();
        }

        /// <summary>
        /// Returns the received FPS.
        /// </summary>
        public double GetReceivedFPS()
        {
            // Rate taken from the calculator that is updated once per frame returned by
            // GetNextImage.
            return _receivedFrameRate.GetFrameRate();
        }

        private void PrintError(string error)
        {
        }

        /// <summary>
        /// Fills _convertedImage for the selected method: a plain BGRa8 conversion, a quadrant
        /// split of the raw mosaic, DOLP or AOP heat maps at half or full resolution taken straight
        /// from ExtractPolarization, or three Stokes images placed side by side. An unknown method
        /// throws a SpinnakerException, which GrabLoop's conversion handler catches and reports as
        /// error text.
        /// </summary>
        private void GetPolarizationImage()
        {
            switch (_polarizationMethod)
            {
                case PolarizationMethod.POLAR_OFF:
                    {
                        _convertedImage = _rawImage.Convert(PixelFormatEnums.BGRa8);
                    }
                    break;
                case PolarizationMethod.POLAR_QUAD:
                    {
                        // Rebuilds _polarizedImage as a Mono8 quadrant layout, which is then
                        // converted to BGRa8 for display.
                        ComputePolarizationQuadrants();

                        // Convert image
                        var grayscaleImage = _polarizedImage.Convert(PixelFormatEnums.BGRa8);
                        _convertedImage = grayscaleImage;
                    }
                    break;
                case PolarizationMethod.POLAR_HEATMAP_DOLP:
                    {
                        var converted = _rawImage.ExtractPolarization(PolarizationAlgorithm.DOLP, PolarizationResolution.Half);
                        _convertedImage = converted;
                    }
                    break;
                case PolarizationMethod.POLAR_HEATMAP_AOP:
                    {
                        var converted = _rawImage.ExtractPolarization(PolarizationAlgorithm.AOP, PolarizationResolution.Half);
                        _convertedImage = converted;
                    }
                    break;
                case PolarizationMethod.POLAR_HEATMAP_DOLP_FULL:
                    {
                        var converted = _rawImage.ExtractPolarization(PolarizationAlgorithm.DOLP, PolarizationResolution.Full);
                        _convertedImage = converted;
                    }
                    break;
                case PolarizationMethod.POLAR_HEATMAP_AOP_FULL:
                    {
                        var converted = _rawImage.ExtractPolarization(PolarizationAlgorithm.AOP, PolarizationResolution.Full);
                        _convertedImage = converted;
                    }
                    break;
                case PolarizationMethod.POLAR_STOKES_GRAYSCALE:
                    {
                        var stokesS0 = _rawImage.ExtractPolarization(PolarizationAlgorithm.Stokes_S0, PolarizationResolution.Half);
                        var stokesS1 = _rawImage.ExtractPolarization(PolarizationAlgorithm.Stokes_S1, PolarizationResolution.Half);
                        var stokesS2 = _rawImage.ExtractPolarization(PolarizationAlgorithm.Stokes_S2, PolarizationResolution.Half);

                        // The three Stokes images are combined into a new _polarizedImage, then
                        // disposed, so only the combined buffer remains.
                        CombineStokesImages(stokesS0, stokesS1, stokesS2);

                        stokesS0.Dispose();
                        stokesS1.Dispose();
                        stokesS2.Dispose();

                        var grayscaleImage = _polarizedImage.Convert(PixelFormatEnums.BGRa8);

                        _convertedImage = grayscaleImage;
                    }
                    break;
                case PolarizationMethod.POLAR_STOKES_HEATMAP:
                    {
                        var stokesS0Normalized = _rawImage.ExtractPolarization(PolarizationAlgorithm.Stokes_S0_Normalized, PolarizationResolution.Half);
                        var stokesS1Normalized = _rawImage.ExtractPolarization(PolarizationAlgorithm.Stokes_S1_Normalized, PolarizationResolution.Half);
                        var stokesS2Normalized = _rawImage.ExtractPolarization(PolarizationAlgorithm.Stokes_S2_Normalized, PolarizationResolution.Half);

                        CombineStokesImages(stokesS0Normalized, stokesS1Normalized, stokesS2Normalized);

                        stokesS0Normalized.Dispose();
                        stokesS1Normalized.Dispose();
                        stokesS2Normalized.Dispose();

                        // The normalized Stokes heat map is displayed without conversion, so
                        // _convertedImage and _polarizedImage refer to the same image until the
                        // next frame disposes both.
                        _convertedImage = _polarizedImage;
                    }
                    break;
                default:
                    throw new SpinnakerException("Polarization Algorithm is not supported");
            }
        }


        /// <summary>
        /// Builds an image three times as wide as S0 and places S0, S1 and S2 side by side in that
        /// order, using S0's pixel format. Each source row of stride bytes goes to the same output
        /// row at offsets 0, stride3 / 3 and 2 * stride3 / 3. Example: S0 width 100 at one byte per
        /// pixel gives output width 300; if stride3 is 300, row y of S1 lands at bytes 100 to 199
        /// of output row y.
        /// </summary>
        private unsafe void CombineStokesImages(IManagedImage stokesS0, IManagedImage stokesS1, IManagedImage stokesS2)
        {
            var stride = stokesS0.Stride;
            var height = stokesS0.Height;

            unchecked
            {
                if (_polarizedImage != null)
                {
                    _polarizedImage.Dispose();
                }
                _polarizedImage = new ManagedImage();
                _polarizedImage.ResetImage(stokesS0.Width * 3, height, _rawImage.OffsetX, _rawImage.OffsetY,
                    stokesS0.PixelFormat);

                var stride3 = _polarizedImage.Stride;
                var polarizedPtr = _polarizedImage.NativeData;

                var s0 = stokesS0.NativeData;
                var s1 = stokesS1.NativeData;
                var s2 = stokesS2.NativeData;

                // Reads all three sources with S0's stride and height, so S1 and S2 are expected
                // to have the same layout as S0.
                for (uint y = 0; y < height; y++)
                {
                    for (uint x = 0; x < stride; x++)
                    {
                        var index = x + (y * stride);
                        var index3 = x + (y * stride3);
                        *(polarizedPtr + index3) = *(s0 + index);
                        *(polarizedPtr + (stride3 / 3) + index3) = *(s1 + index);
                        *(polarizedPtr + (2 * stride3 / 3) + index3) = *(s2 + index);
                    }
                }
            }
        }

        /// <summary>
        /// Rearranges the raw 2x2 mosaic into four quadrants of a Mono8 image of the same size.
        /// Pixel (2x, 2y) goes top-left, (2x+1, 2y) top-right, (2x, 2y+1) bottom-left and (2x+1,
        /// 2y+1) bottom-right, each at (x, y) within its quadrant. Indices assume one byte per
        /// pixel and a row length equal to width. Example: with width 4, raw index 7 (row 1, column
        /// 3) maps at x=1, y=0 to output index 1 + 2 + 2 * 4 = 11.
        /// </summary>
        private unsafe void ComputePolarizationQuadrants()
        {
            var width = _rawImage.Width;
            var height = _rawImage.Height;

            unchecked
            {
                if (_polarizedImage != null)
                {
                    _polarizedImage.Dispose();
                }
                _polarizedImage = new ManagedImage();
                _polarizedImage.ResetImage(width, height, _rawImage.OffsetX, _rawImage.OffsetY,
                    PixelFormatEnums.Mono8);

                var rawPixels = _rawImage.NativeData;
                var processedPixels = _polarizedImage.NativeData;

                // Integer halving means an odd last row or column is never copied and keeps
                // whatever ResetImage left there.
                for (uint y = 0; y < height / 2; y++)
                {
                    for (uint x = 0; x < width / 2; x++)
                    {
                        *(processedPixels + ((x + (y * width)))) = *(rawPixels + ((2 * y * width) + (2 * x)));
                        *(processedPixels + ((x + (width / 2) + (y * width)))) = *(rawPixels + ((2 * y * width) + (2 * x + 1)));
                        *(processedPixels + ((x + (height / 2 + y) * width))) = *(rawPixels + ((2 * y + 1) * width + (2 * x)));
                        *(processedPixels + ((x + (width / 2) + (height / 2 + y) * width))) = *(rawPixels + ((2 * y + 1) * width + (2 * x + 1)));
                    }
                }
            }
        }
        #endregion
    }
}
