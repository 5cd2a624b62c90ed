/*
 * Extends ITestRig with motor, motion, preload and cycle commands for rigs that can be driven, and
 * shares its ITestRigCallback duplex channel. Every command except SetValue is one-way, so the
 * caller gets no reply and no fault from those calls.
 */
using System.ServiceModel;

namespace EvraRen.Domain.Testers
{
  /// <summary>
  /// Interface to a test rig on which a test can be conducted. Extend interface ITestRig  
  /// </summary>
  [ServiceContractAttribute(CallbackContract = typeof(ITestRigCallback))]
  public interface IControllableTestRig : ITestRig
  {
    [OperationContractAttribute(IsOneWay = true)]
    void SetMotorState(bool onNotOff);

    /// <summary>
    /// supervisionParams defaults to null for callers compiled against this interface.
    /// </summary>
    [OperationContractAttribute(IsOneWay = true)]
    void MoveContinuously(bool moveUpNotDown, double speedMmPerSec,  TestRigChannelSupervision supervisionParams =null);

    [OperationContractAttribute(IsOneWay = true)]
    void MoveToPos(double position, double speedMmPerSec);

    [OperationContractAttribute(IsOneWay = true)]
    void StartCycle(TestRigCycleParams cycleParams, TestRigChannelSupervision supervisionParams = null);

    [OperationContractAttribute(IsOneWay = true)]
    void Stop();

    [OperationContractAttribute(IsOneWay = true)]
    void Preload(TestRigPreloadParams preloadParams);

    [OperationContractAttribute(IsOneWay = true)]
    void LockRMC();

    [OperationContractAttribute(IsOneWay = true)]
    void UnlockRMC();

    /// <summary>
    /// This is the only two-way operation declared here, and its failures come back to the caller
    /// as a TestRigFault fault.
    /// </summary>
    [OperationContractAttribute]
    [FaultContract(typeof(TestRigFault))]
    void SetValue(double value, DInSensorType sensorType);
  }//end interface IControllableTestRig
}
