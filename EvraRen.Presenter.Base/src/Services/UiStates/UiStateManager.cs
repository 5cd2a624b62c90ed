/*
 * Holds one object per UI state as a single instance, tracks which one is current, and raises
 * UiStateChanged whenever that changes. Project opening and closing are passed on to the states
 * that need project services before the manager switches to the ready or closed state. Test and
 * workflow state changes from the domain and UI test managers map onto the remaining states. The
 * manager starts in the closed state.
 */
using System;
using System.Collections.Generic;
using EvraRen.Domain.Workflow;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    public sealed class UiStateManager
        : SingleInstanceClass<UiStateManager>
        , IDomainProjectLifetimeEventListener
    {
        private readonly DataProcessingReadyState _dataProcessingReady;
        private readonly PlayerRunningState _playerRunning;
        private readonly ProjectClosedState _projectClosed;
        private readonly RecomputeStartingOrRunningState _recomputeStartingOrRunning;
        private readonly TestPausedState _testPaused;
        private readonly TestStartingOrRunningState _testStartingOrRunning;
        private readonly VideoSavingState _videoSaving;

        private IUiState _currentState;

        /// <summary>
        /// All seven states are created once here and reused; a state change only swaps the
        /// reference.
        /// </summary>
        internal UiStateManager()
        {
            _dataProcessingReady = new DataProcessingReadyState();
            _projectClosed = new ProjectClosedState();
            _recomputeStartingOrRunning = new RecomputeStartingOrRunningState();
            _testStartingOrRunning = new TestStartingOrRunningState();
            _testPaused = new TestPausedState();
            _playerRunning = new PlayerRunningState();
            _videoSaving = new VideoSavingState();

            // The field is still null at this point, so the setter assigns it and raises the
            // event; nothing outside can have subscribed yet.
            CurrentState = _projectClosed;
        }

        public IUiState CurrentState
        {
            get { return _currentState; }
            private set
            {
                // States are compared by reference, so setting the state that is already current
                // raises no event.
                if (_currentState != value)
                {
                    _currentState = value;
                    UiStateChanged.SafeInvoke(this);
                }
            }
        }

        void IDomainProjectLifetimeEventListener.OnProjectOpened(ProjectDomainServices services)
        {
            // Each opened-project state is handed the services before the switch, so
            // UiStateChanged fires only after all of them have been called.
            foreach (UiStateForOpenedProject state in GetOpenedProjectStates())
            {
                state.PropagateDomainProjectOpened(services);
            }
            CurrentState = _dataProcessingReady;
        }

        void IDomainProjectLifetimeEventListener.OnProjectClosing(ProjectDomainServices services)
        {
            // Closing mirrors opening: the states are notified first, then the manager moves to
            // the closed state, which does not depend on project services.
            foreach (UiStateForOpenedProject state in GetOpenedProjectStates())
            {
                state.PropagateDomainProjectClosing(services);
            }
            CurrentState = _projectClosed;
        }

        private IEnumerable<UiStateBase> GetAllStates()
        {
            yield return _dataProcessingReady;
            yield return _projectClosed;
            yield return _recomputeStartingOrRunning;
            yield return _testStartingOrRunning;
            yield return _testPaused;
            yield return _playerRunning;
            yield return _videoSaving;
        }

        /// <summary>
        /// Filters by type with as; ProjectClosedState derives only from UiStateBase, so it is
        /// skipped.
        /// </summary>
        private IEnumerable<UiStateForOpenedProject> GetOpenedProjectStates()
        {
            foreach (UiStateBase state in GetAllStates())
            {
                var openedProjectState = state as UiStateForOpenedProject;
                if (openedProjectState != null)
                {
                    yield return openedProjectState;
                }
            }
        }

        /// <summary>
        /// TestStarting and TestResuming share one state, and both stop events return to the ready
        /// state; any other DomainTestState value leaves the current state unchanged.
        /// </summary>
        public void ChangeTestState(DomainTestState testState)
        {
            switch (testState)
            {
                case DomainTestState.TestStarting:
                case DomainTestState.TestResuming:
                    CurrentState = _testStartingOrRunning;
                    break;

                case DomainTestState.TestPaused:
                    CurrentState = _testPaused;
                    break;

                case DomainTestState.RecomputeStarting:
                    CurrentState = _recomputeStartingOrRunning;
                    break;

                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    CurrentState = _dataProcessingReady;
                    break;
            }
        }

        /// <summary>
        /// Only player and video-saving transitions are handled here; any other workflow state
        /// leaves the current state as it is.
        /// </summary>
        public void ChangeWorkflowState(UiTestManager.WorkflowState state)
        {
            switch (state)
            {
                case UiTestManager.WorkflowState.PlayerStarting:
                    CurrentState = _playerRunning;
                    break;

                case UiTestManager.WorkflowState.SaveVideoStarting:
                    CurrentState = _videoSaving;
                    break;

                case UiTestManager.WorkflowState.PlayerStopped:
                case UiTestManager.WorkflowState.SaveVideoStopped:
                    CurrentState = _dataProcessingReady;
                    break;
            }
        }

        public event EventHandler UiStateChanged;
    }
}
