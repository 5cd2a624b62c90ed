/**
 * @file ComboBoxControl.xaml.cs
 *
 * @brief Contains code that defines ComboBox GUI control class.
 */

#region NameSpaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SpinnakerNET.GenApi;
using System.Collections.ObjectModel;
using Visibility = System.Windows.Visibility;

#endregion

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Generic ComboBox class.
    /// </summary>
    public sealed partial class ComboBoxControl: BaseClass
    {
        /// <summary>
        /// Node to control.
        /// </summary>
        private IEnum _enumNode = null;
        /// <summary>
        /// List of entries.
        /// </summary>
        private Dictionary<string, long> _entryTable = null;
        /// <summary>
        /// List of entries.
        /// </summary>
        private ObservableCollection<Entry> _entries = null;
        /// <summary>
        /// Currently selected entry.
        /// </summary>
        private Entry _currentlySelectedEntry = null;
        /// <summary>
        /// Whether or not the control is enabled.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Secondary update worker.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _updateWorker;

        /// <summary>
        /// List of available entries.
        /// </summary>
        public ObservableCollection<Entry> Entries
        {
            // Creates the collection on first read. The XAML binding therefore always receives a
            // non-null list.
            get
            {
                if (_entries == null)
                {
                    _entries = new ObservableCollection<Entry>();
                }
                return _entries;
            }

            private set
            {
                _entries = value;
                NotifyPropertyChanged("Entries");
            }
        }

        /// <summary>
        /// Currently selected entry.
        /// </summary>
        public Entry CurrentlySelectedEntry
        {
            get
            {
                return _currentlySelectedEntry;
            }

            set
            {
                _currentlySelectedEntry = value;
                NotifyPropertyChanged("CurrentlySelectedEntry");
            }
        }

        /// <summary>
        /// Whether or not the control is enabled.
        /// </summary>
        public bool IsCBOEnabled
        {
            get
            {
                return _isEnabled;
            }

            private set
            {
                _isEnabled = value;
                NotifyPropertyChanged("IsCBOEnabled");
            }
        }

        /// <summary>
        /// Margins of the control.
        /// </summary>
        public double ControlMargin
        {
            get
            {
                // Returns only the left margin. The setter applies one value to all four sides, so
                // margins that differ per side are not kept when read back.
                return this.Margin.Left;
            }

            set
            {
                this.Margin = new Thickness(value);
            }
        }

        /// <summary>
        /// Logger for this object.
        /// </summary>
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ComboBoxControl));

        /// <summary>
        /// Whether or not to disregard callbacks.
        /// </summary>
        bool _skipCallback = false;

        /// <summary>
        /// Whether or not this control has already been released.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Whether or not the user is currently editing the control.
        /// </summary>
        private bool _userEditing = false;

        /// <summary>
        /// ComboBoxControl Constructor.
        /// </summary>
        public ComboBoxControl()
        {
            // retrieve XAML layout
            InitializeComponent();

            _entryTable = new Dictionary<string, long>();
            // The XAML bindings for Entries, CurrentlySelectedEntry, IsCBOEnabled and
            // ControlNameLabel resolve against this control itself.
            this.DataContext = this;

            _updateWorker = new System.ComponentModel.BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// ComboBoxControl deconstructor.
        /// </summary>
        ~ComboBoxControl()
        {
            // The finalizer runs on the finalizer thread and calls Disconnect there. Any exception
            // is swallowed inside Disconnect.
            Disconnect();
        }

        /// <summary>
        /// ComboBoxControl Constructor.
        /// </summary>
        internal ComboBoxControl(ComboBoxControl originalControl)
        {
            // retrieve XAML layout
            InitializeComponent();

            _entryTable = new Dictionary<string, long>();
            this.DataContext = this;

            _updateWorker = new System.ComponentModel.BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;

            // The copy gets its own Entries collection, so refilling it leaves the original's list
            // and selection alone.
            Entries = new ObservableCollection<Entry>(originalControl.Entries);
            CurrentlySelectedEntry = originalControl.CurrentlySelectedEntry;
            SetMapper(originalControl.GetMapper());
            // Connect runs before the copy's label and tooltip settings are applied. The settings
            // copied below then override whatever Connect took from the node.
            Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());
            SetNameLabelBoldness(originalControl.NameLabelBoldness);
            SetVisibility(originalControl.Visibility);
            SetControlID(originalControl.ControlID);
            SetMin(originalControl.GetMin());
            SetMax(originalControl.GetMax());
            SetControlNameLabel(originalControl.ControlNameLabel);
            SetNameLabelVisibility(originalControl.GetNameLabelVisibility());
            SetNameLabelBoldness(originalControl.GetNameLabelBoldness());
            // A failure to copy the tooltip is ignored, so the rest of the settings are still
            // copied.
            try
            {
                SetToolTip(originalControl.GetToolTip());
            }
            catch (Exception) { }
            SetMaximumControlSize(originalControl.GetMaximumControlSize());
            SetMinimumControlSize(originalControl.GetMinimumControlSize());
            SetControlHeight(originalControl.GetControlHeight());
            SetControlWidth(originalControl.GetControlWidth());
            SetRefreshTime(originalControl.GetRefreshTime());
            SetMargin(originalControl.GetMargin());
        }

        /// <summary>
        /// Clean up resources managed by this object.
        /// </summary>
        /// <param name="disposing">Specified whether or not to dispose off managed objects.</param>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                }
                // Disconnect runs whether or not disposing is true. The _disposed flag keeps a
                // repeated Dispose call from running it twice.
                Disconnect();
                _disposed = true;
            }
            base.Dispose(disposing);

        }

        /// <summary>
        /// Connects the control to the provided SpinnakerNodeMap node.
        /// </summary>
        /// <param name="nodemap">Nodemap to connect to.</param>
        /// <param name="nodename">Specified node name to connect to.</param>
        /// <param name="namelabel">Optional name of control to connect to.</param>
        public override void Connect(INodeMap nodemap, string nodename, string namelabel ="")
        {
            // An empty name or a null node map leaves the control disabled with one placeholder
            // entry. A null nodename throws here before the nodemap check.
            if (nodename.Length == 0 || nodemap == null)
            {
                Entries.Clear();
                // A value of -1 marks the placeholder entry, which is used only when the control
                // is not connected.
                Entry entry = new Entry("N/A", -1);
                Entries.Add(entry);
                CurrentlySelectedEntry = entry;
                IsCBOEnabled = false;
                _featureAvailable = false;
                return;
            }

            // Prevent a callback while initializing the control.
            _initializing = true;

            // If the ControlID was not set and the device as a serial number, use it instead.
            if (string.IsNullOrWhiteSpace(_serialNumber))
            {
                _serialNumber = RetrieveDeviceID(nodemap);
            }
            try
            {
                // Initialize member variables
                _nodeMap = nodemap;
                _propertyToControl = nodename;
                _enumNode = nodemap.GetNode<IEnum>(_propertyToControl);
                if (_enumNode == null)
                {
                    // Thrown inside the try, so the catch below logs it and throws it again
                    // wrapped with the node name.
                    throw new Exception("Feature not found");
                }
                this._nodeType = _enumNode.GetType();
                this.ControlToolTip = _enumNode.ToolTip;

                // Determine whether the camera supports this feature.
                _featureAvailable = _enumNode.IsImplemented;
                
                // Set the control name label to the provided name, otherwise use the camera supplied name.
                if (namelabel.Length > 0)
                {
                    SetControlNameLabel(namelabel);
                    SetNameLabelVisibility(Visibility.Visible);
                    SetToolTip(_enumNode.ToolTip.ToString());
                }
                else
                {
                    SetControlNameLabel(_enumNode.DisplayName);
                }

                PopulateEntries();

                // The callback is registered only after the list is filled, so no device update
                // can race the first population.
                _enumNode.Updated += enumNode_Updated;
                _callbackRegistered = true;

                // Register camera interface events with the camera object.
                RegisterInterfaceEvents();

            }
            catch (Exception thrown)
            {
                _featureAvailable = false;
                log.Debug(string.Format("{1}Problem accessing {0} node.", _propertyToControl, FormatedSerialNumber), thrown);
                throw new Exception(string.Format("{2}Problem accessing {0} node. {1}", _propertyToControl, thrown.Message, FormatedSerialNumber));
            }
            finally
            {
                // Release the callback protection.
                _initializing = false;
            }
        }

        /// <summary>
        /// Populate a list of available entries based on the accompanying node.
        /// </summary>
        private void PopulateEntries()
        {
            if(_entries == null)
            {
                _entries = new ObservableCollection<Entry>();
            }
            else
            {
                Entries.Clear();
            }

            if (_enumNode == null)
            {
                log.Debug(string.Format("{1} {0} node is null.", _propertyToControl, FormatedSerialNumber));
                return;
            }

            for (int i = 0; i < _enumNode.Entries.Length; i++)
            {
                // Entries the device does not implement, or does not allow at present, are left
                // out of the list. The list can therefore change between refreshes.
                if (_enumNode.Entries[i].IsImplemented &&
                     _enumNode.Entries[i].IsAvailable)
                {
                    Entry entry = new Entry(_enumNode.Entries[i].DisplayName, _enumNode.Entries[i].Value);
                    if(entry != null)
                    {
                        Entries.Add(entry);
                    }                  
                }
            }
            // Picks the selection only after the list is rebuilt. Matching is done by the numeric
            // node value, not by display name.
            UpdateControlStatus();
        }

        /// <summary>
        /// Finish up any final clean up required before disconnecting from the camera.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                // The handler is removed only if Connect got as far as registering it. Removing a
                // handler that was never added has no effect.
                if (_enumNode != null && _callbackRegistered)
                {
                    _enumNode.Updated -= enumNode_Updated;
                }

                _enumNode = null;
                _mapper = null;
                _callbackRegistered = false;
                base.Disconnect();          
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Assign a refresh time (in seconds) and start a timer for automatically refreshing the control.
        /// </summary>
        /// <param name="seconds">Refresh time.</param>
        public override void SetRefreshTime(int seconds)
        {
            _refreshTime = seconds;

            // Zero or a negative value sets the field but starts no timer.
            if (_refreshTime > 0)
            {
                try
                {
                    _timer = new System.Windows.Forms.Timer();
                    // The Interval is in milliseconds, so a value of 5 ticks every 5 ms, not every
                    // 5 s. A new timer is created on every call, and the earlier timer is not
                    // stopped here.
                    _timer.Interval = _refreshTime;
                    _timer.Tick += new EventHandler(timer_Tick);
                    _timer.Start();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Force a refresh on the control to update the value.
        /// </summary>
        public override void Refresh()
        {
            if (_enumNode == null || _nodeMap == null)
                return;
            // PopulateEntries clears and rebuilds Entries. This briefly empties the bound ComboBox
            // and raises a selection change, which _initializing suppresses during the status
            // update.
            PopulateEntries();
        }

        /// <summary>
        /// A timer for automatically refreshing the control.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // The list is not rebuilt while the user has the drop-down open.
            if (_userEditing)
                return;

            try
            {
                PopulateEntries();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Refreshes the control value with the value within the receieved argument.
        /// </summary>
        /// <param name="sender">Sender of the event.  Unused.</param>
        /// <param name="e">Callback event.  Contains the callback value.</param>
        private void _updateWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                _isUpdating = true;
                // All three flags are raised for the whole update, so a node callback or a
                // selection event raised by rebinding the list is ignored. The finally block
                // lowers them even if the cast or the rebinding throws.
                _skipCallback = true;
                _initializing = true;
                
                // Runs on the thread that called RunWorkerAsync. Because the callback can arrive
                // on a non-UI thread, the entry list is rebuilt through the Dispatcher when this
                // thread has no access to the control.
                NodeStatus status = (NodeStatus) e.Result;
                if (ControlNameLabel != status.NodeDisplayName)
                {
                    ControlNameLabel = status.NodeDisplayName;
                }

                if(!this.Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => {
                        if (_entries == null)
                        {
                            _entries = new ObservableCollection<Entry>();
                        }
                        else
                        {
                            Entries.Clear();
                        }
                        // Entries has just been cleared. If it is the same collection object as
                        // status.Entries, that collection is now empty and no entry will match
                        // below.
                        if (Entries != status.Entries)
                        {
                            Entries = status.Entries;
                        }
                        foreach (Entry entry in Entries)
                        {
                            if (status.CurrentEnumValue.Int == entry.Value)
                            {
                                // The handler is detached while the selection is set from the
                                // device value. Otherwise the SelectionChanged event would write
                                // the same value back to the node.
                                combobox.SelectionChanged -= combobox_SelectionChanged;
                                CurrentlySelectedEntry = entry;
                                combobox.SelectionChanged += combobox_SelectionChanged;
                                break;
                            }
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
                else
                {
                    if (_entries == null)
                    {
                        _entries = new ObservableCollection<Entry>();
                    }
                    else
                    {
                        Entries.Clear();
                    }
                    if (Entries != status.Entries)
                    {
                        Entries = status.Entries;
                    }
                    foreach (Entry entry in Entries)
                    {
                        if (status.CurrentEnumValue.Int == entry.Value)
                        {
                            combobox.SelectionChanged -= combobox_SelectionChanged;
                            CurrentlySelectedEntry = entry;
                            combobox.SelectionChanged += combobox_SelectionChanged;
                            break;
                        }
                    }
                }
                if (status.IsWritable)
                {
                    IsEditable = true;
                    IsCBOEnabled = true;
                }
                else
                {
                    IsCBOEnabled = false;
                    IsEditable = false;
                }
            }
            catch (Exception thrown)
            {
                log.Debug(string.Format("Problem updating Combox for {0}. {1}", PropertyToControl, thrown.Message));
            }
            finally
            {
                _initializing = false;
                _isUpdating = false;
                _skipCallback = false;
            }

            // Refresh runs after the flags are lowered. PopulateEntries then reads the node again,
            // so the list and the selection follow the device state as it is now, not the snapshot
            // in status.
            if(!this.Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => {
                    Refresh();
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Prepares data to be passed to another thread.
        /// </summary>
        /// <param name="sender">Thread invoking DoWork.  Unused.</param>
        /// <param name="e">Event arguments.  Contains the data to be passed.</param>
        private void _updateWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            INode node = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;

            // Reads the node's state on the worker thread. Only this NodeStatus snapshot is handed
            // to the completion handler through e.Result.
            NodeStatus status = new NodeStatus(node, null, NodeStatus.StatusType.AllNodes);

            string message = string.Format("Spinnaker Callback: Feature=\"{0}\"", status.NodeName);
            message += string.Format(", Value=\"{0}\"", status.CurrentStringValue);
            LogNodeCallback(log, status.NodeName, message);

            e.Result = status;
        }

        /// <summary>
        /// Forces an update on the GUI when called.
        /// </summary>
        /// <param name="node">A pointer to the Spinnaker node.</param>
        private void enumNode_Updated(SpinnakerNET.GenApi.INode node)
        {
            // If the user is editing the control, don't update it.
            if (_userEditing || _initializing)
                return;

            if (_skipCallback)
            {
                return;
            }

            if (_nodeMap == null)
            {
                return;
            }

            // Callbacks that arrive while a snapshot is being taken or applied are dropped, not
            // queued. The later Refresh in the completion handler reads the newest value instead.
            if (_updateWorker.IsBusy || _isUpdating)
            {
                return;
            }

            _updateWorker.RunWorkerAsync(node);
            
        }

        /// <summary>
        /// Ignore mouse click events.
        /// </summary>
        private void PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the double-click from reaching any other handlers.
            e.Handled = true;
        }

        /// <summary>
        /// Called when the combobox entries are displayed.
        /// </summary>
        private void combobox_DropDownOpened(object sender, EventArgs e)
        {
            _userEditing = true;
        }

        /// <summary>
        /// Called when the combobox entries are hidden.
        /// </summary>
        private void combobox_DropDownClosed(object sender, EventArgs e)
        {
            _userEditing = false;
        }

        /// <summary>
        /// Called when the selection is changed on the combobox.
        /// </summary>
        private void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes caused by PopulateEntries or UpdateControlStatus arrive while
            // _initializing is set. They are not user choices, so they are not written to the
            // node.
            if (_initializing)
                return;

            try
            {
                if (_enumNode != null && _enumNode.IsWritable && CurrentlySelectedEntry != null)
                {
                    // Writing the node can raise its Updated callback at once. This flag makes
                    // enumNode_Updated ignore the echo of the control's own write.
                    _skipCallback = true;

                    // Log that we are going to update the state of the node
                    LogNodeUpdateAction(log, _enumNode, CurrentlySelectedEntry.Name);

                    // Here we attempt to apply the function to the node. If it doesn't work, an exception will be thrown.
                    _enumNode.Value = (EnumValue)CurrentlySelectedEntry.Value;

                    // If the write throws, the catch below lowers _skipCallback instead.
                    _skipCallback = false;

                    // Controls that depend on this setting are refreshed after the write, because
                    // the new value can change what they allow.
                    if(_dependencyControlList != null)
                    {
                        if(_dependencyControlList.Count > 0)
                            _dependencyControlList.Refresh();
                    }
                    // Rebuilds the list after the write, since the entries the device offers can
                    // change with the new value.
                    Refresh();
                }
            }
            catch (Exception thrown)
            {
                _skipCallback = false;
                // Any failure while writing, including a value the device rejects, is logged, and
                // the selection goes back to the node's current value.
                log.Debug(string.Format("There was a problem updating {0} node. {1}", _propertyToControl, thrown.Message));
                UpdateControlStatus();
            }
        }

        /// <summary>
        /// Update the state of the control and determine whether it should be enable or not.
        /// </summary>
        public void UpdateControlStatus()
        {
            try
            {             
                // Prevent callbacks while the control is being updated.
                _initializing = true;

                // The node is looked up again on every status update, and _enumNode is replaced by
                // the result. If _nodeMap is null, this throws and the exception is swallowed, so
                // the enabled state is left as it was.
                _enumNode = _nodeMap.GetNode<IEnum>(_propertyToControl);
                if (_enumNode != null && _enumNode.IsReadable)
                {
                    IsCBOEnabled = true;

                    // If no entry's value matches the node's current value, CurrentlySelectedEntry
                    // keeps its previous object.
                    foreach (Entry entry in Entries)
                    {
                        if (_enumNode.Value.Int == entry.Value)
                        {
                            CurrentlySelectedEntry = entry;
                            break;
                        }
                    }

                    if (_enumNode.IsWritable)
                    {
                        IsCBOEnabled = true;
                        IsEditable = true;
                    }
                    else
                    {
                        IsCBOEnabled = false;
                        IsEditable = false;
                    }
                }
                else
                {
                    IsEditable = false;
                    IsCBOEnabled = false;
                }              
            }
            catch (Exception) { }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>
        /// StackPanel Orientation
        /// </summary>
        public override System.Windows.Controls.Orientation ContentOrientation
        {
            get { return rootLayout.Orientation; }
            set { rootLayout.Orientation = value; }
        }

        /// <summary>
        /// StackPanel Orientation
        /// </summary>
        public void SetContentOrientation(System.Windows.Controls.Orientation newOrientation)
        {
            ContentOrientation = newOrientation;
        }

        /// <summary>
        /// StackPanel Orientation
        /// </summary>
        public System.Windows.Controls.Orientation GetContetntOrientation()
        {
            return ContentOrientation;
        }

        /// <summary>
        /// Generic Entry for the combobox object.
        /// </summary>
        public class Entry : INotifyPropertyChanged
        {
            /// <summary>
            /// Indicates that the value of a property has been reset.
            /// </summary>
            /// <param name="propertyName">Reset property.</param>
            public void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            
            /// <summary>
            /// Occurs when a property value changes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Entry name.
            /// </summary>
            private string _name = "";
            /// <summary>
            /// Entry value.
            /// </summary>
            private long _value = 0;
            
            /// <summary>
            /// Entry constructor.
            /// </summary>
            /// <param name="name">Entry name.</param>
            /// <param name="value">Entry value.</param>
            public Entry(string name, long value)
            {
                _name = name;
                _value = value;
            }

            /// <summary>
            /// Name of the combobox entry.
            /// </summary>
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }

            /// <summary>
            /// Value of the combobox entry.
            /// </summary>
            public long Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }
    } 
}
