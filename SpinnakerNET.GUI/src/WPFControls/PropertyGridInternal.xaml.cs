/*
 * Shows the GenApi node maps of one camera, or of node maps passed in directly, as a filterable
 * tree that can be switched between a GUI-XML hierarchy, a selector-based view and a flat
 * alphabetical list. One of the Connect overloads must run first: it builds the hierarchy model,
 * binds it to the tree, and creates a WinForms timer whose ticks start a background worker that
 * polls every held node map. SetSortMethod builds the other two models on first use from the
 * hierarchy model. Search options and keywords are pushed into every model that exists, and the
 * tree is rebound afterwards. Visibility is driven by three mutually exclusive checkable menu
 * items. Disconnect stops polling, disconnects the node controls and drops the models and maps.
 */
using SpinnakerNET.GenApi;
using SpinnakerNET.GUI.WinFormControls;
using SpinnakerNET.GUI.WPFControls.Components;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using SpinnakerNET.GUI.Properties;
namespace SpinnakerNET.GUI.WPFControls
{
    partial class PropertyGridInternal : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region Singelton

        /// <summary>
        /// Shared static logger for every instance. Most messages are prefixed with
        /// FormattedSerialNumber, so output from several grids names its device.
        /// </summary>
        static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(typeof(PropertyGridControl));

        #endregion

        /// <summary>
        /// Raised after a PollingEnabled write, after a real sort-method switch, and after each
        /// visibility menu click. Each raise is null-checked, so the event needs no subscriber.
        /// </summary>
        public event Action OnSettingsChanged;

        #region Data Binding
        /// <summary>
        /// DataContext is set to this control, so bindings against its properties refresh through
        /// this event.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// For serial "12345" this yields "[SN:12345] ". The trailing space lets it be prepended
        /// straight onto log text. An empty serial yields "", so the message starts with no prefix.
        /// </summary>
        internal string FormattedSerialNumber
        {
            get
            {
                if (!String.IsNullOrEmpty(_serialNumber)) { return String.Format("[SN:{0}] ", _serialNumber); }
                else { return ""; }
            }
        }

        /// <summary>
        /// The setter goes through SetSortMethod, which returns right after its debug log when the
        /// value is unchanged.
        /// </summary>
        public SortMethods CurrentSortMethod
        {
            get
            {
                return _sortMethod;
            }
            set
            {
                SetSortMethod(value);
            }
        }

        public bool PollingEnabled
        {
            get
            {
                return _pollingEnabled;
            }
            set
            {
                // The flag is stored even before Connect. Every Connect overload then overwrites
                // it with DeterminePollingStatus.
                _pollingEnabled = value;
                // The timer exists only after Connect, so before that the flag is only remembered.
                if (_timer != null) { SetPollingStatus(_pollingEnabled); }

                // Notification and OnSettingsChanged fire on every write, even when the value is
                // unchanged.
                NotifyPropertyChanged("PollingEnabled");

                if (OnSettingsChanged != null)
                { OnSettingsChanged(); }
            }
        }

        public string KeyWords
        {
            set
            {
                // _keywords must be stored before filtering, because SetSortMethod reapplies this
                // stored text after switching models.
                _keywords = value;
                // ApplyFilterKeyWords dereferences the keyword dictionary and the hierarchy model,
                // so this write assumes Connect has already run.
                ApplyFilterKeyWords(_keywords);
            }
        }

        public bool SearchDescriptionArea
        {
            get { return _searchDescription; }
            set
            {
                _searchDescription = value;
                // Only models that already exist are updated. SetSortMethod copies the option into
                // a model it creates later. The setter does not rerun the filter itself.
                if (_xmlHierachyModel != null)
                    _xmlHierachyModel.SearchDescriptionArea = _searchDescription;
                if (_alphabeticalModel != null)
                    _alphabeticalModel.SearchDescriptionArea = _searchDescription;
                if (_selectorBasedModel != null)
                    _selectorBasedModel.SearchDescriptionArea = _searchDescription;
            }
        }

        public bool SearchWholeWords
        {
            get { return _searchWholeWords; }
            set
            {
                _searchWholeWords = value;
                // Same fan-out as SearchDescriptionArea: existing models get the value now, and
                // later models get it from SetSortMethod.
                if (_xmlHierachyModel != null)
                    _xmlHierachyModel.SearchWholeWords = _searchWholeWords;
                if (_alphabeticalModel != null)
                    _alphabeticalModel.SearchWholeWords = _searchWholeWords;
                if (_selectorBasedModel != null)
                    _selectorBasedModel.SearchWholeWords = _searchWholeWords;
            }
        }

        public bool MatchCase
        {
            get { return _matchCase; }
            set
            {
                _matchCase = value;
                // Also given to the description text control, which receives the search text in
                // ApplyFilterKeyWords.
                toolTipTextControl.IsMatchCase = _matchCase;
                if (_xmlHierachyModel != null)
                    _xmlHierachyModel.MatchCase = _matchCase;
                if (_alphabeticalModel != null)
                    _alphabeticalModel.MatchCase = _matchCase;
                if (_selectorBasedModel != null)
                    _selectorBasedModel.MatchCase = _matchCase;
            }
        }

        #endregion

        /// <summary>
        /// Built by every Connect overload. The selector model is constructed from it, and the
        /// alphabetical model reuses its feature objects.
        /// </summary>
        private FeatureModel _xmlHierachyModel;
        /// <summary>
        /// Flat list of non-category features. Created on the first switch to Alphabetical.
        /// </summary>
        private FeatureModel _alphabeticalModel;
        /// <summary>
        /// Created on the first switch to SelectorBased or Alphabetical, whichever comes first.
        /// </summary>
        private FeatureModel _selectorBasedModel;
        /// <summary>
        /// Whichever model is bound to _tree.Model. Search options are copied into it after each
        /// sort switch.
        /// </summary>
        private FeatureModel _currentModel;

        /// <summary>
        /// Dictionary for finding keywords outside the wordings.
        /// </summary>
        private KeywordDictionary _keywordDictionary;
        /// <summary>
        /// Started in the constructor. _keywordDictionaryReady turns true only after LoadKeywords
        /// succeeds on the worker thread.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _keywordDictionaryBackgroundWorker;

