using System;

using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.IO;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base {
  /// <summary>
  /// Класс, инкапсулирующий состояния приложения и фоновые службы, которые существуют вне зависимости
  /// от того, делается ли измерительная задача, открыт ли проект или нет.
  /// </summary>
  /// <remarks>
  /// Экземпляр этого класса создается при запуске приложения, и уничтожается при его завершении.
  /// </remarks>
  public class ApplicationUiServices : SingleDisposeThreadInstanceObject {
    #region fields
    private readonly ApplicationDomainServices _appDomainServices;
    private readonly HeartBeatProvider _heartBeatProvider;
    private readonly HeartBeatRateChanger _heartBeatRateChanger;
    private readonly IOServiceManager _ioServiceManager;
    private readonly IMessageReporter _messageReporter;
    private readonly UiProjectManager _projectManager;
    private readonly CommandQueue _uiCommandQueue;

    /// <summary>
    /// Менеджер состояний приложения.
    /// </summary>
    private readonly UiStateManager _uiStateManager;
    private readonly IViewFactory _viewFactory;
    /// <summary>
    /// Collects errors raised while the domain services are built; they are shown later by
    /// ReportInitializationErrorsIfAny.
    /// </summary>
    private readonly DeferredErrorLogger _errLogger = new DeferredErrorLogger();
    #endregion

    #region constructor
    public ApplicationUiServices(IViewFactory viewFactory,
      IMessageReporter messageReporter, string testers32bExe,
      IOServiceParameters ioServiceParams,
      IUiProjectManagerFactory uipmFactory) : base(ThreadAccessCheckerMode.Strict) {
      if(uipmFactory == null) {
        throw new ArgumentNullException("uipmFactory");
      }

      var systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();

      _viewFactory = viewFactory;
      _messageReporter = messageReporter;
      // The timer factory lets the provider create its UI timer on demand.
      _heartBeatProvider =
        new HeartBeatProvider(() => { return new UiHeartBeatTimer(); });

      _uiCommandQueue = new CommandQueue(_heartBeatProvider, ThreadAccessCheckerMode.Strict);

      // Must be created before the project manager and IO manager, which take its project and test
      // rig managers.
      _appDomainServices = new ApplicationDomainServices(
        testers32bExe, _errLogger, systemSettings);
      _uiStateManager = new UiStateManager();

      var projectUiServicesFactory = new ProjectUiServices.Factory(
        messageReporter, _heartBeatProvider, _uiStateManager);

      _projectManager = uipmFactory.Create(messageReporter, viewFactory,
        _appDomainServices, _uiStateManager, projectUiServicesFactory);
      // Registers the UI project manager with the domain one so project open and close reach the
      // UI side.
      _appDomainServices.ProjectManager.RegisterListener(_projectManager);

      _ioServiceManager = new IOServiceManager(messageReporter, _uiStateManager, ioServiceParams,
        _appDomainServices.TestRigManager, _projectManager, _projectManager);
      _heartBeatRateChanger = new HeartBeatRateChanger(_heartBeatProvider, _uiStateManager, systemSettings);
    }
    #endregion

    /// <summary>
    /// Поставщик событий для хранителей состояния.
    /// </summary>
    public IHeartBeatProvider HeartBeatProvider {
      get {
        return _heartBeatProvider;
      }
    }

    public IViewFactory ViewFactory {
      get {
        return _viewFactory;
      }
    }

    /// <summary>
    /// Средство вывода сообщений пользователю.
    /// </summary>
    public IMessageReporter MessageReporter {
      get {
        return _messageReporter;
      }
    }

    /// <summary>
    /// Менеджер линий ввода-вывода.
    /// </summary>
    public IIOServiceManager IOServiceManager {
      get {
        return _ioServiceManager;
      }
    }

    /// <summary>
    /// Менеджер измерительных стендов.
    /// </summary>
    public TestRigManager TestRigManager {
      get {
        return _appDomainServices.TestRigManager;
      }
    }

    public DeviceManager DeviceManager {
      get {
        return _appDomainServices.DeviceManager;
      }
    }

    /// <summary>
    /// Хранилище камер и их умолчательных настроек.
    /// </summary>
    public CameraLibrary CameraLibrary {
      get {
        return _appDomainServices.CameraLibrary;
      }
    }

    /// <summary>
    /// Менеджер проекта.
    /// </summary>
    public UiProjectManager ProjectManager {
      get {
        return _projectManager;
      }
    }

    public UiStateManager UiStateManager {
      get {
        return _uiStateManager;
      }
    }

    /// <summary>
    /// Должно быть вызвано сразу же после создания объекта. Показывает сообщения об ошибках,
    /// возникших при создании объекта, если таковые имеются.
    /// </summary>
    public void ReportInitializationErrorsIfAny() {
      // Does nothing when construction logged no errors.
      var errors = _errLogger.GetErrors();
      if(errors.Count > 0) {
        MessageReporter.ReportErrors(PresenterBaseStrings.initErrorsStr, errors);
      }
    }

    /// <summary>
    /// Когда объект уничтожается, освободить управляемые ресурсы.
    /// </summary>
    protected override void DisposeManagedResources() {
      // The command queue and rate changer depend on the heart beat provider, so they are disposed
      // before it; domain services go last because the project and IO managers use them.
      _uiCommandQueue.Dispose();
      _heartBeatRateChanger.Dispose();
      _heartBeatProvider.Dispose();
      _projectManager.Dispose();
      _ioServiceManager.Dispose();
      _appDomainServices.Dispose();
    }
  }
}
