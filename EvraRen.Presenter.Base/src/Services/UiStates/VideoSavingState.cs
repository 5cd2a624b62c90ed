/*
 * Supplies the fixed UI settings used while a video is being saved. Window close is vetoed and the
 * results display stays visible. Every control is disabled, including the run-test button, and the
 * main menu entries are all switched off. Requests to run a test, recompute or post-process always
 * get a video-saving warning string, with no check of test state. The menu and button appearance
 * objects are built once per instance and returned by reference.
 */
using System.Windows.Forms;
using EvraRen.Presenter.Base.Properties;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    /// <summary>
    /// Class describing the UI's  "VideoSaving" state.
    /// </summary>
    public class VideoSavingState : UiStateForOpenedProject, IUiState
    {
        #region Fields

        /// <summary>
        /// All menu entries are disabled, which matches IsMainMenuEnabled returning false.
        /// </summary>
        private readonly MainMenuState _menuState = new MainMenuState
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

        private readonly CheckboxButtonStateProperties _recomputeButtonStateProperties = new CheckboxButtonStateProperties
        {
            BackColor = System.Drawing.Color.YellowGreen,
            ButtonIsChecked = false
        };

        /// <summary>
        /// The run-test button is shown unchecked in its own colour, unlike the checked look it has
        /// in the test-running state.
        /// </summary>
        private readonly CheckboxButtonStateProperties _runTestButtonStateProperties = new CheckboxButtonStateProperties
        {
            BackColor = System.Drawing.Color.SkyBlue,
            ButtonIsChecked = false
        };

        #endregion

        internal VideoSavingState()
        {
        }

        #region IUiState Members

        public bool VetoWindowClose
        {
            get { return true; /*we do not allow application closing while video saving is running*/ }
        }

        public bool IsResultsDisplayVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Unlike the test-running state, the button is disabled here, so a test can neither start
        /// nor stop during saving.
        /// </summary>
        public bool IsRunTestButtonEnabled
        {
            get
            {
                // Video saving is running
                return false;
            }
        }

        public bool IsRecomputationButtonEnabled
        {
            // Video saving is running
            get
            {
                return false;
            }
        }

        public bool IsSnapButtonEnabled
        {
            get
            {
                return false;
            }
        }

        public bool IsSettingsEnabled
        {
            get { return false; }
        }

        public bool IsDataComputedAndFramesSavedEnabled
        {
            get { return false; }
        }

        public bool IsMainMenuEnabled
        {
            get { return false; }
        }

        public bool IsSeekEnabled
        {
            get { return false; }
        }

        public bool IsBatchSizeEnabled
        {
            get { return false; }
        }

        public bool IsTimerIntervalEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// This returns the warning on every call, with no check of the test manager.
        /// </summary>
        public string IsRunTestExecutingEnabled
        {
            get { return PresenterBaseStrings.runTestIfVideoSavingWarning; }
        }

        public string IsRecomputeExecutingEnabled
        {
            get { return PresenterBaseStrings.recomputeTestIfVideoSavingWarning; }
        }

        /// <summary>
        /// Post-processing reuses the recompute warning text.
        /// </summary>
        public string IsPostProcessingExecutingEnabled
        {
            get { return PresenterBaseStrings.recomputeTestIfVideoSavingWarning; }
        }


        /// <summary>
        /// The same instance is returned each time, so changes made by a caller persist in this
        /// state.
        /// </summary>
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

        #endregion
    }
}
