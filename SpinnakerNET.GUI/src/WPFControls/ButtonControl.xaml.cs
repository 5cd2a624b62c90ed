using log4net;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SpinnakerNET.GenApi;
using ICommand = SpinnakerNET.GenApi.ICommand;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    public sealed partial class ButtonControl : BaseClass
    {
        /// <summary>
        /// Logger is keyed by ButtonControl's type, so its entries appear under that name in the
        /// log4net configuration.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(ButtonControl));
        /// <summary>
        /// Set only by UpdateControlValues during Connect and cleared by Disconnect; button clicks
        /// do nothing while it is null.
        /// </summary>
        private ICommand _commandNode = null;
        private bool _disposed = false;
        private bool _isButtonEnabled = false;
        private string _buttonLabel = "Execute";

        /// <summary>
        /// Runs NodeStatus reads off the UI thread when the camera reports a node change; one
        /// worker per control, so at most one read is in flight.
        /// </summary>
        private BackgroundWorker _updateWorker = null;

        /// <summary>
        /// Disconnect runs on both the disposing and finalizer paths, so the node's Updated handler
        /// is detached even when Dispose is never called explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose of object state here
                }
                // Call Disconnect method to remove event handler from node
                Disconnect();

                _disposed = true;
            }

            // Call the base class dispose method
            base.Dispose(disposing);
        }

        #region Properties
        public bool IsButtonEnabled
        {
            get
            {
                return _isButtonEnabled;
            }

            set
            {
                _isButtonEnabled = value;
                NotifyPropertyChanged("IsButtonEnabled");
            }
        }

        /// <summary>
        /// PropertyName: ButtonVisibility
        /// </summary>   
        public Visibility ButtonVisibility
        {
            get
            {
                return button.Visibility;
            }

            set
            {
                button.Visibility = value;
                NotifyPropertyChanged("ButtonVisibility");
            }
        }

        /// <summary>
        /// PropertyName: ButtonLabel
        /// </summary>
        public string ButtonLabel
        {
            get
            {
                return _buttonLabel;
            }

            set
            {
                _buttonLabel = value;
                NotifyPropertyChanged("ButtonLabel");
            }
        }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public ButtonControl()
        {
            // InitializeComponent must run first because the named elements such as button and
            // rootLayout are null before it.
            InitializeComponent();
            _updateWorker = new BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Make a copy of the input control
        /// </summary>
        /// <param name="originalControl"></param>
        internal ButtonControl(ButtonControl originalControl)
        {
            InitializeComponent();
            _updateWorker = new BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
            // The mapper is copied before Connect so the copy resolves its node the same way the
            // original did.
            SetMapper(originalControl.GetMapper());
            // Connect throws when the original's node is missing or is not a command, so the copy
            // constructor throws too and later settings are never applied.
            Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());
            SetNameLabelBoldness(originalControl.NameLabelBoldness);
            SetVisibility(originalControl.ControlVisibility);
            SetControlID(originalControl.ControlID);
            SetMin(originalControl.GetMin());
            SetMax(originalControl.GetMax());
            SetControlNameLabel(originalControl.ControlNameLabel);
            SetNameLabelVisibility(originalControl.NameLabelVisibility);
            SetNameLabelBoldness(originalControl.GetNameLabelBoldness());
            // A missing tooltip on the original must not stop the copy, so any failure here is
            // swallowed and the remaining settings still apply.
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

        #region Methods
        /// <summary>
        /// Set the label on button
        /// </summary>
        /// <param name="label"></param>
        public void SetButtonLabel(string label)
        {
            ButtonLabel = label;
        }

        /// <summary>
        /// Refresh the control, mainly to update the status of the control,
        /// not to refresh the value. Since it is a Button, there is no value to refresh.
        /// </summary>
        public override void Refresh()
        {
            UpdateControlStatus();
        }
        /// <summary>
        /// Get the label of the button
        /// </summary>
        /// <returns></returns>
        public string GetButtonLabel()
        {
            return ButtonLabel;
        }
        /// <summary>
        /// Method to connect the button to a node.
        /// </summary>
        /// <param name="nodemap">NodeMap, must be provided</param>
        /// <param name="nodename">Node name defined in the XML file. Must be ICommand.</param>
        /// <param name="label">Display name/ Name shown on the GUI control, if not given, the default name for the node will be used.</param>
        public override void Connect(INodeMap nodemap, string nodename, string label = "")
        {
            // Node name and map are stored before validation, so a failed Connect still leaves
            // them set for UpdateControlStatus and the error message.
            _propertyToControl = nodename;

            _nodeMap = nodemap;

            // A null node map or an empty name leaves the control unavailable without throwing; a
            // null name throws NullReferenceException from Length.
            if (nodemap != null && nodename.Length > 0)
            {
                // The device ID is read once and kept; later Connect calls on other maps reuse the
                // first serial number.
                if (string.IsNullOrWhiteSpace(_serialNumber))
                {
                    _serialNumber = RetrieveDeviceID(nodemap);
                }

                try
                {
                    IValue node = nodemap.GetNode<IValue>(nodename);

                    if (node == null)
                    {
                        throw new Exception("Feature not found");
                    }

                    _nodeType = node.GetType();

                    // Exact type comparison: only the Command node class is accepted, not other
                    // types that implement ICommand.
                    if (_nodeType != typeof(Command))
                    {
                        log.Error(string.Format("{1}{0} is not a command node!", nodename, FormatedSerialNumber));
                        throw new Exception(string.Format("{1}{0} is not a command node!", nodename, FormatedSerialNumber));
                    }

                    _featureAvailable = node.IsImplemented;
                }
                catch (Exception ex)
                {
                    log.Debug(string.Format("{2}Problem connecting to node {0} {1}!", nodename, ex.Message, FormatedSerialNumber));
                    // The status update runs before rethrowing so the button is shown disabled
                    // even though the caller receives an exception.
                    _featureAvailable = false;
                    UpdateControlStatus();
                    throw new Exception(string.Format("Problem accessing {0} node. {1}", _propertyToControl, ex.Message));
                }

                // _initializing stays true while values are loaded and callbacks are registered,
                // and the finally block always clears it, even on error.
                _initializing = true;
                try
                {
                    UpdateControlValues(_nodeType, _nodeMap, _propertyToControl, label);
                    UpdateControlStatus();
                    // Callbacks are registered last, so no node update can reach the control
                    // before _commandNode and the label exist.
                    RegisterGenICamCallbacks();
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("{2}Problem accessing {0} node. {1}", _propertyToControl, ex.Message, FormatedSerialNumber));
                    throw new Exception(string.Format("Problem accessing {0} node. {1}", _propertyToControl, ex.Message));
                }
                finally
                {
                    _initializing = false;
                }
            }
            else
            {
                _featureAvailable = false;
            }

        }

        /// <summary>
        /// Clean up a few GenICam callback when disconnecting the control.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (_commandNode != null)
                {
                    _commandNode.Updated -= node_Updated;
                }
                // Cleared even when it was already null, so a second Disconnect is harmless.
                _commandNode = null;

                // Call Disconnect Method in Base Class to Clean Up Base Class Variables
                base.Disconnect();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Maps node state to the button: missing or unavailable and not writable both disable it;
        /// only available and writable enables it. Errors are ignored and leave the last state in
        /// place.
        /// </summary>
        private void UpdateControlStatus()
        {
            try
            {
                IValue node = _nodeMap.GetNode<IValue>(_propertyToControl);

                if (node == null || !node.IsAvailable)
                {
                    IsEditable = false;

                    // Button is not available, disable it
                    IsButtonEnabled = false;

                    return;
                }
                else if (!node.IsWritable)
                {
                    IsButtonEnabled = false;

                    IsEditable = false;

                    return;
                }
                else
                {
                    // Button is available and writable, make sure the button control is now enabled.
                    IsEditable = true;

                    // The setter is only called on a real change, so no needless PropertyChanged
                    // event is raised.
                    if (!IsButtonEnabled)
                    {
                        IsButtonEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        // Only Load the Node Maps
        private void UpdateControlValues(Type type, INodeMap nodemap, string nodename, string namelabel="")
        {
            if (type == typeof(Command))
            {
                try
                {
                    _commandNode = nodemap.GetNode<ICommand>(nodename);
                }
                catch (Exception)
                {
                    Console.Out.WriteLine(string.Format("Problem obtaining {0} from NodeMap.", nodename));
                    return;
                }

                // An empty namelabel falls back to the node's DisplayName; a null namelabel throws
                // here.
                ControlNameLabel = (namelabel.Length == 0) ? _commandNode.DisplayName : namelabel;
                this.button.ToolTip = _commandNode.ToolTip;
            }
            else
            {
                throw new Exception(string.Format("Unexpected control type!"));
            }
        }

        // Register GenICam event handler
        private void RegisterGenICamCallbacks()
        {
            if (_commandNode != null)
            {
                _commandNode.Updated += node_Updated;
            }
        }

        /// <summary>
        /// Runs on the thread that started the worker; applies the NodeStatus read in DoWork.
        /// Cancelled means the status read failed, and then nothing changes.
        /// </summary>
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
                    // _isUpdating makes node_Updated drop callbacks raised while the state is
                    // applied, which keeps the worker from restarting itself.
                    _isUpdating = true;
                    _initializing = true;
                    NodeStatus nodeStatus = (NodeStatus)e.Result;

                    if (_controlNameLabel != nodeStatus.NodeDisplayName)
                    {
                        ControlNameLabel = nodeStatus.NodeDisplayName;
                    }

                    // control is not available
                    if ((!nodeStatus.IsAvailable))
                    {
                        IsEditable = false;
                        // Button is not available, disable it
                        IsButtonEnabled = false;
                        return;
                    }

                    // Node is available but not writable, since it only has one "Write" command, the button should be disabled.
                    else if ((!nodeStatus.IsWritable))
                    {
                        IsButtonEnabled = false;
                        IsEditable = false;
                        return;
                    }

                    // Button is available and writable, make sure the button control is now enabled.
                    else
                    {
                        IsEditable = true;
                        if (!IsButtonEnabled)
                        {
                            IsButtonEnabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Debug(string.Format("{1}There was a problem updating control status for \"{0}\"", _propertyToControl, FormatedSerialNumber), ex);
                }
                finally
                {
                    _initializing = false;
                    _isUpdating = false;
                }

                // After the status is applied, a full Refresh runs on the UI thread; it is queued
                // at Background priority when called from another thread.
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

        /// <summary>
        /// Runs on a pool thread. A status read that records an exception cancels the run, so
        /// RunWorkerCompleted skips every UI change.
        /// </summary>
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
        private void node_Updated(INode node)
        {
            if (_nodeMap == null)
            {
                return;
            }

            // Updates that arrive while a read is running or being applied are dropped, not
            // queued; the Refresh after completion picks up the latest state.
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
        /// Marks double clicks as handled so they do not reach parent elements.
        /// </summary>
        public void PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// Method to execute
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            if (_commandNode != null)
            {
                try
                {
                    // Writability is checked again at click time because the node can change after
                    // the button was enabled.
                    if (_commandNode.IsWritable)
                    {
                        // The action is logged before Execute so the attempt is recorded even if
                        // Execute throws.
                        LogNodeUpdateAction(log, _commandNode as INode, "Executed");
                        _commandNode.Execute();
                    }
                    else
                    {
                        MessageBox.Show("Command is currently not executable.");
                    }
                }
                catch (Exception ex)
                {
                    // Execution errors are only logged; the user sees no message.
                    log.Error(string.Format("There was a problem executing {0}", ((INode)_commandNode).Name), ex);
                }
            }
        }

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
        /// <summary>
        /// Change the content display on the button from vertical to horizontal.
        /// Vertical: The name label is placed at the top and the button goes to the bottom.
        /// Horizontal: The name label is placed on the left and the button goes to the right.
        /// </summary>
        /// <param name="newOrientation"></param>
        public void SetContentOrientation(System.Windows.Controls.Orientation newOrientation)
        {
            ContentOrientation = newOrientation;
        }
        /// <summary>
        /// Return the current content orientation of the button.
        /// </summary>
        /// <returns></returns>
        public System.Windows.Controls.Orientation GetContentOrientation()
        {
            return ContentOrientation;
        }
    }
}
