/*
 * A WinForms view that mirrors an infrared-camera presenter's settings in its controls.
 * Reinitialize must run before UpdateValues or any handler, since Presenter stays null until then;
 * the presenter itself is built on first access to Presenter.Value. UpdateValues copies presenter
 * values into the controls inside Link.RunBlocking. Each control's change handler writes its value
 * back to the presenter inside Link.RunEventHandler, so setting a NumericUpDown value in
 * UpdateValues also raises its handler.
 */
using System;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;
using System.IO;

namespace EvraRen.UI.Panels
{
    public partial class InfraCameraPanel : UserControl, IInfraCameraPanelView
    {
        public InfraCameraPanel()
        {
            InitializeComponent();
        }

        private Lazy<InfraCameraPanelPresenter> Presenter { get; set; }

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }
        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<InfraCameraPanelPresenter>();
        }

        public void ReleaseResources()
        {

        }

        public void UpdateValues()
        {
            Link.RunBlocking(()=>
            {
                var supportedTemperatures = Presenter.Value.SupportedTemperatures;
                var shownTemperatures = Presenter.Value.ShownTemperatures;
                // Bounds are set before the pair so the shown range fits the new limits; the int
                // casts truncate, so 36.7 becomes 36.
                _temp.Maximum = (int)supportedTemperatures.Max;
                _temp.Minimum = (int)supportedTemperatures.Min;
                _temp.SetAnyValue(new NumericPair((int)shownTemperatures.Min, (int)shownTemperatures.Max));
                // Only the file name is shown in the read-only box, not the folder.
                _calibration.Text = Path.GetFileName( Presenter.Value.CalibrationFilePath);
                // NumericUpDown throws if the value is outside its designer range: 0.1 to 1 for
                // emissivity and transmittance, -300 to 9000 for the two temperatures.
                _emissivity.Value = (decimal)Presenter.Value.Emissivity;
                _ambientTemp.Value = (decimal)Presenter.Value.AmbientTemperature;
                _transmittance.Value = (decimal)Presenter.Value.Transmittance;
                _airTemp.Value = (decimal)Presenter.Value.AtmosphereTemperature;
            });
        }

        public void EnableControls(bool shownTemperatures, bool loadCalibration, bool emissivity, bool transmittance)
        {
            _temp.Enabled = shownTemperatures;
            _loadCalibration.Enabled = loadCalibration;
            // The emissivity flag also gates ambient temperature, and the transmittance flag gates
            // air temperature.
            _emissivity.Enabled = _ambientTemp.Enabled = emissivity;
            _transmittance.Enabled = _airTemp.Enabled = transmittance;
        }

        private void _temp_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                Presenter.Value.ShownTemperatures = new Utilities.RangeD(_temp.Value.FirstValue, _temp.Value.SecondValue);
            });
        }

        private void _loadCalibration_Click(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                // Cancelling the dialog keeps the current calibration path.
                if(_loadCalibrationDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                Presenter.Value.CalibrationFilePath = _loadCalibrationDialog.FileName;
            });
        }

        private void _emissivity_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                // The decimal is converted to double to match the presenter's property type.
                Presenter.Value.Emissivity = (double)_emissivity.Value;
            });
        }

        private void _ambientTemp_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                Presenter.Value.AmbientTemperature = (double)_ambientTemp.Value;
            });
        }

        private void _transmittance_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                Presenter.Value.Transmittance = (double)_transmittance.Value;
            });
        }

        private void _airTemp_ValueChanged(object sender, EventArgs e)
        {
            Link.RunEventHandler(() =>
            {
                Presenter.Value.AtmosphereTemperature = (double)_airTemp.Value;
            });
        }
    }
}