        /// <summary>
        /// Set only by Connect(INodeMap). Polling, refresh and selector-model creation all check it
        /// alongside _maps.
        /// </summary>
        private INodeMap _map;
        /// <summary>
        /// Set by the other two Connect overloads. SetSortMethod falls back to _map when this is
        /// null.
        /// </summary>
        private List<INodeMap> _maps;
        private Window _nodeInformationWindow;
        /// <summary>
        /// Updated at the end of every selection change. It lets the next change hide the previous
        /// row's slider, lets Enter/Space toggle expansion, and is re-found in the tree after a
        /// filter is cleared.
        /// </summary>
        private TreeNode _lastSelectedNode;
        private string _keywords;
        /// <summary>
        /// WinForms timer, so Tick runs on the UI thread. Its only job is to start the polling
        /// worker.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        private NodeInformationControl _nodeInformationControl;
        /// <summary>
        /// Assigned only by Connect(IManagedCamera). It is then passed to CreateSelectorModel.
        /// </summary>
        private List<string> _categoryNames;
        /// <summary>
        /// IsBusy on this worker keeps at most one poll in flight.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _pollingWorkerThread;

        /// <summary>
        /// Flag whether the keyword dictionary has been loaded.
        /// </summary>
        private bool _keywordDictionaryReady = false;

        /// <summary>
        /// Search option. Search within description as well.
        /// </summary>
        private bool _searchDescription = false;

        /// <summary>
        /// Search option. Search for whole words.
        /// </summary>
        private bool _searchWholeWords = false;

        /// <summary>
        /// Search option. Specify whether search is case sensitive or not.
        /// </summary>
        private bool _matchCase = false;

        /// <summary>
        /// Window open/close flag for the node information window
        /// </summary>
        private bool _wndClosed = false;

        /// <summary>
        /// Current sort method
        /// </summary>
        private SortMethods _sortMethod = SortMethods.XML;

        /// <summary>
        /// Default polling frequency
        /// </summary>
        private int _pollingFrequency = K_Polling_Frequency;
        /// <summary>
        /// Fallback polling interval in milliseconds. It is used whenever no usable
        /// PollingFrequency attribute is found.
        /// </summary>
        private const int K_Polling_Frequency = 2000;

        /// <summary>
        /// Polling on/off flag
        /// </summary>
        private bool _pollingEnabled = false;

        /// <summary>
        /// Serial number of the device being displayed. This PropertyGrid displays only one device.
        /// </summary>
        private string _serialNumber = "";

        /// <summary>
        ///  Constructor provides all pieces for the data model
        /// </summary>
        public PropertyGridInternal()
        {
            // Must run first, so that the XAML-named elements used by the handlers and properties
            // exist.
            InitializeComponent();

            _keywordDictionaryBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            _keywordDictionaryBackgroundWorker.DoWork += _keywordDictionaryBackgroundWorker_DoWork;
            // Keyword loading starts at construction and runs in parallel with Connect. Filtering
            // checks _keywordDictionaryReady before using alternative keywords.
            _keywordDictionaryBackgroundWorker.RunWorkerAsync();

            _pollingWorkerThread = new System.ComponentModel.BackgroundWorker();
            // Only wired here. Timer_Tick starts it once Connect has created the timer.
            _pollingWorkerThread.DoWork += _pollingWorkerThread_DoWork;

            // Makes this control the binding source for its own XAML.
            this.DataContext = this;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Any exception from LoadKeywords is swallowed and leaves
        /// the flag false. Search then works with the typed keywords only, and alternative keywords
        /// are never assigned.
        /// </summary>
        private void _keywordDictionaryBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            _keywordDictionaryReady = false;
            _keywordDictionary = new KeywordDictionary();
            try
            {
                _keywordDictionary.LoadKeywords();
                _keywordDictionaryReady = true;
            }
            catch {
                _keywordDictionaryReady = false;
            }
        }

        /// <summary>
        /// Method to initialize and connect the control with underlying classes
        /// </summary>
        internal bool Connect(IManagedCamera cam)
        {
            // Device, transport-layer device and stream maps. Null maps are skipped below, so at
            // least one of the three must be present.
            INodeMap deviceMap = cam.GetNodeMap();
            INodeMap tlDeviceMap = cam.GetTLDeviceNodeMap();
            INodeMap tlStreamMap = cam.GetTLStreamNodeMap();

            // The serial number comes from the device map and drives FormattedSerialNumber and the
            // model's _serialNumber.
            _serialNumber = BaseClass.RetrieveDeviceID(deviceMap);

            log.Debug(String.Format("{0}Populating PropertyGrid", FormattedSerialNumber));

            // Disconnect sets _maps to null, so a fresh list is created after it. If Connect runs
            // again without Disconnect, the new maps are appended to the existing list.
            if (_maps == null) { _maps = new List<INodeMap>(); }
            if (deviceMap != null) { _maps.Add(deviceMap); }
            if (tlDeviceMap != null) { _maps.Add(tlDeviceMap); }
            if (tlStreamMap != null) { _maps.Add(tlStreamMap); }

            // Throwing here stops Connect before any model or timer is created.
            if (_maps.Count == 0)
            {
                log.Error("Failed to populating PropertyGrid. Camera nodemaps are null");
                throw new NullReferenceException("Camera returned null nodemap handles.");
            }

            // The first category is named after the device model. It falls back to "Device
            // features" when the name is empty or DeviceInformation throws.
            String deviceCategoryName = "Device features";
            try
            {
                DeviceInformation deviceInformation = new DeviceInformation(deviceMap);
                deviceCategoryName = !String.IsNullOrEmpty(deviceInformation.DeviceModelName) ? deviceInformation.DeviceModelName : "Device features";
            }
            catch (Exception) { deviceCategoryName = "Device features"; }

            // Names are listed in the order the maps are added: device, transport layer, stream.
            // They are kept for the selector model, which is built later.
            List<String> categoryNames = new List<string>{ deviceCategoryName, "Transport Layer", "Stream Parameters" };
            _categoryNames = categoryNames;

            _xmlHierachyModel = new FeatureModel();
            _xmlHierachyModel._serialNumber = _serialNumber;

            // GUI XML precedence: a non-empty string Tag comes first, then the camera's own GUI
            // XML. If neither exists, GUIXML stays unset and CreateModel works from the node maps
            // alone.
            if (Tag != null)
            {
                // User specified GuiXml. Use that.
                string guiXml = this.Tag as string;
                if (!string.IsNullOrEmpty(guiXml))
                {
                    _xmlHierachyModel.GUIXML = guiXml;
                }
                else
                {
                    string xml = cam.GetGuiXml();
                    if (xml != null && xml.Length > 0)
                    {
                        _xmlHierachyModel.GUIXML = xml;
                    }
                }
            }
            else
            {
                string xml = cam.GetGuiXml();
                if (xml != null && xml.Length > 0)
                {
                    _xmlHierachyModel.GUIXML = xml;
                }
            }

            // The model is built at Guru, the widest level. SetVisibility narrows what is shown
            // later without rebuilding it.
            _xmlHierachyModel.CreateModel(_maps, SpinnakerNET.GenApi.Visibility.Guru, categoryNames);
            _tree.Model = _xmlHierachyModel;
            _currentModel = _xmlHierachyModel;

            // Read from the camera's GUI XML, or the host-side fallback, before the timer is
            // created, so the first Interval is already correct.
            _pollingFrequency = DeterminePollingFrequency(cam);

            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = _pollingFrequency;
            _timer.Tick += Timer_Tick;
            _tree.SelectedIndex = 0;

            // Goes through the property rather than the field, so the timer is enabled or disabled
            // and subscribers are notified.
            PollingEnabled = DeterminePollingStatus(cam);

            log.Debug(String.Format("{0}PropertyGrid populated.", FormattedSerialNumber));

            return true;
        }

