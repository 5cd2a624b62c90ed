/*
 * Describes one cyclic motion for a test rig: waveform, controlled sensor, amplitude, offset,
 * frequency, cycle count and halt amplitudes, plus nested sweep, superposition and soft-loop
 * settings, all serialized as a data contract and shown in a property grid. The Frequency setter
 * rejects zero and the CycleCount setter rejects negatives, while the deserialization hook repairs
 * members that stored data left at zero or null, since the serializer fills the object without
 * running the constructor.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    [DataContract]
    public class TestRigCycleParams : MemberwiseEqualityAndClonableObject
    {
        public TestRigCycleParams()
        {
            // Relative, Amplitude, Offset and both halt amplitudes are not set here and so start
            // at false or 0; every nested settings object is created so none starts null.
            Enabled = false;
            WaveForm = WaveForm.COSINE;
            SensorType = Testers.SensorType.PositionMm;
            Frequency = 1.0;
            CycleCount = 1;
            SpeedToStart = 1.0;
            SweepFrequency = new TestRigCycleSweep();
            SweepAmplitude = new TestRigCycleSweep();
            SweepOffset = new TestRigCycleSweep();
            Superposition = new TestRigCycleSuperposition();
            SoftLoopPars = new TestRigCycleSoftLoopCmds();
        }

        /// <summary>
        /// Browsable(false) keeps this flag out of the property grid, so the grid neither shows nor
        /// edits it.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public bool Enabled { get; set; }

        [DataMember]
        [LocalizedDisplayName("WaveForm")]
        [LocalizedDescription("WaveFormDesc")]
        public WaveForm WaveForm { get; set; }

        [DataMember]
        [LocalizedDisplayName("CycleSensorType")]
        [LocalizedDescription("CycleSensorTypeDesc")]
        public SensorType SensorType { get; set; }

        [DataMember]
        [LocalizedDisplayName("Relative")]
        [LocalizedDescription("RelativeDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool Relative { get; set; }

        [DataMember]
        [LocalizedDisplayName("SpeedToStart")]
        [LocalizedDescription("SpeedToStartDesc")]
        public double SpeedToStart { get; set; }

        [DataMember]
        [LocalizedDisplayName("CycleAmplitude")]
        [LocalizedDescription("CycleAmplitudeDesc")]
        public double Amplitude { get; set; }

        [DataMember]
        [LocalizedDisplayName("HaltAtPlusAmplitude")]
        [LocalizedDescription("HaltAtPlusAmplitudeDesc")]
        public double HaltAtPlusAmplitude { get; set; }

        [DataMember]
        [LocalizedDisplayName("HaltAtMinusAmplitude")]
        [LocalizedDescription("HaltAtMinusAmplitudeDesc")]
        public double HaltAtMinusAmplitude { get; set; }

        /// <summary>
        /// The serializer writes this private field directly, bypassing the setter check, so stored
        /// data with a zero or missing frequency arrives as 0 and is corrected in
        /// OnValuesDeserialized.
        /// </summary>
        [DataMember(Name = "Frequency")]
        private double _frequency = 1.0;
        [LocalizedDisplayName("CycleFrequency")]
        [LocalizedDescription("CycleFrequencyDesc")]
        public double Frequency
        {
            get { return _frequency; }
            set
            {
                // double.Epsilon is the smallest positive double, so this rejects only exact zero;
                // negative and tiny values pass, e.g. -2.0 and 1e-300 are both stored.
                if (Math.Abs(value) < double.Epsilon)
                {
                    throw new ArgumentException("Frequency must be non-zero.");
                }
                _frequency = value;
            }
        }

        [DataMember]
        [LocalizedDisplayName("CycleOffset")]
        [LocalizedDescription("CycleOffsetDesc")]
        public double Offset { get; set; }

        private int _cycleCount;
        [DataMember]
        [LocalizedDisplayName("CycleCount")]
        [LocalizedDescription("CycleCountDesc")]
        public int CycleCount
        {
            get { return _cycleCount; }
            set
            {
                // Zero passes and is stored; because the data contract is on the property, a
                // negative count in stored data makes deserialization throw through this setter.
                if (value < 0)
                {
                    throw new ArgumentException("Value must be non-negative.");
                }
                _cycleCount = value;
            }
        }

        [DataMember]
        [LocalizedDisplayName("SweepFrequency")]
        [LocalizedDescription("SweepFrequencyDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TestRigCycleSweep SweepFrequency { get; set; }

        [DataMember]
        [LocalizedDisplayName("SweepAmplitude")]
        [LocalizedDescription("SweepAmplitudeDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TestRigCycleSweep SweepAmplitude { get; set; }

        [DataMember]
        [LocalizedDisplayName("SweepOffset")]
        [LocalizedDescription("SweepOffsetDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TestRigCycleSweep SweepOffset { get; set; }

        [DataMember]
        [LocalizedDisplayName("Superposition")]
        [LocalizedDescription("SuperpositionDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TestRigCycleSuperposition Superposition { get; set; }

        [DataMember]
        [LocalizedDisplayName("CycleSoftLoop")]
        [LocalizedDescription("CycleSoftLoopDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public TestRigCycleSoftLoopCmds SoftLoopPars { get; set; }

        /// <summary>
        /// Runs after deserialization; since the constructor did not run, members absent from the
        /// stored data are 0 or null here, so the frequency and the nested objects are restored to
        /// their constructor defaults and callers can use them without null checks.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (Math.Abs(Frequency) < double.Epsilon)
            {
                Frequency = 1.0; // Be safe
            }

            if (SweepFrequency == null)
            {
                SweepFrequency = new TestRigCycleSweep();
            }

            if (SweepAmplitude == null)
            {
                SweepAmplitude = new TestRigCycleSweep();
            }

            if (SweepOffset == null)
            {
                SweepOffset = new TestRigCycleSweep();
            }

            if (Superposition == null)
            {
                Superposition = new TestRigCycleSuperposition();
            }

            if (SoftLoopPars == null)
            {
                SoftLoopPars = new TestRigCycleSoftLoopCmds();
            }
        }
    }
}
