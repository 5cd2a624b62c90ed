/*
 * A modal WinForms dialog that edits marker detection settings through the IMarkerDetectorView
 * properties. The constructor creates the controls, fills the four combo boxes with enum values,
 * sets tooltips and hooks marker-type changes to SetVisibility. SetVisibility shows the line rows
 * only for Line and the edge rows only for Edge. Each typed property reads or writes one control,
 * and the MarkerType setter also falls back to the first entry and refreshes visibility. ShowModal
 * runs the form with ShowDialog and returns its result.
 */
using System;
using System.Windows.Forms;
using EvraRen.Domain.Computation.Trackers;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    public partial class MarkerDetectorDialog : Form, IMarkerDetectorView
    {
        /// <summary>
        /// InitializeComponent must run first because it creates every control used below. The
        /// selection handler is added after the combo boxes are filled, so filling them does not
        /// call SetVisibility.
        /// </summary>
        public MarkerDetectorDialog()
        {
            InitializeComponent();

            StartPosition = FormStartPosition.CenterParent;
            // With these set, Enter and Escape press the buttons, whose designer DialogResult
            // values (OK and Cancel) close the modal dialog.
            AcceptButton = _acceptButton;
            CancelButton = _cancelButton;

            InitComboboxes();
            InitTooltips();
            RegisterUIEvents();
        }

        public MarkerDetectionParameters ModalData { get; set; }

        public EnhancedDialogResult ShowModal()
        {
            // The enum cast keeps the underlying integer, so the result is whichever
            // EnhancedDialogResult member has the same number as the returned DialogResult.
            return (EnhancedDialogResult)ShowDialog();
        }


        private void InitComboboxes()
        {
            // The items are the boxed enum values returned by Enum.GetValues, ordered by
            // underlying value, which is why the getters can cast SelectedItem straight to the
            // enum.
            _markerType.DataSource = Enum.GetValues(typeof(MarkerDetectorType));
            _autoPair.DataSource = Enum.GetValues(typeof(AutoPairingType));
            _lineDirection.DataSource = Enum.GetValues(typeof(Direction));
            _edgeDirection.DataSource = Enum.GetValues(typeof(Direction));
        }

        private void InitTooltips()
        {
            // A fresh ComputationSettings serves only as a source of descriptions. The strings are
            // property names, so renaming a property also requires changing the matching string
            // here.
            var markerDetectionParameters = new ComputationSettings().MarkerDetectionParameters;
            _toolTip.SetToolTip(_markerType, markerDetectionParameters.GetPropertyDescription("Type"));
            _toolTip.SetToolTip(_autoPair, markerDetectionParameters.GetPropertyDescription("AutoPair"));
            _toolTip.SetToolTip(_lineDirection, markerDetectionParameters.LineOptions.GetPropertyDescription("Direction"));
            _toolTip.SetToolTip(_lineCount, markerDetectionParameters.LineOptions.GetPropertyDescription("Count"));
            _toolTip.SetToolTip(_edgeDirection, markerDetectionParameters.EdgeOptions.GetPropertyDescription("Direction"));
            _toolTip.SetToolTip(_edgeBeforeCount, markerDetectionParameters.EdgeOptions.GetPropertyDescription("BeforeCenterCount"));
            _toolTip.SetToolTip(_edgeAfterCount, markerDetectionParameters.EdgeOptions.GetPropertyDescription("AfterCenterCount"));
        }

        private void RegisterUIEvents()
        {
            // The handler reads the new selection back through the MarkerType getter and shows
            // only the option rows that apply to it.
            _markerType.SelectedIndexChanged += (s, e) =>
                                               {
                                                   SetVisibility(MarkerType);
                                               };
        }

        /// <summary>
        /// Any MarkerDetectorType value without a case here reaches default and throws, so a new
        /// enum member needs its own case before it can be selected.
        /// </summary>
        private void SetVisibility(MarkerDetectorType type)
        {
            switch (type)
            {
                case MarkerDetectorType.CircleMarker:
                case MarkerDetectorType.QrCode:
                case MarkerDetectorType.Cross:
                case MarkerDetectorType.MarkedLine:
                case MarkerDetectorType.Dot:
                    {
                        _lineDirectionLabel.Visible = false;
                        _lineDirection.Visible = false;
                        _lineCountLabel.Visible = false;
                        _lineCount.Visible = false;
                        _edgeDirectionLabel.Visible = false;
                        _edgeDirection.Visible = false;
                        _edgeCountLabel.Visible = false;
                        _edgeCountBeforeLabel.Visible = false;
                        _edgeBeforeCount.Visible = false;
                        _edgeCountAfterLabel.Visible = false;
                        _edgeAfterCount.Visible = false;
                    }
                    break;
                // Line uses only the line options.
                case MarkerDetectorType.Line:
                    {
                        _lineDirectionLabel.Visible = true;
                        _lineDirection.Visible = true;
                        _lineCountLabel.Visible = true;
                        _lineCount.Visible = true;
                        _edgeDirectionLabel.Visible = false;
                        _edgeDirection.Visible = false;
                        _edgeCountLabel.Visible = false;
                        _edgeCountBeforeLabel.Visible = false;
                        _edgeBeforeCount.Visible = false;
                        _edgeCountAfterLabel.Visible = false;
                        _edgeAfterCount.Visible = false;
                    }
                    break;
                case MarkerDetectorType.Edge:
                    {
                        _lineDirectionLabel.Visible = false;
                        _lineDirection.Visible = false;
                        _lineCountLabel.Visible = false;
                        _lineCount.Visible = false;
                        _edgeDirectionLabel.Visible = true;
                        _edgeDirection.Visible = true;
                        _edgeCountLabel.Visible = true;
                        _edgeCountBeforeLabel.Visible = true;
                        _edgeBeforeCount.Visible = true;
                        _edgeCountAfterLabel.Visible = true;
                        _edgeAfterCount.Visible = true;
                    }
                    break;
                default:
                    throw new InvalidOperationException("MarkerDetectorDialog - MarkerDetectorType");

            }
        }

        #region IWindowView, IView

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            // The created presenter is not kept here.
            factory.CreatePresenter<MarkerDetectorPresenter>();
        }

        void IWindowView.Close()
        {
            Close();
        }

        void IWindowView.Hide()
        {
            this.Hide();
        }

        void IWindowView.Activate()
        {
            Activate();
        }

        public void ReleaseResources()
        {
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region Set/Get Dialog values

        public MarkerDetectorType MarkerType
        {
            // When nothing is selected, SelectedItem is null and unboxing it to the enum throws.
            get { return (MarkerDetectorType)_markerType.SelectedItem; }
            set
            {
                // If the value is not among the items, no item is selected, so the setter falls
                // back to index 0, the lowest enum value. SetVisibility is then called directly,
                // because reselecting the current item raises no SelectedIndexChanged.
                _markerType.SelectedItem = value;
                if (_markerType.SelectedItem == null)
                    _markerType.SelectedIndex = 0;
                SetVisibility(MarkerType); 
            }
        }

        public AutoPairingType AutoPair
        {
            get { return (AutoPairingType) _autoPair.SelectedItem; }
            // Unlike MarkerType, these enum setters have no fallback, so a value missing from the
            // list leaves no selection and the getter then throws.
            set { _autoPair.SelectedItem = value; }
        }

        public Direction LineDirection
        {
            get { return (Direction)_lineDirection.SelectedItem; }
            set { _lineDirection.SelectedItem = value; }
        }

        public int LineCount
        {
            // Value is a decimal, and the int cast drops any fractional part, for example 3.7
            // becomes 3.
            get { return (int)_lineCount.Value; }
            set { _lineCount.SetValueSafely(value); }
        }

        public Direction EdgeDirection
        {
            get { return (Direction)_edgeDirection.SelectedItem; }
            set { _edgeDirection.SelectedItem = value; }
        }

        public int EdgeBeforeCount
        {
            get { return (int)_edgeBeforeCount.Value; }
            set { _edgeBeforeCount.SetValueSafely(value); }
        }

        public int EdgeAfterCount
        {
            get { return (int)_edgeAfterCount.Value; }
            set { _edgeAfterCount.SetValueSafely(value); }
        }

        #endregion
    }
}