        /// <summary>
        ///  Method to initialize and connect the control withunderlying objects
        /// </summary>
        internal bool Connect(INodeMap map)
        {
            // The single-map overload refuses null up front, because every later step dereferences
            // the map.
            if (map == null)
            {
                log.Error("Failed to populating PropertyGrid. Nodemap is null");
                throw new NullReferenceException("Nodemap is null");
            }
            _serialNumber = BaseClass.RetrieveDeviceID(map);

            log.Debug(String.Format("{0}Populating PropertyGrid.", FormattedSerialNumber));

            // Only _map is set here, so polling and refresh use the single map and _maps keeps
            // whatever it held before.
            _map = map;

            _xmlHierachyModel = new FeatureModel();
            _xmlHierachyModel._serialNumber = _serialNumber;

            // Only a non-empty string Tag supplies GUI XML here, since there is no camera to ask.
            if (Tag != null)
            {
                string guiXml = this.Tag as string;
                if (!string.IsNullOrEmpty(guiXml))
                {
                    _xmlHierachyModel.GUIXML = guiXml;
                }
            }

            _xmlHierachyModel.CreateModel(map, SpinnakerNET.GenApi.Visibility.Guru);
            _tree.Model = _xmlHierachyModel; 
            _currentModel = _xmlHierachyModel;

            // Passing null makes both Determine methods read Input.XML from the working directory,
            // or the embedded default when that fails.
            _pollingFrequency = DeterminePollingFrequency(null);

            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = _pollingFrequency;
            _timer.Tick += Timer_Tick;
            _tree.SelectedIndex = 0;

            PollingEnabled = DeterminePollingStatus(null);

            log.Debug(String.Format("{0}PropertyGrid populated.", FormattedSerialNumber));

            return true;
        }

        /// <summary>
        ///  Method to initialize and connect the control withunderlying objects
        /// </summary>
        internal bool Connect(List<INodeMap> maps)
        {
            if (maps == null)
            {
                log.Error("Failed to populating PropertyGrid. Nodemaps are null");
                throw new NullReferenceException("Nodemaps are null");
            }

            // Takes the first map that yields a non-empty device ID. If none does, _serialNumber
            // keeps the last map's result.
            foreach (INodeMap map in maps)
            {
                _serialNumber = BaseClass.RetrieveDeviceID(map);

                if (!String.IsNullOrEmpty(_serialNumber)) { break; }
            }

            log.Debug(String.Format("{0}Populating PropertyGrid.", FormattedSerialNumber));

            // The caller's list is stored by reference, not copied, so Disconnect's Clear also
            // empties the caller's list.
            _maps = maps;

            _xmlHierachyModel = new FeatureModel();
            _xmlHierachyModel._serialNumber = _serialNumber;

            if (Tag != null)
            {
                string guiXml = this.Tag as string;
                if (!string.IsNullOrEmpty(guiXml))
                {
                    _xmlHierachyModel.GUIXML = guiXml;
                }
            }

            // No category names are given, and _categoryNames is not updated by this overload.
            _xmlHierachyModel.CreateModel(maps, SpinnakerNET.GenApi.Visibility.Guru, null);
            _tree.Model = _xmlHierachyModel;
            _currentModel = _xmlHierachyModel;

            _pollingFrequency = DeterminePollingFrequency(null);

            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = _pollingFrequency;
            _timer.Tick += Timer_Tick;
            _tree.SelectedIndex = 0;

            PollingEnabled = DeterminePollingStatus(null);
            
            log.Debug(String.Format("{0}PropertyGrid populated.", FormattedSerialNumber));

            return true;
        }

        /// <summary>
        ///  Method to disconnect the control from underlying objects
        /// </summary>
        internal void Disconnect()
        {
            // Turn off polling.
            if (_timer != null)
            {
                // Stopped before the node controls are disconnected, so no new poll starts during
                // teardown.
                _timer.Stop();
                _timer.Dispose();
            }

            // Stop any other continuous operations associated with the nodes inside the tree.
            if (_xmlHierachyModel != null)
            {
                // Each control of the hierarchy model is disconnected. The alphabetical model
                // holds the same feature objects, so it needs no separate pass.
                foreach (ICameraControl control in _xmlHierachyModel.AllControls)
                {
                    control.Disconnect();
                }
            }

            if (_selectorBasedModel != null)
            {
                foreach (ICameraControl control in _selectorBasedModel.AllControls)
                {
                    control.Disconnect();
                }
            }

            // Close the node information window.
            if (_nodeInformationWindow != null && _nodeInformationWindow.IsVisible)
            {
                // Only a visible window is closed. A window the user already closed is left alone.
                _nodeInformationWindow.Close();
            }

            // Clear nodemaps
            if (_maps != null)
            {
                try
                {
                    // Clear runs in its own try, so a failure is logged and the models and maps
                    // are still nulled below.
                    _maps.Clear();
                }
                catch (Exception ex)
                {
                    log.Debug(String.Format("Problem clearing property grid nodemap list on device disconnect. "), ex);
                }
            }

            // The models are dropped, so the next Connect builds fresh ones and SetSortMethod
            // recreates the derived models.
            _xmlHierachyModel = null;
            _selectorBasedModel = null;
            _alphabeticalModel = null;
            _map = null;
            _maps = null;
        }

