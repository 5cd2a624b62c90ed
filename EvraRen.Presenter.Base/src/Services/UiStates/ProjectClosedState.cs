/*
 * Describes the UI with no project open; the manager starts in this state and returns to it on
 * closing. The menu offers only creating or loading a project, the results display and action
 * buttons are off, and each execution check returns a fixed closed-project warning. The class
 * derives from UiStateBase alone, so it never reads project services and stays usable while none
 * are set.
 */
using System.Drawing;
using EvraRen.Presenter.Base.Properties;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    public class ProjectClosedState
        : UiStateBase
        , IUiState
    {
        /// <summary>
        /// Of the nine menu flags, only create and load are true.
        /// </summary>
        private readonly MainMenuState _menuState =
            new MainMenuState
            {
                CreateNewProjectEnabled = true,
                LoadProjectEnabled = true,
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

        private readonly CheckboxButtonStateProperties _runTestButtonStateProperties =
            new CheckboxButtonStateProperties
            {
                BackColor = Color.SkyBlue,
                ButtonIsChecked = false
            };

        internal ProjectClosedState()
        {
        }

        /// <summary>
        /// Closing the window is allowed here, as it is in the ready state.
        /// </summary>
        public bool VetoWindowClose => false;


        public bool IsResultsDisplayVisible => false;

        public bool IsRunTestButtonEnabled => false;

        public bool IsRecomputationButtonEnabled => false;

        public bool IsSnapButtonEnabled => false;

        /// <summary>
        /// Settings stay enabled with no project open, unlike in the running, paused and playback
        /// states.
        /// </summary>
        public bool IsSettingsEnabled => true;

        public bool IsDataComputedAndFramesSavedEnabled => false;

        public bool IsMainMenuEnabled => true;

        public bool IsSeekEnabled => false;

        public bool IsBatchSizeEnabled => false;

        public bool IsTimerIntervalEnabled => false;

        public string IsRunTestExecutingEnabled => PresenterBaseStrings.runTestOnClosedProjectWarning;

        public string IsRecomputeExecutingEnabled => PresenterBaseStrings.recomputeTestOnClosedProjectWarning;

        /// <summary>
        /// Post-processing shares the recompute warning text.
        /// </summary>
        public string IsPostProcessingExecutingEnabled => PresenterBaseStrings.recomputeTestOnClosedProjectWarning;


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
