namespace EvraRen.Domain.DataTypes.IO
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Constains the parameters used to open a connection to a servo controller.
    /// </summary>
    [Serializable]
    public class TestRigOutputServiceParameters : ServiceParametersBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestRigOutputServiceParameters"/> class.
        /// </summary>
        public TestRigOutputServiceParameters()
        {
            // One send per second by default.
            SendingIntervalHz = 1d;
        }

        /// <summary>
        /// Gets or sets the sending interval in Hz.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "testRigOutputServiceSendIntervalHz")]
        [LocalizedDescription(ResourceType.Settings, "testRigOutputServiceSendIntervalHzDesc")]
        public double SendingIntervalHz { get; set; }

        /// <inheritdoc />
        [Browsable(false)]
        public override string UniqueIdentifier
        {
            get
            {
                return "TestRigOutput";
            }
        }

        /// <summary>
        /// Gets the sending interval in milliseconds.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public int SendingIntervalMs
        {
            get
            {
                // The period is 1000 divided by the rate and truncated, e.g. 3 Hz gives 333 ms.
                return (int)(1000 / SendingIntervalHz);
            }
        }

        /// <inheritdoc />
        public override bool Validate()
        {
            // Every setting is accepted.
            return true;
        }
    }
}
