/*
 * Turns stored camera frames into computed scene data whenever its frames provider raises
 * FramesAdded. Each event queues a task in a size-limited queue. The task creates scene computers
 * on the first frame and feeds them later frames. It then refreshes area triangles and writes the
 * results to project storage through an asynchronously invoked delegate. Before a new write
 * begins, the previous one is ended. RequestCancel stops new tasks and cancels the computers.
 * RequestReset waits and then drops the computers, so the next frame rebuilds them. With
 * waitForTaskFinish, each event blocks until its work is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Workflow.Processing
{
    internal class StorageDataComputer : IDisposable
    {
        private readonly IAreaTriangulator _areaTriangulator = new AreaTriangulator();
        /// <summary>
        /// Queue capacity comes from MaximumComputationBufferSize in system settings.
        /// </summary>
        private readonly LimitedQueueOfOptionalTasks _computationTasks;
        private readonly IFramesProvider _frameProvider;
        private readonly ProjectStorage _projectStorage;
        /// <summary>
        /// Guards _asyncResult, so only one storage write is outstanding and it is ended exactly
        /// once.
        /// </summary>
        private readonly object _delegateLock = new object();

        private readonly SetAllComputedDataDelegate _setDataDelegate;
        /// <summary>
        /// Guards _cancelRequested together with scheduling, so a cancel cannot slip between the
        /// check and the enqueue.
        /// </summary>
        private readonly object _taskLock = new object();
        private readonly bool _waitForTaskFinish;
        private IAsyncResult _asyncResult;
        private bool _cancelRequested;
        private ISceneDataComputer[] _computers;

        public StorageDataComputer(ProjectStorage projectStorage, IFramesProvider frameProvider, bool waitForTaskFinish)
        {
            if (projectStorage == null)
                throw new ArgumentNullException("projectStorage");
            if (frameProvider == null)
                throw new ArgumentNullException("frameProvider");

            var settings = SettingsLocator.Instance.GetSettings<SystemSettings>();
            _computationTasks =
                new LimitedQueueOfOptionalTasks(settings.DebuggingParameters.MaximumComputationBufferSize);

            _projectStorage = projectStorage;
            // Wrapped in a delegate so storage writes can be started with BeginInvoke and
            // collected with EndInvoke.
            _setDataDelegate = projectStorage.SetAllComputedData;
            _waitForTaskFinish = waitForTaskFinish;

            _frameProvider = frameProvider;
            _frameProvider.FramesAdded += FrameProvider_FramesAdded;

            _computationTasks.TaskFailedAsync += (sender, args) => ComputationFailedAsync.SafeInvoke(this, args);
        }

        #region Event handlers

        public event EventHandler<FailedEventArgs> ComputationFailedAsync;

        private void FrameProvider_FramesAdded(object sender, FramesAddedEventArgs e)
        {
            DisposableIList<CountedRef<CameraFrameData>> computationFrameData =
                _projectStorage.FrameStorage.GetFrameData(e.Index);
            // With no frame data for this index, nothing is queued.
            if (computationFrameData == null)
                return;

            Action<bool> task = (hasPreviousComputationSucceeded) =>
            {
                // When the queue reports that an earlier task failed, this frame is dropped and
                // its data is released.
                if (!hasPreviousComputationSucceeded)
                {
                    computationFrameData.Dispose();
                    return;
                }

                try
                {
                    if (_computers == null)
                    {
                        // The first frame only creates the computers from its data. Compute is not
                        // called for it in this pass.
                        _computers = _projectStorage.CreateSceneComputers(computationFrameData, e.Index);
                    }
                    else
                    {
                        for (int sceneIndex = 0; sceneIndex < _computers.Length; sceneIndex++)
                        {
                            ISceneDataComputer computer = _computers[sceneIndex];
                            if (computer == null)
                                continue;

                            // Selects, by camera id, the frames of the cameras belonging to this
                            // scene.
                            CountedRef<CameraFrameData>[] cameraFrameData =
                                _projectStorage.FrameStorage.GetCameraFrameIndices(sceneIndex)
                                    .Select(camId => computationFrameData[camId])
                                    .ToArray();

                            var measuredData = _projectStorage.FrameStorage.GetMeasuredData(e.Index);
                            computer.Compute(cameraFrameData, measuredData, e.BatchFinished);
                        }
                    }

                    //Compute end-episode dependent data for all scenes ad hoc
                    for (int sceneIndex = 0; sceneIndex < _computers.Length; sceneIndex++)
                    {
                        ISceneDataComputer computer = _computers[sceneIndex];
                        if (computer == null)
                            continue;

                        // The reference data is taken from the scene's first camera storage.
                        ReferenceTrackedData reference = _projectStorage.SceneStorages[sceneIndex].CameraStorages[0].ReferenceData;
                        _areaTriangulator.UpdateTrianglesInComputedAreas(reference, computer.SceneComputedData.SceneData, 
                            computer.SceneComputedData.ImageData.ToList());
                    }

                    // Null computers stay null, so each array position still matches its scene
                    // index.
                    SceneComputedData[] data = _computers
                        .Select(computer =>
                        {
                            if (computer == null)
                                return null;
                            return computer.SceneComputedData;
                        })
                        .ToArray();

                    lock (_delegateLock)
                    {
                        // Ends the previous write first, so writes run one after another in frame
                        // order.
                        if (_asyncResult != null)
                        {
                            IAsyncResult pending = _asyncResult;
                            _asyncResult = null;
                            _setDataDelegate.EndInvoke(pending);
                        }
                        // The completion callback disposes the frame data, which keeps it alive
                        // until storage has consumed it.
                        _asyncResult = _setDataDelegate.BeginInvoke(
                            e.Index, data, computationFrameData, e.IsLive, o => { computationFrameData.Dispose(); }, null
                            );
                    }
                }
                catch (Exception)
                {
                    // Released before rethrowing, so a failing computation does not keep the frame
                    // data.
                    computationFrameData.Dispose();
                    throw;
                }
            };

            lock (_taskLock)
            {
                bool taskAdded = false;
                // After a cancel, new frames are not queued and their data is released at once.
                if (!_cancelRequested)
                {
                    taskAdded = _computationTasks.TryCreateAndScheduleTask(task, e.BatchFinished);
                }

                if (!taskAdded)
                {
                    computationFrameData.Dispose();
                }
            }

            // The offline computer sets this flag, so the provider's replay moves one frame at a
            // time.
            if (_waitForTaskFinish)
            {
                Wait();
            }
        }

        #endregion Event handlers

        #region Control routines

        public void Wait()
        {
            // Drains the queued tasks first, then collects the last storage write started by them.
            _computationTasks.Wait();
            lock (_delegateLock)
            {
                if (_asyncResult != null)
                {
                    IAsyncResult pending = _asyncResult;
                    _asyncResult = null;
                    _setDataDelegate.EndInvoke(pending);
                }
            }
        }

        public void RequestReset()
        {
            // Cancelling and waiting happen only when computers exist. The cancel flag is cleared
            // in every case, so frames are accepted again.
            if (_computers != null)
            {
                RequestCancel();
                Wait();
                _asyncResult = null;
                _computers.Where(computer => computer != null).ForEach(computer => computer.Dispose());
                _computers = null;
            }

            lock (_taskLock)
            {
                _cancelRequested = false;
            }
        }

        public void RequestCancel()
        {
            lock (_taskLock)
            {
                _cancelRequested = true;
            }

            // Computers are asked to cancel asynchronously. RequestCancel does not wait for them.
            if (_computers != null)
            {
                _computers.Where(computer => computer != null).ForEach(computer => computer.CancelAsync());
            }
        }

        #endregion Control routines

        #region Disposing

        public void Dispose()
        {
            _frameProvider.FramesAdded -= FrameProvider_FramesAdded;
            // Unsubscribes before resetting, so no new frame is queued during teardown.
            RequestReset();
        }

        #endregion Disposing

        private delegate void SetAllComputedDataDelegate(int index, IReadOnlyList<SceneComputedData> data,
            IReadOnlyList<CountedRef<CameraFrameData>> frames, bool isLive);
    }
}
