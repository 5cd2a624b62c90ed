/*
 * Lets the user manage the value-filter presets of the open project through a view. Each add,
 * update or delete is forwarded to the filtering manager and followed by UpdateFilterList, which
 * pushes the manager's current presets to the view. Activating a preset does not refresh the list.
 * The UI is disabled when a test or recomputation starts and enabled again when it pauses or
 * stops.
 */
using System.Linq;
using EvraRen.Domain.Computation.Filtering;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.StorageHelpers;
using EvraRen.Presenter.Panels.Views;

namespace EvraRen.Presenter.Panels
{
    public class ValueFilteringPresenter : MasterViewProjectLifetimeAwarePresenter<IValueFilteringView>
    {
        #region construction, deconstruction

        protected ValueFilteringPresenter(ApplicationUiServices appServices, IValueFilteringView view) : base(appServices, view)
        {
        }

        /// <summary>
        /// The list is filled once when a project opens. Closing has nothing to undo, since nothing
        /// is subscribed here.
        /// </summary>
        protected override void OnProjectOpened()
        {
            UpdateFilterList();
        }

        protected override void OnProjectClosing()
        {
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);

            switch (e.TestState)
            {
                case DomainTestState.TestStarting:
                case DomainTestState.RecomputeStarting:
                    _masterView.EnableUi(false);
                    break;

                case DomainTestState.TestPaused:
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    _masterView.EnableUi(true);
                    break;

                // Resuming keeps whatever enabled state the UI had when the test paused.
                case DomainTestState.TestResuming:
                    break;
            }
        }

        #endregion construction, deconstruction

        #region public methods

        public string[] GetExistingFilterNames()
        {
            // Names follow the order of the manager's presets and are returned as they are,
            // duplicates included.
            return FilteringManagerOrNull.Presets.Select(item => item.Name).ToArray();
        }

        public GraphDataSeriesIdentifier[] GetAvailableDataSeries()
        {
            // Unlike the results display, which passes null, this passes
            // typeof(ValueFilteringManager) when asking for the reference graph data.
            return
                ProjectStorageOrNull.GetReferenceGraphData(typeof(ValueFilteringManager))
                    .GetAllEnabledGraphDataUnits()
                    .Select(item => item.SeriesIdentifier)
                    .ToArray();
        }

        public void AddValueFilter(ValueFilter filter)
        {
            FilteringManagerOrNull.AddFilter(filter);
            UpdateFilterList();
        }

        public void UpdateValueFilter(
            ValueFilter oldFilter,
            ValueFilter newFilter)
        {
            FilteringManagerOrNull.UpdateFilter(oldFilter, newFilter);
            UpdateFilterList();
        }

        public void DeleteValueFilter(ValueFilter filter)
        {
            // deleting should not remove the active filter shown in the results display - it may result in a dissapearing curve
            FilteringManagerOrNull.DeleteFilter(filter);
            UpdateFilterList();
        }

        public void SetValueFilterActive(
            string filterName,
            bool activeNotInactive)
        {
            // Only the active state changes here; the list in the view is not refreshed by this
            // method.
            FilteringManagerOrNull.SetPresetNameAsActiveWithNotification(
                filterName,
                activeNotInactive);
        }
        #endregion public methods

        public void UpdateFilterList()
        {
            _masterView.UpdateFilterList(FilteringManagerOrNull.Presets);
        }
    }
}
