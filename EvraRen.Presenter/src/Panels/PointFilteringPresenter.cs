/*
 * Binds the point filtering panel to the filtering parameters held in computation settings. On
 * project open it subscribes to settings changes and to the project's data-cleared event, shows
 * the current parameters, and enables the panel unless reference data is locked; project close
 * undoes both subscriptions. The panel is disabled while a test or recomputation starts or
 * resumes, and re-enabled afterwards under the same lock rule. User edits change the shared
 * parameters object and then commit the settings.
 */
using System;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    public class PointFilteringPresenter : MasterViewProjectLifetimeAwarePresenter<IPointFilteringView>
    {
        /// <summary>
        /// Assigned only in OnProjectOpened, so the setter methods need a project to have been
        /// opened first or this field is still null.
        /// </summary>
        private ComputationSettings _computationSettings;

        protected PointFilteringPresenter(ApplicationUiServices appServices, IPointFilteringView view) : base(appServices, view)
        {
        }

        protected override void OnProjectOpened()
        {
            _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            _computationSettings.PropertyChanged += ComputationSettings_PropertyChanged;
            ProjectStorageOrNull.DataCleared += ProjectStorage_DataCleared;

            _masterView.EnableUi(!ProjectStorageOrNull.ReferenceDataLocked);
            _masterView.SetPointFilteringParams(_computationSettings.PointFilteringParameters);
        }

        protected override void OnProjectClosing()
        {
            _masterView.EnableUi(false);
            _computationSettings.PropertyChanged -= ComputationSettings_PropertyChanged;
            ProjectStorageOrNull.DataCleared -= ProjectStorage_DataCleared;
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {

            base.OnTestStateChanged(sender, e);
            switch (e.TestState)
            {
                case DomainTestState.RecomputeStarting:
                case DomainTestState.TestStarting:
                case DomainTestState.TestResuming:
                    _masterView.EnableUi(false);
                    break;
                case DomainTestState.TestPaused:
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    if (!ProjectStorageOrNull.ReferenceDataLocked)
                        _masterView.EnableUi(true);
                    break;
            }
        }

        private void ComputationSettings_PropertyChanged(object sender, ComputationSettingPropertyName args)
        {
            _masterView.SetPointFilteringParams(_computationSettings.PointFilteringParameters);
        }

        private void ProjectStorage_DataCleared(object sender, EventArgs e)
        {
            // Re-enables the panel after the project data is cleared, but only when neither a live
            // test nor a recomputation is running.
            if (!TestManagerOrNull.LiveTestRunning && !TestManagerOrNull.RecomputationRunning)
                _masterView.EnableUi(true);
        }

        public void SetPointFilterType(FilterType filterType)
        {
            // Mutates the shared parameters object in place, then commits the settings type
            // through the locator; the window-size setter below follows the same steps.
            _computationSettings.PointFilteringParameters.FilterType = filterType;
            SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
        }

        public void SetFilteredTimeWindowSize(double windowSize)
        {
            _computationSettings.PointFilteringParameters.FilteredTimeWindowSize = windowSize;
            SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
        }
    }
}
