/*
 * Shows one GenICam node from a camera node map in a WPF edit box, reading and writing integer,
 * integer-register, float, string and string-register nodes, and adds a spinner bound to the alias
 * when a float node has a readable integer alias. Connect looks the node up, fills the display
 * through UpdateControlValues, sets the enabled and read-only flags through UpdateControlStatus,
 * and then subscribes Node_Updated to the node's Updated event. Each change notification is handed
 * to a BackgroundWorker that builds a NodeStatus on a pool thread; its completion handler updates
 * flags and text and then calls Refresh to re-read the node. User edits are checked by
 * CheckValueBounds on Enter or focus loss and written by UpdateNodeValue, while BeginEdit, EndEdit
 * and CancelEdit keep a revert value. The shared _skipCallback and _initializing flags stop a read
 * or write made by the control itself from looping back into another write, query or refresh.
 */
using SpinnakerNET;
using SpinnakerNET.GenApi;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Threading;
using log4net;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    public sealed partial class EditBoxControl : BaseClass, IEditableObject
    {
        /// <summary>
        /// Logger keyed on this class; node callbacks, failed lookups, out-of-range input and
        /// failed writes are all reported here.
        /// </summary>
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(EditBoxControl));

        /// <summary>
        /// Node found by name in Connect and held through the generic value interface; its runtime
        /// class becomes _nodeType, which decides which of the typed fields below is used.
        /// </summary>
        private IValue _node = null;
        /// <summary>
        /// Typed views of the same node. Only the one matching _nodeType is filled, lazily by
        /// UpdateControlValues (or by Connect for floats), and each non-null one is what Disconnect
        /// unsubscribes from.
        /// </summary>
        private IInteger _integerNode = null;
        private IFloat _floatNode = null;
        private IString _stringNode = null;
        
        /// <summary>
        /// Stored and copied by the copy constructor only; nothing in this class reads it to change
        /// how values are shown.
        /// </summary>
        private bool _integerDisplay = false;
        /// <summary>
        /// True while this control reads or writes its own node, so Node_Updated and
        /// spinnerControl_ValueChanged ignore the events those reads and writes raise; every path
        /// that sets it clears it again in a finally block.
        /// </summary>
        private bool _skipCallback = false;

        private bool _disposed = false;

        private double _min;
        private double _max;
        private double _increment;

        /// <summary>
        /// Last numeric value accepted from the edit box. BeginEdit and EndEdit update it only when
        /// the text parses as a double, and CancelEdit and failed parses in UpdateNodeValue fall
        /// back to it.
        /// </summary>
        private double _oldValue = 0.0;
        /// <summary>
        /// Text remembered by BeginEdit for string nodes; once non-null, CancelEdit restores it in
        /// preference to _oldValue.
        /// </summary>
        private string _oldStringValue = null;

        /// <summary>
        /// Set by any change to the edit box text and cleared at the end of editbox_LostFocus;
        /// losing focus writes to the node only when it is true, whereas Enter writes regardless.
        /// </summary>
        bool _textChanged = false;

        /// <summary>
        /// Backing value of CurrentValue; the worker completion handler compares against it so the
        /// text is reassigned only when the node's string form differs.
        /// </summary>
        private string _currentValue;
        private bool _isEditboxEnabled;
        private bool _isEditboxReadOnly;
        private bool _isSpinnerControlEnabled;

        /// <summary>
        /// Runs the NodeStatus query for node callbacks. A single instance means at most one query
        /// runs at a time, and Node_Updated drops callbacks while it is busy.
        /// </summary>
        private BackgroundWorker _updateWorker;
        /// <summary>
        /// Integer alias of a float node, set in Connect only when the alias is available, readable
        /// and exactly of class Integer; while null the spinner reports Hidden and spinner changes
        /// are not written anywhere.
        /// </summary>
        private Integer _pAliasNode = null;
        /// <summary>
        /// Requested spinner visibility; only returned by the getter while an alias node exists.
        /// </summary>
        private Visibility _SpinButtonVisibility = Visibility.Hidden;

        public bool IsEditboxEnabled
        {
            get
            {
                return _isEditboxEnabled;
            }
            set
            {
                _isEditboxEnabled = value;
                NotifyPropertyChanged("IsEditboxEnabled");
            }
        }

        public bool IsEditboxReadOnly
        {
            get
            {
                return _isEditboxReadOnly;
            }
            set
            {
                _isEditboxReadOnly = value;
                NotifyPropertyChanged("IsEditboxReadOnly");
            }
        }

        public bool IsSpinnerControlEnabled
        {
            get
            {
                return _isSpinnerControlEnabled;
            }
            set
            {
                _isSpinnerControlEnabled = value;
                NotifyPropertyChanged("IsSpinnerControlEnabled");
            }
        }

        public Visibility SpinButtonVisibility
        {
            get
            {
                // Without an alias there is nothing for the spinner to drive, so Hidden is
                // reported whatever value was last assigned.
                if (_pAliasNode == null)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return _SpinButtonVisibility;
                }
            }
            set
            {
                _SpinButtonVisibility = value;
                // The notification is raised even when the getter will still answer Hidden, so
                // bindings re-query and receive the alias-dependent result.
                NotifyPropertyChanged("SpinButtonVisibility");
            }
        }

        long _spinnerValue = 0;
        /// <summary>
        /// Spinner position mirrored from the alias node; spinnerControl_ValueChanged writes this
        /// property, not the event's new value, back to the alias.
        /// </summary>
        public long SpinnerValue
        {
            get
            {
                return _spinnerValue;
            }
            set
            {
                _spinnerValue = value;
                NotifyPropertyChanged("SpinnerValue");
            }
        }
        
        /// <summary>
        /// Display text of the node; the setter raises a change notification so bound elements pick
        /// it up. Holds "N/A" when the node is unavailable or unreadable.
        /// </summary>
        public string CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                _currentValue = value;
                NotifyPropertyChanged("CurrentValue");
            }
        }

        /// <summary>
        /// Copied from the float or integer node on each UpdateControlValues and used for the edit
        /// box tooltip; CheckValueBounds compares against the node's own Min and Max instead.
        /// </summary>
        public double Min
        {
            get
            {
                return _min;
            }
            set
            {
                _min = value;
                NotifyPropertyChanged("Min");
            }
        }

        public double Max
        {
            get
            {
                return _max;
            }
            set
            {
                _max = value;
                NotifyPropertyChanged("Max");
            }
        }

        /// <summary>
        /// Only integer nodes set this; float and string nodes leave the previous value in place.
        /// </summary>
        public double Increment
        {
            get
            {
                return _increment;
            }
            set
            {
                _increment = value;
                NotifyPropertyChanged("Increment");
            }
        }

        public string Unit
        {
            get
            {
                return unitLabel.Content.ToString();
            }
            set
            {
                unitLabel.Content = value;
            }
        }

        public Visibility UnitLabelVisibility
        {
            get
            {
                return unitLabel.Visibility;
            }
            set
            {
                unitLabel.Visibility = value;
            }
        }

        public Visibility EditBoxVisibility
        {
            get
            {
                return editbox.Visibility;
            }
            set
            {
                editbox.Visibility = value;
            }
        }

        /// <summary>
        /// Shares the base class's _refreshTime field; setting it here does not start or change a
        /// timer, SetRefreshTime does that.
        /// </summary>
        public override int RefreshTime
        {
            get
            {
                return _refreshTime;
            }
            set
            {
                _refreshTime = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public EditBoxControl()
        {
            // Setting DataContext to the control itself lets the XAML bindings resolve to its own
            // properties such as CurrentValue and IsEditboxEnabled.
            InitializeComponent();
            DataContext = this;
            // This timer is created but not started; it only ticks once SetRefreshTime replaces it
            // with a started one.
            _timer = new System.Windows.Forms.Timer();
            _updateWorker = new BackgroundWorker();
            // The worker handlers are attached once here; Node_Updated only starts the worker, so
            // they must exist before any node callback can arrive.
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
        }

        ~EditBoxControl()
        {
            Disconnect();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        internal EditBoxControl(EditBoxControl originalControl)
        {
            // Same setup as the default constructor, after which the settings below are copied
            // from the source control.
            InitializeComponent();
            DataContext = this;
            _timer = new System.Windows.Forms.Timer();
            _updateWorker = new BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;

            // Connect the new control to the nodemap. Copy many of the 
            // control settings from the source to the newly constructed
            // replica.

            SetMapper(originalControl.GetMapper());
            // The mapper is copied before Connect so the first value read during Connect is
            // already formatted through it; Connect throws when the node cannot be found, which
            // aborts the copy.
            Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());

            SetNameLabelBoldness(originalControl.NameLabelBoldness);
            SetVisibility(originalControl.ControlVisibility);
            SetControlID(originalControl.ControlID);

            // Min and Max are copied after Connect has overwritten them from the node, so the
            // source control's values hold until the next reload.
            SetMin(originalControl.GetMin());
            SetMax(originalControl.GetMax());

            SetControlNameLabel(originalControl.ControlNameLabel);
            SetNameLabelVisibility(originalControl.NameLabelVisibility);
            SetNameLabelBoldness(originalControl.GetNameLabelBoldness());
            try
            {
                // A failure reading or setting the tooltip is ignored so the remaining settings
                // are still copied.
                SetToolTip(originalControl.GetToolTip());
            }
            catch (Exception ex)
            {
            }
            
            SetMaximumControlSize(originalControl.GetMaximumControlSize());
            SetMinimumControlSize(originalControl.GetMinimumControlSize());
            SetControlHeight(originalControl.GetControlHeight());
            SetControlWidth(originalControl.GetControlWidth());

            // A positive refresh time starts a timer on the copy as well.
            SetRefreshTime(originalControl.GetRefreshTime());
            SetMargin(originalControl.GetMargin());
            UnitLabelVisibility = originalControl.UnitLabelVisibility;
            SetIntegerDisplay(originalControl.GetIntegerDisplay());
        }
        protected override void Dispose(bool disposing)
        {
            // The flag makes a second Dispose skip the Disconnect.
            if (!_disposed)
            {
                if (disposing)
                {
                }
                //free unmanaged resources
                Disconnect();


                _disposed = true;
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting the property notifies bindings; UpdateControlValues overwrites it on the next
        /// read of a readable float or integer node.
        /// </summary>
        public override void SetMin(double min)
        {
            Min = min;
        }

        public override void SetMax(double max)
        {
            Max = max;
        }
        
        /// <summary>
        /// A positive value becomes the Windows Forms timer Interval, which that timer reads as
        /// milliseconds, e.g. 500 refreshes twice a second; zero or less leaves any existing timer
        /// as it is.
        /// </summary>
        public override void SetRefreshTime(int seconds)
        {
            RefreshTime = seconds;
            if (_refreshTime > 0)
            {
                try
                {
                    // Each positive call builds and starts a new timer bound to timer_Tick; the
                    // previous timer is not stopped here.
                    _timer = new System.Windows.Forms.Timer();
                    _timer.Interval = _refreshTime;
                    _timer.Tick += timer_Tick;
                    _timer.Start();
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Force control to reload and display new value
        /// </summary>
        public override void Refresh()
        {
            // After Disconnect the node map is null, so timer ticks and queued dispatcher calls do
            // nothing.
            if (_nodeMap == null)
                return;

            try
            {
                // Makes CheckValueBounds and UpdateNodeValue refuse while values are being
                // reloaded.
                _initializing = true;
                // Enabled first so UpdateControlStatus can disable it again if the node has become
                // unavailable.
                editbox.IsEnabled = true;

                // Passing the current ControlNameLabel keeps the existing label instead of
                // resetting it to the node's display name.
                UpdateControlValues(
                    _nodeType,
                    _nodeMap,
                    PropertyToControl,
                    ControlNameLabel);

                UpdateControlStatus();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>
        /// Sets the unit of this node.
        /// </summary>
        public void SetUnitLabel(string unitLabel)
        {
            Unit = unitLabel;
        }

        /// <summary>
        /// Sets the unit label's visibility.
        /// </summary>
        public void SetUnitLabelVisibility(Visibility visibility)
        {
            UnitLabelVisibility = visibility;
        }

        /// <summary>
        /// Sets the edit box's visibility.
        /// </summary>
        public void SetEditBoxVisibility(Visibility visibility)
        {
            editbox.Visibility = visibility;
        }
        
        public override double GetMin()
        {
            return _min;
        }

        /// <summary>
        /// Return interface node maximum.
        /// </summary>
        public override double GetMax()
        {
            return _max;
        }

        /// <summary>
        /// Only stored; read back by GetIntegerDisplay and by the copy constructor.
        /// </summary>
        public void SetIntegerDisplay(bool status)
        {
            _integerDisplay = status;
        }

        public bool GetIntegerDisplay()
        {
            return _integerDisplay;
        }

        /// <summary>
        /// Connect a control to its property map.  The control
        /// also needs a name for use in event handling.
        /// </summary>
        public override void Connect(INodeMap nodemap, string nodename, string label = "")
        {
            // Stored before any check so UpdateControlStatus and later refreshes have the name and
            // map even when the lookup below fails.
            _propertyToControl = nodename;
            _nodeMap = nodemap;

            // With a null map or an empty name the lookup is skipped and the code below works with
            // whatever _node and _nodeType are already held.
            if (nodemap != null && nodename.Length > 0)
            {
                // The device ID is fetched once and reused as the log prefix through
                // FormatedSerialNumber.
                if (String.IsNullOrWhiteSpace(_serialNumber))
                {
                    _serialNumber = RetrieveDeviceID(nodemap);
                }

                try
                {
                    _node = nodemap.GetNode<IValue>(nodename);

                    if (_node == null)
                    {
                        throw new Exception("Feature not found");
                    }

                    // The runtime class of the returned node, not the interface, decides later
                    // which typed view and which branches are used.
                    _nodeType = _node.GetType();
                    SetToolTip(_node.ToolTip.ToString());
                    _featureAvailable = _node.IsImplemented;
                }
                catch (Exception ex)
                {
                    // On failure the control is marked unavailable and its flags updated before a
                    // new exception carrying only the node name is thrown; the original exception
                    // goes to the debug log.
                    _featureAvailable = false;
                    UpdateControlStatus();
                    log.Debug(
                        string.Format("{1}Problem fetching {0} feature.",
                        PropertyToControl,
                        FormatedSerialNumber),
                        ex); 
                    throw new Exception(string.Format("Problem connecting to {0}!",
                                                    PropertyToControl));
                }
            }

            // Held through the whole setup so no edit can be validated or written while values are
            // first loaded.
            _initializing = true;

            try
            {
                // Only float nodes can get a spinner; every other type hides it.
                if (_nodeType == typeof(Float))                 //Float Control
                {
                    if (_floatNode == null)
                    {
                        // The float view is taken here, before UpdateControlValues, because the
                        // alias check below needs it.
                        _floatNode = _node as IFloat;
                    }

                    // The alias must be available, readable and exactly of class Integer; a float
                    // node with such an alias gets a spinner whose value, step, maximum and
                    // minimum come from the alias.
                    if (_floatNode.Alias != null && _floatNode.Alias.IsAvailable && _floatNode.Alias.GetType() == typeof(Integer) && _floatNode.Alias.IsReadable)
                    {
                        _pAliasNode = _floatNode.Alias as Integer;
                        SpinButtonVisibility = Visibility.Visible;
                        spinnerControl.Value = _pAliasNode.Value;
                        spinnerControl.Change = _pAliasNode.Increment;
                        spinnerControl.Maximum = _pAliasNode.Max;
                        spinnerControl.Minimum = _pAliasNode.Min;

                        // Attached only after the initial values are set, so those assignments are
                        // not written back to the alias.
                        spinnerControl.ValueChanged += spinnerControl_ValueChanged;
                    }
                    else
                    {
                        SpinButtonVisibility = Visibility.Hidden;
                    }
                }
                else
                {
                    SpinButtonVisibility = Visibility.Hidden;
                }

                // Fills the remaining typed node field and the display; it must come before
                // RegisterGenICamCallbacks, which subscribes only to typed fields that are already
                // non-null.
                UpdateControlValues(
                    _nodeType,
                    _nodeMap,
                    _propertyToControl,
                    label);

                UpdateControlStatus();

                RegisterGenICamCallbacks();

                _featureAvailable = _node.IsImplemented;
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged and rethrown with the inner message; the
                // finally block still clears _initializing.
                log.Error(string.Format("{1}Problem accessing {0} node.", 
                    _propertyToControl, 
                    FormatedSerialNumber), 
                    ex);

                throw new Exception(
                    string.Format("Problem accessing {0} node. {1}",_propertyToControl, ex.Message));
            }
            finally
            {
                _initializing = false;
            }
        }

        public override void Disconnect()
        {
            try
            {
                //// Unregister from camera callbacks ////
                if (_floatNode != null && _callbackRegistered)
                {
                    // Unsubscribing is attempted only after RegisterGenICamCallbacks has run;
                    // errors while removing handlers are ignored so the references below are still
                    // cleared.
                    _floatNode.Updated -= Node_Updated;
                }

                if (_integerNode != null && _callbackRegistered)
                {
                    _integerNode.Updated -= Node_Updated;
                }

                if (_stringNode != null && _callbackRegistered)
                {
                    _stringNode.Updated -= Node_Updated;
                }

            }
            catch (Exception ex)
            {
            }

            // Clearing the map makes Refresh, Node_Updated and the worker completion handlers
            // return early from now on.
            _mapper = null;
            _node = null;
            _integerNode = null;
            _floatNode = null;
            _stringNode = null;

            // With the alias cleared SpinButtonVisibility reports Hidden.
            _pAliasNode = null;

            _nodeMap = null;
            base.Disconnect();
        }
        
        /// <summary>
        /// Subscribes Node_Updated to the typed view matching _nodeType; IntReg uses the integer
        /// view and StringReg the string view.
        /// </summary>
        private void RegisterGenICamCallbacks()
        {
            if (_nodeType == typeof(Float))                 //Float Control
            {
                if (_floatNode != null)
                {
                    _floatNode.Updated += Node_Updated;
                }
            }

            if ((_nodeType == typeof(Integer)) ||     //Int Control, Int Reg Control, Camera Node Control
                (_nodeType == typeof(IntReg)))
            {
                if (_integerNode != null)
                {
                    _integerNode.Updated += Node_Updated;
                }
            }

            if ((_nodeType == typeof(StringNode)) ||
                (_nodeType == typeof(StringReg)))
            {
                if (_stringNode != null)
                {
                    _stringNode.Updated += Node_Updated;
                }
            }
            // Set even when no view matched, so Disconnect still attempts the unsubscribe.
            _callbackRegistered = true;
        }

        void _updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork cancels when building the NodeStatus failed; reading e.Result after a
            // cancelled run throws, so this return must stay ahead of it.
            if (e.Cancelled)
                return;

            // The control may have been disconnected while the worker was running.
            if (_nodeMap == null)
                return;

            try
            {
                // These flags block re-entry while the result is applied: writes triggered by
                // property changes are refused and new callbacks are dropped until the finally
                // block.
                _isUpdating = true;
                _initializing = true;
                _skipCallback = true;

                NodeStatus nodestatus = (NodeStatus)e.Result;

                if (_controlNameLabel != nodestatus.NodeDisplayName)
                {
                    ControlNameLabel = nodestatus.NodeDisplayName;
                }

                // The text is reassigned only when it differs from what is shown; for readable
                // nodes this also re-enables the box before the availability checks below settle
                // the final state.
                if (nodestatus.IsReadable)
                {
                    if (_currentValue != nodestatus.CurrentStringValue)
                    {
                        IsEditboxReadOnly = false;
                        IsEditboxEnabled = true;
                        IsSpinnerControlEnabled = true;
                        CurrentValue = nodestatus.CurrentStringValue;
                    }
                }

                // Unavailable nodes are fully disabled; returning inside the try also skips the
                // Refresh after the finally block.
                if (!nodestatus.IsAvailable)
                {
                    IsEditable = false;
                    IsEditboxEnabled = false;
                    IsSpinnerControlEnabled = false;
                    return;
                }

                // Read-only nodes stay enabled but become read-only with the spinner off; this
                // return likewise skips the trailing Refresh.
                if (!nodestatus.IsWritable)
                {
                    IsEditboxReadOnly = true;
                    IsSpinnerControlEnabled = false;
                    IsEditable = false;
                    return;
                }

                // Only available, writable nodes get here and are fully enabled.
                IsEditable = true;
                IsEditboxReadOnly = false;
                IsEditboxEnabled = true;
                IsSpinnerControlEnabled = true;
            }
            catch (Exception ex)
            {
                log.Debug(
                    string.Format("{1}Problem updating label for {0} node",
                    _propertyToControl,
                    FormatedSerialNumber),
                    ex);
            }
            finally
            {
                _initializing = false;
                _skipCallback = false;
                _isUpdating = false;
            }

            //In the case of aliased resources, updating the routedTo resource does not call the pAliased's update callback.
            //In order to make sure that the UI updates reflect both aliased and aliasing resources we refresh these resources in the control.
            if (this.Dispatcher.CheckAccess() == false)
            {
                // Refresh touches UI elements, so when this handler runs off the dispatcher thread
                // the call is queued at background priority; on the dispatcher thread it runs at
                // once.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    Refresh();
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            else
                Refresh();
        }

        void _updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is the node passed to RunWorkerAsync by Node_Updated.
            INode node = e.Argument as INode;
            BackgroundWorker woker = sender as BackgroundWorker;

            // The status is gathered here on a pool thread so node reads do not block the UI.
            NodeStatus nodestatus = new NodeStatus(node, null, 2);

            if (nodestatus.ExceptionObject != null)
            {
                // Setting Cancel makes RunWorkerCompleted see Cancelled and stop before touching
                // e.Result.
                e.Cancel = true;
            }
            else
            {
                //print the new value to the log
                string CurrentValue = string.Format("Spinnaker Callback: Feature=\"{0}\"",
                       nodestatus.NodeName);

                // The value is appended only for readable nodes, e.g. Spinnaker Callback:
                // Feature="Width", Value="640".
                if (nodestatus.IsReadable)
                {
                    CurrentValue = CurrentValue + string.Format(", Value=\"{0}\"",
                        nodestatus.CurrentStringValue);
                }

                LogNodeCallback(log, nodestatus.NodeName, CurrentValue);
                
                e.Result = nodestatus;
            }
        }

        /// <summary>
        /// Handler for property change notifications.
        /// </summary>
        private void Node_Updated(INode node)
        {
            // Set while this control itself reads or writes the node, so its own changes do not
            // start a status query.
            if (_skipCallback)
                return;

            if (_nodeMap == null)
                return;

            // A callback arriving while a query runs or its result is being applied is dropped,
            // not queued; for writable nodes the Refresh at the end of that run re-reads the node
            // anyway.
            if ((_updateWorker.IsBusy) || _isUpdating)
                return;

            _updateWorker.RunWorkerAsync(node);
        }

        #region Edit Box Events
        private void editbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click selects all the text and is marked handled so the text box's own word
            // selection does not replace the selection.
            if (e.ClickCount == 2)
            {
                e.Handled = true;
                editbox.SelectAll();
            }

            // Each click records the current text as the revert value.
            BeginEdit();
        }
        #endregion

        /// <summary>
        /// Same three outcomes as the worker completion handler but read straight from the node
        /// map: missing or unavailable disables everything, not writable makes the box read-only
        /// while leaving it enabled, writable enables all. An exception leaves the flags as they
        /// were.
        /// </summary>
        private void UpdateControlStatus()
        {
            try
            {
                //Check if control's node is available at camera
                IValue getNode = _nodeMap.GetNode<IValue>(_propertyToControl);

                if (getNode == null || !getNode.IsAvailable)
                {
                    IsEditable = false;
                    IsEditboxEnabled = false;
                    IsSpinnerControlEnabled = false;
                    return;
                }

                if (!getNode.IsWritable)
                {
                    IsEditboxReadOnly = true;
                    IsSpinnerControlEnabled = false;
                    IsEditable = false;
                    return;
                }

                IsEditable = true;
                IsEditboxReadOnly = false;
                IsSpinnerControlEnabled = true;
                IsEditboxEnabled = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the controls that are attached to properties according
        /// to their type information.
        /// </summary>
        private void UpdateControlValues(Type type, INodeMap nodemap, string nodename, string namelabel = "")
        {
            // The branch is chosen by exact class; an IntReg node goes to the integer branch,
            // while any class not listed only logs an unexpected-type message and leaves the
            // display unchanged.
            if (type == typeof(Float))
            {
                try
                {
                    // Reading the node may raise its Updated event; the flag keeps Node_Updated
                    // from starting a query for it.
                    _skipCallback = true;

                    // Fetched once and kept; Disconnect clears it so a later Connect fetches it
                    // again.
                    if (_floatNode == null)
                    {
                        _floatNode = nodemap.GetNode<IFloat>(nodename);
                    }

                    if (_floatNode.IsAvailable && _floatNode.IsReadable)
                    {
                        Min = _floatNode.Min;
                        Max = _floatNode.Max;
                        if (_mapper != null)
                        {
                            CurrentValue = _mapper.FormatNodeValueToString(_propertyToControl, "", DecimalPlaces);
                        }
                        else
                        {
                            // Without a mapper the raw value is formatted with DecimalPlaces
                            // digits by NumericFormatter.
                            CurrentValue = NumericFormatter.FormatNumericToString(_floatNode.Value, DecimalPlaces);
                        }
                    }
                    else
                    {
                        CurrentValue = "N/A";
                    }

                    // An empty label falls back to the node's display name; Refresh passes the
                    // current label so it is kept.
                    ControlNameLabel = namelabel.Length == 0 ?
                        _floatNode.DisplayName : namelabel;

                    Unit = _floatNode.Unit;

                    // Keeps the spinner on the alias value after each reload without writing back
                    // to the alias.
                    SyncSpinnerValue();
                    
                    nameLabel.ToolTip = _floatNode.ToolTip;

                    try
                    {
                        // G5 with the invariant culture gives at most five significant digits,
                        // e.g. Min 0 and Max 123456 show "Min: 0, Max: 1.2346E+05".
                        editbox.ToolTip = string.Format("Min: {0}, Max: {1}",
                            Min.ToString("G5",
                            CultureInfo.InvariantCulture),
                            Max.ToString("G5",
                            CultureInfo.InvariantCulture));
                    }
                    catch (Exception ex)
                    {
                        log.Debug(
                           string.Format("{2}{1} - Problem updating tooltip. {0}",
                           ex.Message,
                           _propertyToControl,
                           FormatedSerialNumber));
                    }
                    
                }
                catch (Exception ex)
                {
                    // A read failure leaves the earlier text in place and is logged as a warning.
                    log.Warn(
                         string.Format("{2}{1} - Problem retrieving node value. {0}",
                         ex.Message,
                         _propertyToControl,
                         FormatedSerialNumber));
                }
                finally
                {
                    _skipCallback = false;
                }
            }
            else if (type == typeof(StringNode) ||
                    type == typeof(StringReg))
            {
                try
                {
                    _skipCallback = true;

                    if (_stringNode == null)
                    {
                        _stringNode = nodemap.GetNode<IString>(nodename);
                    }

                    if (_stringNode.IsAvailable && _stringNode.IsReadable)
                    {
                        if (_mapper != null)
                        {
                            CurrentValue = _mapper.FormatNodeValueToString(_propertyToControl, "", 2);
                        }
                        else
                        {
                            // Without a mapper the node's string is shown unchanged.
                            CurrentValue = _stringNode.Value.ToString();
                        }
                    }
                    else
                    {
                        CurrentValue = "N/A";
                    }

                    ControlNameLabel = namelabel.Length == 0 ?
                        _stringNode.DisplayName : namelabel;

                    nameLabel.ToolTip = _stringNode.ToolTip;

                    try
                    {
                        editbox.ToolTip = _stringNode.ToolTip;
                    }
                    catch (Exception ex)
                    {
                        log.Debug(
                           string.Format("{2}{1} - Problem updating tooltip. {0}",
                           ex.Message,
                           _propertyToControl,
                           FormatedSerialNumber));
                    }
                    
                }
                catch (Exception ex)
                {
                    log.Warn(
                        string.Format("{2}{1} - Problem retrieving node value. {0}",
                        ex.Message,
                        _propertyToControl,
                        FormatedSerialNumber));
                }
                finally
                {
                    _skipCallback = false;
                }
            }
            else if ((type == typeof(Integer)) ||     //Int Control, Int Reg Control, Camera Node Control
                (type == typeof(IntReg)))
            {

                DateTime before = DateTime.Now;

                try
                {
                    _skipCallback = true;

                    if (_integerNode == null)
                    {
                        _integerNode = nodemap.GetNode<IInteger>(nodename);
                    }

                    DateTime after = DateTime.Now;

                    if (_integerNode.IsAvailable && _integerNode.IsReadable)
                    {
                        Min = _integerNode.Min;
                        Max = _integerNode.Max;
                        Increment = _integerNode.Increment;

                        if (_mapper != null)
                        {
                            // Integer nodes use the mapper overload that also takes the node type
                            // and node map.
                            CurrentValue = _mapper.FormatNodeValueToString(_propertyToControl, type, nodemap, "", 0, 2);
                        }
                        else
                        {
                            CurrentValue = _integerNode.Value.ToString();
                        }
                    }
                    else
                    {
                        CurrentValue = "N/A";
                    }

                    ControlNameLabel = namelabel.Length == 0 ?
                        _integerNode.DisplayName : namelabel;

                    // Integer nodes show no unit, which clears any unit text left from before.
                    Unit = string.Empty;

                    nameLabel.ToolTip = _integerNode.ToolTip;

                    TimeSpan span = DateTime.Now - before;

                    try
                    {
                        editbox.ToolTip = string.Format("Min: {0}, Max: {1}",
                            Min.ToString("G5",
                            CultureInfo.InvariantCulture),
                            Max.ToString("G5",
                            CultureInfo.InvariantCulture));
                    }
                    catch (Exception ex)
                    {
                        log.Debug(
                           string.Format("{2}{1} - Problem updating tooltip. {0}",
                           ex.Message,
                           _propertyToControl,
                           FormatedSerialNumber));
                    }

                    
                }
                catch (Exception ex)
                {
                    log.Warn(
                        string.Format("{2}{1} - Problem retrieving node value. {0}",
                        ex.Message,
                        _propertyToControl,
                        FormatedSerialNumber));
                    
                    return;
                }
                finally
                {
                    _skipCallback = false;
                }
            }
            else
            {
                // Types not handled above get no display update.
                log.Debug(
                        string.Format("{1}{0} - Unexpected control type!",
                        _propertyToControl,
                        FormatedSerialNumber));
            }
        }

        /// <summary>
        /// Handler for timer events.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                Refresh();
            }
            catch (Exception ex)
            {
            }
        }

        #region Edit Box Events
        private void editbox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything on focus lets typing replace the value; BeginEdit records it as
            // the revert value.
            editbox.SelectAll();
            BeginEdit();
        }

        private void editbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _textChanged = true;
        }

        private void editbox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Nodes that are not editable are neither validated nor written on focus loss.
            if (!IsEditable)
                return;

            // Invalid or out-of-range text is reverted instead of written, e.g. 300 typed into an
            // Integer node with range 0 to 255.
            if (CheckValueBounds(editbox.Text))
            {
                EndEdit();

                // Focus moving away without a text change writes nothing.
                if (_textChanged)
                {
                    UpdateNodeValue();
                    // Re-reading shows the value the node actually holds, which may differ from
                    // the typed text.
                    UpdateControlValues(
                               _nodeType,
                               _nodeMap,
                               _propertyToControl,
                               ControlNameLabel);
                    SyncSpinnerValue();
                }

                UnfocuseControl(editbox);
            }
            else
            {
                CancelEdit();
                UnfocuseControl(editbox);
            }

            _textChanged = false;
        }

        private void editbox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter validates and writes even if the text did not change; Escape always reverts.
            if (e.Key == Key.Return)
            {
                if (CheckValueBounds(editbox.Text))
                {
                    EndEdit();
                    UpdateNodeValue();

                    UpdateControlValues(
                                _nodeType,
                                _nodeMap,
                                _propertyToControl,
                                ControlNameLabel);

                    UnfocuseControl(editbox);
                    SyncSpinnerValue();
                }
                else
                {
                    CancelEdit();
                    UnfocuseControl(editbox);
                }
            }
            else if (e.Key == Key.Escape)
            {
                CancelEdit();
                UnfocuseControl(editbox);
            }
        }

        public void BeginEdit()
        {
            // For numeric nodes only numeric text is remembered; with text such as "N/A" the
            // previous number stays as the revert value. String nodes keep their text.
            if (_stringNode != null)
            {
                _oldStringValue = editbox.Text;
            }

            double resultValue = 0;
            if (Double.TryParse(editbox.Text, out resultValue))
            {
                _oldValue = resultValue;
            }
        }

        public void CancelEdit()
        {
            // String nodes revert to the text remembered when editing began; other nodes revert
            // to the last parsed number.
            if (_stringNode != null && _oldStringValue != null)
            {
                editbox.Text = _oldStringValue;
                return;
            }
            editbox.Text = _oldValue.ToString();
        }

        /// <summary>
        /// Called once the text has passed CheckValueBounds, so the accepted number becomes the
        /// value a later Escape or failed check restores.
        /// </summary>
        public void EndEdit()
        {
            double resultValue = 0;
            if (Double.TryParse(editbox.Text, out resultValue))
            {
                _oldValue = resultValue;
            }
        }

        private bool CheckValueBounds(string input)
        {
            // Returns false while values load so nothing is judged against half-loaded data; only
            // exact Integer and Float nodes are checked, so IntReg, string and non-writable nodes
            // always pass.
            if (_initializing)
                return false;

            bool result = true;

            if (_nodeType == typeof(Integer))
            {
                try
                {
                    if ((_integerNode != null) && (_integerNode.IsWritable))
                    {
                        string valueString;
                        // The mapper may turn display text into the node's own format before it is
                        // parsed.
                        if (_mapper != null)
                        {
                            valueString = _mapper.ConvertStringToNodeFormat(_propertyToControl, input);
                        }
                        else
                        {
                            valueString = input;
                        }

                        //Add hex detecttion
                        if (valueString.ToLower().Contains("0x"))
                        {
                            // Convert.ToInt64 with base 16 accepts the 0x prefix, e.g. "0x1F"
                            // becomes "31" and is then range-checked.
                            valueString = Convert.ToInt64(valueString, 16).ToString();
                        }

                        Int64 nodeValue = 0;
                        if (Int64.TryParse(valueString, out nodeValue))
                        {
                            // Compared with the node's live Min and Max rather than the cached
                            // properties; with range 0 to 255, "300" fails here and is logged.
                            if (nodeValue < _integerNode.Min)
                            {
                                result = false;
                                log.Warn(string.Format("{3}{2} - {0} is below minimum range of {1}.",
                                         valueString, _integerNode.Min, _propertyToControl, FormatedSerialNumber));
                            }
                            else if (nodeValue > _integerNode.Max)
                            {
                                result = false;
                                log.Warn(string.Format("{3}{2} - {0} is above maximum range of {1}.",
                                         valueString, _integerNode.Max, _propertyToControl, FormatedSerialNumber));
                            }
                        }
                        else
                        {
                            // Text that is not an integer after mapping fails the check.
                            result = false;
                            log.Warn(string.Format("{2}{1} - Invalid Input: {0}", input, _propertyToControl, FormatedSerialNumber));
                        }
                    }
                }
                catch
                {
                    //this is okay, may be numeric value like 32kHz that
                    //doesn't convert to Int64
                }
            }
            else if (_nodeType == typeof(Float))
            {
                try
                {
                    if ((_floatNode != null) && (_floatNode.IsWritable))
                    {
                        string valueString;
                        if (_mapper != null)
                        {
                            valueString = _mapper.ConvertStringToNodeFormat(_propertyToControl, input);
                        }
                        else
                        {
                            valueString = input;
                        }

                        //Add hex detecttion
                        if (valueString.ToLower().Contains("0x"))
                        {
                            // The prefix is stripped and the rest read as hex, e.g. "0x10" becomes
                            // "16" before the range check.
                            valueString = valueString.ToLower().Replace("0x", "");
                            valueString = Convert.ToInt64(valueString, 16).ToString();
                        }

                        double nodeValue = 0;
                        // double.TryParse uses the current culture, so the decimal separator
                        // follows the system settings.
                        if (double.TryParse(valueString, out nodeValue))
                        {
                            if (nodeValue < _floatNode.Min)
                            {
                                result = false;
                                log.Warn(string.Format("{3}{2} - {0} is below minimum range of {1}.",
                                         valueString, _floatNode.Min, _propertyToControl, FormatedSerialNumber));
                            }
                            else if (nodeValue > _floatNode.Max)
                            {
                                result = false;
                                log.Warn(string.Format("{3}{2} - {0} is above maximum range of {1}.",
                                         valueString, _floatNode.Max, _propertyToControl, FormatedSerialNumber));
                            }
                        }
                        else
                        {
                            result = false;
                            log.Warn(string.Format("{2}{1} - Invalid Input: {0}", input, _propertyToControl, FormatedSerialNumber));
                        }
                    }
                }
                catch (Exception ex_float)
                {
                    //this is okay, may be numeric value like 32kHz that
                    //doesn't convert to Int64
                }
            }

            // An exception inside either branch leaves result true, so such text is allowed
            // through to UpdateNodeValue.
            return result;
        }

        /// <summary>
        /// Updates the underlying property methods with data
        /// from the UI.  The componenet in nodemap has already
        /// be checked for null pointer.
        /// </summary>
        private bool UpdateNodeValue()
        {
            // Nothing is written during initialization or a refresh; false tells the caller no
            // write happened.
            if (_initializing)
                return false;

            bool result = true;

            if ((_nodeType == typeof(Integer)) ||     //Int Control, Int Reg Control, Camera Node Control
                (_nodeType == typeof(IntReg)))
            {
                try
                {
                    _skipCallback = true;

                    // A non-writable integer node writes nothing but still has its value re-read
                    // below.
                    if ((_integerNode != null) && (_integerNode.IsWritable))
                    {
                        string valueString = editbox.Text;

                        if (_mapper != null)
                        {
                            valueString = _mapper.ConvertStringToNodeFormat
                                (_propertyToControl, valueString);
                        }

                        // Same hex handling as CheckValueBounds: "0x1F" is written as 31.
                        if (valueString.ToLower().Contains("0x"))
                        {
                            valueString = Convert.ToInt64(valueString, 16).ToString();
                        }

                        Int64 nodeValue = 0;

                        // The raw text is logged before parsing, so even text that then fails to
                        // parse is logged.
                        LogNodeUpdateAction(log, _integerNode, editbox.Text);

                        if (Int64.TryParse(valueString, out nodeValue))
                        {
                            _integerNode.Value = nodeValue;
                        }
                        else
                        {
                            // The text falls back to the last accepted number, but the read below
                            // then replaces it with the node's actual value.
                            CurrentValue = _oldValue.ToString();

                            log.Error(string.Format("Node {0}: can't convert string {1} to long",
                                        _propertyToControl, valueString));
                        }
                    }
                    else
                    {
                        result = false;
                    }

                    // The display always ends on what the node reports, so a value the device
                    // adjusted is shown as stored.
                    if (_mapper != null)
                    {
                        CurrentValue = _mapper.FormatNodeValueToString(_propertyToControl, "", 2);
                    }
                    else
                    {
                        CurrentValue = _integerNode.Value.ToString();
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    // Clearing focus after a failed write ends the edit.
                    UnfocuseControl(this);

                    log.Error(
                            string.Format("{2}{1} - Problem updating node value. {0}",
                            ex.Message,
                            _propertyToControl,
                            FormatedSerialNumber));
                }
                finally
                {
                    _skipCallback = false;
                }
            }
            else if ((_nodeType == typeof(StringNode)) ||
                (_nodeType == typeof(StringReg)))
            {
                try
                {
                    _skipCallback = true;

                    if ((_stringNode != null) && (_stringNode.IsWritable))
                    {
                        string valueString = editbox.Text;

                        if (_mapper != null)
                        {
                            valueString = _mapper.ConvertStringToNodeFormat
                                (_propertyToControl, valueString);
                        }

                        LogNodeUpdateAction(log, _stringNode, editbox.Text);

                        // Strings are written without parsing or bounds checks.
                        _stringNode.Value = valueString;

                        if (_mapper != null)
                        {
                            CurrentValue = _mapper.FormatNodeValueToString(_propertyToControl, "", 2);
                        }
                        else
                        {
                            CurrentValue = _stringNode.Value.ToString();
                        }
                    }
                    else
                    {
                        log.Warn(string.Format("{1}{0} node is currently not writable.", 
                            _propertyToControl,
                            FormatedSerialNumber));
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    UnfocuseControl(this);

                    log.Error(
                            string.Format("{1}{0} - Problem updating node value.",
                            _propertyToControl,
                            FormatedSerialNumber), ex);
                }
                finally
                {
                    _skipCallback = false;
                }
            }
            else if (_nodeType == typeof(Float))
            {
                try
                {
                    _skipCallback = true;

                    if ((_floatNode != null) && (_floatNode.IsWritable))
                    {
                        string valueString;

                        // Here the hex prefix is removed before the mapper runs, unlike the
                        // integer path.
                        if (editbox.Text.ToLower().Contains("0x"))
                        {
                            valueString = editbox.Text.ToLower().Replace("0x", "");
                        }
                        else
                        {
                            valueString = editbox.Text;
                        }

                        if (_mapper != null)
                        {
                            valueString = _mapper.ConvertStringToNodeFormat
                                (_propertyToControl, valueString);
                        }

                        float nodeValue = 0;
                        // Parsed as single precision and then stored in the node, e.g. "1.5"
                        // becomes 1.5.
                        if (float.TryParse(valueString, out nodeValue))
                        {
                            // The write is logged only when the text parses, unlike the integer
                            // path.
                            LogNodeUpdateAction(log, _floatNode, editbox.Text);
                            _floatNode.Value = nodeValue;
                        }
                        else
                        {
                            CurrentValue = _oldValue.ToString();
                            log.Error(string.Format("Node {0}: can't convert string {1} to long",
                                        _propertyToControl, valueString));
                        }

                        if (_mapper != null)
                        {
                            CurrentValue = _mapper.FormatNodeValueToString(_propertyToControl, "", 2);
                        }
                        else
                        {
                            CurrentValue = _floatNode.Value.ToString();
                        }
                    }
                    else
                    {
                        log.Warn(string.Format("{1}{0} node is currently not writable.",
                            _propertyToControl,
                            FormatedSerialNumber));
                        result = false;
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    UnfocuseControl(this);

                    log.Error(
                                    string.Format("{1}{0} - Problem updating node value. {0}",
                                    _propertyToControl,
                                    FormatedSerialNumber), ex);
                }
                finally
                {
                    _skipCallback = false;
                }
            }

            // Dependent controls are refreshed after every attempt, including refused or failed
            // writes.
            if (_dependencyControlList != null && _dependencyControlList.Count > 0)
            {
                _dependencyControlList.Refresh();
            }

            return result;
        }

        #endregion

        public override Orientation ContentOrientation
        {
            get
            {
                // Reads and writes the root layout's orientation directly; there is no backing
                // field.
                return rootLayout.Orientation;
            }
            set
            {
                rootLayout.Orientation = value;
            }
        }

        public void SetContentOrientation(Orientation newOrientation)
        {
            ContentOrientation = newOrientation;
        }

        /// <summary>
        /// Returns current content alignment.
        /// </summary>
        public Orientation GetContetntOrientation()
        {
            return ContentOrientation;
        }

        private void SyncSpinnerValue()
        {
            // Nothing happens without a readable alias; otherwise the handler is detached while
            // the alias value is copied in, so a spinner change caused by this assignment is not
            // written back to the alias.
            if ((_pAliasNode != null) && (_pAliasNode.IsReadable))
            {
                spinnerControl.ValueChanged -= spinnerControl_ValueChanged;
                SpinnerValue = _pAliasNode.Value;
                spinnerControl.ValueChanged += spinnerControl_ValueChanged;
            }
        }

        private void spinnerControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks on the spinner are marked handled so they do not travel further.
            e.Handled = true;
        }

        private void spinnerControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // On a double-click the value is first synced from the alias and then stepped by
            // exactly one, not by the alias increment, when the click lands on the rectangle named
            // UpRect or DownRect.
            if (e.ClickCount == 2)
            {
                e.Handled = true;
                object s = e.OriginalSource;

                if (s != null)
                {
                    // Exact class check; clicks on other elements are only marked handled.
                    if (s.GetType() == typeof(System.Windows.Shapes.Rectangle))
                    {
                        System.Windows.Shapes.Rectangle rect = s as System.Windows.Shapes.Rectangle;
                        if (rect == null)
                            return;

                        SyncSpinnerValue();

                        if (rect.Name == "UpRect")
                        {
                            SpinnerValue++;
                        }
                        else if (rect.Name == "DownRect")
                        {
                            SpinnerValue--;
                        }
                    }
                }

            }
        }

        void _aliasNodeUpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_nodeMap == null)
                return;

            try
            {
                _skipCallback = true;
                _initializing = true;

                NodeStatus nodestatus = (NodeStatus)e.Result;

                if (!nodestatus.IsAvailable || !nodestatus.IsReadable)
                {
                    return;
                }

                Type type = nodestatus.NodeType;

                if ((type == typeof(Integer)) ||     //Int Control, Int Reg Control, Camera Node Control
                (type == typeof(IntReg)))
                {
                    if (_spinnerValue != (long)nodestatus.CurrentValue)
                    {
                        SpinnerValue = (long)nodestatus.CurrentValue;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                _skipCallback = false;
                _initializing = false;
            }
        }

        private void spinnerControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // Set while the control itself changes the spinner, so those changes are not sent to
            // the alias.
            if (_skipCallback)
                return;

            if (_pAliasNode != null)
            {
                try
                {
                    // A non-writable alias leaves the spinner change unsent; write errors are
                    // logged at debug level.
                    if (_pAliasNode.IsWritable)
                    {
                        // The SpinnerValue property is written, not e.NewValue.
                        _pAliasNode.Value = SpinnerValue;
                    }
                }
                catch (Exception ex)
                {
                    log.Debug(
                    string.Format("{1}Problem updating pAlias \"{2}\" for {0} node.",
                    _propertyToControl,
                    FormatedSerialNumber,
                    _pAliasNode.Name),
                    ex);
                }
            }
        }

        private void UnfocuseControl(UIElement element)
        {
            // Clears logical focus within the element's focus scope and then keyboard focus, which
            // ends editing in the box; the argument only selects the scope.
            DependencyObject parent = FocusManager.GetFocusScope(element);
            FocusManager.SetFocusedElement(parent, null);
            Keyboard.ClearFocus();
        }
    }
}
