/*
 * Lets the user send calibration values to the analog channels of an ICalibratableAnalogService.
 * The constructor fills the value list from the AnalogCalibrationValue enum and enables the input
 * panel only when the service supports calibration and is running. The Send button passes the
 * chosen channel and value to the service, then reads ServiceState to report success or failure.
 * Closing the form always calls FinalizeCalibration on the service.
 */
using System;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.Testers;
using EvraRen.Presenter.Base.Services.IO;

namespace EvraRen.UI.Base.Wizards
{
    public partial class DigiGaugeCalibrationWizard : Form
    {
        #region Private fields

        /// <summary>
        /// Service whose analog channels are calibrated.
        /// </summary>
        private readonly ICalibratableAnalogService _service;

        #endregion

        #region .ctor

        public DigiGaugeCalibrationWizard(ICalibratableAnalogService service)
        {
            if (service == null)
                throw new ArgumentNullException();

            InitializeComponent();
            _service = service;
            _analogCalibValue.DataSource = Enum.GetValues(typeof(AnalogCalibrationValue));
            // The form still opens when either condition fails; the panel stays disabled, and the
            // warnings below explain why.
            _tableLayoutPanel.Enabled = service.CalibrationSupported && service.IsRunning;

            if (!service.CalibrationSupported)
                MessageBox.Show(this, Properties.UIBaseResources.serviceCalibrationNotSupported, Properties.UIBaseResources.warningStr, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            if (!service.IsRunning)
                MessageBox.Show(this, Properties.UIBaseResources.serviceMustRunWhenCalibrating, Properties.UIBaseResources.warningStr, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            _sendCalibValue.Click += SendCalibValue_Click;
            FormClosing += DigiGaugeCalibrationWizard_FormClosing;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sends the selected calibration value to the selected channel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendCalibValue_Click(object sender, EventArgs e)
        {
            // The channel is cast from the decimal spinner value, which the designer caps at 3.
            // SelectedItem is an AnalogCalibrationValue because the drop-down list is bound to
            // that enum's values.
            _service.CalibrateChannel((int)_channelNumber.Value, (AnalogCalibrationValue)_analogCalibValue.SelectedItem);

            // The call returns nothing, so the outcome is read from ServiceState afterwards. Any
            // state other than Error counts as success.
            if (_service.ServiceState != ServiceState.Error)
            {
                MessageBox.Show(this, Properties.UIBaseResources.digiGaugeIsSendingValue, Properties.UIBaseResources.info, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            MessageBox.Show(this, Properties.UIBaseResources.sendAnalogCalibValueFailed + " " + _service.ErrorMessage, Properties.UIBaseResources.errorStr, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Ends the calibration when the window is closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DigiGaugeCalibrationWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, even when nothing was sent or the panel was disabled.
            if (_service != null)
                _service.FinalizeCalibration();
        }

        #endregion
    }
}
