namespace EvraRen.Domain.DataTypes.IO
{
    using System;
    using System.ComponentModel;

    using EvraRen.Utilities.InputOutputHelper;

    /// <summary>
    /// Contains parameters used to configure a data service with a Doli controller over a serial connection.
    /// </summary>
    [Serializable]
    public class DoliSerialServiceParameters : ServiceParametersBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoliSerialServiceParameters"/> class.
        /// </summary>
        public DoliSerialServiceParameters()
        {
            // The float factor starts at 100, with a new serial connection.
            FloatFactor = 100;
            ComPortParameters = new ComDataParameters();
        }

        /// <summary>
        /// Gets or sets the float factor.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "doliFloatFactor")]
        [LocalizedDescription(ResourceType.Settings, "doliFloatFactorDesc")]
        public int FloatFactor { get; set; }

        /// <summary>
        /// Gets or sets the coordinates of the serial connection to the Doli controller.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "comPortParameters")]
        [LocalizedDescription(ResourceType.Settings, "comPortParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ComDataParameters ComPortParameters { get; set; }

        /// <inheritdoc />
        [Browsable(false)]
        public override string UniqueIdentifier
        {
            get
            {
                // The service is identified by its serial port settings.
                return ComPortParameters.UniqueIdentifier;
            }
        }

        /// <inheritdoc />
        public override bool Validate()
        {
            // The parameters are valid only when the serial connection gives a non-empty
            // identifier.
            return UniqueIdentifier != string.Empty;
        }
    }
}
