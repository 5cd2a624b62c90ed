/*
 * Passes one frame's metadata to event handlers together with one or more reference-counted frame
 * buffers. The single-frame subclass wraps its buffer in a one-element array, so both forms go
 * through the same base checks.
 */
using System;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    public class CameraMultiFrameEventArgs : EventArgs
    {
        public CameraMultiFrameEventArgs(CameraFrameInfo info, CountedRef<CameraFrameData>[] multiData)
        {
            if (info == null) throw new ArgumentNullException("info");
            if (multiData == null) throw new ArgumentNullException("multiData");
            // Rejecting an empty array guarantees that MultiData[0] exists, which the single-frame
            // Data property relies on.
            if (multiData.Length < 1) throw new ArgumentException("At least one frame is needed.", "multiData");

            Info = info;
            MultiData = multiData;
        }

        public CameraFrameInfo Info { get; internal set; }

        public CountedRef<CameraFrameData>[] MultiData { get; private set; }
    }

    public class CameraSingleFrameEventArgs : CameraMultiFrameEventArgs
    {
        public CameraSingleFrameEventArgs(CameraFrameInfo info, CountedRef<CameraFrameData> data) : base(info, new[] { data })
        {
        }

        /// <summary>
        /// The base checks only the array and not its elements, so the single wrapped reference may
        /// still be null.
        /// </summary>
        public bool IsValid { get { return this.Data != null; } }

        public CountedRef<CameraFrameData> Data { get { return MultiData[0]; } }
    }
}
