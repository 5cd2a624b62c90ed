/*
 * Holds the settings for a USB relay: the serial connection parameters, the delay after a state
 * switch and the communication timeout, with defaults set in the constructor. The two integer
 * settings accept any value, including zero or negative ones.
 */
using System.ComponentModel;
using EvraRen.Utilities;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class UsbRelayParameters : MemberwiseEqualityAndClonableObject
    {
        public UsbRelayParameters()
        {
            // Only Parity is set here; every other ComDataParameters member keeps the default that
            // its own type gives it.
            ConnectionParameters = new ComDataParameters
            {
                Parity = ParityDescribed.None,
            };

            // Defaults are 500 ms for the switch delay and 5000 ms for the timeout.
            SwitchStateDelayMs = 500;
            CommunicationTimoutMs = 5000;
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "connectionParams")]
        [LocalizedDescription(ResourceType.DataTypes, "connectionParamsDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ComDataParameters ConnectionParameters { get; set; }

        [LocalizedDisplayName(ResourceType.DataTypes, "usbRelaySwitchStateDelay")]
        [LocalizedDescription(ResourceType.DataTypes, "usbRelaySwitchStateDelayDesc")]
        public int SwitchStateDelayMs { get; set; }

        [LocalizedDisplayName(ResourceType.DataTypes, "usbRelayComTimeout")]
        [LocalizedDescription(ResourceType.DataTypes, "usbRelayComTimeoutDesc")]
        public int CommunicationTimoutMs { get; set; }
    }
}
