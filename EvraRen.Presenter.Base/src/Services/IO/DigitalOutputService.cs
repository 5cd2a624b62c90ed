using System;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    /// Reads computed data from a running project (or a currently opened project) and sends them as a text (=“message”) to a selected output port,
    /// e.g., COM1 or TCPIP port in the Server mode.
    /// </summary>
    public class DigitalOutputService : IOServiceBase<DigitalOutputServiceParameters>, IRunnableService
    {
        private IAsciiPointToPointConnection _communicationChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalOutputService"/> class.
        /// </summary>
        /// <param name="serviceParams">The service parameters.</param>
        /// <param name="projectProvider">The project provider.</param>
        public DigitalOutputService(DigitalOutputServiceParameters serviceParams,
            IUiProjectLifetimeEventProvider projectProvider)
            : base(serviceParams, projectProvider)
        {
            // The channel is chosen here, once, from the parameters given at construction; a later
            // ChangeServiceParameters only reopens this same channel, so switching between TCP/IP
            // and COM parameters keeps the old channel type.
            InitializeCommunicationChannel();
        }

        /// <summary>
        /// Confirms connection parameters and instantiate the proper ASCII IO wrapper.
        /// </summary>
        private void InitializeCommunicationChannel()
        {
            // Only the runtime type of the connection parameters decides the channel; any other
            // DigitalConnectionParameters type ends in the exception below.
            var params1 = ConcreteServiceParameters.ConnectionParameters;

            // Doesn't support all DigitalConnectionParameters, only the TCP/IP and COM port ones.

            if (params1 is InternetProtocolParameters)
            {
                _communicationChannel = new TcpServerWrapper();
                return;
            }
            if (params1 is ComDataParameters)
            {
                _communicationChannel = new ComPortAsciiWrapper(false);
                return;
            }

            // Throwing from the constructor means the manager never adds this service; when
            // loading from saved parameters the manager logs the error and goes on with the next
            // service.
            throw new NotSupportedException("Specified ConnectionParameters are not supporeted by this service.");
        }

        protected override ServiceValuesBase CreateServiceOutputValues()
        {
            var values = new GenericServiceValues { ServiceId = Id };
            return values;
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            // nothing to do here
        }

        protected override void OnWorkflowStateChanging(UiTestManager.WorkflowState state)
        {
        }

        /// <summary>
        /// Handles the project storage computed data set.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FramesEventArgs"/> instance containing the event data.</param>
        protected override void OnProjectStorageComputedDataSet(object sender, FramesEventArgs e)
        {
            // IsRunning only reflects whether the channel is open, so a service in CommError state
            // with an open channel still sends.
            if (!IsRunning)
                return;
           
            // Get all latest data.
            GenericServiceValues genericServiceOutputValues =
                SettingsLocator.Instance.GetSettings<ComputationSettings>().IOServiceOutputValuesStorage.GetOutputValues(
                    Id) as GenericServiceValues;

            // No stored output values for this service id means nothing is sent for this frame.
            if (genericServiceOutputValues != null)
            {
                // ProjectStorageOrNull is not checked here; this handler is only subscribed while
                // a project is open, between OnProjectOpened and OnProjectClosing.
                GraphFrameData graphDataMm = ProjectStorageOrNull.GetGraphData(e.Index);

                if (genericServiceOutputValues.SendAll)
                {
                    // Send all values available.
                    SendAllValues(graphDataMm);
                }
                else
                {
                    // Send only values that are in outputValues.
                    GraphDataSeriesIdentifier[] outputValues = genericServiceOutputValues.GetAllValues();
                    // Unlike the DOLI service, ids that are not found are dropped rather than kept
                    // as empty slots, so the position of a value in the message can shift when a
                    // series is disabled.
                    SendSelectedValues(graphDataMm, outputValues);
                }
            }
        }

        /// <summary>
        /// Sends all values available.
        /// </summary>
        /// <param name="graphDataMm">The graph data mm.</param>
        private void SendAllValues(GraphFrameData graphDataMm)
        {
            Double?[] allValues = graphDataMm.GetAllEnabledGraphDataUnits().Select(item => item.DataValue).ToArray();
            SendValues(allValues);
        }

        /// <summary>
        /// Sends values whose ids are in outputValues
        /// </summary>
        /// <param name="graphDataMm">The graph data mm.</param>
        /// <param name="outputValues">The output values.</param>
        private void SendSelectedValues(GraphFrameData graphDataMm, GraphDataSeriesIdentifier[] outputValues)
        {
            // Selected values from the last frame.
            var values = new System.Collections.Generic.List<Double?>();
            
            foreach (GraphDataSeriesIdentifier outputValue in outputValues)
            {
                string valueId = outputValue.ToString();
                if (string.IsNullOrEmpty(valueId))
                    continue;
                // Try to find out the value in the frame data.

                GraphDataUnitBase graphDataUnit = graphDataMm.GetEnabledGraphDataUnit(valueId);

                if (graphDataUnit != null)
                    values.Add(graphDataUnit.DataValue);
            }

            SendValues(values.ToArray());
        }

        /// <summary>
        /// Sends the values specified by computedValues.
        /// </summary>
        /// <param name="computedValues">The computed values.</param>
        private void SendValues(Double?[] computedValues)
        {
            // An empty array sends nothing and leaves the data counter and service state
            // unchanged.
            if (computedValues.Length == 0)
                return;

            var formatter = new OutputDataFormatter(ConcreteServiceParameters.OutputFormat);
            string stringData = formatter.Format(computedValues, true);
            SendMessage(stringData);
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void SendMessage(string message)
        {
            try
            {
                _communicationChannel.SendMessage(message);

                // The counter only counts successful sends; it is reset on Start and read by
                // GetAndResetDataCounter.
                _dataCounter++;
                // A successful send moves the service out of CommError back to Running.
                ChangeServiceState(ServiceState.Running);
            }
            catch (Exception exc)
            {
                // Send failures are not rethrown; they only switch the state and keep the
                // exception message for display.
                ChangeServiceState(ServiceState.CommError, exc.Message);
            }
        }

        protected override void DisposeManagedResources()
        {
            _communicationChannel.Dispose();

            base.DisposeManagedResources();
        }

        public override void Start()
        {
            try
            {
                // The three line terminators are passed together so that a peer using CR, LF or
                // CRLF is handled alike.
                _communicationChannel.Open(ConcreteServiceParameters.ConnectionParameters, new[] { "\r", "\n", "\r\n" });
                _dataCounter = 0;
                // The counter is reset before the state change so listeners see a fresh count once
                // the service reports Running.
                ChangeServiceState(ServiceState.Running);
            }
            catch (Exception exc)
            {
                // An open failure leaves the channel closed, so IsRunning stays false and computed
                // data are ignored until Start succeeds.
                ChangeServiceState(ServiceState.CommError, exc.Message);
            }
        }
        public override void Stop()
        {
            // CloseIfAny is used so that Stop also works when the channel was never opened, as
            // ChangeServiceParameters always calls Stop first.
            _communicationChannel.CloseIfAny();
            ChangeServiceState(ServiceState.Stopped);
        }

        public override string Description
        {
            get { return PresenterBaseStrings.standardComOutputServiceName + " (" + ServiceParameters.UniqueIdentifier + ")"; }
        }

        public override bool IsRunning
        {
            get { return _communicationChannel.IsOpen; }
        }
    }
}
