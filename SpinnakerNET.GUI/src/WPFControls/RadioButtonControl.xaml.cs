/*
 * Shows a GenApi enumeration node as a set of radio buttons, one per entry, and writes the integer
 * value of the clicked entry back to the node. Connect looks up the node by name, subscribes to
 * its Updated event and builds the buttons. Each node callback starts a BackgroundWorker that
 * takes a NodeStatus snapshot off the UI thread; its completion handler rebuilds the buttons and
 * then calls Refresh. An optional timer also calls Refresh periodically. While _initializing is
 * set during any rebuild, RadioButton_Click does nothing. Disconnect, reached from Dispose and the
 * finalizer, unsubscribes the callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;

using SpinnakerNET;
using SpinnakerNET.GenApi;

using log4net;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for RadioButtonControl.xaml
    /// </summary>
    public sealed partial class RadioButtonControl :  BaseClass
    {
        /// <summary>
        /// Hides the base class logger so that messages from this control are logged under this
        /// type.
        /// </summary>
        private static readonly new log4net.ILog log =
                                    log4net.LogManager.GetLogger(typeof(RadioButtonControl));

        /// <summary>
        /// Null until Connect finds the node and again after Disconnect; Refresh reassigns it from
        /// the node map on every call.
        /// </summary>
        IEnum _enumNode = null;
        /// <summary>
        /// Keyed by each entry cast to string and holding that entry's integer value;
        /// RadioButton_Click looks up the clicked button's Content here to find the value to write.
        /// </summary>
        Dictionary<string, long> _entryTable;
        /// <summary>
        /// Holds one button per entry, so that a click can uncheck all buttons and a rebuild can
        /// check the current one.
        /// </summary>
        Dictionary<string, RadioButton> _buttonTable;

        private bool _disposed = false;

        /// <summary>
        /// One worker per control. While it is busy, enumNode_Updated drops further callbacks, so a
        /// burst of node updates leads to a single rebuild.
        /// </summary>
        private BackgroundWorker _updateWorker = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RadioButtonControl()
        {
            // Must run first so that rootPanel exists before any buttons are added to it.
            InitializeComponent();

            _entryTable = new Dictionary<string, long>();
            _buttonTable = new Dictionary<string, RadioButton>();

            this._updateWorker = new BackgroundWorker();
            this._updateWorker.DoWork += _updateWorker_DoWork;
            this._updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Finalizer.
        /// </summary>
        ~RadioButtonControl()
        {
            // Unsubscribes the node callback even when Dispose was never called; Disconnect
            // swallows any exception.
            Disconnect();
        }


        /// <summary>
        /// Constructor for creating copy of existing control.
        /// </summary>
        /// <param name="originalControl"></param>
        internal RadioButtonControl(RadioButtonControl originalControl)
        {
            // Repeats the setup done by the default constructor before connecting to the original
            // control's node.
            InitializeComponent();

            _entryTable = new Dictionary<string, long>();
            _buttonTable = new Dictionary<string, RadioButton>();

            this._updateWorker = new BackgroundWorker();
            this._updateWorker.DoWork += _updateWorker_DoWork;
            this._updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;

            /* Connect based on original node map and node name. */
            SetMapper(originalControl.GetMapper());
            // Connect builds the buttons and sets the name label. The property copies that follow
            // run afterwards, so they override that label with the original control's label.
            Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());

            /* 
             * Don't forget to call all of the base class member functions 
             * that change the properties of the controls.
             */

            this.SetNameLabelBoldness(originalControl.NameLabelBoldness);
            this.SetVisibility(originalControl.Visibility);
            this.SetControlID(originalControl.ControlID);
            this.SetMin(originalControl.GetMin());
            this.SetMax(originalControl.GetMax());
            this.SetControlNameLabel(originalControl.ControlNameLabel);
            this.SetNameLabelVisibility(originalControl.GetNameLabelVisibility());
            this.SetNameLabelBoldness(originalControl.GetNameLabelBoldness());
            try
            {
                // A failure to copy the tooltip is ignored, and the remaining properties are still
                // copied.
                this.SetToolTip(originalControl.GetToolTip());
            }
            catch (Exception)
            { }
            this.SetMaximumControlSize(originalControl.GetMaximumControlSize());
            this.SetMinimumControlSize(originalControl.GetMinimumControlSize());
            this.SetControlHeight(originalControl.GetControlHeight());
            this.SetControlWidth(originalControl.GetControlWidth());
            // Starts a new refresh timer only when the original control's refresh time is
            // positive.
            this.SetRefreshTime(originalControl.GetRefreshTime());
            this.SetMargin(originalControl.GetMargin());
        }



         /// <summary>
        /// Dispose of Unmanaged resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing here, although the base implementation is
            // still called each time.
            if (!_disposed)
            {
                if (disposing)
                {
                    // There are no managed objects at this time;
                }

                // Runs on both the Dispose path and the finalizer path, because the node
                // subscription must be removed in either case.
                this.Disconnect();

                _disposed = true;
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Connect the control to the camera properties.
        /// </summary>
        /// <param name="nodemap"></param>
        /// <param name="nodename"></param>
        public override void Connect(INodeMap nodemap, string nodename, string namelabel = "")
        {
            // An empty node name or a null node map returns silently, leaving the control
            // unconnected and without throwing.
            if ((nodename.Length == 0) || (nodemap == null))
            {
                return;
            }
            else
            {
                // Suppresses click handling while the buttons are built; the finally block clears
                // it on both success and failure.
                _initializing = true;

                /* Get device serial number for exception handling. */
                if (string.IsNullOrWhiteSpace(this._serialNumber))
                {
                    // Fetched only once and then used as a prefix in the log and exception
                    // messages below.
                    this._serialNumber = BaseClass.RetrieveDeviceID(nodemap);
                }

                try
                {
                    /* Map the GUI control to the corresponding camera property. */
                    _nodeMap = nodemap;
                    _propertyToControl = nodename;

                    /** 
                     *** Get the enumeration node
                     **/
                    _enumNode = nodemap.GetNode<IEnum>(_propertyToControl);
                    if (_enumNode == null)
                    {
                        // Raised so that the catch below logs it and rethrows it with the node
                        // name and the serial prefix.
                        throw new Exception("Feature not found");
                    }
                    _nodeType = _enumNode.GetType();

                    /* Set the description for the radio buttons */
                    if (namelabel.Length > 0)
                    {
                        // An explicit label is shown and made visible; without one, the node's
                        // display name is used instead.
                        this.SetControlNameLabel(namelabel.ToString());
                        this.SetNameLabelVisibility(System.Windows.Visibility.Visible);
                    }
                    else
                    {
                        this.SetControlNameLabel(_enumNode.DisplayName);
                    }

                    /* Register a node callback for this control */
                    _enumNode.Updated += enumNode_Updated;

                    /* Set the initial value */
                    if ((_enumNode != null) && (_enumNode.IsReadable))
                    {
                        // Buttons are built only when the node is readable. Otherwise the panel
                        // stays empty until a later Refresh or node callback.
                        CreateRadioButtons();
                    }

                    _featureAvailable = _enumNode.IsImplemented;
                    RegisterInterfaceEvents();
                }
                catch (Exception ex)
                {
                    _featureAvailable = false;

                    log.Debug(string.Format("{1}Problem accessing {0} node. {2}",
                                                    _propertyToControl, FormatedSerialNumber, ex.Message), ex);
                    // The caller receives a new Exception whose message holds the serial prefix,
                    // the node name and the original message. The original exception is passed
                    // only to the log.
                    throw new Exception(string.Format("{2}Problem accessing {0} node. {1}",
                                                    _propertyToControl, ex.Message, FormatedSerialNumber));
                }
                finally
                {
                    _initializing = false;
                }
            }
        }

        public override void Disconnect()
        {
            try
            {
                // Removing the handler before clearing the field means the node no longer calls
                // back into this control.
                if (_enumNode != null)
                {
                    _enumNode.Updated -= enumNode_Updated;
                    _enumNode = null;
                }

                _mapper = null;

                // Any exception here is swallowed, so neither Dispose nor the finalizer receives
                // it.
                base.Disconnect();
            }
            catch (Exception)
            { }
        }

        public override void SetRefreshTime(int seconds)
        {
            _refreshTime = seconds;

            if (_refreshTime > 0)
            {
                try
                {
                    _timer = new System.Windows.Forms.Timer();
                    // The value is assigned directly to Timer.Interval, which counts milliseconds;
                    // 500, for example, gives a tick every half second. A value of zero or less
                    // starts no timer.
                    _timer.Interval = _refreshTime;
                    _timer.Tick += new EventHandler(timer_Tick);
                    _timer.Start();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Fetches the node by name again on each call. If it is readable, the panel is enabled and
        /// the buttons are rebuilt; otherwise the panel is disabled. An exception here, such as
        /// from a null _nodeMap before Connect, is swallowed.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                _initializing = true;

                this._enumNode = _nodeMap.GetNode<IEnum>(_propertyToControl);

                if ((_enumNode != null) && (_enumNode.IsReadable))
                {
                    this.rootPanel.IsEnabled = true;
                    CreateRadioButtons();
                }
                else
                {
                    this.rootPanel.IsEnabled = false;                    
                }
            }
            catch (Exception)
            { }
            finally
            {
                _initializing = false;
            }
        }

        /// <summary>
        /// Handles periodic refresh of the control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                Refresh();
            }
            catch (Exception)
            { }
        }


        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks raised while buttons are being built or rebuilt.
            if (_initializing)
            {
                return;
            }
            else if ((_enumNode != null) && (_enumNode.IsWritable))
            {    
                RadioButton rb = (RadioButton)sender;
                long intValue = 0;
                // The clicked button's Content is the entry's symbolic name. If no entry matches
                // it, nothing is written and the check marks are left unchanged.
                if (_entryTable.TryGetValue(rb.Content.ToString(), out intValue))
                {
                    // All buttons are cleared and the clicked one is checked before the value is
                    // written. An exception thrown by the write is not caught here.
                    foreach (KeyValuePair<string, RadioButton> element in _buttonTable)
                    {
                        element.Value.IsChecked = false;
                    }
                    rb.IsChecked = true;

                    _enumNode.Value = intValue;
                }
            }
        }

        private void _updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Setting _isUpdating makes enumNode_Updated drop callbacks that arrive while this
                // rebuild is running.
                _isUpdating = true;
                _initializing = true;

                // If DoWork threw, reading e.Result throws; that exception is swallowed by the
                // catch below.
                NodeStatus status = (NodeStatus)e.Result;

                if (status.IsReadable)
                {
                    this.rootPanel.IsEnabled = true;
                    CreateRadioButtons();
                }
                else
                {
                    this.rootPanel.IsEnabled = false;
                }
            }
            catch (Exception)
            { }
            finally
            {
                _initializing = false;
                _isUpdating = false;
            }

            // Refresh always runs after a completed update and reads the node's current state.
            // When this handler is not on the UI thread, Refresh is posted to the dispatcher at
            // Background priority.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() => { this.Refresh(); }), System.Windows.Threading.DispatcherPriority.Background);
            }
            else
            {
                Refresh();
            }
        }

        private void _updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. It builds a NodeStatus snapshot of the node, logs the node
            // name and its string value, and hands the snapshot to the completion handler.
            INode node = e.Argument as INode;
            BackgroundWorker worker = (sender) as BackgroundWorker;

            NodeStatus status = new NodeStatus(node);

            string logtext = string.Format("Spinnaker Callback: Feature=\"{0}\"", status.NodeName);
            logtext = logtext + string.Format(", Value=\"{0}\"", status.CurrentStringValue);
            LogNodeCallback(log, status.NodeName, logtext);

            e.Result = status;
        }

        /// <summary>
        /// Invokes callback to handle node change.
        /// </summary>
        /// <param name="node"></param>
        private void enumNode_Updated(INode node)
        {
            if (_nodeMap == null)
            {
                // Exit, control disposing
                return;
            }

            // Callbacks dropped here are not lost in effect, because the Refresh after the running
            // update reads the node's latest value.
            if (_updateWorker.IsBusy || _isUpdating)
            {
                return;
            }

            this._updateWorker.RunWorkerAsync(node);
        }

        private void CreateRadioButtons()
        {
            // Rebuilds all buttons from scratch on each call. Entries whose symbolic name is
            // missing from Symbolics get a disabled button.
            string[] symbolics = _enumNode.Symbolics;
            _entryTable.Clear();
            _buttonTable.Clear();
            this.rootPanel.Children.Clear();

            for (int iter = 0; iter < _enumNode.Entries.Length; iter++)
            {
                // A duplicate key throws ArgumentException. Connect rethrows it, while Refresh and
                // the worker completion handler swallow it.
                _entryTable.Add((string)(_enumNode.Entries[iter]), _enumNode.Entries[iter].Value);
            }

            foreach (var entry in _enumNode.Entries)
            {
                RadioButton rb = new RadioButton();
                rb.Content = entry.Symbolic;
                if ((entry.ToolTip != null) && (entry.ToolTip.Length > 0))
                {
                    rb.ToolTip = entry.ToolTip;
                }
                rb.Click += this.RadioButton_Click;
                _buttonTable.Add(entry, rb);

                this.rootPanel.Children.Add(rb);

                // For example, if Entries has A, B and C but Symbolics lists only A and C, then
                // B's button is shown but disabled.
                if (symbolics.Contains(entry.Symbolic))
                {
                    rb.IsEnabled = true;
                }
                else
                {
                    rb.IsEnabled = false;
                }
            }

            // Checks the button whose name equals the node's current value string. If no symbolic
            // name matches, no button is checked.
            foreach (var symbolic in symbolics)
            {
                if (_enumNode.Value.String.Equals(symbolic))
                {
                    RadioButton rb = new RadioButton();
                    if (_buttonTable.TryGetValue(symbolic, out rb))
                        rb.IsChecked = true;

                    break;
                }
            }
        }

        /// <summary>
        /// Sets rootLayout's Orientation property to choose a horizontal or vertical layout.
        /// </summary>
        public override Orientation ContentOrientation
        {
            get
            {
                return this.rootLayout.Orientation;
            }
            set
            {
                this.rootLayout.Orientation = value;
            }
        }
        /// <summary>
        /// Method form of the ContentOrientation setter.
        /// </summary>
        public void SetContentOrientation(Orientation newOrientation)
        {
            this.ContentOrientation = newOrientation;
        }
        /// <summary>
        /// Method form of the ContentOrientation getter.
        /// </summary>
        public Orientation GetContetntOrientation()
        {
            return this.ContentOrientation;
        }
    }
}
