/*
 * Holds a server IP address and port for a network connection, edited in a property grid, and
 * forms the connection identifier from them.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace EvraRen.Utilities.InputOutputHelper
{
    [Serializable]
    public class InternetProtocolParameters : DigitalConnectionParameters
    {
        private string _serverAddress;

        public InternetProtocolParameters()
        {
            ServerAddress = "127.0.0.1";
            PortNumber = 5854;
        }

        #region PropertyGrid

        [LocalizedDisplayName("tcpServerAddress")]
        [LocalizedDescription("tcpServerAddressDesc")]
        public string ServerAddress
        {
            get { return _serverAddress; }

            set
            {
                IPAddress ipAddress;
                // Only literal IP addresses pass, so a host name such as localhost throws
                // FormatException and the previous address is kept.
                if (IPAddress.TryParse(value, out ipAddress))
                {
                    _serverAddress = value;
                    return;
                }

                throw new FormatException("Bad format of server address.");
            }
        }

        [LocalizedDisplayName("tcpPortNumber")]
        [LocalizedDescription("tcpPortNumberDesc")]
        public int PortNumber { get; set; }

        [Browsable(false)]
        public override string UniqueIdentifier
        {
            get
            {
                if (string.IsNullOrEmpty(ServerAddress))
                {
                    return string.Empty;
                }

                return ServerAddress + ":" + PortNumber;
            }
        }

        #endregion
    }
}
