namespace EvraRen.Domain.Testers
{
    #region using directives

    using System.ServiceModel;
    using InputOutputHelper = EvraRen.Utilities.InputOutputHelper;

    #endregion

    /// <summary>
    /// The Tensoamp amplifier read as a plain analog (voltage) input: the channels a sensor is
    /// mapped to are switched to the analog input, and sampling starts. Unlike the bridge input it
    /// needs no bridge set-up, calibration or excitation.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single)]
    public class TensoampAnalogInput : TensoampBase, ITestRig
    {
        public TensoampAnalogInput(
            InputOutputHelper.ComDataParameters connectionParams,
            AnalogInputParameters channelPars, int samplingRateHz)
            : base(connectionParams, channelPars)
        {
            foreach (var channel in GetActiveChannels())
                _tensoampCtrl.ConfigureChannelToAI((byte)channel.ChannelNumber);

            Start(samplingRateHz);
        }
    }
}
