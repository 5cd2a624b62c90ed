using System;
using EvraRen.Utilities.DomainTools;

// ReSharper disable once CheckNamespace
namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    ///     Parameters used for a TCP/IP server Modbus.
    /// </summary>
    [Serializable]
    public class EndPointServerParameters : DigitalConnectionParameters
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="EndPointServerParameters" /> class.
        /// </summary>
        public EndPointServerParameters()
        {
            // Default listening port for a new instance. UniqueIdentifier is built only from this
            // number, so two server parameter sets using the same port share one identifier.
            PortNumber = 5854;
        }

        /// <summary>
        ///     Gets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        [System.ComponentModel.Browsable(false)]
        public override string UniqueIdentifier => PortNumber.ToString();

        /// <summary>
        ///     Gets or sets the TCP port number.
        /// </summary>
        /// <value>The TCP port number.</value>
        [LocalizedDisplayName("tcpPortNumber")]
        [LocalizedDescription("tcpPortNumberDesc")]
        public int PortNumber { get; set; }
    }
}
