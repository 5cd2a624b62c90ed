using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Shows what the transport layer tells of a device (or of an interface): model, vendor,
    /// serial, firmware, addresses. ToString gives the same as text, for the clipboard.
    /// </summary>
    internal class DevicePropertyWindow : Window
    {
        private readonly string _text;

        public DevicePropertyWindow(INodeMap nodeMap, bool isDevice)
        {
            DeviceInformation info = new DeviceInformation(nodeMap, isDevice);
            StringBuilder text = new StringBuilder();
            // Only a device gets its own rows. The interface rows follow for both kinds, so an
            // interface window begins at "Interface".
            if (isDevice)
            {
                Append(text, "Model", info.DeviceModelName);
                Append(text, "Vendor", info.DeviceVendorName);
                Append(text, "Serial Number", info.DeviceID);
                Append(text, "Firmware Version", info.DeviceFirmwareVersion);
                Append(text, "Type", info.DeviceTLType);
                Append(text, "Access", info.DeviceAccessMode);
                Append(text, "IP Address", info.GevDeviceIPAddress);
                Append(text, "Subnet Mask", info.GevDeviceSubnetMask);
                Append(text, "MAC Address", info.GecDeviceMacAddress);
            }
            Append(text, "Interface", info.InterfaceDisplayName);
            Append(text, "Interface Type", info.InterfaceType);
            Append(text, "Interface IP Address", info.GevInterfaceIPAddress);
            Append(text, "Interface Subnet Mask", info.GevInterfaceSubnetMask);
            Append(text, "Interface Gateway", info.GevInterfaceGateway);
            Append(text, "Interface MAC Address", info.GevInterfaceMacAddress);
            // Built once here. Both the box and ToString show this text, and later changes on the
            // device or interface never reach it.
            _text = text.ToString();

            Title = isDevice ? "Device Properties" : "Interface Properties";
            SizeToContent = SizeToContent.WidthAndHeight;
            // The box is read-only so the text can still be selected and copied.
            Content = new TextBox { Text = _text, IsReadOnly = true, Margin = new Thickness(8), FontFamily = new System.Windows.Media.FontFamily("Consolas") };
        }

        private static void Append(StringBuilder text, string name, string value)
        {
            // A null or empty value adds no row at all, not even its name.
            if (!string.IsNullOrEmpty(value))
            {
                text.AppendLine(name + ": " + value);
            }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
