/*
 * Provides a WinForms panel for starting and stopping a live test in one of four run modes, and
 * for starting or stopping recomputation or post-processing. It is the view for a presenter that
 * Reinitialize creates lazily. The constructor tags the run-mode menu items with LiveTestRunMode
 * values and wires the control events. Option edits are written straight into the shared
 * ComputationSettings LiveTestParameters, while start and stop go out as RunRequested and
 * StopRequested. SetLiveTestParameters and UpdateUIState push state back into the controls, so
 * Reinitialize and Link must be set before any handler or UpdateUIState runs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.UI.Properties;
using EvraRen.UI.Controls;
using StateSplitCheckbox = EvraRen.UI.Controls.StateSplitCheckbox;

namespace EvraRen.UI.Panels
{
    public partial class MeasurementPanel : UserControl, IMeasurementView
    {
        #region Private Fields
        /// <summary>
        /// Set from the license in SetGuiBasedOnLicense; ShowRunProperties ANDs every flag with it,
        /// so the run options stay hidden in every mode when the run-test feature is not licensed.
        /// </summary>
        private bool _runTestSupported = false;
        /// <summary>
        /// Null until Reinitialize assigns it; the Lazy defers building the presenter until a
        /// handler or UpdateUIState first reads Value.
        /// </summary>
        private Lazy<MeasurementPresenter> Presenter;
        #endregion

        public MeasurementPanel()
        {
            InitializeComponent();

            // In the designer, stops after layout so no context menus, handlers or license lookups
            // run there.
            if (FormExtensions.IsInDesignMode())
                return;

            _runTest.InitializeContextMenuStrip(_runContextMenu);
            // This selection is made before RegisterUIEvents attaches RunTest_SelectedItemChanged,
            // so that handler does not run for it.
            _runTest.SelectedItem = _runAndNotAppend;
            // These Tag values are cast back to LiveTestRunMode by RunTest_SelectedItemChanged and
            // matched by SetLiveTestParameters; an untagged item would make those casts throw.
            _runAndNotAppend.Tag = LiveTestRunMode.RunAndNotAppend;
            _runInSnapMode.Tag = LiveTestRunMode.RunInSnapMode;
            _runWithTimer.Tag = LiveTestRunMode.RunWithTimer;
            _runWithoutRecording.Tag = LiveTestRunMode.RunWithoutRecording;
            
            _recomputeData.InitializeContextMenuStrip(_recomputeContextMenu);
            _recomputeData.SelectedItem = _recompute;

            RegisterUIEvents();
            SetGuiBasedOnLicense();
        }

        private void RegisterUIEvents()
        {
            _snapFrames.Click += (s, e) => Link.RunEventHandler(() => Presenter.Value.SnapNextFrame());

            // Each option handler writes the control's value into the shared LiveTestParameters
            // object from SettingsLocator; the handler itself does not call the presenter.
            _framesSaved.CheckedChanged +=
                (s, e) =>
                Link.RunEventHandler(
                    () =>
                    SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters.FramesSaved =
                    _framesSaved.Checked);

            _dataComputed.CheckedChanged +=
                (s, e) =>
                Link.RunEventHandler(
                    () =>
                    SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters.DataComputed =
                    _dataComputed.Checked);

            // The cast to int is bounded by the designer range 1 to 10000.
            _batchSize.ValueChanged +=
                (s, e) =>
                Link.RunEventHandler(
                    () =>
                    SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters.BatchSizeFrames =
                    (int)_batchSize.Value);

            // Stored as minutes; the designer allows two decimals and a range of 0.01 to 1000.
            _timerInterval.ValueChanged +=
                (s, e) =>
                Link.RunEventHandler(
                    () =>
                    SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters.TimerIntervalMinutes =
                    (double)_timerInterval.Value);

            _runTest.SelectedItemChanged += RunTest_SelectedItemChanged;

            _runTest.CheckedChanged +=
                (s, e) =>
                Link.RunEventHandler(
                    () =>
                    {
                        // Only a check while the presenter reports no running test raises
                        // RunRequested; unchecking, or a check while LiveTestRunning is already
                        // true, raises StopRequested.
                        if (_runTest.Checked && !Presenter.Value.LiveTestRunning)
                            RunRequested.SafeInvoke(this);
                        else
                            StopRequested.SafeInvoke(this);
                    });

            _recomputeData.CheckedChanged += (s, e) => Link.RunEventHandler(RecomputeData);
        }

        private void SetGuiBasedOnLicense()
        {
            var currentMapper = RegistrationManager.Instance.CurrentMapper;
            _runTestSupported = currentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_RunTest);
            // The chained assignment shows or hides the run button and both checkboxes together.
            _runTest.Visible = _dataComputed.Visible = _framesSaved.Visible = _runTestSupported;
            _recomputeData.Visible = currentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_RecomputeTest);
        }

        private void RunTest_SelectedItemChanged(object sender, EventArgs e)
        {
            var testParameters = SettingsLocator.Instance.GetSettings<ComputationSettings>().LiveTestParameters;
            // After storing the new mode, the parameters are re-applied through
            // SetLiveTestParameters, which also updates which option controls show for that mode.
            testParameters.RunMode = (LiveTestRunMode)_runTest.SelectedItem.Tag;
            SetLiveTestParameters(testParameters);
        }

        internal void UncheckRunTest()
        {
            // Setting Checked to false raises CheckedChanged, so the handler in RegisterUIEvents
            // raises StopRequested.
            Link.RunBlocking(()=>_runTest.Checked = false);
        }

        private void RecomputeData()
        {
            // On check, the selected split item picks which operation starts; with neither item
            // selected, started stays false.
            if (_recomputeData.Checked)
            {
                var started = false;
                if (_recomputeData.SelectedItem == _recompute)
                    started = Presenter.Value.StartRecomputation();
                else if (_recomputeData.SelectedItem == _postProcessOnly)
                    started = Presenter.Value.StartPostProcessing();
                // A refused start unchecks the button, which re-enters this method through
                // CheckedChanged and calls StopRecomputation.
                if (!started)
                    Link.RunBlocking(()=>_recomputeData.Checked = false);
            }
            else
                Presenter.Value.StopRecomputation();
        }

        /// <summary>
        /// Combined with | to choose which option groups ShowRunProperties reveals.
        /// </summary>
        [Flags]
        enum RunProperties
        {
            None = 0,
            Checkboxes = 1,
            BatchSize = 2,
            TimerInterval = 4,
            SnapFrames = 8
        }

        private void ShowRunProperties(RunProperties visibleProps)
        {
            // For example, RunInSnapMode passes Checkboxes|BatchSize|SnapFrames (1+2+8 = 11),
            // which shows the checkboxes, batch size and snap button and hides the timer interval.
            _framesSaved.Visible = _dataComputed.Visible =
                visibleProps.HasFlag(RunProperties.Checkboxes) && _runTestSupported;
            _batchSize.Visible = _batchSizeLbl.Visible =
                visibleProps.HasFlag(RunProperties.BatchSize) && _runTestSupported;
            _timerInterval.Visible = _timerIntervalLbl.Visible =
                visibleProps.HasFlag(RunProperties.TimerInterval) &&_runTestSupported;
            _snapFrames.Visible = visibleProps.HasFlag(RunProperties.SnapFrames) &&_runTestSupported;
        }

        #region IMeasurementView members

        public event EventHandler RunRequested;
        public event EventHandler StopRequested;

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose
        {
            get;
            set;
        }


        /// <summary>
        /// Each call replaces Presenter with a new lazy instance from the factory.
        /// </summary>
        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<MeasurementPresenter>();
        }

        public void ReleaseResources()
        {

        }

        public void SetLiveTestParameters(LiveTestParameters pars)
        {
            Link.RunBlocking(() =>
            {
                // First throws InvalidOperationException if no item's tag equals pars.RunMode.
                _runTest.SelectedItem = _runTest.Items.First(item =>
                                (LiveTestRunMode)item.Tag == pars.RunMode);
                _framesSaved.Checked = pars.FramesSaved;
                _dataComputed.Checked = pars.DataComputed;
                _batchSize.SetValueSafely(pars.BatchSizeFrames);
                _batchSize.Minimum = 1;
                _timerInterval.SetValueSafely((decimal)pars.TimerIntervalMinutes);

                // A run mode not listed here leaves the option visibility as it was.
                switch (pars.RunMode)
                {
                    case LiveTestRunMode.RunAndNotAppend:
                        ShowRunProperties(RunProperties.Checkboxes);
                        break;
                    case LiveTestRunMode.RunInSnapMode:
                        ShowRunProperties(RunProperties.Checkboxes | RunProperties.BatchSize | RunProperties.SnapFrames);
                        break;
                    case LiveTestRunMode.RunWithTimer:
                        ShowRunProperties(RunProperties.Checkboxes | RunProperties.BatchSize | RunProperties.TimerInterval);
                        break;
                    case LiveTestRunMode.RunWithoutRecording:
                        ShowRunProperties(RunProperties.None);
                        break;
                }
            });
        }

        public void SetPostProcessingVisible(bool postProcessingVisible)
        {
            Link.RunBlocking(() =>
                                 {
                                     // When post-processing is hidden, the selection reverts to
                                     // _recompute, so the button cannot stay on an option the user
                                     // can no longer see or change.
                                     if (!postProcessingVisible)
                                         _recomputeData.SelectedItem = _recompute;
                                     _recomputeData.ShowSplit = postProcessingVisible;
                                 });
        }

        public void SetUiToCalibrationMode(bool calibrationModeOn)
        {
            Link.RunBlocking(() =>
            {
                // Calibration forces snap mode and hides the split so the mode cannot be changed;
                // switching calibration off restores the split but keeps the current selection.
                if(calibrationModeOn)
                    _runTest.SelectedItem = _runInSnapMode;
                _runTest.ShowSplit = !calibrationModeOn;
            });
        }

        public void UpdateUIState()
        {
            // Read outside RunBlocking, so Reinitialize must have been called first or Presenter
            // is null.
            var uiStateService = Presenter.Value.UiState;

            Link.RunBlocking(() =>
            {
                _runTest.Enabled = uiStateService.IsRunTestButtonEnabled;
                _recomputeData.Enabled = uiStateService.IsRecomputationButtonEnabled;
                _snapFrames.Enabled = uiStateService.IsSnapButtonEnabled;
                _dataComputed.Enabled = uiStateService.IsDataComputedAndFramesSavedEnabled;
                _framesSaved.Enabled = uiStateService.IsDataComputedAndFramesSavedEnabled;
                _timerInterval.Enabled = uiStateService.IsTimerIntervalEnabled;
                _timerIntervalLbl.Enabled = uiStateService.IsTimerIntervalEnabled;
                _batchSize.Enabled = uiStateService.IsBatchSizeEnabled;
                _batchSizeLbl.Enabled = uiStateService.IsBatchSizeEnabled;

                var runningTest = uiStateService.RunTestButtonStateProperties.ButtonIsChecked;
                _runTest.BackColor = uiStateService.RunTestButtonStateProperties.BackColor;
                // Changing Checked here raises CheckedChanged, so the run and stop logic in
                // RegisterUIEvents can fire from a state refresh.
                _runTest.Checked = runningTest;
                // The caption is the stop text while checked; otherwise it is the selected menu
                // item's text, so it follows the chosen run mode.
                _runTest.Text = runningTest ? UiStrings.stopButtonText : _runTest.SelectedItem.Text;

                _recomputeData.BackColor = uiStateService.RecomputeButtonStateProperties.BackColor;
                _recomputeData.Checked = uiStateService.RecomputeButtonStateProperties.ButtonIsChecked;
                _recomputeData.Text = _recomputeData.Checked ? UiStrings.stopButtonText : _recomputeData.SelectedItem.Text;

            });

        }

        #endregion

        #region IView Members

        /// <summary>
        /// Explicit IView implementation that forwards to the control's own Enabled property.
        /// </summary>
        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion
    }
}
