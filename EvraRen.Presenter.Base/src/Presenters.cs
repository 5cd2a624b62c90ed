/*
 * Base classes for presenters, all built on the shared ApplicationUiServices. PresenterBase ties a
 * presenter's life to its window: InitializeOnFirstShow calls OnWindowOpen and then subscribes to
 * the UI heartbeat, and ReleaseOnClosing undoes the two steps in reverse order. Subclasses must
 * call SetInitialized in OnWindowOpen and SetReleased in OnWindowClose, because most protected
 * accessors throw until SetInitialized has run. MasterViewProjectLifetimeAwarePresenter follows
 * projects opening and closing and exposes project services as properties that return null when no
 * project is open. SceneProjectPresenter needs an open project when it is built, binds to one
 * scene, and releases itself when that project closes.
 */
using System;
using System.Collections.Generic;

using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.Computation.Filtering;
using EvraRen.Domain.Misc;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Services;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Base {
  #region view extension methods
  /// <summary>
  /// Методы расширения view, полезные для представителей.
  /// </summary>
  public static class IViewExtensions {
    public static void RunOnUiThread(this IView view, Action action) {
      view.Link.RunBlocking(action);
    }

    /// <summary>
    /// Включает или выключает представление в нити UI.
    /// </summary>
    /// <param name="enableNotDisable">Включить или нет.</param>
    public static void EnableUi(this IView view, bool enableNotDisable) {
      view.Link.RunBlocking(() => { view.Enabled = enableNotDisable; });
    }

    /// <summary>
    /// Скрывает окно в нити UI.
    /// </summary>
    public static void HideUi(this IWindowView view) {
      view.Link.RunBlocking(view.Hide);
    }
  }
  #endregion

  #region Base presenter
  /// <summary>
  /// Представитель, знающий о том, что приложение состоит из нескольких
  /// глобальных объектов-сервисов.
  /// </summary>
  public abstract class PresenterBase : IInitializablePresenter {
    /// <summary>
    /// Every service a presenter uses is reached through this field, and subclasses read it
    /// directly.
    /// </summary>
    protected readonly ApplicationUiServices _appUiServices;
    /// <summary>
    /// True only between SetInitialized and SetReleased. It gates the checked accessors and the
    /// heartbeat handler.
    /// </summary>
    private bool _initialized;

    protected PresenterBase(ApplicationUiServices applicationUiServices) {
      if(applicationUiServices == null) {
        throw new ArgumentNullException("applicationUiServices");
      }

      _appUiServices = applicationUiServices;
    }

    #region IInitializablePresenter Members

    bool IInitializablePresenter.Initialized {
      get {
        return _initialized;
      }
    }

    /// <summary>
    /// OnWindowOpen runs before the heartbeat subscription. A subclass that calls SetInitialized
    /// there is therefore already initialized when the first OnUiHeartBeat can arrive.
    /// </summary>
    void IInitializablePresenter.InitializeOnFirstShow() {
      OnWindowOpen();
      _appUiServices.HeartBeatProvider.UiHeartBeat += HeartBeatProvider_UiHeartBeat;
    }

    /// <summary>
    /// Unsubscribing first means no heartbeat reaches the presenter while or after OnWindowOpen's
    /// resources are released in OnWindowClose.
    /// </summary>
    void IInitializablePresenter.ReleaseOnClosing() {
      _appUiServices.HeartBeatProvider.UiHeartBeat -= HeartBeatProvider_UiHeartBeat;
      OnWindowClose();
    }
    #endregion

    /// <summary>
    /// Отвечает за вывод сообщений пользователю.
    /// </summary>
    /// <exception cref="InvalidOperationException">Происходит, если Initialized == false.</exception>
    protected IMessageReporter MessageReporter {
      get {
        CheckInitialized();
        return _appUiServices.MessageReporter;
      }
    }

    protected UiProjectManager ProjectManager {
      get {
        CheckInitialized();
        return _appUiServices.ProjectManager;
      }
    }

    /// <summary>
    /// Должен быть вызван из унаследованного класса, отвечающего за инициализацию.
    /// </summary>
    /// <exception cref="InvalidOperationException">Происходит, если Initialized == true.</exception>
    protected void SetInitialized() {
      // A second SetInitialized without a SetReleased in between throws, so each window open may
      // initialize only once.
      if(_initialized) {
        throw new InvalidOperationException("Object has already been initialized.");
      }
      _initialized = true;
      // Registers the concrete type with InstanceChecker. SetReleased removes the same type, so
      // the two calls must stay paired.
      InstanceChecker.Instance.Add(this.GetType());
    }

    /// <summary>
    /// Должен быть вызван из унаследованного класса, отвечающего за освобождение ресурсов.
    /// </summary>
    /// <exception cref="InvalidOperationException">Происходит, если Initialized == false.</exception>
    protected void SetReleased() {
      if(!_initialized) {
        throw new InvalidOperationException("Object has not been initialized.");
      }
      _initialized = false;
      InstanceChecker.Instance.Remove(this.GetType());
    }

    protected void CheckInitialized() {
      if(!_initialized) {
        throw new InvalidOperationException(
          "Operation cannot be performed because the object is not initialized.");
      }
    }

    /// <summary>
    /// The check matters because the subscription can outlive the initialized state. A
    /// SceneProjectPresenter released by a project closing stays subscribed until ReleaseOnClosing,
    /// and its heartbeats are dropped here.
    /// </summary>
    private void HeartBeatProvider_UiHeartBeat(object sender, HeartBeatEventArgs e) {
      if(_initialized) {
        OnUiHeartBeat();
      }
    }

    /// <summary>
    /// Empty by default. Subclasses override it for periodic work, which runs only while
    /// initialized.
    /// </summary>
    protected virtual void OnUiHeartBeat() { }

    #region abstract protected method declarations
    /// <summary>
    /// Called from IInitializablePresenter.InitializeOnFirstShow.
    /// Can use MessageReporter.
    /// </summary>
    protected abstract void OnWindowOpen();

    /// <summary>
    /// Called from IInitializablePresenter.ReleaseOnClosing.
    /// </summary>
    protected abstract void OnWindowClose();
    #endregion
  }
  #endregion

  #region MasterViewInitAwarePresenter

  /// <summary>
  /// Представитель, предоставляющий реализацию интерфейса IInitializablePresenter,
  /// который хранит ссылку на главное представление и отслеживает открытие и закрытие проекта.
  /// </summary>
  public abstract class MasterViewProjectLifetimeAwarePresenter<ViewT> :
    PresenterBase, IUiProjectLifetimeEventListener where ViewT : class, IView {
    #region protected fields
    /// <summary>
    /// The main view whose cursor follows the measurement task state. It is non-null, as the
    /// constructor guarantees.
    /// </summary>
    protected readonly ViewT _masterView;
    /// <summary>
    /// Set only between the OnProjectOpened and OnProjectClosing notifications, and null otherwise.
    /// Every OrNull property derives from it.
    /// </summary>
    protected ProjectUiServices _projectServicesOrNull;
    #endregion

    #region private fields
    /// <summary>
    /// Registers this presenter as a project lifetime listener in OnWindowOpen and unregisters it
    /// in OnWindowClose.
    /// </summary>
    private readonly ProjectRegistrationHelper _projectRegistrationHelper = new ProjectRegistrationHelper();
    #endregion

    #region constructor
    protected MasterViewProjectLifetimeAwarePresenter(
      ApplicationUiServices appServices, ViewT masterView) : base(appServices) {
      if(masterView == null) {
        throw new ArgumentNullException("masterView");
      }
      _masterView = masterView;
    }
    #endregion

    #region abstract protected method declarations
    /// <summary>
    /// Вызывается после открытия проекта.
    /// </summary>
    protected abstract void OnProjectOpened();

    /// <summary>
    /// Вызывается перед закрытием проекта.
    /// </summary>
    protected abstract void OnProjectClosing();
    #endregion

    #region protected properties

    protected bool IsProjectOpen {
      get {
        CheckInitialized();
        return _projectServicesOrNull != null;
      }
    }

    /// <summary>
    /// Like the other OrNull properties below, this one still throws when the presenter is not
    /// initialized, but returns null rather than throwing when no project is open.
    /// </summary>
    protected ProjectStorage ProjectStorageOrNull {
      get {
        CheckInitialized();
        if(_projectServicesOrNull == null) return null;
        return _projectServicesOrNull.ProjectStorage;
      }
    }

    /// <summary>
    /// Если проект открыт, позволяет получить доступ к менеджеру, 
    /// запускающему измерительную задачу.
    /// </summary>
    protected UiTestManager TestManagerOrNull {
      get {
        CheckInitialized();
        if(_projectServicesOrNull == null) return null;
        return _projectServicesOrNull.TestManager;
      }
    }

    protected ValueFilteringManager FilteringManagerOrNull {
      get {
        CheckInitialized();
        if(_projectServicesOrNull == null) return null;
        return _projectServicesOrNull.FilteringManager;
      }
    }

    /// <summary>
    /// Аналогичен FilteringManagerOrNull.
    /// </summary>
    protected ExpressionsLifetimeManager ExpressionsManagerOrNull {
      get {
        CheckInitialized();
        if(_projectServicesOrNull == null) return null;
        return _projectServicesOrNull.ExpressionsManager;
      }
    }

    /// <summary>
    /// Так же, как и ManagerOrNull.
    /// </summary>
    protected ShownFramesManager ShownFramesManagerOrNull {
      get {
        CheckInitialized();
        if(_projectServicesOrNull == null) return null;
        return _projectServicesOrNull.ShownFramesManager;
      }
    }
    #endregion

    #region IUiProjectLifetimeEventListener Members

    /// <summary>
    /// The field is set first because TestManagerOrNull reads it. The subscriptions come next, so
    /// the subclass hook runs last and sees both the services and the test events.
    /// TestManagerOrNull also calls CheckInitialized, so this notification must arrive while the
    /// presenter is initialized.
    /// </summary>
    void IUiProjectLifetimeEventListener.OnProjectOpened(ProjectUiServices services) {
      _projectServicesOrNull = services;

      TestManagerOrNull.WorkflowStateChanging += OnApplicationStateChanging;
      TestManagerOrNull.TestStateChanging += OnTestStateChanged;
      OnProjectOpened();
    }

    /// <summary>
    /// This is the reverse of opening. The subclass hook runs while the project services are still
    /// reachable, then the test events are detached, and only then is the field cleared.
    /// </summary>
    void IUiProjectLifetimeEventListener.OnProjectClosing() {
      OnProjectClosing();

      TestManagerOrNull.TestStateChanging -= OnTestStateChanged;
      TestManagerOrNull.WorkflowStateChanging -= OnApplicationStateChanging;

      _projectServicesOrNull = null;
    }
    #endregion

    #region IInitializePresenter Members

    /// <summary>
    /// SetInitialized must come first because the ProjectManager property calls CheckInitialized.
    /// </summary>
    protected override void OnWindowOpen() {
      SetInitialized();
      _projectRegistrationHelper.Initialize(ProjectManager, this);
    }

    /// <summary>
    /// The helper is released before SetReleased, so project notifications stop before the checked
    /// accessors start throwing.
    /// </summary>
    protected override void OnWindowClose() {
      _projectRegistrationHelper.Release();
      SetReleased();
    }
    #endregion


    #region protected virtual methods

    /// <summary>
    /// Обработчик изменения состояния измерительной задачи. По умолчанию меняет
    /// курсор главного представления.
    /// </summary>
    protected virtual void OnTestStateChanged(object sender, TestStateEventArgs e) {
      // Starting, resuming and recompute-starting set the busy AppStarting cursor. Paused, stopped
      // and recompute-stopped restore the Default cursor. The two stopping states and any other
      // value leave the cursor unchanged. The assignment is handed to ViewFactory.RunOnUIThread
      // instead of being done on the calling thread.
      switch(e.TestState) {
        case DomainTestState.TestResuming:
        case DomainTestState.TestStarting:
        case DomainTestState.RecomputeStarting:
          _appUiServices.ViewFactory.RunOnUIThread(() => {
            _masterView.Cursor = System.Windows.Forms.Cursors.AppStarting;
          });
          break;
        case DomainTestState.TestPaused:
        case DomainTestState.TestStopped:
        case DomainTestState.RecomputeStopped:
          _appUiServices.ViewFactory.RunOnUIThread(() => {
            _masterView.Cursor = System.Windows.Forms.Cursors.Default;
          });
          break;
        case DomainTestState.TestStopping:
        case DomainTestState.RecomputeStopping:
          break;
      }
    }

    /// <summary>
    /// Состояние UI. Если состояние изменяется, изменяется состояние объекта, 
    /// определяющего состояние всего приложения. Это состояние должно отражаться на состоянии UI,
    /// а именно в данный момент могут быть запрещены некоторые функции.
    /// </summary>
    protected virtual void OnApplicationStateChanging(UiTestManager.WorkflowState state) { }
    #endregion
  }
  #endregion


  #region SceneProjectPresenter

  /// <summary>
  /// Класс-представитель, который предоставляет всю функциональность, 
  /// характерную для представителей, которые должны запустить регистрацию
  /// как слушатели событий ProjectManager - ProjectOpened и ProjectClosing.
  /// </summary>
  public abstract class SceneProjectPresenter<ViewT> : PresenterBase where ViewT : IView {
    #region protected fields
    /// <summary>
    /// Captured once at construction, so the presenter stays bound to the project that was open
    /// when it was created.
    /// </summary>
    protected readonly ProjectUiServices _projectServices;
    /// <summary>
    /// Taken from views[0] only. The scene storage, camera lookups and SceneCameraOrNull use this
    /// one index for every view.
    /// </summary>
    protected readonly int _sceneIndex;
    protected readonly ISceneStorage _sceneStorage;

    /// <summary>
    /// ВСЕ представления презентора используемого с сценой и с камерами.
    /// </summary>
    protected readonly IReadOnlyList<ViewT> _views;
    #endregion

    #region constructor
    protected SceneProjectPresenter(ApplicationUiServices appServices,
      ViewT[] views) : base(appServices) {
      // Precondition: a project must already be open. This is checked before the views argument,
      // so with no project open a null views array also yields InvalidOperationException.
      if(appServices.ProjectManager.ProjectUiServicesOrNull == null) {
        throw new InvalidOperationException("Project must be opened for construction " +
          "of this type of presenter.");
      }
      _projectServices = appServices.ProjectManager.ProjectUiServicesOrNull;

      if(views == null) {
        throw new ArgumentNullException("views");
      }
      // An empty array is rejected, because views[0] is needed below to pick the scene.
      if(views.Length == 0) {
        throw new InvalidOperationException("At least one view must exist.");
      }
      // Each element is checked, and a null view raises InvalidOperationException, not
      // ArgumentNullException.
      foreach(var view in views) {
        if(view == null) {
          throw new InvalidOperationException("view cannot be null");
        }
      }
      // The array itself is kept, not copied, and exposed only through the read-only list
      // interface.
      _views = views;

      _sceneIndex = views[0].Id.SceneGroupIndex;
      // The scene storage is resolved once here. A later change of SceneStorages in the same
      // project is not picked up.
      _sceneStorage = _projectServices.ProjectStorage.SceneStorages[_sceneIndex];
    }
    #endregion

    #region protected properties

    protected ProjectStorage ProjectStorage {
      get {
        CheckInitialized();
        return _projectServices.ProjectStorage;
      }
    }

    /// <summary>
    /// Даёт доступ к менеджеру измерительной задачи. Например,
    /// позволяет запустить измерительную задачу.
    /// </summary>
    protected UiTestManager TestManager {
      get {
        CheckInitialized();
        return _projectServices.TestManager;
      }
    }
    protected ValueFilteringManager FilteringManager {
      get {
        CheckInitialized();
        return _projectServices.FilteringManager;
      }
    }

    /// <summary>
    /// Аналогичен FilteringManager.
    /// </summary>
    protected ExpressionsLifetimeManager ExpressionsManager {
      get {
        CheckInitialized();
        return _projectServices.ExpressionsManager;
      }
    }

    /// <summary>
    /// Так же, как и ManagerOrNull.
    /// </summary>
    protected ShownFramesManager ShownFramesManager {
      get {
        CheckInitialized();
        return _projectServices.ShownFramesManager;
      }
    }

    /// <summary>
    /// Returns null when the project has no camera set. Otherwise it indexes PropertyCameras by the
    /// scene index. It goes through ProjectStorage, so it throws if the presenter is not
    /// initialized.
    /// </summary>
    protected IPropertyCameras SceneCameraOrNull {
      get {
        if(ProjectStorage.CameraSet == null) {
          return null;
        }
        return ProjectStorage.CameraSet.PropertyCameras[_sceneIndex];
      }
    }
    #endregion

    #region protected methods
    /// <summary>
    /// SetInitialized has to come first because ProjectManager and TestManager both call
    /// CheckInitialized. The test event subscriptions are made only on the test manager of the
    /// captured project.
    /// </summary>
    protected override void OnWindowOpen() {
      SetInitialized();
      ProjectManager.ProjectOpened += ProjectManager_ProjectOpened;
      ProjectManager.ProjectClosing += ProjectManager_ProjectClosing;

      TestManager.TestStateChanging += OnTestStateChanged;
      TestManager.WorkflowStateChanging += OnApplicationStateChanging;
    }

    /// <summary>
    /// Detaching happens in the reverse order of OnWindowOpen. SetReleased is last because
    /// TestManager and ProjectManager throw once the presenter is released.
    /// </summary>
    protected override void OnWindowClose() {
      TestManager.TestStateChanging -= OnTestStateChanged;
      TestManager.WorkflowStateChanging -= OnApplicationStateChanging;

      ProjectManager.ProjectOpened -= ProjectManager_ProjectOpened;
      ProjectManager.ProjectClosing -= ProjectManager_ProjectClosing;

      SetReleased();
    }
    #endregion

    #region private methods

    /// <summary>
    /// A presenter of this kind lives within one project, so a project opening during its lifetime
    /// is treated as an error and the handler throws.
    /// </summary>
    private void ProjectManager_ProjectOpened(object sender, ProjectLifetimeEventArgs e) {
      throw new InvalidOperationException("Project cannot be opened during lifetime "
        + "of this presenter.");
    }

    /// <summary>
    /// On project close the presenter releases itself early through OnWindowClose. The guard skips
    /// this if it has already been released.
    /// </summary>
    private void ProjectManager_ProjectClosing(object sender, ProjectLifetimeEventArgs e) {
      if(!((IInitializablePresenter)this).Initialized) {
        return;
      }
      OnWindowClose();
    }
    #endregion

    /// <summary>
    /// Uses the same state-to-cursor mapping as the master-view presenter, but applies it to every
    /// view in _views inside one RunOnUIThread call.
    /// </summary>
    protected virtual void OnTestStateChanged(object sender, TestStateEventArgs e) {
      switch(e.TestState) {
        case DomainTestState.TestResuming:
        case DomainTestState.TestStarting:
        case DomainTestState.RecomputeStarting:
          _appUiServices.ViewFactory.RunOnUIThread(() => {
            _views.ForEach(view => view.Cursor = System.Windows.Forms.Cursors.AppStarting);
          });
          break;
        case DomainTestState.TestPaused:
        case DomainTestState.TestStopped:
        case DomainTestState.RecomputeStopped:
          _appUiServices.ViewFactory.RunOnUIThread(() => {
            _views.ForEach(view => view.Cursor = System.Windows.Forms.Cursors.Default);
          });
          break;
        case DomainTestState.TestStopping:
        case DomainTestState.RecomputeStopping:
          break;
      }
    }

    protected virtual void OnApplicationStateChanging(UiTestManager.WorkflowState state) { }

    /// <summary>
    /// This is a two-level lookup: the scene storage by _sceneIndex, then the camera storage by the
    /// view's CamStorageIndex. Passing a ProjectStorage allows the lookup in another project
    /// storage. That overload skips the initialization check.
    /// </summary>
    protected ICameraStorage GetCameraStorage(ProjectStorage projectStorage, IView view) {
      var sceneStorage = projectStorage.SceneStorages[_sceneIndex];
      return sceneStorage.CameraStorages[view.Id.CamStorageIndex];
    }

    /// <summary>
    /// Uses the presenter's own project through the ProjectStorage property, which throws if the
    /// presenter is not initialized.
    /// </summary>
    protected ICameraStorage GetCameraStorage(IView view) {
      return GetCameraStorage(ProjectStorage, view);
    }

    /// <summary>
    /// Возвращает индекс камеры согласно FrameStorage указанного проекта
    /// </summary>
    protected int GetCameraIndex(ProjectStorage projectStorage, IView view) {
      // The frame storage maps each camera storage slot of the scene to a camera index. For
      // example, if GetCameraFrameIndices returns [4, 7] for this scene, a view with
      // CamStorageIndex 1 gets 7.
      var cameraFrameIndex = projectStorage.FrameStorage.GetCameraFrameIndices(_sceneIndex);
      return cameraFrameIndex[view.Id.CamStorageIndex];
    }

    /// <summary>
    /// Возвращает индекс камеры согласно FrameStorage проекта, связанного с 
    /// текущим объектом-представителем.
    /// </summary>
    protected int GetCameraIndex(IView view) {
      // Same lookup against the presenter's own project, with the initialization check from
      // ProjectStorage.
      return GetCameraIndex(ProjectStorage, view);
    }
  }
  #endregion

  #region SingleViewSceneProjectPresenter

  /// <summary>
  /// Представитель, который содержит собственно ссылку на одно представление,
  /// предоставляет защищенный и внутренний (для объектов-контроллеров в том же
  /// пакете) аксессоры для ссылки на представление.
  /// </summary>
  public abstract class SingleViewSceneProjectPresenter<ViewT> :
    SceneProjectPresenter<ViewT> where ViewT : IView {
    #region constructor
    /// <summary>
    /// The single view is wrapped in a one-element array so all base constructor checks apply. A
    /// null view therefore fails with InvalidOperationException.
    /// </summary>
    protected SingleViewSceneProjectPresenter(ApplicationUiServices appServices, ViewT view) :
      base(appServices, new ViewT[] { view }) {
    }
    #endregion

    #region protected properties
    /// <summary>
    /// Always the sole element of _views. Unlike most accessors here, it does not check
    /// initialization.
    /// </summary>
    protected ViewT View {
      get {
        return _views[0];
      }
    }
    #endregion
  }
  #endregion

  public abstract class CameraSingleViewSceneProjectPresenter<ViewT> :
    SingleViewSceneProjectPresenter<ViewT> where ViewT : IView {
    #region fields
    /// <summary>
    /// Resolved once at construction from the view's camera slot inside the scene storage chosen by
    /// the base constructor.
    /// </summary>
    protected readonly ICameraStorage _cameraStorage;
    #endregion

    #region constructor
    protected CameraSingleViewSceneProjectPresenter(
      ApplicationUiServices appServices, ViewT view) : base(appServices, view) {
      int cameraIndex = view.Id.CamStorageIndex;
      _cameraStorage = _sceneStorage.CameraStorages[cameraIndex];
    }
    #endregion
  }
}
