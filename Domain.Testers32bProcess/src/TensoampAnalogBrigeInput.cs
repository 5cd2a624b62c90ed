/*
 * A Tensoamp rig whose channels are set up as bridge inputs. The constructor configures the
 * channels in use, calibrates, sets both DAC excitation voltages and only then starts sampling.
 * Taring is done on the device itself, not through the base class's stored offsets.
 */
namespace EvraRen.Domain.Testers
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using InputOutputHelper = EvraRen.Utilities.InputOutputHelper;

    #endregion

    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single)]
    public class TensoampAnalogBrigeInput : TensoampBase, IAnalogBridgeTestRig, ITestRig
    {
        public TensoampAnalogBrigeInput(
            InputOutputHelper.ComDataParameters connectionParams,
            AnalogInputParameters channelPars, int samplingRateHz, TensoampChannelConfigs configs)
            : base(connectionParams, channelPars)
        {
            if (configs == null)
                throw new ArgumentNullException("configs");

            Initialize(configs);
            SetDacExcitationVoltage(configs.Dac1mV, configs.Dac2mV);
            Start(samplingRateHz);
        }

        public void SetDacExcitationVoltage(ushort dac1mV, ushort dac2mV)
        {
            _tensoampCtrl.SetDacExcitationVoltage(dac1mV, dac2mV);
        }

        public void Initialize(TensoampChannelConfigs channelConfigs)
        {
            IReadOnlyList<TensoampChannelConfig> configs = channelConfigs.GetAllConfigs();

            // Config index i is taken as hardware channel i. A config is skipped when no sensor
            // uses that channel number.
            for (int i = 0; i < configs.Count; i++)
                if (_params.GetChannels().Any(ch => ch.ChannelNumber == i))
                    _tensoampCtrl.ConfigureChannelToBridge((byte)i, configs[i]);

            _tensoampCtrl.Calibrate();
        }

        public override void TareSensor(SensorType sensorType)
        {
            // GetChannels must list channels in SensorType order, because the sensor type is used
            // as the index into that list.
            var channelNumber = _params.GetChannels()[(int)sensorType].ChannelNumber;
            _tensoampCtrl.TareChannel((byte)channelNumber);
        }
    }
}
