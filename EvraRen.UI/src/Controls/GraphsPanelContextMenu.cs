/*
 * Builds the graph panel's right-click menu and turns item clicks into events or direct chart
 * changes. The constructor fills the menu with action items, a series-type submenu and an
 * annotation submenu, then hooks ItemClicked. In the designer it stops after storing the provider.
 * Clicks are routed by the enum type held in each item's Tag: plain actions raise events for the
 * host to handle, toggle actions flip their check and report the new state, and annotation items
 * write the active graph's properties and redraw the chart directly. UpdateGraphContextMenu and
 * UpdateAnnotationSubContextMenu copy a graph's current settings back into the check marks.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Services;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.UI.Charts;
using EvraRen.UI.Dialogs;
using EvraRen.UI.Panels;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Menu items are created and looked up by enum value through the base class helpers, so each
    /// enum value used here identifies one item.
    /// </summary>
    internal class GraphsPanelContextMenu : AggregatedEnumMenuBase
    {
        #region Constructors

        /// <summary>
        /// The provider is checked for null before anything else. In design mode the method returns
        /// before InitializeMenu, so the menu stays empty, no click handler is attached and the
        /// license lookup is never made.
        /// </summary>
        public GraphsPanelContextMenu(IActiveGraphProvider activeGraphProvider)
            : base(false, null)
        {
            if (activeGraphProvider == null)
            {
                throw new ArgumentNullException("activeGraphProvider");
            }

            _activeGraphProvider = activeGraphProvider;

            if (FormExtensions.IsInDesignMode())
            {
                return;
            }

            InitializeMenu();
            RegisterUIEvents();
        }
        #endregion

        #region Events

        /// <summary>
        /// The plain action events carry no data and are raised through SafeInvoke from the click
        /// handler after the menu has been closed.
        /// </summary>
        public event EventHandler CopyToClipboardClicked;

        public event EventHandler SaveToFileClicked;

        public event EventHandler ConfigureCustomSeriesClicked;

        public event EventHandler ShowGraphConfiguratorClicked;

        /// <summary>
        /// Picking a series type only raises this event. The click handler does not move the
        /// series-type check mark; it changes only through UpdateGraphContextMenu.
        /// </summary>
        public event EventHandler<SeriesTypeChangedEventArgs> SeriesTypeChanged;
        /// <summary>
        /// The event args hold the item's checked state after it has been flipped, so a previously
        /// unchecked item reports true.
        /// </summary>
        public event EventHandler<MenuItemCheckedChangedEventArgs> ShowMarkersChanged;

        public event EventHandler<MenuItemCheckedChangedEventArgs> AdjustAxisRangesChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Turns the two booleans into one flags value and passes it to the base helper together
        /// with the series type. For example, ShowMarkers true and AdjustAxisRanges false gives
        /// just ShowMarkers, and with both false the value stays None.
        /// </summary>
        public void UpdateGraphContextMenu(GraphParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            GraphsPanelContextMenuActionType actionMenuType = GraphsPanelContextMenuActionType.None;
            if (parameters.ShowMarkers) {
                actionMenuType |= GraphsPanelContextMenuActionType.ShowMarkers;
            }

            if (parameters.AdjustAxisRanges) {
                actionMenuType |= GraphsPanelContextMenuActionType.AdjustAxisRanges;
            }

            ExclusiveSetMenuItemsChecked(actionMenuType, true);
            ExclusiveSetMenuItemsChecked(parameters.SeriesType, true);
        }

        /// <summary>
        /// Builds annotation flags from four independent settings. YieldStrengthAnalysis is set
        /// from its own flag even when the regression line itself is disabled. Null settings throw
        /// before any menu item is touched.
        /// </summary>
        public void UpdateAnnotationSubContextMenu(GraphProperties annotations, bool showOrHideSeriesMenuItemVisible)
        {
            if (annotations == null)
            {
                throw new ArgumentNullException("annotations");
            }

            AnnotationType annotationTypeFlags = AnnotationType.None;
            if (annotations.SeriesMinimum.Enabled) {
                annotationTypeFlags |= AnnotationType.YAxisMinimum;
            }

            if (annotations.SeriesMaximum.Enabled) {
                annotationTypeFlags |= AnnotationType.YAxisMaximum;
            }

            if (annotations.LinearRegression.Enabled) {
                annotationTypeFlags |= AnnotationType.LinearRegression;
            }

            if (annotations.LinearRegression.EnableYieldStrengthAnalysis)
            {
                annotationTypeFlags |= AnnotationType.YieldStrengthAnalysis;
            }
            
            ExclusiveSetMenuItemsChecked(annotationTypeFlags, true);

            // InitializeMenu adds this item without a license check, so outside design mode the
            // lookup finds it.
            ToolStripMenuItem menuItem = GetMenuItemOrNull(GraphsPanelContextMenuActionType.ShowOrHideGraphSeries);
            menuItem.Visible = showOrHideSeriesMenuItemVisible;
        }

        /// <summary>
        /// The order of the calls sets the visible layout: copy and save, a separator, the licensed
        /// and configurator items, a separator, the two submenus, then the toggles and the series
        /// dialog entry.
        /// </summary>
        private void InitializeMenu()
        {
            AddNewMenuItem(GraphsPanelContextMenuActionType.CopyGraphToClipboard);

            AddNewMenuItem(GraphsPanelContextMenuActionType.SaveGraphAs);

            AddNewSeparator();

            // Without this license feature the ConfigureCustomSeries item is never created, so its
            // click case cannot be reached.
            if (LicenseManager.RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_ExpressionEditor))
            {
                AddNewMenuItem(GraphsPanelContextMenuActionType.ConfigureCustomSeries);
            }

            AddNewMenuItem(GraphsPanelContextMenuActionType.GraphConfigurator);

            AddNewSeparator();

            // The submenu header is tagged with a GraphsPanelContextMenuSubmenuType value, which
            // the click handler ignores. Its children are recognised by their SeriesType tag.
            ToolStripMenuItem menu = AddNewMenuItem(GraphsPanelContextMenuSubmenuType.GraphType);
            AddNewMenuItems<SeriesType>(menu.DropDownItems);

            menu = AddNewMenuItem(GraphsPanelContextMenuSubmenuType.GraphAnnotations);
            AddNewMenuItems<AnnotationType>(menu.DropDownItems);

            AddNewMenuItem(GraphsPanelContextMenuActionType.ShowMarkers);

            AddNewMenuItem(GraphsPanelContextMenuActionType.ShowOrHideGraphSeries);
            AddNewMenuItem(GraphsPanelContextMenuActionType.AdjustAxisRanges);
        }

        private void RegisterUIEvents()
        {
            ItemClicked += ContextMenuStrip_ItemClicked;
        }

        /// <summary>
        /// A disabled menu ignores every click. Items that are not ToolStripMenuItem, such as
        /// separators, pass through without effect. Everything else is dispatched on the runtime
        /// type of Tag.
        /// </summary>
        private void ContextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            var clickedMenuItem = e.ClickedItem as ToolStripMenuItem;
            if (clickedMenuItem != null)
            {
                if (clickedMenuItem.Tag is GraphsPanelContextMenuActionType)
                {
                    GraphsPanelContextMenuActionTypeChanged(clickedMenuItem);
                }
                else if (clickedMenuItem.Tag is SeriesType)
                {
                    var seriesType = (SeriesType)clickedMenuItem.Tag;
                    SeriesTypeChanged.SafeInvoke(this, new SeriesTypeChangedEventArgs(seriesType));
                }
                else if (clickedMenuItem.Tag is AnnotationType)
                {
                    GraphsPanelContextMenuAnnotationTypeChanged(clickedMenuItem);
                }
                else if (clickedMenuItem.Tag is GraphsPanelContextMenuSubmenuType)
                {
                    //ignore!
                }
                else
                {
                    // This is reached for any Tag of another type, including a null Tag.
                    throw new InvalidEnumArgumentException("Unknown menu type.");
                }
            }
        }

        /// <summary>
        /// The menu is closed first, so it is no longer shown when handlers or the series dialog
        /// run. Any action value without a case, such as None, throws.
        /// </summary>
        private void GraphsPanelContextMenuActionTypeChanged(ToolStripMenuItem item)
        {
            Close();

            switch ((GraphsPanelContextMenuActionType)item.Tag)
            {
                case GraphsPanelContextMenuActionType.ShowMarkers:
                {
                    item.Checked = !item.Checked;
                    ShowMarkersChanged.SafeInvoke(this, new MenuItemCheckedChangedEventArgs(item.Checked));
                    break;
                }
                case GraphsPanelContextMenuActionType.CopyGraphToClipboard:
                    CopyToClipboardClicked.SafeInvoke(this);
                    break;
                case GraphsPanelContextMenuActionType.SaveGraphAs:
                    SaveToFileClicked.SafeInvoke(this);
                    break;
                case GraphsPanelContextMenuActionType.ConfigureCustomSeries:
                    ConfigureCustomSeriesClicked.SafeInvoke(this);
                    break;
                case GraphsPanelContextMenuActionType.GraphConfigurator:
                    ShowGraphConfiguratorClicked.SafeInvoke(this);
                    break;
                case GraphsPanelContextMenuActionType.ShowOrHideGraphSeries:
                {
                    // With no active graph the click does nothing.
                    if (_activeGraphProvider.ActiveGraph != null)
                    {
                        ShowOrHideGraphSeries(_activeGraphProvider.ActiveGraph);
                    }
                    break;
                }
                case GraphsPanelContextMenuActionType.AdjustAxisRanges:
                {
                    item.Checked = !item.Checked;
                    AdjustAxisRangesChanged.SafeInvoke(this, new MenuItemCheckedChangedEventArgs(item.Checked));
                    break;
                }
                default: throw new InvalidOperationException("GraphsPanelContextMenu - GraphsPanelContextMenuActionType"); 
            }
        }

        private void GraphsPanelContextMenuAnnotationTypeChanged(ToolStripMenuItem item)
        {
            // Returning here leaves the check mark unchanged, so the menu does not show an
            // annotation that was never applied.
            if (_activeGraphProvider.ActiveGraph == null ||
                _activeGraphProvider.ActiveGraphProperties == null)
            {
                return;
            }

            var chart = _activeGraphProvider.ActiveGraph;
            var annotations = _activeGraphProvider.ActiveGraphProperties;

            // The check is flipped before the switch so every case reads the new state. Clicking
            // an unchecked minimum item makes it true, sets SeriesMinimum.Enabled to true and
            // shows the minimum label. AnnotationType values without a case only flip the check.
            item.Checked = !item.Checked;
            switch ((AnnotationType) item.Tag)
            {
                case AnnotationType.YAxisMinimum:
                {
                    annotations.SeriesMinimum.Enabled = item.Checked;
                    if (item.Checked)
                    {
                        chart.ShowSeriesMinY(annotations.SeriesMinimum.Label);
                    }
                    else
                    {
                        chart.HideSeriesMinY();
                    }
                    break;
                }
                case AnnotationType.YAxisMaximum:
                {
                    annotations.SeriesMaximum.Enabled = item.Checked;
                    if (item.Checked)
                    {
                        chart.ShowSeriesMaxY(annotations.SeriesMaximum.Label);
                    }
                    else
                    {
                        chart.HideSeriesMaxY();
                    }
                    break;
                }
                case AnnotationType.LinearRegression:
                {
                    annotations.LinearRegression.Enabled = item.Checked;
                    if (item.Checked)
                    {
                        ShowLinRegerssionLine(chart, annotations.LinearRegression);
                    }
                    else
                    {
                        chart.HideLinearRegressionLine();
                    }
                    break;
                }
                case AnnotationType.YieldStrengthAnalysis:
                {
                    annotations.LinearRegression.EnableYieldStrengthAnalysis = item.Checked;
                    if (item.Checked)
                    {
                        ShowYieldStrength(chart, annotations.LinearRegression);
                    }
                    else
                    {
                        chart.HideYieldStrength();
                    }
                    break;
                }
            }

            // The chart is redrawn once after whichever case ran, including values that match no
            // case.
            chart.InvalidateChart();
        }

        /// <summary>
        /// Names and visibility flags are read from the chart and handed to a modal dialog. The
        /// dialog's checked flags are written back whatever way it was closed, then the chart is
        /// redrawn.
        /// </summary>
        private void ShowOrHideGraphSeries(IDataPointSeriesChart chart)
        {
            var seriesNames = chart.GetSeriesNames();
            var seriesVisibilityFlags = chart.GetSeriesVisibilityFlags();

            using(var dlg =  new ShowOrHideGraphSeriesDialog(seriesNames, seriesVisibilityFlags) )
            {
                dlg.ShowDialog();

                chart.SetSeriesVisibilityFlags(dlg.GetCheckedFlags());
                chart.InvalidateChart();
            }
        }

        /// <summary>
        /// MinValue is the start of the range in both overloads. The label, slope, relative flag
        /// and axis choice are passed through unchanged, with the relative flag placed before the
        /// axis flag.
        /// </summary>
        private static void ShowLinRegerssionLine(IDataPointSeriesChart chart, LinearRegressionAnnotation annotation)
        {
            var iRetVal = annotation.MinValue;
            var sLabel = annotation.Label;
            var dSlope = annotation.SlopeFactor;
            var bXAxisSelected = annotation.XAxisSelectedNotY;
            var bisRelative = annotation.IsRelative;

            // In the data range mode the range end comes from MaxValue converted to double; in other
            // modes the chart overload without an end value is used.
            if (annotation.Mode == LinearRegerssionComputationalMode.DataRange) {
                double val = annotation.MaxValue.ConvertTo<double>();
                chart.ShowLinearRegressionLine(sLabel, dSlope, iRetVal, val, bisRelative, bXAxisSelected);
            }
            else {
                chart.ShowLinearRegressionLine(sLabel, dSlope, iRetVal, bisRelative, bXAxisSelected);
            }
        }

        /// <summary>
        /// Uses the same start value, relative flag and axis choice as the regression line, but
        /// passes no label or slope.
        /// </summary>
        private  static void ShowYieldStrength(IDataPointSeriesChart chart, LinearRegressionAnnotation annotation)  
        {
            var startValue = annotation.MinValue;

            // Same mode split as the regression line: only the data range mode passes an explicit
            // end value.
            if (annotation.Mode == LinearRegerssionComputationalMode.DataRange) {
                double endValue = annotation.MaxValue.ConvertTo<double>();
                chart.ShowYieldStrength(startValue, endValue, annotation.IsRelative, annotation.XAxisSelectedNotY);
            }
            else {
                chart.ShowYieldStrength(startValue, annotation.IsRelative, annotation.XAxisSelectedNotY);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The graph is read from the provider on each click rather than stored, so actions apply
        /// to whichever graph is active at that moment.
        /// </summary>
        private readonly IActiveGraphProvider _activeGraphProvider;

        #endregion
    }

    /// <summary>
    /// Carries the series type taken from the clicked item's Tag to SeriesTypeChanged handlers.
    /// </summary>
    internal class SeriesTypeChangedEventArgs : EventArgs
    {
        public SeriesTypeChangedEventArgs(SeriesType seriesType)
        {
            SeriesType = seriesType;
        }

        public SeriesType SeriesType { get; private set; }
    }

    /// <summary>
    /// Carries the state of a toggle item after the click has flipped it.
    /// </summary>
    internal class MenuItemCheckedChangedEventArgs : EventArgs
    {
        public MenuItemCheckedChangedEventArgs(bool isChecked)
        {
            Checked = isChecked;
        }

        public bool Checked { get; private set; }
    }
}
