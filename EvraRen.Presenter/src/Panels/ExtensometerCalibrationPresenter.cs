/*
 * Collects per-batch displacement statistics for the selected scene of a calibration project and
 * shows them in the view, where the user pairs them with reference displacements to build an
 * extensometer calibration. Rows arrive three ways: test-state changes add the batch just
 * finished, per-frame data events during recomputation add a batch at its last frame, and full
 * refreshes rebuild every row on project open or a scene or axis change. Each scene's
 * CalibrationDisplacements list is grown in step across all scenes. Handlers attached in
 * OnProjectOpened are detached in OnProjectClosing. The selected scene's calibration can be
 * written to one chosen file or copied into sibling project directories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Panels
{
    public class ExtensometerCalibrationPresenter : MasterViewProjectLifetimeAwarePresenter<IExtensometerCalibrationView>
    {
        /// <summary>
        /// Index into SceneStorages that most members read. It is reset to 0 when a project opens
        /// and otherwise changes only through SetSelectedSceneIndex, which does no range check, so
        /// a bad value throws on the next lookup.
        /// </summary>
        private int _selectedSceneIndex;



        protected ExtensometerCalibrationPresenter(ApplicationUiServices appServices, IExtensometerCalibrationView view)
            : base(appServices, view)
        {
        }



        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            switch (e.TestState)
            {
                case DomainTestState.TestPaused:
                    if (ProjectStorageOrNull.IsCalibrationProject)
                    {
                        // The wait comes before BatchCount is read, and the row added is the last
                        // batch; with BatchCount 3 that is batch id 2.
                        TestManagerOrNull.WaitForLiveData();
                        AddCalibrationDataIfAny(ProjectStorageOrNull.FrameStorage.BatchCount - 1);
                    }

                    break;

                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    if (ProjectStorageOrNull.IsCalibrationProject)
                    {
                        List<double?> extensometerCalibrationDisplacements =
                            ProjectStorageOrNull.SceneStorages[_selectedSceneIndex].CalibrationDisplacements;

                        // Only do this after recomputation, after opening a project in calibration mode or an 
                        // exception is thrown somewhere else, this will also be null.
                        if (extensometerCalibrationDisplacements != null)
                        {
                            // The list holds one entry per batch already added, so Count is the id
                            // of the first missing batch; with Count 4 and BatchCount 5, batch 4
                            // is added. Only one batch is added per stop, even when more are
                            // missing.
                            if (extensometerCalibrationDisplacements.Count <
                                ProjectStorageOrNull.FrameStorage.BatchCount)
                            {
                                AddCalibrationDataIfAny(extensometerCalibrationDisplacements.Count);
                            }

                            // Saving is enabled whenever the list exists, whether or not a batch
                            // was just added.
                            _masterView.EnableCalibrationSaving();
                        }
                    }

                    break;
            }
        }

        protected override void OnProjectOpened()
        {
            // Each of these four subscriptions has a matching removal in OnProjectClosing; adding
            // one here needs its removal there too.
            ShownFramesManagerOrNull.ShownFrames += ShownFramesManager_ShownFrames;
            ProjectStorageOrNull.ComputedDataSet += ProjectStorage_DataSet;
            ProjectStorageOrNull.PostProcessedDataSet += ProjectStorage_DataSet;
            ProjectStorageOrNull.DataCleared += ProjectStorage_DataCleared;

            _masterView.EnableUi(true);
            // Reset before the refreshes below, because both index SceneStorages with it.
            _selectedSceneIndex = 0;
            _masterView.ReinitSceneComboBox(ProjectStorageOrNull.SceneStorages.Count);

            // The axis is refreshed first; the data refresh then reads the view's CalibrationAxis
            // to choose which displacement to average.
            RefreshAxisSelectionInUi();
            RefreshCalibrationDataInUi();
        }

        protected override void OnProjectClosing()
        {
            _masterView.EnableUi(false);

            ProjectStorageOrNull.ComputedDataSet -= ProjectStorage_DataSet;
            ProjectStorageOrNull.PostProcessedDataSet -= ProjectStorage_DataSet;
            ProjectStorageOrNull.DataCleared -= ProjectStorage_DataCleared;
            ShownFramesManagerOrNull.ShownFrames -= ShownFramesManager_ShownFrames;
        }



        /// <summary>
        /// Name only, without directory or extension, of the selected scene's calibration XML path.
        /// </summary>
        public string SuggestedCalibrationFileName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(
                    ProjectStorageOrNull.SceneStorages[_selectedSceneIndex].FilePaths.
                        GetExtensometerCalibrationXmlFilePath());
            }
        }



        public void SetSelectedSceneIndex(int value)
        {
            // Selecting the same scene again skips the two refreshes.
            if (_selectedSceneIndex == value)
            {
                return;
            }

            _selectedSceneIndex = value;

            RefreshAxisSelectionInUi();
            RefreshCalibrationDataInUi();
        }

        /// <summary>
        /// The index is cast directly to MeasurementCalibrationAxis, so it must follow that enum's
        /// order.
        /// </summary>
        public void SetSelectedAxisIndex(int value)
        {
            ISceneStorage scene = ProjectStorageOrNull.SceneStorages[_selectedSceneIndex];

            // Only update existing extensometer data. Otherwise refreshing the UI would
            // create one for sure, which we don't want while importing a calibration.
            if (scene.CalibrationDisplacements != null)
            {
                scene.UpdateExtensometerCalibration(_masterView.MeasuredDisplacements, (MeasurementCalibrationAxis)value);
            }

            RefreshCalibrationDataInUi();
        }

        /// <summary>
        /// Stores one reference value and rebuilds the calibration from the view's measured
        /// displacements and axis. The index must lie inside the list, and the list must exist or
        /// this throws.
        /// </summary>
        public void UpdateCalibrationDisplacement(int index, double? value)
        {
            ISceneStorage scene = ProjectStorageOrNull.SceneStorages[_selectedSceneIndex];
            scene.CalibrationDisplacements[index] = value;
            scene.UpdateExtensometerCalibration(_masterView.MeasuredDisplacements, _masterView.CalibrationAxis);
        }

        public void SeekIfPossible(int batchIndex)
        {
            // No seek while a live test or a recomputation is running; cameras are stopped only
            // when the seek goes ahead.
            if (TestManagerOrNull.LiveTestRunning || TestManagerOrNull.RecomputationRunning)
            {
                return;
            }

            TestManagerOrNull.StopAllCameras();

            IFrameStorage frameStorage = ProjectStorageOrNull.FrameStorage;

            // We haven't had a MeasuredData-specific method in our seek methods yet, so we find
            // the matching index here:
            int frameIndex = 0;
            // Linear scan for the first frame of the batch. If no frame carries that batch id,
            // frameIndex stays 0 and the seek goes to the first frame.
            for (int i = 0; i < frameStorage.Count; i++)
            {
                if (frameStorage.GetMeasuredData(i).BatchId == batchIndex)
                {
                    frameIndex = i;
                    break;
                }
            }

            ShownFramesManagerOrNull.SeekToFrame(frameIndex, false);
        }

        /// <summary>
        /// Writes the selected scene's current calibration; CheckCurrentCalibrationValidity is the
        /// member that warns when that calibration is null.
        /// </summary>
        public void SaveCalibrationToFile(string filePath)
        {
            ISceneStorage scene = ProjectStorageOrNull.SceneStorages[_selectedSceneIndex];
            MeasurementCalibration extensometerCalibration = scene.ExtensometerCalibration;

            try
            {
                ObjectSerializer<MeasurementCalibration>.Serialize(filePath, extensometerCalibration);
            }
            catch (Exception ex)
            {
                // On failure the error is reported and the success message is skipped.
                MessageReporter.ReportError(
                    string.Format(PresenterStrings.failedToSaveCalibrationError, filePath), ex);
                return;
            }

            // The scene index in the message is zero-based.
            MessageReporter.ReportInfoSilent(
                string.Format(PresenterStrings.extensometerCalibrationSavedTo, _selectedSceneIndex, filePath));
        }

        public bool CheckCurrentCalibrationValidity()
        {
            if (ProjectStorageOrNull.SceneStorages[_selectedSceneIndex].ExtensometerCalibration == null)
            {
                MessageReporter.ReportWarning(PresenterStrings.extensometerCalibrationInvalidWarning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns whether copying to other projects may go ahead. One subdirectory or none is
        /// treated as having no other projects.
        /// </summary>
        public bool CheckPermissionToSaveCalibrationToAllProjects()
        {
            string projectDirPath = ProjectStorageOrNull.FilePaths.ProjectDirPath;
            string[] projectDirPaths = Directory.EnumerateDirectories(projectDirPath).ToArray();
            if (projectDirPaths.Length <= 1)
            {
                MessageReporter.ReportWarning(PresenterStrings.noOtherProjectsWarning);
                return false;
            }

            foreach (ISceneStorage sceneStorage in ProjectStorageOrNull.SceneStorages)
            {
                string fileName =
                    Path.GetFileName(sceneStorage.FilePaths.GetExtensometerCalibrationXmlFilePath());
                foreach (string dirName in projectDirPaths)
                {
                    // EnumerateDirectories yields paths that already begin with projectDirPath;
                    // when that path is rooted, Path.Combine returns the entry unchanged.
                    string dirPath = Path.Combine(projectDirPath, dirName);
                    // Plain string equality, so a directory is skipped only when its path text
                    // matches exactly.
                    if (dirPath == ProjectStorageOrNull.FilePaths.ProjectDataDirPath)
                    {
                        continue;
                    }

                    // The question is asked at most once: the first existing calibration file
                    // found anywhere decides for all scenes and directories.
                    if (File.Exists(Path.Combine(dirPath, fileName)))
                    {
                        EnhancedDialogResult result = MessageReporter.AskYesNoQuestion(
                                PresenterStrings.overwriteCalibrationQuestion)
                            .Result;
                        return result == EnhancedDialogResult.Yes;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies into every sibling project directory except the current data directory. The
        /// selected scene's single calibration is written under each scene's own file name, so one
        /// file per scene per directory.
        /// </summary>
        public void SaveCalibrationToAllProjects()
        {
            MeasurementCalibration extCalibration = ProjectStorageOrNull.SceneStorages[_selectedSceneIndex].ExtensometerCalibration;
            string projectDirPath = ProjectStorageOrNull.FilePaths.ProjectDirPath;

            // A failed write does not stop the loops; each failure is reported on its own, and the
            // success message appears only if none failed.
            bool errorOccurred = false;
            foreach (ISceneStorage sceneStorage in ProjectStorageOrNull.SceneStorages)
            {
                string fileName =
                    Path.GetFileName(sceneStorage.FilePaths.GetExtensometerCalibrationXmlFilePath());

                foreach (string dirPath in Directory.EnumerateDirectories(projectDirPath))
                {
                    string dirName = Path.Combine(projectDirPath, dirPath);
                    if (dirName == ProjectStorageOrNull.FilePaths.ProjectDataDirPath)
                    {
                        continue;
                    }

                    string filePath = Path.Combine(dirName, fileName);

                    try
                    {
                        ObjectSerializer<MeasurementCalibration>.Serialize(filePath, extCalibration);
                    }
                    catch (Exception ex)
                    {
                        MessageReporter.ReportError(
                            string.Format(PresenterStrings.failedToSaveCalibrationError, filePath), ex);
                        errorOccurred = true;
                    }
                }
            }

            if (!errorOccurred)
            {
                MessageReporter.ReportInfoSilent(PresenterStrings.extensometerCalibrationSavedAll);
            }
        }


        
        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
        {
            switch (e.EventType)
            {
                // After a seek in a calibration project that has a displacement list, the view
                // selects the row for the shown frame's batch.
                case ShownFramesEventType.SeekPerformed:
                    if (!ProjectStorageOrNull.IsCalibrationProject ||
                        ProjectStorageOrNull.SceneStorages[_selectedSceneIndex].CalibrationDisplacements == null)
                    {
                        break;
                    }

                    _masterView.SelectCalibrationDataIfAble(
                        ProjectStorageOrNull.FrameStorage.GetMeasuredData(e.FrameIndexOrNegative).BatchId);
                    break;
            }
        }

        /// <summary>
        /// Handles both ComputedDataSet and PostProcessedDataSet.
        /// </summary>
        private void ProjectStorage_DataSet(object sender, FramesEventArgs e)
        {
            // Live is handled in OnTestStateChanged() and OnProjectOpened() because it only updates once
            // at the end of each batch, while here it updates on each and every frame.
            if (!ProjectStorageOrNull.IsCalibrationProject || !TestManagerOrNull.RecomputationRunning)
            {
                return;
            }

            IFrameStorage frameStorage = ProjectStorageOrNull.FrameStorage;
            MeasuredData curMeasuredData = frameStorage.GetMeasuredData(e.Index);

            if (TestManagerOrNull.RecomputationRunning)
            {
                // No next frame exists at the end of storage, which counts as the end of a batch.
                MeasuredData nextMeasuredData = e.Index + 1 < frameStorage.Count
                    ? ProjectStorageOrNull.FrameStorage.GetMeasuredData(e.Index + 1)
                    : null;

                // Only do this at the beginning or end of a batch. Otherwise this would not only result
                // in duplicate extensometer calibration data, but additionally the UI thread would much
                // be burdened with these calls on the entire test frequency during the entire replay.
                if (nextMeasuredData != null && curMeasuredData.BatchId == nextMeasuredData.BatchId)
                {
                    return;
                }
            }

            // Reached only for the last frame of a batch. With frame batch ids 0, 0, 1, the event
            // for frame 0 returns early, frame 1 adds batch 0 and frame 2 adds batch 1.
            AddCalibrationDataIfAny(curMeasuredData.BatchId);
        }

        private void ProjectStorage_DataCleared(object sender, EventArgs e)
        {
            // Only the view's rows are cleared; the scenes' displacement lists are left as they
            // are.
            _masterView.ClearCalibrationData();
        }

        private void RefreshAxisSelectionInUi()
        {
            if (!ProjectStorageOrNull.IsCalibrationProject)
            {
                return;
            }

            ISceneStorage scene = ProjectStorageOrNull.SceneStorages[_selectedSceneIndex];
            // Passes whether the scene is stereo and the axis to select: the calibration's own
            // axis, or X when no calibration exists yet.
            _masterView.ResetAxisComboBox(scene is StereoSceneStorage,
                scene.ExtensometerCalibration != null
                    ? (int)scene.ExtensometerCalibration.CalibratedAxis
                    : (int)MeasurementCalibrationAxis.X);
        }

        /// <summary>
        /// Rebuilds all rows from scratch; projects that are not calibration projects, and scenes
        /// with no displacement list, get an empty table.
        /// </summary>
        private void RefreshCalibrationDataInUi()
        {
            if (!ProjectStorageOrNull.IsCalibrationProject)
            {
                _masterView.ClearCalibrationData();
                return;
            }

            List<double?> calibrationDisplacements =
                ProjectStorageOrNull.SceneStorages[_selectedSceneIndex].CalibrationDisplacements;
            if (calibrationDisplacements != null)
            {
                var curMeasuredDisplacements = GetAllMeasuredDisplacementInfos(_selectedSceneIndex);
                _masterView.EnableCalibrationSaving();
                _masterView.SetCalibrationData(
                    curMeasuredDisplacements, calibrationDisplacements.ToArray());
            }
            else
            {
                _masterView.ClearCalibrationData();
            }
        }

        private void AddCalibrationDataIfAny(int batchId)
        {
            MeasuredDisplacementInfo info = GetMeasuredDisplacementInfo(_selectedSceneIndex, batchId);
            if (info != null)
            {
                // the list is assuemd to be the same size / therefore tied to the selected scenes 
                ProjectStorageOrNull.SceneStorages.ForEach(item => item.CalibrationDisplacements.Add(item.CalibrationDisplacements.Count() == 0 ? 0.0 : (double?)null));

                // Nothing is added when the batch has no computed data at all.
                _masterView.AddCalibrationData(info);
               
            }
        }

        /// <summary>
        /// Batches without computed data are skipped, so the array can be shorter than BatchCount
        /// and a row's position need not equal its batch id.
        /// </summary>
        private MeasuredDisplacementInfo[] GetAllMeasuredDisplacementInfos(int sceneIndex)
        {
            int batchCount = ProjectStorageOrNull.FrameStorage.BatchCount;

            List<MeasuredDisplacementInfo> infos = new List<MeasuredDisplacementInfo>();
            for (int batchIndex = 0; batchIndex < batchCount; batchIndex++)
            {
                MeasuredDisplacementInfo info = GetMeasuredDisplacementInfo(sceneIndex, batchIndex);
                if (info != null)
                {
                    infos.Add(info);
                }
            }

            return infos.ToArray();
        }

        /// <summary>
        /// Returns null when no frame of the batch has computed data, (null, null) when frames
        /// exist but give no value, (value, null) for one value, and otherwise the mean and the
        /// standard deviation. Every call scans all frames, so GetAllMeasuredDisplacementInfos
        /// costs batches times frames.
        /// </summary>
        private MeasuredDisplacementInfo GetMeasuredDisplacementInfo(int sceneIndex, int batchIndex)
        {
            IFrameStorage frameStorage = ProjectStorageOrNull.FrameStorage;
            ISceneStorage sceneStorage = ProjectStorageOrNull.SceneStorages[sceneIndex];

            List<double> measuredDisplacementsMm = new List<double>();
            bool foundComputedData = false;
            // X is the default; only Y and Z in the view's axis change it.
            GraphDataValueType valueType = GraphDataValueType.DisplacementInX;
            if (_masterView.CalibrationAxis == MeasurementCalibrationAxis.Y)
            {
                valueType = GraphDataValueType.DisplacementInY;
            }
            else if (_masterView.CalibrationAxis == MeasurementCalibrationAxis.Z)
            {
                valueType = GraphDataValueType.DisplacementInZ;
            }

            for (int frameIndex = 0; frameIndex < frameStorage.Count; frameIndex++)
            {
                if (frameStorage.GetMeasuredData(frameIndex).BatchId == batchIndex)
                {
                    // Marks the batch as computed if any one of its frames has computed data, even
                    // when that frame gives no displacement value.
                    foundComputedData |= sceneStorage.ComputedData[frameIndex] != null;
                    double? value1 = sceneStorage.GetGraphData(frameIndex)
                        .GetPrimitiveGraphDataUnits(string.Empty, valueType)
                        .SingleOrDefault()?
                        .DataValue;
                    if (value1 != null)
                    {
                        measuredDisplacementsMm.Add((double)value1);
                    }
                }
            }

            // Check if there are any more frames at this point:
            if (!foundComputedData)
            {
                return null;
            }

            // The measured data may also be filled with NaN values, in which case we treat this
            // just like there was no data, because the user really has no use for it:
            if (measuredDisplacementsMm.Count == 0)
            {
                return new MeasuredDisplacementInfo(null, null);
            }

            if (measuredDisplacementsMm.Count == 1)
            {
                return new MeasuredDisplacementInfo(measuredDisplacementsMm.Single(), null);
            }

            double averageDisplacementMm = measuredDisplacementsMm.Average();
            // Population deviation, dividing by the count: values 1.0 and 3.0 give mean 2.0,
            // squared deviations 1 and 1, average 1 and deviation 1.0.
            double standardDeviation = Math.Sqrt(measuredDisplacementsMm.Average(value =>
                Math.Pow(value - averageDisplacementMm, 2)));
            return new MeasuredDisplacementInfo(averageDisplacementMm, standardDeviation);
        }
    }

    /// <summary>
    /// Statistics for one batch as shown in one row; a null member means the value could not be
    /// computed.
    /// </summary>
    public class MeasuredDisplacementInfo
    {
        public MeasuredDisplacementInfo(double? averageDisplacmentMm, double? standardDeviation)
        {
            AverageDisplacementMm = averageDisplacmentMm;
            StandardDeviation = standardDeviation;
        }
        public double? AverageDisplacementMm { get; private set; }

        public double? StandardDeviation { get; private set; }
    }
}