        /// <summary>
        ///  Sets polling. Enable true, disable false.
        /// </summary>
        internal void SetPollingStatus(bool status)
        {
            // The current _pollingFrequency is reapplied before enabling, so a value set while the
            // timer was off takes effect.
            if (_timer != null)
            {
                _timer.Interval = _pollingFrequency;
                _timer.Enabled = status;
            }
        }

        /// <summary>
        ///  Returns polling status. Enabled true, disabled false.
        /// </summary>
        internal bool GetPollingStatus()
        {
            // Valid only after Connect has created the timer.
            return _timer.Enabled;
        }

        /// <summary>
        ///  Returns polling frequency.
        /// </summary>
        internal int GetPollingFrequency()
        {
            return _pollingFrequency;
        }

        /// <summary>
        ///  Sets polling frequency.
        /// </summary>
        internal void SetPollingFrequency(int frequencyInMS)
        {
            // A value set before Connect is overwritten there by DeterminePollingFrequency. The
            // same value is also passed to Poll as the elapsed time.
            _pollingFrequency = frequencyInMS;
            if (_timer != null) { _timer.Interval = _pollingFrequency; }
        }

        /// <summary>
        /// Determines if polling should be enabled or not based on host side xml.
        /// </summary>
        private bool DeterminePollingStatus(IManagedCamera cam)
        {
            // Sources in order: the camera's GUI XML if non-empty, then Input.XML in the working
            // directory, then the embedded DefaultInput resource if Input.XML is missing or fails
            // to load.
            string xml = string.Empty;
            XElement root = null;
            bool pollingStatus = false;

            if (cam == null || string.IsNullOrEmpty(cam.GetGuiXml()))
            {
                if (File.Exists("Input.XML"))
                {
                    bool fileExist = true;

                    try
                    {
                        root = XElement.Load("Input.XML");
                    } catch (Exception)
                    {
                        log.Debug("Host-side GUI XML not found.");
                        fileExist = false;
                    }

                    if (!fileExist)
                    {
                        // Input.XML exists but could not be loaded, so the embedded default is
                        // used instead.
                        root = XElement.Parse(SpinnakerNET.GUI.Properties.Resources.DefaultInput);
                    }
                }
                else
                {
                    root = XElement.Parse(SpinnakerNET.GUI.Properties.Resources.DefaultInput);
                }
            }
            else
            {
                // GetGuiXml is called a second time here. An empty result at this point leaves
                // polling off.
                xml = cam.GetGuiXml();
                if (xml != null && xml.Length > 0)
                {
                    root = XElement.Parse(xml);
                }
                else
                {
                    return pollingStatus;
                }
            }

            if (root == null) { return pollingStatus; }

            // Casting a missing attribute to string gives null. TryParse then fails and polling
            // stays off. "True" or "true" both enable it, because Boolean.TryParse ignores case.
            string pollingEnabled = (string)root.Attribute("PollingEnable");
            Boolean.TryParse(pollingEnabled, out pollingStatus);

            return pollingStatus;
        }

        /// <summary>
        /// Determines polling frequency based on host side xml.
        /// </summary>
        private int DeterminePollingFrequency(IManagedCamera cam)
        {
            // Follows the same source order as DeterminePollingStatus, but reads the
            // PollingFrequency attribute instead.
            string xml = string.Empty;
            XElement root = null;
            // Initialized to the default, but TryParse sets it to 0 on failure. That is why the
            // failure paths return the constant instead of this variable.
            int frequency = K_Polling_Frequency;

            if (cam == null || string.IsNullOrEmpty(cam.GetGuiXml()))
            {
                if (File.Exists("Input.XML"))
                {
                    bool fileExist = true;

                    try
                    {
                        root = XElement.Load("Input.XML");
                    }
                    catch (Exception)
                    {
                        log.Debug("Host-side GUI XML not found.");
                        fileExist = false;
                    }

                    if (!fileExist)
                    {
                        root = XElement.Parse(SpinnakerNET.GUI.Properties.Resources.DefaultInput);
                    }
                }
                else
                {
                    root = XElement.Parse(SpinnakerNET.GUI.Properties.Resources.DefaultInput);
                }
            }

            else
            {
                xml = cam.GetGuiXml();
                if (xml != null && xml.Length > 0)
                {
                    root = XElement.Parse(xml);
                }
                else
                {
                    return K_Polling_Frequency;
                }
            }

            if (root == null) { return K_Polling_Frequency; }

            // PollingFrequency="500" returns 500, while a missing or non-numeric attribute returns
            // 2000. No range check is made, so a parsed value goes straight into the timer's
            // Interval in Connect.
            string pollingFrequency = (string)root.Attribute("PollingFrequency");
            if (Int32.TryParse(pollingFrequency, out frequency))
            {
                return frequency;
            }

            return K_Polling_Frequency;
        }

        /// <summary>
        /// Runs off the UI thread. It polls each held map with the timer interval as the elapsed
        /// time in milliseconds. Exceptions are logged and swallowed, so a failed poll does not
        /// stop later ticks.
        /// </summary>
        private void _pollingWorkerThread_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                if (_map != null)
                {
                    _map.Poll(_pollingFrequency);
                }

                if (_maps != null)
                {
                    foreach (INodeMap map in _maps)
                    {
                        // Null entries are skipped, because a list given to
                        // Connect(List<INodeMap>) is stored unchecked.
                        if (map != null) { map.Poll(_pollingFrequency); }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_pollingWorkerThread != null)
            {
                // When the previous poll is still running, this tick is dropped, not queued.
                if (!_pollingWorkerThread.IsBusy) { _pollingWorkerThread.RunWorkerAsync(); }
            }
        }

