/*
 * Decides which camera frames the UI shows and hands them over on the UI heartbeat. Live camera
 * frames, newly computed data and non-bypassing seeks each build a ShownFramesEventArgs that is
 * parked as the single pending domain event, and a newer one disposes the one it replaces. On each
 * heartbeat the pending event becomes the emitted one, the previous emitted event is disposed,
 * scene storages get their cameras' frames and ShownFrames is raised. A seek can bypass the
 * heartbeat and emit at once. One lock guards both events because producers run on camera, domain
 * and UI threads, and the getters hand out copies that callers must dispose.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Workflow;
using EvraRen.Utilities;


namespace EvraRen.Presenter.Base.Services
{
    public class ShownFramesManager : SingleDisposeObject
    {
        // ----------------------------------------------------------------
        // Constructor
        // ----------------------------------------------------------------

        internal ShownFramesManager(ProjectStorage projectStorage, DomainTestManager testManager, IHeartBeatProvider beatProvider)
        {
            if (projectStorage == null)
                throw new ArgumentNullException("projectStorage");
            if (testManager == null)
                throw new ArgumentNullException("testManager");
            if (beatProvider == null)
                throw new ArgumentNullException("beatProvider");

            _projectStorage = projectStorage;
            _projectStorage.ComputedDataSet += ProjectStorage_ComputedDataSet;
            _projectStorage.DataClearing += ProjectStorage_DataClearing;

            _testManager = testManager;

            _beatProvider = beatProvider;
            _beatProvider.UiHeartBeat += BeatProvider_UiHeartBeat;

            // Live frames are only handled when a camera set is open at construction; otherwise
            // only computed data and seeks feed the display.
            if (CameraSetOrNull != null)
                CameraSetOrNull.MultiCamera.NewFrame += MultiCamera_NewFrame;
        }



        // ----------------------------------------------------------------
        // Private
        // ----------------------------------------------------------------

        private readonly IHeartBeatProvider _beatProvider;
        private readonly ProjectStorage _projectStorage;
        private readonly DomainTestManager _testManager;

        private readonly object _thisLock = new object();
        /// <summary>
        /// Starts as a None event rather than null, so readers check EventType instead of testing
        /// for null.
        /// </summary>
        private ShownFramesEventArgs _lastEmittedEvent = ShownFramesEventArgs.CreateNone();
        /// <summary>
        /// Pending event not yet shown; null means nothing is waiting for the next heartbeat.
        /// </summary>
        private ShownFramesEventArgs _lastDomainEvent;

        private OpenedCameraSet CameraSetOrNull => _projectStorage.CameraSet;

        /// <summary>
        /// Example: an empty project or frame index -1 gives -1; otherwise the batch id stored with
        /// that frame's measured data.
        /// </summary>
        private int GetBatchIdOrNegative(int frameIndex)
        {
            return _projectStorage.IsEmpty || frameIndex < 0 ? -1 : _projectStorage.FrameStorage.GetMeasuredData(frameIndex).BatchId;
        }

        private void UpdateDomainObjectsOnUiThread(IReadOnlyList<CountedRef<CameraFrameData>> frames)
        {
            if (frames == null)
                throw new ArgumentNullException("frames");
            
            for (int i = 0; i < _projectStorage.SceneStorages.Count; i++)
            {
                // The frames list is indexed by camera id across all scenes; each scene picks its
                // own slice, e.g. a scene with frame indices [2, 3] receives frames[2] and
                // frames[3].
                var camFrames = _projectStorage.FrameStorage.GetCameraFrameIndices(i).Select(camId => frames[camId]).ToArray();
                _projectStorage.SceneStorages[i].UpdateLastShownFrames(camFrames);
            }
        }

        // Thread: UI thread
        private void BeatProvider_UiHeartBeat(object sender, HeartBeatEventArgs e)
        {
            // Only the swap happens under the lock; updating storages and raising ShownFrames
            // below run outside it, so handlers cannot deadlock with producer threads.
            lock (_thisLock)
            {
                if (_lastDomainEvent == null)
                    return;

                // The replaced emitted event is disposed here because it is no longer referenced
                // once the pending one takes its place.
                _lastEmittedEvent.Dispose();
                _lastEmittedEvent = _lastDomainEvent;
                _lastDomainEvent = null;
            }

            UpdateDomainObjectsOnUiThread(_lastEmittedEvent.Frames);

            ShownFrames.SafeInvoke(this, _lastEmittedEvent);

            // Note: we are using shared instances between domain-objects and the shown data.
            // It is ok with immutable classes or when the Computed data is removed when the data is shown.
            // For other use-cases, e.g. CameraFrameData, it should be ok unless the Computed data is shown periodically.
            // In that case e.g. CameraFrameData analysis might start during visualization causing randomized output.
            // -> Possible solution: use IReadOnlyList<T> for type of the shares instances i.e. hide the update methods.
            //                       Or use instance cloning, in case the clone methods do not take much time.
        }

        // Thread: UI thread
        private void ReplaceLastDomainEventThreadSafe(ShownFramesEventArgs newEvent)
        {
            // Called both alone and from inside other locked sections; Monitor locks are reentrant
            // on the same thread, so the nested lock does not block.
            lock (_thisLock)
            {
                // Replace the existing domain event if any.
                if (_lastDomainEvent != null)
                    _lastDomainEvent.Dispose();
                _lastDomainEvent = newEvent;
            }
        }



        // ----------------------------------------------------------------
        // Handle events from outside of UI
        // ----------------------------------------------------------------

        // Thread: different for each camera
        private void MultiCamera_NewFrame(object sender, CameraMultiFrameEventArgs e)
        {
            // Live frames are dropped while a live test or recomputation runs.
            if (_testManager.LiveTestRunning || _testManager.RecomputationRunning)
                return; // results are not aligned to cameras before analysis is finished

            if (!CameraSetOrNull.IsRunning)
                return; // using computed data instead

            lock (_thisLock)
            {
                // A pending SeekPerformed event wins over live frames until a heartbeat has shown
                // it.
                if (_lastDomainEvent != null && _lastDomainEvent.EventType == ShownFramesEventType.SeekPerformed)
                    return; // do not start running while seeked i.e. keep the seeked frame

                // Frame and batch indices are taken from the currently emitted event, since a live
                // frame carries no stored index of its own.
                var newEvent = ShownFramesEventArgs.CreateCameraEvent(FrameIndexOrNegative, BatchIdOrNegative, e.Info, e.MultiData);
                ReplaceLastDomainEventThreadSafe(newEvent);
            }
        }
        
        // Thread: domain thread of the recomputation controller
        private void ProjectStorage_ComputedDataSet(object sender, FramesEventArgs e)
        {
            // Computed data always replaces whatever is pending, including a pending seek.
            var newEvent = ShownFramesEventArgs.CreateDataEvent(e.Index, GetBatchIdOrNegative(e.Index), e.Frames);
            ReplaceLastDomainEventThreadSafe(newEvent);
        }

        // Thread: UI thread
        private void ProjectStorage_DataClearing(object sender, DataClearingEventArgs e)
        {
            lock (_thisLock)
            {
                // Both the shown and the pending event are checked, because either may still
                // reference data that the clear removes; the shown one falls back to None rather
                // than null.
                if (_lastEmittedEvent.IsInvalidAfterDataClear(e.FramesClearingToo))
                {
                    _lastEmittedEvent.Dispose();
                    _lastEmittedEvent = ShownFramesEventArgs.CreateNone();
                }

                if (_lastDomainEvent != null && _lastDomainEvent.IsInvalidAfterDataClear(e.FramesClearingToo))
                    ReplaceLastDomainEventThreadSafe(null);
            }
        }



        // ----------------------------------------------------------------
        // Dispose
        // ----------------------------------------------------------------

        protected override void DisposeManagedResources()
        {
            // Handlers are detached before the events are disposed so that no producer can park a
            // new event afterwards.
            _beatProvider.UiHeartBeat -= BeatProvider_UiHeartBeat;
            _projectStorage.ComputedDataSet -= ProjectStorage_ComputedDataSet;
            _projectStorage.DataClearing -= ProjectStorage_DataClearing;
            if (CameraSetOrNull != null)
                CameraSetOrNull.MultiCamera.NewFrame -= MultiCamera_NewFrame;

            lock (_thisLock)
            {
                ReplaceLastDomainEventThreadSafe(null);
                _lastEmittedEvent.Dispose();
            }
        }



        // ----------------------------------------------------------------
        // For private use
        // ----------------------------------------------------------------

        public CountedRef<CameraFrameData> GetShownFrame(int sceneIndex, int camStorageIndex)
        {
            // Indices are validated against the scene storages before mapping storage index to
            // camera id, e.g. scene 0, storage index 1 maps to the second entry of that scene's
            // camera frame indices.
            if (sceneIndex < 0 || sceneIndex >= _projectStorage.SceneStorages.Count)
                throw new ArgumentOutOfRangeException("sceneIndex");
            if (camStorageIndex < 0 || camStorageIndex >= _projectStorage.SceneStorages[sceneIndex].CameraStorages.Count)
                throw new ArgumentOutOfRangeException("camStorageIndex");

            var camId = _projectStorage.FrameStorage.GetCameraFrameIndices(sceneIndex)[camStorageIndex];

            lock (_thisLock)
            {
                if (_lastEmittedEvent.EventType == ShownFramesEventType.None)
                    return null;

                // Returns a copy under the lock, so the caller owns it and must dispose it, as
                // GetShownFrameResolution does; null when nothing is shown.
                return _lastEmittedEvent.Frames[camId].CopyOrNull();
            }
        }

        public DisposableIList<CountedRef<CameraFrameData>> GetShownFrames(int sceneIndex)
        {
            if (sceneIndex < 0 || sceneIndex >= _projectStorage.SceneStorages.Count)
                throw new ArgumentOutOfRangeException("sceneIndex");

            var indices = _projectStorage.FrameStorage.GetCameraFrameIndices(sceneIndex);

            lock (_thisLock)
            {
                if (_lastEmittedEvent.EventType != ShownFramesEventType.None)
                    return indices.Select(id => _lastEmittedEvent.Frames[id].CopyOrNull()).ToList().AsDisposable();

                // Return empty placeholders.
                return indices.Select(id => (CountedRef<CameraFrameData>)null).ToList().AsDisposable();
            }
        }
        
        public int FrameIndexOrNegative
        {
            // Read under the lock because heartbeats, clears and bypassing seeks replace the
            // emitted event.
            get { lock (_thisLock) return _lastEmittedEvent.FrameIndexOrNegative; }
        }

        public int BatchIdOrNegative
        {
            get { lock (_thisLock) return _lastEmittedEvent.BatchIdOrNegative; }
        }



        // ----------------------------------------------------------------
        // For external use
        // ----------------------------------------------------------------

        // Thread: UI
        // Note: The user interface methods in DomainTestManager should raise an exception or else call ResetUi when scene count changes from 0/1 to 1/0.
        public void SeekToFrame(int frameIndex, bool bypassHeartbeat)
        {
            // Prefers a seek event built from the stored frame data; falls back to the
            // camera-count overload when the project is empty or that frame has no data.
            var newEvent = default(ShownFramesEventArgs);
            if (!_projectStorage.IsEmpty)
                using (var frames = _projectStorage.FrameStorage.GetFrameData(frameIndex))
                    if (frames != null)
                        newEvent = ShownFramesEventArgs.CreateSeekEvent(frameIndex, GetBatchIdOrNegative(frameIndex), frames);

            if (newEvent == null)
                newEvent = ShownFramesEventArgs.CreateSeekEvent(frameIndex, GetBatchIdOrNegative(frameIndex), _projectStorage.FrameStorage.NumberOfCameras);

            // Bypassing drops any pending event and shows the seek at once on the calling thread;
            // otherwise the seek waits for the next heartbeat like any other event.
            if (bypassHeartbeat)
            {
                lock (_thisLock)
                {
                    ReplaceLastDomainEventThreadSafe(null);
                    _lastEmittedEvent.Dispose();
                    _lastEmittedEvent = newEvent;
                }
                UpdateDomainObjectsOnUiThread(_lastEmittedEvent.Frames);
                ShownFrames.SafeInvoke(this, _lastEmittedEvent);
            }
            else
            {
                ReplaceLastDomainEventThreadSafe(newEvent);
            }
        }

        public void SeekToReference()
        {
            // Passes the reference index as it is, even when negative.
            SeekToFrame(_projectStorage.ReferenceFrameIndexOrNegative, bypassHeartbeat: false);
        }

        // Thread: UI
        // Note: The user interface methods in DomainTestManager should raise an exception or else call ResetUi when scene count changes from 0/1 to 1/0.
        public void AdvanceFrameIfPossible(int offset)
        {
            if (_testManager.LiveTestRunning || _testManager.RecomputationRunning)
                return;

            // Steps relative to the shown frame and ignores targets outside the stored range, e.g.
            // shown frame 9 with 10 frames and offset +1 gives 10, which is ignored; offset -2
            // seeks frame 7.
            var frameId = FrameIndexOrNegative + offset;
            if (0 <= frameId && frameId < _projectStorage.FrameStorage.Count)
                SeekToFrame(frameId, bypassHeartbeat: false);
        }
        public Size GetShownFrameResolution(int sceneIndex, int cameraStorageIndex)
        {
            // Stays 0 by 0 when no frame is shown for that camera.
            var size = new Size();
            using (var frame = GetShownFrame(sceneIndex, cameraStorageIndex))
            {
                if (frame != null)
                {
                    size.Width = frame.Value.Width;
                    size.Height = frame.Value.Height;
                }
            }
            return size;
        }
        
        public event EventHandler<ShownFramesEventArgs> ShownFrames;
    }
}
