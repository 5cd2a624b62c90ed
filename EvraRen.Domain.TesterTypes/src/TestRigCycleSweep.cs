/*
 * Holds one sweep setting of a cycle, a mode with an end value, a time and a count, used for the
 * frequency, amplitude and offset sweeps of TestRigCycleParams.
 */
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    [DataContract]
    public class TestRigCycleSweep : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Only the mode is set, to OFF; end, time and count start at 0.
        /// </summary>
        public TestRigCycleSweep()
        {
            Mode = SweepMode.OFF;
        }

        [DataMember]
        [LocalizedDisplayName("SweepCycleMode")]
        [LocalizedDescription("SweepCycleModeDesc")]
        public SweepMode Mode { get; set; }

        [DataMember]
        [LocalizedDisplayName("SweepCycleEnd")]
        [LocalizedDescription("SweepCycleEndDesc")]
        public double End { get; set; }

        [DataMember]
        [LocalizedDisplayName("SweepCycleTime")]
        [LocalizedDescription("SweepCycleTimeDesc")]
        public double Time { get; set; }

        [DataMember]
        [LocalizedDisplayName("SweepCycleCount")]
        [LocalizedDescription("SweepCycleCountDesc")]
        public int Count { get; set; }
    }
}
