/*
 * Shows one camera feature as a read-only name label and value text, with the unit added to float
 * values. Connect looks up the node in a node map, subscribes LabelControlNode_Updated to its
 * Updated event according to its concrete type, and fills the label once through
 * UpdateLabelDisplay. Each camera callback starts a BackgroundWorker whose DoWork builds a
 * NodeStatus and logs it; RunWorkerCompleted then applies the name, unit and value, raises
 * OnControlUpdated and calls Refresh. An optional WinForms timer also calls Refresh. The
 * _isUpdating and _initializing flags are shared by these paths, and Disconnect must run before
 * the node map goes away so the event handlers are removed.
 */
using SpinnakerNET;
using SpinnakerNET.GenApi;

using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using Timer = System.Windows.Forms.Timer;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    public sealed partial class LabelControl : BaseClass
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LabelControl));

        /// <summary>
        /// Signature of OnControlUpdated, which receives the node whose callback produced the
        /// update.
        /// </summary>
        public delegate void ControlUpdated(INode node);

        /// <summary>
        /// Raised only from RunWorkerCompleted, after a background update has been applied, and
        /// never from Connect or a timer refresh.
        /// </summary>
        public event ControlUpdated OnControlUpdated;

        /// <summary>
        /// Node found by Connect, used to choose the branches in the register, unregister and
        /// display helpers by its concrete runtime type.
        /// </summary>
        private IValue _node;
        private IFloat _floatNode;
        private IInteger _integerNode;
        private IEnum _enumNode;
        private IString _stringNode;
        private string _contentLabel;
        private BackgroundWorker _updateWorker;
        /// <summary>
        /// Unit text added after the value with one space between them; while it is empty, nothing
        /// is added.
        /// </summary>
        private string _unit = "";

        /// <summary>
        /// Text shown as the feature value; each set raises a change notification for
        /// "ContentLabel" so anything bound to it updates.
        /// </summary>
        public string ContentLabel
        {
            get
            {
                return _contentLabel;
            }
            set
            {
                _contentLabel = value;
                NotifyPropertyChanged("ContentLabel");
            }
        }

        /// <summary>
        /// Passes straight through to the content element; Connect collapses it when the control
        /// has no node and shows only a name label.
        /// </summary>
        public Visibility ContentVisibility
        {
            get
            {
                return content.Visibility; 
            }
            set
            {
                content.Visibility = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LabelControl()
        {
            InitializeComponent();

            // The timer is only created here and is not started; SetRefreshTime starts one when
            // given a positive value.
            _timer = new Timer();
            ContentLabel = "";         
            _updateWorker = new BackgroundWorker();

            #region callback for update
            // Both handlers must be attached before any node callback can call RunWorkerAsync.
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
            #endregion
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        internal LabelControl(LabelControl originalControl)
        {
            InitializeComponent();

            _timer = new Timer();
            ContentLabel = "";

            _updateWorker = new BackgroundWorker();

            #region callback for update
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
            #endregion

            // Connect control to related feature
            SetMapper(originalControl.GetMapper());
            // Connecting to the same node map and feature gives the copy its own camera callback
            // and starts it with the current value.
            Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());

            // Clone properties
            SetNameLabelBoldness(originalControl.NameLabelBoldness);
            SetVisibility(originalControl.GetVisibility());
            SetControlID(originalControl.GetControlID());
            SetMin(originalControl.GetMin());
            SetMax(originalControl.GetMax());
            SetControlNameLabel(originalControl.ControlNameLabel);
            SetNameLabelVisibility(originalControl.NameLabelVisibility);
            SetNameLabelBoldness(originalControl.GetNameLabelBoldness());
            // A failure to copy the tooltip is ignored so the rest of the properties are still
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
            // Starts the copy's own timer when the original's refresh time is positive.
            SetRefreshTime(originalControl.GetRefreshTime());
            SetMargin(originalControl.GetMargin());
            ContentVisibility = originalControl.ContentVisibility;
        }

        private bool _disposed = false;

        #region Overrides
        /// <summary>
        /// Disconnect runs whether or not disposing is true, and _disposed makes sure it runs only
        /// once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing) { }
                Disconnect();
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the refresh rate of the control
        /// </summary>
        public override void SetRefreshTime(int seconds)
        {
            // A value of zero or less is stored but starts no timer.
            _refreshTime = seconds;

            if (_refreshTime > 0)
            {
                try
                {
                    // Each positive call builds a new timer whose ticks go to timer_Tick and then
                    // to Refresh; the value is used as the Interval without conversion.
                    _timer = new Timer();
                    _timer.Interval = _refreshTime;
                    _timer.Tick += this.timer_Tick;
                    _timer.Start();
                }
                catch (Exception) { }
            }
        }

        public override void Connect(INodeMap nodemap, string nodename, string namelabel = "")
        {
            // Without a node map or feature name the control works in label-only mode, handled in
            // the else branch.
            if (nodemap != null && nodename != null && nodename.Length > 0)
            {
                // Retrieve Device ID
                if (string.IsNullOrWhiteSpace(_serialNumber))
                    _serialNumber = RetrieveDeviceID(nodemap);
                // Retrieve node
                try
                {
                    // If this lookup throws, the error is only logged and _node keeps the value it
                    // already had.
                    _node = nodemap.GetNode<IValue>(nodename);

                    if (_node == null)
                    {
                        _featureAvailable = false;
                        // Throwing into the local catch logs the problem and skips storing the
                        // node map and feature name.
                        throw new Exception("Feature not found");
                    }

                    // Store params
                    _nodeMap = nodemap;
                    _propertyToControl = nodename;
                }
                catch (Exception exception)
                {
                    log.Debug(string.Format("{0}Problem accessing {1}.", FormatedSerialNumber, nodename), exception);
                }

                if (_node != null)
                {
                    try
                    {
                        // Set while the callback is registered and the first display is filled,
                        // and cleared in finally even on failure.
                        _initializing = true;
                        _nodeType = _node.GetType();

                        // Register camera update callback function
                        RegisterGeniCamCallback(nodemap, nodename, _node);

                        // Initial controls update
                        UpdateLabelDisplay(nodemap, nodename, _node);

                        // Set tooltip
                        SetToolTip(_node.ToolTip.ToString());
                        _featureAvailable = _node.IsImplemented;
                    }
                    catch (Exception exception)
                    {
                        log.Debug(string.Format("{1}Problem accessing {0} node.", _propertyToControl,
                                FormatedSerialNumber), exception);
                        // After logging, a new exception is thrown so the caller can see that
                        // setting up the node failed.
                        throw new Exception(string.Format("Problem accessing {0} node", _propertyToControl));
                    }
                    finally
                    {
                        _initializing = false; // Controls event handling
                    }
                }
                else
                {
                    _featureAvailable = false;
                }
             }
             else
            {
                // In label-only mode the given name is shown, the value area is hidden, and the
                // feature still counts as available.
                ControlNameLabel = namelabel;
                SetControlNameLabel(_controlNameLabel);
                content.Visibility = Visibility.Collapsed;
                _featureAvailable = true;
            }
        }

        public override void Disconnect()
        {
            try
            {
                // Must run before the fields are cleared, because the helper needs the node and
                // the typed node references to remove the handlers.
                UnregisterGeniCamCallback(NodeMap, PropertyToControl, _node);
                _node = null;
                _floatNode = null;
                _integerNode = null;
                _boolNode = null;
                _mapper = null;
                _nodeMap = null;
                base.Disconnect();
            }
            catch (Exception) { }
        }
        #endregion

        #region Helper functions

        /// <summary>
        /// Removes the handler that RegisterGeniCamCallback added, using the same concrete-type
        /// dispatch; it does nothing unless _callbackRegistered is set and the typed reference
        /// exists.
        /// </summary>
        private void UnregisterGeniCamCallback(INodeMap nodemap, string nodename, IValue node)
        {
            // Check input
            if (nodemap == null || node == null)
                return;

            // Get GenApi Node type
            Type nodetype = node.GetType();

            if (nodetype == typeof(Float))
            {
                if ((_floatNode != null) && (_callbackRegistered))
                {
                    _floatNode.Updated -= LabelControlNode_Updated;
                }
            }
            else if (nodetype == typeof(Integer))
            {
                if ((_integerNode != null) && (_callbackRegistered))
                {
                    _integerNode.Updated -= LabelControlNode_Updated;
                }
            }
            else if (nodetype == typeof(BoolNode))
            {
                if ((_boolNode != null) && (_callbackRegistered))
                {
                    _boolNode.Updated -= LabelControlNode_Updated;
                }
            }
            else if (nodetype == typeof(Enumeration))
            {
                if ((_enumNode != null) && (_callbackRegistered))
                {
                    _enumNode.Updated -= LabelControlNode_Updated;
                }
            }
            else if (nodetype == typeof(StringNode))
            {
                if ((_stringNode != null) && (_callbackRegistered))
                {
                    _stringNode.Updated -= LabelControlNode_Updated;
                }
            }
        }

        /// <summary>
        /// Gets the typed interface for the node's concrete type, stores it in the matching field,
        /// and subscribes LabelControlNode_Updated to its Updated event; Integer and IntReg both
        /// use the integer field.
        /// </summary>
        private void RegisterGeniCamCallback(INodeMap nodemap, string nodename, IValue node)
        {
            Type nodetype = node.GetType();

            if (nodetype == typeof(Float))
            {
                _floatNode = nodemap.GetNode<IFloat>(nodename);
                _floatNode.Updated += LabelControlNode_Updated;
            }
            else if (nodetype == typeof(Integer) || nodetype == typeof(IntReg))
            {
                _integerNode = nodemap.GetNode<IInteger>(nodename);
                _integerNode.Updated += LabelControlNode_Updated;
            }
            else if (nodetype == typeof(BoolNode))
            {
                _boolNode = nodemap.GetNode<IBool>(nodename);
                _boolNode.Updated += LabelControlNode_Updated;
            }
            else if (nodetype == typeof(Enumeration))
            {
                _enumNode = nodemap.GetNode<Enumeration>(nodename);
                _enumNode.Updated += LabelControlNode_Updated;
            }
            else if (nodetype == typeof(StringNode))
            {
                _stringNode = nodemap.GetNode<StringNode>(nodename);
                _stringNode.Updated += LabelControlNode_Updated;
            }

            // This flag is set even when the type matched none of the branches and no handler was
            // added.
            _callbackRegistered = true;
        }

        #endregion

        internal override CameraControlCollection GetDependencyControls()
        {
            // A label has no dependent controls, and it returns null rather than an empty
            // collection.
            return null;
        }

        #region EventHandler
        /// <summary>
        /// Each tick reads the node again through Refresh, on top of any camera callbacks.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            Refresh();
        }

        private void _updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first so an early return cannot leave callbacks blocked.
            _isUpdating = false;
            // Cancelled means DoWork found an exception in the NodeStatus, so nothing is applied.
            if (e.Cancelled) return;
            
            // A Disconnect that finished while the worker ran leaves _nodeMap null, and then the
            // result is dropped.
            if (_nodeMap == null)
                return;

            try
            {
                _isUpdating = true;
                _initializing = true;

                NodeStatus nodestatus = (NodeStatus)e.Result;
                // Control name updated
                if (ControlNameLabel != nodestatus.NodeDisplayName)
                {
                    SetControlNameLabel(nodestatus.NodeDisplayName);
                }

                // Unit updated
                if (_unit != nodestatus.Unit)
                {
                    _unit = nodestatus.Unit;
                }

                // Current Value updated
                if (nodestatus.IsReadable && ContentLabel != nodestatus.CurrentStringValue)
                {
                    string newvalue = nodestatus.CurrentStringValue;
                    // Example: the value "12.5" with unit "ms" gives "12.5 ms"; with an empty unit
                    // it stays "12.5".
                    ContentLabel = newvalue + string.Format("{0}", _unit.Length > 0 ? " " + _unit : "");
                }

                if (OnControlUpdated != null)
                {
                    OnControlUpdated(nodestatus.CurrentNode);
                }
            }
            catch (Exception exception)
            {
                log.Debug(string.Format("{1}Problem updating label for {0} node", _propertyToControl,
                                FormatedSerialNumber), exception);
            }
            finally
            {
                _initializing = false;
                _isUpdating = false;
            }

            // Display updates in UI thread
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(() =>
                {
                    Refresh();
                }
                ));
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Runs off the UI thread; it only reads the node into a NodeStatus and logs it, and leaves
        /// all UI changes to RunWorkerCompleted.
        /// </summary>
        private void _updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _isUpdating = true;     
            var node = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;
            NodeStatus nodestatus = new NodeStatus(node, _mapper, 2);

            // A NodeStatus that holds an exception cancels the job, so the completed handler skips
            // it.
            if (nodestatus.ExceptionObject != null)
            {
                e.Cancel = true;
                return;
            }

            // Log callbacks 
            string logmessage = String.Format("Spinnaker Callback: Feature=\"{0}\"",nodestatus.NodeName);
            if (nodestatus.IsReadable)
            {
                logmessage += string.Format(", Value=\"{0}\"", nodestatus.CurrentStringValue);
            }
            // The logged message has the feature name, and the value only when the node is
            // readable.
            LogNodeCallback(log, nodestatus.NodeName, logmessage);
            // The status is passed back as the result, which RunWorkerCompleted casts back to
            // NodeStatus.
            e.Result = nodestatus;
        }

        /// <summary>
        /// Handler for the node's Updated event, subscribed by RegisterGeniCamCallback.
        /// </summary>
        private void LabelControlNode_Updated(INode node)
        {
            if (_nodeMap == null)
                return;

            // Callbacks that arrive during an update are dropped rather than queued; the Refresh
            // at the end of that update shows the newest value.
            if (_updateWorker.IsBusy || _isUpdating)
                return;

            // Update Label display
            _updateWorker.RunWorkerAsync(node);
        }
        #endregion

        #region Helper functions

        /// <summary>
        /// Update the control display
        /// </summary>
        private void UpdateLabelDisplay(INodeMap nodemap, string nodename, IValue node)
        {
            // Check inputs
            if (nodemap == null || nodename.Length == 0)
                return;

            // Get SFNC Node type
            Type nodetype = node.GetType();

            if (nodetype == typeof (Float))
            {
                if (_floatNode == null)
                {
                    _floatNode = nodemap.GetNode<IFloat>(nodename);
                }

                // Update label display
                SetControlNameLabel(_floatNode.DisplayName);
                _unit = _floatNode.Unit;

                // If current values are readable
                if (!_floatNode.IsReadable)
                    return;

                string newvalue = "";
                if (_mapper != null)
                {
                    // When a mapper is set, it formats the value; otherwise NumericFormatter
                    // formats the raw float with DecimalPlaces.
                    newvalue = _mapper.FormatNodeValueToString(_propertyToControl, "", DecimalPlaces);
                }
                else
                {
                    newvalue = NumericFormatter.FormatNumericToString(_floatNode.Value, DecimalPlaces);
                }

                ContentLabel = newvalue + string.Format("{0}", _unit.Length > 0 ? " " + _unit : "");
            }
            else if (nodetype == typeof (Integer) || nodetype == typeof (IntReg))
            {
                if (_integerNode == null)
                {
                    _integerNode = nodemap.GetNode<IInteger>(nodename);
                }

                // Update label display
                SetControlNameLabel(_integerNode.DisplayName);

                // If current values are readable
                if (!_integerNode.IsReadable)
                    return;

                // Integer values get no unit suffix, unlike floats.
                if (_mapper != null)
                    ContentLabel = _mapper.FormatNodeValueToString(_propertyToControl, "", 2);
                else
                    ContentLabel = _integerNode.Value.ToString();
            }
            else
            {
                if (_node == null)
                {
                    _node = _nodeMap.GetNode<IValue>(nodename);
                }

                // Update label display
                SetControlNameLabel(_node.DisplayName);

                // If current values are readable
                if (!_node.IsReadable)
                    return;

                // For other node types the value text changes only when a mapper is set; without
                // one, ContentLabel keeps its old text.
                if (_mapper != null)
                    ContentLabel = _mapper.FormatNodeValueToString(_propertyToControl, "", 2);
            }
        }
        #endregion

        /// <summary>
        /// Reads the node again on the calling thread; any error is logged as a warning instead of
        /// being thrown.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // Held true for the whole update and cleared in finally.
                _initializing = true;

                // Updates content label
                UpdateLabelDisplay(_nodeMap, _propertyToControl, _node);
            }
            catch (Exception exception)
            {
                log.Warn(string.Format("{1}Problem retrieving new value from {0} node", _propertyToControl,
                                FormatedSerialNumber), exception);              
            }
            finally
            {
                _initializing = false;
            }
        }

        
    }
}
