using System.Linq;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Base.Services.UiStates;
using System.Threading;
using NUnit.Framework;

namespace EvraRen.Tests.PresenterBase
{
    /// <summary>
    /// UiStateManager as ApplicationUiServices owns it: the project manager opens and closes it,
    /// ProjectUiServices passes it the test states of 003's DomainTestManager and the workflow
    /// states of UiTestManager. Each state says which commands are enabled or checked, and why a
    /// run or recomputation is refused.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class UiStateManagerTests
    {
        /// <summary>+ enabled/checked, - not: main menu, save, run, recompute, snap, seek, settings, run checked, recompute checked, veto close.</summary>
        private static string Commands(IUiState state)
        {
            var flags = new[]
            {
                state.IsMainMenuEnabled, state.MainMenuState.SaveProjectEnabled, state.IsRunTestButtonEnabled,
                state.IsRecomputationButtonEnabled, state.IsSnapButtonEnabled, state.IsSeekEnabled, state.IsSettingsEnabled,
                state.RunTestButtonStateProperties.ButtonIsChecked, state.RecomputeButtonStateProperties.ButtonIsChecked, state.VetoWindowClose,
            };
            return new string(flags.Select(flag => flag ? '+' : '-').ToArray());
        }

        [Test]
        public void EachOfTheSevenStatesEnablesAndChecksItsCommands()
        {
            using (var env = new UiEnvironment())
            {
                UiStateManager states = env.Services.UiStateManager;
                Assert.IsInstanceOf<ProjectClosedState>(states.CurrentState);
                Assert.AreEqual("+-----+---", Commands(states.CurrentState));
                Assert.AreEqual(PresenterBaseStrings.runTestOnClosedProjectWarning, states.CurrentState.IsRunTestExecutingEnabled);

                env.ImportProject(3);
                Assert.IsInstanceOf<DataProcessingReadyState>(states.CurrentState);
                Assert.AreEqual("++++-++---", Commands(states.CurrentState));
                // An imported project has no camera to run, and no probe to recompute.
                Assert.AreEqual(PresenterBaseStrings.anyActiveCameraWarning, states.CurrentState.IsRunTestExecutingEnabled);
                Assert.AreEqual(PresenterBaseStrings.recomputeNoProbesWarning, states.CurrentState.IsRecomputeExecutingEnabled);

                // 003's events of a live test, as ProjectUiServices hands them on.
                states.ChangeTestState(DomainTestState.TestStarting);
                Assert.IsInstanceOf<TestStartingOrRunningState>(states.CurrentState);
                Assert.AreEqual("--+----+-+", Commands(states.CurrentState));
                states.ChangeTestState(DomainTestState.TestPaused);
                Assert.IsInstanceOf<TestPausedState>(states.CurrentState);
                Assert.AreEqual("--+-+--+-+", Commands(states.CurrentState));
                states.ChangeTestState(DomainTestState.TestResuming);
                Assert.IsInstanceOf<TestStartingOrRunningState>(states.CurrentState);
                states.ChangeTestState(DomainTestState.TestStopping);
                Assert.IsInstanceOf<TestStartingOrRunningState>(states.CurrentState, "stopping keeps the state");
                states.ChangeTestState(DomainTestState.TestStopped);
                Assert.IsInstanceOf<DataProcessingReadyState>(states.CurrentState);

                states.ChangeTestState(DomainTestState.RecomputeStarting);
                Assert.IsInstanceOf<RecomputeStartingOrRunningState>(states.CurrentState);
                Assert.AreEqual("---+----++", Commands(states.CurrentState));
                Assert.AreEqual(PresenterBaseStrings.recomputingIsRunningWarning, states.CurrentState.IsRunTestExecutingEnabled);
                states.ChangeTestState(DomainTestState.RecomputeStopped);
                Assert.IsInstanceOf<DataProcessingReadyState>(states.CurrentState);

                // The player and the video export announce themselves through the project's UiTestManager.
                var testManager = env.Project.TestManager;
                testManager.PrepareForSeekerPlaying();
                Assert.IsInstanceOf<PlayerRunningState>(states.CurrentState);
                Assert.AreEqual("-----+---+", Commands(states.CurrentState));
                Assert.IsFalse(testManager.StartLiveTest(false, true), "no live test while the player runs");
                Assert.Contains(PresenterBaseStrings.runTestIfPlayerRunningWarning, env.Reporter.Infos.ToArray());
                testManager.FinalizeSeekerPlaying();
                Assert.IsInstanceOf<DataProcessingReadyState>(states.CurrentState);

                testManager.PrepareForVideoSaving();
                Assert.IsInstanceOf<VideoSavingState>(states.CurrentState);
                Assert.AreEqual("---------+", Commands(states.CurrentState));
                Assert.AreEqual(PresenterBaseStrings.recomputeTestIfVideoSavingWarning, states.CurrentState.IsRecomputeExecutingEnabled);
                testManager.FinalizeVideoSaving();
                Assert.IsInstanceOf<DataProcessingReadyState>(states.CurrentState);

                env.Services.ProjectManager.AbsoluteCloseProjectIfAny();
                Assert.IsInstanceOf<ProjectClosedState>(states.CurrentState);
            }
        }
    }
}
