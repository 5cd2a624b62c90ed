namespace EvraRen.Presenter.Windows
{
    using EvraRen.Domain.Computation;
    using EvraRen.Utilities;
    using System;
    using System.IO;
    using System.Linq;
    using EvraRen.Domain.Cameras;
    using EvraRen.Domain.DataTypes.Geometry;
    using EvraRen.Domain.Exceptions;
    using EvraRen.Domain.Repository;
    using EvraRen.Domain.Repository.Scenes;
    using EvraRen.Domain.Workflow;
    using EvraRen.Presenter.Base;
    using EvraRen.Presenter.Properties;
    using EvraRen.Presenter.Windows.Views;
    using EvraRen.Domain.DataTypes;
    using EvraRen.Domain.DataTypes.Primitives;
    using EvraRen.Domain.DataTypes.Settings;
    using EvraRen.Domain.DataTypes.TrackedData;
    using EvraRen.Utilities.DomainExtensions;
    using EvraRen.Utilities.DomainTools;

    /// <summary>
    /// This presenter is usable for either full view at once or
    /// when when user is supposed to be able to step through the cameras.
    /// If data are not present tthe callback label should be set and this
    /// controll should disable itself.
    /// It does not dispose the current display image in the view!!
    /// </summary>
    public class CoordinateSystemPresenter : SingleViewSceneProjectPresenter<ICoordinateSystemView>
    {
        #region Private fields
        /// <summary>
        /// To detect the coordinate system on
        /// </summary>
        private DisposableIList<CountedRef<CoordinateSystem2D>> _coordinateSystems;

        /// <summary>
        /// Stores shared references to the frames shown in the window for manipulation
        /// </summary>
        private CountedRef<CameraFrameData>[] _detectionFrames;

        /// <summary>
        /// The settings shared across the applications
        /// </summary>
        private readonly SystemSettings _systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinateSystemPresenter"/> class.
        /// </summary>
        protected CoordinateSystemPresenter(ApplicationUiServices appServices, ICoordinateSystemView view) : base(appServices, view)
        {
        }
        #endregion

        #region implementing overriden methods

        /// <summary>
        /// This method is called before view is displayed (Shown). Use base.OnWindowOpen()
        /// to initialize things from the base class and more
        /// </summary>
        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            var monoStorage = _sceneStorage as IMonoStorage;

            if (monoStorage == null)
                throw new InvalidOperationException("Coordinate system window can only be assigned to a mono scene!");

            // The window works on its own counted copies of the scene's coordinate systems, so it
            // must dispose them on close, and edits reach the shared systems through these
            // references.
            _coordinateSystems = monoStorage.CoordinateSystems.Copy().AsDisposable();

            foreach (var item in _coordinateSystems.GetValues())
            {
                item.PropertyChanged += CoordinateSystem_PropertyChanged;
                item.SystemRescaled += CoordinateSystem_SystemRescaled;
            }

            _sceneStorage.ExtensometerCalibrationChanged += SceneStorage_ExtensometerCalibrationChanged;

            var camCount = _sceneStorage.CameraStorages.Count;

            for (int i = 0; i < camCount; i++)
            {
                // Coordinate systems are indexed by camera index, so there must be at least as
                // many of them as camera storages.
                var filePath = _sceneStorage.FilePaths.GetCoordinateDataCsvFilePath(_coordinateSystems[i].Value.CsvCoordinateFileId);

                // try to get some coordinates saved from file
                if (!File.Exists(filePath) || !LoadCoordinateDataFromFile(i, filePath, true))
                {
                    // if there are none saved, refresh from the coordinate system
                    LoadCoordinateDataFromCurrentCoordinateSystem(i);
                }
            }

            // The first camera is shown initially. A title index of -1 selects the single-camera
            // title.
            RefreshFramesForDetection(0);
            UpdateWindowTitle(camCount > 1 ? 0 : -1);

            // hide the option if all cameras don't have calibrations and just stitch them roughly
            View.SetPlaneOffsetDisabled(_coordinateSystems.Any(item => item.Value.CameraCalibration == null));
        }

        /// <summary>
        /// This method is called before view is hidden. It immediately executes before Close() would return!!!
        /// Use base.OnWindowClose() to close things from the base class and more
        /// </summary>
        protected override void OnWindowClose()
        {
            foreach (var item in _coordinateSystems.GetValues())
            {
                // Handlers are removed before disposal so that the shared systems no longer call
                // back into a closed window.
                item.PropertyChanged -= CoordinateSystem_PropertyChanged;
                item.SystemRescaled -= CoordinateSystem_SystemRescaled;
            }

            _coordinateSystems.Dispose();
            RemoveDetectionFramesIfAny();
            // The scene storage outlives the window, so this handler must be removed or the closed
            // window would still be called.
            _sceneStorage.ExtensometerCalibrationChanged -= SceneStorage_ExtensometerCalibrationChanged;

            base.OnWindowClose();
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            var state = e.TestState;

            // The editing UI is hidden when the test returns to initial or is interrupted.
            if (state == DomainTestState.TestStopped || state == DomainTestState.TestStopping)
                View.HideUi();
        }

        private void LoadCoordinateDataFromCurrentCoordinateSystem(int cameraIndex)
        {
            var coordinateSystem = _coordinateSystems[cameraIndex].Value;
            // The order 0, X, Y, XY must match the tags set below.
            var pointCoordPxArray = new[] { coordinateSystem.Point0Px, coordinateSystem.PointXPx, coordinateSystem.PointYPx, coordinateSystem.PointXYPx };
            var pointCoordMmArray = coordinateSystem.ConvertPxToMm(pointCoordPxArray);

            var keypoints = new CoordinateSystemKeypoints
            {
                PointCoordinatesPx = pointCoordPxArray,
                // the following value "additionally" drives the option if the new point coordinates are to
                // be validated by the operator (i.e. after the reference points are found and ready to be displayed)
                // or should be found first in which case we must pass null here:
                PointCoordinatesMm = coordinateSystem.OriginPositionMm.IsValid ?
                    pointCoordMmArray.Select(item => item - coordinateSystem.OriginPositionMm).ToArray() : pointCoordMmArray,
                PointTags = new[] { "0", "X", "Y", "XY" },
                OriginPosition = coordinateSystem.OriginPositionMm,
                AreReference = true
            };

            // Points built here are marked as reference, so a plane offset must be applied before
            // they can be saved or applied.
            View.SetKeypoints(cameraIndex, keypoints);
        }

        private void UpdateWindowTitle(int currentCameraIndex)
        {
            if (currentCameraIndex < 0)
            {
                View.Text = string.Format("{0}: {1} {2}", PresenterStrings.coordSystemTitle, PresenterStrings.monoCameraStr, _sceneIndex);
            }
            else
            {
                View.Text = string.Format("{0}: {1} {2}, {3} {4}", PresenterStrings.coordSystemTitle,
                    PresenterStrings.monoStitchingStr, _sceneIndex, PresenterStrings.cameraStr, currentCameraIndex);
            }
        }

        private void CoordinateSystem_PropertyChanged(object sender, PerspCoordSystemPropertyName name)
        {
            switch (name)
            {
                case PerspCoordSystemPropertyName.CameraCalibration:
                    // A calibration added or removed on any camera changes whether the plane
                    // offset option can be used.
                    View.SetPlaneOffsetDisabled(_coordinateSystems.Any(item => item.Value.CameraCalibration == null));
                    break;
                case PerspCoordSystemPropertyName.OffsetMm:
                    // After an offset change, the points shown are hidden in the view.
                    View.HideUi();
                    break;
            }
        }

        private void CoordinateSystem_SystemRescaled(object sender, EventArgs e)
        {
            // ind stays -1 when the sender is not one of this window's systems.
            int ind = -1;
            for (int i = 0; i < _coordinateSystems.Count; i++)
            {
                if (sender == _coordinateSystems[i].Value)
                {
                    ind = i;
                    break;
                }
            }

            LoadCoordinateDataFromCurrentCoordinateSystem(ind);
        }

        private void SceneStorage_ExtensometerCalibrationChanged(object sender, EventArgs e)
        {
            View.HideUi();
        }

        private void RemoveDetectionFramesIfAny()
        {
            if (_detectionFrames != null)
            {
                foreach (var item in _detectionFrames)
                    if (item != null)
                        item.Dispose();
            }
        }
        #endregion

        #region Implementation specific methods

        /// <summary>
        /// Ask user a yes/no question about clearing all, unless the dialog is disabled in the settings.
        /// Returns true if user decides to continue.
        /// </summary>
        public bool ShowClearAllDialogIfNecessary()
        {
            SystemSettings sys = SettingsLocator.Instance.GetSettings<SystemSettings>();

            // This returns false only when the operator answers no. With the dialog disabled in
            // the settings, it continues.
            if (!MessageReporter.ShowYesNoDialogIfNecessary(
                PresenterStrings.clearAllQuestion,
                sys.DebuggingParameters, x => x.DoNotShowClearAllDialog))
                return false;

            return true;
        }

        /// <summary>
        /// Displays the specified shown images into the multilayer widget and overlay image
        /// </summary>
        public void RefreshFramesForDetection(int currentCameraIndex)
        {
            using (var frames = ShownFramesManager.GetShownFrames(_sceneIndex))
            {
                RemoveDetectionFramesIfAny();
                // The copies are taken inside the using block because the shown-frame set is
                // disposed at its end. The previous copies are released first so that no reference
                // is kept twice.
                _detectionFrames = frames.CopyOrNull();

                View.DisplayImage(_detectionFrames[currentCameraIndex]);
            }
        }

        /// <summary>
        /// Change curent display to the image of the camera with the index requested
        /// </summary>
        /// <param name="cameraIndex"></param>
        public void SwitchDisplayedFrame(int cameraIndex)
        {
            View.DisplayImage(_detectionFrames[cameraIndex]);
            UpdateWindowTitle(cameraIndex);
        }

        /// <summary>
        /// Save the currently displayed frame to file
        /// </summary>
        /// <param name="cameraIndex"></param>
        public void SaveDisplayedFrameToFile(int cameraIndex)
        {
            // If the frame is missing, nothing is saved and nothing is reported.
            var frame = _detectionFrames[cameraIndex].GetValueOrNull();

            if (frame != null)
            {
                var id = UniqueIdService.Instance.ProjectIdProvider.GetId(ProjectUniqueIdType.CsvFrame);
                var filePath = _sceneStorage.FilePaths.GetCoordinateSystemFrameFilePath(id);
                try
                {
                    frame.SaveImageData(filePath);
                }
                catch (Exception ex)
                {
                    MessageReporter.ReportError(PresenterStrings.CoordinateSystemPresenter_SaveCoordinateSystemImageFailed, ex);
                }

                MessageReporter.ReportInfoSilent(PresenterStrings.coordSystemFrameSavedTo + " " + filePath);
            }
        }

        /// <summary>
        /// Load an image into the controll from path
        /// </summary>
        /// <param name="cameraIndex"></param>
        /// <param name="imageFilename"></param>
        public void LoadImageFromFile(int cameraIndex, string imageFilename)
        {
            try
            {
                using (var frame = new CountedRef<CameraFrameData>(CameraFrameData.Load(imageFilename, null, false)))
                {
                    // remove the previous data if any
                    if (_detectionFrames[cameraIndex] != null)
                        _detectionFrames[cameraIndex].Dispose();

                    // A further reference is stored here because the local reference is disposed
                    // when the using block ends. The array then holds the only reference this
                    // window owns.
                    _detectionFrames[cameraIndex] = frame.CopyOrNull();

                    View.DisplayImage(_detectionFrames[cameraIndex]);
                }
            }
            catch (Exception ex)
            {
                MessageReporter.ReportError(PresenterStrings.loadImageError, ex);
            }
        }

        /// <summary>
        /// Load current coordinates for the camera from a file
        /// </summary>
        /// <param name="cameraIndex">Which camera the file belongs to</param>
        /// <param name="dataFilename">Path to the file</param>
        /// <param name="ignoreErrors">If true don't report any errors (report only a silent info message)</param>
        /// <returns></returns>
        public bool LoadCoordinateDataFromFile(int cameraIndex, string dataFilename, bool ignoreErrors = false)
        {
            var loader = new CoordinatePointsLoader2D();
            try
            {
                // A failed load returns false, so opening the window falls back to the points of
                // the current coordinate system.
                loader.LoadCsvFile(dataFilename);
            }
            catch (Exception ex)
            {
                // When ignoreErrors is true, a failed load gives no error report.
                if (!ignoreErrors)
                    MessageReporter.ReportError(PresenterStrings.loadCoordinateDataError, ex);

                return false;
            }

            var keypoints = new CoordinateSystemKeypoints
            {
                PointCoordinatesPx = loader.PointCoordinatesPx,
                PointCoordinatesMm = loader.PointCoordinatesMm,
                PointTags = loader.PointTags,
                OriginPosition = loader.OriginPosition,
                AreReference = true
            };

            View.SetKeypoints(cameraIndex, keypoints);
            // Points loaded from file are marked as reference, so a plane offset must be applied
            // before they can be saved or applied.
            MessageReporter.ReportInfoSilent(PresenterStrings.coordSystemDataLoadedFrom + " " + dataFilename);
            return true;
        }

        /// <summary>
        /// Save selected mm coordinates into a file. Defince coordinate system (only relevant for saving) can also be saved.
        /// </summary>
        /// <param name="keypoints">The resulting keypoints with plane offset applied</param>
        public void SaveCoordinateDataToFile(int cameraIndex, CoordinateSystemKeypoints keypoints)
        {
            if (keypoints.AreReference)
                throw new InvalidOperationException("Only points with applied plane offset are saved into a file!");

            // Get the new id if not using any existing id yet
            var coordinateSystem = _coordinateSystems[cameraIndex].Value;
            // Each save draws a fresh id, so the file saved before stays on disk and only the id
            // stored in the coordinate system moves to the new file.
            var id = UniqueIdService.Instance.ProjectIdProvider.GetId(ProjectUniqueIdType.CsvCoordinateData);
            // The id is stored before the path is built, so the next window open loads this file
            // for the camera.
            coordinateSystem.CsvCoordinateFileId = id;
            var filePath = _sceneStorage.FilePaths.GetCoordinateDataCsvFilePath(coordinateSystem.CsvCoordinateFileId);

            // Save data to file
            SaveCoordinateDataToFile(keypoints, filePath);
        }

        /// <summary>
        /// Do the same as other SaveCoordinateDataToFile, accessing a specific filename
        /// </summary>
        public void SaveCoordinateDataToFile(CoordinateSystemKeypoints keypoints, string dataFilename)
        {
            // Saved files hold only points with the offset applied, which are the same points a
            // coordinate system accepts.
            if (keypoints.AreReference)
                throw new InvalidOperationException("Only points with applied plane offset are saved into a file!");

            try
            {
                var loader = new CoordinatePointsLoader2D
                {
                    PointCoordinatesPx = keypoints.PointCoordinatesPx,
                    PointCoordinatesMm = keypoints.PointCoordinatesMm,
                    PointTags = keypoints.PointTags,
                    OriginPosition = keypoints.OriginPosition
                };
                loader.SaveCsvFile(dataFilename);

                MessageReporter.ReportInfoSilent(PresenterStrings.coordSystemDataSavedTo + " " + dataFilename);
            }
            catch (Exception ex)
            {
                MessageReporter.ReportError(PresenterStrings.saveCoordinateDataError, ex);
            }
        }

        /// <summary>
        ///  Apply actual plane offset correction in pixels
        /// </summary>
        /// <param name="keypoints">The coordinates with zero plane offset</param>
        /// <param name="offsetMm">The offset to be applied</param>
        public void ApplyPlaneOffset(int cameraIndex, CoordinateSystemKeypoints keypoints, double offsetMm)
        {
            // No need to apply offset, this data were loaded from file and already applied
            if (!keypoints.AreReference)
                throw new InvalidOperationException("Reference px points are needed for the plane offset to be applied!");

            // no need to set zero offset or nothing changed
            if (Math.Abs(offsetMm) < double.Epsilon)
                return;

            var adjuster = new PerspectiveAdjuster
            {
                PointCoordinatesPx = keypoints.PointCoordinatesPx,
                PointCoordinatesMm = keypoints.PointCoordinatesMm
            };

            // The offset is computed from the camera calibration of this camera. The view disables
            // this option while any camera lacks a calibration.
            adjuster.OffsetPointsPx(_coordinateSystems[cameraIndex].Value.CameraCalibration, offsetMm);

            keypoints.PointCoordinatesPx = adjuster.PointCoordinatesPx;
            // Clearing the reference mark is what lets SaveCoordinateDataToFile and
            // ApplyCoordinateSystems accept these points. It also stops ApplyPlaneOffset from
            // applying an offset to them a second time.
            keypoints.AreReference = false;
        }

        /// <summary>
        /// Search for the calibration grid in the library frames
        /// </summary>
        public void DetectCalibrationGrid()
        {
            // The result array is sized by the frame array, one slot per camera.
            var keypoints = new CoordinateSystemKeypoints[_detectionFrames.Length];

            for (int cameraIndex = 0; cameraIndex < _detectionFrames.Length; cameraIndex++)
            {
                var frame = _detectionFrames[cameraIndex];
                var adjuster = new PerspectiveAdjuster();

                if (frame == null)
                {
                    View.SetGridImagesFound(false, cameraIndex);
                    MessageReporter.ReportInfoSilent(PresenterStrings.coordSystemFrameNotAvail);
                    // If any frame is missing, the whole detection stops and no camera gets new
                    // keypoints, including cameras already processed.
                    return;
                }

                if (adjuster.FromImage(frame))
                {
                    keypoints[cameraIndex] = new CoordinateSystemKeypoints
                    {
                        PointCoordinatesPx = adjuster.PointCoordinatesPx,
                        PointCoordinatesMm = adjuster.PointCoordinatesMm,
                        PointTags = new string[adjuster.PointCoordinatesPx.Length],
                        AreReference = true
                    };
                }
                else
                {
                    View.SetGridImagesFound(false, cameraIndex);
                    MessageReporter.ReportInfoSilent(PresenterStrings.calibrationGridDetectionFailureInfo);
                    // If detection fails on one camera, the method returns before any keypoints
                    // reach the view, so cameras either all update or none do.
                    return;
                }
            }

            // Keypoints are pushed to the view only after every camera succeeded. The array index
            // is the camera index.
            keypoints.ForEach((item, id) => View.SetKeypoints(id, item));
            View.SetGridImagesFound(true, -1);
            MessageReporter.ReportInfoSilent(PresenterStrings.calibrationGridDetectionSuccessInfo);
        }

        /// <summary>
        /// Query if specified remote keys are enabled and pressed
        /// </summary>
        public bool IsActivationKeyPressed(PresenterKeyCode code)
        {
            return _systemSettings.RemotePresenterParameters.IsActivationKeyPressed(code);
        }

        /// <summary>
        /// Apply all points on which the selected camera respects coordinates
        /// </summary>
        /// <returns>True if all requested values could be applied</returns>
        public bool ApplyCoordinateSystems(CoordinateSystemKeypoints[] allKeypoints)
        {
            // This is a precondition: every camera's points must have the plane offset applied, or
            // have been loaded from file, before they can define a coordinate system.
            if (allKeypoints.Any(item => item.AreReference))
                throw new InvalidOperationException("Only points with applied plane offset can make a coordinate system!");

            // Reference probes live only in the first camera's storage, which serves the whole
            // stitched scene.
            var referenceData = _sceneStorage.CameraStorages[0].ReferenceData;
            var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

            // if the number of selected points is smaller we must clear the existing ones
            // it is also a very unpleasant situation when they are mixed with ones created for different coordinate system
            // It is a multi step change so we must also update the calibration probe position with the current settings
            // applying them to a whole project will still undo the changes if undone
            if (_coordinateSystems.Count > 1 && !ProjectStorage.IsCalibrationProject && !referenceData.IsEmpty)
            {
                // If the operator declines, the method returns before any coordinate system
                // changes, so probes and mappings stay consistent with each other.
                if (MessageReporter.ShowYesNoDialogIfNecessary(PresenterStrings.clearExistingProbesQuestion,
                    systemSettings.DebuggingParameters, pars => pars.DoNotShowApplyCoordinateSystemDialog))
                {
                    referenceData.RemoveEverything();
                }
                else
                {
                    // Avoid calibration unless user is confident about it
                    return false;
                }
            }

            // Apply changes to all coordinate systems
            var success = true;
            for (int i = 0; i < allKeypoints.Length; i++)
            {
                var keypoints = allKeypoints[i];

                // If a camera has no mm coordinates, it keeps its previous mapping. A warning is
                // shown and the result becomes false, but the other cameras are still applied.
                if (keypoints.AreAnyMmCoordinatesDefined)
                {
                    if (!_coordinateSystems[i].Value.SetFromPointPairs(keypoints.PointCoordinatesPx,
                        keypoints.PointCoordinatesMm, keypoints.OriginPosition))
                    {
                        MessageReporter.ReportWarning(PresenterStrings.CoordinateSystemPresenter_FailedToSetCoordSysFromPoints);
                        success = false;
                    }
                }
                else
                {
                    MessageReporter.ReportWarning(PresenterStrings.coordSystemDefinitionFailedWarning);
                    success = false;
                }
            }

            // Save last changes if any and if the size is bigger we should move probes to the right places
            if (_coordinateSystems.Count > 1 && ProjectStorage.IsCalibrationProject)
            {
                // First() throws if a calibration project has no calibration probe. The probe is
                // re-set at its own position so that it is placed again under the new mappings.
                var probe = referenceData.GetCalibrationProbes().First();
                referenceData.ChangeProbe(PrimitiveType.CalibrationProbe, -1, probe.Position);
            }

            MessageReporter.ReportInfoSilent(
                success ? PresenterStrings.coordSystemDefinedInfo : PresenterStrings.coordSystemDefinitionFailedInfo);

            return success;
        }

        /// <summary>
        /// Reset to oneToOne coordinate systems.
        /// </summary>
        /// <returns>True if could be executed, False if user wants to revert this action</returns>
        public bool ResetCoordinateSystems()
        {
            var referenceData = _sceneStorage.CameraStorages[0].ReferenceData;

            // If the number of selected points is smaller we must clear the existing ones
            // it is also a very unpleasant situation when they are mixed with ones created for different coordinate system
            // It is a multi step change so we must also update the calibration probe position with the current settings
            // applying them to a whole project will still undo the changes if undone
            if (_coordinateSystems.Count > 1 && !ProjectStorage.IsCalibrationProject && !referenceData.IsEmpty)
            {
                // Unlike apply, this question is always asked. There is no setting to skip it.
                if (MessageReporter.AskYesNoQuestion(PresenterStrings.clearExistingProbesQuestion, false).Result == EnhancedDialogResult.Yes)
                {
                    referenceData.RemoveEverything();
                }
                else
                {
                    // Avoid calibration unless user is confident about it
                    return false;
                }
            }

            // Every camera is reset, not only the one shown.
            foreach (var item in _coordinateSystems.GetValues())
                item.ResetToDefaultOneToOneMapping();

            // Save last changes if any and if the size is bigger we should move probes to the right places
            if (_coordinateSystems.Count > 1 && ProjectStorage.IsCalibrationProject)
            {
                // The calibration probe is re-set at its own position so it follows the reset
                // mappings.
                var probe = referenceData.GetCalibrationProbes().First();
                referenceData.ChangeProbe(PrimitiveType.CalibrationProbe, -1, probe.Position);
            }

            return true;
        }
        #endregion
    }
}
