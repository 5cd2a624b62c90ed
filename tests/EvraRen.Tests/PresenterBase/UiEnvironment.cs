using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Repository.ProjectAggregation;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Panels;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Tests.Domain;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using NUnit.Framework;

namespace EvraRen.Tests.PresenterBase
{
    /// <summary>
    /// 024's ApplicationUiServices as the program builds it, with what the test gives in place of
    /// 030's windows: a message reporter that records, a view factory that runs on the calling
    /// thread, and a UI project manager over 003's DomainProjectManager. The heart beat is 013's
    /// WinForms timer, so the test pumps the message loop (an X display: xvfb-run).
    /// </summary>
    internal sealed class UiEnvironment : IDisposable
    {
        /// <param name="fakeCameraImages">How many images 004's fake camera plays (none: no camera).</param>
        /// <param name="viewFactory">The windows (none: the test's views are given directly).</param>
        /// <param name="projectManagerFactory">The UI project manager (none: the test's own).</param>
        /// <param name="highSpeed">The fake camera is 004's high-speed one.</param>
        public UiEnvironment(int fakeCameraImages = 0, IViewFactory viewFactory = null, IUiProjectManagerFactory projectManagerFactory = null, bool highSpeed = false)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                Assert.Ignore("The heart beat is a WinForms timer: run the tests under xvfb-run.");
            Domain = new DomainEnvironment();
            if (fakeCameraImages > 0)
            {
                var fakeFolder = Path.Combine(Domain.Folder, "fake");
                DomainEnvironment.MakeImages(fakeFolder, fakeCameraImages, 1);
                Domain.UseFakeCameras(fakeFolder);
                if (highSpeed)
                    Domain.SystemSettings.ActiveCameraDevices = new ActiveCameraDevices(new[] { new DeviceCameraIdAndType(ActiveCameraDeviceBrandType.HighspeedFake, "HighspeedFake") });
            }
            Reporter = new RecordingMessageReporter();
            Services = new ApplicationUiServices(viewFactory ?? new InlineViewFactory(), Reporter, null, null, projectManagerFactory ?? new TestUiProjectManager.Factory());
            Services.ReportInitializationErrorsIfAny();
            CollectionAssert.IsEmpty(Reporter.Errors);
        }

        public DomainEnvironment Domain { get; private set; }

        public RecordingMessageReporter Reporter { get; private set; }

        public ApplicationUiServices Services { get; private set; }

        public ProjectUiServices Project
        {
            get { return Services.ProjectManager.ProjectUiServicesOrNull; }
        }

        public static ComputationSettings ComputationSettings
        {
            get { return SettingsLocator.Instance.GetSettings<ComputationSettings>(); }
        }

        /// <summary>Opens a mono project made from count images of a speckle moving 1 px to the right per frame.</summary>
        public string ImportProject(int count)
        {
            var images = DomainEnvironment.MakeImages(Path.Combine(Domain.Folder, "images"), count, 1);
            var projectPath = Path.Combine(Domain.Folder, "imported.dit");
            var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
            group.AddImportedCamera(string.Join(Environment.NewLine, images));
            Services.ProjectManager.ImportFilesOrVideo(projectPath, new PresentationSettings(), ComputationSettings,
                new SceneSetup(new[] { group }), new FpsTimestampProvider(10), true, false);
            return projectPath;
        }

        /// <summary>
        /// Opens a mono project made from count images of dark Gaussian dots on a light ground
        /// (seed 7), the dots moved shiftPx pixels to the right from one image to the next.
        /// </summary>
        public string ImportSpeckleProject(int count, int width, int height, double shiftPx)
        {
            var random = new Random(7);
            var dots = Enumerable.Range(0, width * height / 12).Select(i => new[] { random.NextDouble() * (width + 20) - 20, random.NextDouble() * (height + 10) - 5 }).ToArray();
            var folder = Path.Combine(Domain.Folder, "speckle");
            Directory.CreateDirectory(folder);
            var images = new string[count];
            for (var n = 0; n < count; n++)
            {
                var data = new byte[width * height];
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                    {
                        var v = dots.Sum(dot =>
                        {
                            double dx = x - n * shiftPx - dot[0], dy = y - dot[1];
                            return dx * dx + dy * dy > 64 ? 0 : Math.Exp(-(dx * dx + dy * dy) / 8.0);
                        });
                        data[y * width + x] = (byte)Math.Round(220 - 160 * Math.Min(1.0, v));
                    }
                images[n] = Path.Combine(folder, (n + 1).ToString("000000") + ".png");
                global::ManagedIO.GrayScaleImageLoader.ImageToFile(images[n], width, height, data, width);
            }
            var projectPath = Path.Combine(Domain.Folder, "speckle.dit");
            var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
            group.AddImportedCamera(string.Join(Environment.NewLine, images));
            Services.ProjectManager.ImportFilesOrVideo(projectPath, new PresentationSettings(), ComputationSettings,
                new SceneSetup(new[] { group }), new FpsTimestampProvider(10), true, false);
            return projectPath;
        }

