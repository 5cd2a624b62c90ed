/*
 * Describes the UI while the player runs. The results display and seeking stay available, while
 * every menu entry, action button and setting is off and closing the window is vetoed. All three
 * execution checks return fixed warnings without looking at the project, although the class could
 * reach it through its base.
 */
using System.Drawing;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Domain.Workflow;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    public class PlayerRunningState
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
        /// Both buttons keep the unchecked look they have in the ready state.
        /// </summary>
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

        internal PlayerRunningState()
        {
        }

        /// <summary>
        /// Closing is refused during playback, while the ready and closed states allow it.
        /// </summary>
        public bool VetoWindowClose => true;

        public bool IsResultsDisplayVisible => true;

        public bool IsRunTestButtonEnabled => false;

        public bool IsRecomputationButtonEnabled => false;

        public bool IsSnapButtonEnabled => false;

        public bool IsSettingsEnabled => false;

        public bool IsDataComputedAndFramesSavedEnabled => false;

        public bool IsMainMenuEnabled => false;

        /// <summary>
        /// Seek stays enabled; apart from the results display, it is the only control left on here.
        /// </summary>
        public bool IsSeekEnabled => true;

        public bool IsBatchSizeEnabled => false;

        public bool IsTimerIntervalEnabled => false;

        public string IsRunTestExecutingEnabled => PresenterBaseStrings.runTestIfPlayerRunningWarning;

        public string IsRecomputeExecutingEnabled => PresenterBaseStrings.recomputeTestIfPlayerRunningWarning;

        /// <summary>
        /// Post-processing reuses the recompute warning text instead of a text of its own.
        /// </summary>
        public string IsPostProcessingExecutingEnabled => PresenterBaseStrings.recomputeTestIfPlayerRunningWarning;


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
