/*
 * Shows the point-filter settings as a filter-type list and a time-window size, and forwards each
 * user change to a lazily created presenter. Incoming parameters are pushed back into the controls
 * through Link. Reinitialize must supply the presenter, and Link must be set, before a control can
 * change, because the handlers use both. The window size box is enabled only for filter types that
 * use it.
 */
using System;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using EvraRen.Utilities;

namespace EvraRen.UI.Panels
{
    public partial class PointFilteringPanel : UserControl, IPointFilteringView
    {
        public PointFilteringPanel()
        {
            InitializeComponent();

            // In the designer the panel stops after building its controls, so no list, tooltip or
            // handler is wired that would need Link or a presenter.
            if (this.IsInDesignMode())
                return;

            InitComboboxes();
            InitTooltips();
            RegisterUiEvents();
        }


        #region Panel Implementation

        #region Presenters

        /// <summary>
        /// Null until Reinitialize runs; its Value is read only inside the event handlers.
        /// </summary>
        private Lazy<PointFilteringPresenter> Presenter;

        #endregion

        public void SetPointFilteringParams(PointFilteringParameters parameters)
        {
            Link.RunBlocking(() =>
            {
                // Changing the selection here can raise SelectedIndexChanged, so the handler
                // registered in RegisterUiEvents may also run during this update.
                _filterTypeCmb.SelectedItem = parameters.FilterType;
                _windowSizeNum.SetValueSafely((decimal)parameters.FilteredTimeWindowSize);

                UpdateControlsAvailability();
            });
        }

        #endregion


        #region Initialization

        #region InitComboboxes() Method

        private void InitComboboxes()
        {
            // The casts of SelectedItem elsewhere rely on every entry in this list being a
            // FilterType.
            var availableFilterTypes = typeof(FilterType).GetBrowsableValues();
            _filterTypeCmb.DataSource = availableFilterTypes;
        }

        #endregion

        #region InitTooltips() Method

        private void InitTooltips()
        {
            // A fresh settings object is built only to read property descriptions; the names are
            // passed as strings and must match the property names of PointFilteringParameters.
            var pointFilteringParameters = new ComputationSettings().PointFilteringParameters;

            _toolTip.SetToolTip(_filterTypeCmb, pointFilteringParameters.GetPropertyDescription("FilterType"));
            _toolTip.SetToolTip(_windowSizeNum, pointFilteringParameters.GetPropertyDescription("FilteredTimeWindowSize"));
        }

        #endregion

        #region RegisterUiEvents() Method

        private void RegisterUiEvents()
        {
            _filterTypeCmb.SelectedIndexChanged += (s, e) => Link.RunEventHandler(() =>
            {
                Presenter.Value.SetPointFilterType((FilterType)_filterTypeCmb.SelectedItem);
                UpdateControlsAvailability();
            });
            // The decimal box value is converted to double for the presenter;
            // SetPointFilteringParams converts the other way.
            _windowSizeNum.ValueChanged += (s, e) => Link.RunEventHandler(() => Presenter.Value.SetFilteredTimeWindowSize((double)_windowSizeNum.Value));
        }

        #endregion

        #region UpdateControlsAvailability() Method

        private void UpdateControlsAvailability()
        {
            var currentFilterType = (FilterType)_filterTypeCmb.SelectedItem;
            // Without a filter or with batch averaging the window size input is disabled, but its last value is kept
            // rather than reset.
            var controlsShouldBeEnabled = (currentFilterType != FilterType.Disabled && currentFilterType != FilterType.BatchesAveraging);

            _windowSizeNum.Enabled = controlsShouldBeEnabled;
        }

        #endregion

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

            Presenter = factory.CreatePresenter<PointFilteringPresenter>();

            #endregion
        }

        public void ReleaseResources()
        {
        }

        #endregion


        #region IView implementation

        /// <summary>
        /// Forwarded to Control.Enabled, so the view interface toggles the whole panel.
        /// </summary>
        bool IView.Enabled { get { return Enabled; } set { Enabled = value; } }

        #endregion
    }
}
