/*
 * Post-processes computed image data for each frame raised by its frames provider. The work runs
 * synchronously in the event handler under one lock. The first usable frame creates the per-scene
 * post-processors, and later frames are fed to them. Area triangles in the post-processed scene
 * data are then refreshed, and the results are written back to project storage at that frame
 * index. A frame is skipped when every scene has a camera lacking computed image data. Frames are
 * also ignored after RequestCancel, until RequestReset clears the flag.
 */
using System;
using System.Linq;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;

namespace EvraRen.Domain.Workflow.Processing
{
    internal class StorageDataPostProcessor : IDisposable
    {
        private readonly IAreaTriangulator _areaTriangulator = new AreaTriangulator();
        private readonly IFramesProvider _frameProvider;
        private readonly ProjectStorage _projectStorage;
        private readonly object _taskLock = new object();
        private bool _cancelRequested;
        private ISceneDataPostProcessor[] _postProcessors;

        public StorageDataPostProcessor(ProjectStorage projectStorage, IFramesProvider frameProvider)
        {
            if (projectStorage == null)
                throw new ArgumentNullException("projectStorage");
            if (frameProvider == null)
                throw new ArgumentNullException("frameProvider");

            _projectStorage = projectStorage;
            _frameProvider = frameProvider;
            _frameProvider.FramesAdded += FrameProvider_FramesAdded;
        }

        #region Control routines

        public void RequestReset()
        {
            // Sets the cancel flag and disposes the post-processors, so the next frame recreates
            // them. It then clears the flag so frames are processed again.
            if (_postProcessors != null)
            {
                RequestCancel();
                _postProcessors.Where(computer => computer != null)
                    .ForEach(computer => computer.Dispose());
                _postProcessors = null;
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
        }

        #endregion Control routines

        #region Event handlers

        private void FrameProvider_FramesAdded(object sender, FramesAddedEventArgs e)
        {
            // Skips the frame only if all scenes have a camera without computed data at this
            // index. With two scenes where only one lacks data, the frame still goes on, and that
            // scene's missing cameras pass null entries into Process.
            if (_projectStorage.SceneStorages.All(
                sceneStorage =>
                    sceneStorage.CameraStorages.Any(camStorage => camStorage.ComputedImageData[e.Index] == null)))
                return;

            lock (_taskLock)
            {
                // While cancelled, frames leave the post-processors and storage untouched.
                if (_cancelRequested)
                    return;

                if (_postProcessors == null)
                {
                    // The first frame only creates the post-processors. Process is not called for
                    // it in this pass.
                    _postProcessors = _projectStorage.CreateScenePostProcessors(e.Index);
                }
                else
                {
                    for (int sceneIndex = 0; sceneIndex < _postProcessors.Length; sceneIndex++)
                    {
                        ISceneDataPostProcessor computer = _postProcessors[sceneIndex];
                        if (computer == null)
                            continue;

                        // One entry per camera of the scene, in camera-storage order, taken at
                        // this frame index.
                        var camerasData = _projectStorage.SceneStorages[sceneIndex].CameraStorages.Select(item => item.ComputedImageData[e.Index]).ToArray();
                        var measuredData = _projectStorage.FrameStorage.GetMeasuredData(e.Index);
                        computer.Process(camerasData, measuredData, e.BatchFinished);
                    }
                }

                //Compute end-episode dependent data for all post-processors ad hoc
                for (int sceneIndex = 0; sceneIndex < _postProcessors.Length; sceneIndex++)
                {
                    ISceneDataPostProcessor processor = _postProcessors[sceneIndex];
                    if (processor == null)
                        continue;

                    // The reference data is taken from the scene's first camera storage, as in
                    // StorageDataComputer.
                    ReferenceTrackedData reference = _projectStorage.SceneStorages[sceneIndex].CameraStorages[0].ReferenceData;
                    _areaTriangulator.UpdateTrianglesInPostProcessedAreas(reference, processor.ComputedSceneData);

                }

                // Null post-processors stay null, so each position matches its scene index.
                var postProcessedData = _postProcessors
                    .Select(processor =>
                    {
                        if (processor == null)
                            return null;
                        return processor.ComputedSceneData;
                    })
                    .ToArray();

                // Written inside the lock, so results for a frame are stored before the next frame
                // is handled.
                _projectStorage.SetSceneComputedData(e.Index, postProcessedData);
            }
        }

        #endregion Event handlers

        #region Disposing

        public void Dispose()
        {
            // Unsubscribes before resetting, so no frame is handled while the post-processors are
            // disposed.
            _frameProvider.FramesAdded -= FrameProvider_FramesAdded;
            RequestReset();
        }

        #endregion Disposing
    }
}
