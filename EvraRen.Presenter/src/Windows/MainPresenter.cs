using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.Units;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Export;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Reporting;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Services;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Presenter.Wizards.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Windows
{
    /// <summary>
    /// The main presenter.
    /// </summary>
    public class MainPresenter : MasterViewProjectLifetimeAwarePresenter<IApplicationMainWindowView>
    {
        #region Instance variables

        #region Service fields

        /// <summary>
        /// Version check results arrive through VersionCheckFinished, which is subscribed only
        /// while the window is open, from OnWindowOpen to OnWindowClose.
        /// </summary>
        private readonly OnlineVersionChecker _ovc = OnlineVersionChecker.Instance;
        private readonly RegistrationManager _registrationManager = RegistrationManager.Instance;

        /// <summary>
        /// Resolved once in the constructor. The constructor reads its SyncParameters right away,
        /// so the device manager must already hold a DigitalSyncBox when this presenter is built.
        /// </summary>
        private readonly DigitalSyncBox _digitalSyncBox;

        private readonly SystemSettings _systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

        /// <summary>
        /// Queried on every UI heartbeat and before each live test start. UpdateApplicationTitle
        /// points it at the drive of the current project path, which is empty when no project is
        /// open.
        /// </summary>
        private readonly DiskSpaceInfoProvider _diskSpaceInfoExpensiveProvider;

        #endregion

        private readonly UiStateManager _uiStateManager;
        private readonly IViewFactory _viewFactory;

        // some optimization stuff to prevent excessive repaints
        private bool _commitSettingsInProgress;
        /// <summary>
        /// Set by PromptRestartNowOrLater during a commit. It is reported and cleared once in
        /// CommitChangesInSettings after the commit ends.
        /// </summary>
        private bool _promptRestart;

        // sentinel variables
        private int _lastUsbRelayCommunicationTimeout;
        private SupportedLanguage _lastLanguage;
        private object _lastEthernetCameraParams;
        private object _lastDirectShowCameraParams;
        private object _lastIdsCameraParams;
        private object _lastSyncBoxConnectionParams;
        private object _lastUsbRelayConnectionParams;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MainPresenter"/> class.
        /// </summary>
        /// <param name="appServices">The application services.</param>
        /// <param name="view">The view.</param>
        protected MainPresenter(ApplicationUiServices appServices, IApplicationMainWindowView view) : base(appServices, view)
        {
            _viewFactory = appServices.ViewFactory;
            _uiStateManager = appServices.UiStateManager;

            // store some initial settings
            _lastUsbRelayCommunicationTimeout = _systemSettings.UsbRelayParameters.CommunicationTimoutMs;
            _lastLanguage = _systemSettings.ApplicationParameters.Language;
            CameraParameters cp = _systemSettings.CameraParameters;
            // The clone is taken so the baseline stays a separate object from the live settings
            // instance; otherwise Equals in SystemSettings_PropertyChanged would always compare an
            // object with itself.
            _lastEthernetCameraParams = ((MemberwiseEqualityAndClonableObject) cp.EthernetCameraParameters).Clone();
            _lastDirectShowCameraParams = ((MemberwiseEqualityAndClonableObject) cp.DirectShowCameraParameters).Clone();
            _lastIdsCameraParams = ((MemberwiseEqualityAndClonableObject) cp.IDSCameraParameters).Clone();

            // store sync params
            _digitalSyncBox = appServices.DeviceManager.FindDeviceOfType<DigitalSyncBox>();
            // The sync box baseline comes from the device's own SyncParameters. The change handler
            // later compares it with _systemSettings.SyncBoxParameters, so the two must describe
            // the same connection.
            _lastSyncBoxConnectionParams = ((MemberwiseEqualityAndClonableObject) _digitalSyncBox.SyncParameters.ConnectionParameters).Clone();
            _lastUsbRelayConnectionParams = ((MemberwiseEqualityAndClonableObject) _systemSettings.UsbRelayParameters.ConnectionParameters).Clone();

            // app data provider
            _diskSpaceInfoExpensiveProvider = new DiskSpaceInfoProvider();
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Null when no project is open or the project has no camera set, which is an offline
        /// project. Callers must null-check it before subscribing or reading sync modes.
        /// </summary>
        private SyncedCameraSet SyncSet
        {
            // IsProjectOpen is checked first so ProjectStorageOrNull is never dereferenced while
            // it may be null.
            get { return IsProjectOpen && ProjectStorageOrNull.CameraSet != null ? ProjectStorageOrNull.CameraSet.SyncedCameras : null; }
        }

        #endregion

        #region Overridden methods

        #region From WindowCycleAwarePresenter

        /// <summary>
        /// Called on presenter initialization.
        /// </summary>
        protected override void OnWindowOpen()
        {
            // The base is initialized first so that _masterView and the application services are
            // ready before the handlers and view updates below use them.
            base.OnWindowOpen();

            _digitalSyncBox.ErrorOccured += DigitalSyncBox_ErrorOccured;
            _systemSettings.PropertyChanged += SystemSettings_PropertyChanged;
            _ovc.VersionCheckFinished += OVC_NewVersionFound;
            _uiStateManager.UiStateChanged += UiStateManager_UiStateChanged;
            // TestRig is dereferenced directly here, while GetTestRigProjectArgs tests it for
            // NullTestRig. Opening the window therefore requires a test rig instance to exist.
            _masterView.SetTestRigGroupAvailable(_appUiServices.TestRigManager.TestRig.GetIsConnected());

            _masterView.UpdateUIState();
            // false means an up-to-date result is not announced. The check itself reports its
            // result through OVC_NewVersionFound.
            PreformAppVersionCheck(false);
            UpdateApplicationTitle(true);
        }

        /// <summary>
        /// Performed on presenter cleanup.
        /// </summary>
        protected override void OnWindowClose()
        {
            // The modeless test rig communications window is owned by this master view, so it is
            // closed here before handlers are detached and the base cleanup runs.
            var testRigComView = (ITestRigCommunicationsView) _viewFactory.GetWindow<ITestRigCommunicationsView>(_masterView.Id);
            if (testRigComView != null)
            {
                testRigComView.Close();
            }

            // These unsubscriptions mirror OnWindowOpen exactly. The sync box, settings, version
            // checker and UI state manager are shared or long-lived objects, so a missed
            // unsubscription would keep this presenter referenced and its handlers firing after
            // close.
            _digitalSyncBox.ErrorOccured -= DigitalSyncBox_ErrorOccured;
            _systemSettings.PropertyChanged -= SystemSettings_PropertyChanged;
            _ovc.VersionCheckFinished -= OVC_NewVersionFound;
            _uiStateManager.UiStateChanged -= UiStateManager_UiStateChanged;

            // The base cleanup runs last, so the view and services are still available to the code
            // above.
            base.OnWindowClose();
        }

        #endregion

        #region From ProjectAwarePresenter

        /// <summary>
        /// Called when test state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TestStateEventArgs"/> instance containing the event data.</param>
        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            // The base handling runs before the save and clear decisions below, so base-class
            // state reflects the new test state first.
            base.OnTestStateChanged(sender, e);

            switch (e.TestState)
            {
                // states where we want to save the project
                case DomainTestState.TestPaused:
                case DomainTestState.TestStopping:
                    // Calibration projects show their calibration panel again whenever a test
                    // ends. The save below still happens either way.
                    if (ProjectStorageOrNull.IsCalibrationProject)
                    {
                        _masterView.ShowExtensometerCalibrationPanel();
                    }
                    ProjectManager.SaveCurrentTestIfOpen();
                    break;

                case DomainTestState.TestStopped:
                    MessageReporter.HideProgressBar();
                    // The computation settings are read again on each call because the run mode
                    // and DataComputed can change between tests.
                    var compSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
                    // In circular-buffer run mode the buffered frame saving and the empty-result cleanup
                    // are skipped, and only the stopped info is reported.
                    if (compSettings.LiveTestParameters.RunMode != LiveTestRunMode.IndefinitelyCircularBuffer)
                    {
                        TestManagerOrNull.SaveBufferedFramesIfAny();

                        // The DataComputed flag is the same for every item. When it is false, the
                        // array is empty and the data is kept as it is.
                        var validStorages = ProjectStorageOrNull.SceneStorages.Where(item => compSettings.LiveTestParameters.DataComputed && !item.ReferenceEmpty).ToArray();

                        // check if there is any computed data
                        bool noDataComputed = validStorages.Any() && validStorages.All(item => !item.ComputationSucceeded);
                        if (noDataComputed)
                        {
                            // remove all data
                            ProjectStorageOrNull.ClearAllData(false, false);
                            ProjectManager.SaveCurrentTestIfOpen();
                            // Silent reports only write the short warning to the status line.
                            // Otherwise a full warning with a hint is shown.
                            if (!e.SilentReport)
                            {
                                MessageReporter.ReportWarning($"{PresenterBaseStrings.noValidDataComputedWarning} {PresenterBaseStrings.noValidDataComputedHint}", false);
                            }
                            else
                            {
                                MessageReporter.ReportInfoSilent(PresenterBaseStrings.noValidDataComputedWarning, false);
                            }
                        }
                        else
                        {
                            // save existing
                            ProjectManager.SaveCurrentTestIfOpen();
                        }
                    }

                    MessageReporter.ReportInfoSilent(PresenterBaseStrings.stoppedTestInfo, true);
                    break;

                // save all after recomputation
                case DomainTestState.RecomputeStopped:

                    MessageReporter.HideProgressBar();

                    // check if we have any computed data
                    bool computationSucceeded = ProjectStorageOrNull.SceneStorages.Any(item => item.ComputationSucceeded);
                    if (computationSucceeded)
                    {
                        // all succeeded, save
                        ProjectManager.SaveCurrentTestIfOpen();
                    }
                    else
                    {
                        // When no scene succeeded, all data is cleared. Nothing is saved on this
                        // path, so the file on disk keeps its previous content.
                        ProjectStorageOrNull.ClearAllData(false, false);
                        if (!e.SilentReport)
                        {
                            MessageReporter.ReportWarning($"{PresenterBaseStrings.recomputationFailedWarning} {PresenterBaseStrings.recomputationFailedHint}", false);
                        }
                        else
                        {
                            MessageReporter.ReportInfoSilent(PresenterBaseStrings.recomputationFailedWarning, false);
                        }
                    }
                    // Sync controls are refreshed because recomputation may have changed sync
                    // state that the camera sync panel depends on.
                    UpdateSynchronizationControls(false);
                    MessageReporter.ReportInfoSilent(PresenterBaseStrings.recomputationStoppedInfo, true);
                    break;
            }
        }

        /// <summary>
        /// Called when project has been opened.
        /// </summary>
        protected override void OnProjectOpened()
        {
            // subscribe to expensive computation events
            if (SyncSet != null)
            {
                SyncSet.SyncStateChanged += SyncedCameraSet_SyncStateChanged;
            }
            // These events are raised asynchronously by project-owned objects. They are subscribed
            // for the project's lifetime only and detached in OnProjectClosing.
            ProjectStorageOrNull.FrameStorage.FramesSavingFailedAsync += FrameStorage_FramesSavingFailedAsync;
            TestManagerOrNull.LongOperationProgressed += TestManager_ProgressChanged;
            TestManagerOrNull.ComputationFailedAsync += TestManager_ComputationFailedAsync;

            // update title
            UpdateApplicationTitle(false);

            // sync controls
            UpdateSynchronizationControls(false);

            // project-type-dependant changes
            _masterView.SetFilteringGroupsEnabled(!ProjectStorageOrNull.IsCalibrationProject && ProjectStorageOrNull.SceneStorages.Count > 0);
            _masterView.SetExtensometerCalibrationGroupEnabled(ProjectStorageOrNull.IsCalibrationProject);

            // set some basic things
            _masterView.RestoreCollapsedMinorGroups();
            // The second argument enables the notes-related controls only when a notes RTF file
            // already exists for the project.
            _masterView.SetProjectGroupsAvailable(true, File.Exists(ProjectStorageOrNull.FilePaths.NotesRtfFilePath));
            _masterView.SetUiToCalibrationMode(ProjectStorageOrNull.IsCalibrationProject);

            SceneWindows.Open(_viewFactory, ProjectStorageOrNull);
            // The scene windows open on the reference frame (nothing else shows a frame before
            // the user seeks).
            ShownFramesManagerOrNull.SeekToReference();
        }

        /// <summary>
        /// Called when closing the project.
        /// </summary>
        protected override void OnProjectClosing()
        {
            SceneWindows.Close(_viewFactory, ProjectStorageOrNull);

            // unsubscribe to expensive computation events
            if (SyncSet != null)
            {
                // The unsubscription must mirror OnProjectOpened. It relies on SyncSet still
                // returning the same set while the project is closing.
                SyncSet.SyncStateChanged -= SyncedCameraSet_SyncStateChanged;
            }
            ProjectStorageOrNull.FrameStorage.FramesSavingFailedAsync -= FrameStorage_FramesSavingFailedAsync;
            TestManagerOrNull.LongOperationProgressed -= TestManager_ProgressChanged;
            TestManagerOrNull.ComputationFailedAsync -= TestManager_ComputationFailedAsync;

            // update title
            UpdateApplicationTitle(true);

            // sync controls
            UpdateSynchronizationControls(true);
            _masterView.SetFilteringGroupsEnabled(false);
            _masterView.SetExtensometerCalibrationGroupEnabled(false);

            // set some basic things
            _masterView.CollapseAllMinorGroups();
            _masterView.SetProjectGroupsAvailable(false, false);
        }

        // Updates the title of the application to show project name
        private void UpdateApplicationTitle(bool isClosing)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            LicenseInfo license = _registrationManager.CurrentLicense;
            ILicenseMapper mapper = _registrationManager.CurrentMapper;

            // The path is left empty while closing so the title shows "[]" instead of the path of
            // the project being closed.
            string projectPath = IsProjectOpen && !isClosing ? ProjectStorageOrNull.FilePaths.ProjectFilePath : string.Empty;
            var title = $"{mapper.ProductName} {"x64"} {version.Major}.{version.Minor} - [{projectPath}]";

            // add customer info
            if (license.CustomerInfo != null)
            {
                title += $" - {license.CustomerInfo.CompanyName}";
            }

            _masterView.Text = title;

            // Free space is measured on the drive of the current project path. The drive is chosen
            // again every time the title changes.
            _diskSpaceInfoExpensiveProvider.SetDrive(projectPath);
        }

        /// <summary>
        /// Called when UI threads gets a chance to do lightweight stuff every couple of ms.
        /// </summary>
        protected override void OnUiHeartBeat()
        {
            base.OnUiHeartBeat();

            // get space info
            DiskSpaceInfo info = QueryDiskSpaceInfo();
            _masterView.SetDiskSpaceInfo(info);

            // Without a test manager there is no live test to guard, so only the disk space
            // display is updated.
            if (TestManagerOrNull == null) { return; }
            if (TestManagerOrNull.LiveTestRunning && info.Status == DiskSpaceInfoStatus.Failed)
            {
                // A live test running while disk space is at Failed status is stopped, including
                // the test rig (first argument), so that recording does not run the disk full.
                TestManagerOrNull.StopLiveTest(true, true);
                MessageReporter.ReportWarning(PresenterStrings.testStoppedBecauseDiskSpaceIsRunningOut, true);
            }
        }

        #endregion

        #endregion

        #region Public methods

        #region From MainPresenter.GetData

        /// <summary>
        /// Gets the current UI state.
        /// </summary>
        public IUiState UiState => _uiStateManager.CurrentState;

        /// <summary>
        /// Gets the system settings.
        /// </summary>
        public SystemSettings SystemSettings => SettingsLocator.Instance.GetSettings<SystemSettings>();

        /// <summary>
        /// Gets the presentation settings.
        /// </summary>
        public PresentationSettings PresentationSettings => IsProjectOpen ? SettingsLocator.Instance.GetSettings<PresentationSettings>() : null;

        /// <summary>
        /// Gets the computation settings.
        /// </summary>
        public ComputationSettings ComputationSettings => IsProjectOpen && !ProjectStorageOrNull.ReferenceDataLocked ? SettingsLocator.Instance.GetSettings<ComputationSettings>() : null;

        /// <summary>
        /// Gets a value indicating whether the time slice mark is currently set.
        /// </summary>
        public bool TimeSliceMarkSet => IsProjectOpen && ProjectStorageOrNull.TimeSliceMark.HasValue;

        /// <summary>
        /// Gets a value indicating if the current project is offline.
        /// </summary>
        public bool IsProjectOffline => IsProjectOpen && ProjectStorageOrNull.CameraSet == null;

        /// <summary>
        /// Gets the currently active file paths.  Returns null when project closed.
        /// </summary>
        public ProjectFilePaths FilePaths => IsProjectOpen ? ProjectStorageOrNull.FilePaths : null;

        /// <summary>
        /// Gets the paths of the reference frames.
        /// </summary>
        public string[] ReferenceFrameFilePaths
        {
            get
            {
                if (!IsProjectOpen || ProjectStorageOrNull.IsEmpty) { return null; }

                var paths = ProjectStorageOrNull.FrameStorage.GetFullFramePaths(ProjectStorageOrNull.ReferenceFrameIndexOrNegative);
                // The frame storage may return null for the reference frame; this result is then
                // passed on as null.
                return paths?.ToArray();
            }
        }

        /// <summary>
        /// Gets the number of recorded frames (per stream).
        /// </summary>
        public int FrameCount => IsProjectOpen ? ProjectStorageOrNull.FrameStorage.Count : 0;

        /// <summary>
        /// Used to get data file paths.
        /// </summary>
        public AppFilePaths AppFilePaths => new AppFilePaths(RegistrationManager.Instance.CurrentMapper);

        #endregion

        /// <summary>
        /// Combines free megabytes with the estimated data rate of a running test, which is null
        /// when there is no test manager. DiskSpaceInfo.Create uses both time thresholds to set the
        /// status, so a large free amount can still warn at a high data rate.
        /// </summary>
        public DiskSpaceInfo QueryDiskSpaceInfo()
        {
            ApplicationParameters appParams = _systemSettings.ApplicationParameters;
            int? freeDiskSpace = _diskSpaceInfoExpensiveProvider.QueryFreeDiskSpaceMB();
            double? totalMegabytesPerSecond = TestManagerOrNull?.GetTotalEstimatedDataFlowRateMBperS();
            return DiskSpaceInfo.Create(freeDiskSpace, totalMegabytesPerSecond, appParams.FreeDiskSpaceTimeThresholdForFail, appParams.FreeDiskSpaceTimeThresholdForWarning);
        }

        /// <summary>
        /// Saves the opened test, if any.
        /// </summary>
        public void SaveCurrentTestIfOpen()
        {
            ProjectManager.SaveCurrentTestIfOpen();
        }

        /// <summary>
        /// Asks user for a place to save current project as a different project.
        /// </summary>
        public void SaveCurrentTestAs()
        {
            using (ICopyProjectDialogView view = _viewFactory.CreateWindow<ICopyProjectDialogView>(_masterView.Id))
            {
                // Images are always copied when saving as a new project, so the copy does not
                // depend on the original project's image files.
                view.ForceCopyImages = true;
                if (view.ShowModal() == EnhancedDialogResult.OK)
                {
                    ProjectManager.CopyProject(view.ModalData);
                }
            }
        }

        /// <summary>
        /// Starts the live test.
        /// </summary>
        public bool StartLiveTest(bool startTestRig)
        {
            // The order matters: the high-speed preview prompt comes first, then the disk space
            // check, then the clear-storage prompt. Any refusal stops the start before the test
            // manager is called.
            if (!StartInHighSpeedPreviewModeIfHSCameraConnected()) { return false; }
            if (!CheckAvailableDiscSpace()) { return false; }
            if (!CanBeStorageCleared()) { return false; }
            // false is passed for the second argument, unlike StopLiveTest(..., true) in
            // OnUiHeartBeat.
            return TestManagerOrNull.StartLiveTest(startTestRig, false);
        }

        /// <summary>
        /// Stops the live test.
        /// </summary>
        public void StopLiveTest(bool stopTestRig)
        {
            TestManagerOrNull.StopLiveTest(stopTestRig, false);
        }

        /// <summary>
        /// Closes the project if open.
        /// </summary>
        public void CloseProjectIfAny()
        {
            // The project is saved before it is closed, so a close never drops unsaved test data.
            ProjectManager.SaveCurrentTestIfOpen();
            ProjectManager.AbsoluteCloseProjectIfAny();
        }

        /// <summary>
        /// Creates new project.
        /// </summary>
        /// <exception cref="OperationCanceledException">Thrown if user cancels settings selection dialogs.</exception>
        public void CreateNewProject(string projectFilePath, PresentationSettings presentationSettings, ComputationSettings computationSettings, SceneSetup selectedCameras, bool isCalibrationProject)
        {
            ProjectManager.CreateNewProject(projectFilePath, presentationSettings, computationSettings, selectedCameras, isCalibrationProject);
        }

        /// <summary>
        /// Loads existing project.
        /// </summary>
        /// <exception cref="OperationCanceledException">Thrown if user cancels settings selection dialogs.</exception>
        public void LoadExistingProject(string projectPath, bool askSaveQuestion = true, bool validateFileExistence = false)
        {
            // A path the user named (menu, dropped file) must exist; the load is refused as a
            // failed load before anything is asked or closed.
            if (validateFileExistence && !File.Exists(projectPath))
            {
                var notFound = new FileNotFoundException(null, projectPath);
                ProjectManager.ReportNonFatalProjectLoadError(projectPath, notFound, notFound.Message, false);
                return;
            }
            // Callers that already asked about saving pass false to avoid a second prompt.
            if (askSaveQuestion)
            {
                ProjectManager.AskSaveProjectQuestion();
            }
            ProjectManager.LoadExistingProject(projectPath, false);
        }

        /// <summary>
        /// Performs import of files or video.
        /// </summary>
        public void ImportFilesOrVideo(string projectFilePath, PresentationSettings presentationSettings, ComputationSettings computationSettings, SceneSetup selectedCameras, ITimestampProvider timestampSource, bool copyImageFiles, bool importSensorDataIfAvailable)
        {
            ProjectManager.ImportFilesOrVideo(projectFilePath, presentationSettings, computationSettings, selectedCameras, timestampSource, copyImageFiles, importSensorDataIfAvailable);
        }

        /// <summary>
        /// Opens project and imports all probes from it.
        /// </summary>
        public void ImportProbes(string projectFilePath)
        {
            SystemSettings sysSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

            // clear existing data first?
            if (ProjectStorageOrNull.ReferenceDataLocked)
            {
                // Gauge data will be removed. Are you sure?
                bool clear = MessageReporter.ShowYesNoDialogIfNecessary(PresenterBaseStrings.clearComputedDataQuestion, sysSettings.DebuggingParameters, x => x.DoNotShowClearComputedDataDialog);
                if (!clear) { return; }
            }
            else
            {
                // Only the first camera storage of each scene is checked for existing reference
                // data.
                bool existingProbes = ProjectStorageOrNull.SceneStorages.Any(storage => !storage.CameraStorages[0].ReferenceData.IsEmpty);
                if (existingProbes)
                {
                    // Existing probes will be removed. Are you sure?
                    bool clear = MessageReporter.ShowYesNoDialogIfNecessary(PresenterStrings.clearExistingProbesQuestion, sysSettings.DebuggingParameters, x => x.DoNotShowClearAllDialog);
                    if (!clear) { return; }
                }
            }

            // load process
            MessageReporter.RunBlockingWithReporting(() =>
            {
                bool success = false;

                // load source project into temp
                ProjectStorage source = GetProjectContent(projectFilePath);
                if (source != null)
                {
                    // clear reference data
                    if (ProjectStorageOrNull.ReferenceDataLocked) { ProjectStorageOrNull.ClearAllData(false, false); }

                    // import
                    success = ProbeImporterService.ImportProbes(ProjectStorageOrNull, source);
                }

                if (success)
                {
                    MessageReporter.ReportInfo(PresenterStrings.probeImportSuccessInfo, true);
                }
                else
                {
                    MessageReporter.ReportWarning(PresenterStrings.probeImportFailureWarning, true);
                }
            }, PresenterStrings.loadingProbesInfo);
        }

        /// <summary>
        /// Opens project and imports its settings.
        /// </summary>
        public void ImportProjectSettings(string projectFilePath)
        {
            SystemSettings sysSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

            // clear existing data first?
            if (ProjectStorageOrNull.ReferenceDataLocked)
            {
                // Gauge data will be removed. Are you sure?
                bool clear = MessageReporter.ShowYesNoDialogIfNecessary(PresenterBaseStrings.clearComputedDataQuestion, sysSettings.DebuggingParameters, x => x.DoNotShowClearComputedDataDialog);
                if (!clear) { return; }
            }

            // load process
            MessageReporter.RunBlockingWithReporting(() =>
            {
                // load source project into temp
                ProjectStorage source = GetProjectContent(projectFilePath);
                // Nothing is cleared and no success is reported when the source cannot be loaded.
                // The load error was already reported.
                if (source == null) { return; }

                // clear reference data
                if (ProjectStorageOrNull.ReferenceDataLocked) { ProjectStorageOrNull.ClearAllData(false, false); }

                // import
                source.ImportProjectSettings();
                MessageReporter.ReportInfo(PresenterStrings.projectSettingsImportSuccessInfo, true);
            }, PresenterStrings.loadingProjectSettingsInfo);
        }

        // Attempts to load a project or project archive
        private ProjectStorage GetProjectContent(string projectFilePath)
        {
            try
            {
                string temporaryDecompressedProjectFile = System.IO.Path.GetTempFileName();
                using (ZipArchive zipArchive = ZipFile.OpenRead(projectFilePath))
                {
                    // An archive with zero or several entries is rejected because it is not clear
                    // which entry is the project.
                    if (zipArchive.Entries.Count != 1)
                    {
                        throw new IOException("Archive is invalid or corrupt!");
                    }

                    // overwrite is true because GetTempFileName has already created the empty
                    // target file.
                    zipArchive.Entries[0].ExtractToFile(temporaryDecompressedProjectFile, true);
                }

                return ObjectSerializer<ProjectStorage>.DeserializeFromFile(temporaryDecompressedProjectFile, false);
            }
            catch (System.Exception e)
            {
                ProjectManager.ReportNonFatalProjectLoadError(projectFilePath, e, PresenterStrings.projectFileInvalidStr, false);
                return null;
            }
        }

        /// <summary>
        /// Exports all selected graphs to csv file(s).
        /// </summary>
        public void ExportGraphDataToCsv(string fileName, IReadOnlyList<string> selectedSeries, GraphDataCsvExportParameters parameters)
        {
            TestManagerOrNull.ExportGraphDataToCsv(fileName, selectedSeries, parameters, false);
        }

        /// <summary>
        /// Exports the selected area to external position file.
        /// </summary>
        public void ExportAreaToCsv(string fileName, string selectedAreaName, AreaDataCsvExportParameters parameters)
        {
            TestManagerOrNull.ExportAreaToCsv(fileName, selectedAreaName, parameters);
        }

        /// <summary>
        /// Exports the selected area to external file as stl archive.
        /// </summary>
        public void ExportAreaToStl(string fileName, string selectedAreaName, AreaDataStlExportParameters parameters)
        {
            TestManagerOrNull.ExportAreaToStl(fileName, selectedAreaName, parameters);
        }

        /// <summary>
        /// Exports the selected area to external file as vtk 3D polydata.
        /// </summary>
        public void ExportAreaToVtk(string fileName, string selectedAreaName)
        {
            TestManagerOrNull.ExportAreaToVtk(fileName, selectedAreaName);
        }

        /// <summary>
        /// Export project and its recording data in the input format.
        /// </summary>
        public void ExportProjectData(string exportedProjectPath, bool copyImages, string conversionExtension)
        {
            ProjectManager.ExportProjectData(exportedProjectPath, copyImages, conversionExtension);
        }

        /// <summary>
        /// Generates the report into the specified file.
        /// </summary>
        public void GenerateReport(string fileName)
        {
            // Throws instead of reporting, so callers must have checked that a project is open.
            if (!IsProjectOpen) { throw new InvalidOperationException("Project is not open!"); }
            ReportGenerationParameters repParam = _systemSettings.ReportGenerationParameters;
            var notes = string.Empty;
            if (repParam.IncludeProjectNotes && File.Exists(ProjectStorageOrNull.FilePaths.NotesRtfFilePath))
            {
                // A RichTextBox is used to turn the RTF notes into plain text for the report. Its
                // Text property holds the content without the RTF markup.
                using (var rtb = new RichTextBox())
                {
                    rtb.Rtf = File.ReadAllText(ProjectStorageOrNull.FilePaths.NotesRtfFilePath);
                    notes = rtb.Text;
                }
            }
            TestManagerOrNull.GenerateReport(fileName, repParam.HeaderLogoPath, notes);
        }

        /// <summary>
        /// Runs the measured data import tool to check if user wants to import externally measured data.
        /// The modal dialog will appear only if any importable were found in the imported CSV file.
        /// </summary>
        public void RunMeasuredDataImportTool(string inputCsvFile, int valueColumnIndex, MeasuredQuantityType importedDataType, CsvFieldSeparator separator)
        {
            if (!IsProjectOpen) { throw new InvalidOperationException("Project is not open!"); }
            // An open project with no recorded frames is reported as a warning and the tool does
            // not open.
            if (ProjectStorageOrNull.IsEmpty)
            {
                MessageReporter.ReportWarning(PresenterStrings.noDataInStorages, true);
                return;
            }

            using (IMeasuredDataImportToolView view = _viewFactory.CreateWindow<IMeasuredDataImportToolView>(_masterView.Id))
            {
                // The importer is bound to the frame storage so that the imported values can be
                // matched to recorded frames.
                var importer = new MeasuredDataImporter(ProjectStorageOrNull.FrameStorage, importedDataType);
                var formatter = new CsvFormatter {FieldSeparator = separator};
                importer.LoadCsvFile(inputCsvFile, valueColumnIndex, formatter);
                // If the CSV yields no values, the dialog is never shown; only a silent info is
                // written.
                if (importer.YValues.Length == 0)
                {
                    MessageReporter.ReportInfoSilent(PresenterStrings.noDataImported, true);
                    return;
                }
                view.AddImportedData(importedDataType.GetDescription(), importer.XValues, importer.YValues);

                if (view.ShowModal() == EnhancedDialogResult.OK)
                {
                    try
                    {
                        importer.ImportData(view.ModalData);
                        // The measured graph data is invalidated before the test manager is
                        // notified, so listeners read fresh measured graphs.
                        ProjectStorageOrNull.InvalidateMeasuredGraphData();
                        TestManagerOrNull.NotifyDataImportFinished();
                        MessageReporter.ReportInfoSilent(PresenterStrings.externallyMeasuredDataImportSuccess, true);
                    }
                    catch (MeasuredDataImporterException e)
                    {
                        MessageReporter.ReportWarning(e.Message, true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the vibrography tool.
        /// </summary>
        public void RunVibrographyTool()
        {
            using (IVibrographyToolView view = _viewFactory.CreateWindow<IVibrographyToolView>(_masterView.Id))
            {
                view.ShowModal();
            }
        }

        /// <summary>
        /// Runs the FEA analysis tool.
        /// </summary>
        public void RunFeaAnalysisTool()
        {
            using (ICadFeaValidationToolView view = _viewFactory.CreateWindow<ICadFeaValidationToolView>(_masterView.Id))
            {
                view.ShowModal();
            }
        }

        /// <summary>
        /// Commits <see cref="SystemSettings"/> for the system and <see cref="PresentationSettings"/>
        /// and <see cref="ComputationSettings"/> for the current project (if project is open).
        /// </summary>
        public void CommitChangesInSettings()
        {
            // The flag is set only around the SystemSettings commit, because that commit raises
            // the PropertyChanged events that may call PromptRestartNowOrLater. Several restart
            // reasons then end in at most one warning, shown below.
            _commitSettingsInProgress = true;
            SettingsLocator.Instance.CommitChangesInSettings<SystemSettings>();
            _commitSettingsInProgress = false;
            if (_promptRestart)
            {
                MessageReporter.ReportWarning(PresenterStrings.restartWarningStr, false);
                _promptRestart = false;
            }
            // The project-level settings are committed only while a project is open, because their
            // instances exist per project.
            if (IsProjectOpen)
            {
                SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();
                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        /// <summary>
        /// Checks for presence of opened loaded video project, reports if not.
        /// </summary>
        public bool CheckPresenceOfRecordedData()
        {
            if (!IsProjectOpen || ProjectStorageOrNull.IsEmpty)
            {
                MessageReporter.ReportInfo(PresenterBaseStrings.noRecodedDataPresentInfo, false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks for presence of open project, reports if not.
        /// </summary>
        public bool CheckProjectOpen()
        {
            if (!IsProjectOpen)
            {
                MessageReporter.ReportInfo(PresenterStrings.noProjectOpenInfo, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks whether a non-trial license is in use, reports UI message if not.
        /// </summary>
        public bool CheckNonTrialLicense()
        {
            bool result = RegistrationManager.Instance.CurrentLicense.LicenseDesignation != LicenseDesignation.Trial;
            if (!result)
            {
                MessageReporter.ReportWarning(PresenterStrings.unavailableInTrialWarning, true);
            }
            return result;
        }

        /// <summary>
        /// Checks for continuity of recorded and computed data in match with current reference frame and end frame.
        /// </summary>
        public bool CheckGapsInRecordedData()
        {
            if (!IsProjectOpen) { throw new InvalidOperationException("Project is not open!"); }
            int start = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
            int end = ProjectStorageOrNull.EndFrameIndexOrNegative;
            // The reference frame may lie after the end frame. After the swap start <= end holds,
            // so Take gets end - start + 1 items, for example 7 frames for start 3 and end 9.
            CommonUtilities.SwapIfGreater(ref start, ref end);

            // we might remove this check later if we change strategy the way we compute displacements
            bool storagesWithGaps = ProjectStorageOrNull.SceneStorages.Any(item => !item.CameraStorages[0].ReferenceData.IsEmpty && item.ComputedData.Skip(start).Take(end - start + 1).Any(data => data == null));
            if (storagesWithGaps)
            {
                // Data are incomplete due to UI reference frame/end frame changes. 
                // Suggesting to recompute all to avoid gaps in displacement computation. 
                EnhancedDialogResult result = MessageReporter.AskYesNoQuestion(PresenterStrings.vibrographyRecomputeRecommended, false).Result;
                if (result == EnhancedDialogResult.Yes)
                {
                    // A non-empty string is the reason recomputation is disabled and is shown to
                    // the user. An empty or null string means it is allowed.
                    string disabled = UiState.IsRecomputeExecutingEnabled;
                    if (!string.IsNullOrEmpty(disabled))
                    {
                        MessageReporter.ReportWarning(disabled, false);
                    }
                    else
                    {
                        TestManagerOrNull.StartRecomputation(false);
                    }
                    // Returns false whenever the user chose to recompute, whether or not it
                    // started, so the caller does not continue with gapped data.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks if there is any data to feed FEA analysis tool, reports if not.
        /// </summary>
        public bool CheckPresenceOfDataForFeaAnalysis()
        {
            // at least one scene must have full-field results at the marked time slice
            bool noMarkedData = !TimeSliceMarkSet || ProjectStorageOrNull.SceneStorages.OfType<StereoSceneStorage>().All(item => !(ProjectStorageOrNull.TimeSliceMark.Value < item.ComputedData.Count && item.ComputedData[ProjectStorageOrNull.TimeSliceMark.Value] != null
                                                                                                               && ((DeformedTrackedData) item.ComputedData[ProjectStorageOrNull.TimeSliceMark.Value]).GetGridArea() != null) || !((DeformedTrackedData) item.ComputedData[ProjectStorageOrNull.TimeSliceMark.Value]).FullfieldResultsAvailable);

            if (noMarkedData)
            {
                MessageReporter.ReportWarning(PresenterStrings.feaAnalysisWarning, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the user and returns true if he confirms that he really wants to exit.
        /// Checks will take attention to preferences of user not to show the dialog all over again.
        /// </summary>
        public bool ReallyCloseApp()
        {
            return MessageReporter.ShowYesNoDialogIfNecessary(PresenterBaseStrings.quitAppQuestion, _systemSettings.DebuggingParameters, x => x.DoNotShowQuitAppDialog);
        }

        /// <summary>
        /// Shows modeless test rig communications dialog in front of other windows.
        /// </summary>
        public void ShowTestRigCommunicationDialog()
        {
            ((ITestRigCommunicationsView) _viewFactory.GetWindow<ITestRigCommunicationsView>(_masterView.Id) ?? _viewFactory.CreateWindow<ITestRigCommunicationsView>(_masterView.Id)).Show();
        }

        /// <summary>
        /// Checks if it's possible to create a new project of the specified type.
        /// </summary>
        public bool CanCreateNewProject(NewProjectType projectType)
        {
            // Only regular and realtime calibration projects need a physical camera. Other project
            // types may be created with no cameras in the library.
            if (projectType == NewProjectType.RealtimeMeasurement || projectType == NewProjectType.RealtimeCalibration)
            {
                if (_appUiServices.CameraLibrary.Cameras.Count == 0)
                {
                    MessageReporter.ReportWarning(PresenterStrings.noCamerasWarning, false);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a pair of synced and scene setup to create a new project with.
        /// Returns null on user cancel or validation error.
        /// </summary>
        public NewProjectArgs GetNewProjectArgs(NewProjectType projectType)
        {
            // Test rig controller projects skip the wizard and are built directly from the test
            // rig settings.
            if (projectType == NewProjectType.TestingMachineController)
            {
                return GetTestRigProjectArgs();
            }

            return ShowNewProjectDialog(projectType);
        }

        // Shows new project dialog, returns null if user cancels
        private NewProjectArgs ShowNewProjectDialog(NewProjectType projectType)
        {
            OpenedCameraSet opened = null;
            CameraParameters cameraParams = SettingsLocator.Instance.GetSettings<SystemSettings>().CameraParameters;
            // Cameras are opened only for project types that use them, so the wizard receives null
            // for the other types.
            if (projectType == NewProjectType.RealtimeMeasurement || projectType == NewProjectType.RealtimeCalibration)
            {
                opened = OpenedCameraSet.CreateForAllCameras(_appUiServices.CameraLibrary, cameraParams);
            }

            using (INewProjectWizardView dialog = _viewFactory.CreateWindow<INewProjectWizardView>(_masterView.Id))
            {
                dialog.Initialize(opened, projectType, _appUiServices.HeartBeatProvider);
                if (dialog.ShowModal() == EnhancedDialogResult.OK)
                {
                    SceneSetup selectedCameraConfigs = dialog.GetSelectedCameraConfigs();

                    // Assign requested FPS to cameras in all scenes
                    foreach (var camera in selectedCameraConfigs.ExtractCameraInfos().SelectMany(o => o))
                    {
                        camera.RequestedFPS = cameraParams.CameraDisplayParameters.DefaultCameraFPS;
                    }

                    return new NewProjectArgs(selectedCameraConfigs, dialog.TimestampSource, dialog.IsLiveProject, dialog.IsCalibrationProject, dialog.CopyImportedImages, dialog.ImportSensorDataIfAvailable);
                }
                return null;
            }
        }

        // Tries to create a new project using one camera only from test rig settings
        private NewProjectArgs GetTestRigProjectArgs()
        {
            // open all possible cameras
            CameraParameters cameraParams = SettingsLocator.Instance.GetSettings<SystemSettings>().CameraParameters;
            OpenedCameraSet opened = OpenedCameraSet.CreateForAllCameras(_appUiServices.CameraLibrary, cameraParams);

            // check for valid prerequisites
            if (_appUiServices.TestRigManager.TestRig is NullTestRig || opened == null)
            {
                MessageReporter.ReportWarning(PresenterStrings.newTestRigControllerProjectWarning, true);
                return null;
            }

            // create live configuration
            IPropertyCamera nullCameraItem = opened.PropertyCameras[0].Cameras.First(item => item.DeviceCameraInfo.IsNullCamera);
            var config = new SceneGroupConfig(configType: SceneGroupConfigType.Mono);
            DeviceCameraInfo info = nullCameraItem.DeviceCameraInfo;
            // The sampling rate in Hz of the test rig becomes the requested FPS, so the project
            // samples at the test rig rate.
            info.RequestedFPS = (decimal) _systemSettings.TestRigParameters.SamplingRateHz;
            config.AddLiveCamera(info);
            var setup = new SceneSetup(new[] {config});
            // The opened set is disposed only after info is copied into the config. It is not
            // disposed on the early-return path above.
            opened.Dispose();

            // Live project, not calibration, no image copying, no sensor import, and no timestamp
            // source.
            return new NewProjectArgs(setup, null, true, false, false, false);
        }

        /// <summary>
        /// Gets all currently available graph series.
        /// </summary>
        public IReadOnlyList<string> GetAvailableGraphSeries()
        {
            // An empty array is returned for an empty storage instead of querying reference graph
            // data.
            if (ProjectStorageOrNull.IsEmpty) { return new string[0]; }
            return ProjectStorageOrNull.GetReferenceGraphData(null).GetAllEnabledGraphDataUnits().Select(item => item.ToString()).ToList();
        }

        /// <summary>
        /// Gets all currently available computed primitive area names.
        /// </summary>
        public IReadOnlyList<string> GetAvailableComputedAreaNames()
        {
            if (ProjectStorageOrNull.IsEmpty) { return new string[0]; }
            return ProjectStorageOrNull.GetReferencePrimitives().OfType<ReferencePolygonalArea>().Select(item => item.Name).ToList();
        }

        /// <summary>
        /// Checks for newer EvraRen software version online.
        /// </summary>
        public void PreformAppVersionCheck(bool notifyVersionUpToDate)
        {
            _ovc.PerformCheck(notifyVersionUpToDate);
        }

        /// <summary>
        /// Imports a new license from the specified file.
        /// </summary>
        public void ImportLicense(string licenseFilePath)
        {
            RegistrationManager regMan = RegistrationManager.Instance;
            MessageReporter.RunBlockingWithReporting(() =>
            {
                try
                {
                    bool success = regMan.ImportLicenseFile(licenseFilePath);
                    if (success)
                    {
                        MessageReporter.ReportInfo(PresenterStrings.upgradeLicenseSuccess, true);
                    }
                    else
                    {
                        MessageReporter.ReportWarning(PresenterStrings.upgradeLicenseFail, true);
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    MessageReporter.ReportError(PresenterStrings.cannotAccessLicenceFile, e);
                }
                catch (Exception e)
                {
                    MessageReporter.ReportError(PresenterStrings.curruptLicenseFile, e);
                }
            }, null);
        }

        /// <summary>
        /// Change password for protected settings.
        /// </summary>
        public void ChangePassword()
        {
            using (IChangePasswordView view = _viewFactory.CreateWindow<IChangePasswordView>(_masterView.Id))
            {
                if (view.ShowModal() == EnhancedDialogResult.OK)
                {
                    // The view returns the already hashed password. RequestPassword makes later
                    // settings changes enforce a non-empty password.
                    _systemSettings.ApplicationParameters.HashedPassword = view.ModalData;
                    _systemSettings.ApplicationParameters.RequestPassword = true;
                    // This commit raises ApplicationParameters change events, whose handler
                    // validates the new password again.
                    SettingsLocator.Instance.CommitChangesInSettings<SystemSettings>();
                }
            }
        }

        /// <summary>
        /// This method is called from the remote presenter of measurement, when a certain button is clicked.
        /// </summary>
        public void ImageRetrievalButtonPossiblyClicked(PresenterKeyCode code)
        {
            // The paused live test resumes only if the key is the configured activation key, a
            // live (non-offline) project is open, the snap button is enabled, and the run mode is
            // snap mode.
            if (_systemSettings.RemotePresenterParameters.IsActivationKeyPressed(code) &&
                IsProjectOpen && ProjectStorageOrNull.CameraSet != null && _uiStateManager.CurrentState.IsSnapButtonEnabled &&
                SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters.RunMode == LiveTestRunMode.RunInSnapMode)
            {
                TestManagerOrNull.ResumePausedLiveTest();
            }
        }

        #endregion

        #region Private methods

        private void UpdateSynchronizationControls(bool closing)
        {
            // Camera sync is available only for an open live project whose sync set supports at
            // least one mode. AvailableSyncModes == 0 means none is supported.
            bool cameraSyncAvailable = SyncSet != null && !closing && SyncSet.AvailableSyncModes != 0;
            _masterView.SetCameraSyncPanelEnabled(cameraSyncAvailable);
            // The digital box panel also requires a connected sync box on top of camera sync being
            // available.
            _masterView.SetDigitalBoxPanelEnabled(_digitalSyncBox.IsConnected && cameraSyncAvailable);
        }

        private bool CanBeStorageCleared()
        {
            // An open but empty project needs no confirmation. Any other case asks, including when
            // no project is open.
            if (IsProjectOpen && ProjectStorageOrNull.IsEmpty) { return true; }
            bool clearMemory = MessageReporter.AskYesNoQuestion(PresenterStrings.clearProjectQuestion, false).Result == EnhancedDialogResult.Yes;
            return clearMemory;
        }

        private bool CheckAvailableDiscSpace()
        {
            DiskSpaceInfoStatus status = QueryDiskSpaceInfo().Status;
            switch (status)
            {
                case DiskSpaceInfoStatus.Warning:
                    // At Warning status the user may still start the test. At Failed status
                    // starting is refused.
                    return MessageReporter.ReportWarningYesNo(PresenterStrings.spaceStatusWarningMessage, false) == EnhancedDialogResult.Yes;

                case DiskSpaceInfoStatus.Failed:
                    MessageReporter.ReportWarning(PresenterStrings.spaceStatusFailMessage, false);
                    return false;

                default:
                    return true;
            }
        }

        private bool StartInHighSpeedPreviewModeIfHSCameraConnected()
        {
            if (IsProjectOpen && ProjectStorageOrNull.CameraSet != null && ProjectStorageOrNull.CameraSet.HighSpeedCameraCount > 0)
            {
                // With at least one high-speed camera the user must confirm running in preview
                // mode. The question can be suppressed by a debugging preference.
                return MessageReporter.ShowYesNoDialogIfNecessary(PresenterStrings.runHighSpeedInPreviewModeQuestion, _systemSettings.DebuggingParameters, x => x.DoNotShowRunInHighSpeedPreviewMode);
            }
            return true;
        }

        #endregion

        #region Event handling

        private void SyncedCameraSet_SyncStateChanged(object sender, EventArgs e)
        {
            UpdateSynchronizationControls(false);
        }

        private void TestManager_ProgressChanged(object sender, IdentifiedProgressEventArgs e)
        {
            MessageReporter.ReportOperationProgress(e.PercentageCompleted);

            // Only positive remaining times are shown. The time is split into minutes and seconds,
            // for example 135 s as 2 and 15.
            if (e.RemainingTimeSeconds <= 0) { return; }
            var timeInfo = $"{PresenterBaseStrings.remainingTimeInfo} ";
            timeInfo += string.Format(PresenterBaseStrings.minSecFormat, e.RemainingTimeSeconds/60, e.RemainingTimeSeconds%60);
            MessageReporter.ReportInfoSilent(timeInfo, false);
        }

        private void TestManager_ComputationFailedAsync(object sender, FailedEventArgs e)
        {
            MessageReporter.ReportError(PresenterStrings.asyncComputationError, e.Exception);
        }

        private void FrameStorage_FramesSavingFailedAsync(object sender, FailedEventArgs e)
        {
            MessageReporter.ReportError(PresenterStrings.asyncSavingError, e.Exception);
        }

        private void SystemSettings_PropertyChanged(object sender, SystemSettingPropertyName name)
        {
            switch (name)
            {
                case SystemSettingPropertyName.CustomSettings:
                case SystemSettingPropertyName.AlgorithmParameters:

                    // Changes to these groups always require a restart, with no comparison against
                    // a stored baseline.
                    PromptRestartNowOrLater();
                    break;

                case SystemSettingPropertyName.CameraParameters:
                    CameraParameters cp = _systemSettings.CameraParameters;
                    // A restart is prompted only when one of the three camera parameter groups
                    // really differs from the stored baseline. The baselines are then refreshed so
                    // the same change does not prompt again.
                    if (!cp.EthernetCameraParameters.Equals(_lastEthernetCameraParams) ||
                        !cp.DirectShowCameraParameters.Equals(_lastDirectShowCameraParams) ||
                        !cp.IDSCameraParameters.Equals(_lastIdsCameraParams))
                    {
                        _lastEthernetCameraParams = ((MemberwiseEqualityAndClonableObject) cp.EthernetCameraParameters).Clone();
                        _lastDirectShowCameraParams = ((MemberwiseEqualityAndClonableObject) cp.DirectShowCameraParameters).Clone();
                        _lastIdsCameraParams = ((MemberwiseEqualityAndClonableObject) cp.IDSCameraParameters).Clone();
                        PromptRestartNowOrLater();
                    }
                    break;

                case SystemSettingPropertyName.UsbRelayParameters:
                    UsbRelayParameters usbRelayParameters = _systemSettings.UsbRelayParameters;
                    // The communication timeout is kept separately because it is a plain int
                    // compared by value.
                    if (!usbRelayParameters.ConnectionParameters.Equals(_lastUsbRelayConnectionParams) || _lastUsbRelayCommunicationTimeout != usbRelayParameters.CommunicationTimoutMs)
                    {
                        _lastUsbRelayCommunicationTimeout = usbRelayParameters.CommunicationTimoutMs;
                        _lastUsbRelayConnectionParams = ((MemberwiseEqualityAndClonableObject) usbRelayParameters.ConnectionParameters).Clone();
                        PromptRestartNowOrLater();
                    }
                    break;

                case SystemSettingPropertyName.ApplicationParameters:
                    ApplicationParameters appParams = _systemSettings.ApplicationParameters;
                    if (_lastLanguage != appParams.Language)
                    {
                        _lastLanguage = appParams.Language;
                        PromptRestartNowOrLater();
                    }
                    // The loop repeats until the user sets a non-empty password. While
                    // RequestPassword is set, an empty password cannot be kept.
                    while (appParams.RequestPassword && PasswordHash.ValidatePassword(string.Empty, appParams.HashedPassword))
                    {
                        ChangePassword();
                    }
                    break;

                case SystemSettingPropertyName.SyncBoxParameters:
                    Utilities.InputOutputHelper.ComDataParameters syncBoxConnection = _systemSettings.SyncBoxParameters.ConnectionParameters;
                    // The sync box is only touched when the connection really changed. An empty or
                    // blank port name means disconnect.
                    if (!syncBoxConnection.Equals(_lastSyncBoxConnectionParams))
                    {
                        if (!string.IsNullOrWhiteSpace(syncBoxConnection.PortName))
                        {
                            _digitalSyncBox.Reconnect(syncBoxConnection);
                        }
                        else
                        {
                            _digitalSyncBox.Disconnect();
                        }
                        UpdateSynchronizationControls(false);
                        // The baseline is updated after the reconnect or disconnect. It changes
                        // even if the reconnect did not succeed, so the same parameters are not
                        // tried again on the next change event.
                        _lastSyncBoxConnectionParams = ((MemberwiseEqualityAndClonableObject) syncBoxConnection).Clone();
                    }
                    break;
            }
        }

        private void PromptRestartNowOrLater()
        {
            // During a commit the prompt is deferred to CommitChangesInSettings so that it is
            // shown at most once.
            if (_commitSettingsInProgress)
            {
                _promptRestart = true;
            }
            else
            {
                MessageReporter.ReportWarning(PresenterStrings.restartWarningStr, false);
            }
        }

        #region Events from the sync box

        private void DigitalSyncBox_ErrorOccured(object sender, DigitalSyncBoxErrorEventArgs e)
        {
            // The controls are refreshed before the warning so the panel state already reflects
            // the error when the user sees it.
            UpdateSynchronizationControls(false);
            MessageReporter.ReportWarning(string.Format(PresenterStrings.syncBoxError, e.ErrorMessage), true);
        }

        #endregion

        private void OVC_NewVersionFound(object sender, VersionCheckEventArgs e)
        {
            // A newer version takes precedence over a newer revision. Only one question is ever
            // shown.
            if (e.NewerVersionDetected)
            {
                if (MessageReporter.AskYesNoQuestion(PresenterStrings.newerVersionAvailableQuestion, false).Result == EnhancedDialogResult.Yes)
                {
                    System.Diagnostics.Process.Start(_registrationManager.CurrentMapper.ProductDownloadsPage);
                }
            }
            else if (e.NewerRevisionDetected)
            {
                if (MessageReporter.AskYesNoQuestion(PresenterStrings.newerRevisionAvailableQuestion, false).Result == EnhancedDialogResult.Yes)
                {
                    System.Diagnostics.Process.Start(_registrationManager.CurrentMapper.ProductDownloadsPage);
                }
            }
            else
            {
                // This info appears after every check that finds nothing newer; the
                // notifyVersionUpToDate flag passed to PerformCheck decides whether this handler
                // is reached in that case.
                MessageReporter.ReportInfo(PresenterStrings.versionUpToDateInfo, false);
            }
        }

        private void UiStateManager_UiStateChanged(object sender, EventArgs e)
        {
            _masterView.UpdateUIState();
        }

        #endregion
    }
}
