/*
 * Event data describing the frames being shown: an event kind, a frame index and batch id (-1 in
 * the None event), optional camera frame info, and a list of counted frame references. The
 * constructor takes its own copies of the given references through CopyOrNull into a disposable
 * list that Dispose releases, and a clone gets its own list the same way. Each static factory
 * fixes the event kind for one use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Presenter.Base.Services;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Base
{
    /// <summary>Immutable</summary>
    [ImmutableObject(true)]
    public sealed class ShownFramesEventArgs : EventArgs, ICloneable, IDisposable
    {
        /// <summary>
        /// Owned by this instance and released in Dispose.
        /// </summary>
        private readonly DisposableIList<CountedRef<CameraFrameData>> _frames;

        private ShownFramesEventArgs(ShownFramesEventType eventType, int frameIndex, int batchId, CameraFrameInfo frameInfo, IEnumerable<CountedRef<CameraFrameData>> framesToCopy)
        {
            if (framesToCopy == null) { throw new ArgumentNullException("framesToCopy"); }

            EventType = eventType;
            FrameIndexOrNegative = frameIndex;
            BatchIdOrNegative = batchId;
            InfoOrNull = frameInfo;
            // ToList takes the copies at once, so the source sequence is enumerated only during
            // construction.
            _frames = framesToCopy.Select(frame => frame.CopyOrNull()).ToList().AsDisposable();
        }

        // ---

        public ShownFramesEventType EventType { get; private set; }
        public int FrameIndexOrNegative { get; private set; }
        public int BatchIdOrNegative { get; private set; }
        public CameraFrameInfo InfoOrNull { get; private set; }
        /// <summary>Shallow</summary>
        public IReadOnlyList<CountedRef<CameraFrameData>> Frames { get { return _frames; } }

        // ---

        internal bool IsInvalidAfterDataClear(bool framesClearedToo)
        {
            // Computed-data events are always invalid after a clear. Other kinds are invalid only
            // when the frames were cleared too and they point at a real frame. Example: a seek to
            // frame 3 is invalid only when framesClearedToo is true, and CreateNone's index of -1
            // never is.
            return EventType == ShownFramesEventType.FrameDataComputed
                || framesClearedToo && FrameIndexOrNegative >= 0;
        }

        public object Clone()
        {
            // Passing Frames feeds this instance's references back through the constructor, so the
            // clone gets copies of its own and must be disposed separately.
            return new ShownFramesEventArgs(EventType, FrameIndexOrNegative, BatchIdOrNegative, InfoOrNull, Frames);
        }

        public void Dispose()
        {
            _frames.Dispose();
        }

        // ---

        internal static ShownFramesEventArgs CreateNone()
        {
            // -1 marks no frame and no batch, and the frame list is empty.
            return new ShownFramesEventArgs(ShownFramesEventType.None, -1, -1, null, new CountedRef<CameraFrameData>[] { });
        }

        internal static ShownFramesEventArgs CreateSeekEvent(int frameIndex, int batchId, int frameAkaCameraCount)
        {
            // Passes one null entry per camera, giving a seek event with a slot for each camera
            // but no frame data.
            return new ShownFramesEventArgs(ShownFramesEventType.SeekPerformed, frameIndex, batchId,
                null, Enumerable.Repeat<CountedRef<CameraFrameData>>(null, frameAkaCameraCount));
        }

        internal static ShownFramesEventArgs CreateSeekEvent(int frameIndex, int batchId, 
            IEnumerable<CountedRef<CameraFrameData>> framesToCopy)
        {
            return new ShownFramesEventArgs(ShownFramesEventType.SeekPerformed, frameIndex, batchId, 
                null, framesToCopy);
        }

        internal static ShownFramesEventArgs CreateCameraEvent(int frameIndex, int batchId, 
            CameraFrameInfo frameInfo, IEnumerable<CountedRef<CameraFrameData>> framesToCopy)
        {
            // Only camera events require frame info; the other factories pass null.
            if (frameInfo == null) { throw new ArgumentNullException("frameInfo"); }
            return new ShownFramesEventArgs(ShownFramesEventType.CameraFramesArrived, frameIndex, batchId,
                frameInfo, framesToCopy);
        }

        internal static ShownFramesEventArgs CreateDataEvent(int frameIndex, int batchId, 
            IEnumerable<CountedRef<CameraFrameData>> framesToCopy)
        {
            return new ShownFramesEventArgs(ShownFramesEventType.FrameDataComputed, frameIndex, batchId,
                null, framesToCopy);
        }
    }
}
