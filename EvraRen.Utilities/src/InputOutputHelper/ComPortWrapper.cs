using System;
using System.IO.Ports;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.DomainTools;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     A wrapper Class for a RS 232 Port.
    /// </summary>
    /// <seealso cref="IConnection" />
    public abstract partial class ComPortWrapper : IConnection
    {
        /// <summary>
        ///     The class logger.
        /// </summary>
        private static readonly log4net.ILog _log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Optional loger.
        /// </summary>
        protected ILoggableIO _logger;

        /// <summary>
        ///     The port
        /// </summary>
        protected SerialPort _port;

        /// <summary>
        ///     Gets a value indicating whether the port is open.
        /// </summary>
        /// <value><c>True</c> if the port is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            // False both before the first Open and after CloseIfAny, because CloseIfAny sets _port
            // back to null.
            get { return _port != null && _port.IsOpen; }
        }

        /// <summary>
        ///     Disconnects from opened port.
        /// </summary>
        public void CloseIfAny()
        {
            // Calling this again after a close does nothing, because _port is already null.
            if (_port != null)
            {
                try
                {
                    if (_port.IsOpen)
                    {
                        _port.Close();
                    }
                }
                catch (System.IO.IOException closeException)
                {
                    // Only an IOException is caught and logged, so that unhooking and disposing
                    // below still run. Other exception types propagate and leave _port set.
                    _log.Error("Closing of COM port failed.", closeException);
                }

                // Unhook before disposing so that no further DataReceived callbacks reach
                // OnDataReceived from this port.
                _port.DataReceived -= Port_DataReceived;
                _port.Dispose();
                _port = null;
            }
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <seealso cref="IConnection" />
        public virtual void Dispose()
        {
            CloseIfAny();
        }

        /// <summary>
        ///     Opens the specified connection parameters.
        /// </summary>
        /// <param name="connectionParams">The connection parameters.</param>
        /// <exception cref="System.ArgumentException">
        ///     The port name of <paramref name="connectionParams" /> is empty
        /// </exception>
        protected void Open(ComDataParameters connectionParams)
        {
            // Checked before the old port is closed, so an empty name leaves an existing
            // connection untouched.
            LegacyContract.Requires<ArgumentException>(!string.IsNullOrWhiteSpace(connectionParams.PortName),
                "Specified COM port name is empty.");
            // Any previously opened port is closed and released before a new one is created.
            CloseIfAny();

            try
            {
                // The parameter enums are cast directly to the System.IO.Ports enums, so their
                // numeric values must match those enums.
                _port = new SerialPort(connectionParams.PortName)
                {
                    BaudRate = connectionParams.BaudRate,
                    DataBits = (int) connectionParams.DataBits,
                    Parity = (Parity) connectionParams.Parity,
                    StopBits = (StopBits) connectionParams.StopBits,
                    Handshake = (Handshake) connectionParams.Handshake,
                };
                // Attached before Open so that data arriving immediately after opening still
                // raises OnDataReceived.
                _port.DataReceived += Port_DataReceived;
                _port.Open();
                WatchForDataUnderMono(_port);
            }
            catch (Exception)
            {
                // Covers a bad name, a port in use or invalid settings. The half-built port is
                // released, _port is null, and the original exception is rethrown.
                CloseIfAny();
                throw;
            }
        }

        /// <summary>
        ///     Delegate of Serial Port DataReceived event.
        /// </summary>
        /// <param name="sender">The <see cref="System.Object" /> instance containing the event data.</param>
        /// <param name="e">The <see cref="SerialDataReceivedEventArgs" /> instance containing the event data.</param>
        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a thread-pool thread, so OnDataReceived
            // implementations run off the thread that opened the port.
            OnDataReceived();
        }

        /// <summary>
        ///     Sets the logger.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public void SetLogger(ILoggableIO logger = null)
        {
            _logger = logger;
        }

        /// <summary>
        ///     Called when [data received].
        /// </summary>
        protected abstract void OnDataReceived();
    }
}
