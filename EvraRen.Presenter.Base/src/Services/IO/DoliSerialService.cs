/*
 * Links a COM port and the open project in both directions. Incoming bytes from the binary port
 * wrapper drive a small character parser: S or Q starts or stops a live test, while L, T or W arms
 * a command whose following number becomes the initial length or one of two initial widths.
 * Outgoing, each time the project storage sets computed data, the series selected in the
 * computation settings for this service's Id are read from that frame and passed to
 * DoliSerialOutput, which writes through the same wrapper. Both directions work only while the
 * port is open, and incoming bytes are also ignored during playback or video saving.
 */
using System;
using System.Reflection;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Presenter.Base.Services.IO
{
    public class DoliSerialService : IOServiceBase<DoliSerialServiceParameters>, IRunnableService
    {
        /// <summary>
        /// Which numeric command is waiting for its value; None means the next byte is read as a
        /// command letter.
        /// </summary>
        private enum OngoingCommandType { None, L, T, W }

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); 

        private readonly DoliSerialOutput _doliOutput;

        /// <summary>
        /// The wrapper instance used to transfer messages between this serivce and the data presenter via a COM port.
        /// </summary>
        private readonly IBinaryPointToPointConnection _ioWrapper;

        private OngoingCommandType _ongoingCommand;
        /// <summary>
        /// Last value the buffer converted to; it survives a later unconvertible character, so that
        /// character ends the command with this value.
        /// </summary>
        private Double? _parsedValue;
        /// <summary>
        /// Set between the player or video-save starting and stopped workflow states; while true,
        /// every received byte is dropped.
        /// </summary>
        private bool _playbackRunning;
        private string _valueBuffer = string.Empty;

        public DoliSerialService(DoliSerialServiceParameters serviceParams,
            IUiProjectLifetimeEventProvider projectProvider)
            : base(serviceParams, projectProvider)
        {
            _ioWrapper = new ComPortBinaryWrapper();

            // Subscribing in the constructor means bytes are handled as soon as the port opens;
            // the output helper below shares this wrapper, so reads and writes use one port.
            _ioWrapper.ByteReceived += ComPort_MessageReceived;
            
            _doliOutput = new DoliSerialOutput(_ioWrapper);
        }

        protected override ServiceValuesBase CreateServiceOutputValues()
        {
            // The base adds this object to the settings storage when none exists for this Id;
            // OnProjectStorageComputedDataSet casts back to this type, so another type would leave
            // nothing to send.
            var values = new DoliSerialServiceValues { ServiceId = Id };
            return values;
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            // Any test state change discards a half-received L, T or W command together with its
            // buffered characters.
            ResetState();
        }

        protected override void OnWorkflowStateChanging(UiTestManager.WorkflowState state)
        {
            // The flag is only tracked while the port is open, so playback started while the
            // service was stopped is not seen after a later Start.
            if (!IsRunning)
                return;
            switch (state)
            {
                case UiTestManager.WorkflowState.PlayerStarting:
                case UiTestManager.WorkflowState.SaveVideoStarting:
                    _playbackRunning = true;
                    break;
                case UiTestManager.WorkflowState.PlayerStopped:
                case UiTestManager.WorkflowState.SaveVideoStopped:
                    _playbackRunning = false;
                    break;
            }
        }

        private void ComPort_MessageReceived(object sender, MsgReceivedEventArgs<byte> e)
        {
            if (!IsRunning)
                return;

            if (_playbackRunning)
                return;

            // Convert.ToChar maps the byte to the character with the same code, so command letters
            // and digits arrive as single-byte ASCII.
            char messageByte = Convert.ToChar(e.Message);

            if (_ongoingCommand == OngoingCommandType.None)
            {
                switch (messageByte)
                {
                    case 'S':
                    case 's':
                        _log.Info("DOLI Serial Service: Received " + messageByte);
                        // S and Q need only an open project; W, L and T also refuse while a live
                        // test or recomputation runs, and the parser then stays idle.
                        if (!CheckProjectOpen())
                            break;
                        if (!TestManagerOrNull.StartLiveTest(true, true))
                        {
                            _log.Warn("DOLI Serial Service: Start test failed!");
                        }
                        break;
                    case 'Q':
                    case 'q':
                        _log.Info("DOLI Serial Service: Received " + messageByte);
                        if (!CheckProjectOpen())
                            break;
                        if (!TestManagerOrNull.StopLiveTest(true, true))
                            _log.Warn("DOLI Serial Service: Stop test failed!");
                        break;
                    case 'W':
                    case 'w':
                        _log.Info("DOLI Serial Service: Received " + messageByte);
                        if (!CheckProjectOpen())
                            break;
                        if (!CheckTestNotRunning())
                            break;
                        _ongoingCommand = OngoingCommandType.W;
                        break;
                    case 'L':
                    case 'l':
                        _log.Info("DOLI Serial Service: Received " + messageByte);
                        if (!CheckProjectOpen())
                            break;
                        if (!CheckTestNotRunning())
                            break;
                        _ongoingCommand = OngoingCommandType.L;
                        break;
                    case 'T':
                    case 't':
                        _log.Info("DOLI Serial Service: Received " + messageByte);
                        if (!CheckProjectOpen())
                            break;
                        if (!CheckTestNotRunning())
                            break;
                        _ongoingCommand = OngoingCommandType.T;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // This flag means the armed command is finished and should now be applied or
                // dropped.
                bool ignoreParsingError = false;
                // Whitespace before any value was parsed leaves the flag false, so leading
                // separators are skipped and the command keeps waiting.
                if (char.IsWhiteSpace(messageByte))
                {
                    // number separator reached - try parsing
                    ignoreParsingError = _parsedValue != null ? true : false;
                }
                else
                {
                    // number character - try adding to buffer
                    _valueBuffer += messageByte;
                    Double? buffer = _valueBuffer.ConvertToNullable<Double>();
                    // A null buffer compares unequal to zero, so only a buffer converting to
                    // exactly zero is cleared. For example "0" then "5" ends as buffer "5" and
                    // value 5; a lone "0" never sets a value, so the following space is skipped
                    // too.
                    if (buffer == 0)
                    {
                        // initial 0 detected - ignore it
                        _valueBuffer = string.Empty;
                    }
                    else
                    {
                        // Trace "1", "2", "x": the value becomes 1, then 12; if "12x" converts to
                        // null, the command ends and 12 is applied. A first character that does
                        // not convert finds no value and is logged as a failure.
                        if (buffer != null)
                            _parsedValue = buffer;
                        else
                            ignoreParsingError = true;
                    }
                }
                if (ignoreParsingError)
                {
                    if (_parsedValue != null)
                    {
                        _log.Info(String.Format("DOLI Serial Service: Parsed value {0}", _parsedValue.Value));
                        switch (_ongoingCommand)
                        {
                            case OngoingCommandType.L :
                                TestManagerOrNull.SetInitialLength(null, _parsedValue.Value);
                                break;
                            case OngoingCommandType.T :
                                // T and W both set an initial width and differ only in the first
                                // argument, 0 for T and 1 for W; L sets the initial length with
                                // null as its first argument.
                                TestManagerOrNull.SetInitialWidth(0, _parsedValue.Value);
                                break;
                            case OngoingCommandType.W :
                                TestManagerOrNull.SetInitialWidth(1, _parsedValue.Value);
                                break;
                            default :
                                throw new NotSupportedException("_ongoingCommand");
                        }
                    }
                    else
                    {
                        _log.Warn("DOLI Serial Service: Value parsing failed!");
                    }
                    // Reset runs whether or not a value was applied, returning the parser to
                    // waiting for a command letter.
                    ResetState();
                }
            }
        }
        private bool CheckProjectOpen()
        {
            // The base class sets these project services when a project opens and clears them when
            // it closes.
            if (_projectServicesOrNull != null)
                return true;
            _log.Warn("DOLI Serial Service: A command has arrived, but no project is open!");
            return false;
        }
        private bool CheckTestNotRunning()
        {
            if (TestManagerOrNull != null
                && !TestManagerOrNull.LiveTestRunning
                && !TestManagerOrNull.RecomputationRunning)
                return true;
            _log.Warn("DOLI Serial Service: A command has arrived, but it cannot be processed because a test is currently in progress!");
            return false;
        }
        private void ResetState()
        {
            _ongoingCommand = OngoingCommandType.None;
            _parsedValue = null;
            _valueBuffer = string.Empty;
        }
        protected override void OnProjectStorageComputedDataSet(object sender, FramesEventArgs e)
        {
            if (!IsRunning)
                return;

            // Get all latest data.
            var serviceOutput =
                SettingsLocator.Instance.GetSettings<ComputationSettings>().
                    IOServiceOutputValuesStorage.GetOutputValues(Id) as DoliSerialServiceValues;

            if (serviceOutput != null)
            {
                // Get selected values from the last frame.
                GraphDataSeriesIdentifier[] outputValues = serviceOutput.GetAllValues();
                // One slot per selected series, in order; slots whose id is empty or not found in
                // the frame stay null instead of being removed, keeping later values in their
                // positions.
                var values = new Double?[outputValues.Length];

                // Retrieve computed data.
                for (int i = 0; i < outputValues.Length; i++)
                {
                    // The frame is looked up again for each id, using the index carried by the
                    // event.
                    string valueId = outputValues[i].ToString();
                    if (string.IsNullOrEmpty(valueId))
                        continue;
                    // Try to find out the value in the frame data.

                    GraphDataUnitBase graphDataUnit =
                        ProjectStorageOrNull.GetGraphData(e.Index).GetEnabledGraphDataUnit(valueId);

                    if (graphDataUnit != null)
                        values[i] = graphDataUnit.DataValue;
                }

                // Values go out on every computed frame while the port is open, even when every
                // slot is null.
                SendValue(values, ConcreteServiceParameters.FloatFactor);
            }
        }

        /// <summary>
        /// Sends the specified value.
        /// </summary>
        /// <param name="values">The values to send. Null means not send.</param>
        /// <param name="floatFactor">The float factor.</param>
        private void SendValue(Double?[] values, int floatFactor)
        {
            // Send failures are not rethrown; they move the service to CommError with the
            // exception message, and the next successful send returns it to Running, since the
            // base raises StateChanged only on an actual change.
            try
            {
                _doliOutput.SendValues(values, floatFactor);
                _dataCounter++;
                ChangeServiceState(ServiceState.Running);
            }
            catch (Exception exc)
            {
                ChangeServiceState(ServiceState.CommError, exc.Message);
            }
        }

        protected override void DisposeManagedResources()
        {
            // The wrapper is released before the base disposes the project registration helper.
            _ioWrapper.Dispose();

            base.DisposeManagedResources();
        }

        public override void Start()
        {
            try
            {
                // The counter is reset only after Open returns; an exception skips it and records
                // CommError with the exception message.
                _ioWrapper.Open(ConcreteServiceParameters.ComPortParameters);
                _dataCounter = 0;
                ChangeServiceState(ServiceState.Running);
            }
            catch (Exception exc)
            {
                ChangeServiceState(ServiceState.CommError, exc.Message);
            }
        }

        public override void Stop()
        {
            // The base also calls Stop before replacing the parameters, then calls Start with the
            // new ones.
            _ioWrapper.CloseIfAny();
            ChangeServiceState(ServiceState.Stopped);
        }

        public override string Description
        {
            get { return PresenterBaseStrings.doliSerialServiceName + " (" + ServiceParameters.UniqueIdentifier + ")"; }
        }

        public override bool IsRunning
        {
            // Both the byte handler and the computed-data handler return early while this is
            // false.
            get { return _ioWrapper.IsOpen; }
        }
    }
}
