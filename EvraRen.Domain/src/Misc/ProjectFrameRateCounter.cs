using System;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Settings;
using EvraRen.Domain.Workflow;
using EvraRen.Utilities;

namespace EvraRen.Domain.Misc
{
    /// <summary>
    /// Counter for the project frame rate display.
    /// </summary>
    public sealed class ProjectFrameRateCounter : IDisposable
    {
        /// <summary>
        /// The time interval, in seconds, over which the frame rate gets averaged.
        /// </summary>
        private const double FpsAveragingIntervalS = 1.5;

        /// <summary>
        /// The multi camera or <c>null</c> when computing from file (test or import).
        /// </summary>
        private readonly MultiFrameSource _multiCameraOrNull;

        /// <summary>
        /// The project storage
        /// </summary>
        private readonly ProjectStorage _projectStorage;

        /// <summary>
        /// The frame rate will be counted here
        /// </summary>
        private readonly EventFrequencyCounter _eventCounter =
            new EventFrequencyCounter(FpsAveragingIntervalS);

        /// <summary>
        /// The test manager
        /// </summary>
        private readonly DomainTestManager _testManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectFrameRateCounter"/> class.
        /// </summary>
        /// <param name="projectStorage">The project storage.</param>
        /// <param name="multiCameraOrNull">The multi camera or <c>null</c> when computing from file.</param>
        /// <param name="testManager">The test manager.</param>
        /// <exception cref="System.ArgumentNullException">
        /// projectStorage
        /// or
        /// testManager
        /// </exception>
        internal ProjectFrameRateCounter(ProjectStorage projectStorage, MultiFrameSource multiCameraOrNull, DomainTestManager testManager)
        {
            if (projectStorage == null) throw new ArgumentNullException("projectStorage");
            if (testManager == null) throw new ArgumentNullException("testManager");

            _projectStorage = projectStorage;
            _multiCameraOrNull = multiCameraOrNull;
            _testManager = testManager;

            // When computing from file there is no camera, so only computed data drive the count.
            if (_multiCameraOrNull != null)
            {
                _multiCameraOrNull.NewFrame += MultiCamera_NewFrame;
            }

            _projectStorage.ComputedDataSet += ProjectStorage_ComputedDataSet;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (_multiCameraOrNull != null)
            {
                // Both handlers are detached so the sources stop calling into a disposed counter.
                _multiCameraOrNull.NewFrame -= MultiCamera_NewFrame;
            }

            _projectStorage.ComputedDataSet -= ProjectStorage_ComputedDataSet;
        }

        /// <summary>
        /// Handles the NewFrame event of the MultiCamera control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CameraMultiFrameEventArgs" /> instance containing the event data.</param>
        private void MultiCamera_NewFrame(object sender, CameraMultiFrameEventArgs e)
        {
            // Camera frames count only outside a live test or recomputation, since then computed
            // data are counted instead and both would count the same frame twice.
            if (!_testManager.LiveTestRunning && !_testManager.RecomputationRunning)
            {
                _eventCounter.NextEventsOccured(1);
            }
        }

        /// <summary>
        /// Handles the ComputedDataSet event of the ProjectStorage control.
        /// </summary>
        private void ProjectStorage_ComputedDataSet(object sender, Repository.FramesEventArgs e)
        {
            // Every computed data set counts as one frame, whatever its source.
            _eventCounter.NextEventsOccured(1);
        }

        /// <summary>
        /// Gets the FPS.
        /// </summary>
        /// <returns></returns>
        public double GetFps()
        {
            // The rate is averaged over the last 1.5 seconds of counted events.
            return _eventCounter.GetFps();
        }
    }
}
