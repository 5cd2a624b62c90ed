using System.ServiceModel;

namespace EvraRen.Domain.Testers
{
  /// <summary>
  /// Each Create method waits for completion so a failed device creation reaches the caller as a
  /// TestRigFault.
  /// </summary>
  [ServiceContract]
  public interface ITestRigFactory
  {
    /// <exception cref="System.Exception">Thrown when creating EDC object fails</exception> 
    [OperationContract]
    [FaultContract(typeof(TestRigFault))]
    void CreateEdcTestRig(DoliEdcParameters pars, string productName);

    /// <exception cref="System.Exception">Thrown when creating Talrara object fails</exception> 
    [OperationContract]
    [FaultContract(typeof(TestRigFault))]
    void CreateTalraraECUTestRig(Utilities.InputOutputHelper.ComDataParameters pars, int samplingRateHz);

    /// <exception cref="System.Exception">Thrown when creating Digital input object fails</exception> 
    [OperationContract]
    [FaultContract(typeof(TestRigFault))]
    void CreateDigitalInput(Utilities.InputOutputHelper.ComDataParameters pars);

    /// <exception cref="System.Exception">Thrown when creating Mcc analog input object fails</exception> 
    [OperationContract]
    [FaultContract(typeof(TestRigFault))]
    void CreateMccAnalogInput(AnalogInputParameters pars);

    /// <exception cref="System.Exception">Thrown when creating Advantech analog input object fails</exception> 
    [OperationContract]
    [FaultContract(typeof(TestRigFault))]
    void CreateAdvantechAnalogInput(AnalogInputParameters pars);

    /// <exception cref="System.Exception">Thrown when creating Tensoamp analog input object fails</exception> 
    [OperationContract]
    [FaultContract(typeof(TestRigFault))]
    void CreateTensoampAnalogInput(Utilities.InputOutputHelper.ComDataParameters connectionPars, AnalogInputParameters inputPars, int samplingRateHz);

    /// <exception cref="System.Exception">Thrown when creating Tensoamp analog bridge input object fails</exception> 
    [OperationContract]
    [FaultContract(typeof(TestRigFault))]
    void CreateTensoampAnalogBridge(Utilities.InputOutputHelper.ComDataParameters connectionPars, AnalogInputParameters inputPars, int samplingRateHz, TensoampChannelConfigs configs);

    /// <exception cref="System.Exception">Thrown when closing test rig object fails</exception> 
    [OperationContract]
    void Shutdown();
  }

  /// <summary>
  /// Explicit values start at 1, so the default zero of this enum matches no member.
  /// </summary>
  internal enum TensoampInputType
  {
    BridgeAmplifier = 1,
    AnalogInput = 2,
  } 
}
