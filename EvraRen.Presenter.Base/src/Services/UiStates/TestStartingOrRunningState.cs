/*
 * Supplies the fixed UI settings used while a test is starting or running. Window close is vetoed,
 * the results display stays visible, and the run-test button stays enabled so the user can stop
 * the test. The main menu, settings, seeking, snapping and recomputation are all disabled. The
 * menu and button appearance objects are built once per instance. The only value that changes at
 * run time is the run-test warning, which depends on whether the test manager reports a live test.
 */
using System.Windows.Forms;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    /// <summary>
    /// Class describing the UI's  "TestStartingOrRunning" state.
    /// </summary>
    public class TestStartingOrRunningState : UiStateForOpenedProject, IUiState
    {
        #region Fields

        /// <summary>
        /// Every menu entry is switched off, which matches IsMainMenuEnabled returning false.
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
        /// The button is shown checked and in a warning colour. This marks the test as active,
        /// while the recompute button stays unchecked.
        /// </summary>
        private readonly CheckboxButtonStateProperties _runTestButtonStateProperties = new CheckboxButtonStateProperties
        {
            BackColor = System.Drawing.Color.LightCoral,
            ButtonIsChecked = true
        };

        #endregion

        internal TestStartingOrRunningState()
        {
        }

        #region IUiState Members

        public bool VetoWindowClose
        {
            get { return true; /*we do not allow application closing while test is running*/ }
        }

        public bool IsResultsDisplayVisible
        {
            get { return true; }
        }

        public bool IsRunTestButtonEnabled
        {
            get
            {
                return true; //we can stop this test by clicking the button
            }
        }

        public bool IsRecomputationButtonEnabled
        {
            // Test is running, it is not allowed to run recomputation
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
        /// Gives the running-test warning only while TestManager.LiveTestRunning is true, and null
        /// otherwise.
        /// </summary>
        public string IsRunTestExecutingEnabled
        {
            // this state may apply multiple times
            get { return TestManager.LiveTestRunning ? PresenterBaseStrings.testIsRunningWarning : null; }
        }

        /// <summary>
        /// Recomputation is always answered with the recording warning, whether or not a live test
        /// is running yet.
        /// </summary>
        public string IsRecomputeExecutingEnabled
        {
            // Test is running, it is not allowed to run recomputation
            get { return PresenterBaseStrings.recordingDataIsRunningWarning; }
        }

        /// <summary>
        /// Post-processing gets the same recording warning as recomputation.
        /// </summary>
        public string IsPostProcessingExecutingEnabled
        {
            get { return PresenterBaseStrings.recordingDataIsRunningWarning; }
        }

        /// <summary>
        /// Each call returns the same field instance, so a caller that changes its properties
        /// changes them for this state too.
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
