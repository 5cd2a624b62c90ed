/*
 * Describes the UI from the moment a recomputation is requested until it stops. The recompute
 * button is shown checked in LightCoral and stays enabled, while the menu, run-test, settings and
 * seek controls are off and closing the window is vetoed. Whether recompute or post-processing may
 * start depends on the test manager's RecomputationRunning flag, read on each access, so this one
 * state answers differently during its starting and running phases.
 */
using System.Drawing;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Domain.Workflow;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    public class RecomputeStartingOrRunningState
        : UiStateForOpenedProject
        , IUiState
    {
        private readonly MainMenuState _menuState =
            new MainMenuState
            {
                CreateNewProjectEnabled = false,
                LoadProjectEnabled = false,
                SaveProjectEnabled = false,
                CloseProjectEnabled = false,
                ImportEnabled = false,
                ExportEnabled = false,
                PresentationSettingsEnabled = false,
                CommputationSettingsEnabled = false,
                ToolsEnabled = false
            };

        /// <summary>
        /// A checked LightCoral button marks the active recompute; the ready state shows the same
        /// button unchecked in YellowGreen.
        /// </summary>
        private readonly CheckboxButtonStateProperties _recomputeButtonStateProperties =
            new CheckboxButtonStateProperties
            {
                BackColor = Color.LightCoral,
                ButtonIsChecked = true
            };

        private readonly CheckboxButtonStateProperties _runTestButtonStateProperties =
            new CheckboxButtonStateProperties
            {
                BackColor = Color.SkyBlue,
                ButtonIsChecked = false
            };

        internal RecomputeStartingOrRunningState()
        {
        }

        public bool VetoWindowClose => true;

        public bool IsResultsDisplayVisible => true;

        public bool IsRunTestButtonEnabled => false;

        /// <summary>
        /// Unlike run test, the recompute button stays enabled in this state.
        /// </summary>
        public bool IsRecomputationButtonEnabled => true;

        public bool IsSnapButtonEnabled => false;

        public bool IsSettingsEnabled => false;

        public bool IsDataComputedAndFramesSavedEnabled => false;

        public bool IsMainMenuEnabled => false;

        public bool IsSeekEnabled => false;

        public bool IsBatchSizeEnabled => false;

        public bool IsTimerIntervalEnabled => false;

        /// <summary>
        /// Run test is refused in both phases of this state.
        /// </summary>
        public string IsRunTestExecutingEnabled => PresenterBaseStrings.recomputingIsRunningWarning;


        public string IsRecomputeExecutingEnabled
        {
            // Returns null while the recomputation is only starting and a warning once
            // RecomputationRunning is true; reading TestManager with no project open throws.
            get { return TestManager.RecomputationRunning ? PresenterBaseStrings.recomputingIsRunningWarning : null; }
        }

        public string IsPostProcessingExecutingEnabled
        {
            get { return TestManager.RecomputationRunning ? PresenterBaseStrings.recomputingIsRunningWarning : null; }
        }


        public CheckboxButtonStateProperties RunTestButtonStateProperties
        {
            get { return _runTestButtonStateProperties; }
        }

        public CheckboxButtonStateProperties RecomputeButtonStateProperties
        {
            get { return _recomputeButtonStateProperties; }
        }


        public MainMenuState MainMenuState
        {
            get { return _menuState; }
        }
    }
}
