/*
 * Records live camera frames into project storage. Each multi-camera frame goes through a batch
 * event publisher, gets times offset by values taken from the first recorded frame, and may be
 * given test-rig sensor data and sync-box timing. It is then stored as one measured-data entry.
 * RequestStart resets the first-frame flag and the batch counter, then starts the publisher with
 * the configured batch size. ResumeAfterPause moves to a new batch id. The publisher's
 * end-of-batch and finish notifications are passed on as Paused and Finished.
 */
using System;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Testers;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Workflow.Processing
{
    internal class FramesRecorder : IDisposable
    {
        private readonly DigitalSyncBox _digitalSyncBox;
        private readonly BatchEventPublisher<CameraMultiFrameEventArgs> _framePublisher;

        private readonly ProjectStorage _projectStorage;
        private readonly ITestRig _testRig;
        /// <summary>
        /// Produces the synchronized timestamp for each frame id. It is initialised at the first
        /// frame with that frame's id and 0.0, then stepped using the sync box's increment source.
        /// </summary>
        protected readonly IndexedIncrementValueIntegrator _virtualTimeStampIntegrator;

        /// <summary>
        /// Written by RequestStart and ResumeAfterPause and read by the frame handler. It is
        /// volatile so the handler reads the latest value.
        /// </summary>
        private volatile int _batchId;
        private double? _cameraInternalTimeSecondsFirstFrameOffset;
        private volatile bool _firstFrame;
        private double _relativeTimeSecondsFirstFrameOffset;

        public FramesRecorder(ProjectStorage projectStorage, ITestRig testRig, DigitalSyncBox digitalSyncBox)
        {
            _virtualTimeStampIntegrator = new IndexedIncrementValueIntegrator();

            // A project without a camera set has no MultiCamera to subscribe to, so construction
            // fails here instead of at the subscription below.
            if (projectStorage.CameraSet == null)
                throw new InvalidOperationException("Cannot use FrameRecorder for offline project.");

            _projectStorage = projectStorage;
            _testRig = testRig;
            _digitalSyncBox = digitalSyncBox;

            _framePublisher = new BatchEventPublisher<CameraMultiFrameEventArgs>();
            _framePublisher.NewEvent += FramePublisher_NewFrame;
            _framePublisher.Finished += FramePublisher_Finished;
            // Camera frames go to the publisher, not straight to the handler. The publisher raises
            // NewEvent for FramePublisher_NewFrame and Finished when it ends.
            _projectStorage.CameraSet.MultiCamera.NewFrame += _framePublisher.PublishEvent;
        }

        #region Frame recording

        public event EventHandler Paused;
        public event EventHandler Finished;

        public void Dispose()
        {
            // Checked again at disposal because CameraSet or MultiCamera may be null by then. The
            // publisher is disposed either way.
            if (_projectStorage.CameraSet != null && _projectStorage.CameraSet.MultiCamera != null)
                _projectStorage.CameraSet.MultiCamera.NewFrame -= _framePublisher.PublishEvent;
            _framePublisher.Dispose();
        }

        public void RequestStart()
        {
            _firstFrame = true;
            _batchId = 0;
            var computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            var parameters = computationSettings.LiveTestParameters;
            // The batch size is read from settings at each start, so a changed setting takes
            // effect at the next live test.
            _framePublisher.StartAsync(parameters.BatchSizeFrames);
        }

        // Resumes the live test (it has to be in the paused state).
        public void ResumeAfterPause()
        {
            // Incremented before resuming, so frames after a pause are stored with a new batch id.
            // RecomputationFramesProvider later finds batch ends by comparing the batch ids of
            // neighbouring frames.
            _batchId++;
            _framePublisher.ResumeAsync();
        }

        public void RequestStop()
        {
            _framePublisher.StopAsync();
        }

        private void FramePublisher_NewFrame(object sender, BatchedEventArgs<CameraMultiFrameEventArgs> e)
        {
            // The first frame after RequestStart captures the computer-clock and camera-internal
            // offsets. These are passed to CloneWithOffsettedTimes for every later frame, and the
            // integrator starts at this frame id.
            if (_firstFrame)
            {
                _relativeTimeSecondsFirstFrameOffset = e.Args.Info.ComputerClockTimeSeconds;
                _cameraInternalTimeSecondsFirstFrameOffset = e.Args.Info.CameraInternalTimeSeconds;
                _virtualTimeStampIntegrator.Init(e.Args.Info.FrameId, 0.0);
                _firstFrame = false;
            }

            SensorData? sensorData = null;
            SyncBoxData? syncBoxData = null;
            var settings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            // Sensor data is attached only when settings mark the test rig as connected. Otherwise
            // the entry carries null.
            if (settings.HiddenSystemInfo.TestRigConnected)
            {
                sensorData = _testRig.GetLastSensorData();
            }
            // Sync-box data, including the synchronized timestamp, exists only while the box is
            // connected. Without it, the integrator is not advanced for this frame.
            if (_digitalSyncBox.IsConnected)
            {
                syncBoxData = new SyncBoxData
                {
                    SynchronizedTimestampSec = GetSynchronizedTimestampSec(e.Args.Info.FrameId),
                    ExcitationFrequencyHz = _digitalSyncBox.LastInputSignalFreq
                };
            }
            var measuredData =
                new MeasuredData(
                    e.Args.Info.CloneWithOffsettedTimes(_relativeTimeSecondsFirstFrameOffset,
                        _cameraInternalTimeSecondsFirstFrameOffset), _batchId, sensorData, syncBoxData);

            // The batch-finished flag is stored with the frame, so the end of each batch can be
            // recovered later.
            _projectStorage.TryAddFrameStorageData(measuredData, e.Args.MultiData, e.BatchFinished, false);

            // Paused is raised only after the last frame of the batch has been stored.
            if (e.BatchFinished)
            {
                Paused.SafeInvoke(this);
            }
        }

        private void FramePublisher_Finished(object sender, EventArgs e)
        {
            Finished.SafeInvoke(this);
            var computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            var liveTestMode = computationSettings.LiveTestParameters.RunMode;
            // In circular-buffer mode, storage is reinitialised as not running, after listeners
            // have already seen Finished.
            if (liveTestMode == LiveTestRunMode.IndefinitelyCircularBuffer)
            {
                _projectStorage.ReInitialize(liveTestRunning: false);
            }
        }

        private double? GetSynchronizedTimestampSec(int frameId)
        {
            // Passes the sync box's increment method, so the integrator can take the increment for
            // the given frame id.
            return _virtualTimeStampIntegrator.GetNextValue(frameId, _digitalSyncBox.GetNextRelativeSampleTimeSecIncrement);
        }

        #endregion Frame recording
    }
}