        /// <summary>
        /// Switches the sort method
        /// </summary>
        internal void SetSortMethod(SortMethods method)
        {
            log.Debug(String.Format("{1}PropertyGrid Sort method = {0}", method.ToString(), FormattedSerialNumber));
            // Because the initial method is XML, a first request for XML does nothing beyond the
            // log line.
            if (_sortMethod == method) { return; }

            _sortMethod = method;
            switch (method)
            {
                case SortMethods.Alphabetical:
                    // The selector model is also built on the way to Alphabetical. It is
                    // constructed from the hierarchy model and filled from _map or _maps,
                    // whichever Connect set.
                    if (_selectorBasedModel == null)
                    {
                        _selectorBasedModel = new FeatureModel(_xmlHierachyModel);
                        if (_maps == null)
                        {
                            _selectorBasedModel.CreateSelectorModel(_map, SpinnakerNET.GenApi.Visibility.Guru);
                        }
                        else
                        {
                            _selectorBasedModel.CreateSelectorModel(_maps, SpinnakerNET.GenApi.Visibility.Guru, _categoryNames);
                        }
                        if (_currentModel != null)
                        {
                            // The new model starts at the visibility the user already chose,
                            // rather than its own default.
                            _selectorBasedModel.CurrentGridVisibility = _currentModel.CurrentGridVisibility;
                        }
                    }

                    if (_alphabeticalModel == null)
                    {
                        _alphabeticalModel = new FeatureModel();
                        // Takes every descendant of the hierarchy model, sorted by display name.
                        // The same feature objects are added to a single flat root.
                        var xmlHierarchyModelChildren = _xmlHierachyModel.GetAllChildren();
                        var xmlHModelSortedChildren = xmlHierarchyModelChildren.OrderBy(child => child.FeatureDisplayName);
                        foreach (var child in xmlHModelSortedChildren)
                        {
                            // Categories and entries without a node are left out, so the list
                            // holds only leaf features.
                            if (child.Node is ICategory || child.Node == null) { continue; } // exclude categories
                            _alphabeticalModel.RootFeature.ChildFeatures.Add(child);
                        }
                    }

                    // The alphabetical view is flat, so it has no saved expansion to restore.
                    _currentModel = _alphabeticalModel;
                    _tree.Model = _currentModel;
                    break;
                case SortMethods.XML:
                    _currentModel = _xmlHierachyModel;
                    _tree.Model = _currentModel;
                    // Tree nodes are rebuilt on rebind. Expansion is restored from each feature's
                    // own IsExpanded flag.
                    ExpandPrevouslyExpandedNodes(_tree.Nodes);
                    break;
                case SortMethods.SelectorBased:
                    if (_selectorBasedModel == null)
                    {
                        _selectorBasedModel = new FeatureModel(_xmlHierachyModel);
                        if (_maps == null)
                        {
                            _selectorBasedModel.CreateSelectorModel(_map, SpinnakerNET.GenApi.Visibility.Guru);
                        }
                        else
                        {
                            _selectorBasedModel.CreateSelectorModel(_maps, SpinnakerNET.GenApi.Visibility.Guru, _categoryNames);
                        }
                        if (_currentModel != null)
                        {
                            _selectorBasedModel.CurrentGridVisibility = _currentModel.CurrentGridVisibility;
                        }
                    }
                    _currentModel = _selectorBasedModel;
                    _tree.Model = _currentModel;
                    ExpandPrevouslyExpandedNodes(_tree.Nodes);
                    break;
                default:
                    _currentModel = _xmlHierachyModel;
                    _tree.Model = _currentModel;
                    ExpandPrevouslyExpandedNodes(_tree.Nodes);
                    break;
            }

            // Search options are copied in because the model may have been created after they were
            // set.
            _currentModel.MatchCase = MatchCase;
            _currentModel.SearchWholeWords = SearchWholeWords;
            _currentModel.SearchDescriptionArea = SearchDescriptionArea;
            // Filtering is reapplied only for non-empty text, so switching views with no search
            // does not rebind again.
            if (!string.IsNullOrEmpty(_keywords))
            {
                ApplyFilterKeyWords(_keywords);
            }

            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Get current PropertyGrid Visibility setting.
        /// </summary>
        internal SpinnakerNET.GenApi.Visibility GetVisibility()
        {
            // The hierarchy model is preferred. Guru is returned when no model exists, for example
            // before Connect or after Disconnect.
            if (_xmlHierachyModel != null) { return _xmlHierachyModel.CurrentGridVisibility; }
            else if (_selectorBasedModel != null) { return _selectorBasedModel.CurrentGridVisibility; }

            return SpinnakerNET.GenApi.Visibility.Guru;
        }

        /// <summary>
        /// Switches the Visibility of the model
        /// </summary>
        internal void SetVisibility(SpinnakerNET.GenApi.Visibility visibility)
        {
            log.Debug(String.Format("{1}PropertyGrid Visibility = {0}", visibility.ToString(), FormattedSerialNumber));
            if (_xmlHierachyModel != null)
            {
                _xmlHierachyModel.CurrentGridVisibility = visibility;
            }
            if (_selectorBasedModel != null)
            {
                _selectorBasedModel.CurrentGridVisibility = visibility;
            }

            // Setting Model to null and back makes the tree rebuild its nodes under the new
            // visibility. Expansion is restored afterwards.
            _tree.Model = null;
            _tree.Model = _currentModel;
            ExpandPrevouslyExpandedNodes(_tree.Nodes);

            // Get current settings of the menu item checkbox
            chk_beginner.Checked -= chk_beginner_Checked;
            chk_expert.Checked -= chk_expert_Checked;
            chk_guru.Checked -= chk_guru_Checked;

            // All items are cleared first, so exactly the requested level ends up checked.
            UncheckAllVisibilityItems();
            switch (visibility)
            {
                case SpinnakerNET.GenApi.Visibility.Beginner:
                    chk_beginner.IsChecked = true;
                    break;
                case SpinnakerNET.GenApi.Visibility.Expert:
                    chk_expert.IsChecked = true;
                    break;
                case SpinnakerNET.GenApi.Visibility.Guru:
                    chk_guru.IsChecked = true;
                    break;
                default:
                    chk_guru.IsChecked = false;
                    break;
            }
            
            chk_beginner.Checked += chk_beginner_Checked;
            chk_expert.Checked += chk_expert_Checked;
            chk_guru.Checked += chk_guru_Checked;
        }

        /// <summary>
        /// Refresh model. This is needed for controls outside the scope of PropertyGrid control (i.e. independent tools that were
        /// designed and implemented to utilize the SpinnakerControl and its sub-components, but do not parctice/sit within the PropertyGrid context).
        /// </summary>
        internal void RefreshProperties()
        {
            try
            {
                // InvalidateNodes marks the cached node values stale, so the next read goes back
                // to the device.
                if (_map != null) { _map.InvalidateNodes(); }
            }
            catch (Exception ex)
            { log.Warn(String.Format("{0}Problem invalidating nodemap.", FormattedSerialNumber), ex); }

            // A separate try from the single map. An exception inside the loop still skips the
            // remaining maps in the list.
            try
            {
                if (_maps != null)
                {
                    foreach (INodeMap map in _maps)
                    {
                        map.InvalidateNodes();
                    }
                }
            }
            catch (Exception ex)
            { log.Warn(String.Format("{0}Problem invalidating nodemaps.", FormattedSerialNumber), ex); }
        }

        /// <summary>
        /// Dispose node information window
        /// </summary>
        internal void DeinitializeNodeInformationWindow()
        {
            // Any exception, including the one from a window that was never created, is ignored.
            try { _nodeInformationWindow.Close(); }
            catch (Exception) { }
        }
        
        /// <summary>
        /// Applies the search keywords to all models
        /// </summary>
        internal void ApplyFilterKeyWords(string keywords)
        {
            string alternativeKeyword = string.Empty;
            // Parse keyword for any alternative keywords for searching
            alternativeKeyword = _keywordDictionary.SearchForKeywords(keywords);

            // Each branch sets the keywords on the model of the current sort method and stamps
            // them on every feature of that model. It detaches the tree while updating the other
            // existing models, then binds the current model again.
            if (_sortMethod == SortMethods.SelectorBased && _selectorBasedModel != null)
            {
                _selectorBasedModel.KeyWords = keywords;

                if (_keywordDictionaryReady)
                {
                    _selectorBasedModel.AlternativeKeywords = alternativeKeyword;
                }

                IEnumerable<PropertyGridFeature> AllFeatures = _selectorBasedModel.GetAllChildren();
                foreach (PropertyGridFeature feature in AllFeatures)
                {
                    feature.KeyWord = keywords;
                }

                // The tree is unbound while the other models change, then bound again below.
                _tree.Model = null;
                if (_xmlHierachyModel != null)
                {
                    _xmlHierachyModel.KeyWords = keywords;
                    if (_keywordDictionaryReady)
                    {
                        _xmlHierachyModel.AlternativeKeywords = alternativeKeyword;
                    }
                }

                if (_alphabeticalModel != null)
                {
                    _alphabeticalModel.KeyWords = keywords;
                    if (_keywordDictionaryReady)
                    {
                        _alphabeticalModel.AlternativeKeywords = alternativeKeyword;
                    }
                }

                _currentModel = _selectorBasedModel;
                _tree.Model = _currentModel;
            }
            else if (_sortMethod == SortMethods.XML && _xmlHierachyModel != null)
            {
                _xmlHierachyModel.KeyWords = keywords;

                if (_keywordDictionaryReady)
                {
                    _xmlHierachyModel.AlternativeKeywords = alternativeKeyword;
                }

                IEnumerable<PropertyGridFeature> AllFeatures = _xmlHierachyModel.GetAllChildren();
                foreach (PropertyGridFeature feature in AllFeatures)
                {
                    feature.KeyWord = keywords;
                }

                _tree.Model = null;
                if (_selectorBasedModel != null)
                {
                    _selectorBasedModel.KeyWords = keywords;
                    if (_keywordDictionaryReady)
                    {
                        _selectorBasedModel.AlternativeKeywords = alternativeKeyword;
                    }
                }

                if (_alphabeticalModel != null)
                {
                    _alphabeticalModel.KeyWords = keywords;
                    if (_keywordDictionaryReady)
                    {
                        _alphabeticalModel.AlternativeKeywords = alternativeKeyword;
                    }
                }

                _currentModel = _xmlHierachyModel;
                _tree.Model = _currentModel;
            }
            else
            {
                // The alphabetical root is flat, so its direct children are all the features and
                // no recursive walk is needed.
                ObservableCollection<PropertyGridFeature> features = _alphabeticalModel.RootFeature.ChildFeatures;

                foreach (PropertyGridFeature feature in features)
                {
                    feature.KeyWord = keywords;
                }

                _tree.Model = null;

                _alphabeticalModel.KeyWords = keywords;
                if (_keywordDictionaryReady)
                {
                    _alphabeticalModel.AlternativeKeywords = alternativeKeyword;
                }

                if (_selectorBasedModel != null)
                {
                    _selectorBasedModel.KeyWords = keywords;
                    if (_keywordDictionaryReady)
                    {
                        _selectorBasedModel.AlternativeKeywords = alternativeKeyword;
                    }
                }

                if (_xmlHierachyModel != null)
                {
                    _xmlHierachyModel.KeyWords = keywords;
                    if (_keywordDictionaryReady)
                    {
                        _xmlHierachyModel.AlternativeKeywords = alternativeKeyword;
                    }
                }

                _currentModel = _alphabeticalModel;
                _tree.Model = _currentModel;
            }
            
            // After filtering, every expandable node is opened so that matches inside categories
            // are visible. The flat view has nothing to expand.
            if (_sortMethod != SortMethods.Alphabetical)
            {
                ExpandAllTreeNodes(_tree.Nodes);
            }
            
            // Search text goes to the description pane only when descriptions are searched.
            // Otherwise it gets an empty string.
            toolTipTextControl.SearchText = SearchDescriptionArea ? keywords : "";

            // Select previously selected node
            if (_xmlHierachyModel.KeyWords == "" && _lastSelectedNode != null)
            {
                LocateNodeInTree(_lastSelectedNode, _tree.Nodes);
                if (_lastSelectedNode != null)
                {
                    ItemsControlExtensions.ScrollToCenterOfView(_tree, _lastSelectedNode);
                    _tree.SelectedItem = _lastSelectedNode;
                    this.Focus();
                }
            }
        }

        /// <summary>
        /// Searches depth-first for the node whose feature has the same display name and the same
        /// GenApi node reference. A match is written into _lastSelectedNode. Exceptions, such as a
        /// Tag that is not a feature, are logged at debug level.
        /// </summary>
        private void LocateNodeInTree(TreeNode lastSelected, ReadOnlyCollection<TreeNode> nodes)
        {
            try
            {
                PropertyGridFeature lastSelectedFeature = lastSelected.Tag as PropertyGridFeature;

                if (lastSelectedFeature == null) { return; }

                foreach (TreeNode t in nodes)
                {
                    PropertyGridFeature feature = t.Tag as PropertyGridFeature;

                    if (feature.FeatureDisplayName == lastSelectedFeature.FeatureDisplayName
                         && feature.Node == lastSelectedFeature.Node)
                    {
                        _lastSelectedNode = t;
                        break;
                    }

                    // Recursion covers deeper levels, and the loop below checks this node's direct
                    // children.
                    if (t.HasChildren) { LocateNodeInTree(lastSelected, new ReadOnlyCollection<TreeNode>(t.Children)); }

                    foreach (TreeNode child in t.Children)
                    {
                        feature = child.Tag as PropertyGridFeature;
                        if (feature.FeatureDisplayName == lastSelectedFeature.FeatureDisplayName
                         && feature.Node == lastSelectedFeature.Node)
                        {
                            _lastSelectedNode = child;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("Cannot determine lastly selected node.", ex);
            }
        }

        /// <summary>
        /// Only expandable nodes are opened, and recursion descends only through them.
        /// </summary>
        private void ExpandAllTreeNodes(IEnumerable<TreeNode> nodes)
        {
            foreach (TreeNode t in nodes)
            {
                if (t.IsExpandable)
                {
                    t.IsExpanded = true;
                    if (t.HasChildren) { ExpandAllTreeNodes(t.Children); }
                }
            }
        }

        private void CollapseAllTreeNodes(IEnumerable<TreeNode> nodes)
        {
            foreach (TreeNode t in nodes)
            {
                if (t.IsExpandable)
                {
                    t.IsExpanded = false;
                    if (t.HasChildren) { CollapseAllTreeNodes(t.Children); }
                }
            }
        }

        /// <summary>
        /// No-op in the alphabetical view, which has no hierarchy.
        /// </summary>
        internal void ExpandAll()
        {
            if (_sortMethod == SortMethods.Alphabetical) { return; }
            ExpandAllTreeNodes(_tree.Nodes);
        }

        internal void CollapseAll()
        {
            if (_sortMethod == SortMethods.Alphabetical) { return; }
            CollapseAllTreeNodes(_tree.Nodes);
        }

        /// <summary>
        /// Copies each feature's IsExpanded flag onto its tree node, so expansion survives model
        /// swaps and rebinds.
        /// </summary>
        private void ExpandPrevouslyExpandedNodes(IEnumerable<TreeNode> nodes)
        {
            foreach (TreeNode t in nodes)
            {
                if (t.IsExpandable)
                {
                    PropertyGridFeature feature = t.Tag as PropertyGridFeature;
                    t.IsExpanded = feature.IsExpanded;
                    if(t.HasChildren) { ExpandPrevouslyExpandedNodes(t.Children); }
                }
            }
        }

        private void Tree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PropertyGridFeature feature;
            // Returns early when nothing is selected or the selected node carries no feature.
            if (_tree.SelectedItem != null)
            {
                feature = _tree.SelectedNode.Tag as PropertyGridFeature;
                if (feature == null) { return; }
            }
            else { return; }  

            try
            {
                // Fills the description pane. Any exception leaves the description text empty.
                toolTipTitle.Text = feature.FeatureDisplayName;
                toolTipTextControl.Text = feature.NodeDescriptionString;
            }
            catch (Exception) { toolTipTextControl.Text = ""; }
            
            // Check current node information window
            try
            {
                if (_nodeInformationControl != null && _nodeInformationWindow != null && _nodeInformationWindow.IsVisible)
                {
                    // The open information window is refreshed only when the selection actually
                    // moved to another node.
                    if (_tree.SelectedNode != _lastSelectedNode)
                    { _nodeInformationControl.UpdateNodeInformation(feature.Node); }
                }
            }
            catch (Exception) { }

            // The slider of the previously selected row is hidden, so at most one row shows a
            // slider.
            if (_lastSelectedNode != null)
            {
                PropertyGridFeature lastFeature = _lastSelectedNode.Tag as PropertyGridFeature;
                if (lastFeature.MELREMEXNodeControl is SliderControl)
                {
                    SliderControl sc = (SliderControl)lastFeature.MELREMEXNodeControl;
                    sc.SliderVisibility = System.Windows.Visibility.Collapsed;
                }
                if (lastFeature.MELREMEXNodeControl is LogarithmicSliderControl)
                {
                    LogarithmicSliderControl sc = (LogarithmicSliderControl)lastFeature.MELREMEXNodeControl;
                    sc.SliderVisibility = System.Windows.Visibility.Collapsed;
                }
            }
            // show slider if selected control contains slider
            if ((feature.MELREMEXNodeControl is SliderControl) && feature.Node != null && feature.Node.IsWritable)
            {
                SliderControl sc = (SliderControl)feature.MELREMEXNodeControl;
                sc.SliderVisibility = System.Windows.Visibility.Visible;
            }

            // show slider if selected control contains slider
            if ((feature.MELREMEXNodeControl is LogarithmicSliderControl) && feature.Node != null && feature.Node.IsWritable)
            {
                LogarithmicSliderControl sc = (LogarithmicSliderControl)feature.MELREMEXNodeControl;
                sc.SliderVisibility = System.Windows.Visibility.Visible;
            }
                
            // Recorded last, because the comparison and hiding above need the previous selection.
            _lastSelectedNode = _tree.SelectedNode;
        }

        private void Tree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps enclosing elements from handling the same double
            // click again.
            if (!e.Handled)
            {
                DisplayNodeInformationWindow();
                e.Handled = true;
            }
        }

        private void Tree_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only a selected, expandable node reacts to the keys.
            if (_lastSelectedNode == null || !_lastSelectedNode.IsExpandable) { return; }
            // Mimic double click expanding node behavior using enter/space key.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                Key key;

                // Determine intended expand/collapse state
                if (!_lastSelectedNode.IsExpanded)
                {
                    key = Key.Right;
                }
                else
                {
                    key = Key.Left;
                }

                // Call intended key event to expand/collapse
                IInputElement element = Keyboard.FocusedElement;
                RoutedEvent routedEvent = Keyboard.KeyDownEvent;
                try
                {
                    // The key event is raised on the focused element. A failure, such as a focused
                    // element that is not a Visual, is logged and ignored.
                    element.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual((System.Windows.Media.Visual)element), 0, key) { RoutedEvent = routedEvent });
                }
                catch (Exception ex) { log.Debug(ex); }
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            DisplayNodeInformationWindow();
        }

        private void DisplayNodeInformationWindow()
        {
            // For a category node, double click or the menu toggles expansion instead of opening
            // the window. The check is an exact type match on Category.
            if (_tree.SelectedItem != null)
            {
                PropertyGridFeature feature = _tree.SelectedNode.Tag as PropertyGridFeature;
                if (feature == null || feature.Node == null) { return; }

                else if (feature.Node.GetType() == typeof(Category))
                { _tree.SelectedNode.IsExpanded = !_tree.SelectedNode.IsExpanded; }
                else
                {
                    // The window is created once and reused. After the user closes it, _wndClosed
                    // makes the next request build a new window.
                    if (_nodeInformationWindow == null || _wndClosed)
                    {
                        _nodeInformationWindow = new Window();
                        _nodeInformationWindow.Closing += nodeInformationWindow_Closing;


                        DockPanel dockPanelRoot = new DockPanel();

                        // Setup WinformsHost for the NodeInformationControl (which contains a PropertyGrid)
                        System.Windows.Forms.Integration.WindowsFormsHost wfHost = new System.Windows.Forms.Integration.WindowsFormsHost();
                        _nodeInformationControl = new SpinnakerNET.GUI.WinFormControls.NodeInformationControl();
                        wfHost.Child = _nodeInformationControl;

                        dockPanelRoot.LastChildFill = true;
                        dockPanelRoot.Children.Add(wfHost);

                        _nodeInformationWindow.Content = dockPanelRoot;
                        _nodeInformationWindow.Title = "Node Information";
                        _nodeInformationWindow.Width = 494;
                        _nodeInformationWindow.Height = 484;
                        _nodeInformationWindow.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                        _nodeInformationWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        _nodeInformationWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                        _nodeInformationWindow.Show();

                        _wndClosed = false;
                    }
                    else
                    {
                        // An existing window is restored from minimized and brought to the front
                        // instead of being recreated.
                        if (_nodeInformationWindow.WindowState == WindowState.Minimized) { _nodeInformationWindow.WindowState = WindowState.Normal; }
                        _nodeInformationWindow.Activate();
                    }

                    // Both paths end with the window showing the selected node.
                    if (feature != null) { _nodeInformationControl.UpdateNodeInformation(feature.Node); }
                }
            }
        }

        private void nodeInformationWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only the flag is set. DisplayNodeInformationWindow relies on it to know the window
            // must be rebuilt.
            _wndClosed = true;
        }

        /// <summary>
        /// When a row gains keyboard focus, the selection is cleared first, then that row and its
        /// node become selected. Cast or selection failures are ignored.
        /// </summary>
        protected void SelectCurrentItem(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                _tree.SelectedItem = null;
                TreeListItem item = (TreeListItem)sender;
                item.IsSelected = true;
                item.Node.IsSelected = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Called by SetVisibility while the Checked handlers are detached.
        /// </summary>
        private void UncheckAllVisibilityItems()
        {
            chk_expert.IsChecked = false;
            chk_guru.IsChecked = false;
            chk_beginner.IsChecked = false;
        }

        #region Event Handlers
        private void chk_beginner_Checked(object sender, RoutedEventArgs e)
        {
            // The guard skips SetVisibility while no model is bound, as happens before Connect.
            if (_tree != null && _tree.Model != null)
            {
                SetVisibility(SpinnakerNET.GenApi.Visibility.Beginner);
            }
        }

        private void chk_beginner_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void chk_expert_Checked(object sender, RoutedEventArgs e)
        {
            if (_tree != null && _tree.Model != null)
            {
                SetVisibility(SpinnakerNET.GenApi.Visibility.Expert);
            }
        }

        private void chk_expert_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void chk_guru_Checked(object sender, RoutedEventArgs e)
        {
            if (_tree != null && _tree.Model != null)
            {
                SetVisibility(SpinnakerNET.GenApi.Visibility.Guru);
            }
        }

        private void chk_guru_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            // Invalidates every held node map.
            RefreshProperties();
        }

        private void chk_beginner_Click(object sender, RoutedEventArgs e)
        {
            // Makes the three visibility items act like radio buttons. Checking one unchecks the
            // other two, and clicking the already checked item checks it again, so one level
            // always stays selected. SetVisibility itself runs from the Checked handler.
            MenuItem menuItem = e.OriginalSource as MenuItem;
            if (menuItem.IsChecked) {
                chk_expert.IsChecked = false;
                chk_guru.IsChecked = false;
            }
            else {
                menuItem.IsChecked = true;
            }

            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void chk_expert_Click(object sender, RoutedEventArgs e)
        {
            // Same radio-style handling as the Beginner item, for Expert.
            MenuItem menuItem = e.OriginalSource as MenuItem;
            if (menuItem.IsChecked) {
                chk_beginner.IsChecked = false;
                chk_guru.IsChecked = false;
            }
            else {
                menuItem.IsChecked = true;
            }

            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void chk_guru_Click(object sender, RoutedEventArgs e)
        {
            // Same radio-style handling as the Beginner item, for Guru.
            MenuItem menuItem = e.OriginalSource as MenuItem;
            if (menuItem.IsChecked) {
                chk_beginner.IsChecked = false;
                chk_expert.IsChecked = false;
            }
            else {
                menuItem.IsChecked = true;
            }

            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Copies the selected row's control text to the clipboard. When the row's control is not
        /// an ICameraControl, the display name is copied instead.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            if (_tree.SelectedItem != null)
            {
                PropertyGridFeature feature = _tree.SelectedNode.Tag as PropertyGridFeature;
                if (feature == null)
                {
                    log.Warn(String.Format("{0}There was a problem copying node value. Null value.", FormattedSerialNumber));
                    return;
                }

                ICameraControl nodeControl = feature.MELREMEXNodeControl as ICameraControl;
                if (nodeControl != null)
                {
                    System.Windows.Clipboard.SetText(nodeControl.ToString());
                }
                else
                {
                    System.Windows.Clipboard.SetText(feature.FeatureDisplayName);
                }
            }
            else
            {
                log.Warn(String.Format("{0}There was a problem copying node value. Null value.", FormattedSerialNumber));
            }
        }
        #endregion
    }
}
