/*
 * Holds the soft-loop settings of a cycle: a mode, a sensor, two values and a scale, serialized as
 * a data contract and shown with resource-based names.
 */
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    [DataContract]
    public class TestRigCycleSoftLoopCmds : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Only the mode is set, to OFF; the sensor, both values and the scale keep their type
        /// defaults, and nothing here resets the mode after deserialization.
        /// </summary>
        public TestRigCycleSoftLoopCmds()
        {
            Mode = SoftLoopMode.OFF;
        }

        [DataMember]
        [LocalizedDisplayName("SoftLoopCycleMode")]
        [LocalizedDescription("SoftLoopCycleModeDesc")]
        public SoftLoopMode Mode { get; set; }

        [DataMember]
        [LocalizedDisplayName("SoftLoopCycleSensorType")]
        [LocalizedDescription("SoftLoopCycleSensorTypeDesc")]
        public SensorType SensorType { get; set; }

        [DataMember]
        [LocalizedDisplayName("SoftLoopCycleValue1")]
        [LocalizedDescription("SoftLoopCycleValue1Desc")]
        public double Value1 { get; set; }

        [DataMember]
        [LocalizedDisplayName("SoftLoopCycleValue2")]
        [LocalizedDescription("SoftLoopCycleValue2Desc")]
        public double Value2 { get; set; }

        [DataMember]
        [LocalizedDisplayName("SoftLoopCycleScale")]
        [LocalizedDescription("SoftLoopCycleScaleDesc")]
        public double Scale { get; set; }
    }
}
