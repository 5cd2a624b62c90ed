using System;
using System.Xml.Serialization;

namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    /// Parameters of a digital connection (COM port, TCP/IP, UDP server).
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ComDataParameters))]
    [XmlInclude(typeof(InternetProtocolParameters))]
    [XmlInclude(typeof(EndPointServerParameters))]
    public abstract class DigitalConnectionParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Identifies the connected device, e.g. the port name or the address and port; empty when
        /// none is set.
        /// </summary>
        public abstract string UniqueIdentifier { get; }
    }
}
