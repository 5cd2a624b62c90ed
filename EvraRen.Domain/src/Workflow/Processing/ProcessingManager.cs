using System;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Testers;
using EvraRen.Utilities;

namespace EvraRen.Domain.Workflow.Processing
{
    /// <summary>
    /// Entry point of live processing. It manages:
    ///         1) <see cref="FramesRecorder"/> whose task is to obtain frames that are being send by <see cref="ICameraSet"/>, 
    ///         evaluate virtual timestamps of and <see cref="EvraRen.Domain.DataTypes.MeasuredData"/> and save them by a given <see cref="IFrameStorage"/> instance. 
    ///         2) <see cref="StorageDataComputer"/> whose task is to computes and save scene and camera data each time a new frame is saved.
    /// </summary>
    internal class ProcessingManager : IDisposable
    {
        private readonly FramesRecorder _frameRecorder;
        private readonly StorageDataComputer _liveDataComputer;
        private readonly StorageDataComputer _offlineDataComputer;
        private readonly StorageDataPostProcessor _offlineDataPostProcessor;
        private readonly ProjectStorage _projectStorage;
        private readonly RecomputationFramesProvider _recomputationFrameProvider;
        private readonly RecomputationFramesProvider _postProcessingFramesProvider;

        #region Initialization

        public ProcessingManager(ProjectStorage projectStorage, ITestRig testRig, DigitalSyncBox digitalSyncBox)
        {
            _projectStorage = projectStorage;

            // Only a project with a camera set can record live; without one the recorder and live
            // computer stay null, and every live-test member either skips them or throws.
            if (projectStorage.CameraSet != null)
            {
                _frameRecorder = new FramesRecorder(projectStorage, testRig, digitalSyncBox);
                _frameRecorder.Paused += (s, e) => LiveTestPaused.SafeInvoke(this);
                _frameRecorder.Finished += FrameRecorder_Finished;

                // The project storage itself is the frames provider here, so the live computer
                // reacts to frames as the recorder stores them, and it does not block the
                // storage's event (false).
                _liveDataComputer = new StorageDataComputer(projectStorage, projectStorage, false);
            }

            // Full recomputation and post-processing each get their own provider, so a
            // post-processing run never triggers scene computation and the reverse.
            _recomputationFrameProvider = new RecomputationFramesProvider(projectStorage);
            _recomputationFrameProvider.IdentifiedProgressChanged += (s, e) => RecomputationProgressed.SafeInvoke(this, e);
            // Both providers share one finish handler, so RecomputationFinished fires for either
            // kind of run.
            _recomputationFrameProvider.TaskFinished += RecomputationFrameProvider_TaskFinished;

            // The offline computer waits for each frame's task before returning, which makes the
            // provider loop run one frame at a time.
            _offlineDataComputer = new StorageDataComputer(projectStorage, _recomputationFrameProvider, true);

            _postProcessingFramesProvider = new RecomputationFramesProvider(projectStorage);
            _postProcessingFramesProvider.IdentifiedProgressChanged += (s, e) => RecomputationProgressed.SafeInvoke(this, e);
            _postProcessingFramesProvider.TaskFinished += RecomputationFrameProvider_TaskFinished;

            _offlineDataPostProcessor = new StorageDataPostProcessor(projectStorage, _postProcessingFramesProvider);
        }

        #endregion Initialization

        #region Live test

        /// <summary>
        ///     Event that informs that live data computation has failed.
        /// </summary>
        public event EventHandler<FailedEventArgs> ComputationFailedAsync
        {
            // Forwards to both computers, so one handler hears live and offline failures; the add
            // and remove paths must stay symmetric.
            add
            {
                if (_liveDataComputer != null)
                    _liveDataComputer.ComputationFailedAsync += value;
                _offlineDataComputer.ComputationFailedAsync += value;
            }
            remove
            {
                if (_liveDataComputer != null)
                    _liveDataComputer.ComputationFailedAsync -= value;
                _offlineDataComputer.ComputationFailedAsync -= value;
            }
        }

        /// <summary>
        /// Event that is fired when the live test has paused.
        /// </summary>
        public event EventHandler LiveTestPaused;

        /// <summary>
        /// Indicates if the live test is running.
        /// </summary>
        public bool LiveTestRunning { get; private set; }

        /// <summary>
        /// Starts the live test.
        /// </summary>
        public void StartLiveTest()
        {
            if (_frameRecorder == null)
                throw new InvalidOperationException("Cannot run live test for offline project.");

            // Set before anything starts, so a frame arriving at once already sees the running
            // state.
            LiveTestRunning = true;

            // Order matters: storage is cleared and the computer reset before the recorder is
            // armed and the cameras start, so no frame from this run lands in old data.
            _projectStorage.ReInitialize(true);
            _liveDataComputer.RequestReset();
            _frameRecorder.RequestStart();
            _projectStorage.CameraSet.StartAll();
        }

