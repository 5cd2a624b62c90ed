/*
 * Backs the measurement panel. It exposes the current UI state and the live-test flag, and
 * forwards recomputation, post-processing and snap-next-frame requests to the test manager. While
 * the window is open it refreshes the view on every UI state change. On project open it loads
 * live-test parameters from computation settings and sets post-processing visibility and
 * calibration mode.
 */
using System;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Presenter.Panels.Views;
using System.Linq;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    public class MeasurementPresenter : MasterViewProjectLifetimeAwarePresenter<IMeasurementView>
    {
        private readonly UiStateManager _uiStateManager;

        protected MeasurementPresenter(ApplicationUiServices appServices, IMeasurementView view) :
            base(appServices, view)
        {
            _uiStateManager = appServices.UiStateManager;
        }

        public IUiState UiState
        {
            get { return _uiStateManager.CurrentState; }
        }

        public bool LiveTestRunning
        {
            get { return TestManagerOrNull.LiveTestRunning; }
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            _uiStateManager.UiStateChanged += UiStateManager_UiStateChanged;
            // Refreshes immediately so the view reflects the state that already held before the
            // subscription.
            _masterView.UpdateUIState();
        }


        protected override void OnWindowClose()
        {
            _uiStateManager.UiStateChanged -= UiStateManager_UiStateChanged;
            base.OnWindowClose();
        }

        protected override void OnProjectOpened()
        {
            var cs = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            _masterView.SetLiveTestParameters(cs.LiveTestParameters);
            // Post-processing is hidden as soon as any scene storage is a stitched mono scene;
            // with none, it is shown.
            _masterView.SetPostProcessingVisible(
                !ProjectStorageOrNull.SceneStorages.OfType<StitchedMonoSceneStorage>().Any());
            _masterView.SetUiToCalibrationMode(ProjectStorageOrNull.IsCalibrationProject);
        }

        protected override void OnProjectClosing()
        {
        }

        private void UiStateManager_UiStateChanged(object sender, EventArgs e)
        {
            _masterView.UpdateUIState();
        }



        /// <summary>
        /// Snapping a frame means resuming the paused live test; with no open project or no camera
        /// set, the call does nothing.
        /// </summary>
        public void SnapNextFrame()
        {
            if (IsProjectOpen)
            {
                if (ProjectStorageOrNull.CameraSet != null)
                {
                    TestManagerOrNull.ResumePausedLiveTest();
                }
            }
        }

        /// <summary>
        /// Returns the test manager's result as is.
        /// </summary>
        public bool StartRecomputation()
        {
            return TestManagerOrNull.StartRecomputation(false);
        }

        public bool StartPostProcessing()
        {
            return TestManagerOrNull.StartPostProcessing(false);
        }

        public void StopRecomputation()
        {
            TestManagerOrNull.StopRecomputation(false);
        }


    }
}
