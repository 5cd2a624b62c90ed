/*
 * Links an RtssNg connection, opened with the configured COM port parameters, to live tests and
 * computed frame data. Start and Stop open and close the connection, and IsRunning simply reports
 * whether it is open. Start and stop requests raised by RtssNg start or stop a live test through
 * the test manager, and each received message increments the data counter. While the connection is
 * open, each computed frame updates up to four last values (L, Q, A, B) on RtssNg. It reads them
 * from the graph series named in this service's HPVideoServiceValues, which are looked up by
 * service Id.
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
using static EvraRen.Presenter.Base.Services.UiTestManager;
using EvraRen.Utilities.DomainTools;
using EvraRen.Presenter.Base.Properties;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    ///     <see cref="RtssNgService" /> sends data inside computed frame to a COM port.
    /// </summary>
    public class RtssNgService : IOServiceBase<RtssNgServiceParameters>, IRunnableService
    {
        #region Private fields

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Owned for the service's whole lifetime: created in the constructor, then detached and
        /// disposed in DisposeManagedResources.
        /// </summary>
        private readonly RtssNg _rtssNg;

        #endregion

        #region Ctors

        public RtssNgService(RtssNgServiceParameters serviceParams, IUiProjectLifetimeEventProvider projectProvider):
            base(serviceParams, projectProvider)
        {
            _rtssNg = new RtssNg();
            // These three handlers are removed in DisposeManagedResources before the RtssNg
            // instance is disposed.
            _rtssNg.StartRequested += RtssNg_StartRequested;
            _rtssNg.StopRequested += RtssNg_StopRequested;
            _rtssNg.MessageReceived += RtssNg_RequestReceived;
        }

        #endregion

        /// <summary>
        /// The values object is stamped with this service's Id, and the frame handler later fetches
        /// it by that Id and casts it back to HPVideoServiceValues.
        /// </summary>
        protected override ServiceValuesBase CreateServiceOutputValues()
        {
            var vals = new HPVideoServiceValues();
            ((ServiceValuesBase)vals).ServiceId = Id;
            return vals;
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
        }

        protected override void OnWorkflowStateChanging(WorkflowState state)
        {
        }

        protected override void OnProjectStorageComputedDataSet(object sender, FramesEventArgs e)
        {
            // Running means the connection is open, so frames that arrive before Start, after
            // Stop, or after a failed open are ignored.
            if (!IsRunning)
            {
                return;
            }

            var values =
                SettingsLocator.Instance.GetSettings<ComputationSettings>().IOServiceOutputValuesStorage.GetOutputValues(
                    Id) as HPVideoServiceValues;
            // If no values are stored for this Id, or the stored values have another type, the
            // as-cast gives null and the frame is skipped.
            if (values != null)
            {
                GraphFrameData graphDataMm = ProjectStorageOrNull.GetGraphData(e.Index);

                // Each call updates only its own slot, so an unconfigured or missing series leaves
                // that slot's previous value in place.
                ProcessValue(graphDataMm, values.L, RtssNgValueType.L);
                ProcessValue(graphDataMm, values.Q, RtssNgValueType.Q);
                ProcessValue(graphDataMm, values.A, RtssNgValueType.A);
                ProcessValue(graphDataMm, values.B, RtssNgValueType.B);
            }
        }

        protected override void DisposeManagedResources()
        {
            _rtssNg.StartRequested -= RtssNg_StartRequested;
            _rtssNg.StopRequested -= RtssNg_StopRequested;
            _rtssNg.MessageReceived -= RtssNg_RequestReceived;
            _rtssNg.Dispose();
            base.DisposeManagedResources();
        }

        /// <inheritdoc />
        public override void Start()
        {
            try
            {
                // If Open throws, the service enters the Error state with the exception message,
                // and the counter is left unreset.
                _rtssNg.Open(ConcreteServiceParameters.ComPortParameters);
                _dataCounter = 0;
                ChangeServiceState(ServiceState.Running, "");
            }
            catch (Exception ex)
            {
                ChangeServiceState(ServiceState.Error, ex.Message);
            }
        }

        /// <inheritdoc />
        public override void Stop()
        {
            // The state is set to Inactive whatever the connection was doing before.
            _rtssNg.CloseIfAny();
            ChangeServiceState(ServiceState.Inactive, "");
        }

        /// <inheritdoc />
        public override string Description
        {
            // Produces the localized service name followed by the unique identifier in
            // parentheses.
            get { return PresenterBaseStrings.rtssNgServiceName + " (" + ServiceParameters.UniqueIdentifier + ")"; }
        }

        /// <inheritdoc />
        public override bool IsRunning
        {
            get { return _rtssNg.IsOpen; }
        }

        private void ProcessValue(GraphFrameData graphDataMm, GraphDataSeriesIdentifier value, RtssNgValueType type)
        {
            // An empty identifier marks an unconfigured slot, so no lookup is made and the last
            // value is not touched.
            string seriesIdentifier = value.ToString();
            if (string.IsNullOrEmpty(seriesIdentifier)){ return; }
            GraphDataUnitBase gdu = graphDataMm.GetEnabledGraphDataUnit(seriesIdentifier);

            // A series that is not enabled in this frame yields null and leaves the last value
            // unchanged.
            if (gdu != null)
            {
                // DataValue is nullable and is passed through as it is, so a frame without a value
                // writes null into the slot.
                UpdateLastValue(type, gdu.DataValue);
            }
        }

        private void UpdateLastValue(RtssNgValueType valueType, double? value)
        {
            switch (valueType)
            {
                case RtssNgValueType.L:
                    _rtssNg.LastValueL = value;
                    break;
                case RtssNgValueType.Q:
                    _rtssNg.LastValueQ = value;
                    break;
                case RtssNgValueType.A:
                    _rtssNg.LastValueA = value;
                    break;
                case RtssNgValueType.B:
                    _rtssNg.LastValueB = value;
                    break;
                default:
                    // should never happen, but anyway
                    break;
            }
        }

        private void RtssNg_StartRequested(object sender, EventArgs e)
        {
            _log.Info("IXVEVO Video Service: Start requested.");
            // The live test is started with both flags set, and a failed start is only logged,
            // with nothing reported back to RtssNg.
            if (!TestManagerOrNull.StartLiveTest(true, true))
            {
                _log.Warn("IXVEVO Video Service: Start test failed!");
            }
        }

        private void RtssNg_StopRequested(object sender, EventArgs e)
        {
            _log.Info("IXVEVO Video Service: Stop requested.");
            if (!TestManagerOrNull.StopLiveTest(true, true))
            {
                _log.Warn("IXVEVO Video Service: Stop test failed!");
            }
        }

        private void RtssNg_RequestReceived(object sender, EventArgs e)
        {
            // Counts every message RtssNg raises while the connection is open; Start resets the
            // count to zero.
            _dataCounter++;
        }
    }
}
