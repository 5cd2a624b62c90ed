namespace EvraRen.Domain.DataTypes.IO
{
    using System;
    using System.ComponentModel;

    using EvraRen.Utilities.InputOutputHelper;

    /// <summary>
    /// Contains parameters used to configure a data output service for API streaming.
    /// </summary>
    [Serializable]
    public class ApiServiceParameters : ServiceParametersBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApiServiceParameters"/> class.
        /// </summary>
        public ApiServiceParameters()
        {
            // By default this service connects over internet protocol, though the property accepts
            // any digital connection.
            ConnectionParameters = new InternetProtocolParameters();
            OutputFormat = new OutputFormatParameters();
        }

        /// <summary>
        /// Gets or sets the parameters for connecting to an internet host.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "apiConnectionParameters")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DigitalConnectionParameters ConnectionParameters { get; set; }

        /// <summary>
        /// Gets or sets the output format of the data send to the internet host.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "outputFormat")]
        [LocalizedDescription(ResourceType.Settings, "outputFormatDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OutputFormatParameters OutputFormat { get; set; }

        /// <inheritdoc />
        [Browsable(false)]
        public override string UniqueIdentifier
        {
            get
            {
                // The identifier comes straight from the connection parameters.
                return ConnectionParameters.UniqueIdentifier;
            }
        }

        /// <inheritdoc />
        public override bool Validate()
        {
            // An empty connection identifier fails validation.
            return UniqueIdentifier != string.Empty;
        }
    }
}
