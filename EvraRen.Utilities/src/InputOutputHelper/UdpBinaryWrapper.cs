/*
 * Wraps a UDP socket bound to a local port: a listener loop receives datagrams, offers each to a
 * pending request and then raises BytesReceived with the sender's endpoint. GetResponse sends a
 * BinaryCommand and waits until a datagram from that command's endpoint passes its
 * IsExpectedResponse check, or the timeout ends. The single manual reset event serves twice, first
 * letting Open wait for the listener to start and then signalling responses, so GetResponse resets
 * it before each send.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using log4net;

namespace EvraRen.Utilities.InputOutputHelper
{
    public class UdpBinaryWrapper : IBinaryPointToMultipointConnection
    {
        public event EventHandler<PointToMultipointMsgReceivedEventArgs<byte[]>> BytesReceived;

        private readonly object _barrierLock = new object();
        private readonly object _responseLock = new object();
        private UdpClient _client;
        private BinaryCommand _currentBinaryCommand;
        private byte[] _deviceResponse;
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ManualResetEvent _manualResetEvent = new ManualResetEvent(false);
        private Thread _listenerThread;

        public bool IsOpen
        {
            get { return _client != null; }
        }

        public void Open(DigitalConnectionParameters connectionParams)
        {
            if (!(connectionParams is EndPointServerParameters))
            {
                throw new ArgumentException("connectionParams parameter is bad type.");
            }

            Open((EndPointServerParameters)connectionParams);
        }

        public void SendMessage(byte[] buffer, int count, IPEndPoint endPoint)
        {
            try
            {
                // Any failure, including a closed client where _client is null, is logged and
                // swallowed, so GetResponse then just times out.
                _client.Send(buffer, count, endPoint);
            }
            catch (Exception ex)
            {
                _log.Error("UdpBinaryWrapper: An error occurred during send message.", ex);
            }
        }

        public byte[] GetResponse(BinaryCommand binaryCommand, int timeoutMs)
        {
            lock (_barrierLock)
            {
                byte[] response = null;

                _manualResetEvent.Reset();
                _currentBinaryCommand = binaryCommand;
                SendMessage(binaryCommand.Message, binaryCommand.Count, binaryCommand.IPEndPoint);
                if (_manualResetEvent.WaitOne(timeoutMs))
                {
                    // The caller gets its own copy, separate from the buffer handed to
                    // BytesReceived subscribers.
                    response = new byte[_deviceResponse.Length];
                    _deviceResponse.CopyTo(response, 0);
                }

                // Clearing the command under the response lock stops a late datagram from matching
                // after the wait has ended.
                lock (_responseLock)
                {
                    _currentBinaryCommand = null;
                    return response;
                }
            }
        }

        public void CloseIfAny()
        {
            if (_client != null)
            {
                // Closing the client makes the pending ReceiveAsync fail, which ends the listen
                // loop.
                _client.Close();
                _client = null;
            }

            if (_listenerThread != null)
            {
                // Waits at most 100 ms; Listen is async void, so the thread itself ends at its
                // first pending receive and later iterations run as continuations.
                _listenerThread.Join(100);
                _listenerThread = null;
            }
        }

        public void Dispose()
        {
            CloseIfAny();

            if (_manualResetEvent != null)
            {
                _manualResetEvent.Dispose();
                _manualResetEvent = null;
            }
        }

        public void Open(EndPointServerParameters connectionParams)
        {
            CloseIfAny();

            try
            {
                // Binds the local port from the parameters; a failure here or in starting the
                // thread is undone by CloseIfAny and rethrown.
                _client = new UdpClient(connectionParams.PortNumber);

                _listenerThread = new Thread(() => Listen(_client)) { Name = "UDPBinaryWrapper - listener" };
                _listenerThread.Start();

                // Continue only after thread is started.
                _manualResetEvent.WaitOne();
            }
            catch (Exception)
            {
                CloseIfAny();
                throw;
            }
        }

        public void SetReceiveBufferSize(int bufferSize)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("UdpClient must be opened!");
            }

            _client.Client.ReceiveBufferSize = bufferSize;
        }

        private async void Listen(UdpClient udpClient)
        {
            // Signals Open that the loop is running; the event stays set until the next
            // GetResponse resets it.
            _manualResetEvent.Set();
            while (true)
            {
                UdpReceiveResult result;

                try
                {
                    result = await udpClient.ReceiveAsync();
                }
                catch (Exception ex)
                {
                    // A disposed client, or a client that is no longer the current one after a
                    // reopen, ends this loop; other receive errors are logged and listening goes
                    // on.
                    if (ex is ObjectDisposedException || !ReferenceEquals(_client, udpClient))
                    {
                        _log.Info("UDP listening loop terminated: " + ex.Message);
                        break;
                    }

                    _log.Info("UDP receive error, listening continues: " + ex.Message);
                    continue;
                }

                if (result.Buffer == null || result.Buffer.Length == 0)
                {
                    continue;
                }

                CheckResponse(result.Buffer, result.RemoteEndPoint);

                var msgReceivedEvent = new PointToMultipointMsgReceivedEventArgs<byte[]>(result.Buffer, result.RemoteEndPoint);
                BytesReceived.SafeInvoke(this, msgReceivedEvent);
            }
        }

        private void CheckResponse(byte[] response, IPEndPoint remoteEndPoint)
        {
            lock (_responseLock)
            {
                var command = _currentBinaryCommand;
                if (command == null)
                {
                    return;
                }

                // Datagrams from other endpoints, or that the command rejects, still reach
                // BytesReceived but do not complete the request.
                if (!command.IPEndPoint.Equals(remoteEndPoint) || !command.IsExpectedResponse(response))
                {
                    return;
                }

                // Set inside the lock; the waiter reads _deviceResponse after the event fires.
                _deviceResponse = response;
                _manualResetEvent.Set();
            }
        }
    }
}
