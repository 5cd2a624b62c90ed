namespace EvraRen.Presenter.Base.Services.UiStates
{
    /// <summary>
    /// State of all main menu GUI controls.
    /// </summary>
    public interface IUiState
    {
        /// <summary>
        /// Gets a value indicating whether this instance can closed.
        /// </summary>
        bool VetoWindowClose { get; }

        /// <summary>
        /// Results (invalidation) overlay, including slider.
        /// </summary>
        bool IsResultsDisplayVisible { get; }

        /// <summary>
        /// Gets a value indicating whether [is run test button enabled].
        /// </summary>
        bool IsRunTestButtonEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether [is recomputation button enabled].
        /// </summary>
        bool IsRecomputationButtonEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether [is snap button enabled].
        /// </summary>
        bool IsSnapButtonEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether [is settings enabled].
        /// </summary>
        bool IsSettingsEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether [is data computed and frames saved enabled].
        /// </summary>
        bool IsDataComputedAndFramesSavedEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether [is main menu enabled].
        /// </summary>
        bool IsMainMenuEnabled { get; }

        /// <summary>
        /// Whether seeking between frames is allowed.
        /// </summary>
        bool IsSeekEnabled { get; }

        /// <summary>
        /// Whether batch size can be edited.
        /// </summary>
        bool IsBatchSizeEnabled { get; }

        /// <summary>
        /// Whether the timer interval can be edited.
        /// </summary>
        bool IsTimerIntervalEnabled { get; }

        /// <summary>
        /// Gets a text In Progress or null.
        /// </summary>
        string IsRunTestExecutingEnabled { get; }

        /// <summary>
        /// Gets a text In Progress or null.
        /// </summary>
        string IsRecomputeExecutingEnabled { get; }

        /// <summary>
        /// Gets a text In Progress or null.
        /// </summary>
        string IsPostProcessingExecutingEnabled { get; }

        /// <summary>
        /// Gets the state of the run test button.
        /// </summary>
        CheckboxButtonStateProperties RunTestButtonStateProperties { get; }

        /// <summary>
        /// Gets the state of the recomputation button.
        /// </summary>
        CheckboxButtonStateProperties RecomputeButtonStateProperties { get; }

        /// <summary>
        /// Gets the state of the main menu.
        /// </summary>
        MainMenuState MainMenuState { get; }
    }
}
