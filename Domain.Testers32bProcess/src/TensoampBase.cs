/*
 * Connects to a Tensoamp device and keeps the latest value of each sensor as the device reports
 * it. The constructor opens the device and subscribes to its value and error events, and Start
 * then begins sampling on the active channels. Each ValueReceived event scales one channel's
 * voltage and replaces that sensor's entry in _lastSensorData. ReadAnalogData returns that cached
 * data as it stands, so a read never queries the device. Device errors are passed on to
 * subscribers as user messages.
 */
namespace EvraRen.Domain.Testers
{
    #region using directives

    using System;
    using System.ServiceModel;
    using System.Linq;
    using System.Collections.Generic;
    using Properties;
    using InputOutputHelper = EvraRen.Utilities.InputOutputHelper;

    #endregion

    public class TensoampBase : AnalogInputBase, ITestRig
    {
        /// <summary>
        /// Written by the device's value event handler and read by ReadAnalogData.
        /// </summary>
        private SensorData _lastSensorData;

        protected TensoampControl _tensoampCtrl;

        protected TensoampBase(InputOutputHelper.ComDataParameters connectionParams, AnalogInputParameters channelPars)
            : base(channelPars)
        {
            if (connectionParams == null)
                throw new ArgumentNullException("connectionParams");
            if (channelPars == null)
                throw new ArgumentNullException("channelPars");

            try
            {
                _tensoampCtrl = new TensoampControl();
                _tensoampCtrl.OpenDevice(connectionParams);
                _tensoampCtrl.ErrorReceived += TensoampCtrl_ErrorReceived;
                _tensoampCtrl.ValueReceived += TensoampCtrl_ValueReceived;
            }
            catch (Exception ex)
            {
                throw new FaultException<TestRigFault>(
                    new TestRigFault("Tensoamp " + TesterTypes.initFailed + " " + TesterTypes.tensoampSuggestion), ex.ToString());
            }
        }

        public bool GetIsConnected()
        {
            return _tensoampCtrl.IsDeviceOpen;
        }
        
        protected override SensorData ReadAnalogData()
        {
            return _lastSensorData;
        }

        public void Start(int samplingRateHz)
        {
            // Builds a bit mask with bit n set for each active channel n. For example, channels 0
            // and 2 give 1 + 4 = 5.
            byte channelMask = (byte)GetActiveChannels().Sum(ch => 1 << ch.ChannelNumber);
            _tensoampCtrl.Start(samplingRateHz, channelMask);
        }

        public void Stop()
        {
            _tensoampCtrl.Stop();
        }

        private void TensoampCtrl_ValueReceived(object sender, TensoampValueReceivedEventArgs e)
        {
            var orderedChannels = _params.GetChannels().ToList();
            // The channel's position in GetChannels is used as its SensorType, so that list must
            // follow SensorType order.
            int sensorTypeInt = orderedChannels.FindIndex(ch => ch.ChannelNumber == e.Channel);
            // Every channel is scaled against the device's single fixed
            // TensoampControl.InputRange.
            double value = MapAnalogValueToDigital(e.Voltage, orderedChannels[sensorTypeInt], TensoampControl.InputRange);
            _lastSensorData = _lastSensorData.CloneWithChangedValue((SensorType)sensorTypeInt, value);
        }

        private void TensoampCtrl_ErrorReceived(object sender, InputOutputHelper.MsgReceivedEventArgs<IReadOnlyList<string>> e)
        {
            string message = string.Join("\n", e.Message);
            OnLocalizedUserMessage(message);
        }
        
        protected IEnumerable<AnalogInputChannel> GetActiveChannels()
        {
            // Only hardware channels 0 to 3 are sampled. Unused channels (-1) and any higher
            // numbers are left out of the mask.
            return _params.GetChannels().Where(ch => ch.ChannelNumber >= 0 && ch.ChannelNumber < 4);
        }

        protected override void DisposeManagedResources()
        {
            if (_tensoampCtrl != null)
            {
                if (_tensoampCtrl.IsDeviceOpen)
                    _tensoampCtrl.Stop();
                // The handlers are detached before disposing, so no further values or errors reach
                // this object.
                _tensoampCtrl.ErrorReceived -= TensoampCtrl_ErrorReceived;
                _tensoampCtrl.ValueReceived -= TensoampCtrl_ValueReceived;
                _tensoampCtrl.Dispose();
                _tensoampCtrl = null;
            }
        }
    }
}
