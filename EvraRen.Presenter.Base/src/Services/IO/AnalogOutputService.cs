using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    /// Class representing the analog output service of the application.
    /// </summary>
    public class AnalogOutputService : IOServiceBase<AnalogOutputServiceParameters>, IRunnableService, IService, ICalibratableAnalogService
    {
        #region Private fields

        /// <summary>
        /// Static logging object.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Device object representing the analog output device in this service.
        /// </summary>
        private IAnalogOutput _analogOutput;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceParams"> Parameters of this service taken from the UI. </param>
        /// <param name="projectProvider"> Provides access events raised by the project. </param>
        internal AnalogOutputService(AnalogOutputServiceParameters serviceParams, IUiProjectLifetimeEventProvider projectProvider)
            : base(serviceParams, projectProvider)
        {
        }

        #endregion Constructor

        #region IOServiceBase implementation

        /// <summary>
        /// Creates an empty values object for the type of this service.  In this case <see cref="AnalogOutputServiceValues"/> instance is created.
        /// </summary>
        /// <returns></returns>
        protected override ServiceValuesBase CreateServiceOutputValues()
        {
            // The values object is tagged with this service's id; GetAnalogValues later looks the
            // stored values up by the same id.
            return new AnalogOutputServiceValues { ServiceId = Id };
        }

        /// <summary>
        /// This handler is called when we receive a <see cref="DomainProject.ComputedDataSet"/> event from the computation service.
        /// It sends the computed values to the configured channels of the analog output.
        /// </summary>
        /// <param name="sender">Not used in this method.</param>
        /// <param name="e">Index of input frame available now.</param>
        protected override void OnProjectStorageComputedDataSet(object sender, FramesEventArgs e)
        {
            // Computed data keeps arriving after a failed send or Stop has disposed the device;
            // without this check the handler would dereference a null device.
            if (!IsRunning)
            {
                return;
            }

            var outValues = GetAnalogValues();

            if (outValues != null)
            {
                foreach (var analogOutputValue in outValues)
                {
                    // A channel with no source name selected is skipped, so unused channels
                    // receive nothing.
                    string rawId = analogOutputValue.Value.ToString();
                    if (string.IsNullOrEmpty(rawId))
                    {
                        continue;
                    }
                    GraphDataUnitBase graphDataSource = ProjectStorageOrNull.GetGraphData(e.Index).GetEnabledGraphDataUnit(rawId);
                    // The frame may have no value for this unit, for example when it is disabled;
                    // such channels are skipped rather than sent a default.
                    if (graphDataSource == null || !graphDataSource.DataValue.HasValue)
                    {
                        continue;
                    }

                    // Frame-relative seconds converted to microseconds, e.g. 1.5 s gives 1500000;
                    // a negative time would wrap when cast to ulong.
                    var outputTimeUs = (ulong)(ProjectStorageOrNull.FrameStorage.GetMeasuredData(e.Index).FrameRelativeTimeSeconds * 1e6);
                    bool isPercentual = graphDataSource.PhysicalUnit == GraphPhysicalUnit.Percentage;
                    if (!SendData(analogOutputValue, graphDataSource.DataValue.Value, isPercentual, outputTimeUs))
                    {
                        // A failed send has already disposed the device, so the remaining channels
                        // for this frame are abandoned.
                        return;
                    }
                }
            }
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            switch (e.TestState)
            {
                // Output is prepared when a test starts and finalized when it finishes; devices
                // that are not IPreparableAndFinalizableOutput pass null and are ignored.
                case DomainTestState.TestStarting:
                    PrepareOutput(_analogOutput as IPreparableAndFinalizableOutput);
                    break;
                case DomainTestState.TestStopped:
                    FinalizeOutput(_analogOutput as IPreparableAndFinalizableOutput);
                    break;
            }
        }

        protected override void OnWorkflowStateChanging(UiTestManager.WorkflowState state)
        {
        }

        /// <summary>
        /// Disposes the analog output object if it is initialized.
        /// </summary>
        private void DisposeAnalogOutputIfAny()
        {
            if (_analogOutput != null)
            {
                _analogOutput.Dispose();
                _analogOutput = null;
            }
        }

        protected override void DisposeManagedResources()
        {
            // The device is released before the base class disposes its own resources.
            DisposeAnalogOutputIfAny();
            base.DisposeManagedResources();
        }

        #endregion

        #region IRunnableService implementation

        /// <summary>
        /// This method initializes the necessary devices and starts the service.
        /// </summary>
        public override void Start()
        {
            try
            {
                Initialize();
                // The sent-value counter restarts with each successful start.
                _dataCounter = 0;
                ChangeServiceState(ServiceState.Active, "");
            }
            catch (Exception ex)
            {
                // A partly created device is released so IsRunning reports false after a failed
                // start.
                DisposeAnalogOutputIfAny();
                _log.Error("Analog output device initialization failed!", ex);
                ChangeServiceState(ServiceState.Error, ex.Message);
            }
        }

        /// <summary>
        /// This method stops and disposes the necessary devices.
        /// </summary>
        public override void Stop()
        {
            DisposeAnalogOutputIfAny();
            ChangeServiceState(ServiceState.Inactive, "");
        }

        /// <summary>
        /// Textual description of the service.
        /// </summary>
        public override string Description
        {
            get { return PresenterBaseStrings.analogOutputServiceName + " (" + ServiceParameters.UniqueIdentifier + ")"; }
        }

        /// <summary>
        /// Returns whether the service is running right now.
        /// </summary>
        public override bool IsRunning
        {
            // Running is defined only by the device existing; every error path disposes the device
            // and so stops the service.
            get { return _analogOutput != null; }
        }

        #endregion

        #region IAnalogCalibratable implementation

        public void CalibrateChannel(int channelIndex, AnalogCalibrationValue value)
        {
            // CalibrationSupported is false when the service is stopped, because the null device
            // is not ICalibratableAnalogOutput.
            if (!CalibrationSupported)
            {
                throw new NotSupportedException("Analog output does not support channel calibration.");
            }

            var calibrationDevice = (ICalibratableAnalogOutput)_analogOutput;

            try
            {
                calibrationDevice.CalibrateChannel(channelIndex, value);
                // A successful calibration clears an earlier error state.
                ChangeServiceState(ServiceState.Active, "");
            }
            catch (Exception ex)
            {
                _log.Error(PresenterBaseStrings.analogOutputFailedToSendError, ex);
                ChangeServiceState(ServiceState.Error, ex.Message);
            }
        }

        public void FinalizeCalibration()
        {
            FinalizeOutput(_analogOutput as IPreparableAndFinalizableOutput);
        }

        /// <summary>
        /// Gets whether this service supports calibrating analog output.
        /// </summary>
        public bool CalibrationSupported
        {
            get { return _analogOutput is ICalibratableAnalogOutput; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates the <see cref="_analogOutput"/> object based on the current service parameters.
        /// </summary>
        private void Initialize()
        {
            // Any device kind not listed throws, and Start turns that into the Error state.
            switch (ConcreteServiceParameters.AnalogOutputDevice)
            {
                case EvraRen.Domain.Testers.AnalogOutputDevice.Mcc:
                    InitMccOutput(ConcreteServiceParameters);
                    break;
                case EvraRen.Domain.Testers.AnalogOutputDevice.Advantech:
                    InitAdvantechOutput(ConcreteServiceParameters);
                    break;
                case EvraRen.Domain.Testers.AnalogOutputDevice.DigiGauge:
                    InitializeDigiGauge(ConcreteServiceParameters.DigiGaugeConnectionParams);
                    break;
                default:
                    throw new NotSupportedException("AnalogOutputDevice");
            }
        }

        /// <summary>
        /// Initializes the <see cref="MccAnalogOutput"/> device of this service.
        /// </summary>
        /// <param name="pars">The service parameters to use for the init.</param>
        private void InitMccOutput(AnalogOutputServiceParameters pars)
        {
            _analogOutput = new MccAnalogOutput(pars.DeviceNumber);
            _log.Info("MCC device initialization succeeded.");
        }

        /// <summary>
        /// Initializes the <see cref="AdvantechAnalogOutput"/> device of this service.
        /// </summary>
        /// <param name="pars">The service parameters to use for the init.</param>
        private void InitAdvantechOutput(AnalogOutputServiceParameters pars)
        {
            _analogOutput = new AdvantechAnalogOutput(pars.DeviceNumber);
            _log.Info("Advantech device initialization succeeded.");
        }

        /// <summary>
        /// Initializes the <see cref="DigiGaugeOutput"/> device of this service.
        /// </summary>
        /// <param name="comDataParameters">The connection parameters to use for the init.</param>
        private void InitializeDigiGauge(Utilities.InputOutputHelper.ComDataParameters comDataParameters)
        {
            _analogOutput = new DigiGaugeOutput(comDataParameters);
            _log.Info("DigiGauge device initialization succeeded.");
        }




        /// <summary>
        /// Sends the provided value to the corresponding channel of the analog output device of the service,
        /// given in the analogOutputValue.
        /// </summary>
        /// <param name="analogOutputValue"> Channel and output range settings. </param>
        /// <param name="value">Value to send</param>
        /// <param name="sendAsPercentage">Sets whether the value relative min/max or absolute min/max should be used</param>
        /// <param name="timestampUs">Timestamp in microsecond precision (this is not necessarily the real time, so don't rely on it.)</param>
        private bool SendData(AnalogOutputValue analogOutputValue, double value, bool sendAsPercentage, ulong timestampUs)
        {

            // Percent units use the relative range, all other units use the absolute range.
            double min = sendAsPercentage ? analogOutputValue.MinOutputValueRelative : analogOutputValue.MinOutputValueAbsolute;
            double max = sendAsPercentage ? analogOutputValue.MaxOutputValueRelative : analogOutputValue.MaxOutputValueAbsolute;

            double normalizedValue = ClipAndNormalize(value, min, max);

            try
            {
                _analogOutput.SendValue(analogOutputValue.ChannelNumber, normalizedValue, timestampUs);
                _dataCounter++;

                ChangeServiceState(ServiceState.Active, "");
                return true;
            }
            catch (Exception ex)
            {
                // Any send error disposes the device, so the service stops until it is restarted.
                DisposeAnalogOutputIfAny();
                _log.Error(PresenterBaseStrings.analogOutputFailedToSendError, ex);
                ChangeServiceState(ServiceState.Error, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Clamps to [min, max] and scales to 0..1, e.g. value 7.5 with range 5..10 gives 0.5 and
        /// 12 gives 1.0. When min equals max the division is by zero and yields NaN.
        /// </summary>
        private double ClipAndNormalize(double value, double min, double max)
        {
            value = Math.Min(Math.Max(value, min), max);
            return (value - min) / (max - min);
        }

        /// <summary>
        /// Finalizes the output of the device.
        /// </summary>
        /// <param name="output">The analog output setter object.</param>
        private void FinalizeOutput(IPreparableAndFinalizableOutput output)
        {
            if (output == null)
            {
                return;
            }

            try
            {
                output.FinalizeOutput();
            }
            catch (Exception ex)
            {
                DisposeAnalogOutputIfAny();
                _log.Error(PresenterBaseStrings.analogOutputFailedToSendError, ex);
                ChangeServiceState(ServiceState.Error, ex.Message);
            }
        }

        private void PrepareOutput(IPreparableAndFinalizableOutput output)
        {
            if (output == null)
            {
                return;
            }

            try
            {
                var outValues = GetAnalogValues();
                if (outValues != null)
                {
                    // Buffer length in frames, e.g. 500 ms at 30 fps gives 15; the fraction is
                    // truncated by the cast.
                    var prebufferFrames = (uint)((ConcreteServiceParameters.DigiGaugeBufferSizeMs / 1000.0) * ProjectStorageOrNull.CameraSet.RealFPS);
                    // Only channels with a selected source are prepared, the same filter used when
                    // sending.
                    var channels = outValues
                        .Where(val => !string.IsNullOrEmpty(val.Value.ToString()))
                        .Select(val => val.ChannelNumber)
                        .ToArray();
                    output.PrepareOutput(prebufferFrames, channels);
                }
            }
            catch (Exception ex)
            {
                DisposeAnalogOutputIfAny();
                _log.Error(PresenterBaseStrings.analogOutputFailedToSendError, ex);
                ChangeServiceState(ServiceState.Error, ex.Message);
            }
        }

        private IReadOnlyList<AnalogOutputValue> GetAnalogValues()
        {
            // Returns null when no values are stored for this id or they are of another type;
            // callers then send or prepare nothing.
            var outValues = SettingsLocator.Instance.GetSettings<EvraRen.Domain.DataTypes.Settings.ComputationSettings>().IOServiceOutputValuesStorage.GetOutputValues(Id) as AnalogOutputServiceValues;

            return outValues == null ? null : outValues.GetAllAnalogValues();
        }
        #endregion
    }
}
