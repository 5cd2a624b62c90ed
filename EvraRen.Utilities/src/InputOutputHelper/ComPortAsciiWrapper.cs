/*
 * Wraps a serial port for text: received data is raised through MessageReceived either one
 * character at a time or as messages split at the configured delimiters, with the unfinished tail
 * buffered between reads. GetResponseForMessage sends a command and blocks until a delimited
 * message with the expected prefix arrives or TimeOutMs passes; CheckResponse hands the match over
 * through a shared field and a reset event.
 */
using System;
using System.Linq;
using System.Threading;

namespace EvraRen.Utilities.InputOutputHelper
{
    public class ComPortAsciiWrapper : ComPortWrapper, IAsciiPointToPointConnection
    {
        public event EventHandler<MsgReceivedEventArgs<string>> MessageReceived;

        private const int DefaultTimeOutMs = 100;
        private readonly object _barrierLock = new object();
        private readonly object _responseLock = new object();

        private string _deviceResponse;
        private string _expectedAnswerPrefix;
        private readonly bool _readCharsOnly;
        private string[] _receivedMessageDelimiters;

        /// <summary>
        /// Holds received text not yet ended by a delimiter; only the delimited receive path keeps
        /// text here across calls.
        /// </summary>
        private string _msgBuffer = string.Empty;
        private ManualResetEvent _responseReceived = new ManualResetEvent(false);

        public int TimeOutMs { get; set; }

        /// <summary>Initializes a new instance of the <see cref="ComPortAsciiWrapper"/> class.</summary>
        /// <param name="readCharsOnly">
        /// Read only characters. Do not wait for end delimiter.
        /// If this parameter is set to <c>true</c>, then <see cref="Open(DigitalConnectionParameters,System.String[])"/> method parameter
        /// receivedMessageDelimiter is not used.
        /// </param>
        public ComPortAsciiWrapper(bool readCharsOnly)
        {
            _readCharsOnly = readCharsOnly;
            TimeOutMs = DefaultTimeOutMs;
        }

        public void Open(DigitalConnectionParameters connectionParams, params string[] receivedMessageDelimiter)
        {
            if (!(connectionParams is ComDataParameters))
            {
                throw new ArgumentException("connectionParams parameter is bad type.");
            }

            _receivedMessageDelimiters = receivedMessageDelimiter;
            base.Open((ComDataParameters)connectionParams);
        }

        public void SendMessage(string message)
        {
            if (_port == null)
            {
                return;
            }

            _port.Write(message);
            if (_logger != null)
            {
                _logger.LogOutput(message);
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_responseReceived != null)
            {
                _responseReceived.Dispose();
                _responseReceived = null;
            }
        }

        /// <summary>
        /// Returns an empty string when the port is missing or was closed mid-read, so callers can
        /// append or iterate without null checks; whatever was read is also passed to the logger.
        /// </summary>
        private string ReadString()
        {
            var port = _port;
            if (port == null)
            {
                return string.Empty;
            }

            string data;
            try
            {
                data = port.ReadExisting();
            }
            catch (InvalidOperationException)
            {
                // The port was closed or disposed while the callback was running.
                return string.Empty;
            }
            if (_logger != null)
            {
                _logger.LogInput(data);
            }

            return data;
        }

        protected override void OnDataReceived()
        {
            if (_readCharsOnly)
            {
                // Invoking event for received text message.
                var data = ReadString();
                // In this mode CheckResponse is never called, so GetResponseForMessage always
                // times out and returns null.
                for (int index = 0; index < data.Length; index++)
                {
                    char val = data[index];
                    MessageReceived.SafeInvoke(this, new MsgReceivedEventArgs<string>(val.ToString()));
                }
            }
            else
            {
                _msgBuffer += ReadString();
                if (_receivedMessageDelimiters == null || _receivedMessageDelimiters.Length == 0)
                {
                    // If message is not terminated by delimiter pass buffer as is, user has to figure out by himself if message is complete
                    MessageReceived.SafeInvoke(this, new MsgReceivedEventArgs<string>(_msgBuffer));
                    _msgBuffer = string.Empty;
                }
                else if (_receivedMessageDelimiters.Any(item => _msgBuffer.Contains(item)))
                {
                    // Example with a CRLF delimiter: buffer A CRLF B CRLF C splits into A, B and
                    // C; A and B are checked and raised, and C stays buffered until its delimiter
                    // arrives.
                    string[] messages = _msgBuffer.Split(_receivedMessageDelimiters, StringSplitOptions.None);

                    // Note: The last string is the rest of the buffer. Do not read it, because it is an incomplete message.
                    for (int i = 0; i < messages.Length - 1; ++i)
                    {
                        // Adjacent delimiters produce empty pieces, which are skipped here
                        // together with whitespace-only ones.
                        if (!string.IsNullOrWhiteSpace(messages[i])) // Ignore empty messages
                        {
                            CheckResponse(messages[i]);
                            MessageReceived.SafeInvoke(this,
                                new MsgReceivedEventArgs<string>(messages[i]));
                        }
                    }

                    _msgBuffer = messages[messages.Length - 1];
                }
            }
        }

        private void CheckResponse(string response)
        {
            lock (_responseLock)
            {
                // With no request pending the prefix is null, so unsolicited messages reach only
                // MessageReceived.
                if (string.IsNullOrEmpty(_expectedAnswerPrefix) ||
                    !response.StartsWith(_expectedAnswerPrefix))
                {
                    return;
                }

                _deviceResponse = response;
                _responseReceived.Set();
            }
        }

        public string GetResponseForMessage(string message, string expectedAnswerPrefix)
        {
            lock (_barrierLock)
            {
                string response = null;

                // Resetting before sending drops any signal left by an earlier answer that came in
                // after its caller had already timed out.
                _responseReceived.Reset();
                _expectedAnswerPrefix = expectedAnswerPrefix;
                SendMessage(message);
                // Returns false after TimeOutMs (100 ms by default) if no matching message
                // arrived, including when the port is closed and SendMessage sent nothing; the
                // result is then null.
                if (_responseReceived.WaitOne(TimeOutMs))
                {
                    response = _deviceResponse;
                }

                // Clearing the prefix under the same lock as CheckResponse means a late matching
                // message can no longer set the event once this call returns.
                lock (_responseLock)
                {
                    _expectedAnswerPrefix = null;
                    return response;
                }
            }
        }
    }
}
