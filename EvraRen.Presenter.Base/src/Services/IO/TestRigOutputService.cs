/*
 * Sends computed frame values to a connected test rig, no more often than the configured interval.
 * Start succeeds only if the rig manager currently has a controllable rig; it then sets the
 * running flag and starts the stopwatch. Each computed frame is dropped unless the service is
 * running and at least SendingIntervalMs has elapsed. Otherwise the stopwatch restarts, and each
 * configured user value is read from the enabled series of that frame and sent with its sensor
 * type. A lost rig or a TestRigFault puts the service in the Error state and clears the running
 * flag, so later frames are ignored until Start is called again.
 */
using System;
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
using System.Reflection;
using System.ServiceModel;
using EvraRen.Presenter.Base.Properties;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    ///     <see cref="IService" /> implementation for outputting data to Test Rig.
    /// </summary>
    public class TestRigOutputService : IOServiceBase<TestRigOutputServiceParameters>, IRunnableService
    {
        #region Private fields

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly TestRigManager _testRigManager;

        /// <summary>
        /// Cleared by Stop and also by the frame handler when the rig disappears or reports a
        /// fault.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// Measures the time since the last send. Stop only pauses it and Start resumes it, so time
        /// counted before a Stop still counts toward the first interval after a restart.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch _watch = new System.Diagnostics.Stopwatch();

        #endregion

        #region Ctors

        public TestRigOutputService(TestRigOutputServiceParameters serviceParams, TestRigManager testRigManager,
            IUiProjectLifetimeEventProvider projectProvider) : base(serviceParams, projectProvider)
        {
            // The rig manager is required, because both Start and every throttled frame query it
            // for the current rig.
            if (testRigManager == null)
            {
                throw new ArgumentNullException("testRigManager");
            }
            _testRigManager = testRigManager;
        }

        #endregion

        #region Properties

        /// <inheritdoc />
        public override string Description
        {
            get { return PresenterBaseStrings.testRigOutputServiceName; }
        }

        /// <inheritdoc />
        public override bool IsRunning
        {
            get { return _isRunning; }
        }

        #endregion

        #region Public methods

        /// <inheritdoc />
        public override void Start()
        {
            // The rig is checked only at this point; if it disconnects later, the frame handler
            // detects that and switches to Error.
            if (_testRigManager.ControlableTestRigOrNull != null)
            {
                _isRunning = true;
                _watch.Start();
                _dataCounter = 0;
                _log.Info("Starting Test Rig output service");
                ChangeServiceState(ServiceState.Running, "");
            }
            else
            {
                _log.Warn("Starting Test Rig output service failed. Test Rig is not connected.");
                ChangeServiceState(ServiceState.Error, PresenterBaseStrings.testRigOutputServiceStartError);
            }
        }

        /// <inheritdoc />
        public override void Stop()
        {
            _isRunning = false;
            _watch.Stop();
            _log.Info("Test Rig output service stopped.");
            ChangeServiceState(ServiceState.Inactive, "");
        }

        #endregion

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
        }

        protected override void OnWorkflowStateChanging(WorkflowState state)
        {
        }

        protected override void OnProjectStorageComputedDataSet(object sender, FramesEventArgs e)
        {
            // For example, with SendingIntervalMs at 100 and frames every 40 ms, frames at 40 and
            // 80 ms are dropped, the frame at 120 ms is sent, and the count starts again from
            // zero.
            if (!IsRunning || _watch.ElapsedMilliseconds < ConcreteServiceParameters.SendingIntervalMs)
            {
                return;
            }
            // The restart happens before the values lookup, so the interval is used up even when
            // no values are stored for this service.
            _watch.Restart();

            var values =
                SettingsLocator.Instance.GetSettings<ComputationSettings>().IOServiceOutputValuesStorage.GetOutputValues(
                    Id) as TestRigOutputServiceValues;
            if (values != null)
            {
                // The rig is fetched again on every send, because the manager may have lost it
                // since Start.
                var testRig = _testRigManager.ControlableTestRigOrNull;
                if (testRig == null)
                {
                    _log.Warn("Test Rig output service stopped sending. Test Rig is not connected.");
                    ChangeServiceState(ServiceState.Error, PresenterBaseStrings.testRigOutputServiceStartError);
                    _isRunning = false;
                    return;
                }
                GraphFrameData graphDataMm = ProjectStorageOrNull.GetGraphData(e.Index);
                // Each user value pairs a graph series with the rig sensor type that receives its
                // current number.
                foreach (TestRigUserValue trv in values.GetAllTestRigUserValues())
                {
                    string seriesIdentifier = trv.Value.ToString();
                    // User values without a configured series are skipped, and the remaining ones
                    // are still sent.
                    if (string.IsNullOrEmpty(seriesIdentifier)){ continue; }
                    GraphDataUnitBase gdu = graphDataMm.GetEnabledGraphDataUnit(seriesIdentifier);

                    if (gdu != null)
                    {
                        // Series without a value in this frame are not sent to the rig.
                        if (gdu.DataValue.HasValue)
                        {
                            try
                            {
                                testRig.SetValue(gdu.DataValue.Value, trv.SensorType);
                                // The counter counts only values the rig accepted, and Start
                                // resets it.
                                _dataCounter++;
                            }
                            catch (FaultException<TestRigFault> ex)
                            {
                                // The loop is not exited here, so the remaining values in this
                                // frame are still tried; exception types other than TestRigFault
                                // propagate to the caller.
                                ChangeServiceState(ServiceState.Error, ex.Detail.LocalizedMessage);
                                _isRunning = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The values object is stamped with this service's Id so that the frame handler can find
        /// it and cast it back to TestRigOutputServiceValues.
        /// </summary>
        protected override ServiceValuesBase CreateServiceOutputValues()
        {
            var vals = new TestRigOutputServiceValues();
            ((ServiceValuesBase)vals).ServiceId = Id;
            return vals;
        }
    }
}
