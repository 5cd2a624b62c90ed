using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using log4net;
using SpinnakerNET;
using SpinnakerNET.GenApi;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// The base of the feature controls: it holds the node map, the node the control is bound to,
    /// its label, tooltip, ID, limits, size and refresh timer, and what the derived controls
    /// share (device ID, logging of node callbacks and writes, device-removal events).
    /// </summary>
    public partial class BaseClass : UserControl, ICameraControl, INotifyPropertyChanged, IDisposable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(BaseClass));

        protected INodeMap _nodeMap;
        protected internal string _serialNumber = string.Empty;
        internal IMapper _mapper;
        protected System.Windows.Forms.Timer _timer;
        protected int _refreshTime;
        protected internal bool _featureAvailable;
        protected bool _isUpdating;
        protected bool _initializing;
        protected Type _nodeType;
        protected IBool _boolNode;
        protected string _propertyToControl = string.Empty;
        protected string _controlNameLabel = string.Empty;
        protected string _tooltip = string.Empty;
        protected bool _callbackRegistered;
        protected CameraControlCollection _dependencyControlList;
        protected List<string> _dependencyStringList;
        protected double _min = double.NaN;
        protected double _max = double.NaN;
        protected int _decimalPlaces = 2;
        private string _controlID = string.Empty;
        private bool _nameLabelBoldness;
        private Visibility _nameLabelVisibility = Visibility.Visible;
        private bool _isEditable = true;
        private InterfaceEventListener _interfaceEvents;
        private ManagedSystem _system;
        private List<IManagedInterface> _interfaces;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Properties

        public string ControlNameLabel
        {
            get { return _controlNameLabel; }
            set
            {
                _controlNameLabel = value;
                NotifyPropertyChanged("ControlNameLabel");
            }
        }

        public string ControlToolTip
        {
            get { return _tooltip; }
            set
            {
                _tooltip = value;
                NotifyPropertyChanged("ControlToolTip");
            }
        }

        public bool NameLabelBoldness
        {
            get { return _nameLabelBoldness; }
            set
            {
                _nameLabelBoldness = value;
                NotifyPropertyChanged("NameLabelBoldness");
            }
        }

        public Visibility NameLabelVisibility
        {
            get { return _nameLabelVisibility; }
            set
            {
                _nameLabelVisibility = value;
                NotifyPropertyChanged("NameLabelVisibility");
            }
        }

        public Visibility ControlVisibility
        {
            get { return Visibility; }
            set { Visibility = value; }
        }

        public string ControlID
        {
            get { return _controlID; }
            set { _controlID = value; }
        }

        public INodeMap NodeMap
        {
            get { return _nodeMap; }
        }

        public string PropertyToControl
        {
            get { return _propertyToControl; }
        }

        /// <summary>True while the bound node can be written through the control.</summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                NotifyPropertyChanged("IsEditable");
            }
        }

        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set { SetDecimalPlaces(value); }
        }

        /// <summary>The serial number as a log prefix ("[serial] "), empty when unknown.</summary>
        public string FormatedSerialNumber
        {
            get { return string.IsNullOrEmpty(_serialNumber) ? string.Empty : "[" + _serialNumber + "] "; }
        }

        public virtual int RefreshTime
        {
            get { return _refreshTime; }
            set { SetRefreshTime(value); }
        }

        public virtual Orientation ContentOrientation { get; set; }

        #endregion

        #region ICameraControl

        public virtual void SetMin(double min) { _min = min; }
        public virtual void SetMax(double max) { _max = max; }
        public virtual double GetMin() { return _min; }
        public virtual double GetMax() { return _max; }

        public virtual void SetNameLabelBoldness(bool status) { NameLabelBoldness = status; }
        public bool GetNameLabelBoldness() { return NameLabelBoldness; }

        public virtual void SetControlNameLabel(string nameLabel)
        {
            if (nameLabel != null)
            {
                ControlNameLabel = nameLabel;
            }
        }

        public virtual string GetControlNameLabel() { return ControlNameLabel; }

        public virtual void SetNameLabelVisibility(Visibility visibility) { NameLabelVisibility = visibility; }
        public virtual Visibility GetNameLabelVisibility() { return NameLabelVisibility; }

        public virtual void SetToolTip(string tooltip)
        {
            ControlToolTip = tooltip;
            ToolTip = string.IsNullOrEmpty(tooltip) ? null : tooltip;
        }

        public string GetToolTip() { return _tooltip; }

        public void SetVisibility(Visibility visibility) { Visibility = visibility; }
        public Visibility GetVisibility() { return Visibility; }

        public void SetMinimumControlSize(Size newSize)
        {
            MinWidth = newSize.Width;
            MinHeight = newSize.Height;
        }

        public Size GetMinimumControlSize() { return new Size(MinWidth, MinHeight); }

        public void SetMaximumControlSize(Size newSize)
        {
            MaxWidth = newSize.Width;
            MaxHeight = newSize.Height;
        }

        public Size GetMaximumControlSize() { return new Size(MaxWidth, MaxHeight); }

        public void SetControlSize(Size newSize)
        {
            Width = newSize.Width;
            Height = newSize.Height;
        }

        public Size GetControlSize() { return new Size(Width, Height); }

        public void SetControlWidth(double width) { Width = width; }
        public double GetControlWidth() { return Width; }
        public void SetControlHeight(double height) { Height = height; }
        public double GetControlHeight() { return Height; }

        public void SetControlID(string id) { ControlID = id; }
        public string GetControlID() { return ControlID; }

        public virtual void SetRefreshTime(int seconds) { _refreshTime = seconds; }
        public int GetRefreshTime() { return _refreshTime; }

        public void SetMargin(Thickness margin) { Margin = margin; }
        public Thickness GetMargin() { return Margin; }

        public virtual void Refresh() { }

        public virtual void Connect(INodeMap nodemap, string nodeName, string nameLabel = "")
        {
            _nodeMap = nodemap;
            _propertyToControl = nodeName;
            SetControlNameLabel(nameLabel);
        }

        /// <summary>Stops the refresh timer and forgets the node map and device.</summary>
        public virtual void Disconnect()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
            UnregisterInterfaceEvents();
            _nodeMap = null;
            _featureAvailable = false;
        }

        public bool GetFeatureAvailability() { return _featureAvailable; }

        public virtual string GetNodeToControl() { return _propertyToControl; }

        public virtual void SetDecimalPlaces(int decimalPlaces)
        {
            _decimalPlaces = decimalPlaces;
            NotifyPropertyChanged("DecimalPlaces");
        }

        public int GetDecimalPlaces() { return _decimalPlaces; }

        #endregion

        #region Support

        internal void SetMapper(IMapper mapper) { _mapper = mapper; }
        internal IMapper GetMapper() { return _mapper; }

        /// <summary>The controls that depend on this control's feature, refreshed after each write.</summary>
        internal virtual CameraControlCollection GetDependencyControls()
        {
            return _dependencyControlList;
        }

        /// <summary>The serial number of the device a node map belongs to, empty when it has none.</summary>
        public static string RetrieveDeviceID(INodeMap nodemap)
        {
            try
            {
                IString serial = nodemap.GetNode<IString>("DeviceSerialNumber") ?? nodemap.GetNode<IString>("DeviceID");
                if (serial != null && serial.IsReadable)
                {
                    return serial.Value;
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        protected internal static void LogNodeCallback(ILog log, string nodeName, string message)
        {
            log.Debug(message);
        }

        protected void LogNodeUpdateAction(ILog log, INode node, string value)
        {
            log.Debug(string.Format("{0}Setting \"{1}\" to \"{2}\"", FormatedSerialNumber, node.Name, value));
        }

        /// <summary>
        /// Listens on every interface of the system for the removal of a device, so the control
        /// lets go of its own device (OnDeviceRemoval). Registers once until Disconnect.
        /// </summary>
        protected void RegisterInterfaceEvents()
        {
            if (_interfaceEvents != null)
            {
                return;
            }
            try
            {
                _interfaceEvents = new InterfaceEventListener();
                _interfaceEvents.DeviceRemovalHandler += OnDeviceRemoval;
                _system = new ManagedSystem();
                _interfaces = _system.GetInterfaces();
                foreach (IManagedInterface managedInterface in _interfaces)
                {
                    managedInterface.RegisterEvent(_interfaceEvents);
                }
            }
            catch (Exception ex)
            {
                log.Warn(FormatedSerialNumber + "Unable to register interface events", ex);
            }
        }

        private void UnregisterInterfaceEvents()
        {
            if (_interfaceEvents == null)
            {
                return;
            }
            try
            {
                if (_interfaces != null)
                {
                    foreach (IManagedInterface managedInterface in _interfaces)
                    {
                        managedInterface.UnregisterEvent(_interfaceEvents);
                    }
                }
                _interfaceEvents.DeviceRemovalHandler -= OnDeviceRemoval;
            }
            catch (Exception ex)
            {
                log.Warn(FormatedSerialNumber + "Unable to unregister interface events", ex);
            }
            _interfaceEvents = null;
            _interfaces = null;
            if (_system != null)
            {
                _system.Dispose();
                _system = null;
            }
        }

        /// <summary>Called when a device goes; the control disconnects when it is its own device.</summary>
        protected virtual void OnDeviceRemoval(ulong serialNumber)
        {
            if (serialNumber.ToString() == _serialNumber)
            {
                Dispatcher.BeginInvoke(new Action(Disconnect));
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        #endregion
    }
}