        /// <summary>
        /// A PresenterLocator over the application's services with the given views registered, as
        /// 030's windows make one; it releases its presenters when the environment ends.
        /// </summary>
        public PresenterLocator CreateLocator(params IView[] views)
        {
            var container = new SingleObjectContainer<ApplicationUiServices>();
            container.Register(Services);
            _locator = new PresenterLocator(null, container);
            _locator.AddViews(views);
            return _locator;
        }

        /// <summary>The merged canvas panel of scene 0 with its presenter, made and initialized as 030's panel gets it.</summary>
        public CanvasTestView OpenMergedCanvas(out Lazy<MergedGLCanvasPresenter> presenter)
        {
            var view = new CanvasTestView();
            var locator = CreateLocator(view);
            presenter = locator.CreatePresenter<MergedGLCanvasMonoPresenter, MergedGLCanvasPresenter>();
            locator.InitializePresentersIfNotInitialized();
            return view;
        }

        private PresenterLocator _locator;

        /// <summary>Opens a live mono project on the fake camera.</summary>
        public string CreateLiveProject()
        {
            var projectPath = Path.Combine(Domain.Folder, "live.dit");
            var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
            group.AddLiveCamera(Services.CameraLibrary.GetConnectedCamerasInfo().Single());
            Services.ProjectManager.CreateNewProject(projectPath, new PresentationSettings(), ComputationSettings,
                new SceneSetup(new[] { group }), false);
            return projectPath;
        }

