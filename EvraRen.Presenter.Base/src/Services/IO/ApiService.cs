/*
 * Runs a text command interface over a TCP server or COM port connection. It replies with
 * CRLF-terminated lines such as OK, ERROR, INVALID, UNKNOWN, STOPPED, or formatted data values.
 * Each received line is split into a command and arguments, then checked by CheckCommandValidity
 * against project, test, playback, licensing and UI-readiness conditions. A Process method then
 * acts on the project storage, test manager or project manager. The base-class event overrides
 * keep the shared state current: cached frame data, the playback flag, and the stopping flag that
 * the message handler waits on. Start must open the channel first, because every handler returns
 * early while IsRunning is false.
 */
namespace EvraRen.Presenter.Base.Services.IO
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using LicenseManager;
    using log4net;
    using Utilities;
    using Utilities.DomainTools;
    using Utilities.InputOutputHelper;
    using Domain.DataTypes;
    using Domain.DataTypes.GraphData;
    using Domain.DataTypes.IO;
    using Domain.DataTypes.Settings;
    using Domain.Repository;
    using Domain.Repository.Export;
    using Domain.Repository.Scenes;
    using Domain.Workflow;
    using EvraRen.Presenter.Base.Properties;
    using EvraRen.Presenter.Base.Services.UiStates;

    /// <summary>
    /// This class handles commands and information transfer over a digital duplex connection
    /// according to the command specification.
    /// </summary>
    public class ApiService : IOServiceBase<ApiServiceParameters>, IRunnableService
    {
        /// <summary>
        /// Each bit names one state in which a command is rejected. The handler combines the bits a
        /// command cares about with |, and CheckCommandValidity tests them in its own fixed order,
        /// not in bit order.
        /// </summary>
        [Flags]
        private enum InvalidityConditions
        {
            None                  = 0,
            ProjectClosed         = 1 << 0,
            ProjectEmpty          = 1 << 1,
            CalibrationProject    = 1 << 2,
            NullCameraProject     = 1 << 3,
            TestRunning           = 1 << 4,
            TestNotRunning        = 1 << 5,
            AutoFeedback          = 1 << 6,
            PlaybackRunning       = 1 << 7,
            RunIsNotAllowed       = 1 << 8,
            RecomputeIsNotAllowed = 1 << 9,
        }

        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used to report ignored or received commands to the UI. Its Responsive and Initialized
        /// flags are also checked for every command before it may run.
        /// </summary>
        private readonly IMessageReporter _messageReporter;
        /// <summary>
        /// Used only by LOAD, to save the current test and open another project file.
        /// </summary>
        private readonly UiProjectManager _projectManager;
        /// <summary>
        /// Its current state decides whether START and RECOMPUTE may run, through the
        /// RunIsNotAllowed and RecomputeIsNotAllowed conditions.
        /// </summary>
        private readonly UiStateManager _uiStateManager;

        /// <summary>
        /// Only IoAggregator_MessageReceived takes this lock, so received commands are processed
        /// one at a time. The project and test event overrides run without it.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Set by START AUTO and cleared when a test or recomputation stops. While it is true,
        /// every computed frame is pushed out unasked, and GETVALS and GETLAST are rejected.
        /// </summary>
        private bool _automaticFeedbackEnabled;
        private IAsciiPointToPointConnection _communicationChannel;
        /// <summary>
        /// Latest computed frame. GETVALS sends it, and both frame fields are reset to null when a
        /// test or recomputation stops.
        /// </summary>
        private GraphFrameData _lastComputedData;
        /// <summary>
        /// Starts as the same reference as the first computed frame of a run, and each later frame
        /// is merged into it through Update. GETLAST sends this accumulated frame.
        /// </summary>
        private GraphFrameData _lastKnownData;
        /// <summary>
        /// Set by START, RECOMPUTE and STOP so that the next stopped state sends one STOPPED line.
        /// OnTestStateChanged clears it after sending.
        /// </summary>
        private bool _notifyStop;
        private bool _playbackRunning;
        /// <summary>
        /// Together with _logActive, this makes logging happen only when a message differs from the
        /// previous one. For example, a second identical GETVALS in a row is processed but not
        /// logged.
        /// </summary>
        private string _lastMessage;
        private bool _logActive;

        /// <summary>
        /// Written by OnTestStateChanged and read in the wait loop at the top of the message
        /// handler. It is volatile so that each pass of that loop reads the current value.
        /// </summary>
        private volatile bool _testOrRecomputeStopping;

        /// <summary>
        /// Initializes a new instance of the ApiService class
        /// </summary>
        /// <param name="serviceParams">Service parameters instance that contains Id, name and connection type to be used for connecting to IO aggregator.</param>
        /// <param name="msgRep">Message reporter instance</param>
        /// <param name="projectProvider">Source of project's lifetime events to subscribe to</param>
        /// <param name="uiStateManager">Provider of current UI state</param>
        /// <param name="projectManager">Project manager instance</param>
        public ApiService(
            ApiServiceParameters   serviceParams,
            IMessageReporter       msgRep,
            UiStateManager         uiStateManager,
            IUiProjectLifetimeEventProvider projectProvider,
            UiProjectManager       projectManager)
            : base(serviceParams, projectProvider)
        {
            // The service parameters and project provider are handed to the base constructor; the
            // remaining dependencies are checked here.
            if (msgRep is null) throw new ArgumentNullException(nameof(msgRep));
            if (uiStateManager is null) throw new ArgumentNullException(nameof(uiStateManager));
            if (projectManager is null) throw new ArgumentNullException(nameof(projectManager));

            _messageReporter     = msgRep;
            _uiStateManager      = uiStateManager;
            _projectManager      = projectManager;

            // The channel must exist before the event is attached. Connection parameters that are
            // neither IP nor COM make this throw NotSupportedException, so construction fails.
            InitializeCommunicationChannel();

            _communicationChannel.MessageReceived += IoAggregator_MessageReceived;
        }

        /// <summary>
        ///     Initialize the communication channel according to the connection
        ///     type specified in the parameters of this service.
        /// </summary>
        private void InitializeCommunicationChannel()
        {
            DigitalConnectionParameters consBase = ConcreteServiceParameters.ConnectionParameters;

            // IP parameters give a TCP server wrapper and COM parameters give a serial port
            // wrapper. The parameters themselves are only applied later, in Start.
            if (consBase is InternetProtocolParameters)
            {
                _communicationChannel = new TcpServerWrapper();
            }
            else if (consBase is ComDataParameters)
            {
                _communicationChannel = new ComPortAsciiWrapper(false);
            }
            else
            {
                throw new NotSupportedException(
                    "Specified ConnectionParameters are not supported by this service.");
            }
        }

        /// <summary>
        /// Methods that returns a new instance of the ServiceValuesBase class.
        /// This method implements the factory pattern.
        /// </summary>
        /// <returns>An instance that will be stored in the output map.</returns>
        protected override ServiceValuesBase CreateServiceOutputValues()
        {
            // SendAll starts as true, so SendData sends every enabled graph data unit until the
            // stored output values for this service id say otherwise.
            var retVal = new GenericServiceValues { ServiceId = this.Id, SendAll = true };
            return retVal;
        }

        /// <inheritdoc />
        protected override void DisposeManagedResources()
        {
            // The handler is detached before the channel is disposed, so no message arrives at a
            // half-disposed service.
            this._communicationChannel.MessageReceived -= this.IoAggregator_MessageReceived;
            this._communicationChannel.Dispose();
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Start this IO service instance.
        /// </summary>
        public override void Start()
        {
            try
            {
                // The channel is opened with CR, LF and CRLF as message delimiters. The
                // sent-message counter that SendMessage increments is reset only after a
                // successful open.
                _communicationChannel.Open(ConcreteServiceParameters.ConnectionParameters, new[] { "\r", "\n", "\r\n" });
                _dataCounter = 0;
                ChangeServiceState(ServiceState.Running);
            }
            catch (Exception e)
            {
                // A failed open is not rethrown. The service moves to the Error state with the
                // exception text, and IsRunning stays false.
                ChangeServiceState(ServiceState.Error, e.Message);
            }
        }

        /// <summary>
        /// Stop this IO service instance.
        /// </summary>
        public override void Stop()
        {
            // After this, IsRunning is false, so incoming messages and state events are ignored
            // until Start is called again.
            _communicationChannel.CloseIfAny();
            ChangeServiceState(ServiceState.Stopped);
        }

        /// <inheritdoc />
        public override string Description => PresenterBaseStrings.apiServiceName
                                              + $" ({ServiceParameters.UniqueIdentifier})";

        /// <inheritdoc />
        public override bool IsRunning => _communicationChannel.IsOpen;

        /// <summary>
        /// Try to send the input string message that is not null and not empty over the communication channel
        /// associated with this service.
        /// This method is non-blocking.
        /// </summary>
        /// <param name="message">Input message that contains values separated with OutputFormat.Separator.</param>
        private void SendMessage(string message)
        {
            // A send failure is caught and turns the service state to Error, and the caller
            // receives no signal. A successful send counts the message and sets the state back to
            // Running, so one good send clears an earlier error.
            try
            {
                _communicationChannel.SendMessage(message);
                _dataCounter++;
                ChangeServiceState(ServiceState.Running);
            }
            catch (Exception ex)
            {
                ChangeServiceState(ServiceState.Error, ex.Message);
            }
        }

        /// <summary>
        /// Every reply is a single CRLF-terminated line. OK means the action was carried out or
        /// requested, and ERROR means the action itself failed or its arguments were bad.
        /// </summary>
        private void SendPositiveNotification()
        {
            SendMessage("OK\r\n");
        }

        /// <summary>
        /// Sent from OnTestStateChanged when a run has ended, not as the direct reply to a command.
        /// </summary>
        private void SendNotificationOfStop()
        {
            SendMessage("STOPPED\r\n");
        }

        private void SendNegativeNotification()
        {
            SendMessage("ERROR\r\n");
        }

        /// <summary>
        /// Sent only by CheckCommandValidity, when a command is rejected because of the current
        /// state.
        /// </summary>
        private void SendNotificationOfInvalidity()
        {
            SendMessage("INVALID\r\n");
        }

        /// <summary>
        /// Builds the text logged through ReportInfo whenever a command is not carried out, joining
        /// the command word and the reason.
        /// </summary>
        private string FormatCommandIgnored(string command, string reason)
        {
            return $"{PresenterBaseStrings.apiCommand} {command} {PresenterBaseStrings.apiIgnored} - {reason}";
        }

        /// <summary>
        /// Tests the requested conditions in a fixed order, and only the first one that matches is
        /// logged as the reason. The licensing check and the responsiveness and initialization
        /// checks follow the flags; the last two run for every command whatever flags are passed.
        /// The project-based conditions match only when project storage exists, so they rely on
        /// ProjectClosed to cover the no-project case. For example, STOP with no open project fails
        /// on ProjectClosed, logs that reason and replies INVALID.
        /// </summary>
        private bool CheckCommandValidity(
            string                command,
            InvalidityConditions  conditions,
            LicensedBoolFeature?  invalidWhenThisFeatureIsNotAllowed)
        {
            string               reason = null;
            ILicenseMapper licenseMapper = RegistrationManager.Instance.CurrentMapper;

            // ProjectClosed looks at project services, while the later project checks look at
            // project storage.
            if (conditions.HasFlag(InvalidityConditions.ProjectClosed)
                && _projectServicesOrNull is null)
                reason = PresenterBaseStrings.apiProjectClosed;
            else if (conditions.HasFlag(InvalidityConditions.ProjectEmpty)
                    && !(ProjectStorageOrNull is null)
                    && ProjectStorageOrNull.IsEmpty)
                reason = PresenterBaseStrings.apiProjectEmpty;
            else if (conditions.HasFlag(InvalidityConditions.CalibrationProject)
                    && !(ProjectStorageOrNull is null)
                    && ProjectStorageOrNull.IsCalibrationProject)
                reason = PresenterBaseStrings.apiCalibrationProjectOpen;
            else if (conditions.HasFlag(InvalidityConditions.NullCameraProject)
                     && !(ProjectStorageOrNull is null)
                     && ProjectStorageOrNull.SceneStorages.Count == 0)
                reason = PresenterBaseStrings.apiProjectWithoutCameras;
            else if (conditions.HasFlag(InvalidityConditions.TestRunning)
                     && !(TestManagerOrNull is null)
                     && (TestManagerOrNull.LiveTestRunning || TestManagerOrNull.RecomputationRunning))
                reason = PresenterBaseStrings.apiTestRunning;
            else if (conditions.HasFlag(InvalidityConditions.TestNotRunning)
                     && !(TestManagerOrNull is null)
                     && !TestManagerOrNull.LiveTestRunning
                     && !TestManagerOrNull.RecomputationRunning)
                reason = PresenterBaseStrings.apiTestNotRunning;
            else if (conditions.HasFlag(InvalidityConditions.AutoFeedback)
                     && _automaticFeedbackEnabled)
                reason = PresenterBaseStrings.apiModeAutomatic;
            else if (conditions.HasFlag(InvalidityConditions.PlaybackRunning)
                     && _playbackRunning)
                reason = PresenterBaseStrings.apiPlaybackRunning;
            else if (conditions.HasFlag(InvalidityConditions.RunIsNotAllowed)
                     && !(_uiStateManager.CurrentState.IsRunTestExecutingEnabled is null))
                reason = PresenterBaseStrings.apiUnableToRunLive;
            else if (conditions.HasFlag(InvalidityConditions.RecomputeIsNotAllowed)
                     && !(_uiStateManager.CurrentState.IsRecomputeExecutingEnabled is null))
                reason = PresenterBaseStrings.apiUnableToRecompute;
            else if (invalidWhenThisFeatureIsNotAllowed.HasValue
                     && !licenseMapper.GetFeatureBool(invalidWhenThisFeatureIsNotAllowed.Value))
                reason = PresenterBaseStrings.apiDisabledDueToLicensing;
            else if (!_messageReporter.Responsive)
                reason = PresenterBaseStrings.applicationUnresponsive;
            else if (!_messageReporter.Initialized)
                reason = "Main window is not initialized.";

            // A null or empty reason means the command may run. Otherwise the command is logged as
            // ignored, INVALID is sent, and the caller must not act on it.
            if (!string.IsNullOrEmpty(reason))
            {
                ReportInfo(FormatCommandIgnored(command, reason));
                SendNotificationOfInvalidity();

                return false;
            }

            return true;
        }

        /// <summary>
        /// A relative path is resolved against the open project's directory. An empty path
        /// therefore lists that directory itself, because Path.Combine with an empty second part
        /// returns the first. The handler demands an open project whenever the path is not rooted.
        /// </summary>
        private void ProcessListProjectsCommand(string path)
        {
            if (!Path.IsPathRooted(path) && !(ProjectStorageOrNull is null))
            {
                path = Path.Combine(ProjectStorageOrNull.FilePaths.ProjectDirPath, path);
            }

            // A missing directory gives ERROR, not INVALID, because the state checks have already
            // passed.
            if (!Directory.Exists(path))
            {
                ReportInfo(
                    FormatCommandIgnored(
                        "LISTPROJECTS",
                        PresenterBaseStrings.apiDirPathInvalid));
                SendNegativeNotification();

                return;
            }

            // Each project file name found for the mpr extension is sent as its own line, without
            // its directory, and OK then marks the end of the list.
            FileManager.GetFilesInDirectoryByExtension(path, "mpr")
                       .ForEach(proj => SendMessage($"{Path.GetFileName(proj)}\r\n"));
            SendPositiveNotification();
        }

        /// <summary>
        /// A relative path is resolved against the open project's directory, and the mpr extension
        /// is added when missing. For example, "test1" becomes "test1.mpr" inside the project
        /// directory.
        /// </summary>
        private void ProcessLoadCommand(string path)
        {
            if (!Path.IsPathRooted(path) && !(_projectServicesOrNull is null))
            {
                path = Path.Combine(ProjectStorageOrNull.FilePaths.ProjectDirPath, path);
            }

            if (Path.GetExtension(path) != ".mpr")
            {
                path += ".mpr";
            }

            // If the requested file is the project already open, OK is sent without reloading, so
            // the current test is neither saved nor reset.
            if (!(_projectServicesOrNull is null) && path == ProjectStorageOrNull.FilePaths.ProjectFilePath)
            {
                SendPositiveNotification();
                return;
            }

            if (!File.Exists(path))
            {
                ReportInfo(
                    FormatCommandIgnored(
                        "LOAD",
                        PresenterBaseStrings.apiFilePathInvalid));
                SendNegativeNotification();

                return;
            }

            // The current test is saved before another project replaces it. LoadExistingProject's
            // result then decides between OK and ERROR.
            _projectManager.SaveCurrentTestIfOpen();

            if (_projectManager.LoadExistingProject(path, true))
            {
                SendPositiveNotification();
                return;
            }

            SendNegativeNotification();
        }

        /// <summary>
        /// Only the exact words AUTO and MANUAL are accepted. AUTO turns on pushing every computed
        /// frame; MANUAL leaves the client to poll with GETVALS or GETLAST.
        /// </summary>
        private void ProcessStartCommand(string mode)
        {
            if (mode != "AUTO" && mode != "MANUAL")
            {
                ReportInfo(
                    FormatCommandIgnored(
                        "START",
                        PresenterBaseStrings.apiModeInvalid));
                SendNegativeNotification();

                return;
            }

            // Both flags are set before the test is started, so frame and state events raised once
            // it runs already see them.
            _automaticFeedbackEnabled = mode == "AUTO";
            _notifyStop               = true;

            if (TestManagerOrNull.StartLiveTest(true, true))
            {
                SendPositiveNotification();
                return;
            }

            SendNegativeNotification();
        }

        private void ProcessRecomputeCommand()
        {
            // Marks that the end of this recomputation must be announced with STOPPED.
            _notifyStop = true;

            if (TestManagerOrNull.StartRecomputation(true))
            {
                SendPositiveNotification();
                return;
            }

            SendNegativeNotification();
        }

        /// <summary>
        /// Stops whichever run is active, checking the live test first. OK here only confirms the
        /// stop request; the STOPPED line follows from OnTestStateChanged once the stopped state is
        /// reached.
        /// </summary>
        private void ProcessStopCommand()
        {
            _notifyStop = true;

            bool wasStopped = false;
            if (TestManagerOrNull.LiveTestRunning)
            {
                wasStopped = TestManagerOrNull.StopLiveTest(true, true);
            }
            else if (TestManagerOrNull.RecomputationRunning)
            {
                wasStopped = TestManagerOrNull.StopRecomputation(true);
            }

            // If neither run was active, or the stop call returned false, ERROR is sent.
            if (wasStopped)
            {
                SendPositiveNotification();
                return;
            }

            SendNegativeNotification();
        }

        /// <summary>
        /// Sends the last computed frame. When no frame has been computed in this run, SendData
        /// falls back to the reference graph data.
        /// </summary>
        private void ProcessGetvalsCommand()
        {
            SendData(_lastComputedData);
            SendPositiveNotification();
        }

        /// <summary>
        /// Sends the frame accumulated over the run, again falling back to the reference graph data
        /// when none exists yet.
        /// </summary>
        private void ProcessGetlastCommand()
        {
            SendData(_lastKnownData);
            SendPositiveNotification();
        }

        /// <summary>
        /// The scene and camera ids were range-checked by the handler. OK is sent as soon as the
        /// capture request call returns.
        /// </summary>
        private void ProcessGetimageCommand(int sceneId, int cameraId, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                ReportInfo(
                    FormatCommandIgnored(
                        "GETIMAGE",
                        PresenterBaseStrings.apiFilePathInvalid));
                SendNegativeNotification();

                return;
            }

            TestManagerOrNull.RequestCameraViewCapture(sceneId, cameraId, path);
            SendPositiveNotification();
        }

        /// <summary>
        /// Works like GETIMAGE but requests a video sequence capture. The handler also requires a
        /// non-empty project with no test or playback running.
        /// </summary>
        private void ProcessGetvideoCommand(int sceneId, int cameraId, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                ReportInfo(
                    FormatCommandIgnored(
                        "GETVIDEO",
                        PresenterBaseStrings.apiFilePathInvalid));
                SendNegativeNotification();

                return;
            }

            TestManagerOrNull.RequestVideoSequenceCapture(sceneId, cameraId, path);
            SendPositiveNotification();
        }

        /// <summary>
        /// An empty or whitespace path gives ERROR. Otherwise the names of all units enabled in the
        /// reference graph data are passed to the CSV export, with default export parameters.
        /// </summary>
        private void ProcessExportCommand(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                ReportInfo(
                    FormatCommandIgnored(
                        "EXPORT",
                        PresenterBaseStrings.apiFilePathInvalid));
                SendNegativeNotification();

                return;
            }

            string[] enabledUnitNames =
                ProjectStorageOrNull.GetReferenceGraphData()
                                    .GetAllEnabledGraphDataUnits()
                                    .Select(item => item.ToString())
                                    .ToArray();

            TestManagerOrNull.ExportGraphDataToCsv(
                path,
                enabledUnitNames,
                new GraphDataCsvExportParameters(),
                true);
            SendPositiveNotification();
        }

        private void ProcessDetectCommand()
        {
            // Locked reference data is cleared first, through ClearAllData. DETECT, CLEAR and
            // RESETPROBES each start this way.
            if (ProjectStorageOrNull.ReferenceDataLocked)
            {
                ProjectStorageOrNull.ClearAllData(false, false);
            }

            // Marker detection runs only on the reference data of the first camera of each scene.
            ProjectStorageOrNull.SceneStorages.ForEach(sceneStorage =>
                sceneStorage.CameraStorages[0].ReferenceData.GroupingModifier.DetectMarkers());

            SendPositiveNotification();
        }

        private void ProcessClearCommand()
        {
            if (ProjectStorageOrNull.ReferenceDataLocked)
            {
                ProjectStorageOrNull.ClearAllData(false, false);
            }

            // Removes everything from the reference data of each scene's first camera.
            ProjectStorageOrNull.SceneStorages.ForEach(sceneStorage =>
                sceneStorage.CameraStorages[0].ReferenceData.RemoveEverything());

            SendPositiveNotification();
        }

        private void ProcessResetProbesCommand()
        {
            if (ProjectStorageOrNull.ReferenceDataLocked)
            {
                ProjectStorageOrNull.ClearAllData(false, false);
            }

            // Reinitializes the gauges of each scene's first camera.
            ProjectStorageOrNull.SceneStorages.ForEach(sceneStorage =>
                sceneStorage.CameraStorages[0].ReferenceData.NeckGaugeModifier.ReinitAllGauges());

            SendPositiveNotification();
        }

        /// <summary>
        /// A null scene id means the command gave no scene and is passed through unchanged. The
        /// handler does not range-check a given id.
        /// </summary>
        private void ProcessSetLengthCommand(int? sceneId, double value)
        {
            TestManagerOrNull.SetInitialLength(sceneId, value);
            SendPositiveNotification();
        }

        /// <summary>
        /// Same as SETLENGTH but for the initial width.
        /// </summary>
        private void ProcessSetWidthCommand(int? sceneId, double value)
        {
            TestManagerOrNull.SetInitialWidth(sceneId, value);
            SendPositiveNotification();
        }

        private void SendData(GraphFrameData data)
        {
            // Reads this service's stored output selection by its id and casts it to
            // GenericServiceValues, the type CreateServiceOutputValues produces.
            var outputValues =
                (GenericServiceValues)SettingsLocator.Instance.GetSettings<ComputationSettings>()
                                                     .IOServiceOutputValuesStorage.GetOutputValues(Id);
            // With no cached frame, the project's reference graph data is sent instead.
            GraphFrameData gfd = data ?? ProjectStorageOrNull.GetReferenceGraphData();
            var formatter = new OutputDataFormatter(ConcreteServiceParameters.OutputFormat);

            // In send-all mode every enabled unit's value is sent, in the order
            // GetAllEnabledGraphDataUnits returns them.
            if (outputValues.SendAll)
            {
                double?[] values = gfd.GetAllEnabledGraphDataUnits().Select(item => item.DataValue).ToArray();
                this.SendMessage(formatter.Format(values, true));
            }
            else
            {
                var selectedValues = new System.Collections.Generic.List<double?>();

                // Only stored identifiers that resolve to an enabled unit are sent, in stored
                // order. Others are skipped without a marker, so the message can carry fewer
                // values than were selected.
                foreach (GraphDataSeriesIdentifier identifier in outputValues.GetAllValues())
                {
                    string unitName = identifier.ToString();
                    if (!string.IsNullOrEmpty(unitName))
                    {
                        GraphDataUnitBase graphDataUnit = gfd.GetEnabledGraphDataUnit(unitName);
                        if (!(graphDataUnit is null))
                        {
                            selectedValues.Add(graphDataUnit.DataValue);
                        }
                    }
                }

                SendMessage(formatter.Format(selectedValues.ToArray(), true));
            }
        }

        /// <summary>
        /// Rebuilds a path that Split broke at whitespace, by joining the tokens from
        /// pathStartIndex with single spaces, turning every double quote into a space and trimming.
        /// For example, tokens "\"my" and "data.csv\"" give "my data.csv". An index past the end
        /// gives an empty string.
        /// </summary>
        private string GetPath(string[] parsedMessage, int pathStartIndex)
        {
            if (pathStartIndex >= parsedMessage.Length)
            {
                return string.Empty;
            }

            return string.Concat(parsedMessage.Skip(pathStartIndex).Select(item => item + " "))
                         .Replace('"', ' ')
                         .Trim();
        }

        /// <summary>
        /// Writes only while _logActive is set, that is, while a message different from the
        /// previous one is being handled. The log4net entry is always written in that case, and the
        /// UI entry only once the reporter is initialized.
        /// </summary>
        private void ReportInfo(string msg)
        {
            if (!_logActive)
            {
                return;
            }

            Log.Info(msg);

            if (_messageReporter.Initialized)
            {
                _messageReporter.ReportInfoSilent(msg);
            }
        }

        #region implementation of IOServiceBase<ApiServiceParameters>

        /// <inheritdoc />
        protected override void OnProjectStorageComputedDataSet(object sender, FramesEventArgs e)
        {
            // Runs whether or not the channel is open, so the frame caches stay current for
            // GETVALS and GETLAST.
            _lastComputedData = ProjectStorageOrNull.GetGraphData(e.Index);
            if (_lastKnownData is null)
            {
                // The first frame of a run becomes the accumulated frame by reference, and later
                // frames are merged into it with Update.
                _lastKnownData = _lastComputedData;
            }
            else
            {
                _lastKnownData.Update(_lastComputedData);
            }

            // In AUTO mode each computed frame is pushed immediately, as long as the channel is
            // open.
            if (IsRunning && _automaticFeedbackEnabled)
                SendData(_lastComputedData);
        }

        /// <inheritdoc />
        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            // Any state change clears the stopping flag before the IsRunning check, so a message
            // handler waiting on it is released even when the new state is not handled below.
            _testOrRecomputeStopping = false;

            if (!IsRunning)
                return;
            
            switch (e.TestState)
            {
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    // A finished run clears both frame caches and ends AUTO mode, so the next run
                    // starts without stale data.
                    _lastComputedData         = null;
                    _lastKnownData            = null;
                    _automaticFeedbackEnabled = false;

                    // STOPPED is sent at most once, and only after START, RECOMPUTE or STOP has
                    // set _notifyStop.
                    if (_notifyStop)
                    {
                        SendNotificationOfStop();
                        _notifyStop = false;
                    }

                    break;
                case DomainTestState.TestStopping:
                case DomainTestState.RecomputeStopping:
                    // While this is true, incoming messages wait at the top of the message handler
                    // until the next test state change.
                    _testOrRecomputeStopping = true;
                    break;
            }
        }

        /// <inheritdoc />
        protected override void OnWorkflowStateChanging(UiTestManager.WorkflowState state)
        {
            // Tracks playback and video saving so that START, RECOMPUTE and GETVIDEO can be
            // rejected with the PlaybackRunning condition.
            if (!IsRunning)
                return;

            switch (state)
            {
                // Starting a player or a video save both count as playback running.
                case UiTestManager.WorkflowState.PlayerStarting:
                case UiTestManager.WorkflowState.SaveVideoStarting:
                    _playbackRunning = true;
                    break;
                // Stopping either of them clears the playback flag.
                case UiTestManager.WorkflowState.PlayerStopped:
                case UiTestManager.WorkflowState.SaveVideoStopped:
                    _playbackRunning = false;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// This event handler method processes the command received from the IO aggregator. It sends feedback back
        /// to the IO aggregator if necessary.
        /// </summary>
        private void IoAggregator_MessageReceived(object sender, MsgReceivedEventArgs<string> e)
        {
            if (!IsRunning)
                return;

            // Waits in 100 ms steps on the event's thread while a test or recomputation is
            // stopping, so the command is checked against the state that follows the stop.
            while (_testOrRecomputeStopping)
            {
                Thread.Sleep(100);
            }

            lock (_lock)
            {
                // Only a message that differs from the previous one enables logging for this pass.
                if (e.Message != _lastMessage)
                {
                    _lastMessage = e.Message;
                    _logActive   = true;
                }

                ReportInfo($"{PresenterBaseStrings.apiCommand} {PresenterBaseStrings.apiReceived} - {e.Message}");

                // Split with no arguments breaks on any whitespace, and the first token is the
                // command, matched case-sensitively. An empty line yields one empty token, which
                // falls to the default case and gets UNKNOWN.
                string[] parsedMessage = e.Message.Trim().Split();
                string   cmd           = parsedMessage[0];

                switch (cmd)
                {
                    case "LISTPROJECTS":
                    {
                        // Without an argument the path is empty, which is not rooted, so an open
                        // project is needed and its directory is listed.
                        string path = parsedMessage.Length > 1
                            ? GetPath(parsedMessage, 1)
                            : string.Empty;

                        // An absolute path can be listed with no project open.
                        InvalidityConditions invalidityConds = Path.IsPathRooted(path)
                            ? InvalidityConditions.None
                            : InvalidityConditions.ProjectClosed;

                        if (!CheckCommandValidity(cmd, invalidityConds, null))
                            break;

                        ProcessListProjectsCommand(path);
                    }

                    break;
                    case "LOAD":
                    {
                        // A project file cannot be loaded while a test or recomputation runs, and
                        // a relative path also needs an open project to resolve against.
                        InvalidityConditions invalidityConds = InvalidityConditions.TestRunning;
                        string               path            = GetPath(parsedMessage, 1);

                        if (!Path.IsPathRooted(path))
                            invalidityConds |= InvalidityConditions.ProjectClosed;

                        if (!CheckCommandValidity(cmd, invalidityConds, null))
                            break;

                        ProcessLoadCommand(path);
                    }

                    break;
                    case "START":
                    {
                        // The state checks run before the mode word is read. With no project open,
                        // even a bad mode gets INVALID rather than ERROR.
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.TestRunning
                                | InvalidityConditions.PlaybackRunning
                                | InvalidityConditions.RunIsNotAllowed,
                                LicensedBoolFeature.MainForm_RunTest))
                            break;

                        // A missing mode becomes an empty string, which ProcessStartCommand
                        // answers with ERROR.
                        string mode = parsedMessage.Length > 1 ? parsedMessage[1] : string.Empty;
                        ProcessStartCommand(mode);
                    }

                    break;
                    case "RECOMPUTE":
                    {
                        // RECOMPUTE has the same checks as START, but uses the recompute UI state
                        // and licence feature.
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.TestRunning
                                | InvalidityConditions.PlaybackRunning
                                | InvalidityConditions.RecomputeIsNotAllowed,
                                LicensedBoolFeature.MainForm_RecomputeTest))
                            break;

                        ProcessRecomputeCommand();
                    }

                    break;
                    case "STOP":
                    {
                        // STOP needs an open project and a running live test or recomputation.
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.TestNotRunning,
                                null))
                            break;

                        ProcessStopCommand();
                    }

                    break;
                    case "GETVALS":
                    {
                        // GETVALS and GETLAST need a running test or recomputation and are refused
                        // in AUTO mode, where frames are already pushed.
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.TestNotRunning
                                | InvalidityConditions.AutoFeedback,
                                null))
                            break;

                        ProcessGetvalsCommand();
                    }

                    break;
                    case "GETLAST":
                    {
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.TestNotRunning
                                | InvalidityConditions.AutoFeedback,
                                null))
                            break;

                        ProcessGetlastCommand();
                    }

                    break;
                    case "GETIMAGE":
                    case "GETVIDEO":
                    {
                        // GETIMAGE only needs a project with at least one scene. GETVIDEO also
                        // needs a non-empty project and no running test or playback.
                        InvalidityConditions invalidityConds = InvalidityConditions.ProjectClosed
                                                               | InvalidityConditions.NullCameraProject;
                        if (cmd == "GETIMAGE"
                                ? !CheckCommandValidity(cmd, invalidityConds, null)
                                : !CheckCommandValidity(
                                    cmd,
                                    invalidityConds
                                        | InvalidityConditions.ProjectEmpty
                                        | InvalidityConditions.TestRunning
                                        | InvalidityConditions.PlaybackRunning,
                                    null))
                            break;

                        // The arguments are an optional scene id, an optional camera id and then
                        // the path. A token is taken as an id only if at least one more token
                        // follows it, so the last token always belongs to the path. For example,
                        // "GETIMAGE 1 2 out.png" gives scene 1, camera 2 and path out.png.
                        int i          = 1;
                        int sceneId    = 0;
                        int cameraId   = 0;
                        bool hasScene  = false;
                        bool hasCamera = false;

                        if (i + 1 < parsedMessage.Length)
                        {
                            try
                            {
                                // A token that throws FormatException ends id parsing, and the
                                // path then starts at that token. The scene id, if parsed, is
                                // kept.
                                sceneId = parsedMessage[i].ConvertTo<int>();
                                hasScene = true;
                                i++;
                                if (i + 1 < parsedMessage.Length)
                                {
                                    cameraId = parsedMessage[i].ConvertTo<int>();
                                    hasCamera = true;
                                    i++;
                                }
                            }
                            catch (FormatException)
                            {}
                        }

                        // In a project with one scene, a single number is read as a camera id. For
                        // example, "GETIMAGE 1 x.png" there gives scene 0, camera 1.
                        if (!hasCamera && hasScene && ProjectStorageOrNull.SceneStorages.Count == 1)
                        {
                            cameraId  = sceneId;
                            sceneId   = 0;
                            hasScene  = false;
                            hasCamera = true;
                        }

                        // A given scene id must be within the scene list. With no id, the default
                        // scene 0 is allowed only when the project has at most one scene.
                        if (hasScene
                            ? (sceneId < 0 || sceneId >= ProjectStorageOrNull.SceneStorages.Count)
                            : ProjectStorageOrNull.SceneStorages.Count > 1)
                        {
                            ReportInfo(
                                FormatCommandIgnored(cmd, PresenterBaseStrings.apiSceneIdInvalid));
                            SendNegativeNotification();
                            break;
                        }

                        ISceneStorage sceneStorage = ProjectStorageOrNull.SceneStorages[sceneId];
                        // A stereo scene accepts one camera index beyond its camera storages. For
                        // example, with 2 storages the ids 0 to 2 are valid.
                        int           camerasCount = sceneStorage is StereoSceneStorage
                            ? sceneStorage.CameraStorages.Count + 1
                            : sceneStorage.CameraStorages.Count;

                        // A given camera id must be below that count. With no id, camera 0 is
                        // allowed only when the scene has at most one camera storage.
                        if (hasCamera
                            ? (cameraId < 0 || cameraId >= camerasCount)
                            : sceneStorage.CameraStorages.Count > 1)
                        {
                            ReportInfo(
                                FormatCommandIgnored(cmd, PresenterBaseStrings.apiCameraIdInvalid));
                            SendNegativeNotification();
                            break;
                        }

                        // The path starts after whichever ids were consumed. An empty path is
                        // answered with ERROR by the Process methods.
                        string path = GetPath(parsedMessage, i);

                        if (cmd == "GETIMAGE")
                        {
                            ProcessGetimageCommand(sceneId, cameraId, path);
                        }
                        else
                        {
                            ProcessGetvideoCommand(sceneId, cameraId, path);
                        }
                    }

                    break;
                    case "EXPORT":
                    {
                        // EXPORT needs an open, non-empty project with no test or recomputation
                        // running.
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.ProjectEmpty
                                | InvalidityConditions.TestRunning,
                                null))
                            break;
                        string path = GetPath(parsedMessage, 1);
                        ProcessExportCommand(path);
                    }

                    break;
                    case "DETECT":
                    {
                        // DETECT and CLEAR are refused in calibration projects and also depend on
                        // the coordinate system and probes licence feature.
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.CalibrationProject
                                | InvalidityConditions.NullCameraProject
                                | InvalidityConditions.TestRunning,
                                LicensedBoolFeature.SceneForm_CoordSystemAndProbesPanel))
                            break;

                        ProcessDetectCommand();
                    }

                    break;
                    case "CLEAR":
                    {
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.CalibrationProject
                                | InvalidityConditions.NullCameraProject
                                | InvalidityConditions.TestRunning,
                                LicensedBoolFeature.SceneForm_CoordSystemAndProbesPanel))
                            break;

                        ProcessClearCommand();
                    }

                    break;
                    case "RESETPROBES":
                    {
                        // RESETPROBES has the same state checks as DETECT, but no calibration or
                        // licence check.
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.NullCameraProject
                                | InvalidityConditions.TestRunning,
                                null))
                            break;

                        ProcessResetProbesCommand();
                    }

                    break;
                    case "SETLENGTH":
                    {
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.NullCameraProject
                                | InvalidityConditions.TestRunning,
                                null))
                            break;

                        // An optional scene id may come before the value, and a token is tried as
                        // a scene id only when another token follows. For example, "SETLENGTH 2
                        // 10.5" gives scene 2 and length 10.5, while "SETLENGTH 10.5" leaves the
                        // scene null.
                        int    i       = 1;
                        int?   sceneId = null;
                        double? value;

                        if (i + 1 < parsedMessage.Length)
                        {
                            try
                            {
                                sceneId = parsedMessage[i].ConvertTo<int>();
                                i++;
                            }
                            catch (FormatException)
                            {}
                        }

                        // A missing value, or one that converts to null, is answered with ERROR.
                        // Tokens after the value are ignored.
                        value = i >= parsedMessage.Length ? null : parsedMessage[i].ConvertToNullable<double>();

                        if (!value.HasValue)
                        {
                            ReportInfo(
                                FormatCommandIgnored(cmd, PresenterBaseStrings.apiLengthInvalid));
                            SendNegativeNotification();
                            break;
                        }

                        ProcessSetLengthCommand(sceneId, value.Value);
                    }

                    break;
                    case "SETWIDTH":
                    {
                        if (!CheckCommandValidity(
                                cmd,
                                InvalidityConditions.ProjectClosed
                                | InvalidityConditions.NullCameraProject
                                | InvalidityConditions.TestRunning,
                                null))
                            break;

                        // Parsed the same way as SETLENGTH, with the width-specific reason on
                        // failure.
                        int    i       = 1;
                        int?   sceneId = null;
                        double? value;

                        if (i + 1 < parsedMessage.Length)
                        {
                            try
                            {
                                sceneId = parsedMessage[i].ConvertTo<int>();
                                i++;
                            }
                            catch (FormatException)
                            {}
                        }

                        value = i >= parsedMessage.Length ? null : parsedMessage[i].ConvertToNullable<double>();

                        if (!value.HasValue)
                        {
                            ReportInfo(
                                FormatCommandIgnored(cmd, PresenterBaseStrings.apiWidthInvalid));
                            SendNegativeNotification();
                            break;
                        }

                        ProcessSetWidthCommand(sceneId, value.Value);
                    }

                    break;
                    default:
                        // Any command word not matched above, including an empty line, is logged
                        // as not recognized and answered with UNKNOWN.
                        ReportInfo(
                            $"{PresenterBaseStrings.apiCommand} {cmd} {PresenterBaseStrings.apiNotRecognized}");
                        SendMessage("UNKNOWN\r\n");
                        break;
                }

                // Clearing the flag means a repeat of the same message stays unlogged, since only
                // a differing message sets it again.
                _logActive = false;
            }
        }
    }
}
