using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Channel supervision parameters class provides the channel selection, mode and limit items
    /// </summary>
    [DataContract]
    public class TestRigChannelSupervision : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TestRigChannelSupervision()
        {
            // Both the termination check and the additional check start disabled. Both condition
            // objects are still created so they can be edited before being enabled.
            Enabled = false;
            AdditionalCondEnabled = false;
            TerminationCondition = new TestRigChannelSupervisionParams();
            AdditionalCondition = new TestRigChannelSupervisionParams();
        }
        
        /// <summary>
        /// Flag to pinpoint if supervision has been enabled or disabled
        /// </summary>
        [DataMember]
        public bool Enabled { get; set; }

        /// <summary>
        /// Flag to pinpoint if additional condition has been enabled or disabled
        /// </summary>
        [DataMember]
        public bool AdditionalCondEnabled { get; set; }

        /// <summary>
        /// Gets or sets the channel supervision params
        /// </summary>
        [DataMember]
        public TestRigChannelSupervisionParams TerminationCondition { get; set; }

        /// <summary>
        /// Gets or sets the channel supervision params
        /// </summary>
        [DataMember]
        public TestRigChannelSupervisionParams AdditionalCondition { get; set; }

        /// <summary>
        /// The constructor does not run on deserialization, so conditions missing from the stored
        /// data would be null. They are rebuilt here with force/ABOVE/0 defaults.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (TerminationCondition == null)
            {
                TerminationCondition = new TestRigChannelSupervisionParams();
            }
            if (AdditionalCondition == null)
            {
                AdditionalCondition = new TestRigChannelSupervisionParams();
            }
        }
    }

    /// <summary>
    /// This class has no [DataContract], yet its members carry [DataMember]. The nested
    /// serialization therefore depends on how the serializer treats a type without the attribute.
    /// </summary>
    public class TestRigChannelSupervisionParams : MemberwiseEqualityAndClonableObject
    {
        public TestRigChannelSupervisionParams()
        {
            // The default compares force against a limit of 0 in ABOVE mode.
            SensorType = Testers.SensorType.ForceN;
            Mode = SupervisionMode.ABOVE;
            Limit = 0;
        }

        /// <summary>
        /// Gets the type of the sensor that will be compared against the Limit value
        /// </summary>
        [DataMember]
        public SensorType SensorType { get; set; }

        /// <summary>
        /// Gets or sets the method of comparing the selected channel to the limit value.
        /// When set to ABOVE, the channel value is compared to see it is &gt; limit value.
        /// When set to BELOW, the channel value is compared to see if it is &lt; limit value.
        /// </summary>
        [DataMember]
        public SupervisionMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the value used to supervise on
        /// </summary>
        [DataMember]
        public double Limit { get; set; }
    }
}
