using System;
using System.IO;
using System.Reflection;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Repository.ProjectAggregation;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using log4net;

namespace EvraRen.Presenter.Services
{
    /// <summary>
    /// The program's project manager: opens, creates, imports, copies, exports and closes projects
    /// through the domain's <see cref="DomainProjectManager"/>, reporting failures to the user.
    /// </summary>
    public class EvraRenUiProjectManager : UiProjectManager
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds the program's project manager for <see cref="ApplicationUiServices"/>.
        /// </summary>
        public class Factory : IUiProjectManagerFactory
        {
            public UiProjectManager Create(IMessageReporter msgReporter, IViewFactory viewFactory,
                ApplicationDomainServices appDomainServices, UiStateManager uiStateManager,
                ProjectUiServices.Factory projectServicesFactory)
            {
                return new EvraRenUiProjectManager(msgReporter, viewFactory, appDomainServices, uiStateManager, projectServicesFactory);
            }
        }

        protected EvraRenUiProjectManager(IMessageReporter msgReporter, IViewFactory viewFactory,
            ApplicationDomainServices appDomainServices, UiStateManager uiStateManager,
            ProjectUiServices.Factory projectServicesFactory)
            : base(msgReporter, viewFactory, appDomainServices, uiStateManager, projectServicesFactory)
        {
        }

        /// <summary>
        /// Null when no calibration could be built from the file; the error has then been shown to
        /// the user, and success is only logged silently.
        /// </summary>
        public override CameraCalibrationBase LoadCameraCalibration(string calibrationFilePath, bool isStereo)
        {
            try
            {
                // The cast gives both branches of the conditional one type, so either calibration
                // kind fits the variable.
                CameraCalibrationBase calibration = isStereo
                    ? (CameraCalibrationBase)new StereoCameraCalibration(calibrationFilePath)
                    : new MonoCameraCalibration(calibrationFilePath);
                _messageReporter.ReportInfoSilent(PresenterStrings.cameraCalibrationLoaded);
                return calibration;
            }
            catch (Exception ex)
            {
                _messageReporter.ReportError(PresenterStrings.failedToLoadCameraCalibrationError, ex);
                return null;
            }
        }

        public override void CreateNewProject(string projectFilePath, PresentationSettings presentationSettings,
            ComputationSettings computationSettings, SceneSetup selectedCameras, bool isCalibrationProject)
        {
            // The open project is closed before creating, so it stays closed even when creation
            // fails.
            AbsoluteCloseProjectIfAny();
            RunReported(() => ProjectManager.CreateNewProject(projectFilePath, presentationSettings,
                    computationSettings, selectedCameras, isCalibrationProject),
                PresenterBaseStrings.newProjectCreatingInfo, PresenterBaseStrings.newProjectCreatedInfo,
                ex => _messageReporter.ReportError(PresenterBaseStrings.failedToCreateProjectError, ex));
        }

        public override void ImportFilesOrVideo(string projectFilePath, PresentationSettings presentationSettings,
            ComputationSettings computationSettings, SceneSetup selectedCameras, ITimestampProvider timestampSource,
            bool copyImageFiles, bool importSensorDataIfAvailable)
        {
            // As with a new project, the open project is closed first, whether or not the import
            // then succeeds.
            AbsoluteCloseProjectIfAny();
            RunReported(() => ProjectManager.CreateImportedProject(projectFilePath, presentationSettings,
                    computationSettings, selectedCameras, timestampSource, copyImageFiles, importSensorDataIfAvailable),
                PresenterBaseStrings.newProjectCreatingInfo, PresenterBaseStrings.newProjectCreatedInfo,
                ex => _messageReporter.ReportError(PresenterStrings.ImportFilesOrVideo_UnableToImport, ex));
        }

        public override void ExportProjectData(string exportedProjectPath, bool copyImages, string conversionExtension)
        {
            // No running message is passed, and the open project stays open, since its data is
            // copied out with the camera library.
            RunReported(() => ProjectManager.CopyProjectInExamplesFormat(exportedProjectPath, copyImages,
                    conversionExtension, CameraLibrary),
                null, PresenterBaseStrings.dataExportedInfo,
                ex => _messageReporter.ReportError(PresenterBaseStrings.failedToExportError, ex));
        }

        public override void CopyProject(ICopyProjectInfo projectInfo)
        {
            RunReported(() => ProjectManager.CopyProject(projectInfo),
                PresenterBaseStrings.projectCopyingInfo, PresenterBaseStrings.projectCopiedInfo,
                ex => _messageReporter.ReportError(PresenterBaseStrings.failedToCopyProjectError, ex));
        }

