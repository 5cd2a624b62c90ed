using System;
using log4net;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Utilities.InputOutputHelper;
using EvraRen.Domain.HwDevices.Properties;

namespace EvraRen.Domain.HwDevices
{
    /// <summary>
    /// Represents the digital video sync box device via a series of correlated methods.
    /// </summary>
    public class DigitalSyncBox : IHwDevice
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Ends every outgoing message, and is passed to Open so incoming data is split into
        /// messages at it.
        /// </summary>
        public const string MessageDelimiter = "\n";
        /// <summary>
        /// Separates a command name from its value, for example "GetCameraFps\t250\n".
        /// </summary>
        private const string ValueDelimiter = "\t";
        /// <summary>
        /// Sent by the box on its own, without a request from this side.
        /// </summary>
        private const string InputSignalFrequencyChanged = "InputFrequencyChanged"; //Returned from SyncBox
        private const string GetCameraFpsCmd = "GetCameraFps";
        private const string GetPhaseStepCmd = "GetPhaseStep";

        private ComPortAsciiWrapper _ioWrapper;
        //Used to keep track of the SyncBox input signal. This may differ from input signal, when detected automatically.
        private double? _lastInputSignalFreqHz;
        //Used to track changes of the phase step. Since we check for the interval, we may check this value when only a request is sent to the SyncBox with an event.
        private double? _lastPhaseStepDeg;
        //This flag ensures that we do not get messed up data received by the wrapper, because we there is something like an eventloop.
        private bool _waitingForResponse;

        #region Ctor

        /// <summary>
        /// Initializes a new DigitalSyncBox instance.
        /// </summary>
        /// <param name="syncBoxPars">Initial SyncBoxParameters.</param>
        public DigitalSyncBox(SyncBoxParameters syncBoxPars)
        {
            // Stored as given. MaxCameraFps is read each time the box asks for it.
            SyncParameters = syncBoxPars;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Method for helping with different states, when the sync box is disconnected, but the software is for some reason not updated.
        /// It means, when the input device - e.g. the frequency checker, has already detected an update of the current input frequency
        /// and emitted the corrseponding event, but the syncbox is not connected, the Reconnect method can be used to reconnect the syncbox.
        /// If it is still not working, then you need to disconnect and connect the syncbox again.
        /// </summary>
        /// <param name="connPars">ComDataParameters instance which specifies the connection data.</param>
        public bool Reconnect(ComDataParameters connPars)
        {
            if (connPars == null)
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrWhiteSpace(connPars.PortName))
            {
                throw new ArgumentException("connPars");
            }

            // Releases any previous port and its handler subscription first, so the old port
            // cannot keep raising messages into this instance.
            ClosePortIfAny();
            _ioWrapper = new ComPortAsciiWrapper(false);
            // Subscribed before Open so messages arriving right after opening reach the handler.
            _ioWrapper.MessageReceived += Port_MessageReceived;
            // Bounds how long a request to the box waits for its reply.
            _ioWrapper.TimeOutMs = 1000;
            try
            {
                _ioWrapper.Open(connPars, new[] { MessageDelimiter });
            }
            catch (Exception ex)
            {
                Log.Error("DigitalSyncBox reconnect failed!", ex);
                // Clears the connected flag and raises ConnectionChanged before ErrorOccured is
                // raised.
                Disconnect();
                ErrorOccured.SafeInvoke(this, new DigitalSyncBoxErrorEventArgs(ex.Message));
                return false;
            }

            // The settings flag is set only after Open succeeded.
            SettingsLocator.Instance.GetSettings<SystemSettings>().HiddenSystemInfo.SyncBoxConnected = true;

            ConnectionChanged.SafeInvoke(this);
            return true;
        }

        /// <summary>
        /// Disconnect sthe sync box from the associated port.
        /// </summary>
        public void Disconnect()
        {
            // The flag and port are updated before ConnectionChanged, so handlers see the new
            // state. This is also valid when nothing is open.
            SettingsLocator.Instance.GetSettings<SystemSettings>().HiddenSystemInfo.SyncBoxConnected = false;
            ClosePortIfAny();
            ConnectionChanged.SafeInvoke(this);
        }

        /// <summary>
        /// Fetches the relevant data from the sync box when a new measurement is to be done.
        /// </summary>
        public void PerpareForStart()
        {
            // Queried anew for every test. The result is null when the box is not connected or the
            // reply cannot be parsed, which makes the sample increment null.
            _lastPhaseStepDeg = RequestCurrentPhaseStepDeg();
            // Frequency messages received during the request above are not announced, so the
            // stored value, possibly null, is raised here for the new test.
            InputFrequencyDetected.SafeInvoke(this, new DigitalSyncBoxInputFreqArgs(_lastInputSignalFreqHz));
        }

