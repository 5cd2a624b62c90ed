/*
 * Declares two WCF service contracts with ITestRigCallback as the callback contract. Every
 * operation is one-way, so callers get no reply or fault back from these calls.
 */
using System.ServiceModel;

namespace EvraRen.Domain.Testers
{
    [ServiceContract(CallbackContract = typeof(ITestRigCallback))]
    public interface IComPortControllableTestRig
        : IControllableTestRig
    {
        [OperationContract(IsOneWay = true)]
        void SendCommand(string cmd);
    }

    [ServiceContract(CallbackContract = typeof(ITestRigCallback))]
    public interface IAnalogBridgeTestRig
        : ITestRig
    {
        [OperationContract(IsOneWay = true)]
        void Start(int samplingRateHz);

        [OperationContract(IsOneWay = true)]
        void Stop();

        /// <summary>
        /// ushort limits each excitation value to 0–65535.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetDacExcitationVoltage(ushort dac1mV, ushort dac2mV);

        [OperationContract(IsOneWay = true)]
        void Initialize(TensoampChannelConfigs channelConfigs);
    }
}
