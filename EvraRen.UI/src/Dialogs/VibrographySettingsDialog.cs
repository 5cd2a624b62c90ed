/*
 * Modal dialog that shows and edits vibrography parameters for a presenter through the
 * IVibrographySettingsView properties, each of which reads or writes a designer control directly,
 * so the form keeps no separate copy of the values. Construction fills both combo boxes from enum
 * values, sets tooltips from the property descriptions of a default settings object, and then
 * attaches handlers that keep the window size even, keep the first band at or below the last band,
 * and enable the Welch-only inputs. ShowModal returns the button's DialogResult converted by its
 * numeric value.
 */
using System;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.UI.Controls;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    public partial class VibrographySettingsDialog : Form, IVibrographySettingsView
    {
        public VibrographySettingsDialog()
        {
            // The combo boxes get their data sources before RegisterUiEvents runs, so filling them
            // does not trigger SetVisibility.
            InitializeComponent();
            InitComboboxes();
            InitTooltips();
            RegisterUiEvents();
        }

        public VibrographyParameters ModalData { get; set; }

        public EnhancedDialogResult ShowModal()
        {
            return (EnhancedDialogResult)this.ShowDialog();
        }

        private void InitComboboxes()
        {
            _methodCmb.DataSource = Enum.GetValues(typeof (VibrographyComputationMethod));
            _windowTypeCmb.DataSource = Enum.GetValues(typeof (VibrographyWindowFunctionType));
        }

        private void InitTooltips()
        {
            // Descriptions come from a new default settings instance, so tooltips are set before
            // and independently of ModalData.
            VibrographyParameters settingsDefault = new PresentationSettings().VibrographyParameters;
            _toolTip.SetToolTip(_methodCmb, settingsDefault.GetPropertyDescription("Method"));
            _toolTip.SetToolTip(_windowTypeCmb, settingsDefault.GetPropertyDescription("WindowType"));
            _toolTip.SetToolTip(_dataStepNum, settingsDefault.GetPropertyDescription("DataStep"));
            _toolTip.SetToolTip(_windowSizeNum, settingsDefault.GetPropertyDescription("WindowSize"));
            _toolTip.SetToolTip(_firstBandNum, settingsDefault.OctaveAnalysisParameters.GetPropertyDescription("FirstNominalCenter"));
            _toolTip.SetToolTip(_lastBandNum, settingsDefault.OctaveAnalysisParameters.GetPropertyDescription("MaxAllowedCenter"));
            _toolTip.SetToolTip(_octaveFractionNum, settingsDefault.OctaveAnalysisParameters.GetPropertyDescription("OctaveFraction"));
        }

        private void RegisterUiEvents()
        {
            _methodCmb.SelectedIndexChanged += (s, e) =>
                                               {
                                                   SetVisibility(Method);
                                               };

            _windowSizeNum.ValueChanged += (s, e) =>
            {
                // Example: entering 7 gives 7 % 2 == 1, so the value becomes 6. That assignment
                // raises ValueChanged again, finds an even value and stops. The designer's
                // increment of 2 keeps the arrows on even numbers.
                if ((int)_windowSizeNum.Value % 2 == 1)
                {
                    _windowSizeNum.Value -= 1;
                }
            };

            _firstBandNum.ValueChanged += (s, e) =>
            {
                // Clamps against the other control's current value. The last band starts at 0, so
                // LastBandFrequency must be written before FirstBandFrequency, or the first band
                // is clamped, e.g. 10 becomes 0.
                if (_firstBandNum.Value > _lastBandNum.Value)
                {
                    _firstBandNum.Value = _lastBandNum.Value;
                }
            };

            _lastBandNum.ValueChanged += (s, e) =>
            {
                // Mirror rule: a last band of 100 below a first band of 400 becomes 400. Only the
                // edited control changes, so the two handlers do not loop.
                if (_lastBandNum.Value < _firstBandNum.Value)
                {
                    _lastBandNum.Value = _firstBandNum.Value;
                }
            };
        }

        private void SetVisibility(VibrographyComputationMethod method)
        {
            // SingleSpectrum uses neither data step nor window size, so those inputs are disabled.
            // Any enum value without a case here throws when it is selected or assigned.
            switch (method)
            {
                case VibrographyComputationMethod.SingleSpectrum:
                    _dataStepNum.Enabled = false;
                    _windowSizeNum.Enabled = false;
                    break;
                case VibrographyComputationMethod.WelchsMethod:
                    _dataStepNum.Enabled = true;
                    _windowSizeNum.Enabled = true;
                    break;
                default:
                    throw new InvalidOperationException("VibrographySettingsDialog - VibrographyComputationMethod");
            }
        }

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        public void Reinitialize(IPresenterFactory factory)
        {
            // The returned presenter is not stored by the view.
            factory.CreatePresenter<VibrographySettingsPresenter>();
        }

        public void ReleaseResources()
        {
        }

        void IWindowView.Close()
        {
            this.Close();
        }

        void IWindowView.Hide()
        {
            this.Hide();
        }

        void IWindowView.Activate()
        {
            this.Activate();
        }

        bool IView.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        public VibrographyComputationMethod Method
        {
            get { return (VibrographyComputationMethod) _methodCmb.SelectedItem; }
            set
            {
                // A value that is not in the list leaves SelectedItem null, so the first enum
                // value is chosen instead. The getter casts SelectedItem and needs an item to be
                // selected.
                _methodCmb.SelectedItem = value;
                if (_methodCmb.SelectedItem == null)
                {
                    _methodCmb.SelectedIndex = 0;
                }
                SetVisibility(Method);
            }
        }

        public VibrographyWindowFunctionType WindowType
        {
            get { return (VibrographyWindowFunctionType) _windowTypeCmb.SelectedItem; }
            set { _windowTypeCmb.SelectedItem = value; }
        }

        public int DataStep
        {
            get { return (int) _dataStepNum.Value; }
            set { _dataStepNum.SetValueSafely(value); }
        }

        public int WindowSize
        {
            get { return (int) _windowSizeNum.Value; }
            set { _windowSizeNum.SetValueSafely(value); }
        }

        public double FirstBandFrequency
        {
            get { return (double) _firstBandNum.Value; }
            // The double is converted to decimal for the control, and the getter converts it back,
            // so the value round-trips through decimal.
            set { _firstBandNum.SetValueSafely((decimal)value); }
        }

        public double LastBandFrequency
        {
            get { return (double) _lastBandNum.Value; }
            set { _lastBandNum.SetValueSafely((decimal)value); }
        }

        public int OctaveFractionNumber
        {
            get { return (int)_octaveFractionNum.Value; }
            set { _octaveFractionNum.SetValueSafely(value); }
        }
    }
}