        /// <summary>
        /// The time offset between consecutive samples is one phase step as a fraction of the input
        /// period. Example: 50 Hz and 1.5° give 0.02 s × 1.5 / 360 ≈ 83.3 µs. Returns null while
        /// the frequency or the phase step is unknown.
        /// </summary>
        public double? GetNextRelativeSampleTimeSecIncrement()
        {
            double? lastPeriodSec = LastlyDetectedInputSignalPeriodSec;
            if (!lastPeriodSec.HasValue || !_lastPhaseStepDeg.HasValue)
            {
                return null;
            }

            return (lastPeriodSec * _lastPhaseStepDeg) / (360.0);
        }


        #endregion

        #region Public Properties

        /// <summary>
        /// Queries or sets the SyncBoxParameters instance given at construction time.
        /// </summary>
        public SyncBoxParameters SyncParameters { get; private set; }

        /// <summary>
        /// Returns the last detected input signal frequency or null if no valid frequency is known.
        /// </summary>
        public double? LastInputSignalFreq
        {
            get
            {
                // Zero, negative and null frequencies all report as null.
                return _lastInputSignalFreqHz > 0.0 ? _lastInputSignalFreqHz : null;
            }
        }

        /// <summary>
        /// Queries whether the sync box is connected or not.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // False after Disconnect or Dispose, since both set the wrapper to null.
                return _ioWrapper != null && _ioWrapper.IsOpen;
            }
        }

        /// <summary>
        /// Provide sthe internal port.
        /// </summary>
        public IAsciiPointToPointConnection InputOutputDevice
        {
            get { return _ioWrapper; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Is raised when the connection status of the sync box changes.
        /// </summary>
        public event EventHandler ConnectionChanged;

        /// <summary>
        /// Is raised when the sync box detects a new / changed input signal.
        /// Is NOT raised if the sync box's state gets updated due to a newly detected sample frequency.
        /// </summary>
        public event EventHandler<DigitalSyncBoxInputFreqArgs> InputFrequencyDetected;

        /// <summary>
        /// Is raised when an error happend.
        /// </summary>
        public event EventHandler<DigitalSyncBoxErrorEventArgs> ErrorOccured;

        #endregion

        #region Im- and Outgoing Message Methods and Properties

        private double? LastlyDetectedInputSignalPeriodSec
        {
            get
            {
                // The positive check avoids dividing by zero. Example: 50 Hz gives 0.02 s.
                return _lastInputSignalFreqHz > 0.0
                    ? 1.0 / _lastInputSignalFreqHz.Value
                    : (double?)null;
            }
        }

        private double? RequestCurrentPhaseStepDeg()
        {
            var phaseStepDeg = (double?)null;

            // The command name doubles as the response prefix, because the box's reply starts with
            // the same name.
            var response = GetResponse(GetPhaseStepCmd);

            if (response != null)
            {
                bool parsingSuccess;
                // Drops the command name and the tab, leaving only the value text.
                var phaseStepDegStr = response.Substring(GetPhaseStepCmd.Length + ValueDelimiter.Length);
                phaseStepDeg = StringConversions.ConvertToDefault<int>(phaseStepDegStr, out parsingSuccess);

                // The value arrives in tenths of a degree, for example 15 becomes 1.5°.
                if (parsingSuccess)
                {
                    //Stepwidth are 0.1° / steps
                    phaseStepDeg = phaseStepDeg / 10;
                }
                else
                {
                    Log.Warn("SyncBox returned: " + response + " which is not a valid signal frequency string.");
                }
            }

            return phaseStepDeg;
        }

        /// <summary>
        /// Formats the message which is then sent to the sync box over the line
        /// with a proper delimiter which is returned every time.
        /// </summary>
        /// <param name="cmd">The commend identifier</param>
        /// <param name="value">the value to be sent for the command</param>
        /// <returns>The formattedm message</returns>
        private string FormatMessage(string cmd, int value)
        {
            return cmd + ValueDelimiter + value + MessageDelimiter;
        }

        /// <summary>
        /// Formats the message which is then sent to the sync box over the line
        /// with a proper delimiter which is returned every time.
        /// </summary>
        /// <param name="cmd">The command identifier</param>
        /// <returns>The formattedm message</returns>
        private string FormatMessage(string cmd)
        {
            return cmd + MessageDelimiter;
        }

        /// <summary>
        /// Sends a message to the sync box over the line.
        /// </summary>
        /// <param name="msg">The message to be sent. Should be preformatted.</param>
        private void SendMessage(string msg)
        {
            // When not connected the message is dropped without an error.
            if (!IsConnected)
            {
                return;
            }

            try
            {
                _ioWrapper.SendMessage(msg);
            }
            catch (Exception ex)
            {
                // After a failed send the port is closed, so later sends return early until
                // Reconnect succeeds.
                ErrorOccured.SafeInvoke(this, new DigitalSyncBoxErrorEventArgs(ex.Message));
                Disconnect();
                Log.Error("SyncBox send message failed.", ex);
            }
        }

        /// <summary>
        /// Gets a response froma  previously sent message from the sync box. This blocks until timeout.
        /// </summary>
        /// <param name="cmd">The preformatted message to be sent.</param>
        /// <param name="responsePrefix">The prefix which identifies the response.</param>
        /// <returns>The response or null if the sync box is not connected or the request failed.</returns>
        private string GetResponse(string cmd, string responsePrefix)
        {
            // Returns null without waiting when the port is closed.
            if (!IsConnected)
            {
                return null;
            }

            try
            {
                // Blocks until the reply arrives or the wrapper times out.
                return _ioWrapper.GetResponseForMessage(cmd, responsePrefix);
            }
            catch (Exception ex)
            {
                // A failure closes the port and yields null, the same result as a disconnected
                // box.
                ErrorOccured.SafeInvoke(this, new DigitalSyncBoxErrorEventArgs(ex.Message));
                Disconnect();
                Log.Error("SyncBox get response failed.", ex);
            }

            return null;
        }

        /// <summary>
        /// Formats and sends a message to the sync box over the line.
        /// </summary>
        /// <param name="cmd">The command identifier</param>
        /// <param name="value">The value to be sent in the command.</param>
        private void SendFormattedMessage(string cmd, int value)
        {
            SendMessage(FormatMessage(cmd, value));
        }

        /// <summary>
        /// Queries a response from the sync box.
        /// </summary>
        /// <param name="cmd">The comand identifier.</param>
        /// <returns>The response or null if none was received.</returns>
        private string GetResponse(string cmd)
        {
            // While set, frequency messages update the stored value without raising
            // InputFrequencyDetected. The inner GetResponse catches every exception, so the flag
            // is always cleared again.
            _waitingForResponse = true;
            var result = GetResponse(FormatMessage(cmd), cmd);
            _waitingForResponse = false;
            return result;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Runs for every delimited message from the box, including the box's own requests and
        /// notifications.
        /// </summary>
        private void Port_MessageReceived(object sender, MsgReceivedEventArgs<string> e)
        {
            //Send data
            if (e.Message.StartsWith(GetCameraFpsCmd))
            {
                // The reply is in tenths of a frame per second and truncated, for example 29.97
                // fps sends 299.
                SendFormattedMessage(GetCameraFpsCmd, (int)(SyncParameters.MaxCameraFps * 10));
                return;
            }

            bool parsingSuccess;

            //Save latest detected frequency
            if (e.Message.StartsWith(InputSignalFrequencyChanged))
            {
                //Store input frequency
                string freqHzStr = e.Message.Substring(InputSignalFrequencyChanged.Length + ValueDelimiter.Length);
                // The frequency arrives as an integer in tenths of a hertz.
                _lastInputSignalFreqHz = StringConversions.ConvertToDefault<int>(freqHzStr, out parsingSuccess);

                if (!parsingSuccess)
                {
                    // An unparsable value clears the frequency, so the period and the sample
                    // increment become null.
                    _lastInputSignalFreqHz = null;
                    Log.Warn("SyncBox returned: " + e.Message + " which is not a valid signal frequency string.");
                }
                else
                {
                    // For example 500 becomes 50.0 Hz.
                    _lastInputSignalFreqHz = _lastInputSignalFreqHz / 10;
                }

                //Raise events
                if (!_waitingForResponse)
                {
                    // Not raised during a pending request. PerpareForStart raises the stored value
                    // afterwards.
                    InputFrequencyDetected.SafeInvoke(this, new DigitalSyncBoxInputFreqArgs(_lastInputSignalFreqHz));
                }
            }
        }

        private static T? ConvertFromString<T>(string message, string startKey) where T : struct, IConvertible
        {
            if (!string.IsNullOrEmpty(startKey))
            {
                message = message.Replace(startKey, "");
            }

            return message.ConvertToNullable<T>();
        }

        #endregion

        #region IDisposable

        private void ClosePortIfAny()
        {
            if (_ioWrapper != null)
            {
                // Unsubscribed before disposing, so late messages no longer reach this instance.
                _ioWrapper.MessageReceived -= Port_MessageReceived;
                _ioWrapper.Dispose();
                // Null makes IsConnected false and a repeated call a no-op.
                _ioWrapper = null;
            }
        }

        public void Dispose()
        {
            ClosePortIfAny();
        }

        #endregion
    }
}
