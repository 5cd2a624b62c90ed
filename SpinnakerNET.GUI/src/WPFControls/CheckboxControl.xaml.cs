using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SpinnakerNET.GUI.WPFControls;
using SpinnakerNET.GenApi;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    public sealed partial class CheckboxControl : BaseClass
    {
        private readonly ILog log = LogManager.GetLogger(typeof(CheckboxControl));
        private bool _labelAppearLeft = false;
        /// <summary>
        /// True while the control writes to the checkbox or the node, so the node's Updated
        /// callback does not start a read for the control's own change.
        /// </summary>
        private bool _skipCallback = false;
        #region Properties

        public bool LabelAppearLeft
        {
            get
            {
                return _labelAppearLeft;
            }

            set
            {
                _labelAppearLeft = value;
                if (value)
                {
                    checkbox.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                }
                else
                {
                    checkbox.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                }
            }
        }
        #endregion
        private bool _disposed = false;

        private BackgroundWorker _updateWorker = null;
        /// <summary>
        /// Constructor
        /// </summary>
        public CheckboxControl()
        {
            InitializeComponent();
            // The control binds to itself, so XAML bindings resolve against its own properties.
            this.DataContext = this;
            _timer = new System.Windows.Forms.Timer();
            _dependencyStringList = new List<string>();
            _dependencyControlList = new CameraControlCollection();
            _updateWorker = new BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// The finalizer detaches the node callback in case Dispose was never called; Disconnect
        /// swallows any error.
        /// </summary>
        ~CheckboxControl()
        {
            this.Disconnect();
        }
        /// <summary>
        /// Make a copy of the input control
        /// </summary>
        /// <param name="originalControl"></param>
        internal CheckboxControl(CheckboxControl originalControl)
        {
            InitializeComponent();
            this.DataContext = this;
            _timer = new System.Windows.Forms.Timer();
            _updateWorker = new BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
            SetMapper(originalControl.GetMapper());
            // Connect throws for a missing or non-Bool node, so copying such a control throws too.
            Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());
            SetNameLabelBoldness(originalControl.NameLabelBoldness);
            SetVisibility(originalControl.ControlVisibility);
            SetControlID(originalControl.ControlID);
            SetMin(originalControl.GetMin());
            SetMax(originalControl.GetMax());
            SetControlNameLabel(originalControl.ControlNameLabel);
            SetNameLabelVisibility(originalControl.GetNameLabelVisibility());
            SetNameLabelBoldness(originalControl.GetNameLabelBoldness());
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

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose of object state here
                    Disconnect();
                }

                _disposed = true;
            }

            // Call the base class dispose method
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method regulates refresh time for this control.
        /// If the value is greater than 0, a timer refreshes the control at that interval.
        /// </summary>
        /// <param name="seconds"></param>
        public override void SetRefreshTime(int seconds)
        {
            // An interval of zero or less stores the value but starts no timer, and does not stop
            // a timer already running.
            _refreshTime = seconds;
            if (_refreshTime > 0)
            {
                try
                {
                    // Each positive call creates and starts a new timer; earlier timers keep
                    // ticking because they are neither stopped nor unhooked.
                    _timer = new System.Windows.Forms.Timer();
                    // Forms Timer.Interval is in milliseconds, so the value is used as
                    // milliseconds despite the parameter name: 1000 means one second.
                    _timer.Interval = _refreshTime;
                    _timer.Tick += timer_Tick;
                    _timer.Start();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Refresh the control by reading the node value and updating the control status.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // Both _initializing and _skipCallback suppress the Checked and Unchecked
                // handlers, so showing the camera value never writes it back to the camera.
                _initializing = true;
                // If the node is not available, the checkbox will return null
                if ((_boolNode != null) && (_boolNode.IsReadable))
                {
                    if (checkbox.IsChecked != _boolNode.Value)
                    {
                        _skipCallback = true;
                        checkbox.IsChecked = _boolNode.Value;
                        _skipCallback = false;
                    }
                }
                else
                {
                    _skipCallback = true;
                    // An unreadable node shows the indeterminate state rather than a stale true or
                    // false.
                    checkbox.IsChecked = null;
                    _skipCallback = false;
                }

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
        /// Use this method to change the name displayed on the control. If no value is provided, current value will be used.
        /// </summary>
        /// <param name="namelabel">The name to be show on control</param>
        public override void SetControlNameLabel(string namelabel)
        {
            // Null keeps the current label; an empty string takes the node's DisplayName, but only
            // once connected.
            if (namelabel == null)
            {
                return;
            }
            else if (namelabel.Length > 0)
            {
                ControlNameLabel = namelabel;
            }
            else
            {
                if (_boolNode != null)
                {
                    ControlNameLabel = _boolNode.DisplayName;
                }
            }
        }

        public override void SetNameLabelVisibility(Visibility visibility)
        {
            if (visibility == Visibility.Collapsed || visibility == Visibility.Hidden)
            {
                // The checkbox content doubles as its name label, so hiding the label clears the
                // text.
                this.checkbox.Content = string.Empty;
            }
            else
            {
                this.checkbox.Content = _controlNameLabel;
            }
        }

        public override Visibility GetNameLabelVisibility()
        {
            // Visible is inferred from non-empty content, so a label that is empty but visible
            // reads back as Collapsed. Content is set only by SetNameLabelVisibility, so ToString
            // throws if it never ran.
            if (this.checkbox.Content.ToString().Length > 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Function to Connect Checkbox Control to a BOOL Node from NodeMap
        /// </summary>
        /// <param name="nodemap">NodeMap, must be provided</param>
        /// <param name="nodename">Node name defined in the XML file. Must be IBool.</param>
        /// <param name="namelabel">Display name/ Name shown on the GUI control, if not given, the default name for the node will be used.</param>
        public override void Connect(INodeMap nodemap, string nodename, string namelabel="")
        {
            // Returns silently, unlike ButtonControl, so an empty name or a null map leaves
            // previous state in place; a null nodename passes this check.
            if ((nodename == string.Empty) || (nodemap == null))
            {
                return;
            }

            _propertyToControl = nodename;

            _nodeMap = nodemap;

            if (string.IsNullOrWhiteSpace(_serialNumber))
            {
                _serialNumber = RetrieveDeviceID(nodemap);
            }

            try
            {
                IValue value = nodemap.GetNode<IValue>(nodename);

                if (value == null)
                {
                    throw new Exception("Feature not found");
                }

                // Exact type match against BoolNode; other IBool implementations are refused.
                if (value.GetType() != typeof(BoolNode))
                {
                    _featureAvailable = false;
                    log.Error(string.Format("{1}{0} is not a Bool node", nodename, FormatedSerialNumber));
                    throw new Exception(string.Format("{1}{0} is not a Bool node", nodename, FormatedSerialNumber));
                }

                _nodeType = value.GetType();

                _boolNode = _nodeMap.GetNode<IBool>(nodename);

                _featureAvailable = _boolNode.IsImplemented;

                UpdateCheckBoxStatus(_boolNode);

                // Assigning namelabel first and then calling SetControlNameLabel makes an empty
                // label fall back to the node's DisplayName.
                ControlNameLabel = namelabel;

                SetControlNameLabel(ControlNameLabel);

                SetToolTip( _boolNode.ToolTip.ToString());

                UpdateControlStatus();

                // Subscribed only after the value and status are shown, so the first callbacks see
                // a fully set-up control.
                _boolNode.Updated += boolNode_Updated;

                // Disconnect unsubscribes only when this is set, so a Connect that failed part-way
                // is never unsubscribed.
                _callbackRegistered = true;
            }
            catch (Exception ex)
            {
                _featureAvailable = false;
                log.Debug(string.Format("{1}Problem accessing {0} node.", _propertyToControl, FormatedSerialNumber) , ex);
                throw new Exception(string.Format("Problem accessing {0} node. {1}", _propertyToControl, ex.Message));
            }
            finally
            {

            }
        }

        /// <summary>
        /// Clean up a few GenICam callback when disconnecting the control.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (_boolNode != null && _callbackRegistered)
                {
                    _boolNode.Updated -= boolNode_Updated;
                }

                _boolNode = null;
                // The mapper is cleared as well, so reconnecting needs SetMapper again.
                _mapper = null;

                _callbackRegistered = false;

                // Call Disconnect Method in Base Class to Clean Up Base Class Variables
                base.Disconnect();
            }
            catch (Exception)
            { }
        }

        private void _updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
            }
            else
            {
                // Do nothing if control cannot find nodeMap
                if (_nodeMap == null)
                {
                    return;
                }

                try
                {
                    _initializing = true;
                    // Checked is detached while IsChecked is set, and the flags are raised, so
                    // that applying the camera value writes nothing back.
                    _skipCallback = true;
                    _isUpdating = true;
                    NodeStatus nodeStatus = (NodeStatus)e.Result;

                    ControlNameLabel = nodeStatus.NodeDisplayName;

                    // Read always available even for non-readable features
                    if (nodeStatus.IsReadable)
                    {
                        // Checkbox value is different than camera, update
                        if (checkbox.IsChecked != nodeStatus.CurrentBooleanValue)
                        {
                            checkbox.Checked -= checkbox_Checked;
                            checkbox.IsChecked = nodeStatus.CurrentBooleanValue;
                            checkbox.Checked += checkbox_Checked;
                        }
                    }
                    else
                    {
                        // Only Checked is detached here; moving to null raises the Indeterminate
                        // event, not Unchecked, so nothing is written.
                        checkbox.Checked -= checkbox_Checked;
                        checkbox.IsChecked = null;
                        checkbox.Checked += checkbox_Checked;
                    }

                    // control is not available
                    if (IsEditable && ((!nodeStatus.IsImplemented || !nodeStatus.IsAvailable) || (!nodeStatus.IsReadable)))
                    {
                        IsEditable = false;
                        // Checkbox cannot present node value, or is write-only or not available, disable it
                        checkbox.IsEnabled = false;
                        return;
                    }

                    // Node present value but not writable
                    else if (IsEditable && !nodeStatus.IsWritable)
                    {
                        IsEditable = false;
                        checkbox.IsEnabled = false;
                        return;
                    }

                    // Node present value and is writable
                    else if (!IsEditable && nodeStatus.IsWritable)
                    {
                        IsEditable = true;
                        if (!checkbox.IsEnabled)
                        {
                            checkbox.IsEnabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    _initializing = false;
                    _skipCallback = false;
                    _isUpdating = false;
                }

                // As in ButtonControl, a full Refresh follows so the value and status come from
                // one fresh read.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Refresh();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
                else
                {
                    Refresh();
                }
            }
        }

        private void _updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            INode node = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;
            NodeStatus nodeStatus = new NodeStatus(node, null);
            if (nodeStatus.ExceptionObject != null)
            {
                e.Cancel = true;
            }
            else
            {
                string strMsg = string.Format("Spinnaker Callback: Feature=\"{0}\"", nodeStatus.NodeName);
                strMsg += string.Format(", Value=\"{0}\"", nodeStatus.CurrentStringValue);
                LogNodeCallback(log, nodeStatus.NodeName, strMsg);
                e.Result = nodeStatus;
            }
        }

        // When user use hotkeys to update node on camera, we need to give GUI a chance to update to catch up
        private void boolNode_Updated(INode node)
        {
            // Ignore Update if action happens in GUI
            if (_initializing || _skipCallback)
            {
                return;
            }

            if (_nodeMap == null)
            {
                return;
            }

            if (_updateWorker.IsBusy || _isUpdating)
            {
                return;
            }
            else
            {
                _updateWorker.RunWorkerAsync(node);
            }
        }

        /// <summary>
        /// Utility method to cause the checkbox to reflect the current value of the GenICam node
        /// </summary>
        /// <param name="node"></param>
        private void UpdateCheckBoxStatus(IBool node)
        {
            _initializing = true;
            try
            {
                // Only when node is readable to retrieve value
                if ((node != null) && (node.IsReadable))
                {
                    _skipCallback = true;
                    // Reads _boolNode, not the node argument; the only caller passes _boolNode, so
                    // they are the same.
                    checkbox.IsChecked = _boolNode.Value;
                    _skipCallback = false;
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                _initializing = false;
            }
        }

        private void UpdateControlStatus()
        {
            try
            {
                IValue node = _nodeMap.GetNode<IValue>(_propertyToControl);

                // A node must be implemented, available and readable to be shown; write-only nodes
                // are disabled because the checkbox could not show their value.
                if (node == null || !(node.IsImplemented && node.IsAvailable) || !node.IsReadable)
                {
                    IsEditable = false;
                    // Checkbox cannot present node value, or is write-only or not available, disable it
                    checkbox.IsEnabled = false;
                    return;
                }
                else if (!node.IsWritable)
                {
                    IsEditable = false;
                    // Node present value but not writable, Checkbox is visible but not clickable
                    checkbox.IsEnabled = false;

                    return;
                }
                else
                {
                    IsEditable = true;
                    if (!checkbox.IsEnabled)
                    {
                        // Node present value and is writable, Checkbox is enabled
                        checkbox.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        #region Events
        private void checkbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Double clicks are swallowed, so a fast double click cannot toggle the value twice.
            if (e.ClickCount == 2)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Gets the latest value from node-map.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Method to handle the checked event from the checkbox.
        /// When checkbox is checked, GenICam node should be set to TRUE.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (_initializing || _boolNode == null)
            {
                return;
            }

            try
            {
                // _skipCallback stops the Updated event raised by this write from starting a
                // background read.
                _skipCallback = true;
                LogNodeUpdateAction(log, _boolNode, "True");
                _boolNode.Value = true;
                // If the write throws, _skipCallback is left true and later node callbacks are
                // ignored until Refresh or a worker run resets it.
                _skipCallback = false;

                // Update dependency list
                if (_dependencyControlList != null)
                {
                    // Controls that depend on this feature are refreshed after the write so their
                    // state follows the new value.
                    if (_dependencyControlList.Count > 0)
                    {
                        _dependencyControlList.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Method to handle the unchecked event from the checkbox.
        /// When unchecked, GenICam node should be set to FALSE.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_initializing || _boolNode == null)
            {
                return;
            }

            try
            {
                // Same pattern as checkbox_Checked: _skipCallback guards the write, and an
                // exception leaves it true.
                _skipCallback = true;
                LogNodeUpdateAction(log, _boolNode, "False");
                _boolNode.Value = false;
                _skipCallback = false;

                // Update dependency list
                if (_dependencyControlList != null)
                {
                    if (_dependencyControlList.Count > 0)
                    {
                        _dependencyControlList.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion


        public override System.Windows.Controls.Orientation ContentOrientation
        {
            get
            {
                return rootLayout.Orientation;
            }

            set
            {
                rootLayout.Orientation = value;
            }
        }

        public void SetContentOrientation(System.Windows.Controls.Orientation newOrientation)
        {
            ContentOrientation = newOrientation;
        }

        public System.Windows.Controls.Orientation GetContentOrientation()
        {
            return ContentOrientation;
        }
    }
}