        /// <summary>
        /// Resumes the live test (it has to be in the paused state).
        /// </summary>
        public void ResumePausedLiveTest()
        {
            if (_frameRecorder == null)
                throw new InvalidOperationException("Cannot resume live test for offline project.");

            _frameRecorder.ResumeAfterPause();
        }

        /// <summary>
        /// Stops the live test synchronously.
        /// </summary>
        public void StopLiveTest()
        {
            if (_frameRecorder == null)
                throw new InvalidOperationException("Cannot stop live test for offline project.");

            // Computation is cancelled before the recorder stops, so frames still being flushed
            // are dropped instead of queued.
            _liveDataComputer.RequestCancel();
            _frameRecorder.RequestStop();
        }

        /// <summary>
        /// Event that is fired when the live test has finished its job.
        /// </summary>
        public event EventHandler LiveTestFinished;

        /// <summary>
        ///     Waits for live data computation to finish.
        /// </summary>
        public void WaitForLiveData()
        {
            if (_liveDataComputer == null)
                throw new InvalidOperationException("Cannot wait for live data in an offline project.");

            _liveDataComputer.Wait();
        }

        private void FrameRecorder_Finished(object sender, EventArgs e)
        {
            // Resetting waits for queued tasks and disposes the scene computers, so the next run
            // builds new ones from its first frame.
            _liveDataComputer.RequestReset();
            LiveTestRunning = false;
            LiveTestFinished.SafeInvoke(this);
        }

        #endregion Live test

        #region Offline processing

        /// <summary>
        ///     Event fired when some offline data are recomputed.
        /// </summary>
        public event EventHandler<IdentifiedProgressEventArgs> RecomputationProgressed;

        /// <summary>
        ///     Event fired when all offline data are recomputed.
        /// </summary>
        public event EventHandler RecomputationFinished;

        /// <summary>
        ///     Indicates if offline data recomputation is running.
        /// </summary>
        public bool RecomputationRunning { get; private set; }

        /// <summary>
        ///     Starts recomputation of data.
        /// </summary>
        /// <param name="postProcessOnly">
        ///     If true, only post processing will be recomputed (if any), otherwise all current data will be
        ///     removed.
        /// </param>
        public void StartRecomputation(bool postProcessOnly)
        {
            RecomputationRunning = true;

            // Cameras are stopped so no live frames are written while stored frames are rewritten.
            if (_projectStorage.CameraSet != null)
                _projectStorage.CameraSet.StopAll();

            if (postProcessOnly)
            {
                // Only scene data is cleared; computed image data stays because the post-processor
                // reads it and skips frames that lack it.
                _projectStorage.ClearSceneData();

                _offlineDataPostProcessor.RequestReset();
                _postProcessingFramesProvider.RequestStart();
            }
            else
            {
                // Removes all computed data but keeps analyzed objects, then rebuilds it frame by
                // frame.
                _projectStorage.ClearAllData(recomputationRunning: true, referenceChanged: true);
                _offlineDataComputer.RequestReset();
                _recomputationFrameProvider.RequestStart();
            }
        }

        /// <summary>
        ///     Stops data recomputation.
        /// </summary>
        public void StopRecomputation()
        {
            // Only a running provider is interrupted; both computers are then cancelled anyway so
            // pending work is dropped.
            if (_recomputationFrameProvider.IsTaskRunning)
                _recomputationFrameProvider.RequestStop();
            if (_postProcessingFramesProvider.IsTaskRunning)
                _postProcessingFramesProvider.RequestStop();

            _offlineDataComputer.RequestCancel();
            _offlineDataPostProcessor.RequestCancel();
        }

        private void RecomputationFrameProvider_TaskFinished(object sender, EventArgs e)
        {
            // Both the offline computer and the post-processor are reset here, so queued work of
            // either kind of run is awaited.
            _offlineDataComputer.RequestReset();
            _offlineDataPostProcessor.RequestReset();
            RecomputationRunning = false;
            RecomputationFinished.SafeInvoke(this);
        }

        #endregion Offline processing

        #region Disposing

        /// <summary>
        ///     Disposes internal resources.
        /// </summary>
        public void Dispose()
        {
            // Computers unsubscribe from the providers before the providers are disposed.
            _offlineDataComputer.Dispose();
            _offlineDataPostProcessor.Dispose();
            _recomputationFrameProvider.Dispose();
            _postProcessingFramesProvider.Dispose();

            if (_liveDataComputer != null)
                _liveDataComputer.Dispose();
            if (_frameRecorder != null)
                _frameRecorder.Dispose();
        }

        #endregion Disposing
    }
}
