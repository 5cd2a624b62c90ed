/*
 * Holds the superposition settings of a cycle, a mode with a frequency and an amplitude,
 * serialized as a data contract and shown with resource-based names.
 */
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    [DataContract]
    public class TestRigCycleSuperposition : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Only the mode gets a value, OFF; frequency and amplitude start at 0.
        /// </summary>
        public TestRigCycleSuperposition()
        {
            Mode = SuperpositionMode.OFF;
        }

        [DataMember]
        [LocalizedDisplayName("SuperpositionCycleMode")]
        [LocalizedDescription("SuperpositionCycleModeDesc")]
        public SuperpositionMode Mode { get; set; }

        [DataMember]
        [LocalizedDisplayName("SuperpositionCycleFrequency")]
        [LocalizedDescription("SuperpositionCycleFrequencyDesc")]
        public double Frequency { get; set; }

        [DataMember]
        [LocalizedDisplayName("SuperpositionCycleAmplitude")]
        [LocalizedDescription("SuperpositionCycleAmplitudeDesc")]
        public double Amplitude { get; set; }
    }
}
