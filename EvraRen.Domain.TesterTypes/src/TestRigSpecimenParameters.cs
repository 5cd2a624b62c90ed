/*
 * Parameter groups held by TestRigPreset: the specimen shape with stress and strain flags, the
 * general movement settings, and the preload settings. Each constructor sets defaults. Speeds are
 * stored in mm/s, and their defaults pass through UnitConverter.MmPerMinToMmPerSec. Several
 * members carry a DataMember Name without the unit suffix, so their serialized element names
 * differ from the property names.
 */
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    public class TestRigSpecimenParameters : MemberwiseEqualityAndClonableObject
    {
        public TestRigSpecimenParameters()
        {
            Specimen = new RectangularSpecimen();
        }

        /// <summary>
        /// Typed as the abstract base, so the stored value is one of the concrete shapes; a new
        /// instance starts as a 1 × 1 rectangle.
        /// </summary>
        [DataMember]
        public SpecimenBase Specimen { get; set; }

        [DataMember]
        public bool ComputeTestRigStress { get; set; }

        [DataMember]
        public bool ComputeTestRigStrain { get; set; }

        #region Constructor support

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // A specimen missing after deserialization becomes a default rectangle rather than
            // staying null.
            if (Specimen == null)
            {
                Specimen = new RectangularSpecimen();
            }
        }
        #endregion
    }

    [DataContract]
    public class TestRigGeneralParams : MemberwiseEqualityAndClonableObject
    {
        public TestRigGeneralParams()
        {
            MoveDirection = MoveDirection.Up;
            // The default test speed is the converter's result for 1; the preload default of 2
            // goes through the same converter.
            TestMovementSpeedMmPerSec = UnitConverter.MmPerMinToMmPerSec(1);

            ManualMovementSpeedSlowMmPerSec = 1;
            ManualMovementSpeedFastMmPerSec = 2;
            MouseStepSlow = 3;
            MouseStepFast = 5;
            ReturnToOriginAfterTest = false;
        }

        #region Properties
        [DataMember]        
        public MoveDirection MoveDirection { get; set; }
        /// <summary>
        /// The element name is fixed independently of the property name, so renaming the property
        /// keeps stored data readable.
        /// </summary>
        [DataMember(Name = "TestMovementSpeed")]
        public double TestMovementSpeedMmPerSec { get; set; }
        [DataMember(Name = "ManualMovementSpeedSlow")]
        public double ManualMovementSpeedSlowMmPerSec { get; set; }
        [DataMember(Name = "ManualMovementSpeedFast")]
        public double ManualMovementSpeedFastMmPerSec { get; set; }
        [DataMember]
        public double MouseStepSlow { get; set; }
        [DataMember]
        public double MouseStepFast { get; set; }
        [DataMember]
        public bool ReturnToOriginAfterTest { get; set; }
        #endregion
    }

    [DataContract]
    public class TestRigPreloadParams : MemberwiseEqualityAndClonableObject
    {
        public TestRigPreloadParams()
        {
            SpeedMmPerSec = UnitConverter.MmPerMinToMmPerSec(2);
            LimitMode = PreloadLimitMode.NOT_ACTIVE;
            LimitPositionMm = 0;
            DestinationLoadN = 1;
        }

        #region Propeties
        [DataMember(Name = "Speed")]
        public double SpeedMmPerSec { get; set; }
        [DataMember]
        public PreloadLimitMode LimitMode { get; set; }
        [DataMember]
        public double LimitPositionMm { get; set; }
        [DataMember]
        public double DestinationLoadN { get; set; }
        #endregion
    }
}
