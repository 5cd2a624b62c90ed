using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Workflow;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Services;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Tests.PresenterBase;
using EvraRen.Utilities;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// 023's presenters as the program builds them: 024's ApplicationUiServices (UiEnvironment)
    /// with 023's EvraRenUiProjectManager, the user's data folders made as at start, and windows
    /// the test gives (TestWindowFactory) in place of 011's forms. The licence mapper's version
    /// page is a local address (VersionPage). Each test runs on a thread of its own
    /// (RequiresThread): Mono scans stacks conservatively, and a stale reference left on a reused
    /// thread could keep a disposed program's single-instance services alive for the next test.
    /// </summary>
    internal sealed class PresenterEnvironment : IDisposable
    {
        public PresenterEnvironment(int fakeCameraImages = 0, bool highSpeed = false)
        {
            Windows = new TestWindowFactory();
            Ui = new UiEnvironment(fakeCameraImages, Windows, new EvraRenUiProjectManager.Factory(), highSpeed);
            Windows.Register(Ui.Services);
            new AppFilePaths(RegistrationManager.Instance.CurrentMapper).PrepareFolders();
            // Nothing listens on the discard port: the program's version check finds no server.
            var mapper = new VersionPageMapper(RegistrationManager.Instance.CurrentMapper) { VersionPage = "http://127.0.0.1:9/version" };
            Mapper = mapper;
            typeof(RegistrationManager).GetProperty("CurrentMapper").SetValue(RegistrationManager.Instance, mapper.GetTransparentProxy());
        }

        public UiEnvironment Ui { get; private set; }

        public TestWindowFactory Windows { get; private set; }

        public VersionPageMapper Mapper { get; }

        public ApplicationUiServices Services => Ui.Services;

        public RecordingMessageReporter Reporter => Ui.Reporter;

        public string Folder => Ui.Domain.Folder;

        public ProjectUiServices Project => Services.ProjectManager.ProjectUiServicesOrNull;

        /// <summary>Opens the main window as 030's RunApplication does and gives its presenter.</summary>
        public MainPresenter OpenMainWindow()
        {
            Windows.Add<IApplicationMainWindowView>(() => new MainTestWindow());
            var main = (MainTestWindow)Windows.CreateWindow<IApplicationMainWindowView>(WindowId.CreateDefaultByType<IWindowView>());
            main.Open();
            return main.Presenter.Value;
        }

        /// <summary>
        /// Imports the images as a mono project (the main window's Import), at fps frames a second,
        /// copied into the project.
        /// </summary>
        public string ImportImages(MainPresenter main, string name, string[] images, double fps = 10)
        {
            var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
            group.AddImportedCamera(string.Join(Environment.NewLine, images));
            var path = Path.Combine(Folder, name + ".mpr");
            main.ImportFilesOrVideo(path, new PresentationSettings(), UiEnvironment.ComputationSettings, new SceneSetup(new[] { group }), new FpsTimestampProvider(fps), true, false);
            return path;
        }

        /// <summary>Creates a live mono project on the fake camera (the main window's New Project).</summary>
        public string CreateLiveProject(MainPresenter main, string name)
        {
            var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
            group.AddLiveCamera(Services.CameraLibrary.GetConnectedCamerasInfo().Single());
            var path = Path.Combine(Folder, name + ".mpr");
            main.CreateNewProject(path, new PresentationSettings(), UiEnvironment.ComputationSettings, new SceneSetup(new[] { group }), false);
            return path;
        }

        /// <summary>
        /// Creates a live project on the fake camera (main window's New Project) and records a
        /// live test of the given number of batches of batchSize frames, a batch at a time (the
        /// test pauses after each, Resume runs the next), then stops it.
        /// </summary>
        public string RecordLiveProject(MainPresenter main, string name, int batches, int batchSize)
        {
            var parameters = UiEnvironment.ComputationSettings.LiveTestParameters;
            parameters.BatchSizeFrames = batchSize;
            parameters.FramesSaved = true;
            parameters.RunMode = LiveTestRunMode.RunInSnapMode;
            var path = CreateLiveProject(main, name);

            var states = new BlockingCollection<DomainTestState>();
            Project.TestManager.TestStateChanged += (s, e) => states.Add(e.TestState);
            if (!main.StartLiveTest(false))
                throw new InvalidOperationException("The live test did not start: " + string.Join("; ", Reporter.Warnings));
            for (var batch = 1; batch <= batches; batch++)
            {
                UiEnvironment.PumpUntil(() => states.Count(state => state == DomainTestState.TestPaused) == batch);
                if (batch < batches)
                    Project.TestManager.ResumePausedLiveTest();
            }
            main.StopLiveTest(false);
            UiEnvironment.PumpUntil(() => states.Contains(DomainTestState.TestStopped));
            return path;
        }

        public void Dispose()
        {
            Windows.CloseAll();
            Ui.Dispose();
            // Mono's collector scans stacks conservatively: a stale reference to this object must
            // not keep the disposed program (and its single-instance services) alive.
            Windows = null;
            Ui = null;
        }
    }

    /// <summary>The program's licence mapper, whose ProductVersionPage the test sets.</summary>
    internal sealed class VersionPageMapper : RealProxy
    {
        private readonly ILicenseMapper _mapper;

        public VersionPageMapper(ILicenseMapper mapper)
            : base(typeof(ILicenseMapper))
        {
            _mapper = mapper;
        }

        public string VersionPage { get; set; }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            if (call.MethodName == "get_ProductVersionPage")
                return new ReturnMessage(VersionPage, null, 0, call.LogicalCallContext, call);
            try
            {
                var result = call.MethodBase.Invoke(_mapper, call.InArgs);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException, call);
            }
        }
    }

    /// <summary>
    /// The program's view factory as 030's WindowManager works, with the test's windows: each
    /// window gets a PresenterLocator holding its views and makes its presenters in Reinitialize.
    /// </summary>
    internal sealed class TestWindowFactory : IViewFactory
    {
        private SingleObjectContainer<ApplicationUiServices> _services = new SingleObjectContainer<ApplicationUiServices>();
        private readonly Dictionary<Type, Func<IWindowView>> _makers = new Dictionary<Type, Func<IWindowView>>();
        private readonly List<IWindowView> _windows = new List<IWindowView>();

        public void Register(ApplicationUiServices services)
        {
            _services.Register(services);
        }

        /// <summary>The window the program gets when it asks for a T.</summary>
        public void Add<T>(Func<T> window) where T : class, IWindowView
        {
            _makers[typeof(T)] = window;
        }

        public T CreateWindow<T>(WindowId indexAndGroupId) where T : class, IWindowView
        {
            if (!_makers.ContainsKey(typeof(T)))
                throw new NotSupportedException("The test gives no " + typeof(T).Name);
            var window = (T)_makers[typeof(T)]();
            window.Id = new WindowId(typeof(T), indexAndGroupId.CamStorageIndex, indexAndGroupId.CameraCount, indexAndGroupId.SceneType, indexAndGroupId.SceneGroupIndex);
            var locator = new PresenterLocator(null, _services);
            locator.AddViews((window as TestWindow)?.Views ?? new IView[] { window });
            window.Reinitialize(locator);
            _windows.Add(window);
            return window;
        }

        public T CreateStandaloneWindow<T>(WindowId id) where T : class, IWindowView
        {
            return CreateWindow<T>(id);
        }

        /// <summary>
        /// Closes the windows and forgets them, so nothing of the program stays reachable from the
        /// test once the environment is disposed (the next test starts a licence of its own).
        /// </summary>
        public void CloseAll()
        {
            foreach (var window in _windows)
                (window as TestWindow)?.Release();
            _windows.Clear();
            _makers.Clear();
            _services = null;
        }

        public void RunOnUIThread(Action method) { method(); }
        // The scene windows a project opens (023's SceneWindows) are not the presenter tests' windows.
        public void CreateGrouppedWindows(params WindowId[] ids) { }
        public T GetWindow<T>(WindowId indexAndGroupId) where T : class, IWindowView { return null; }
        public T GetWindow<T>(int index, int groupId) where T : class, IWindowView { return null; }
        public T[] GetWindowsOfType<T>() where T : class, IWindowView { return new T[0]; }
        public IWindowView[] GetWindowsByGroupId(int groupId) { return new IWindowView[0]; }
        public void ReleaseWindows(params WindowId[] ids) { }
        public void ChangeWindowId<T>(WindowId newId) where T : class, IWindowView { }
        public void InitializeWindows(params WindowId[] ids) { }
    }

    /// <summary>
    /// A window of the test: its locator initializes the presenters when it is shown (Open) and
    /// releases them when it closes.
    /// </summary>
    internal abstract class TestWindow : TestView, IWindowView, IView
    {
        protected TestWindow()
            : base(WindowId.CreateDefaultByType<IWindowView>())
        {
        }

        public PresenterLocator Locator { get; private set; }

        /// <summary>The window and its panels, which its locator holds.</summary>
        public virtual IEnumerable<IView> Views
        {
            get { yield return this; }
        }

        public string Text { get; set; }

        public new void Reinitialize(IPresenterFactory factory)
        {
            Locator = (PresenterLocator)factory;
            CreatePresenters(factory);
        }

        protected abstract void CreatePresenters(IPresenterFactory factory);

        public void Open()
        {
            try
            {
                Locator.InitializePresentersIfNotInitialized();
            }
            catch
            {
                // Presenters that failed to open cannot be released.
                Locator = null;
                throw;
            }
        }

        public void Release()
        {
            Locator?.ReleasePresentersIfInitialized();
            Locator = null;
            OnReleased();
        }

        protected virtual void OnReleased()
        {
        }

        public void Close() { Release(); }
        public void Hide() { }
        public void Activate() { }
    }

    /// <summary>A window of the test with one presenter.</summary>
    internal abstract class TestWindow<TPresenter> : TestWindow where TPresenter : IInitializablePresenter
    {
        public Lazy<TPresenter> Presenter { get; private set; }

        protected override void CreatePresenters(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<TPresenter>();
        }

        protected override void OnReleased()
        {
            Presenter = null;
        }
    }

    /// <summary>
    /// A modal dialog of the test: shown, its presenters are initialized, the test's OnShow plays
    /// the user (with the presenter at hand), and they are released when it closes.
    /// </summary>
    internal abstract class TestDialog<TPresenter> : TestWindow<TPresenter>, IModalDialog where TPresenter : IInitializablePresenter
    {
        public Func<TPresenter, EnhancedDialogResult> OnShow { get; set; }

        public EnhancedDialogResult ShowModal()
        {
            Open();
            try
            {
                return OnShow(Presenter.Value);
            }
            finally
            {
                Release();
            }
        }
    }
}
