using System.Threading;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    /// <summary>
    /// Represents the UsbRelay device via a series of relevant correlated methods.
    /// </summary>
    public class UsbRelay : IUsbRelay
    {
        private UsbRelayCommunication _communication;

        #region Public Methods

        /// <summary>
        /// Opens the com port with the given connection parameters.
        /// </summary>
        /// <param name="connectionParams">Usb connection parameters with the port name.</param>
        /// <param name="timeoutMs">Response timeout.</param>
        public void Open(ComDataParameters connectionParams, int timeoutMs)
        {
            // Any previous connection is released first, which switches its outputs off if it is
            // still open.
            ReleaseCommunicationIfAny();
            _communication = new UsbRelayCommunication(new UsbRelayParser(), timeoutMs);
            _communication.OpenDevice(connectionParams);
        } 

        /// <summary>
        /// Sets the state of all available outputs on the device.
        /// </summary>
        /// <param name="active">If true switches all outputs on, otherwise switches off.</param>
        public void SetStateToAllOutputs(bool active)
        {
            if (!IsOpen)
            {
                // Callers must check IsOpen first, because a closed device throws here.
                throw new UsbRelayException("Device is not open.");
            }

            _communication.SetStateToAllOutputs(active);

            if (active)
            {
                // Only switching on blocks the calling thread, for the configured
                // SwitchStateDelayMs.
                Thread.Sleep(SettingsLocator.Instance.GetSettings<SystemSettings>().UsbRelayParameters.SwitchStateDelayMs);
            }
        }

        /// <summary>
        /// Gets the state of all output devices.
        /// </summary>
        /// <returns>If true there is presence on the output of the device, otherwise false.</returns>
        public bool GetStateOfAllOutputs()
        {
            if (!IsOpen)
            {
                throw new UsbRelayException("Device is not open.");
            }

            return _communication.GetStateOfAllOutputs();
        }

        #endregion

        #region Read-Only Properties

        /// <summary>
        /// Show whether the connection is open.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _communication != null && _communication.IsOpen;
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            ReleaseCommunicationIfAny();
        }

        private void ReleaseCommunicationIfAny()
        {
            if (_communication != null)
            {
                try
                {
                    if (_communication.IsOpen)
                    {
                        // Outputs are switched off before the device is released, so the relay is not
                        // left on.
                        _communication.SetStateToAllOutputs(false);
                    }
                }
                finally
                {
                    try
                    {
                        _communication.ReleaseDeviceIfAny();
                    }
                    finally
                    {
                        // Null makes IsOpen false and a repeated Dispose a no-op.
                        _communication = null;
                    }
                }
            }
        }

        #endregion
    }
}
