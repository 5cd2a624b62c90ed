/*
 * Shows one result item per enabled graph data unit in a flow panel, matching items to series by
 * title so that visibility and aliases follow a series when the list changes. SetDisplayedData
 * resizes and reorders the items, then fills each item and its tooltip. When a filtered series
 * newly appears its source series is hidden, and the source can be shown again when the filter
 * leaves. Alias, visibility and I/O clicks go to the graphs presenter or this panel's presenter.
 * Reinitialize must have run before data or clicks arrive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.TesterTypes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Controls.Properties;
using EvraRen.UI.Dialogs;
using EvraRen.UI.Properties;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.UI.Panels
{
    public partial class ScrollableResultsDisplay : UserControl, IScrollableResultsDisplayView
    {
        /// <summary>
        /// Keyed by exact runtime type: SetResultItemData indexes it with GetType(), so a unit of
        /// any type not listed here, a subclass included, throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, Color> ResultItemColorSchemeMapper = new Dictionary<Type, Color>
        {
            { typeof(PrimitiveGraphDataUnit), Color.LimeGreen },
            { typeof(MeasuredGraphDataUnit), Color.DarkOrange },
            { typeof(ExpressionGraphDataUnit), Color.OrangeRed },
            { typeof(FilteredGraphDataUnit), Color.DeepSkyBlue },
        };

        public ScrollableResultsDisplay()
        {
            InitializeComponent();

            if (this.IsInDesignMode())
                return;

            RegisterUIEvents();
        }

        /// <summary>
        /// Every child of _panel is a ScrollableResultItem; the casts and foreach loops below
        /// depend on that.
        /// </summary>
        private int DisplayCount { get { return _panel.Controls.Count; } }


        #region Panel Implementation

        #region Presenters

        private Lazy<GraphsPanelPresenter> GraphsPresenter;
        private Lazy<ScrollableResultsDisplayPresenter> Presenter;

        #endregion

        public Dictionary<string, bool> GetVisibilityFlags()
        {
            var result = new Dictionary<string, bool>();

            // Titles must be unique, since Add throws ArgumentException on a repeated key.
            foreach (ScrollableResultItem item in _panel.Controls)
                result.Add(item.Title, item.Shown);

            return result;
        }

        public void SetDisplayedData(GraphFrameData graphDataMm, bool renamedOnly)
        {
            if (graphDataMm == null)
                throw new ArgumentNullException("graphDataMm");

            // If Link is not set the whole update is skipped, unlike the other view methods, which
            // call Link directly.
            Link?.RunBlocking(() =>
            {
                var graphData = graphDataMm.GetAllEnabledGraphDataUnits();

                SuspendLayout();

               
                // ReorderDisplays needs at least as many items as units. With more items it runs
                // first, moving matching titles to the front so the extras removed from the end
                // are stale: items A, B, C with data C, A become C, A, B, and B is removed.
                // Otherwise new items are appended first and then ordered.
                if (DisplayCount > graphData.Length)
                {
                    ReorderDisplays(graphData);
                    PrepareDisplays(graphData);
                }
                else
                {
                    PrepareDisplays(graphData);
                    ReorderDisplays(graphData);
                }

                ResumeLayout(true);

                // Hiding must run before SetResultItemData, while the item still carries its
                // previous title, which AutoHideFilteredValue compares against.
                for (var i = 0; i < graphData.Length; i++)
                {
                    var dataUnit = graphData[i];

                    AutoHideFilteredValue(i, dataUnit);

                    // With renamedOnly set, a title change keeps the item's Shown state instead of
                    // resetting it.
                    SetResultItemData(i, graphData, !renamedOnly);
                    SetToolTip(i, dataUnit);
                }

            });
        }

        public void RefreshAssociatedServices(GraphFrameData graphFrameData)
        {
            Link.RunBlocking(() =>
            {
                var allDataUnits = graphFrameData.GetAllEnabledGraphDataUnits();
                // Indexes items by unit position, so the panel must already hold at least as many
                // items, as it does after SetDisplayedData for the same data.
                for (int i = 0; i < allDataUnits.Length; i++)
                    SetToolTip(i, allDataUnits[i]);
            });
        }

        public void SetButtonsEnabled(bool enabled)
        {
            Link.RunBlocking(() =>
            {
                foreach (object item in _panel.Controls)
                    ((ScrollableResultItem)item).SetButtonsEnabled(enabled);
            });
        }

        #endregion


        #region Initialization

        #region RegisterUIEvents() Method

        private void RegisterUIEvents()
        {
            _helpBtn.Click += (s, e) =>
            {
                using (var graphDataInfoDialog = new GraphDataInfoDialog())
                    graphDataInfoDialog.ShowDialog();
            };
        }

        #endregion

        #endregion

        #region Display Initialization

        private void PrepareDisplays(GraphDataUnitBase[] graphData)
        {
            while (DisplayCount < graphData.Length)
                CreateNewResultItem();
            // Each pass disposes the last item, and disposing a control removes it from its
            // parent, which lowers DisplayCount and ends this loop.
            while (DisplayCount > graphData.Length)
                RemoveResultItem(graphData);
        }

        private void ReorderDisplays(GraphDataUnitBase[] graphData)
        {
            if (DisplayCount < graphData.Length)
                throw new InvalidOperationException("Call PrepareDisplays() first!");

            // When counts match, the loop runs from the last unit to the first, otherwise from the
            // first; items whose title matches no unit are not moved.
            var reverseOrder = DisplayCount == graphData.Length;
            var startIndex = reverseOrder ? graphData.Length - 1 : 0;
            for (var i = startIndex; reverseOrder ? i >= 0 : i < graphData.Length; i += reverseOrder ? -1 : 1)
            {
                var name = graphData[i].SeriesName;
                foreach (ScrollableResultItem item in _panel.Controls)
                {
                    if (item.Title != name)
                        continue;

                    _panel.Controls.SetChildIndex(item, i);
                    break;
                }
            }
        }

        private void CreateNewResultItem()
        {
            var newItem = new ScrollableResultItem();
            newItem.AliasChanged += ScrollableResultsItem_AliasChanged;
            newItem.ShownChanged += ScrollableResultsItem_ShownChanged;
            newItem.IoClick += ScrollableResultsItem_IoClick;

            _panel.Controls.Add(newItem);
        }

        private void RemoveResultItem(GraphDataUnitBase[] graphData)
        {
            var idx = DisplayCount - 1;
            var itemToRemove = _panel.Controls[idx];
            // Called before Dispose, while the item's Tag still holds the unit it last showed.
            AutoShowNonFilteredValue(idx, graphData);
            itemToRemove.Dispose();
        }

        #endregion

        #region Data Assignment

        private void AutoHideFilteredValue(int index, GraphDataUnitBase dataUnit)
        {
            var filter = dataUnit as FilteredGraphDataUnit;
            if (filter == null)
                return;

            var measureId = filter.Source.SeriesIdentifier as MeasuredGraphDataSeriesIdentifier;
            // Filters of the frame-relative time series never hide their source.
            if (measureId != null && measureId.Type == MeasuredQuantityType.FrameRelativeTimeSeconds)
                return;

            // A filter already shown in this slot leaves its source alone, so the source is hidden
            // only when the filter first lands here.
            if (((ScrollableResultItem)_panel.Controls[index]).Title == dataUnit.SeriesName)
                return;

            foreach (ScrollableResultItem item in _panel.Controls)
            {
                if (item.Title != filter.Source.SeriesName)
                    continue;

                item.Shown = false;
                return;
            }
        }

        private void AutoShowNonFilteredValue(int index, GraphDataUnitBase[] allDataUnits)
        {
            // Works from the unit the item last showed, read from its Tag, not from the new data.
            var filter = ((ScrollableResultItem)_panel.Controls[index]).Tag as FilteredGraphDataUnit;
            if (filter == null)
                return;

            foreach (var unit in allDataUnits)
            {
                var otherFilter = unit as FilteredGraphDataUnit;
                if (otherFilter != null && otherFilter.Source.SeriesName == filter.SeriesName)
                    return;
            }

            foreach (ScrollableResultItem item in _panel.Controls)
            {
                if (item.Title != filter.Source.SeriesName)
                    continue;

                item.Shown = true;
                return;
            }
        }

        private void SetResultItemData(int index, GraphDataUnitBase[] allDataUnits, bool resetShownIfDifferent)
        {
            var resultItem = (ScrollableResultItem)_panel.Controls[index];
            var dataUnit = allDataUnits[index];

            // Both sides are evaluated by &; the previous filter's source is shown again before
            // the new unit replaces the Tag.
            if (resultItem.Title != dataUnit.SeriesName & resetShownIfDifferent)
            {
                AutoShowNonFilteredValue(index, allDataUnits);
                resultItem.Shown = true;
            }

            resultItem.Tag = dataUnit;
            resultItem.Title = dataUnit.SeriesName;
            resultItem.OriginalName = dataUnit.SeriesIdentifier.OriginalName;
            resultItem.BoxColor = ResultItemColorSchemeMapper[dataUnit.GetType()];

            var exp = dataUnit as ExpressionGraphDataUnit;
            // An expression with an error message shows the error instead of a value.
            if (exp != null && !string.IsNullOrEmpty(exp.ErrorMessage))
                resultItem.SetError(exp.ErrorMessage);
            else
                resultItem.SetValue(dataUnit.DataValue);
        }

        private void SetToolTip(int index, GraphDataUnitBase dataUnit)
        {
            // While recording runs, tooltips keep their last text and the presenter is not asked
            // for service names.
            if (Presenter.Value.IsRecordingRunning)
                return;

            var relevantServices = Presenter.Value.GetAssociatedServiceNames(dataUnit.SeriesName);
            ((ScrollableResultItem)_panel.Controls[index]).SetIOTooltip(relevantServices);
        }

        #endregion


        #region Control Event Handlers

        private void ScrollableResultsItem_AliasChanged(object sender, AliasChangedEventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                // An alias containing any reserved expression character is rejected with a message
                // and never reaches the presenter.
                if (e.Alias.Any(ch => ValueExpression.AllReservedCharacters.Contains(ch)))
                {
                    MessageBox.Show(string.Format(UiControlsStrings.genericNameChangedErrorStr, e.Alias, ValueExpression.AllReservedCharactersAsUiString),
                        UiControlsStrings.errorStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The Tag set in SetResultItemData tells which series the alias belongs to.
                var dataUnit = (GraphDataUnitBase)((ScrollableResultItem)sender).Tag;
                GraphsPresenter.Value.UpdateSeriesAlias(dataUnit.SeriesIdentifier, e.Alias);
            });
        }

        private void ScrollableResultsItem_ShownChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                var visibilityFlags = GetVisibilityFlags();

                // Sends the whole title-to-visibility map, not just the changed item.
                GraphsPresenter.Value.UpdateSeriesVisibility(visibilityFlags, true);
            });
        }

        private void ScrollableResultsItem_IoClick(object sender, EventArgs e)
        {
            // Checked outside Link.RunEventHandler, so the no-service message appears before any
            // presenter work.
            if (!IsAnyServicePresent())
                return;

            Link.RunEventHandler(() =>
            {
                var outputValueSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>().IOServiceOutputValuesStorage;
                Presenter.Value.UpdateAvailableOutputValues();
                // Changes are committed to the computation settings only when the dialog closes
                // with OK.
                using (var editor = new OutputValueSettingsDialog(outputValueSettings, Presenter.Value.IOServices))
                    if (editor.ShowDialog() == DialogResult.OK)
                        Presenter.Value.CommitChangesInComputationSettings();
            });
        }

        private bool IsAnyServicePresent()
        {
            if (Presenter.Value.IOServices.Count == 0)
            {
                MessageBox.Show(UiStrings.noIOServicePresent);
                return false;
            }

            return true;
        }

        #endregion


        #region IPanelView implementation

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        #endregion


        #region IViewBase implementation

        public void Reinitialize(IPresenterFactory factory)
        {
            #region Presenters

            Presenter = factory.CreatePresenter<ScrollableResultsDisplayPresenter>();
            // Reuses a GraphsPanelPresenter the factory already holds and creates one only if none
            // exists, while this panel's own presenter is always created anew.
            GraphsPresenter = factory.GetPresenter<GraphsPanelPresenter>() ?? factory.CreatePresenter<GraphsPanelPresenter>();

            #endregion
        }

        public void ReleaseResources()
        {
        }

        #endregion


        #region IView implementation

        bool IView.Enabled { get { return Enabled; } set { Enabled = value; } }

        #endregion
    }
}
