/*
 * Keeps a single scene window's title bar and panel states in step with the frame being shown, the
 * test workflow and the project's data. On open it subscribes to the shown-frames, data-cleared
 * and extensometer-calibration events and sets the initial panel states. On close it removes the
 * same handlers. Test-state and workflow-state notifications switch reference data entry, the seek
 * panel and window resizing on or off, and record whether playback or video saving is running.
 * Outside playback, each UI heartbeat rebuilds the title from the frame, batch, resolution, saved
 * images or frame rate, and dropped or skipped counts. Subclasses supply the title prefix and
 * calibration loading and toggling.
 */
using System;
using System.IO;
using System.Linq;

using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.Workflow;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Windows
{
    public abstract class MainScenePresenter : SingleViewSceneProjectPresenter<IMainSceneView>
    {
        /// <summary>
        /// Set to true when the player or video saving starts and back to false when they stop;
        /// while it is true the heartbeat leaves the title alone.
        /// </summary>
        bool _playbackInProgress;


        /// <summary>
        /// Supplies the part of the title before the colon; cameraName is null when frame storage
        /// holds no camera info for this scene and camera.
        /// </summary>
        protected abstract string GetWindowHeaderPrefix(string cameraName);

        public abstract void LoadCalibration(string calibrationFilePath);

        public abstract void ToggleCalibration();


        protected MainScenePresenter(ApplicationUiServices appServices, IMainSceneView view)
            : base(appServices, view)
        {
        }


        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            // Each handler attached here is removed in OnWindowClose; without the removal the
            // event sources would keep this presenter alive and keep calling it after its window
            // has closed.
            ShownFramesManager.ShownFrames += ShownFramesManager_ShownFrames;
            ProjectStorage.DataCleared     += ProjectStorage_DataCleared;
            _sceneStorage.ExtensometerCalibrationChanged += SceneStorage_ExtensometerCalibrationChanged;


            // The camera panel is offered only when the scene has a camera, and seek only when the
            // project holds data.
            View.CameraPanelAvailable = SceneCameraOrNull != null;
            View.SeekPanelAvailable   = !ProjectStorage.IsEmpty;

            // Needs both a scene camera and its infra camera; the && short-circuits, so
            // InfraCamera is never read on a null camera.
            View.SetInfraCameraPanelEnabled(SceneCameraOrNull != null &&
                                            SceneCameraOrNull.InfraCamera != null);

            View.SetUiToCalibrationMode(ProjectStorage.IsCalibrationProject);

            // Sets the indicator once here, because the change event only reports later changes.
            UpdateExtensometerCalibrationStatusInUi();
        }


        protected override void OnWindowClose()
        {
            ProjectStorage.DataCleared -= ProjectStorage_DataCleared;
            _sceneStorage.ExtensometerCalibrationChanged -= SceneStorage_ExtensometerCalibrationChanged;


            ShownFramesManager.ShownFrames -= ShownFramesManager_ShownFrames;


            // The base close runs last, after this class has removed its own handlers.
            base.OnWindowClose();
        }


        /// <summary>
        /// Starting a live test or recomputation blocks reference data entry. Stopping either one
        /// re-enables entry unless the project has locked its reference data, and re-checks the
        /// seek panel against ProjectStorage.IsEmpty. Other states leave the view as it is.
        /// </summary>
        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            switch (e.TestState)
            {
                case DomainTestState.TestStarting:
                case DomainTestState.RecomputeStarting:
                    View.ReferenceDataEntryEnabled = false;
                    break;

                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    View.SeekPanelAvailable  = !ProjectStorage.IsEmpty;
                    View.ReferenceDataEntryEnabled = !ProjectStorage.ReferenceDataLocked;
                    break;
            }
        }

        /// <summary>
        /// Starting the player disables resizing, the dock window included, and stopping it
        /// restores resizing; starting or stopping video saving only pauses or resumes heartbeat
        /// title updates.
        /// </summary>
        protected override void OnApplicationStateChanging(UiTestManager.WorkflowState state)
        {
            base.OnApplicationStateChanging(state);

            switch (state)
            {
                case UiTestManager.WorkflowState.HighSpeedDownloadCompleted:
                    View.SeekPanelAvailable = !ProjectStorage.IsEmpty;
                    break;

                case UiTestManager.WorkflowState.SaveVideoStarting:
                    _playbackInProgress = true;

                    break;

                case UiTestManager.WorkflowState.SaveVideoStopped:
                    _playbackInProgress = false;

                    break;

                case UiTestManager.WorkflowState.PlayerStarting:
                    _playbackInProgress = true;

                    View.SetResizeEnabledIncludingDockWindow(false);

                    break;

                case UiTestManager.WorkflowState.PlayerStopped:
                    _playbackInProgress = false;

                    View.SetResizeEnabledIncludingDockWindow(true);

                    break;
            }
        }

        protected override void OnUiHeartBeat()
        {
            base.OnUiHeartBeat();

            // During playback or saving the title is refreshed only by seek events in
            // ShownFramesManager_ShownFrames.
            if (!_playbackInProgress)
            {
                UpdateWindowInfo(ShownFramesManager.FrameIndexOrNegative, ShownFramesManager.BatchIdOrNegative);
            }
        }


        public void UncheckRefDataModifiers()
        {
            // Clears the modifiers for every scene through the test manager, not only for this
            // window's scene.
            TestManager.UncheckRefDataModifiersForAllScenes();
        }


        /// <summary>
        /// Only seek events are handled. Entry is allowed only when no test or recomputation runs,
        /// the reference data is unlocked and the frame just shown is the reference frame. For
        /// example, with reference index 0, seeking to frame 3 disables entry. The title is rebuilt
        /// at once, even during playback.
        /// </summary>
        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
        {
            switch (e.EventType)
            {
                case ShownFramesEventType.SeekPerformed:
                    var isTestRunning = TestManager.LiveTestRunning ||
                                        TestManager.RecomputationRunning;

                    View.ReferenceDataEntryEnabled = !isTestRunning &&
                                                     !ProjectStorage.ReferenceDataLocked &&
                                                     e.FrameIndexOrNegative == ProjectStorage.ReferenceFrameIndexOrNegative;
                    
                    UpdateWindowInfo(e.FrameIndexOrNegative, e.BatchIdOrNegative);
                    break;
            }
        }

        void ProjectStorage_DataCleared(object sender, EventArgs e)
        {
            // After data is cleared, entry depends only on whether a test or recomputation runs;
            // the lock and reference-frame checks from the seek handler are not applied.
            var isTestRunning = TestManager.LiveTestRunning ||
                                TestManager.RecomputationRunning;

            View.ReferenceDataEntryEnabled = !isTestRunning;
        }


        private void SceneStorage_ExtensometerCalibrationChanged(object sender, EventArgs e)
        {
            UpdateExtensometerCalibrationStatusInUi();
        }

        private void UpdateExtensometerCalibrationStatusInUi()
        {
            var extensometerCalib = _sceneStorage.ExtensometerCalibration;

            // With no calibration the axis falls back to MeasurementCalibrationAxis.None, so the
            // view always receives a defined axis.
            View.UpdateExtensometerCalibrationStatus(extensometerCalib != null, 
                                                     extensometerCalib?.CalibratedAxis ?? MeasurementCalibrationAxis.None);
        }

        /// <summary>
        /// Composes the title as "prefix: frame info[, batch], resolution - images or fps[,
        /// dropped][, skipped]"; the batch, dropped and skipped parts carry their own leading ", "
        /// and are empty when they do not apply.
        /// </summary>
        private void UpdateWindowInfo(int frameIndex, int batchId)
        {
            var camStorageIndex = View.Id.CamStorageIndex;
            // Camera info may be null, and the title prefix then receives a null camera name.
            var cameraInfo = ProjectStorage.FrameStorage.GetCameraInfo(_sceneIndex, camStorageIndex);
            var cameraName = cameraInfo?.CameraName;

            var testRunning     = TestManager.LiveTestRunning;
            var isReference     = frameIndex == ProjectStorage.ReferenceFrameIndexOrNegative;
            var discardedIndex  = ProjectStorage.NumberOfDiscardedFrames;
            // With discarded frames only the first frame and the latest one are kept, so any frame
            // but the first is titled as the latest. Example: 5 discarded gives frame index 4 and
            // a total of 5 for the latest frame, and frame index 0 for the first.
            var actualFrameIdx  = discardedIndex == 0 || frameIndex == 0 ? frameIndex : discardedIndex - 1;
            // With no discarded frames the total is the frame storage count; otherwise the
            // discarded count stands in for the total.
            var totalFrameCount = discardedIndex == 0 ? ProjectStorage.FrameStorage.Count : discardedIndex;

            var totalBatchCount = ProjectStorage.FrameStorage.BatchCount;
            var shownFrameResolution = ShownFramesManager.GetShownFrameResolution(_sceneIndex, camStorageIndex);

            // "?.IsRunning != true" also holds when there is no scene camera. File names are shown
            // only when no camera is running, no live test runs and a real frame (index 0 or more)
            // is shown; in every other case the title shows the frame rate.
            var savedImagesAvailable = SceneCameraOrNull?.IsRunning != true && !testRunning && frameIndex >= 0;
            var savedImagesLocal = false;
            string[] savedImagesFileNames = { };

            if (savedImagesAvailable)
            {
                var cameraFrameIndices = ProjectStorage.FrameStorage.GetCameraFrameIndices(_sceneIndex);
                // The full paths for the frame are indexed by this scene's camera frame indices.
                // If the storage returns null, no file names are collected, and the image part
                // shows the not-saved text.
                var cameraFramePaths = ProjectStorage.FrameStorage.GetFullFramePaths(frameIndex);

                if (cameraFramePaths != null)
                {
                    var imagePaths = cameraFrameIndices.Select(id => cameraFramePaths[id]).ToArray();
                    // The images count as local only if every path lies under the project
                    // directory; the local label then replaces the file names.
                    savedImagesLocal = imagePaths.All(path => path.StartsWith(ProjectStorage.FilePaths.ProjectDirPath));
                    savedImagesFileNames = imagePaths.Select(Path.GetFileName).ToArray();
                }
            }

            var fps = _projectServices.FrameRateCounter.GetFps();
            // When frames were discarded, the dropped and skipped counts are shown as zero, so
            // their parts vanish from the title.
            var droppedFramesCount = discardedIndex == 0 ? ProjectStorage.FrameStorage.GetNumberOfDroppedFrames() : 0;
            var skippedFramesCount = discardedIndex == 0 ? _sceneStorage.GetNumberOfSkippedFrames() : 0;

            View.Text = string.Format("{0}: {1}{2}, {3} - {4}{5}",
                                      GetWindowHeaderPrefix(cameraName),
                                      GetFrameInfoHeader(testRunning, isReference, actualFrameIdx, totalFrameCount),
                                      GetBatchInfoHeader(testRunning, batchId, totalBatchCount),
                                      GetResolutionHeader(shownFrameResolution.Width, shownFrameResolution.Height),
                                      savedImagesAvailable ? GetImageFileHeader(savedImagesLocal, savedImagesFileNames) : GetFpsHeader(fps),
                                      GetDroppedAndSkippedHeader(droppedFramesCount, skippedFramesCount));
        }


        /// <summary>
        /// A negative index shows the live label without a number. A running test shows a 1-based
        /// number with no total. Otherwise the reference or deformed label is followed by the
        /// frame-of-total text; for example index 4 with total 5 shows frame 5 of 5.
        /// </summary>
        private static string GetFrameInfoHeader(bool isTestRunning, bool isReference, int currentFrameId, int totalFrameCount)
        {
            if (currentFrameId < 0)
                return string.Format("{0} {1}", PresenterStrings.liveUpperStr, PresenterStrings.frameStr);

            if (isTestRunning)
                return string.Format("{0} {1} {2}", PresenterStrings.liveUpperStr, PresenterStrings.frameStr, currentFrameId + 1);
            else
            {
                var headerStr1 = isReference ?
                    PresenterStrings.referenceUpperStr : PresenterStrings.deformedUpperStr;
                var headerStr2 = string.Format(PresenterStrings.frameOfTotalStr, currentFrameId + 1, totalFrameCount);

                return string.Format("{0} {1}", headerStr1, headerStr2);
            }
        }

        /// <summary>
        /// Empty for zero or one batch. Numbers are 1-based, so batch id 1 of 3 shows as 2 of 3, or
        /// just 2 during a live test.
        /// </summary>
        private static string GetBatchInfoHeader(bool isTestRunning, int currentBatchId, int totalBatchCount)
        {
            if (totalBatchCount <= 1)
                return string.Empty;

            if (isTestRunning)
                return string.Format(", {0} {1}", PresenterStrings.batchStr, currentBatchId + 1);
            else
                return ", " + string.Format(PresenterStrings.batchOfTotalStr, currentBatchId + 1, totalBatchCount);
        }

        private static string GetResolutionHeader(int frameWidth, int frameHeight)
        {
            return string.Format("{0}x{1}", frameWidth, frameHeight);
        }

        /// <summary>
        /// The local label takes priority over the names; a null or empty name list gives the
        /// not-saved text; otherwise the names are joined with ", ".
        /// </summary>
        private static string GetImageFileHeader(bool imagesLocal, string[] imageFileNames)
        {
            if (imagesLocal)
                return PresenterStrings.localImagesStr;
            else if (imageFileNames == null || imageFileNames.Length == 0)
                return PresenterStrings.notSaved;
            else
                return string.Join(", ", imageFileNames);
        }

        /// <summary>
        /// Two decimals, for example 24.5 shows as "24.50 fps"; zero or a negative rate shows the
        /// idle text.
        /// </summary>
        private static string GetFpsHeader(double fps)
        {
            if (fps > 0)
                return string.Format("{0} fps", fps.ToString("F2"));
            else
                return PresenterStrings.idleStr;
        }

        /// <summary>
        /// Each positive count adds ", count label"; when both are zero the result is empty and the
        /// title ends after the image or frame-rate part.
        /// </summary>
        private static string GetDroppedAndSkippedHeader(int droppedFramesCount, int skippedFramesCount)
        {
            var result = string.Empty;

            if (droppedFramesCount > 0)
                result += string.Format(", {0} {1}", droppedFramesCount, PresenterStrings.framesDropped);

            if (skippedFramesCount > 0)
                result += string.Format(", {0} {1}", skippedFramesCount, PresenterStrings.framesSkipped);

            return result;
        }
    }
}