        /// <summary>Runs the message loop (and so the heart beat) until the condition holds.</summary>
        public static void PumpUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    Assert.Fail("The condition did not hold within " + timeoutMs + " ms.");
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
        }

        public void Dispose()
        {
            try
            {
                if (_locator != null)
                    _locator.ReleasePresentersIfInitialized();
                Services.ProjectManager.AbsoluteCloseProjectIfAny();
                Services.Dispose();
            }
            finally
            {
                Domain.Dispose();
            }
            // Mono's collector scans stacks conservatively: a stale reference to this object must
            // not keep the disposed program (and its single-instance services) alive for the next
            // test.
            _locator = null;
            Services = null;
            Reporter = null;
            Domain = null;
            DomainEnvironment.ForgetDisposedInstance<UiStateManager>();
        }
    }

    /// <summary>Records what the program reports; blocking operations run on the caller's thread.</summary>
    internal sealed class RecordingMessageReporter : IMessageReporter
    {
        public readonly ConcurrentQueue<string> Infos = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<string> Warnings = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<string> Errors = new ConcurrentQueue<string>();

        public bool Initialized => true;
        public bool Responsive => true;

        public void RunBlockingWithReporting(Action blockingOperation, string infoMessage = null)
        {
            blockingOperation();
        }

        public void StartProgressAutoReporting() { }
        public void HideProgressBar() { }
        public void ReportOperationProgress(int percentage) { }
        public void ReportInfoSilent(string infoMessage, bool logInfo = true) { Infos.Enqueue(infoMessage); }
        public void ReportInfo(string infoMessage, bool logInfo = true) { Infos.Enqueue(infoMessage); }
        public void ReportWarning(string warningMessage, bool logWarning = true) { Warnings.Enqueue(warningMessage); }

        public EnhancedDialogResult ReportWarningYesNo(string warningMessage, bool logWarning = true)
        {
            Warnings.Enqueue(warningMessage);
            return EnhancedDialogResult.Yes;
        }

        public void ReportError(string errorMessage, Exception ex) { Errors.Enqueue(errorMessage + ": " + ex); }
        public void ReportErrors(string errorMessage, IReadOnlyCollection<string> errors) { Errors.Enqueue(errorMessage + ": " + string.Join("; ", errors)); }

        public bool ShowYesNoDialogIfNecessary<T>(string localizedMessage, T propertyObject, Expression<Func<T, bool>> doNotShowAgainProperty)
        {
            return true;
        }

        public CustomDialogResult<EnhancedDialogResult> AskYesNoQuestion(string localizedQuestion, bool displayDoNotShowAgain = false)
        {
            return new CustomDialogResult<EnhancedDialogResult>(EnhancedDialogResult.Yes, false);
        }

        public CustomDialogResult<EnhancedDialogResult> AskOkCancelConfirmation(string localizedConfirmation, bool displayDoNotShowAgain = false)
        {
            return new CustomDialogResult<EnhancedDialogResult>(EnhancedDialogResult.OK, false);
        }
    }

    /// <summary>No windows: the test's views are given to the presenters directly.</summary>
    internal sealed class InlineViewFactory : IViewFactory
    {
        public void RunOnUIThread(Action method) { method(); }
        public T CreateWindow<T>(WindowId indexAndGroupId) where T : class, IWindowView { throw new NotSupportedException(); }
        public T CreateStandaloneWindow<T>(WindowId id) where T : class, IWindowView { throw new NotSupportedException(); }
        public void CreateGrouppedWindows(params WindowId[] ids) { throw new NotSupportedException(); }
        public T GetWindow<T>(WindowId indexAndGroupId) where T : class, IWindowView { return null; }
        public T GetWindow<T>(int index, int groupId) where T : class, IWindowView { return null; }
        public T[] GetWindowsOfType<T>() where T : class, IWindowView { return new T[0]; }
        public IWindowView[] GetWindowsByGroupId(int groupId) { return new IWindowView[0]; }
        public void ReleaseWindows(params WindowId[] ids) { }
        public void ChangeWindowId<T>(WindowId newId) where T : class, IWindowView { }
        public void InitializeWindows(params WindowId[] ids) { }
    }

    /// <summary>
    /// The UI project manager the test gives in place of 023's: project creation, import, opening
    /// and closing go to 003's DomainProjectManager; the dialogs behind the other members are not
    /// part of these tests.
    /// </summary>
    internal sealed class TestUiProjectManager : UiProjectManager
    {
        public sealed class Factory : IUiProjectManagerFactory
        {
            public UiProjectManager Create(IMessageReporter msgReporter, IViewFactory viewFactory, ApplicationDomainServices appDomainServices,
                UiStateManager uiStateManager, ProjectUiServices.Factory projectServicesFactory)
            {
                return new TestUiProjectManager(msgReporter, viewFactory, appDomainServices, uiStateManager, projectServicesFactory);
            }
        }

        private TestUiProjectManager(IMessageReporter msgReporter, IViewFactory viewFactory, ApplicationDomainServices appDomainServices,
            UiStateManager uiStateManager, ProjectUiServices.Factory projectServicesFactory)
            : base(msgReporter, viewFactory, appDomainServices, uiStateManager, projectServicesFactory)
        {
        }

        public override void CreateNewProject(string projectFilePath, PresentationSettings presentationSettings, ComputationSettings computationSettings,
            SceneSetup selectedCameras, bool isCalibrationProject)
        {
            ProjectManager.CreateNewProject(projectFilePath, presentationSettings, computationSettings, selectedCameras, isCalibrationProject);
        }

        public override void ImportFilesOrVideo(string projectFilePath, PresentationSettings presentationSettings, ComputationSettings computationSettings,
            SceneSetup selectedCameras, ITimestampProvider timestampSource, bool copyImageFiles, bool importSensorDataIfAvailable)
        {
            ProjectManager.CreateImportedProject(projectFilePath, presentationSettings, computationSettings, selectedCameras, timestampSource,
                copyImageFiles, importSensorDataIfAvailable);
        }

        public override bool LoadExistingProject(string projectPath, bool reportSilent)
        {
            try
            {
                ProjectManager.OpenProject(projectPath, CameraLibrary);
                return true;
            }
            catch (Exception ex)
            {
                ReportNonFatalProjectLoadError(projectPath, ex, ex.Message, reportSilent);
                return false;
            }
        }

        public override void AbsoluteCloseProjectIfAny()
        {
            ProjectManager.CloseProjectIfAny();
        }

        public override CameraCalibrationBase LoadCameraCalibration(string calibrationFilePath, bool isStereo) { throw new NotSupportedException(); }
        public override void ExportProjectData(string exportedProjectPath, bool copyImages, string conversionExtension) { throw new NotSupportedException(); }
        public override void CopyProject(ICopyProjectInfo projectInfo) { throw new NotSupportedException(); }
        public override bool AskForCalibrationGridParameters(WindowId windowId) { throw new NotSupportedException(); }
        public override void AggregateProjects(ProjectFlcDataAggregator projectAggregator, string projectsDirectoryPath) { throw new NotSupportedException(); }
    }

    /// <summary>The UI thread is the test's own.</summary>
    internal sealed class InlineLink : IUserInterfaceLink
    {
        public IWindowView Window => null;
        public bool ProcessApplicationEventsWhenClosing { get; set; }
        public void RunEventHandler(Action handler) { handler(); }
        public void RunBlocking(Action method) { method(); }
    }

    /// <summary>What every view of the tests shares: an id and a link running on the test's thread.</summary>
    internal abstract class TestView : IView
    {
        protected TestView(WindowId id)
        {
            Id = id;
            Link = new InlineLink();
        }

        public bool Enabled { get; set; }
        public Cursor Cursor { get; set; }
        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }
        public void Reinitialize(IPresenterFactory factory) { }
        public void ReleaseResources() { }
        public void Dispose() { }
    }
}
