/*
 * Describes the UI while a live test is paused. The run-test button is shown checked in LightCoral
 * and stays enabled, and so does the snap button. The menu, settings, seek, batch and timer
 * controls and the recompute button are off, and closing the window is vetoed. Recompute and
 * post-processing are refused with a fixed recording warning, while the run-test check asks the
 * test manager each time it is read.
 */
using System.Drawing;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Domain.Workflow;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    public class TestPausedState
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

        private readonly CheckboxButtonStateProperties _recomputeButtonStateProperties =
            new CheckboxButtonStateProperties
            {
                BackColor = Color.YellowGreen,
                ButtonIsChecked = false
            };

        /// <summary>
        /// A checked LightCoral button marks the test as still in progress while it is paused; the
        /// other states show this button unchecked in SkyBlue.
        /// </summary>
        private readonly CheckboxButtonStateProperties _runTestButtonStateProperties =
            new CheckboxButtonStateProperties
            {
                BackColor = Color.LightCoral,
                ButtonIsChecked = true
            };

        internal TestPausedState()
        {
        }

        public bool VetoWindowClose => true;

        public bool IsResultsDisplayVisible => true;

        public bool IsRunTestButtonEnabled => true;

        public bool IsRecomputationButtonEnabled => false;

        /// <summary>
        /// Snap stays enabled while the test is paused, unlike in the ready state.
        /// </summary>
        public bool IsSnapButtonEnabled => true;

        public bool IsSettingsEnabled => false;

        public bool IsDataComputedAndFramesSavedEnabled => false;

        public bool IsMainMenuEnabled => false;

        public bool IsSeekEnabled => false;

        public bool IsBatchSizeEnabled => false;

        public bool IsTimerIntervalEnabled => false;

        /// <summary>
        /// Returns null, letting run test proceed, only while LiveTestRunning is false; if the
        /// manager still reports a running test, the warning is returned.
        /// </summary>
        public string IsRunTestExecutingEnabled =>
            TestManager.LiveTestRunning ? PresenterBaseStrings.testIsRunningWarning : null;

        public string IsRecomputeExecutingEnabled => PresenterBaseStrings.recordingDataIsRunningWarning;

        public string IsPostProcessingExecutingEnabled => PresenterBaseStrings.recordingDataIsRunningWarning;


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
