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

        public override CameraCalibrationBase LoadCameraCalibration(string calibrationFilePath, bool isStereo)
        {
            try
            {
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
            AbsoluteCloseProjectIfAny();
            RunWithProgress(() => ProjectManager.CreateNewProject(projectFilePath, presentationSettings,
                computationSettings, selectedCameras, isCalibrationProject));
        }

        public override void ImportFilesOrVideo(string projectFilePath, PresentationSettings presentationSettings,
            ComputationSettings computationSettings, SceneSetup selectedCameras, ITimestampProvider timestampSource,
            bool copyImageFiles, bool importSensorDataIfAvailable)
        {
            AbsoluteCloseProjectIfAny();
            try
            {
                RunWithProgress(() => ProjectManager.CreateImportedProject(projectFilePath, presentationSettings,
                    computationSettings, selectedCameras, timestampSource, copyImageFiles, importSensorDataIfAvailable));
            }
            catch (Exception ex)
            {
                _messageReporter.ReportError(PresenterStrings.ImportFilesOrVideo_UnableToImport, ex);
            }
        }

        public override void ExportProjectData(string exportedProjectPath, bool copyImages, string conversionExtension)
        {
            RunWithProgress(() => ProjectManager.CopyProjectInExamplesFormat(exportedProjectPath, copyImages,
                conversionExtension, CameraLibrary));
        }

        public override void CopyProject(ICopyProjectInfo projectInfo)
        {
            RunWithProgress(() => ProjectManager.CopyProject(projectInfo));
        }

        /// <summary>
        /// Shows the grid parameters of the calibration to the user; true when they were confirmed
        /// (and stored in the computation settings).
        /// </summary>
        public override bool AskForCalibrationGridParameters(WindowId windowId)
        {
            using (var view = _viewFactory.CreateStandaloneWindow<ICalibrationParametersView>(windowId))
            {
                EventHandler detectQr = (s, e) =>
                {
                    var shownFrames = ShownFramesManagerOrNull;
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
                    view.DetectQRButtonClicked -= detectQr;
                }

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
            foreach (var projectPath in FileManager.GetFilesInDirectoryByExtension(projectsDirectoryPath, ProjectFilePaths.ProjectFileExtension))
            {
                if (LoadExistingProject(projectPath, true))
                {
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
            try
            {
                RunWithProgress(() => ProjectManager.OpenProject(projectPath, CameraLibrary));
                return true;
            }
            catch (Exception ex)
            {
                // A project half opened by the failed load is closed again.
                try
                {
                    AbsoluteCloseProjectIfAny();
                }
                catch (Exception closeEx)
                {
                    _log.Error("Closing the project that failed to load failed.", closeEx);
                }
                ReportNonFatalProjectLoadError(projectPath, ex, ex.Message, reportSilent);
                return false;
            }
        }

        /// <summary>
        /// Runs a long domain operation on this thread, showing its progress.
        /// </summary>
        private void RunWithProgress(Action operation)
        {
            ProjectManager.LongOperationProgressed += UpdatePercentageProgress;
            try
            {
                operation();
            }
            finally
            {
                ProjectManager.LongOperationProgressed -= UpdatePercentageProgress;
                _messageReporter.HideProgressBar();
            }
        }
    }
}
