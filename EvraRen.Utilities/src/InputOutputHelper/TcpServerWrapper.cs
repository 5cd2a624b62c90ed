using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     Class defining TCP server wrapper.
    /// </summary>
    public class TcpServerWrapper : TcpWrapper
    {
        /// <summary>
        ///     The class logger.
        /// </summary>
        private static readonly log4net.ILog _log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     The active client.
        /// </summary>
        private TcpClient _activeClient;

        /// <summary>
        ///     The close requested flag.
        /// </summary>
        private bool _closeRequsted;

        /// <summary>
        ///     The current message buffer.
        /// </summary>
        private string _msgBuffer = "";

        /// <summary>
        ///     The looping thread.
        /// </summary>
        private Thread _loopingThread;

        /// <summary>
        ///     The server.
        /// </summary>
        private TcpListener _server;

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
        ///     Opens the specified connection parameters.
        /// </summary>
        /// <param name="pars">The parameters.</param>
        /// <param name="receivedMessageDelimiter">The received message delimiters.</param>
        public void Open(InternetProtocolParameters pars, params string[] receivedMessageDelimiter)
        {
            CloseIfAny();
            // Reset after CloseIfAny, which sets the flag to true, so that the new listening loop
            // can run.
            _closeRequsted = false;
            _receivedMessageDelimiters = receivedMessageDelimiter;
            ConnectionParameters = pars;
            var localAddr = ConnectionParameters.ServerAddress;

            try
            {
                // ServerAddress must be a literal IP address here. A host name makes
                // IPAddress.Parse throw FormatException.
                _server = new TcpListener(IPAddress.Parse(localAddr), ConnectionParameters.PortNumber);
                _server.Start();
                // A single loop thread serves clients one at a time. It is a foreground thread, so
                // it keeps the process alive while it runs.
                _loopingThread = new Thread(Listen) {Name = "TcpServerWrapper"};
                _loopingThread.Start();
                IsOpen = true;
            }
            catch (Exception)
            {
                CloseIfAny();
                throw;
            }
        }

        /// <summary>
        ///     Closes this connection if any.
        /// </summary>
        public override void CloseIfAny()
        {
            // Set first so that the loop exits instead of accepting again once closing makes
            // AcceptTcpClient or Read throw.
            _closeRequsted = true;
            base.CloseIfAny();
            if (_loopingThread != null)
            {
                // Waits at most 100 ms. The thread may still be running when the reference is
                // dropped.
                _loopingThread.Join(100);
                _loopingThread = null;
            }
            if (_activeClient != null)
            {
                _activeClient.Close();
                _activeClient = null;
            }
            if (_server != null)
            {
                // Stopping the listener makes a blocked AcceptTcpClient throw, which ends the
                // current iteration.
                _server.Stop();
                _server = null;
            }
        }

        /// <summary>
        ///     Listens this instance for data.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        private void Listen()
        {
            // The next AcceptTcpClient is reached only after the current client's Read returns 0
            // or throws.
            while (!_closeRequsted && _loopingThread == Thread.CurrentThread)
            {
                try
                {
                    // waits for a client.
                    var client = _server.AcceptTcpClient();
                    _msgBuffer = "";
                    // A newly accepted client replaces the previous one. Its stream becomes the
                    // one SendMessage writes to.
                    if (!Equals(_activeClient, client))
                    {
                        if (_activeClient != null)
                        {
                            _activeClient.Close();
                        }
                        _activeClient = client;
                        _stream = client.GetStream();
                    }

                    // loops while receiving.
                    int i;
                    var bytes = new byte[1024];
                    // Read returns 0 when the peer closes its side, which ends this client's inner
                    // loop.
                    while ((i = _stream.Read(bytes, 0, bytes.Length)) != 0)
                    {
                        _msgBuffer += Encoding.ASCII.GetString(bytes, 0, i);
                        // is message already complete?
                        if (_receivedMessageDelimiters.Any(item => _msgBuffer.Contains(item)))
                        {
                            // Every piece but the last is complete. For example, with delimiter CR
                            // LF, "A\r\nB\r\nC" raises A and B and keeps C.
                            var messages = _msgBuffer.Split(_receivedMessageDelimiters,
                                StringSplitOptions.None);
                            for (var m = 0; m < messages.Length - 1; m++)
                            {
                                // Consecutive delimiters produce empty pieces. For example, with
                                // both CR and LF registered, "A\r\n" gives an empty piece between
                                // them, and it is skipped.
                                if (!string.IsNullOrWhiteSpace(messages[m]))
                                {
                                    OnMessageReceived(new MsgReceivedEventArgs<string>(messages[m]));
                                    if (_logger != null)
                                    {
                                        _logger.LogInput(messages[m]);
                                    }
                                }
                            }
                            // The trailing fragment, possibly empty, stays buffered until a
                            // delimiter arrives.
                            _msgBuffer = messages[messages.Length - 1];
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends only the current iteration, including those caused by
                    // CloseIfAny closing the listener or stream. The outer loop then checks
                    // _closeRequsted.
                    _log.Info("TCP server listening loop terminated: " + e.Message);
                    // Exit normal as server is closing..
                }
            }
        }
    }
}
