/*
 * Reads a camera's identity and network settings from a GenApi node map into string fields, which
 * read-only properties expose. Each value comes from a named node looked up by type (string
 * register, integer or enumeration). It is copied only when the node is non-null and readable, and
 * each lookup has its own try block, so one failing node leaves the others untouched. Integer IPv4
 * addresses, subnet masks and gateways become dotted-quad text, and UtilityClass formats the MAC
 * addresses. The constructors store the map and fill the fields, and Update re-reads the same map
 * later.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace SpinnakerNET.GUI.WPFControls
{
    public class DeviceInformation
    {
        /// <summary>
        /// These are the node names looked up in the map. When a node is missing or unreadable, the
        /// null and IsReadable checks below leave its field unchanged.
        /// </summary>
        private const string DeviceModelNameNode                = "DeviceModelName";
        private const string DeviceVendorNameNode               = "DeviceVendorName";
        private const string GevDeviceIPAddressNode             = "GevDeviceIPAddress";
        private const string GevDeviceMACAddressNode            = "GevDeviceMACAddress";
        private const string GevDeviceSubnetNode                = "GevDeviceSubnetMask";
        private const string DeviceDisplayNameNode              = "DeviceDisplayName";
        private const string DeviceTypeNode                     = "DeviceType";
        private const string DeviceFirmwareNode                 = "DeviceVersion";
        private const string DeviceIDNode                       = "DeviceID";
        private const string DeviceSerialNumberNode             = "DeviceSerialNumber";
        private const string DeviceAccessModeNode               = "DeviceAccessStatus";
        private const string DeviceInstanceIdNode               = "DeviceInstanceId";

        private const string InterfaceIDNode                    = "InterfaceID";
        private const string InterfaceDisplayNameNode           = "InterfaceDisplayName";
        private const string InterfaceTypeNode                  = "InterfaceType";
        private const string GevInterfaceMACAddressNode         = "GevInterfaceMACAddress";
        private const string GevInterfaceIPAddressNode          = "GevInterfaceIPAddress";
        private const string GevInterfaceSubnetMaskNode         = "GevInterfaceSubnetMask";
        private const string GevInterfaceGatewayNode            = "GevInterfaceGateway";

        /// <summary>
        /// All fields start as String.Empty and are overwritten only by a successful read, so an
        /// unread value shows as empty. The device IP address and firmware version instead become
        /// "N/A" when they cannot be read. The empty start is also what the incompatible-device
        /// fallback at the end of FetchDeviceInformation tests for.
        /// </summary>
        private string _deviceModel = String.Empty;
        private string _deviceId = String.Empty;
        private string _vendor = String.Empty;
        private string _deviceIpAddress = String.Empty;
        private string _deviceMacAddress = String.Empty;
        private string _deviceSubnetMask = String.Empty;
        private string _deviceFirmwareVersion = String.Empty;
        private string _deviceDisplayName = String.Empty;
        private string _deviceType = String.Empty;
        private string _deviceAccessMode = String.Empty;

        private string _interfaceIpAddress = String.Empty;
        private string _interfaceMacAddress = String.Empty;
        private string _interfaceSubnetMask = String.Empty;
        private string _interfaceGateway = String.Empty;
        private string _interfaceType = String.Empty;
        private string _interfaceDisplayName = String.Empty;
        private string _interfaceID = String.Empty;

        private string _deviceInstanceID = String.Empty;

        /// <summary>
        /// Kept so that Update can re-read the same map; it stays null when a constructor receives
        /// a null map.
        /// </summary>
        private GenApi.INodeMap _nodemap;

        public string DeviceModelName { get { return _deviceModel; } }
        public string DeviceVendorName { get { return _vendor; } }
        public string GevDeviceIPAddress { get { return _deviceIpAddress; } }
        public string GecDeviceMacAddress { get { return _deviceMacAddress; } }
        public string GevDeviceSubnetMask { get { return _deviceSubnetMask; } }
        public string DeviceTLType { get { return _deviceType; } }
        public string DeviceDisplayName { get { return _deviceDisplayName; } }
        public string DeviceFirmwareVersion { get { return _deviceFirmwareVersion; } }
        public string DeviceID { get { return _deviceId; } }
        public string DeviceAccessMode { get { return _deviceAccessMode; } }
        public string GevInterfaceIPAddress { get { return _interfaceIpAddress; } }
        public string GevInterfaceMacAddress { get { return _interfaceMacAddress; } }
        public string GevInterfaceSubnetMask { get { return _interfaceSubnetMask; } }
        public string GevInterfaceGateway { get { return _interfaceGateway; } }
        public string InterfaceType { get { return _interfaceType; } }
        public string InterfaceDisplayName { get { return _interfaceDisplayName; } }
        public string InterfaceID { get { return _interfaceID; } }

        public string DeviceInstanceId { get { return _deviceInstanceID; } }

        // Constructor #1: Populates Device Information and Interface Information from the device's nodemap
        public DeviceInformation(GenApi.INodeMap map)
        {
            // A null map returns early, leaving every field empty and _nodemap null, so a later
            // Update on this instance throws.
            if (map == null)
            {
                return;
            }

            _nodemap = map;

            FetchDeviceInformation(_nodemap);
            FetchInterfaceInformation(_nodemap);
        }
        
        // Constructor #2: Populate Device Information or Interface Information from the nodemaps provided
        // fetchAttachedDeviceInformation is a bool flag that is true if fetching information of the attached device.
        // Use this constructor to populate information of TL device or Interface nodemaps
        public DeviceInformation(GenApi.INodeMap map, bool fetchAttachedDeviceInformation)
        {
            if (map == null)
            {
                return;
            }

            _nodemap = map;

            // Interface fields are read either way; with the flag false, the device fields stay at
            // their empty defaults.
            if (fetchAttachedDeviceInformation)
            {
                FetchDeviceInformation(_nodemap);
            }

            FetchInterfaceInformation(_nodemap);
        }

        /// <summary>
        /// Re-reads both groups from the stored map without clearing the fields first. A value
        /// whose node has become unreadable therefore keeps its earlier reading. The device IP
        /// address and firmware version are the exception: they switch to "N/A".
        /// </summary>
        public void Update()
        {
            if (_nodemap == null)
            {
                throw new NullReferenceException("Nodemap object is null");
            }

            FetchDeviceInformation(_nodemap);
            FetchInterfaceInformation(_nodemap);
        }

        /// <summary>
        /// Fills the interface fields: three string registers are copied as text, and three integer
        /// nodes are converted to IPv4 or MAC text. Exceptions are swallowed per node, so a failing
        /// node leaves its field as it was.
        /// </summary>
        private void FetchInterfaceInformation(GenApi.INodeMap map)
        {
            // Interface ID
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(InterfaceIDNode);
                if (strg != null && strg.IsReadable)
                {
                    _interfaceID = strg.Value;
                }
            }
            catch (Exception)
            {
            }

            // Interface Display name
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(InterfaceDisplayNameNode);
                if (strg != null && strg.IsReadable)
                {
                    _interfaceDisplayName = strg.Value;
                }
            }
            catch (Exception)
            {
            }

            // Interface TL Type
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(InterfaceTypeNode);
                if (strg != null && strg.IsReadable)
                {
                    _interfaceType = strg.Value;
                }
            }
            catch (Exception)
            {
            }

            // Gev Intrface IP Address
            try
            {
                GenApi.Integer integerNode = map.GetNode<GenApi.Integer>(GevInterfaceIPAddressNode);
                if (integerNode != null && integerNode.IsReadable)
                {
                    // Convert the value to a human readable IPv4 address representation
                    if (BitConverter.IsLittleEndian)
                    {
                        // Get the bytes of the encoded value
                        byte[] bytes = BitConverter.GetBytes((uint)(integerNode.Value));

                        // Reverse the bytes (endianness!)
                        Array.Reverse(bytes);

                        _interfaceIpAddress = string.Join(".", bytes.Select(n => n.ToString()));
                    }
                    else
                    {
                        IPAddress ip = new IPAddress(BitConverter.GetBytes(integerNode.Value));
                        _interfaceIpAddress = ip.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Gev Interface MAC Address
            try
            {
                GenApi.Integer integerNode = map.GetNode<GenApi.Integer>(GevInterfaceMACAddressNode);
                if (integerNode != null && integerNode.IsReadable)
                {
                    // UtilityClass formats the MAC, receiving the host byte order as its flag; the
                    // device MAC read in FetchDeviceInformation passes a fixed false instead.
                    _interfaceMacAddress = UtilityClass.LongToMacAddressString(integerNode.Value, BitConverter.IsLittleEndian);
                }
            }
            catch (Exception)
            {
            }

            // Gev Interface Subnet Mask
            try
            {
                GenApi.Integer integerNode = map.GetNode<GenApi.Integer>(GevInterfaceSubnetMaskNode);
                if (integerNode != null && integerNode.IsReadable)
                {
                    // Convert the value to a human readable IPv4 address representation
                    if (BitConverter.IsLittleEndian)
                    {
                        // Get the bytes of the encoded value
                        byte[] bytes = BitConverter.GetBytes((uint)(integerNode.Value));

                        // Reverse the bytes (endianness!)
                        Array.Reverse(bytes);

                        _interfaceSubnetMask = string.Join(".", bytes.Select(n => n.ToString()));
                    }
                    else
                    {
                        IPAddress ip = new IPAddress(BitConverter.GetBytes(integerNode.Value));
                        _interfaceSubnetMask = ip.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Gev Interface Gateway
            try
            {
                GenApi.Integer integerNode = map.GetNode<GenApi.Integer>(GevInterfaceGatewayNode);
                if (integerNode != null && integerNode.IsReadable)
                {
                    // Convert the value to a human readable IPv4 address representation
                    if (BitConverter.IsLittleEndian)
                    {
                        // Get the bytes of the encoded value
                        byte[] bytes = BitConverter.GetBytes((uint)(integerNode.Value));

                        // Reverse the bytes (endianness!)
                        Array.Reverse(bytes);

                        _interfaceGateway = string.Join(".", bytes.Select(n => n.ToString()));
                    }
                    else
                    {
                        IPAddress ip = new IPAddress(BitConverter.GetBytes(integerNode.Value));
                        _interfaceGateway = ip.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the device fields one node at a time, each in its own try block. Order matters
        /// only at the end, where the fallback inspects ID, vendor and model after all three have
        /// been attempted.
        /// </summary>
        private void FetchDeviceInformation(GenApi.INodeMap map)
        {
            // Device Display name
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(DeviceDisplayNameNode);
                if (strg != null && strg.IsReadable)
                {
                    _deviceDisplayName = strg.Value;
                }
            }
            catch (Exception)
            {
            }

            // Device Model name
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(DeviceModelNameNode);
                if (strg != null && strg.IsReadable)
                {
                    _deviceModel = strg.Value;
                }
            }
            catch (Exception)
            {
            }

            // Vendor name
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(DeviceVendorNameNode);
                if (strg != null && strg.IsReadable)
                {
                    _vendor = strg.Value;
                }
            }
            catch (Exception)
            {
            }

            // IP address
            try
            {
                GenApi.Integer integerNode = map.GetNode<GenApi.Integer>(GevDeviceIPAddressNode);
                if (integerNode != null && integerNode.IsReadable)
                {
                    // Convert the value to a human readable IPv4 address representation
                    if (BitConverter.IsLittleEndian)
                    {
                        // Get the bytes of the encoded value
                        byte[] bytes = BitConverter.GetBytes((uint)(integerNode.Value));

                        // Reverse the bytes (endianness!)
                        Array.Reverse(bytes);

                        _deviceIpAddress = string.Join(".", bytes.Select(n => n.ToString()));
                    }
                    else
                    {
                        IPAddress ip = new IPAddress(BitConverter.GetBytes(integerNode.Value));
                        _deviceIpAddress = ip.ToString();
                    }
                }
                else
                {
                    // Unlike most fields, the device IP is set to "N/A" both when the node is
                    // missing or unreadable and, in the catch below, when the read throws. It
                    // therefore never carries an old value through Update.
                    _deviceIpAddress = "N/A";
                }
            }
            catch (Exception)
            {
                _deviceIpAddress = "N/A";
            }

            // MAC address
            try
            {
                GenApi.Integer integerNode = map.GetNode<GenApi.Integer>(GevDeviceMACAddressNode);

                if (integerNode != null && integerNode.IsReadable)
                {
                    // Here the flag passed to UtilityClass is fixed at false rather than taken
                    // from BitConverter.IsLittleEndian as for the interface MAC.
                    _deviceMacAddress = UtilityClass.LongToMacAddressString(integerNode.Value, false);
                }
            }
            catch (Exception)
            {
            }

            // Subnet Mask
            try
            {
                GenApi.Integer integerNode = map.GetNode<GenApi.Integer>(GevDeviceSubnetNode);
                if (integerNode != null && integerNode.IsReadable)
                {
                    if (BitConverter.IsLittleEndian)
                    {
                        // Get the bytes of the encoded value
                        byte[] bytes = BitConverter.GetBytes((uint)(integerNode.Value));

                        // Reverse the bytes (endianness!)
                        Array.Reverse(bytes);

                        _deviceSubnetMask = string.Join(".", bytes.Select(n => n.ToString()));
                    }
                    else
                    {
                        IPAddress ip = new IPAddress(BitConverter.GetBytes(integerNode.Value));
                        _deviceSubnetMask = ip.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Device firmware version
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(DeviceFirmwareNode);
                if (strg != null && strg.IsReadable)
                {
                    _deviceFirmwareVersion = strg.Value;
                }
                else
                {
                    // Firmware version follows the same "N/A" rule as the device IP address, for
                    // both the unreadable and the throwing cases.
                    _deviceFirmwareVersion = "N/A";
                }
            }
            catch (Exception)
            {
                _deviceFirmwareVersion = "N/A";
            }

            // Device Type
            try
            {
                GenApi.Enumeration enumeration = map.GetNode<GenApi.Enumeration>(DeviceTypeNode);
                if (enumeration != null && enumeration.IsReadable)
                {
                    // The enumeration's current entry is stored as text through Value.String.
                    _deviceType = enumeration.Value.String;
                }
            }
            catch (Exception)
            {
            }

            // DeviceID
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(DeviceIDNode);

                // DeviceID is used only when its node is available and readable. Otherwise the
                // serial number node is tried in its place, and if that fails too, _deviceId keeps
                // its current content.
                if (strg != null && strg.IsAvailable && strg.IsReadable)
                {
                    _deviceId = strg.Value;
                }
                else
                {
                    // The serial lookup shares the DeviceID try block, so an exception thrown
                    // while checking DeviceID skips this fallback.
                    strg = map.GetNode<GenApi.StringReg>(DeviceSerialNumberNode);
                    if (strg != null && strg.IsAvailable)
                    {
                        if (strg.IsReadable)
                        {
                            _deviceId = strg.Value;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Device Access Mode
            try
            {
                GenApi.Enumeration enumeration = map.GetNode<GenApi.Enumeration>(DeviceAccessModeNode);
                if (enumeration != null && enumeration.IsReadable)
                {
                    // Access status is stored the same way as the device type, as the text of the
                    // current enumeration entry.
                    _deviceAccessMode = enumeration.Value.String;
                }
            }
            catch (Exception)
            {
            }

            // Device Instance ID
            try
            {
                GenApi.StringReg strg = map.GetNode<GenApi.StringReg>(DeviceInstanceIdNode);
                if (strg != null && strg.IsReadable)
                {
                    _deviceInstanceID = strg.Value;
                }
            }
            catch (Exception)
            {
            }

            // Runs only when ID, vendor and model are all still empty, meaning none of their nodes
            // has yielded a value in this or any earlier fetch. The three Incompatible nodes are
            // then read in their place.
            if (_deviceId == String.Empty && _vendor == String.Empty && _deviceModel == String.Empty)
            {
                // All three substitute reads share one try block, so an exception on one skips the
                // reads after it.
                try
                {
                    GenApi.StringReg strg = map.GetNode<GenApi.StringReg>("IncompatibleDeviceID");
                    if (strg != null && strg.IsReadable)
                    {
                        _deviceId = strg.Value;
                    }

                    strg = map.GetNode<GenApi.StringReg>("IncompatibleDeviceVendorName");
                    if (strg != null && strg.IsReadable)
                    {
                        _vendor = strg.Value;
                    }

                    strg = map.GetNode<GenApi.StringReg>("IncompatibleDeviceModelName");
                    if (strg != null && strg.IsReadable)
                    {
                        _deviceModel = strg.Value;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
