/*
 * Serves as the abstract base for the UI side of project handling, whose derived classes implement
 * creating, loading, importing, exporting, copying, aggregating and closing projects. It holds the
 * UI services of the open project, creating them when the domain reports a project opened and
 * disposing them when it reports closing. Opening creates the services, passes the notice to the
 * UI state manager and then raises ProjectOpened; closing raises ProjectClosing first, then
 * notifies the state manager and finally disposes and clears the services. Shared helpers report
 * load errors, ask to save and save through the message reporter. Disposing closes any open
 * project through the derived close method.
 */
using System;
using System.Reflection;
using log4net;
using EvraRen.Utilities;
using EvraRen.LicenseManager;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Workflow;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Repository.ProjectAggregation;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Services.UiStates;


namespace EvraRen.Presenter.Base.Services
{
    // Project is a one-instance singleton object, like the applcation itself
    public abstract class UiProjectManager : SingleDisposeThreadInstanceObject,
                                             IDomainProjectLifetimeEventListener,
                                             IUiProjectLifetimeEventProvider
    {
        private readonly ApplicationDomainServices _appDomainServices;
        protected readonly IMessageReporter _messageReporter;
        private readonly ProjectUiServices.Factory _projectServicesFactory;
        protected readonly UiStateManager _uiStateManager;
        protected readonly IViewFactory _viewFactory;

        /// <summary>
        /// The base class is set to single-thread access checking, and every dependency is
        /// required, so a null argument throws at once.
        /// </summary>
        protected UiProjectManager(IMessageReporter msgReporter, IViewFactory viewFactory,
            ApplicationDomainServices appDomainServices, UiStateManager uiStateManager, ProjectUiServices.Factory projectServicesFactory)
            : base(ThreadAccessCheckerMode.SingleThread)
        {
            if (msgReporter == null)
                throw new ArgumentNullException("msgReporter");
            if (viewFactory == null)
                throw new ArgumentNullException("viewFactory");
            if (appDomainServices == null)
                throw new ArgumentNullException("appDomainServices");
            if (uiStateManager == null)
                throw new ArgumentNullException("uiStateManager");
            if (projectServicesFactory == null)
                throw new ArgumentNullException("projectServicesFactory");

            _messageReporter = msgReporter;
            _viewFactory = viewFactory;
            _appDomainServices = appDomainServices;
            _uiStateManager = uiStateManager;
            _projectServicesFactory = projectServicesFactory;
        }



        // ----------------------------------------------------------------
        // Project external
        // ----------------------------------------------------------------

        #region External: called exclusively by the UI e.g. menu events

        // Unhandled camera initialization excepions are reported.
        // The function can determine the camera type before actual analysis.
        public abstract CameraCalibrationBase LoadCameraCalibration(string calibrationFilePath, bool isStereo);

        // Unhandled camera initialization exceptions are ignored i.e. no images produced.
        public abstract void CreateNewProject(string projectFilePath, PresentationSettings presentationSettings,
            ComputationSettings computationSettings, SceneSetup selectedCameras, bool isCalibrationProject);

        public abstract void ImportFilesOrVideo(string projectFilePath, PresentationSettings presentationSettings,
            ComputationSettings computationSettings, SceneSetup selectedCameras, ITimestampProvider timestampSource,
            bool copyImageFiles, bool importSensorDataIfAvailable);

        public abstract void ExportProjectData(string exportedProjectPath, bool copyImages, string conversionExtension);

        public abstract void CopyProject(ICopyProjectInfo projectInfo);

        public abstract bool AskForCalibrationGridParameters(WindowId windowId);

        public abstract void AggregateProjects(ProjectFlcDataAggregator projectAggregator, string projectsDirectoryPath);
        #endregion External


        #region Private / Protected

        // Current project abstract access methods
        protected CameraLibrary CameraLibrary
        {
            get { return _appDomainServices.CameraLibrary; }
        }
        protected DomainProjectManager ProjectManager
        {
            get { return _appDomainServices.ProjectManager; }
        }
        protected ProjectStorage ProjectStorageOrNull
        {
            // These accessors return null whenever no project is open, which is how callers tell
            // whether one is open.
            get { return ProjectUiServicesOrNull == null ? null : ProjectUiServicesOrNull.ProjectStorage; }
        }
        protected UiTestManager TestManagerOrNull
        {
            get { return ProjectUiServicesOrNull == null ? null : ProjectUiServicesOrNull.TestManager; }
        }

        protected ShownFramesManager ShownFramesManagerOrNull
        {
            get { return ProjectUiServicesOrNull == null ? null : ProjectUiServicesOrNull.ShownFramesManager; }
        }

        #endregion Private / Protected


        
        // ========================================================
        // Project lifetime events
        // ========================================================

        #region Project lifetime events

        public ProjectUiServices ProjectUiServicesOrNull { get; private set; }

        // Thread: UI thread
        void IDomainProjectLifetimeEventListener.OnProjectOpened(ProjectDomainServices projectDomainServices)
        {
            // Opening while a project is still open is rejected, so each open must be paired with
            // a close.
            if (ProjectUiServicesOrNull != null)
                throw new InvalidOperationException("Project must be closed first.");

            // Services are created before the state manager and ProjectOpened handlers run, so
            // both already see them through ProjectUiServicesOrNull.
            ProjectUiServicesOrNull = _projectServicesFactory.Create(projectDomainServices);
            ((IDomainProjectLifetimeEventListener)_uiStateManager).PropagateDomainProjectOpened(projectDomainServices);

            OnProjectOpened();
        }

        // Thread: UI thread
        void IDomainProjectLifetimeEventListener.OnProjectClosing(ProjectDomainServices projectDomainServices)
        {
            // Closing without an open project is rejected as well.
            if (ProjectUiServicesOrNull == null)
                throw new InvalidOperationException("Project must be opended first.");

            // Handlers get ProjectClosing while the services are still alive; disposal comes last.
            OnProjectClosing();
            ((IDomainProjectLifetimeEventListener)_uiStateManager).PropagateDomainProjectClosing(projectDomainServices);
            ProjectUiServicesOrNull.Dispose();
            // Cleared so the accessors report no project and the next open notification is
            // accepted.
            ProjectUiServicesOrNull = null;
        }

        #endregion Project lifetime events


        /// <summary>
        /// Both events carry the current project's UI services.
        /// </summary>
        public event EventHandler<ProjectLifetimeEventArgs> ProjectOpened;
        public event EventHandler<ProjectLifetimeEventArgs> ProjectClosing;



        // ================================================================
        // Project I/O helper methods
        // ================================================================

        private static readonly ILog _log =
               LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region Project I/O helper methods

        /// <summary>
        /// Always logs the error and leaves a silent info message; the warning dialog is shown only
        /// when reportSilent is false.
        /// </summary>
        public void ReportNonFatalProjectLoadError(string projectPath, Exception ex, string message, bool reportSilent)
        {
            _log.Error(message, ex);
            if (!reportSilent) _messageReporter.ReportWarning(string.Format(PresenterBaseStrings.failedToLoadProjectStr, projectPath) + Environment.NewLine + Environment.NewLine + message, false);
            _messageReporter.ReportInfoSilent(string.Format(PresenterBaseStrings.failedToLoadProjectStr, projectPath), true);
        }

        /// <summary>
        /// Asks only when a project is open, and saves only on a Yes answer.
        /// </summary>
        public void AskSaveProjectQuestion()
        {
            if (ProjectStorageOrNull != null)
                if (_messageReporter.AskYesNoQuestion(PresenterBaseStrings.saveProjectQuestion, false).Result == EnhancedDialogResult.Yes)
                    SaveCurrentTestIfOpen();
        }

        public void SaveCurrentTestIfOpen()
        {
            // Saving is skipped when the registration does not enable project saving, or when no
            // project is open.
            if (!RegistrationManager.Instance.SaveProjectFileEnabled)
                return;

            if (ProjectStorageOrNull == null)
                return;

            // The save runs inside RunBlockingWithReporting under the saving text; a failure is
            // reported as an error instead of propagating.
            _messageReporter.RunBlockingWithReporting(
                () =>
                    {
                        try
                        {
                            var projectPath = ProjectManager.SaveProjectIfAny();
                            _messageReporter.ReportInfoSilent(
                                string.Format(PresenterBaseStrings.projectSavedInfo, projectPath), true);
                        }
                        catch (Exception ex)
                        {
                            _messageReporter.ReportError(PresenterBaseStrings.failedToSaveProjectError, ex);
                        }
                    }, PresenterBaseStrings.projectSavingInfo);
        }

        /// <summary>
        /// Forwards progress percentages and, when the remaining time is positive, shows it in
        /// minutes and seconds, e.g. 125 seconds gives 2 and 5 by integer division and remainder.
        /// </summary>
        protected void UpdatePercentageProgress(object sender, IdentifiedProgressEventArgs e)
        {
            _messageReporter.ReportOperationProgress(e.PercentageCompleted);

            if (e.RemainingTimeSeconds > 0)
            {
                var remainingTimeInfo = PresenterBaseStrings.remainingTimeInfo + " ";
                remainingTimeInfo += string.Format(PresenterBaseStrings.minSecFormat, e.RemainingTimeSeconds / 60, e.RemainingTimeSeconds % 60);
                _messageReporter.ReportInfoSilent(remainingTimeInfo, false);
            }
        }

        public abstract void AbsoluteCloseProjectIfAny();

        public abstract bool LoadExistingProject(string projectPath, bool reportSilent);

        private void OnProjectOpened()
        {
            // ProjectLifetimeEventArgs throws on null services, so these two raisers are only
            // called while ProjectUiServicesOrNull is set, as both lifetime handlers ensure.
            ProjectOpened.SafeInvoke(this, new ProjectLifetimeEventArgs(ProjectUiServicesOrNull));
        }

        private void OnProjectClosing()
        {
            ProjectClosing.SafeInvoke(this, new ProjectLifetimeEventArgs(ProjectUiServicesOrNull));
        }

        protected override void DisposeManagedResources()
        {
            // Disposing with a project open closes it through the derived class's
            // AbsoluteCloseProjectIfAny.
            if (ProjectUiServicesOrNull != null)
                AbsoluteCloseProjectIfAny();
        }

        #endregion Project I/O helper methods
    }
}
