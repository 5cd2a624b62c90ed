using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// One row of the camera-selection tree: the system, an interface (adapter) or a device, with
    /// what the tree shows of it and the camera or interface it stands for. A record created with
    /// a parent adds itself to the parent's Items. Devices are numbered in the order they are
    /// found, from 1 after ResetDeviceCount.
    /// </summary>
    internal class DeviceRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every record of every tree. Call ResetDeviceCount before building a new tree,
        /// or the numbering goes on from the last one.
        /// </summary>
        private static int _deviceCount;

        /// <summary>
        /// Rows start white until RowColor is set.
        /// </summary>
        private string _rowColor = "White";
        private bool _isUpdating;
        private bool _isSelected;
        private bool _isStreaming;
        private bool _badSubnet;
        private bool _wrongDriver;
        private int _firmwareUpdateProgress;

        public DeviceRecord(string model, string serial, string ipAddress, bool isAdapter, DeviceRecord parent)
        {
            Model = model;
            Serial = serial;
            IPAddress = ipAddress;
            IsAdapter = isAdapter;
            this.parent = parent;
            Items = new ObservableCollection<DeviceRecord>();
            ShowContextMenu = true;
            if (!isAdapter)
            {
                // Pre-increment makes the first device 1. Records made with isAdapter true take no
                // number and keep 0. Example: after a reset, an adapter, a camera and a camera get
                // 0, 1 and 2.
                DeviceIndexCount = ++_deviceCount;
            }
            if (parent != null)
            {
                // The record joins its parent's Items as it is built, so the parent must exist
                // first. Each new record with the same parent adds another row.
                parent.Items.Add(this);
            }
        }

        public static void ResetDeviceCount()
        {
            _deviceCount = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied first, so one removed between the test and the call is still
            // invoked rather than failing on null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public DeviceRecord parent { get; private set; }
        public ObservableCollection<DeviceRecord> Items { get; private set; }

        /// <summary>Every record below this one, depth first.</summary>
        public IEnumerable<DeviceRecord> GetAllChildren()
        {
            // Walked lazily, so changing any Items while enumerating the result throws.
            foreach (DeviceRecord child in Items)
            {
                yield return child;
                foreach (DeviceRecord grandChild in child.GetAllChildren())
                {
                    yield return grandChild;
                }
            }
        }

        public string Model { get; set; }
        public string Serial { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string MacAddress { get; set; }
        public string LinkSpeed { get; set; }
        public string FirmwareVersion { get; set; }
        public int DeviceIndexCount { get; private set; }

        public IManagedCamera CameraObject { get; set; }
        public IManagedInterface AdapterInterface { get; set; }
        public INodeMap TLNodeMap { get; set; }
        public DeviceElement DeviceElementObject { get; set; }

        public bool IsSystem { get; set; }
        public bool IsAdapter { get; set; }
        public bool IsGigE { get; set; }
        public bool IsUSB { get; set; }
        public bool IsGigEAdapter { get { return IsAdapter && IsGigE; } }
        public bool IsUSBAdapter { get { return IsAdapter && IsUSB; } }
        public bool IsGigECamera { get; set; }
        public bool IsUSBCamera { get; set; }
        public bool IsInitialized { get; set; }
        public bool IsIncompatible { get; set; }
        public bool IsUpdater { get; set; }
        public bool IsFilterDriverInstalled { get; set; }
        public bool ShowContextMenu { get; set; }

        /// <summary>The device is open elsewhere, without this application's control channel.</summary>
        public bool NoCCP { get; set; }

        public bool BadSubnet
        {
            get { return _badSubnet; }
            // IsBad is computed from this, so bindings to IsBad are told as well.
            set { _badSubnet = value; NotifyPropertyChanged("BadSubnet"); NotifyPropertyChanged("IsBad"); }
        }

        public bool WrongDriver
        {
            get { return _wrongDriver; }
            set { _wrongDriver = value; NotifyPropertyChanged("WrongDriver"); NotifyPropertyChanged("IsBad"); }
        }

        /// <summary>A device that cannot be used as it is: wrong subnet, wrong driver, incompatible or held elsewhere.</summary>
        public bool IsBad { get { return BadSubnet || WrongDriver || IsIncompatible || NoCCP; } }
        public bool IsGood { get { return !IsBad; } }

        public string RowColor
        {
            get { return _rowColor; }
            set { _rowColor = value; NotifyPropertyChanged("RowColor"); }
        }

        public bool IsUpdating
        {
            get { return _isUpdating; }
            set { _isUpdating = value; NotifyPropertyChanged("IsUpdating"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; NotifyPropertyChanged("IsSelected"); }
        }

        public bool IsStreaming
        {
            get { return _isStreaming; }
            set { _isStreaming = value; NotifyPropertyChanged("IsStreaming"); }
        }

        public int FirmwareUpdateProgress
        {
            get { return _firmwareUpdateProgress; }
            set { _firmwareUpdateProgress = value; NotifyPropertyChanged("FirmwareUpdateProgress"); }
        }
    }
}
