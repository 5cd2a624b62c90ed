/*
 * Defines the sensor channel names, the duplex service contract for reading and taring a test rig,
 * and the callback interface the rig uses to notify its client. The query operations are
 * request-reply, while taring and every callback are one-way.
 */
using System.ComponentModel;
using System.ServiceModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
  [DataContract]
  [TypeConverter(typeof(DescriptionEnumConverter))]
  public enum SensorType
  {
    [EnumMember]
    [LocalizedDescription("positionMm")]
    PositionMm,
    /// <summary>
    /// Serialized as LoadN rather than as the member name ForceN, so data exchanged as LoadN maps
    /// to this member. The other members are serialized under their own names.
    /// </summary>
    [EnumMember(Value = "LoadN")]
    [LocalizedDescription("forceN")]
    ForceN,
    [EnumMember]
    [LocalizedDescription("extensionMm")]
    ExtensionMm,
    [EnumMember]
    [LocalizedDescription("sensor3")]
    Sensor3,
    [EnumMember]
    [LocalizedDescription("sensor4")]
    Sensor4,
    [EnumMember]
    [LocalizedDescription("sensor5")]
    Sensor5,
    [EnumMember]
    [LocalizedDescription("sensor6")]
    Sensor6,
    [EnumMember]
    [LocalizedDescription("sensor7")]
    Sensor7
  }

  /// <summary>
  /// Interface to a test rig on which a test can be conducted.  
  /// </summary>
  [ServiceContractAttribute(CallbackContract = typeof(ITestRigCallback))]
  public interface ITestRig
  {
    /// <summary>
    /// Subscribe is the only ITestRig operation with a declared TestRigFault.
    /// </summary>
    [OperationContractAttribute]
    [FaultContract(typeof(TestRigFault))]
    void Subscribe();

    [OperationContractAttribute]
    bool GetIsConnected();

    [OperationContractAttribute]
    SensorData GetLastSensorData();

    [OperationContractAttribute(IsOneWay = true)]
    void TareAll();

    [OperationContractAttribute(IsOneWay = true)]
    void TareSensor(SensorType sensorType);
  }//end interface ITestRig

  [ServiceContractAttribute]
  public interface ITestRigCallback
  {
    /// <summary>
    /// Each callback is one-way, so the rig does not wait for a reply from the client when it sends
    /// a notification.
    /// </summary>
    [OperationContractAttribute(IsOneWay = true)]
    void OnTestFinished();

    [OperationContractAttribute(IsOneWay = true)]
    void OnTestStartButtonPressed();

    [OperationContractAttribute(IsOneWay = true)]
    void OnLocalizedUserMessage(string msg);

    [OperationContractAttribute(IsOneWay = true)]
    void OnLogMessage(string msg);
  }//end interface ITestRigCallback
}//end namespace EvraRen.Domain.Testers
