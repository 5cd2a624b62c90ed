using System;
using System.Net.Sockets;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     Class defining TCP client wrapper.
    /// </summary>
    public class TcpClientWrapper : TcpWrapper
    {
        /// <summary>
        ///     The client.
        /// </summary>
        private TcpClient _client;

        /// <summary>
        ///     Opens the wrapper with concrete endpoint and port.
        /// </summary>
        /// <param name="connectionParams">Connection parameters.</param>
        /// <param name="receivedMessageDelimiter">The received message delimiters - message is valid after one of them.</param>
        /// <exception cref="System.InvalidOperationException">Can not open port - probably already reserved.</exception>
        public override void Open(DigitalConnectionParameters connectionParams, params string[] receivedMessageDelimiter)
        {
            // Only InternetProtocolParameters or a derived type is accepted. Anything else,
            // including null, gives ArgumentException.
            var param = connectionParams as InternetProtocolParameters;
            if (param == null)
            {
                throw new ArgumentException("connectionParams parameter is bad type.");
            }

            Open(param, receivedMessageDelimiter);
        }

        /// <summary>
        ///     Opens the wrapper with concrete endpoint and port.
        /// </summary>
        /// <param name="connectionParams">Connection parameters.</param>
        /// <param name="receivedMessageDelimiter">The received message delimiters - message is valid after one of them.</param>
        /// <exception cref="System.InvalidOperationException">Can not open port - probably already reserved.</exception>
        public void Open(InternetProtocolParameters connectionParams, params string[] receivedMessageDelimiter)
        {
            // Reopening drops any previous connection first.
            CloseIfAny();
            _receivedMessageDelimiters = receivedMessageDelimiter;
            ConnectionParameters = connectionParams;
            try
            {
                // This constructor resolves the host and connects synchronously. It blocks until
                // connected or throws SocketException.
                _client = new TcpClient(ConnectionParameters.ServerAddress, ConnectionParameters.PortNumber);
                _stream = _client.GetStream();
                IsOpen = true;
            }
            catch (Exception)
            {
                // On failure, nothing stays half-open, IsOpen remains false, and the exception is
                // rethrown.
                CloseIfAny();
                throw;
            }
        }

        /// <summary>
        ///     Closes this connection if any.
        /// </summary>
        public override void CloseIfAny()
        {
            // The stream is closed first, then the client that owns the socket.
            base.CloseIfAny();
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }
    }
}
