using System.Runtime.Serialization;
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.LicenseManager
{
    /// <summary>
    /// Licenses can be bound to a specific machine with a certain hardware identifier, to a
    /// specific USB key registered to the vendor, or to a Sentinel HASP key. The USB key is useful for OEM
    /// cases, when a company buys a license to be used on multiple machines, and the company will not
    /// disclose their HW identifiers to the vendor.
    /// </summary>
    [DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum LicenseBoundHardwareType : byte
    {
        /// <summary>
        /// Stored as a byte; 0x01 is unused. UsbKeyBound serializes as "OemUsbKeyBound", so keep
        /// the EnumMember value when renaming.
        /// </summary>
        [Description("Computer HW Bound")]
        [EnumMember(Value = "ComputerHWBound")]
        ComputerHWBound = 0x00,

        [Description("USB Key Bound")]
        [EnumMember(Value = "OemUsbKeyBound")]
        UsbKeyBound = 0x02,

        [Description("Sentinel HASP Bound")]
        [EnumMember(Value = "SentinelHaspBound")]
        SentinelHaspBound = 0x03
    }
}
