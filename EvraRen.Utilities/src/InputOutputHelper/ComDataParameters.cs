/*
 * Holds the serial port settings edited in a property grid, with display names and descriptions
 * looked up by resource key, and exposes the port name as the connection's identifier through the
 * overridden UniqueIdentifier.
 */
using System;
using System.ComponentModel;

namespace EvraRen.Utilities.InputOutputHelper
{
    /// <summary>
    /// Class used for read/save serial port connection parameters.
    /// </summary>
    [Serializable]
    public class ComDataParameters : DigitalConnectionParameters
    {
        public ComDataParameters()
        {
            // Defaults are 115200 baud, eight data bits, odd parity, one stop bit and no
            // handshake; PortName starts empty, so UniqueIdentifier is empty until a port is
            // chosen.
            PortName = "";
            BaudRate = 115200;
            DataBits = DataBitsDescribed.Eight;
            Parity = ParityDescribed.Odd;
            StopBits = StopBitsDescribed.One;
            Handshake = HandshakeDescribed.None;
        }

        #region PropertyGrid

        [LocalizedDisplayName("comPortName")]
        [LocalizedDescription("comPortNameDesc")]
        public string PortName { get; set; }

        [LocalizedDisplayName("comBaudRate")]
        [LocalizedDescription("comBaudRateDesc")]
        public int BaudRate { get; set; }

        [LocalizedDisplayName("comDataBits")]
        [LocalizedDescription("comDataBitsDesc")]
        [TypeConverter(typeof(DescriptionEnumConverter))]
        public DataBitsDescribed DataBits { get; set; }

        [LocalizedDisplayName("comParity")]
        [LocalizedDescription("comParityDesc")]
        [TypeConverter(typeof(DescriptionEnumConverter))]
        public ParityDescribed Parity { get; set; }

        [LocalizedDisplayName("comStopBits")]
        [LocalizedDescription("comStopBitsDesc")]
        [TypeConverter(typeof(DescriptionEnumConverter))]
        public StopBitsDescribed StopBits { get; set; }

        [LocalizedDisplayName("handshake")]
        [LocalizedDescription("handshakeDesc")]
        [TypeConverter(typeof(DescriptionEnumConverter))]
        public HandshakeDescribed Handshake { get; set; }

        /// <summary>
        /// Hidden from the property grid; it returns PortName as is, so two parameter sets naming
        /// the same port share one identifier.
        /// </summary>
        [Browsable(false)]
        public override string UniqueIdentifier
        {
            get { return PortName; }
        }

        #endregion
    }
}
