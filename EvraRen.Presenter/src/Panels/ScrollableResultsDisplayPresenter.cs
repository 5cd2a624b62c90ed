/*
 * Feeds graph data of the open project into a scrollable results view and keeps it in step with
 * seeking, newly computed frames, coordinate-system locking and IO service changes. IO service
 * deletion is watched for the window's lifetime. The other subscriptions are made in
 * OnProjectOpened and removed in OnProjectClosing, which must therefore find the same scene
 * storages and settings instance. Buttons are disabled while a test or recomputation starts and
 * re-enabled when it pauses or stops. Public helpers map data series to the descriptions of
 * associated IO services and publish the list of selectable series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.IO;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    public class ScrollableResultsDisplayPresenter : MasterViewProjectLifetimeAwarePresenter<IScrollableResultsDisplayView>
    {
        /// <summary>
        /// Taken from the application services at construction. Its ServiceDeleted event is bound
        /// to window open and close rather than to the project lifetime.
        /// </summary>
        private readonly IIOServiceStorage _ioServiceManager;

        #region construction, deconstruction

        protected ScrollableResultsDisplayPresenter(ApplicationUiServices appServices, IScrollableResultsDisplayView view) : base(appServices, view)
        {
            _ioServiceManager = appServices.IOServiceManager;
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            _ioServiceManager.ServiceDeleted += IoServiceManager_ServiceDeleted;
        }

        protected override void OnWindowClose()
        {
            _ioServiceManager.ServiceDeleted -= IoServiceManager_ServiceDeleted;

            base.OnWindowClose();
        }

        #endregion construction, deconstruction

        #region Getters and setters from GUI

        // nothing here

        #endregion Getters and setters from GUI

        #region external events - project related, etc.

        private ComputationSettings _computationSettings;

        protected override void OnProjectOpened()
        {
            // The display starts from the reference graph data before any frame is sought.
            _masterView.SetDisplayedData(ProjectStorageOrNull.GetReferenceGraphData(null), false);

            foreach (var sceneStorage in ProjectStorageOrNull.SceneStorages)
            {
                // Only mono scenes expose a coordinate system here; other storages are skipped,
                // both here and when unsubscribing.
                var monoSceneStorage = sceneStorage as MonoSceneStorage;
                if (monoSceneStorage != null)
                {
                    monoSceneStorage.CoordinateSystem.Value.PropertyChanged += CoordinateSystem_PropertyChanged;
                }
            }

            // The instance is kept in a field so that OnProjectClosing unsubscribes from the same
            // object it subscribed to.
            _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            _computationSettings.PropertyChanged += ComputationSettings_PropertyChanged;

            ShownFramesManagerOrNull.ShownFrames += ShownFramesManager_ShownFrames;
        }

        protected override void OnProjectClosing()
        {
            foreach (var sceneStorage in ProjectStorageOrNull.SceneStorages)
            {
                var monoSceneStorage = sceneStorage as MonoSceneStorage;
                if (monoSceneStorage != null)
                {
                    monoSceneStorage.CoordinateSystem.Value.PropertyChanged -= CoordinateSystem_PropertyChanged;
                }
            }

            _computationSettings.PropertyChanged -= ComputationSettings_PropertyChanged;

            ShownFramesManagerOrNull.ShownFrames -= ShownFramesManager_ShownFrames;
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            // TestResuming deliberately leaves the buttons in whatever state they already had.
            switch (e.TestState)
            {
                // Starting a test or a recompute locks the buttons; pausing or stopping either one
                // unlocks them.
                case DomainTestState.TestStarting:
                case DomainTestState.RecomputeStarting:
                    _masterView.SetButtonsEnabled(false);
                    break;

                case DomainTestState.TestPaused:
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    _masterView.SetButtonsEnabled(true);
                    break;

                case DomainTestState.TestResuming:
                    break;
            }
        }

        #endregion external events - project related, etc.

        #region msg/events from the Model

        // nothing here

        #endregion msg/events from the Model

        #region msg/events from the GUI

        // nothing here

        #endregion msg/events from the GUI

        #region Properties
        public IReadOnlyList<IService> IOServices => _ioServiceManager.Services;

        /// <summary>
        /// False when there is no test manager; otherwise true while either a live test or a
        /// recomputation runs.
        /// </summary>
        public bool IsRecordingRunning
        {
            get
            {
                if (TestManagerOrNull == null)
                {
                    return false;
                }

                return TestManagerOrNull.LiveTestRunning || TestManagerOrNull.RecomputationRunning;
            }
        }
        #endregion Properties

        #region public methods

        /// <summary>
        /// Returns the descriptions of IO services whose Id appears among the ids associated with
        /// the series, in the order of IOServices. With no project open, or no match, the array is
        /// empty. Example: associated ids {3, 7} and services with ids 1, 3 and 7 yield the
        /// descriptions of the second and third services.
        /// </summary>
        public string[] GetAssociatedServiceNames(string seriesName)
        {
            if (!IsProjectOpen)
            {
                return new string[0];
            }

            var availableNames = new List<string>();

            // Settings are read here rather than from _computationSettings, which is set only once
            // a project has opened.
            var computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            var associatedTags = computationSettings.IOServiceOutputValuesStorage.GetAssociatedServiceId(seriesName);

            foreach (var service in IOServices)
            {
                if (associatedTags.Any(item => item == service.Id))
                {
                    availableNames.Add(service.Description);
                }
            }

            return availableNames.ToArray();
        }

        /// <summary>
        /// Puts the identifier of every enabled series in the reference graph data after the
        /// leading empty entry, then hands the whole list to SeriesIdentifierTypeConverter.
        /// </summary>
        public void UpdateAvailableOutputValues()
        {
            var allKnownSeries = new List<GraphDataSeriesIdentifier> { new GraphDataSeriesIdentifier() }; // empty one for "no selection"; this may cause troubles when saving

            allKnownSeries.AddRange(
                ProjectStorageOrNull
                    .GetReferenceGraphData(null)
                    .GetAllEnabledGraphDataUnits()
                    .Select(item => item.SeriesIdentifier));

            SeriesIdentifierTypeConverter.UpdateAvailableSeries(allKnownSeries);
        }

        public void CommitChangesInComputationSettings()
        {
            SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
        }

        #endregion public methods

        #region private helper methods

        /// <summary>
        /// When the coordinate system's position lock changes and reference data is not locked, the
        /// reference graph data is shown again; other names are ignored.
        /// </summary>
        private void CoordinateSystem_PropertyChanged(
            object sender,
            Domain.Computation.PerspCoordSystemPropertyName name)
        {
            switch (name)
            {
                case Domain.Computation.PerspCoordSystemPropertyName.PositionLocked:
                    if (!ProjectStorageOrNull.ReferenceDataLocked)
                    {
                        _masterView.SetDisplayedData(ProjectStorageOrNull.GetReferenceGraphData(null), false);
                    }
                    break;
            }
        }


        private void ShownFramesManager_ShownFrames(
            object sender,
            ShownFramesEventArgs e)
        {
            switch (e.EventType)
            {
                case ShownFramesEventType.SeekPerformed:
                {
                    // && binds tighter than ||, so reference data is shown either for a seek to
                    // the reference frame while reference data is unlocked, or for any negative
                    // index. Example: with reference frame 10, a seek to 10 shows reference data
                    // when unlocked but frame 10's data when locked, and a seek to -1 always shows
                    // reference data.
                    if (e.FrameIndexOrNegative == ProjectStorageOrNull.ReferenceFrameIndexOrNegative &&
                        !ProjectStorageOrNull.ReferenceDataLocked ||
                        e.FrameIndexOrNegative < 0)
                    {
                        _masterView.SetDisplayedData(ProjectStorageOrNull.GetReferenceGraphData(null), false);
                    }
                    else
                    {
                        _masterView.SetDisplayedData(
                            ProjectStorageOrNull.GetGraphData(e.FrameIndexOrNegative, null),
                            false);
                    }
                    break;
                }

                // A freshly computed frame always replaces the display with that frame's data.
                case ShownFramesEventType.FrameDataComputed:
                {
                    _masterView.SetDisplayedData(
                        ProjectStorageOrNull.GetGraphData(e.FrameIndexOrNegative, null),
                        false);
                    break;
                }
            }
        }

        /// <summary>
        /// Only a change to the IO service output values refreshes the associated services.
        /// </summary>
        private void ComputationSettings_PropertyChanged(
            object sender,
            ComputationSettingPropertyName name)
        {
            if (name == ComputationSettingPropertyName.IOServiceOutputValues)
            {
                _masterView.RefreshAssociatedServices(ProjectStorageOrNull.GetReferenceGraphData(null));
            }
        }

        /// <summary>
        /// Deletion can happen with no project open, so the refresh is guarded; the view then gets
        /// the reference graph data, as on a settings change.
        /// </summary>
        private void IoServiceManager_ServiceDeleted(object sender, EventArgs e)
        {
            if (IsProjectOpen)
            {
                _masterView.RefreshAssociatedServices(ProjectStorageOrNull.GetReferenceGraphData(null));
            }
        }

        #endregion private helper methods
    }
}
