/*
 * Gathers the per-project services that presenters use. Storage, expressions, filtering and the
 * frame rate counter are read through from ProjectDomainServices, while ShownFramesManager and
 * UiTestManager are owned here. The nested Factory holds the application-wide dependencies and
 * builds one instance per ProjectDomainServices. The constructor relays the test manager's
 * workflow and test state events into the shared UiStateManager. Disposal detaches those relays
 * and disposes only the two owned managers.
 */
using System;

using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.Computation.Filtering;
using EvraRen.Domain.Misc;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Base {
  /// <summary>
  /// Класс, инкапсулирующий состояния приложения и фоновые службы, которые относятся к отдельно взятому проекту
  /// (во время выполнения измерительной задачи проект закрыт быть не может).
  /// </summary>
  public class ProjectUiServices : SingleDisposeObject {
    #region nested types
    /// <summary>
    /// Keeps the message reporter, heartbeat provider and UI state manager, so a ProjectUiServices
    /// can be built from nothing but the project's domain services.
    /// </summary>
    public class Factory {
      #region private fields
      private readonly IHeartBeatProvider _beatProvider;
      private readonly IMessageReporter _messageReporter;
      private readonly UiStateManager _uiStateManager;
      #endregion

      #region constructor
      public Factory(IMessageReporter messageReporter, IHeartBeatProvider beatProvider,
        UiStateManager uiStateManager) {
        _messageReporter = messageReporter;
        _beatProvider = beatProvider;
        _uiStateManager = uiStateManager;
      }
      #endregion

      #region public methods
      /// <summary>
      /// Фабричный метод создания ProjectUiServices по ProjectDomainServices.
      /// </summary>
      public ProjectUiServices Create(ProjectDomainServices projectDomainServices) {
        // ShownFramesManager is built first because UiTestManager takes it as a constructor
        // argument. Both are then handed to ProjectUiServices, which owns and disposes them.
        var shownFramesManagerDisposable = new ShownFramesManager(projectDomainServices.ProjectStorage,
          projectDomainServices.TestManager, _beatProvider);
        var uiTestManager = new UiTestManager(_messageReporter, projectDomainServices, _uiStateManager,
          shownFramesManagerDisposable);
        return new ProjectUiServices(projectDomainServices, _beatProvider, _uiStateManager,
          shownFramesManagerDisposable, uiTestManager);
      }
      #endregion
    }
    #endregion

    #region private fields
    private readonly ProjectDomainServices _projectDomainServices;
    private readonly ShownFramesManager _shownFramesManagerDisposable;
    private readonly UiTestManager _testManagerDisposable;
    private readonly UiStateManager _uiStateManager;
    #endregion

    #region private constructor
    /// <summary>
    /// Private, so instances come only from Factory.Create. Every argument is null-checked, and the
    /// first null one raises ArgumentNullException with its parameter name.
    /// </summary>
    private ProjectUiServices(ProjectDomainServices projectDomainServices,
      IHeartBeatProvider beatProvider, UiStateManager uiStateManager,
      ShownFramesManager shownFramesManagerDisposable, UiTestManager uiTestManagerDisposable) {
      if(projectDomainServices == null) {
        throw new ArgumentNullException("projectDomainServices");
      }
      if(beatProvider == null) {
        throw new ArgumentNullException("beatProvider");
      }
      if(uiStateManager == null) {
        throw new ArgumentNullException("uiStateManager");
      }
      if(shownFramesManagerDisposable == null) {
        throw new ArgumentNullException("shownFramesManagerDisposable");
      }
      if(uiTestManagerDisposable == null) {
        throw new ArgumentNullException("uiTestManagerDisposable");
      }
      _projectDomainServices = projectDomainServices;
      _uiStateManager = uiStateManager;
      _shownFramesManagerDisposable = shownFramesManagerDisposable;
      _testManagerDisposable = uiTestManagerDisposable;

      // The subscriptions rely on _testManagerDisposable already being assigned, since the
      // TestManager property returns that field.
      TestManager.WorkflowStateChanging += TestManager_WorkflowStateChanging;
      TestManager.TestStateChanged += TestManager_TestStateChanged;
    }
    #endregion

    #region properties
    public ProjectStorage ProjectStorage {
      get {
        return _projectDomainServices.ProjectStorage;
      }
    }

    public UiTestManager TestManager {
      get {
        return _testManagerDisposable;
      }
    }

    public ExpressionsLifetimeManager ExpressionsManager {
      get {
        return _projectDomainServices.ExpressionsManager;
      }
    }

    public ValueFilteringManager FilteringManager {
      get {
        return _projectDomainServices.FilteringManager;
      }
    }

    public ProjectFrameRateCounter FrameRateCounter {
      get {
        return _projectDomainServices.FrameRateCounter;
      }
    }

    public ShownFramesManager ShownFramesManager {
      get {
        return _shownFramesManagerDisposable;
      }
    }
    #endregion

    #region private methods
    /// <summary>
    /// Relays each test state change into the UI state manager shared across the application.
    /// </summary>
    private void TestManager_TestStateChanged(object sender, TestStateEventArgs e) {
      _uiStateManager.ChangeTestState(e.TestState);
    }

    /// <summary>
    /// Relays workflow state changes the same way, so the shared UI state follows the current
    /// project's test manager.
    /// </summary>
    private void TestManager_WorkflowStateChanging(UiTestManager.WorkflowState state) {
      _uiStateManager.ChangeWorkflowState(state);
    }
    #endregion

    #region abstract protected method overrides
    /// <summary>
    /// The relays are detached before the test manager is disposed. ProjectDomainServices is not
    /// disposed here.
    /// </summary>
    protected override void DisposeManagedResources() {
      TestManager.WorkflowStateChanging -= TestManager_WorkflowStateChanging;
      TestManager.TestStateChanged -= TestManager_TestStateChanged;

      _testManagerDisposable.Dispose();
      _shownFramesManagerDisposable.Dispose();
    }
    #endregion
  }
}
