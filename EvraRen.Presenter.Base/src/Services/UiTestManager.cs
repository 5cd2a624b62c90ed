/*
 * Sits between the GUI and the domain test manager: it forwards test-state, failure and progress
 * events, checks UI state, license and responsiveness before starting or stopping live tests and
 * recomputation, and reports outcomes through the message reporter. Exports, report generation and
 * buffered-frame saving run inside RunBlockingWithReporting, and their exceptions are turned into
 * error messages. Video saving runs on a background task that seeks the shown-frames manager frame
 * by frame, grabs the displayed canvas image and writes it, checking a stop flag that
 * StopVideoSequence sets. Report generation needs both image-provider setters to have been called
 * first. Workflow transitions such as player or video start and stop are raised through
 * WorkflowStateChanging under a shared lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ManagedIO;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Export;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.ReportGenerator;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base.Services
{
    /// <summary>
    /// Provides high-level GUI-specific test management.
    /// </summary>
    public sealed class UiTestManager : SingleDisposeThreadInstanceObject
    {
        /// <summary>
        /// Workflow steps announced to WorkflowStateChanging subscribers; each value is raised by
        /// exactly one of the Prepare, Finalize or Notify methods below.
        /// </summary>
        public enum WorkflowState
        {
            PlayerStarting,
            PlayerStopped,
            SaveVideoStarting,
            SaveVideoStopped,
            HighSpeedDownloadCompleted,
            DataImported
        };

        public delegate void WorkflowStateEventHandler(WorkflowState state);

        /// <summary>
        /// Raised by RequestCameraViewCapture and RequestVideoSequenceCapture; the first argument
        /// of the event args is true for a single image and false for a video sequence.
        /// </summary>
        public event EventHandler<CaptureRequestedEventArgs> CaptureRequested;
        /// <summary>
        /// These four events keep no handlers of their own: add and remove go straight to the
        /// domain test manager, which is looked up again through the domain services on every add
        /// or remove.
        /// </summary>
        public event EventHandler<TestStateEventArgs> TestStateChanging
        {
            add { TestManager.TestStateChanging += value; }
            remove { TestManager.TestStateChanging -= value; }
        }
        public event EventHandler<TestStateEventArgs> TestStateChanged
        {
            add { TestManager.TestStateChanged += value; }
            remove { TestManager.TestStateChanged -= value; }
        }
        public event EventHandler<FailedEventArgs> ComputationFailedAsync
        {
            add { TestManager.ComputationFailedAsync += value; }
            remove { TestManager.ComputationFailedAsync -= value; }
        }
        public event EventHandler<IdentifiedProgressEventArgs> LongOperationProgressed
        {
            add { TestManager.LongOperationProgressed += value; }
            remove { TestManager.LongOperationProgressed -= value; }
        }
        /// <summary>
        /// Raised with _thisLock held, on whichever thread called the transition method; during
        /// video saving that is the background task's thread.
        /// </summary>
        public event WorkflowStateEventHandler WorkflowStateChanging;

        private readonly IMessageReporter _messageReporter;
        private readonly ProjectDomainServices _projectDomainServices;
        private readonly ShownFramesManager _shownFramesManager;
        private readonly UiStateManager _uiStateManager;

        /// <summary>
        /// Both provider collections stay null until their setters are called, and GenerateReport
        /// refuses to run while either is null.
        /// </summary>
        private IReadOnlyCollection<IDisplayedChartImageProvider> _graphImageProviders;
        private IReadOnlyCollection<IDisplayedCanvasImageProvider> _canvasImageProviders;
        /// <summary>
        /// Non-null only while a timer-driven live test runs: created in StartLiveTest and disposed
        /// and cleared in StopLiveTest.
        /// </summary>
        private MeasurementRecordingTimerService _timerServiceOrNull;
        /// <summary>
        /// Shared by all workflow transition methods so that only one WorkflowStateChanging raise
        /// at a time runs across threads.
        /// </summary>
        private readonly object _thisLock = new object();
        /// <summary>
        /// Stop flag for the video loop: cleared when SaveVideoSequence starts an export, set by
        /// StopVideoSequence, and checked before each frame, so a stop takes effect after the frame
        /// currently being written.
        /// </summary>
        private bool _videoStopRequested;

        #region (De-)Construction & Initialization

        internal UiTestManager(IMessageReporter msgReporter,
            ProjectDomainServices projectDomainServices, UiStateManager uiStateManager,
            ShownFramesManager shownFramesManager)
            : base(ThreadAccessCheckerMode.CheckLockedThread)
        {
            // Every dependency is required, and all four checks run before any field is assigned.
            if (msgReporter == null) throw new ArgumentNullException("msgReporter");
            if (projectDomainServices == null) throw new ArgumentNullException("projectDomainServices");
            if (uiStateManager == null) throw new ArgumentNullException("uiStateManager");
            if (shownFramesManager == null) throw new ArgumentNullException("shownFramesManager");

            _messageReporter = msgReporter;
            _projectDomainServices = projectDomainServices;
            _uiStateManager = uiStateManager;
            _shownFramesManager = shownFramesManager;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read through the domain services on each access rather than cached, so every call uses
        /// the manager those services hold at that moment.
        /// </summary>
        private DomainTestManager TestManager
        {
            get { return _projectDomainServices.TestManager; }
        }

        private ProjectStorage ProjectStorage
        {
            get { return _projectDomainServices.ProjectStorage; }
        }

        /// <summary>
        /// Null when no camera set is opened, which makes GetTotalEstimatedDataFlowRateMBperS
        /// return null.
        /// </summary>
        private OpenedCameraSet CameraSetOrNull
        {
            get { return ProjectStorage.CameraSet; }
        }

        public bool LiveTestRunning
        {
            get { return TestManager.LiveTestRunning; }
        }

        public bool RecomputationRunning
        {
            get { return TestManager.RecomputationRunning; }
        }

        #endregion

        #region Public methods

        public void SetGraphImageProviders(IReadOnlyCollection<IDisplayedChartImageProvider> graphImageProviders)
        {
            _graphImageProviders = graphImageProviders;
        }

        public void SetCanvasImageProviders(IReadOnlyCollection<IDisplayedCanvasImageProvider> canvasImageProviders)
        {
            _canvasImageProviders = canvasImageProviders;
        }

        /// <summary>
        /// Clears the active primitive type and probe pairing in every scene, touching only the
        /// reference data of the first camera storage, as the initial length and width setters
        /// below also do.
        /// </summary>
        public void UncheckRefDataModifiersForAllScenes()
        {
            foreach (ISceneStorage sceneStorage in ProjectStorage.SceneStorages)
            {
                ReferenceTrackedData referenceData = sceneStorage.CameraStorages[0].ReferenceData;
                referenceData.ActivePrimitiveType = PrimitiveType.None;
                referenceData.IsProbePairingActive = false;
            }
        }

        /// <summary>
        /// The only export whose success message follows a silent flag; the area exports always
        /// call ReportInfo directly. Exceptions from the exporter are caught inside the block and
        /// reported as errors, so none reach the caller.
        /// </summary>
        public void ExportGraphDataToCsv(string csvFilePath, IReadOnlyList<string> selectedSeries, GraphDataCsvExportParameters parameters, bool reportSilent)
        {
            _messageReporter.RunBlockingWithReporting(() =>
            {
                try
                {
                    // A new exporter is built over the current project storage for each export
                    // call.
                    var exporter = new DataExporter(ProjectStorage);
                    exporter.ExportGraphDataToCsv(selectedSeries, csvFilePath, parameters);
                    ReportInfo(reportSilent, PresenterBaseStrings.dataExportedInfo);
                }
                catch (Exception err)
                {
                    _messageReporter.ReportError(PresenterBaseStrings.failedToExportError, err);
                }
            });
        }

        /// <summary>
        /// Follows the same pattern as the graph export: a fresh exporter per call, with failures
        /// reported rather than thrown.
        /// </summary>
        public void ExportAreaToCsv(string csvFilePath, string selectedAreaName, AreaDataCsvExportParameters parameters)
        {
            _messageReporter.RunBlockingWithReporting(() =>
            {
                try
                {
                    var exporter = new DataExporter(ProjectStorage);
                    exporter.ExportAreaToCsv(selectedAreaName, csvFilePath, parameters);
                    _messageReporter.ReportInfo(PresenterBaseStrings.dataExportedInfo, true);
                }
                catch (Exception err)
                {
                    _messageReporter.ReportError(PresenterBaseStrings.failedToExportError, err);
                }
            });
        }

        public void ExportAreaToStl(string stlFilePath, string selectedAreaName, AreaDataStlExportParameters parameters)
        {
            // Checked before entering the reporting block, so a missing mark reaches the caller as
            // an exception rather than as a reported error; the mark's value then selects the time
            // slice the area is exported at.
            if (!ProjectStorage.TimeSliceMark.HasValue)
            {
                throw new InvalidOperationException("Time slice mark is not specified!");
            }

            _messageReporter.RunBlockingWithReporting(() =>
            {
                try
                {
                    var exporter = new DataExporter(ProjectStorage);
                    exporter.ExportAreaToStl(selectedAreaName, ProjectStorage.TimeSliceMark.Value, stlFilePath, parameters);
                    _messageReporter.ReportInfo(PresenterBaseStrings.dataExportedInfo, true);
                }
                catch (Exception err)
                {
                    _messageReporter.ReportError(PresenterBaseStrings.failedToExportError, err);
                }
            });
        }

        public void ExportAreaToVtk(string filePath, string selectedAreaName)
        {
            // Has the same precondition as the STL export, and a missing mark is likewise thrown
            // to the caller.
            if (!ProjectStorage.TimeSliceMark.HasValue)
            {
                throw new InvalidOperationException("Time slice mark is not specified!");
            }

            _messageReporter.RunBlockingWithReporting(() =>
            {
                try
                {
                    var exporter = new DataExporter(ProjectStorage);
                    exporter.ExportAreaToVtk(selectedAreaName, ProjectStorage.TimeSliceMark.Value, filePath);
                    _messageReporter.ReportInfo(PresenterBaseStrings.dataExportedInfo, true);
                }
                catch (Exception err)
                {
                    _messageReporter.ReportError(PresenterBaseStrings.failedToExportError, err);
                }
            });
        }

        public void GenerateReport(string pdfFilePath, string headerImagePath, string projectNotes)
        {
            // Only null fails this check; empty provider collections pass and are handed to the
            // PDF generator as they are.
            if (_graphImageProviders == null || _canvasImageProviders == null)
            {
                throw new InvalidOperationException("Image providers must be registered properly " +
                                                    "before generating reports!");
            }

            _messageReporter.RunBlockingWithReporting(() =>
            {
                try
                {
                    ReportGeneratorPdf.GenerateReport(pdfFilePath, headerImagePath, projectNotes,
                        _graphImageProviders, _canvasImageProviders);
                    // Reached only after the PDF was written; if starting the process throws, the
                    // catch reports a report-generation error and the success message is skipped.
                    Process.Start(pdfFilePath);
                    _messageReporter.ReportInfo(PresenterBaseStrings.reportGeneratedInfo, true);
                }
                catch (Exception err)
                {
                    _messageReporter.ReportError(PresenterBaseStrings.failedToGenerateReportError, err);
                }
            });
        }

        /// <summary>
        /// Writes currently buffered frames to proper destinations (if any), and nothing otherwise.
        /// Does not care if computation is in progress, or even if computation pipeline is running at all.
        /// </summary>
        public void SaveBufferedFramesIfAny()
        {
            // An empty buffer returns before the progress handler is attached and before anything
            // is reported.
            if (ProjectStorage.FrameStorage.IsBufferEmpty)
            {
                // don't needlessly clutter the reporting & LM ;--)
                return;
            }

            // Progress from the test manager is routed to UpdatePercentageProgress only for the
            // duration of the save, and the handler is detached once the reporting call returns.
            TestManager.LongOperationProgressed += UpdatePercentageProgress;

            _messageReporter.RunBlockingWithReporting(
                () =>
                {
                    TestManager.SaveCurrentlyBufferedFrames();
                    _messageReporter.ReportInfoSilent(PresenterBaseStrings.bufferedImagesSavedInfo, true);
                },
                PresenterBaseStrings.savingBufferedImagesInfo);

            TestManager.LongOperationProgressed -= UpdatePercentageProgress;
        }

        public void WaitForLiveData()
        {
            TestManager.WaitForLiveData();
        }

        public void StartAllCameras()
        {
            TestManager.StartAllCameras();
        }

        public void StopAllCameras()
        {
            TestManager.StopAllCameras();
        }

        public void SaveVideoSequence(SaveVideoInfo saveVideoInfo, IDisplayedCanvasImageProvider imageProvider)
        {
            // Argument checks run synchronously on the caller's thread, before any background work
            // starts.
            if (string.IsNullOrWhiteSpace(saveVideoInfo.VideoFilePath))
            {
                throw new ArgumentException("Valid video file path must be specified.",
                    "saveVideoInfo");
            }

            if (saveVideoInfo.FrameStep <= 0)
            {
                throw new ArgumentOutOfRangeException("saveVideoInfo",
                    "Valid frame step must be specified.");
            }

            if (imageProvider == null)
            {
                throw new ArgumentNullException("imageProvider");
            }

            // Nothing is written when the project is empty or the range holds a single frame: with
            // RangeStart equal to RangeEnd the method returns without creating a video file.
            if (ProjectStorage.IsEmpty || saveVideoInfo.RangeStart == saveVideoInfo.RangeEnd)
            {
                return;
            }

            // Reset before the task starts, so a stop requested during an earlier export does not
            // cancel this one.
            _videoStopRequested = false;

            // The caller returns at once, while workflow state changes, seeking and writing all
            // run on a thread-pool thread.
            Task.Run(() => // process as an asynchronous task
            {
                _messageReporter.ReportInfoSilent(PresenterBaseStrings.videoSequenceExporting, true);
                // Raises SaveVideoStarting, and FinalizeVideoSaving later raises SaveVideoStopped
                // either at the end of the task or in the fault continuation.
                PrepareForVideoSaving();

                // check for empty data
                bool hasComputedData = ProjectStorage.CheckRangeForComputedData(
                    saveVideoInfo.RangeStart, saveVideoInfo.RangeEnd);

                // create video sequence file (XVID codec)
                int fourCC = SimpleVideoWriter.FourCC((sbyte)'x', (sbyte)'v', (sbyte)'i', (sbyte)'d');
                // The video frame size is taken once, from the displayed image before the loop
                // starts.
                Size imageSize = imageProvider.GetDisplayedImageSize;
                var videoWriter = new SimpleVideoWriter(saveVideoInfo.VideoFilePath, fourCC, saveVideoInfo.FPS,
                    imageSize, true);

                using (videoWriter)
                {
                    // process all frames in the specified range
                    int iFrame = saveVideoInfo.RangeStart;
                    // Frames are visited from RangeStart in steps of FrameStep, up to and
                    // including RangeEnd. For example, RangeStart 10, RangeEnd 20 and FrameStep 4
                    // visit 10, 14 and 18, and the step to 22 ends the loop; the stop flag is
                    // checked before each frame.
                    while (iFrame <= saveVideoInfo.RangeEnd && !_videoStopRequested)
                    {
                        // With OnlyComputedFrames set and at least one computed frame in the
                        // range, frames without computed data are skipped. If the range has no
                        // computed data at all, every visited frame is written, as if the option
                        // were off.
                        if ((!saveVideoInfo.OnlyComputedFrames || !hasComputedData)
                            || ProjectStorage.CheckMomentForComputedData(iFrame))
                        {
                            // in case we do not ask for only computed data, or if they are entirely missing
                            // (-> processed as non-computed data), 
                            // or if the frame is computed, save it 
                            _shownFramesManager.SeekToFrame(iFrame, true);
                            // The displayed image is acquired after the seek and disposed right
                            // after it is written; a null image skips that frame without ending
                            // the loop.
                            using (var img = imageProvider.AcquireDisplayedImage(false))
                            {
                                if (img != null)
                                {
                                    videoWriter.Write(img);
                                }
                            }
                        }

                        iFrame += saveVideoInfo.FrameStep;
                    }
                }

                // return to the original view in the end
                _shownFramesManager.SeekToReference();

                // return to the original mode
                FinalizeVideoSaving();

                // Reached both when the loop finished and when it was stopped early, so a stopped
                // export also reports the file path as exported.
                _messageReporter.ReportInfoSilent(PresenterBaseStrings.videoSequenceExportedto + saveVideoInfo.VideoFilePath, true);
            }).ContinueWith(t =>
            {
                // return to the original mode and report why the sequence was not completed
                FinalizeVideoSaving();
                // Runs only when the task faulted; it raises SaveVideoStopped and reports the
                // innermost exception taken from the aggregate.
                _messageReporter.ReportError(PresenterBaseStrings.failedToExportError, t.Exception.GetBaseException());
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Only sets the flag; the running export sees it at its next loop check, then still seeks
        /// back to the reference, finalizes and reports completion.
        /// </summary>
        public void StopVideoSequence()
        {
            _videoStopRequested = true;
        }

        public void RequestCameraViewCapture(int sceneId, int cameraId, string imageFilePath)
        {
            CaptureRequested.SafeInvoke(this, new CaptureRequestedEventArgs(true, sceneId, cameraId,
                imageFilePath));
        }

        public void RequestVideoSequenceCapture(int sceneId, int cameraId, string videoFilePath)
        {
            CaptureRequested.SafeInvoke(this, new CaptureRequestedEventArgs(false, sceneId, cameraId,
                videoFilePath));
        }

        /// <summary>
        /// Returns null when there is no camera set or in snap mode, and 0 when frames are not
        /// saved or the mode records nothing. Otherwise it returns the sum over all cameras; in
        /// timer mode each camera's rate is computed from the timer interval and batch size.
        /// </summary>
        public double? GetTotalEstimatedDataFlowRateMBperS()
        {
            if (CameraSetOrNull == null) return null;

            // Settings are read fresh on every call, so the result follows the current live-test
            // parameters.
            LiveTestParameters testParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;

            if (!testParams.FramesSaved)
            {
                return 0.0;
            }

            IReadOnlyList<CameraDataFlowInfo> flowInfos = CameraSetOrNull.GetTotalEstimatedDataFlowInfos();
            switch (testParams.RunMode)
            {
                case LiveTestRunMode.RunAndNotAppend:
                case LiveTestRunMode.IndefinitelyCircularBuffer:
                    return flowInfos.Sum(info => info.GetDataFlowMBperS());

                case LiveTestRunMode.RunWithTimer:
                    return flowInfos.Sum(info => info.GetDataFlowMBperSForBatches(
                        testParams.TimerIntervalMinutes, testParams.BatchSizeFrames));

                case LiveTestRunMode.RunInSnapMode:
                    return null;

                case LiveTestRunMode.RunWithoutRecording:
                    return 0.0;

                default:
                    throw new InvalidOperationException("Specified LiveTestRunMode not supported.");
            }
        }

        /// <summary>
        /// Returns true only when the test manager accepted the change. An
        /// InvalidOperationException is shown as a warning with its own message and any other
        /// exception as an error, and both cases return false.
        /// </summary>
        public bool SetCameraSynchronization(bool enableSync, CameraSyncParameters syncParameters)
        {
            try
            {
                TestManager.SetCameraSynchronization(enableSync, syncParameters);
                _messageReporter.ReportInfo(
                    String.Format(PresenterBaseStrings.enableDisableCameraSync,
                        enableSync ? PresenterBaseStrings.enabledStr : PresenterBaseStrings.disabledStr), true);
                return true;
            }
            catch (InvalidOperationException opErr)
            {
                _messageReporter.ReportWarning(opErr.Message, true);
            }
            catch (Exception err)
            {
                _messageReporter.ReportError(PresenterBaseStrings.enableDisableCameraSyncError, err);
            }

            return false;
        }

        /// <summary>
        /// Forwards the percentage to the reporter, then, only when time remains, adds a
        /// remaining-time message in minutes and seconds; for an integer value of 125 seconds the
        /// format receives 2 and 5.
        /// </summary>
        private void UpdatePercentageProgress(object sender, IdentifiedProgressEventArgs e)
        {
            _messageReporter.ReportOperationProgress(e.PercentageCompleted);

            if (e.RemainingTimeSeconds <= 0) return;

            string infoText = PresenterBaseStrings.remainingTimeInfo + " ";
            infoText += string.Format(PresenterBaseStrings.minSecFormat, e.RemainingTimeSeconds / 60,
                e.RemainingTimeSeconds % 60);

            _messageReporter.ReportInfoSilent(infoText, false);
        }

        #endregion

        /// <summary>
        /// This class releases nothing on disposal.
        /// </summary>
        protected override void DisposeManagedResources() { }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, so only one reason is
        /// reported: the UI-state message first, then the license, then responsiveness. Returning
        /// false means nothing was started.
        /// </summary>
        public bool StartLiveTest(bool startTestRig, bool silentReport)
        {
            #region Validation

            string errorsList = null;

            // don't allow to run test if something is already running
            string canExecValue = _uiStateManager.CurrentState.IsRunTestExecutingEnabled;
            if (!string.IsNullOrEmpty(canExecValue))
            {
                errorsList = canExecValue;
            }
            // then check the license
            else if (!RegistrationManager.Instance.IsLiveTestEnabled)
            {
                errorsList = PresenterBaseStrings.runTestIsNotSupportedWarning;
            }
            // also check that the app is responsive
            else if (!_messageReporter.Responsive)
            {
                errorsList = PresenterBaseStrings.applicationUnresponsive;
            }

            if (!string.IsNullOrEmpty(errorsList))
            {
                ReportInfo(silentReport, errorsList);
                return false;
            }

            #endregion

            // first report the potentially long action
            LiveTestParameters testParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
            // Timer mode does not start the test directly: a timer service is created with the
            // test manager and the rig flag, and a second start while a service exists throws.
            if (testParams.RunMode != LiveTestRunMode.RunWithTimer)
            {
                TestManager.StartLiveTest(startTestRig, silentReport);
            }
            else
            {
                if (_timerServiceOrNull != null) throw new InvalidOperationException("Timer already started.");
                _timerServiceOrNull = new MeasurementRecordingTimerService(_messageReporter,
                    TestManager, startTestRig);
            }

            // notify when the action is complete (may not be complete, computation thread continues to compute in background)
            errorsList = PresenterBaseStrings.testStartedInfo + " (";
            // The success message reuses errorsList; with frames saved it reads as testStartedInfo
            // followed by framesSavedInfo in parentheses, while RunWithoutRecording ignores
            // FramesSaved.
            if (testParams.RunMode != LiveTestRunMode.RunWithoutRecording)
            {
                errorsList += testParams.FramesSaved
                    ? PresenterBaseStrings.framesSavedInfo
                    : PresenterBaseStrings.framesNotSavedInfo;
            }
            else
            {
                errorsList += PresenterBaseStrings.withoutRecordingDataInfo;
            }
            errorsList += ")";
            // Progress auto-reporting starts only after the test or timer has been started, just
            // before the started message is posted.
            _messageReporter.StartProgressAutoReporting();
            _messageReporter.ReportInfoSilent(errorsList, true);

            return true;
        }

        /// <summary>
        /// Unlike StartLiveTest, both checks always run and their messages are joined, so a test
        /// that is not running on an unresponsive app reports both reasons.
        /// </summary>
        public bool StopLiveTest(bool stopTestRig, bool silentReport)
        {
            #region Validation

            string errorsList = "";

            // validation steps only make sense if the test rig is specified
            if (!TestManager.LiveTestRunning)
            {
                errorsList += PresenterBaseStrings.testIsNotRunningWarning + Environment.NewLine;
            }

            if (!_messageReporter.Responsive)
            {
                errorsList += PresenterBaseStrings.applicationUnresponsive;
            }

            if (!string.IsNullOrEmpty(errorsList))
            {
                ReportInfo(silentReport, errorsList);
                return false;
            }
            #endregion

            LiveTestParameters testParams = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
            // The run mode is read again here, so timer-mode tests are stopped by disposing the
            // timer service instead of through the test manager; the stopping notice is shown only
            // on the direct path.
            if (testParams.RunMode != LiveTestRunMode.RunWithTimer)
            {
                // first notify
                _messageReporter.ReportInfoSilent(PresenterBaseStrings.stoppingTestInfo, true);

                // start the action
                TestManager.StopLiveTest(stopTestRig, silentReport);
            }
            else
            {
                // timer already started
                if (_timerServiceOrNull == null) throw new InvalidOperationException("Timer not started.");
                // Cleared after disposal so that a following timer-mode start can create a new
                // service without throwing.
                _timerServiceOrNull.Dispose();
                _timerServiceOrNull = null;
            }

            return true;
        }

        public void ResumePausedLiveTest()
        {
            TestManager.ResumePausedLiveTest();
        }

        /// <summary>
        /// Chooses between a silent and a normal info report; both calls pass true as the second
        /// argument.
        /// </summary>
        private void ReportInfo(bool silentReport, string infoMsg)
        {
            if (silentReport)
                _messageReporter.ReportInfoSilent(infoMsg, true);
            else
                _messageReporter.ReportInfo(infoMsg, true);
        }

        /// <summary>
        /// Collects every failing reason, each but the last followed by a newline, before refusing.
        /// The false first argument passed to the test manager is what separates this method from
        /// StartPostProcessing, which passes true.
        /// </summary>
        public bool StartRecomputation(bool silentReport)
        {
            #region Validation

            string errorsList = "";

            // don't allow to run recompute if something is already running
            string canExecValue = _uiStateManager.CurrentState.IsRecomputeExecutingEnabled;
            if (!string.IsNullOrEmpty(canExecValue))
            {
                errorsList += canExecValue + Environment.NewLine;
            }

            // first check the license
            if (!RegistrationManager.Instance.IsRecomputationEnabled)
            {
                errorsList += PresenterBaseStrings.recomputeIsNotSupportedWarning + Environment.NewLine;
            }
            // also check that the app is responsive
            if (!_messageReporter.Responsive)
            {
                errorsList += PresenterBaseStrings.applicationUnresponsive;
            }

            if (!string.IsNullOrEmpty(errorsList))
            {
                ReportInfo(silentReport, errorsList);
                return false;
            }

            #endregion

            // first report the potentially long action
            TestManager.StartRecomputation(false, silentReport);

            // and then report a moment after the action complete
            _messageReporter.ReportInfoSilent(PresenterBaseStrings.recomputationStartedInfo, true);
            return true;
        }

        /// <summary>
        /// Checked only against the UI state's message, with no license or responsiveness check,
        /// then starts the same recomputation with the first argument set to true.
        /// </summary>
        public bool StartPostProcessing(bool silentReport)
        {
            // validation first

            string errorsList = _uiStateManager.CurrentState.IsPostProcessingExecutingEnabled;
            if (!string.IsNullOrEmpty(errorsList))
            {
                ReportInfo(silentReport, errorsList);
                return false;
            }

            // first report the potentially long action
            TestManager.StartRecomputation(true, silentReport);

            // and then report a moment after the action complete
            _messageReporter.ReportInfoSilent(
                string.Format("{0} ({1})", PresenterBaseStrings.recomputationStartedInfo,
                    PresenterBaseStrings.postProcessingOnlyInfo), true);
            return true;
        }

        /// <summary>
        /// Both checks accumulate as in StopLiveTest, and the stopping notice is reported before
        /// the test manager is asked to stop.
        /// </summary>
        public bool StopRecomputation(bool silentReport)
        {
            #region Validation

            string errorsList = "";

            // validation steps only make sense if the test rig is specified
            if (!TestManager.RecomputationRunning)
            {
                errorsList += PresenterBaseStrings.recomputeIsNotRunningWarming + Environment.NewLine;
            }
            if (!_messageReporter.Responsive)
            {
                errorsList += PresenterBaseStrings.applicationUnresponsive;
            }

            if (!string.IsNullOrEmpty(errorsList))
            {
                ReportInfo(silentReport, errorsList);
                return false;
            }

            #endregion

            // first notify
            _messageReporter.ReportInfoSilent(PresenterBaseStrings.recomputationStoppingInfo, true);

            // start the action
            TestManager.StopRecomputation(silentReport);

            return true;
        }

        /// <summary>
        /// Initial lengths can be set only for measurements which track lengths.
        /// </summary>
        public void SetInitialLength(int? sceneId, double value)
        {
            // Locked reference data causes all data to be cleared first, with the named arguments
            // marking it as neither a running recomputation nor a reference change.
            if (ProjectStorage.ReferenceDataLocked)
            {
                ProjectStorage.ClearAllData(recomputationRunning: false, referenceChanged: false);
            }

            // Scene ids are list indices: a null id applies the value to every scene, otherwise
            // only to the scene at that index, and an id outside the range edits no scene.
            for (int iScene = 0; iScene < ProjectStorage.SceneStorages.Count; iScene++)
            {
                if (sceneId.HasValue && iScene != sceneId.Value) continue;
                ISceneStorage activeScene = ProjectStorage.SceneStorages[iScene];
                var refData = activeScene.CameraStorages[0].ReferenceData;

                // Stereo scenes only get chain-probe gauge lengths, while other scenes also get
                // line, polyline, force-gauge and neck-gauge lengths. In each scene the
                // complex-operation flag is set before the edits and cleared after them.
                if (activeScene is StereoSceneStorage)
                {
                    refData.SetComplexOperationInProgress(true);
                    refData.GetChainProbes().ForEach((item, id) => { refData.ChainProbeModifier.SetOriginalGaugeLength(id, value); });
                }
                else
                {
                    refData.SetComplexOperationInProgress(true);
                    refData.GetLineProbes().ForEach((item, id) => { refData.LineProbeModifier.SetLength(item.Type, id, value); });
                    refData.GetPolylineProbes().ForEach((item, id) => { refData.LineProbeModifier.SetLength(item.Type, id, value); });
                    refData.GetForceGauges().ForEach((item, id) => { refData.LineProbeModifier.SetLength(item.Type, id, value); });
                    refData.GetChainProbes().ForEach((item, id) => { refData.ChainProbeModifier.SetOriginalGaugeLength(id, value); });
                    refData.GetNeckGauges().ForEach((item, id) => { refData.NeckGaugeModifier.SetLineLength(id, value); });
                }

                refData.SetComplexOperationInProgress(false);
            }
        }

        /// <summary>
        /// Initial widths can be set only for measurements that track widths in single view mode.
        /// </summary>
        public void SetInitialWidth(int? sceneId, double value)
        {
            // Uses the same lock-and-clear rule as SetInitialLength, and the data is cleared even
            // when no scene ends up being edited.
            if (ProjectStorage.ReferenceDataLocked)
            {
                ProjectStorage.ClearAllData(recomputationRunning: false, referenceChanged: false);
            }

            for (int iScene = 0; iScene < ProjectStorage.SceneStorages.Count; iScene++)
            {
                if (sceneId.HasValue && iScene != sceneId.Value) continue;

                ISceneStorage activeScene = ProjectStorage.SceneStorages[iScene];
                // Only mono scenes take widths here; other scenes are skipped without touching the
                // complex-operation flag.
                if (!(activeScene is MonoSceneStorage)) continue;

                // iterate over all lines
                ReferenceTrackedData refData = activeScene.CameraStorages[0].ReferenceData;
                refData.SetComplexOperationInProgress(true);

                // Point and line probes change only when their width is tracked, while every neck
                // gauge gets the enforced width.
                refData.GetPointProbes().ForEach((item, id) =>
                {
                    if (!item.IsWidthTracked) return;
                    refData.SetProbeWidth(item.Type, id, value);
                });
                refData.GetLineProbes().ForEach((item, id) =>
                {
                    if (!item.IsWidthTracked) return;
                    refData.SetProbeWidth(item.Type, id, value);
                });
                refData.GetNeckGauges().ForEach(
                    (item, id) => refData.NeckGaugeModifier.SetEnforcedWidth(id, value));

                refData.SetComplexOperationInProgress(false);
            }
        }

        public void PrepareForSeekerPlaying()
        {
            // Each transition takes the shared lock, so a handler running for one state finishes
            // before another thread can raise the next.
            lock (_thisLock)
            {
                ChangeWorkflowState(WorkflowState.PlayerStarting);
            }
        }

        public void FinalizeSeekerPlaying()
        {
            lock (_thisLock)
            {
                ChangeWorkflowState(WorkflowState.PlayerStopped);
            }
        }

        public void PrepareForVideoSaving()
        {
            lock (_thisLock)
            {
                ChangeWorkflowState(WorkflowState.SaveVideoStarting);
            }
        }

        public void FinalizeVideoSaving()
        {
            lock (_thisLock)
            {
                ChangeWorkflowState(WorkflowState.SaveVideoStopped);
            }
        }

        public void NotifyHighSpeedDownloadComplete()
        {
            lock (_thisLock)
            {
                ChangeWorkflowState(WorkflowState.HighSpeedDownloadCompleted);
            }
        }

        public void NotifyDataImportFinished()
        {
            lock (_thisLock)
            {
                ChangeWorkflowState(WorkflowState.DataImported);
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscribe on another
        /// thread between the check and the call cannot leave a null to invoke.
        /// </summary>
        private void ChangeWorkflowState(WorkflowState state)
        {
            WorkflowStateEventHandler handler = WorkflowStateChanging;
            if (handler != null)
            {
                handler(state);
            }
        }
    }
}
