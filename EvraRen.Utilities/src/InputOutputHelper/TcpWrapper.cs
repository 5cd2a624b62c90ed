using System;
using System.Net.Sockets;
using System.Text;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     Low level TCP communication base class.
    /// </summary>
    public abstract class TcpWrapper : IAsciiPointToPointConnection
    {
        /// <summary>
        ///     Optional logger.
        /// </summary>
        protected ILoggableIO _logger;

        /// <summary>
        ///     The received message delimiters - supporting both \r a \n - received message valid ending.
        /// </summary>
        protected string[] _receivedMessageDelimiters;

        /// <summary>
        ///     The stream to establish data flow.
        /// </summary>
        protected NetworkStream _stream;

        /// <summary>
        ///     Occurs when message is received.
        /// </summary>
        public event EventHandler<MsgReceivedEventArgs<string>> MessageReceived;

        /// <summary>
        ///     Opens the wrapper with concrete endpoint and port.
        /// </summary>
        /// <param name="connectionParams">Connection parameters.</param>
        /// <param name="receivedMessageDelimiter">The received message delimiters - message is valid after one of them.</param>
        /// <exception cref="System.InvalidOperationException">Can not open port - probably already reserved.</exception>
        public abstract void Open(DigitalConnectionParameters connectionParams, params string[] receivedMessageDelimiter);

        /// <summary>
        ///     Gets the connection parameters.
        /// </summary>
        /// <value>The connection parameters.</value>
        protected InternetProtocolParameters ConnectionParameters { get; set; }

        /// <summary>
        ///     Gets a value indicating whether connection is active and opened.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public bool IsOpen { get; protected set; }

        /// <summary>
        ///     Sends the message via TCP socket.
        /// </summary>
        /// <param name="message">The message.</param>
        public void SendMessage(string message)
        {
            // Sending before Open, or after a close, is ignored without any error.
            if (_stream == null)
            {
                return;
            }
            // ASCII encoding turns characters outside 0 to 127 into '?'.
            var msg = Encoding.ASCII.GetBytes(message);
            // Blocks until the bytes are handed to the socket. In the server subclass, _stream
            // belongs to the most recently accepted client.
            _stream.Write(msg, 0, msg.Length);
            _stream.Flush();

            // Logged only after the write has succeeded.
            if (_logger != null)
            {
                _logger.LogOutput(message);
            }
        }

        /// <summary>
        ///     Sets the optional logger.
        /// </summary>
        /// <param name="logger">The logger (null if no logger is used).</param>
        public void SetLogger(ILoggableIO logger = null)
        {
            _logger = logger;
        }

        /// <summary>
        ///     Closes this connection if any.
        /// </summary>
        public virtual void CloseIfAny()
        {
            // IsOpen is cleared even when no stream exists, so overrides can call this first and
            // then release their own objects.
            if (_stream != null)
            {
                _stream.Close();
                _stream.Dispose();
                _stream = null;
            }
            IsOpen = false;
        }

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            CloseIfAny();
        }

        /// <summary>
        ///     Called when message is received - invokes MessageReceived in safe manner.
        /// </summary>
        /// <param name="msg">Received message.</param>
        protected void OnMessageReceived(MsgReceivedEventArgs<string> msg)
        {
            // Raised on whichever thread calls this. In TcpServerWrapper that is the listening
            // thread.
            MessageReceived.SafeInvoke(this, msg);
        }
    }
}
