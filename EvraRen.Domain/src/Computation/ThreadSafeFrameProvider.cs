/*
 * Keeps at most one camera frame reference that several threads can reach, and guards every read
 * and replacement with _frameLock. SetFrame stores the result of CopyOrNull on the incoming frame.
 * GetLocalFrameCopy hands out CopyOrNull of the stored one, and ClearFrameOnResolutionMismatch
 * drops it when sizes differ. A stored reference is disposed whenever it is replaced or removed.
 */
using System;
using EvraRen.Domain.Cameras;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation
{
    internal class ThreadSafeFrameProvider : IDisposable
    {
        public void Dispose()
        {
            RemoveFrameIfAny();
        }

        public CountedRef<CameraFrameData> GetLocalFrameCopy()
        {
            lock (_frameLock)
            {
                return _frame.CopyOrNull();
            }
        }

        public void SetFrame(CountedRef<CameraFrameData> frame)
        {
            lock (_frameLock)
            {
                RemoveFrameIfAny();
                _frame = frame.CopyOrNull();
            }
        }

        public void ClearFrameOnResolutionMismatch(CountedRef<CameraFrameData> frame)
        {
            lock (_frameLock)
            {
                if (_frame == null)
                    return;

                // For example, a stored 1920×1080 frame is dropped when a 1280×720 frame or a null
                // frame arrives.
                if (frame == null || (frame.Value.Width != _frame.Value.Width || frame.Value.Height != _frame.Value.Height))
                    RemoveFrameIfAny();
            }
        }

        /// <summary>
        /// Callers other than Dispose hold _frameLock while calling this method.
        /// </summary>
        void RemoveFrameIfAny()
        {
            if (_frame != null)
            {
                _frame.Dispose();
                _frame = null;
            }
        }

        readonly object _frameLock = new object();
        CountedRef<CameraFrameData> _frame;
    }
}
