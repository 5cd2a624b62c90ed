using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// Holds one frame slot per camera for a single synchronized set. Disposing it releases every
    /// reference it holds.
    /// </summary>
    internal sealed class CameraBufferData: IDisposable
    {
        public CameraBufferData(int cameraCount)
        {
            _framesArrived = new bool[cameraCount];
            _dataFrames = new CountedRef<CameraFrameData>[cameraCount];
        }


        public int CameraCount
        {
            get { return _framesArrived.Length; }
        }

        public CameraFrameInfo Info { get; internal set; }

        public IReadOnlyList<bool> FrameArrived
        {
            get { return _framesArrived; }
        }

        public CountedRef<CameraFrameData>[] Data
        {
            get { return _dataFrames; }
        }


        public void Dispose()
        {
            this.ResetAll();
        }

        public void SetFrameData(int cameraIndex, CountedRef<CameraFrameData> frameData)
        {
            LegacyContract.Requires<ArgumentException>(0 <= cameraIndex && cameraIndex < this.CameraCount);

            // An earlier frame in this slot is released first, so a camera reporting twice
            // replaces its frame without leaking the old reference.
            this.ResetFrameData(cameraIndex);

            // The buffer keeps its own counted copy, and the caller keeps ownership of the
            // reference it passed in.
            _dataFrames[cameraIndex] = frameData.CopyOrNull();
            _framesArrived[cameraIndex] = true;
        }


        private void ResetFrameData(int cameraIndex)
        {
            LegacyContract.Requires<ArgumentException>(0 <= cameraIndex && cameraIndex < this.CameraCount);

            if (_dataFrames[cameraIndex] != null)
            {
                _dataFrames[cameraIndex].Dispose();
                _dataFrames[cameraIndex] = null;
            }

            _framesArrived[cameraIndex] = false;
        }

        public void ResetAll()
        {
            // Info is cleared too, so a reused buffer carries no stale metadata.
            Info = null;
            for (int ii = 0; ii < this.CameraCount; ii++)
            {
                this.ResetFrameData(ii);
            }
        }

        readonly CountedRef<CameraFrameData>[] _dataFrames;
        readonly bool[] _framesArrived;
    }


    [System.ComponentModel.ImmutableObject(true)]
    internal sealed class CameraBufferConfig
    {
        public CameraBufferConfig(IReadOnlyList<IPhysicalCamera> cameras, bool[] essentialCameraFlags)
        {
            if (cameras == null)
            {
                throw new ArgumentNullException("cameras");
            }
            foreach (var cam in cameras)
            {
                LegacyContract.Requires<ArgumentNullException>(cam != null);
            }
            if (essentialCameraFlags == null)
            {
                throw new ArgumentNullException("essentialCameraFlags");
            }
            LegacyContract.Requires<ArgumentException>(cameras.Count == essentialCameraFlags.Length);

            _cameras = cameras;
            _essentialCameraFlags = essentialCameraFlags;
            // The first essential camera supplies the Info for the whole set.
            _firstEssentialCameraIndex = Array.IndexOf(essentialCameraFlags, true);
            LegacyContract.Requires<InvalidOperationException>(_firstEssentialCameraIndex >= 0, "At least one camera must be essential.");
        }


        private int CameraCount
        {
            get { return _cameras.Count; }
        }


        /// <summary>
        /// Checks whether all frames of a given type (essential or not) in the buffer arrived.
        /// </summary>
        public bool HaveAllFramesOfType(bool essential, CameraBufferData buffer)
        {
            for (int ii = 0; ii < this.CameraCount; ii++)
            {
                // Cameras of the other type are ignored, so checking the non-essential type on a
                // buffer with no non-essential cameras returns true.
                if ((_essentialCameraFlags[ii] == essential) && !buffer.FrameArrived[ii])
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Commits the frame to the buffer just as it arrived. The caller is responsible for checking whether the all frames
        /// are in the buffer.
        /// </summary>
        public void CommitNextFrame(int cameraIndex,
                                    CameraFrameInfo frameInfo, CountedRef<CameraFrameData> frameData,
                                    CameraBufferData destEssentialBuffer, CameraBufferData destNonessentialBuffer)
        {
            if (destEssentialBuffer == null)
            {
                throw new ArgumentNullException("destEssentialBuffer");
            }
            if (destNonessentialBuffer == null)
            {
                throw new ArgumentNullException("destNonessentialBuffer");
            }

            LegacyContract.Requires<ArgumentException>(0 <= cameraIndex && cameraIndex < this.CameraCount);
            LegacyContract.Requires<ArgumentException>(destEssentialBuffer.CameraCount == destNonessentialBuffer.CameraCount);
            LegacyContract.Requires<ArgumentException>(destEssentialBuffer.CameraCount == this.CameraCount);

            // Info is taken whenever that camera reports, even if it reports again before the set
            // completes, so the last report wins.
            if (cameraIndex == _firstEssentialCameraIndex)
            {
                destEssentialBuffer.Info = frameInfo;
            }
            
            // Non-essential frames always go to the spare buffer and are copied into the composing
            // buffer only once all essential frames have arrived.
            var destBuffer = _essentialCameraFlags[cameraIndex] ? destEssentialBuffer : destNonessentialBuffer;
            destBuffer.SetFrameData(cameraIndex, frameData);
        }


        /// <summary>
        /// Copies non-essential frames missing in the destination essential buffer from the source non-essential buffer.
        /// </summary>
        public void CopyMissingNonessentialFrames(CameraBufferData srcNonessentialBuffer, CameraBufferData destEssentialBuffer)
        {
            if (srcNonessentialBuffer == null)
            {
                throw new ArgumentNullException("srcNonessentialBuffer");
            }
            if (destEssentialBuffer == null)
            {
                throw new ArgumentNullException("destEssentialBuffer");
            }

            LegacyContract.Requires<ArgumentException>(destEssentialBuffer.CameraCount == srcNonessentialBuffer.CameraCount);
            LegacyContract.Requires<ArgumentException>(destEssentialBuffer.CameraCount == this.CameraCount);

            for (int ii = 0; ii < this.CameraCount; ii++)
            {
                // A frame already in the destination wins over the spare copy.
                if (!_essentialCameraFlags[ii] && !destEssentialBuffer.FrameArrived[ii] && srcNonessentialBuffer.FrameArrived[ii])
                {
                    // SetFrameData makes its own copy, so the spare buffer keeps its reference,
                    // and a later set can receive the same non-essential frame again.
                    destEssentialBuffer.SetFrameData(ii, srcNonessentialBuffer.Data[ii]);
                }
            }
        }


        readonly IReadOnlyList<IPhysicalCamera> _cameras;
        readonly bool[] _essentialCameraFlags;
        readonly int _firstEssentialCameraIndex;
    }


    /// <summary>
    /// Notifies of frames received from multiple cameras.
    /// </summary>
    public sealed class MultiFrameSource : IDisposable
    {
        internal MultiFrameSource(IReadOnlyList<IPhysicalCamera> cameras, bool[] essentialCameraFlags, int bufferSize, bool waitForNonEssentials)
        {
            LegacyContract.Requires<ArgumentException>(bufferSize >= 1, "Buffer size must be at least 1.");
            LegacyContract.Requires<ArgumentException>(cameras.Count > 0, "At least one camera is needed.");
            LegacyContract.Requires<ArgumentException>(cameras.Count == essentialCameraFlags.Length, "The arrays must be of the same length.");
            LegacyContract.Requires<ArgumentException>(essentialCameraFlags.Any(flag => flag), "At least one camera must be essential.");
            // Cameras are matched to slots by reference, so duplicates would make every later one
            // unreachable.
            LegacyContract.Requires<ArgumentException>(cameras.Distinct().Count() == cameras.Count, "All cameras must be unique.");

            _cameras = cameras;
            _bufferConfig = new CameraBufferConfig(cameras, essentialCameraFlags);
            _nonessentialBuffer = new CameraBufferData(cameras.Count);
            _waitForNonEssentials = waitForNonEssentials;

            // At most bufferSize sets wait for delivery. A completed set is disposed by
            // FrameNotifier_ItemProcessed after handlers run.
            _frameNotifier = new BackgroundThreadQueuingNotifier<CameraBufferData>("MultiCamera", bufferSize, FrameNotifier_ItemProcessed);
            _frameNotifier.BackgroundNotice += FrameNotifier_BackgroundNotice;

            // Subscribe to events.
            _cameras.ForEach(cam =>
            {
                cam.NewFrame += Camera_NewFrame;
            });
        }

        // There are two buffers to handle non-essential cameras. This is a result of an optimization
        // in which the aquisition is not delayed, though non-essential camera frames are still 
        // provided to the clients. (WaitForNonEssential == false)
        // Example: 2 essential, 2 non-essential cameras.
        // 1 E    xxx
        // E 2    x0x
        // --------  Now assembling (commit) in the main buffer, the
        // 3 N    x10  non-essential only in the spare buffer.
        // 4 N    3210 
        // After the commit occurs, the main buffer is ready to be sent away.
        // --------
        // 2 E    321   The main buffer is still being assembled, essential frames
        // 3 N    213   primarily get in. The non-essential ones gets lost sometimes.
        // E 1    321   This is an optimization. We don't want to wait for the non-essential
        // 4 N    213   frames... (see the spare buffer becomes full).
        // --------  The buffer is full, thus it's fired, ready or not.
        // 1 E    321   Both buffers becomes zeroed out, to start another acquisition.
        // 2 E     N
        // E 3    321   Received the missing N frames at the beginning in the basic buffer
        // 4 N    213   before assembling. This way the event is not missing the N frames.
        // --------
        // 1 E    xxx  Now however, the frames arrive in a wrong order,
        // E 4    x1x  the event is fired before receiving 2 and 3.
        // 2 E    x14
        // --------  After the buffer is being filled (full), it's fired.
        // 1 E    xxx
        // 2 E

        public int CameraCount
        {
            get { return _cameras.Count; }
        }

        public int HighSpeedCameraCount
        {
            get { return _cameras.OfType<IHighSpeedCamera>().Count(); }
        }
        
        internal IReadOnlyList<IPhysicalCamera> Cameras
        {
            get { return _cameras; }
        }

        public void Dispose()
        {
            lock (_thisLock)
            {
                // Unsubscribe from events.
                _cameras.ForEach(cam =>
                {
                    cam.NewFrame -= Camera_NewFrame;
                });
                // Under the lock, this flag stops a frame handler already queued on the lock from
                // touching the disposed buffers.
                _eventsUnsubscribed = true;

                _nonessentialBuffer.Dispose();
                if (_composingBuffer != null)
                {
                    _composingBuffer.Dispose();
                    _composingBuffer = null;
                }
            }

            // This is done outside the lock so that disposing the notifier does not wait while
            // holding the lock, which Camera_NewFrame also takes.
            _frameNotifier.Dispose();
        }

        private int CameraObjectToIndex(IPhysicalCamera camera)
        {
            for (int ii = 0; ii < _cameras.Count; ii++)
            {
                if (_cameras[ii] == camera)
                {
                    return ii;
                }
            }
            throw new ArgumentException("Specified camera object is not present in the collection.");
        }

        public void Reset()
        {
            lock (_thisLock)
            {
                _nonessentialBuffer.ResetAll();
                if (_composingBuffer != null)
                {
                    _composingBuffer.ResetAll();
                }
            }
        }


        public event EventHandler<CameraMultiFrameEventArgs> NewFrame;

        private void Camera_NewFrame(object sender, CameraSingleFrameEventArgs e)
        {
            lock (_thisLock)
            {
                if (_eventsUnsubscribed)
                {
                    return;
                }

                int camIndex = this.CameraObjectToIndex((IPhysicalCamera)sender);

                // A new composing buffer is created lazily on the first frame of each set.
                if (_composingBuffer == null)
                {
                    _composingBuffer = new CameraBufferData(this.CameraCount);
                }

                _bufferConfig.CommitNextFrame(camIndex, e.Info, e.Data, _composingBuffer, _nonessentialBuffer);
                if (_bufferConfig.HaveAllFramesOfType(true, _composingBuffer))
                {
                    _bufferConfig.CopyMissingNonessentialFrames(_nonessentialBuffer, _composingBuffer);
                    // The set is only sent once all essential frames are present. With
                    // waitForNonEssentials, the non-essential frames must all be present too,
                    // otherwise the buffer keeps composing.
                    if (!_waitForNonEssentials || _bufferConfig.HaveAllFramesOfType(false, _composingBuffer))
                    {
                        // On success the notifier owns the buffer and this reference is cleared.
                        // If the queue is full, the set is dropped.
                        if (_frameNotifier.NotifyNonBlocking(_composingBuffer))
                        {
                            _composingBuffer = null;
                        }
                    }
                    // A complete set the queue had no room for is discarded, so the next frame
                    // starts a fresh set. A set still waiting on non-essential frames is kept.
                    if (_composingBuffer != null && (!_waitForNonEssentials || _bufferConfig.HaveAllFramesOfType(false, _composingBuffer)))
                    {
                        _composingBuffer.Dispose();
                        _composingBuffer = null;
                    }
                }
            }
        }


        private void FrameNotifier_BackgroundNotice(object sender, CameraBufferData buffer)
        {
            // Handlers run on the notifier's background thread. buffer.Data is the live array,
            // which is released after handlers return, so handlers must copy what they keep.
            NewFrame.SafeInvoke(this, new CameraMultiFrameEventArgs(buffer.Info, buffer.Data));
        }

        private void FrameNotifier_ItemProcessed(CameraBufferData buffer)
        {
            buffer.Dispose();
        }


        private readonly CameraBufferConfig _bufferConfig;
        private readonly IReadOnlyList<IPhysicalCamera> _cameras;
        private readonly BackgroundThreadQueuingNotifier<CameraBufferData> _frameNotifier;
        private readonly CameraBufferData _nonessentialBuffer;
        private readonly bool _waitForNonEssentials;

        private CameraBufferData _composingBuffer;
        private bool _eventsUnsubscribed;

        private readonly object _thisLock = new object();
    }
}