        /// <summary>
        /// Shows the grid parameters of the calibration to the user; true when they were confirmed
        /// (and stored in the computation settings).
        /// </summary>
        public override bool AskForCalibrationGridParameters(WindowId windowId)
        {
            using (var view = _viewFactory.CreateStandaloneWindow<ICalibrationParametersView>(windowId))
            {
                // Negative scene-group or camera indices in the window id fall back to the first
                // ones. On success the dialog is refilled from a new clone of the computation
                // settings' calibration parameters, dropping edits not yet confirmed.
                EventHandler detectQr = (s, e) =>
                {
                    var shownFrames = ShownFramesManagerOrNull;
                    // The frame is disposed after detection. It is null when no shown-frames
                    // manager exists.
                    using (var frame = shownFrames?.GetShownFrame(Math.Max(windowId.SceneGroupIndex, 0), Math.Max(windowId.CamStorageIndex, 0)))
                    {
                        bool detected = GridQRDetectionService.DetectQRCodeGridParameters(frame?.GetValueOrNull(), _messageReporter);
                        if (detected)
                        {
                            view.ModalData = (CalibrationParameters)SettingsLocator.Instance.GetSettings<ComputationSettings>().CalibrationParameters.Clone();
                        }
                        view.ReportQRDetectionResult(detected);
                    }
                };

                // The dialog edits a clone, so the settings change only through the assignment
                // after OK.
                view.ModalData = (CalibrationParameters)SettingsLocator.Instance.GetSettings<ComputationSettings>().CalibrationParameters.Clone();
                view.DetectQRButtonClicked += detectQr;
                try
                {
                    if (view.ShowModal() != EnhancedDialogResult.OK)
                    {
                        return false;
                    }
                }
                finally
                {
                    // Detached in finally, so a throwing ShowModal leaves no handler on the view.
                    view.DetectQRButtonClicked -= detectQr;
                }

                // Written and committed only after OK; Cancel leaves the settings as they were.
                SettingsLocator.Instance.GetSettings<ComputationSettings>().CalibrationParameters = view.ModalData;
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
                return true;
            }
        }

        /// <summary>
        /// Opens each project of the directory in turn and adds its data to the aggregator; the
        /// project open before is closed first.
        /// </summary>
        public override void AggregateProjects(ProjectFlcDataAggregator projectAggregator, string projectsDirectoryPath)
        {
            AbsoluteCloseProjectIfAny();
            // Each project is loaded silently, and one that fails to load is skipped. After the
            // loop, the last project loaded has been closed again.
            foreach (var projectPath in FileManager.GetFilesInDirectoryByExtension(projectsDirectoryPath, ProjectFilePaths.ProjectFileExtension))
            {
                if (LoadExistingProject(projectPath, true))
                {
                    // The storage is taken while its project is still open, before the close
                    // below.
                    projectAggregator.AddProjectStorage(ProjectStorageOrNull);
                    AbsoluteCloseProjectIfAny();
                }
            }
        }

        public override void AbsoluteCloseProjectIfAny()
        {
            ProjectManager.CloseProjectIfAny();
        }

        public override bool LoadExistingProject(string projectPath, bool reportSilent)
        {
            AbsoluteCloseProjectIfAny();
            // True when the project opened. On failure it goes to the non-fatal load error report,
            // silently if asked.
            return RunReported(() => ProjectManager.OpenProject(projectPath, CameraLibrary),
                PresenterBaseStrings.projectLoadingInfo, PresenterBaseStrings.projectLoadedInfo,
                ex => ReportNonFatalProjectLoadError(projectPath, ex, ex.Message, reportSilent));
        }

        /// <summary>
        /// Runs a long domain operation behind the reporter's wait window, showing its progress;
        /// a failure goes to <paramref name="failed"/>. True when the operation succeeded.
        /// </summary>
        private bool RunReported(Action operation, string runningInfo, string doneInfo, Action<Exception> failed)
        {
            // Set inside the lambda and read after the blocking call has returned.
            bool succeeded = false;
            _messageReporter.RunBlockingWithReporting(() =>
            {
                // Unsubscribed in finally, so a failed operation does not leave the handler
                // attached to stack up over later calls.
                ProjectManager.LongOperationProgressed += UpdatePercentageProgress;
                try
                {
                    operation();
                    succeeded = true;
                }
                catch (Exception ex)
                {
                    // Caught here so the failure never leaves the blocking run. It is logged, then
                    // handed to the caller's handler.
                    _log.Error(ex.Message, ex);
                    failed(ex);
                }
                finally
                {
                    ProjectManager.LongOperationProgressed -= UpdatePercentageProgress;
                    _messageReporter.HideProgressBar();
                }
                // The done message follows only a success, after the progress bar is hidden.
                if (succeeded)
                    _messageReporter.ReportInfoSilent(doneInfo, true);
            }, runningInfo);
            return succeeded;
        }
    }
}
