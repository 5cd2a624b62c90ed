/*
 * Holds one grayscale frame at one byte per pixel, with an optional RGB buffer at three bytes per
 * pixel. Byte arrays are recycled through a static pool keyed by array length. Frames are created
 * through CreateCountedRef or Load, and on Dispose they hand pooled arrays back to the pool.
 * Arrays supplied by the caller are wrapped but not pooled. Helper classes handle extension
 * checks, loading and saving grayscale image files and creating grayscale bitmaps.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using ManagedIO;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Cameras
{
    public sealed class CameraFrameData : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Buffer stacks classified by used byte array length. Each stack can have up to 20 elements.
        /// </summary>
        private static readonly KeyedLimitedStack<int, byte[]> Buffers = new KeyedLimitedStack<int, byte[]>(20);

        public static readonly string[] SupportedImageExtensions = {
            ".bmp", ".dib",
            ".jpeg", ".jpg", ".jpe",
            ".jp2",
            ".png",
            ".pbm", ".pgm", ".ppm",
            ".sr", ".ras",
            ".tiff", ".tif"
        };

        /// <summary>
        /// Data ownership so we can return it to buffer once unused.
        /// </summary>
        private readonly bool _dataOwnedByThisObject = true;

        public CameraFrameData(int width, int height)
            : this(width, height, false)
        {
        }

        private CameraFrameData(int width, int height, bool withRGB)
        {
            if (width <= 0) throw new ArgumentException("Width of the image cannot be 0 or negative.", "width");
            if (height <= 0) throw new ArgumentException("Height of the image cannot be 0 or negative.", "height");

            Width = width;
            Height = height;
            // A 640x480 frame takes a 307200-byte array; with RGB it takes another 921600 bytes.
            Data = GetBuffer(width * height);

            if (withRGB)
            {
                RGBData = GetBuffer(width * height * 3);
            }
        }

        private CameraFrameData(int width, int height, byte[] data, bool dataOwnedByThisObject)
        {
            if (data == null) throw new ArgumentNullException("data");
            LegacyContract.Requires<ArgumentException>(width > 0);
            LegacyContract.Requires<ArgumentException>(height > 0);
            LegacyContract.Requires<ArgumentException>(data.Length == width*height);

            _dataOwnedByThisObject = dataOwnedByThisObject;

            Width = width;
            Height = height;
            Data = data;
        }

        public event EventHandler Disposing;

        public void Dispose()
        {
            // A null Data marks the frame as disposed, so a second Dispose throws instead of
            // pushing the same array into the pool twice.
            if (IsDisposed)
            {
                throw new InvalidOperationException("CameraFrameData already disposed.");
            }

            // Handlers run before the arrays are released, so they can still read Data.
            Disposing.SafeInvoke(this);

            if (_dataOwnedByThisObject)
            {
                ReturnBuffer(Data);
            }
            Data = null;

            // RGB arrays are always returned to the pool, because only the pooled constructor
            // allocates them.
            if (RGBData != null)
            {
                ReturnBuffer(RGBData);
                RGBData = null;
            }
        }
        
        public int Width { get; private set; }
        public int Height { get; private set; }

        public byte[] Data { get; private set; }
        internal byte[] RGBData { get; private set; }

        public byte[] BestData
        {
            get { return RGBData ?? Data; }
        }

        public bool IsBestDataRGB
        {
            get { return RGBData != null; }
        }

        private bool IsDisposed
        {
            get { return Data == null; }
        }

        public static bool IsImageFormatSupported(string imageFilepathWithExtension)
        {
            var extension = Path.GetExtension(imageFilepathWithExtension);
            // Lowercasing makes the comparison case-insensitive. A path without an extension
            // yields an empty string and matches nothing.
            var lowercaseExtensionWithDot = extension.ToLower();
            return SupportedImageExtensions.Any(ext => lowercaseExtensionWithDot == ext);
        }

        public static CountedRef<CameraFrameData> CreateCountedRef(int width, int height, bool withRGB = false)
        {
            return new CountedRef<CameraFrameData>(new CameraFrameData(width, height, withRGB));
        }

        public static CountedRef<CameraFrameData> CreateCountedRef(int width, int height, byte[] data)
        {
            return new CountedRef<CameraFrameData>(new CameraFrameData(width, height, data, false));
        }

        public static CameraFrameData Load(string filename, int? expectedSize, bool returnNullOnFailure)
        {
            if (File.Exists(filename))
            {
                byte[] bufferData = null;
                try
                {
                    // With an expected size, a pooled array of that length is passed by ref, and
                    // the loader may replace it. Without one, an empty array is passed.
                    bufferData = expectedSize.HasValue ? GetBuffer(expectedSize.Value) : new byte[0];

                    int width, height;
                    GrayScaleImageLoader.ImageFromFile(filename, ref bufferData, out width, out height);

                    // The new frame owns the loaded array, so the array returns to the pool on
                    // Dispose.
                    return new CameraFrameData(width, height, bufferData, true);
                }
                catch (ArgumentException e)
                {
                    // Only ArgumentException is handled here; other exceptions propagate. The
                    // error is logged only in null-returning mode; otherwise the failure surfaces
                    // as the FileNotFoundException below.
                    if (returnNullOnFailure)
                    {
                        _log.Error("Image file load operation failed!", e);
                    }

                    // Empty arrays are not returned to the pool.
                    if (bufferData != null && bufferData.Length > 0)
                    {
                        ReturnBuffer(bufferData);
                    }
                }
            }

            // Both a missing file and a failed load end up here.
            if (!returnNullOnFailure)
            {
                throw new FileNotFoundException("Failed to load the specified image file!", filename);
            }

            return null;
        }

        /// <summary>
        /// Returns a byte array (of size specified) from buffers cache. May return a new array of that size too.
        /// </summary>
        private static byte[] GetBuffer(int size)
        {
            byte[] buffer;
            bool foundInCache;
            // Only the pop is locked; a new array, if needed, is allocated outside the lock.
            lock (Buffers.SyncRoot)
            {
                foundInCache = Buffers.TryPop(size, out buffer);
            }

            if (!foundInCache)
            {
                buffer = new byte[size];
            }

            return buffer;
        }

        public static Bitmap CreateBitmap(int width, int height)
        {
            return DataToBitmapConverter.CreateGrayscaleBitmap(width, height);
        }

        public static void CopyDataToBitmap(int width, byte[] data, Bitmap bmp)
        {
            DataToBitmapConverter.CopyDataToBitmap(width, data, bmp);
        }

        public void SaveImageData(string filename)
        {
            // Only the grayscale Data is saved, with Width as the row stride.
            GrayScaleImageLoader.ImageToFile(filename, Width, Height, Data, Width);
        }

        private static void ReturnBuffer(byte[] buffer)
        {
            lock (Buffers.SyncRoot)
            {
                // Arrays are keyed by their own length and are pushed without being cleared.
                Buffers.Push(buffer.Length, buffer);
            }
        }
    }
}
