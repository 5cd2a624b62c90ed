using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using SpinnakerNET.GenApi;
using SpinSwitchLibrary;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>A USB device as the operating system lists it, with the driver it runs on.</summary>
    internal class DeviceElement
    {
        public class DeviceInfo
        {
            public string Name = string.Empty;
            public string InstanceId = string.Empty;
        }

        public class DriverInfo
        {
            public string Name = string.Empty;
            public string Provider = string.Empty;
            public string Version = string.Empty;
            public DateTime Date;
        }

        public DeviceInfo device = new DeviceInfo();
        public DriverInfo driver = new DriverInfo();
    }

    /// <summary>A form laid out as label and value rows, for the small device dialogs below.</summary>
    internal class InfoTableControl : UserControl
    {
        protected readonly TableLayoutPanel Table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };

        protected InfoTableControl()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(Table);
        }

        protected void AddRow(string name, Control value)
        {
            Table.Controls.Add(new Label { Text = name, AutoSize = true, Anchor = AnchorStyles.Left });
            Table.Controls.Add(value);
        }

        protected Label AddRow(string name, string value)
        {
            Label label = new Label { Text = value ?? string.Empty, AutoSize = true, Anchor = AnchorStyles.Left };
            AddRow(name, label);
            return label;
        }
    }

    /// <summary>
    /// Shows the driver of a USB3 Vision device and lists devices that run on another maker's
    /// driver. The driver inventory and the driver switch go through Windows' device manager;
    /// there is none here, so no device is listed and the driver is shown as unknown.
    /// </summary>
    internal class DeviceDriverControl : InfoTableControl
    {
        private readonly InterfaceType _interfaceType;
        private DeviceElement _element = new DeviceElement();
        private Label _deviceLabel, _driverLabel, _providerLabel, _versionLabel;

        public DeviceDriverControl(InterfaceType interfaceType)
        {
            _interfaceType = interfaceType;
        }

        public bool UIReady { get; private set; }

        public System.Windows.Window ParentWindow { get; set; }

        public void PopulateControls()
        {
            _deviceLabel = AddRow("Device:", string.Empty);
            _driverLabel = AddRow("Driver:", string.Empty);
            _providerLabel = AddRow("Provider:", string.Empty);
            _versionLabel = AddRow("Version:", string.Empty);
            UIReady = true;
            ShowElement();
        }

        /// <summary>The devices of this interface type that run on another maker's driver, by instance ID.</summary>
        public Dictionary<string, DeviceElement> FindU3VCamerasWith3rdPartyDriver()
        {
            return new Dictionary<string, DeviceElement>();
        }

        /// <summary>The instance ID of the adapter a device hangs on; empty when it is not known.</summary>
        public string FindParentAdapterID(string deviceInstanceId)
        {
            return string.Empty;
        }

        public void SetDeviceElement(DeviceElement element)
        {
            _element = element;
            ShowElement();
        }

        public void SetDeviceElement(string deviceInstanceId)
        {
            DeviceElement element = new DeviceElement();
            element.device.InstanceId = deviceInstanceId;
            element.device.Name = deviceInstanceId;
            element.driver.Name = "Unknown";
            SetDeviceElement(element);
        }

        public DeviceElement GetDeviceElement()
        {
            return _element;
        }

        private void ShowElement()
        {
            if (!UIReady)
            {
                return;
            }
            _deviceLabel.Text = _element.device.Name;
            _driverLabel.Text = _element.driver.Name;
            _providerLabel.Text = _element.driver.Provider;
            _versionLabel.Text = _element.driver.Version;
        }
    }

    /// <summary>
    /// The state of the GigE Vision filter driver, a Windows network driver that hands camera
    /// packets straight to the SDK. It is not installed here.
    /// </summary>
    internal class FilterDriverControl : InfoTableControl
    {
        public FilterDriverControl()
        {
            AddRow("Filter driver:", IsFilterDriverEnabled() ? "Enabled" : "Not installed");
        }

        public static bool IsFilterDriverEnabled()
        {
            return false;
        }
    }

    /// <summary>Shows a network adapter's name, addresses, speed and MTU.</summary>
    internal class NetworkInterfaceControl : InfoTableControl
    {
        public void SetAdapter(NetworkInterface adapter)
        {
            Table.Controls.Clear();
            if (adapter == null)
            {
                AddRow("Adapter:", "Not found");
                return;
            }
            IPInterfaceProperties properties = adapter.GetIPProperties();
            AddRow("Adapter:", adapter.Name);
            AddRow("Description:", adapter.Description);
            AddRow("MAC Address:", string.Join(":", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))));
            foreach (UnicastIPAddressInformation address in properties.UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
            {
                AddRow("IP Address:", address.Address.ToString());
                AddRow("Subnet Mask:", address.IPv4Mask == null ? string.Empty : address.IPv4Mask.ToString());
            }
            AddRow("Speed:", (adapter.Speed / 1000000) + " Mbit/s");
            try
            {
                AddRow("MTU:", properties.GetIPv4Properties().Mtu.ToString());
            }
            catch (NetworkInformationException)
            {
            }
        }
    }

    /// <summary>
    /// Shows a GigE device's IP address, subnet mask and gateway and forces new ones onto it
    /// through the transport layer's GevDeviceForce* features.
    /// </summary>
    internal class MELREMEXDeviceControl : InfoTableControl
    {
        private readonly TextBox _ip = new TextBox { Width = 120 };
        private readonly TextBox _subnet = new TextBox { Width = 120 };
        private readonly TextBox _gateway = new TextBox { Width = 120 };
        private INodeMap _nodeMap;

        public MELREMEXDeviceControl()
        {
            AddRow("IP Address:", _ip);
            AddRow("Subnet Mask:", _subnet);
            AddRow("Default Gateway:", _gateway);
            Button apply = new Button { Text = "Force IP", AutoSize = true };
            apply.Click += (s, e) => ForceIP();
            AddRow(string.Empty, apply);
        }

        public void Connect(IManagedCamera camera, bool readOnly)
        {
            _nodeMap = camera.GetTLDeviceNodeMap();
            _ip.Text = Address("GevDeviceIPAddress");
            _subnet.Text = Address("GevDeviceSubnetMask");
            _gateway.Text = Address("GevDeviceGateway");
            _ip.ReadOnly = _subnet.ReadOnly = _gateway.ReadOnly = readOnly;
        }

        public void Disconnect()
        {
            _nodeMap = null;
        }

        private string Address(string nodeName)
        {
            IInteger node = _nodeMap.GetNode<IInteger>(nodeName);
            return node != null && node.IsReadable ? UtilityClass.LongToIP(node.Value) : string.Empty;
        }

        private void ForceIP()
        {
            if (_nodeMap == null)
            {
                return;
            }
            try
            {
                _nodeMap.GetNode<IInteger>("GevDeviceForceIPAddress").Value = UtilityClass.IP2Long(_ip.Text);
                _nodeMap.GetNode<IInteger>("GevDeviceForceSubnetMask").Value = UtilityClass.IP2Long(_subnet.Text);
                _nodeMap.GetNode<IInteger>("GevDeviceForceGateway").Value = UtilityClass.IP2Long(_gateway.Text);
                _nodeMap.GetNode<ICommand>("GevDeviceForceIP").Execute();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Force IP", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
