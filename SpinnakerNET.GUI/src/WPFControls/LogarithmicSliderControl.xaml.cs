namespace SpinnakerNET.GUI.WPFControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using SpinnakerNET.GenApi;
    using log4net;
    using Visibility = System.Windows.Visibility;

    /// <summary>
    /// LogarithmicSliderControl.xaml に対する相互作用ロジック
    /// </summary>
    public sealed partial class LogarithmicSliderControl : BaseClass
    {
        /// <summary>
        /// Number of attempts when writing a value to the node.
        /// </summary>
        private const int k_numOfRetried = 5;

        /// <summary>
        /// Node connected to this control.
        /// </summary>
        private INode _node;

        /// <summary>
        /// Integer node connected to this control.
        /// </summary>
        private IInteger _integerNode;

        /// <summary>
        /// Float node connected to this control.
        /// </summary>
        private IFloat _floatNode;

        /// <summary>
        /// Editbox tooltip
        /// </summary>
        private string _editBoxTooltip;

        /// <summary>
        /// Editbox enabled state
        /// </summary>
        private bool _isEditboxEnabled;

        /// <summary>
        /// Editbox read only state
        /// </summary>
        private bool _isEditboxReadOnly;

        /// <summary>
        /// Spinner enabled state
        /// </summary>
        private bool _isSpinnerControlEnabled;

        /// <summary>
        /// Slider bar enabled state
        /// </summary>
        private bool _isSliderBarEnabled;

        /// <summary>
        /// Integer alias of the float node, driven by the spinner.
        /// </summary>
        private Integer _pAliasNode;

        /// <summary>
        /// Value shown by the spinner.
        /// </summary>
        private long _spinnerValue;

        /// <summary>
        /// Grid will appear as
        /// Name
        /// Edit | Spinner | Slider
        /// This dock order is from left to right
        /// </summary>
        private bool _nameLabelOnTop = false;

        /// <summary>
        /// Grid will appear as
        /// Edit | Spinner | Slider
        /// Name
        /// This dock order is from left to right
        /// </summary>
        private bool _nameLabelOnBottom = false;

        /// <summary>
        /// Nodemap initializes values even on uninitialized states and will cause crashes if serialized that way.
        /// This flag is just to check if actual initialization is already done so that serialization of this control will not cause crashes.
        /// </summary>
        private bool _isNodeReadable = false;

        /// <summary>
        /// Min Value
        /// </summary>
        private double _minimum = 0;

        /// <summary>
        /// Max Value
        /// </summary>
        private double _maximum = 0;

        /// <summary>
        /// Increment Value
        /// </summary>
        private double _increment = 0;

        /// <summary>
        /// Whether this control has already been disposed or not. Used when Dispose() is called multiple times or when destructor is alredy called.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// The value the textbox had before changes.
        /// </summary>
        private double _oldValue = 0;

        /// <summary>
        /// True when IsEditing, needed to have cancel changes
        /// </summary>
        private bool _isEditing = false;

        /// <summary>
        /// For track bar functions
        /// </summary>
        private bool _dragStarted = false;

        /// <summary>
        /// Blocks the timer refresh while set.
        /// </summary>
        private bool _editStarted = false;

        /// <summary>
        /// Suppresses callbacks while the control updates itself.
        /// </summary>
        private bool _skipCallback = false;

        /// <summary>
        /// Spin button visibility
        /// </summary>
        private Visibility _SpinButtonVisibility = Visibility.Hidden;

        /// <summary>
        /// Counter of registered callbacks.
        /// </summary>
        private int _counter = 0;

        /// <summary>
        /// log4net object type --info, debug, error, etc
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LogarithmicSliderControl));

        /// <summary>
        /// Used for threading, to lessen processing when callback from genicam needs to update the control
        /// This should delay updating the control after X seconds to lessen overflowing of operations.
        /// </summary>
        private BackgroundWorker _updateWorker;

        /// <summary>
        /// Gets or sets value that will tells if the slider or trackbar for this control will show up
        /// </summary>
        public bool IsSliderBarEnabled
        {
            get
            {
                return _isSliderBarEnabled;
            }

            set
            {
                _isSliderBarEnabled = value;
                NotifyPropertyChanged("IsSliderBarEnabled");
            }
        }

        /// <summary>
        /// Gets or sets value that will tell if the editbox or textbox for this control will show up
        /// </summary>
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

        /// <summary>
        /// Gets or sets value that will tell if the editbox or textbox for this control will be editable or read only
        /// </summary>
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

        /// <summary>
        /// Gets or sets value that will tell if the spinner or updown controls at the textbox for this control will show up
        /// </summary>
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

        /// <summary>
        /// Gets or sets editbox tooltip
        /// </summary>
        public string EditBoxTooltip
        {
            get
            {
                return _editBoxTooltip;
            }

            set
            {
                _editBoxTooltip = value;
                NotifyPropertyChanged("EditBoxTooltip");
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the spin buttons.
        /// Hidden whenever there is no alias node.
        /// </summary>
        public Visibility SpinButtonVisibility
        {
            get
            {
                // Hidden without an alias, whatever value is stored. UpdateControlStatus sets
                // Visible for every writable node, so this getter is what keeps the spinner hidden
                // when there is no alias.
                if (_pAliasNode == null)
                {
                    return Visibility.Hidden;
                }
                return _SpinButtonVisibility;
            }

            set
            {
                _SpinButtonVisibility = value;
                NotifyPropertyChanged("SpinButtonVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the value to use for spinner.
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
        /// Used for serialization, so that when a control is unitinitialized / unavailable, there would be no garabagge value accessed
        /// This is because of how nodemap classes on Spinnaker v1.0.0.9
        /// </summary>
        public bool IsNodeReadable
        {
            get
            {
                return _isNodeReadable;
            }

            set
            {
                _isNodeReadable = value;
                NotifyPropertyChanged("IsNodeReadable");
            }
        }

        /// <summary>
        /// Gets or sets the value on control in unit similar to the interface XML
        /// </summary>
        public double CurrentValue
        {
            get
            {
                try
                {
                    // A failed conversion reads as NaN instead of throwing into the binding.
                    return log2Double(sliderbar.Value);
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }

            set
            {
                // While the node is not readable, incoming values are ignored and the slider keeps
                // its last position.
                if (IsNodeReadable)
                {
                   // The value is stored only as a slider position, and the getter converts it
                   // back. A read therefore returns exp(log(x)), which can differ from x in the
                   // last digits and is pinned to Min or Max when x lay outside them.
                   var converted = double2Log(value);
                    if (!double.IsNaN(converted) && !double.IsNegativeInfinity(converted) && !double.IsPositiveInfinity(converted))
                    {
                        // Setting the position raises sliderbar_ValueChanged, which writes to the
                        // node unless _skipCallback or _initializing is set. Code that only
                        // mirrors the camera's value must set one of them first.
                        sliderbar.Value = converted;
                        // The notification refreshes the edit box text, which is bound to
                        // CurrentValue.
                        NotifyPropertyChanged("CurrentValue");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets minimum value for control
        /// </summary>
        public double Min
        {
            get
            {
                return _minimum;
            }

            set
            {
                _minimum = value;
            }
        }

        /// <summary>
        /// Gets or sets maximum value for control
        /// </summary>
        public double Max
        {
            get
            {
                return _maximum;
            }

            set
            {
                _maximum = value;
            }
        }

        /// <summary>
        /// Gets or sets increment value of this control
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
            }
        }

        /// <summary>
        /// Gets or sets the Unit Label
        /// </summary>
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

        /// <summary>
        /// Gets or sets Unit label visibility
        /// </summary>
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

        /// <summary>
        /// Gets or sets Edit box visibility
        /// </summary>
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
        /// Gets or sets slider bar visibility
        /// </summary>
        public Visibility SliderVisibility
        {
            get
            {
                return sliderbar.Visibility;
            }

            set
            {
                sliderbar.Visibility = value;
            }
        }

        /// <summary>
        /// The minimum allowed width of the label
        /// </summary>
        public double MinLabelWidth
        {
            get
            {
                return nameLabel.MinWidth;
            }

            set
            {
                nameLabel.MinWidth = value;
            }
        }

        /// <summary>
        /// The maximum allowed width of the label.
        /// </summary>
        public double MaxLabelWidth
        {
            get
            {
                return nameLabel.MaxWidth;
            }

            set
            {
                nameLabel.MaxWidth = value;
            }
        }

        /// <summary>
        /// The width of the edit-box
        /// </summary>
        public double EditBoxWidth
        {
            get
            {
                return editbox.ActualWidth;
            }

            set
            {
                editbox.Width = value;
            }
        }

        /// <summary>
        /// The minimum allowed width of the edit-box. This includes the spinner if it is enabled.
        /// </summary>
        public double MinEditBoxWidth
        {
            get
            {
                return editbox.MinWidth;
            }

            set
            {
                editbox.MinWidth = value;
            }
        }

        /// <summary>
        /// The maximum allowed width of the edit-box. This includes the spinner if it is enabled.
        /// </summary>
        public double MaxEditBoxWidth
        {
            get
            {
                return editbox.MaxWidth;
            }

            set
            {
                editbox.MaxWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this control will show name label on top of spinner and slider bar
        /// </summary>
        public bool NameLabelOnTop
        {
            get
            {
                return _nameLabelOnTop;
            }

            set
            {
                _nameLabelOnTop = value;

                // Only true rebuilds the layout; false leaves the current arrangement as it is.
                if (_nameLabelOnTop)
                {
                    LabelAppearOnTop();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this control will show name label under spinner and slider bar.
        /// </summary>
        public bool NameLabelOnBottom
        {
            get
            {
                return _nameLabelOnBottom;
            }

            set
            {
                _nameLabelOnBottom = value;

                if (_nameLabelOnBottom)
                {
                    LabelAppearOnBottom();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogarithmicSliderControl"/> class.
        /// constructor. Must be followed by Connect().
        /// </summary>
        /// <remarks>
        /// Use this when manually instantiating
        /// </remarks>
        public LogarithmicSliderControl()
        {
            this.InitializeComponent();

            // To enable double-binding
            this.DataContext = this;

            _timer      = new System.Windows.Forms.Timer();
            _updateWorker = new BackgroundWorker();
            _updateWorker.DoWork             += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~LogarithmicSliderControl()
        {
            // Disconnect runs only when a registration is still counted.
            if (_counter != 0)
            {                
                Disconnect();
            }
        }

        /// <summary>
        /// constructor for copy-constructor
        /// </summary>
        /// <param name="originalControl">control to be copied</param>
        internal LogarithmicSliderControl(LogarithmicSliderControl originalControl)
        {
            this.InitializeComponent();

            // To enable double-binding
            this.DataContext = this;

            _timer          = new System.Windows.Forms.Timer();
            _updateWorker   = new BackgroundWorker();
            _updateWorker.DoWork             += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;

            // Connect runs against the original control's map and node, and it throws when the
            // node cannot be found, so the copy fails as well.
            SetMapper(originalControl.GetMapper());
            Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());
            SetNameLabelBoldness(originalControl.NameLabelBoldness);
            SetVisibility(originalControl.ControlVisibility);
            SetControlID(originalControl.ControlID);
            // Min and Max copied after Connect replace the limits Connect read from the node,
            // until the next refresh reads them again.
            SetMin(originalControl.GetMin());
            SetMax(originalControl.GetMax());
            SetControlNameLabel(originalControl.ControlNameLabel);
            SetNameLabelVisibility(originalControl.NameLabelVisibility);
            SetNameLabelBoldness(originalControl.GetNameLabelBoldness());

            //Do not fail this contructor if the xml is not available or its duplicated
            try
            {
                SetToolTip(originalControl.GetToolTip());
            }
            catch (Exception)
            {
            }

            SetMaximumControlSize(originalControl.GetMaximumControlSize());
            SetMinimumControlSize(originalControl.GetMinimumControlSize());
            SetControlHeight(originalControl.GetControlHeight());
            SetControlWidth(originalControl.GetControlWidth());

            SetRefreshTime(originalControl.GetRefreshTime());

            SetMargin(originalControl.GetMargin());

            // Unique options
            NameLabelOnTop    = originalControl.NameLabelOnTop;
            // Applied after NameLabelOnTop, so when both are true the bottom layout is the one
            // left in place.
            NameLabelOnBottom = originalControl.NameLabelOnBottom;

            UnitLabelVisibility = originalControl.UnitLabelVisibility;

            MinLabelWidth   = originalControl.MinLabelWidth;
            MaxLabelWidth   = originalControl.MaxLabelWidth;
            MinEditBoxWidth = originalControl.MinEditBoxWidth;
            MaxEditBoxWidth = originalControl.MaxEditBoxWidth;            
        }

        /// <summary>
        /// Dispose method for this control.
        /// </summary>
        /// <param name="disposing">True when call is explicit, false when implicit</param>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    //No managed resources to clean up
                }

                // Runs once, whether the call is explicit or comes from the finalizer; the base
                // class is always called.
                Disconnect();
                _disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Overriden function to set min
        /// </summary>
        /// <param name="min">min value</param>
        public override void SetMin(double min)
        {
            Min = min;
        }

        /// <summary>
        /// Overriden function to set max
        /// </summary>
        /// <param name="max">max value</param>
        public override void SetMax(double max)
        {
            Max = max;
        }

        /// <summary>
        /// Sets the refresh time.
        /// </summary>
        /// <param name="seconds">Interval</param>
        /// <remarks>
        /// Interval in milliseconds
        /// </remarks>
        public override void SetRefreshTime(int seconds)
        {
            // The value is in milliseconds despite the parameter name. Zero or a negative value is
            // stored, but no timer is started.
            RefreshTime = seconds;

            if (_refreshTime > 0)
            {
                //Initialize timer to refresh status of control periodically.
                try
                {
                    //If previous contents change its interval, destroy it and create a new one.
                    //There is a known Spinnaker bug which has a tendency to hang indefinitely if this is not done.
                    _timer          = new System.Windows.Forms.Timer();
                    _timer.Interval = _refreshTime;

                    //Register an event when the timer is ticked.
                    _timer.Tick += timer_Tick;

                    //Start calling the events and actions of the registered timer.
                    _timer.Start();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Core action to refresh the the value on this Numeric Edit
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // _initializing makes the slider handler and UpdateNodeValue return early, so
                // reloading the node's values does not write them back. Exceptions are swallowed,
                // and the finally clears the flag in every case.
                _initializing = true;
                UpdateControlValues(_nodeType, _nodeMap, PropertyToControl, ControlNameLabel);
                UpdateControlStatus();
            }
            catch (Exception)
            {
            }
            finally
            {
                _initializing = false;
            }
        }
        
        //See XMl for bindings/setters and getters

        /// <summary>
        /// Changes the value on Unit label
        /// </summary>
        /// <param name="unitLabel">unit of measure this control will have</param>
        public void SetUnitLabel(string unitLabel)
        {
            Unit = unitLabel;
        }

        /// <summary>
        /// Sets whether Unit label will appear or not
        /// </summary>
        /// <param name="visibility">visibility property</param>
        public void SetUnitLabelVisibility(Visibility visibility)
        {
            UnitLabelVisibility = visibility;
        }
        
        /// <summary>
        /// Sets the Edit Box to appear / disppear
        /// </summary>
        /// <param name="overrideDefault">override the default setting in xml</param>
        /// <param name="visibility">visibility enum</param>
        public void SetEditBoxVisibility (bool overrideDefault, Visibility visibility)
        {
            if (overrideDefault)
            {
                editbox.Visibility = visibility;
            }
        }

        /// <summary>
        /// Sets the SliderBar to appear / disppear
        /// </summary>
        /// <param name="visibility">visibility enum</param>
        public void SetSliderVisibility (Visibility visibility)
        {
            sliderbar.Visibility = visibility;
        }
        
        /// <summary>
        /// Gets minimum value for control
        /// </summary>
        /// <returns>minimum value</returns>
        public override double GetMin()
        {
            return Min;
        }

        /// <summary>
        /// Gets maximum value for control
        /// </summary>
        /// <returns>maximum value</returns>
        public override double GetMax()
        {
            return Max;
        }

        /// <summary>
        /// Connect to this node and starts out all initial values
        /// </summary>
        /// <param name="nodemap">NodeMap used by camera</param>
        /// <param name="nodename">node name to be connected and to use</param>
        /// <param name="namelabel">name label string</param>
        public override void Connect(INodeMap nodemap, string nodename, string namelabel = "")
        {
            _propertyToControl = nodename;
            _nodeMap           = nodemap;

            // nodename must not be null. A null map or an empty name is stored but leaves the
            // control unconnected, without an error.
            if (nodemap != null && nodename.Length > 0)
            {
                if (string.IsNullOrWhiteSpace(_serialNumber))
                {
                    this._serialNumber = BaseClass.RetrieveDeviceID(nodemap);
                }

                try
                {
                    // A missing or inaccessible node disables the control, is logged, and is
                    // rethrown carrying only its message.
                    _node = nodemap.GetNode<INode>(nodename);

                    if (_node == null)
                    {
                        throw new Exception("Feature not found");
                    }

                    _nodeType         = _node.GetType();
                    _featureAvailable = _node.IsImplemented;
                }
                catch (Exception ex)
                {
                    _featureAvailable = false;
                    UpdateControlStatus();
                    log.Debug(string.Format("{1}Problem accessing {0} node. {2}", _propertyToControl, this.FormatedSerialNumber, ex.Message), ex);
                    throw new Exception(string.Format("Problem accessing {0} node. {1}", _propertyToControl, ex.Message));
                }

                try
                {
                    _initializing = true;
                    // This must run first: it assigns _floatNode or _integerNode, which the alias
                    // check and the callback registration below rely on.
                    UpdateControlValues(_nodeType, _nodeMap, _propertyToControl, namelabel);

                    if (_nodeType == typeof(Float))
                    {
                        // The spinner is offered only for float nodes whose alias is an available,
                        // readable Integer node. The spinner writes that alias, not the float
                        // node.
                        if (_floatNode.Alias != null && _floatNode.Alias.IsAvailable && _floatNode.Alias.GetType() == typeof(Integer) && _floatNode.Alias.IsReadable)
                        {
                            _pAliasNode = _floatNode.Alias as Integer;

                            SpinButtonVisibility      = Visibility.Visible;
                            // The first spinner value is set here because _pAliasNode was still
                            // null when UpdateControlValues ran.
                            spinnerControl.Value      = _pAliasNode.Value;
                            spinnerControl.Change     = _pAliasNode.Increment;
                            spinnerControl.Maximum    = _pAliasNode.Max;
                            spinnerControl.Minimum    = _pAliasNode.Min;
                            // Subscribed only after the limits and value are set, so configuring
                            // the spinner does not write the alias.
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

                    // Callbacks are registered only after the values have loaded. If loading
                    // throws, the error is logged and no callback is registered.
                    UpdateControlStatus();
                    RegisterGenICamCallbacks();
                    RegisterInterfaceEvents();
                }
                catch (Exception exc)
                {
                    log.Error(string.Format("{1}Problem accessing {0} node.", _propertyToControl, this.FormatedSerialNumber), exc);
                }
                finally
                {
                    _initializing = false;                    
                }
            }            
        }

        /// <summary>
        /// Disconnects from the node and releases event handling for this control only.
        /// </summary>
        public override void Disconnect()
        {
            //Release callback
            try
            {
                if (_floatNode != null)
                {
                    _floatNode.Updated -= node_Updated;
                    _floatNode = null;
                }
                else if (_integerNode != null)
                {
                    _integerNode.Updated -= node_Updated;
                    _integerNode = null;
                }

                _node      = null;
                _mapper    = null;
                // Balances the increment in RegisterGenICamCallbacks.
                _counter--;
                base.Disconnect();
            }
            catch (Exception)
            {
            }
        }
       
        /// <summary>
        /// Registers callback for Genicam
        /// </summary>
        private void RegisterGenICamCallbacks()
        {
            //Attach a callback when this node has been changed externally.
            if (_floatNode != null)
            {
                // The float node takes precedence. Disconnect checks in the same order, so it
                // unsubscribes the same node.
                _floatNode.Updated += node_Updated;
            }
            else if (_integerNode != null)
            {
                _integerNode.Updated += node_Updated;
            }

            // The count rises even when neither typed node is set. The finalizer uses a nonzero
            // count to decide whether Disconnect is still due.
            _counter++;
        }

        /// <summary>
        /// Background worker RunWorkerCompletedEventHandler callback method.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">Contains the results for a cancelled background operation and the exception thrown by the backgroundworker.</param>
        private void _updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This check must come first: reading Result of a cancelled run throws.
            if (e.Cancelled)
            {
                return;
            }

            try
            {
                NodeStatus currentNodeStatus = (NodeStatus)e.Result;
                // _isUpdating makes node_Updated drop callbacks while these values are applied,
                // and _skipCallback stops the slider handler from writing during the synchronous
                // path.
                _isUpdating = true;
                _skipCallback = true;

                if (_controlNameLabel != currentNodeStatus.NodeDisplayName)
                {
                    ControlNameLabel = currentNodeStatus.NodeDisplayName;
                }

                if (_tooltip != currentNodeStatus.Tooltip)
                {
                    ControlToolTip = currentNodeStatus.Tooltip;
                }

                // Min and Max are applied before the value because the value's slider position is
                // computed from them.
                if (Min != currentNodeStatus.Min)
                {
                    Min            = currentNodeStatus.Min;
                }

                if (Max != currentNodeStatus.Max)
                {
                    Max            = currentNodeStatus.Max;
                    EditBoxTooltip = string.Format("Min: {0}, Max: {1}", Min.ToString("G5", CultureInfo.InvariantCulture), Max.ToString("G5", CultureInfo.InvariantCulture));
                }

                if (currentNodeStatus.CurrentValue != double.NaN)
                {
                    // When this handler runs off the dispatcher thread, the slider is updated
                    // through the dispatcher at Background priority.
                    if (!this.Dispatcher.CheckAccess())
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                                                             {
                                                                 // Unhooking the handler keeps the value just read
                                                                 // from the camera from being written straight back
                                                                 // to it. _skipCallback alone would not do this here:
                                                                 // when this block is posted through BeginInvoke, it
                                                                 // runs after the finally below has already cleared
                                                                 // _skipCallback.
                                                                 sliderbar.ValueChanged -= sliderbar_ValueChanged;
                                                                 CurrentValue           = currentNodeStatus.CurrentValue;
                                                                 sliderbar.ValueChanged += sliderbar_ValueChanged;
                                                             }), DispatcherPriority.Background);
                    }
                    else
                    {
                        sliderbar.ValueChanged -= sliderbar_ValueChanged;
                        CurrentValue           = currentNodeStatus.CurrentValue;
                        sliderbar.ValueChanged += sliderbar_ValueChanged;
                    }
                }

                // Not writable: the edit box stays enabled but read only, so its text can still be
                // selected.
                if (!currentNodeStatus.IsWritable)
                {
                    IsEditable               = false;
                    IsSliderBarEnabled       = false;
                    IsEditboxReadOnly        = true;
                    IsSpinnerControlEnabled  = false;
                    SpinButtonVisibility     = Visibility.Hidden;
                    return;
                }

                // Both branches return, so the Refresh at the end of this method runs only when an
                // exception was caught above.
                if (currentNodeStatus.IsWritable)
                {
                    IsEditable              = true;
                    IsSliderBarEnabled      = true;
                    IsEditboxEnabled        = true;
                    IsSpinnerControlEnabled = true;
                    SpinButtonVisibility    = Visibility.Visible;
                    IsEditboxReadOnly       = false;
                    return;
                }
            }
            catch (Exception exc)
            {
                log.Debug(string.Format("{1}There was a problem updating control status for \"{0}\"", _propertyToControl, this.FormatedSerialNumber), exc);
            }
            finally
            {
                _skipCallback = false;
                _isUpdating = false;
            }

            // If not in main thread
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                                                     {
                                                         Refresh();
                                                     }), DispatcherPriority.Background);
            }
            else
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Background worker DoWorkEventHandler callback method. Runs on a separate thread since updating camera can take a while
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">DoWorkEventArgs event args</param>
        private void _updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            //e.Argument converted to INode type since a Lock can block this node. So the value of this node should be copied.
            INode          nodeToUpdateWith = e.Argument as INode;
            BackgroundWorker bw             = sender as BackgroundWorker;

            // All operation on GenApi node must be done here since the lock applies to a separate Thread.
            NodeStatus nodeStatus = new NodeStatus(nodeToUpdateWith, null, 2);

            // A failed read cancels the run, so the completion handler leaves the control
            // unchanged.
            if (nodeStatus.ExceptionObject != null)
            {
                e.Cancel = true;
            }
            else
            {
                // Log callback value to logger if debug level is on.
                string message = string.Format("Spinnaker Callback: Feature=\"{0}\"", nodeStatus.NodeName);

                message += string.Format(", Value=\"{0}\"", nodeStatus.CurrentStringValue);

                BaseClass.LogNodeCallback(log, nodeStatus.NodeName, message);
                e.Result = nodeStatus;
            }
        }

        /// <summary>
        /// Update the control once the node changed
        /// </summary>
        /// <param name="node">FRef to node that tells what part was updated.</param>
        private void node_Updated(INode node)
        {
            // Callbacks are dropped while the thumb is dragged, while the control loads or writes
            // values itself (_initializing, _skipCallback), and while text is being edited, so a
            // camera value does not overwrite input in progress.
            if (!(!_dragStarted && !_initializing && !_skipCallback) || _isEditing == true)
            {
                return;
            }

            if (_nodeMap == null)
            {
                return;
            }

            // At most one read runs at a time. Updates that arrive while a read runs, or while its
            // result is being applied, are dropped, not queued; a later callback or a timer
            // refresh brings the control up to date.
            if (_updateWorker.IsBusy || this._isUpdating)
            {
                return;
            }

            // The node is read on the worker thread, and the result is applied in
            // _updateWorker_RunWorkerCompleted.
            _updateWorker.RunWorkerAsync(node);
        }

        /// <summary>
        /// Called when edit is first clicked. Used to save the change given to a control
        /// </summary>
        public void BeginEdit()
        {
            _isEditing = true;            

            //Save the old value in case editing is cancelled.
            double result = 0;

            // Only parsable text replaces the remembered value; otherwise the previous one is kept
            // for CancelEdit. Parsing uses the current culture.
            if (double.TryParse(editbox.Text, out result))
            {
                _oldValue = result;
            }
        }

        /// <summary>
        /// Called when escape key is pressed and the most recent editbox value will be the value that this node will have
        /// </summary>
        public void CancelEdit()
        {
            // Only the text is restored; the binding updates explicitly, so nothing is written to
            // the node.
            editbox.Text = _oldValue.ToString();
            _isEditing   = false;
        }

        /// <summary>
        /// Accept change and end the editing
        /// </summary>
        public void EndEdit()
        {
            //Save the new value in case editing is cancelled.
            double result = 0;

            if (double.TryParse(editbox.Text, out result))
            {
                // The accepted text becomes the value that Escape returns to.
                _oldValue = result;
            }

            _isEditing = false;
        }

        /// <summary>
        /// TextChanged callback for the TextBox in this control
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">KeyEventArgs args</param>
        private void editbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //It gives an ok value and does not give a callback to the node when doing a copy from another control
            if (_initializing)
            {
                return;
            }

            BeginEdit();

            if (!CheckValueBounds(editbox.Text))
            {
                CancelEdit();
            }
            else
            {
                try
                {
                    double tmpdoubval = 0;

                    // While the box has keyboard focus the text is only committed on Return or focus loss.
                    if (!editbox.IsKeyboardFocusWithin && double.TryParse(editbox.Text, out tmpdoubval))
                    {
                        CurrentValue = (tmpdoubval);
                        SyncSpinnerValue();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Bypass mouse double click event if ever it happens
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">MouseClickEventArgs event args</param>
        private void editbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click selects all the text instead of one word. Every click starts an edit,
            // so node callbacks are held off from then on.
            if (e.ClickCount == 2)
            {
                e.Handled = true;
                editbox.SelectAll();
            }

            BeginEdit();
        }

        /// <summary>
        /// Eats double clicks on the slider bar
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">RoutedEventArgs e</param>
        private void Sliderbar_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // Double clicks are swallowed.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Check value bounds whether a value inputted in editbox is within maximum and minimum allowed Max an Min values
        /// </summary>
        /// <param name="input">the string containing editbox value</param>
        /// <returns>true if in bounds and false if not</returns>
        private bool CheckValueBounds(string input)
        {
            // All input is rejected while values are being loaded.
            if (_initializing)
            {
                return false;
            }
            
            // The default is true, so a missing or non-writable node, a node type other than
            // Integer or Float, or an exception inside the check lets the input pass. Only a
            // failed parse or an out-of-range value fails it.
            bool validate = true;

            if (_nodeType == typeof(Integer))
            {
                try
                {
                    if (_integerNode != null && _integerNode.IsWritable)
                    {
                        string val;

                        // The mapper turns displayed text into the node's format before parsing.
                        if (_mapper != null)
                        {
                            val = _mapper.ConvertStringToNodeFormat(_propertyToControl, input);
                        }
                        else
                        {
                            val = input;
                        }

                        long result = 0;

                        // Integer nodes accept only whole numbers: "12.5" fails this parse and is
                        // rejected. Parsing uses the current culture.
                        if (long.TryParse(val, out result))
                        {
                            if ((result < Min) || (result > Max))
                            {
                                validate = false;
                            }
                        }
                        else
                        {
                            validate = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (_nodeType == typeof(Float))
            {
                try
                {
                    if (_floatNode != null && _floatNode.IsWritable)
                    {
                        string val;

                        if (_mapper != null)
                        {
                            val = _mapper.ConvertStringToNodeFormat(_propertyToControl, input);
                        }
                        else
                        {
                            val = input;
                        }

                        float result = 0;

                        // The input is parsed in single precision and compared against the double
                        // limits.
                        if (float.TryParse(val, out result))
                        {
                            if ((result < Min) || (result > Max))
                            {
                                validate = false;
                            }
                        }
                        else
                        {
                            validate = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return validate;
        }
        
        /// <summary>
        /// Update control automatically.
        /// </summary>
        private void UpdateControlStatus()
        {
            try
            {
                // There are three states. An unavailable node disables everything, including the
                // text. A read-only node keeps the text enabled but read only. A writable node
                // enables everything.
                if (_node == null || !_node.IsAvailable)
                {
                    IsEditable               = false;
                    IsSliderBarEnabled       = false;
                    IsEditboxEnabled         = false;
                    IsSpinnerControlEnabled  = false;
                    SpinButtonVisibility     = Visibility.Hidden;
                    return;
                }

                if (!_node.IsWritable)
                {
                    IsEditable              = false;
                    IsSliderBarEnabled      = false;
                    IsEditboxReadOnly       = true;
                    IsSpinnerControlEnabled = false;
                    SpinButtonVisibility    = Visibility.Hidden;
                    return;
                }

                IsEditable              = true;
                IsSliderBarEnabled      = true;
                IsEditboxEnabled        = true;
                IsSpinnerControlEnabled = true;
                SpinButtonVisibility    = Visibility.Visible;
                IsEditboxReadOnly       = false;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}There was a problem updating control status.", this.FormatedSerialNumber), ex);
                // Rethrown carrying only the message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Update control automatically.
        /// </summary>
        /// <param name="type">type of thi control</param>
        /// <param name="nodemap">nodemap to use</param>
        /// <param name="nodename">node name to  connect to</param>
        /// <param name="namelabel">name label string</param>
        private void UpdateControlValues(Type type, INodeMap nodemap, string nodename, string namelabel = "")
        {
            if (type == typeof(Float))
            {
                try
                {
                    _floatNode = nodemap.GetNode<IFloat>(nodename);
                }
                catch (Exception exc)
                {
                    log.Error(string.Format("{1}Problem obtaining {0} from NodeMap.", nodename, this.FormatedSerialNumber), exc);
                    // When the lookup fails, the method returns before the tooltip is updated.
                    return;
                }

                // Min and Max are updated before the value because CurrentValue converts with
                // them.
                if (Min != _floatNode.Min)
                {
                    Min = _floatNode.Min;                    
                }

                if (Max != _floatNode.Max)
                {
                    Max = _floatNode.Max;
                }

                ControlNameLabel = (namelabel.Length == 0) ? _floatNode.DisplayName : namelabel;
                Unit             = _floatNode.Unit;
                ControlToolTip   = _floatNode.ToolTip;

                IsNodeReadable = _floatNode.IsReadable;

                if (_isNodeReadable)
                {
                    try
                    {
                        // _skipCallback keeps the loaded value from being written back. The
                        // spinner value is read under the same guard, so the spinner handler
                        // returns early.
                        _skipCallback = true;

                        if (_pAliasNode != null && _pAliasNode.IsReadable)
                        {
                            SpinnerValue = _pAliasNode.Value;
                        }
                        
                         CurrentValue = _floatNode.Value;
                    }
                    catch
                    {
                    }
                    finally
                    {
                        _skipCallback = false;
                    }
                }
            }
            else if (type == typeof(Integer))
            {
                try
                {
                    _integerNode = nodemap.GetNode<IInteger>(nodename);
                }
                catch (Exception exc)
                {
                    log.Error(string.Format("{1}Problem obtaining {0} from NodeMap.", nodename, this.FormatedSerialNumber), exc);
                    return;
                }

                if (Min != _integerNode.Min)
                {
                    Min = _integerNode.Min;                    
                }

                if (Max != _integerNode.Max)
                {
                    Max = _integerNode.Max;                    
                }

                Increment               = _integerNode.Increment;
                // Snapping applies to the 0..100 position scale with the default tick spacing of
                // 1, so integer nodes get 101 thumb positions, not one per node value.
                sliderbar.IsSnapToTickEnabled = true;

                IsNodeReadable = _integerNode.IsReadable;

                if (_isNodeReadable)
                {
                    try
                    {
                        _skipCallback = true;
                        CurrentValue = _integerNode.Value;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        _skipCallback = false;
                    }
                }

                ControlNameLabel = (namelabel.Length == 0) ? _integerNode.DisplayName : namelabel;
                // Integer nodes show no unit.
                Unit             = string.Empty;
                ControlToolTip   = _integerNode.ToolTip;
            }
            else
            {
                log.Warn(string.Format("{0}Unexpected control type.", this.FormatedSerialNumber));
            }
            
            // Always update
            try
            {
                // The limits are shown with 5 significant digits in invariant format; for example,
                // a Max of 12345678 shows as 1.2346E+07. This also runs for unexpected node types.
                editbox.ToolTip = string.Format("Min: {0}, Max: {1}", Min.ToString("G5", CultureInfo.InvariantCulture), Max.ToString("G5", CultureInfo.InvariantCulture));
            }
            catch
            {
            }

        }

        /// <summary>
        /// Timer tick callback or timer event handler function. Refreshes control contents on elapsed time.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">event args</param>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            try
            {

                // Refreshing is skipped during a drag so that the periodic reload does not move
                // the thumb under the pointer.
                if (_dragStarted || _editStarted)
                {
                    return;
                }

                this.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// KeyDown callback for the editbox. Looks for return key that signals parameter change.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">event args</param>
        private void editbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    // Out-of-range or unparsable text restores the last accepted text instead of
                    // writing.
                    if (!CheckValueBounds(editbox.Text))
                    {
                        CancelEdit();
                    }
                    else
                    {
                        EndEdit();
                        BindingExpression bind = editbox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                        // The edit box binding updates only on explicit request, so this is where
                        // typed text reaches CurrentValue. The resulting slider change then writes
                        // the node through sliderbar_ValueChanged. If the text maps to the
                        // position the slider already has, no change event fires and nothing is
                        // written.
                        bind.UpdateSource();
                        // The alias is read again after the write, because writing the float node
                        // can change it.
                        SyncSpinnerValue();
                    }
                }
                catch
                {
                }
            }
            else if (e.Key == Key.Escape)
            {
                CancelEdit();
            }
        }

        /// <summary>
        /// Callback for the editbox losing focus. Commits the typed value if it is within bounds.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">event args</param>
        private void editbox_LostFocus(object sender, RoutedEventArgs e)
        {
            _editStarted = false;

            if (!CheckValueBounds(editbox.Text))
            {
                CancelEdit();
            }
            else
            {
                EndEdit();
                BindingExpression bind = editbox.GetBindingExpression(TextBox.TextProperty);
                // This is the same commit path as Return, so leaving the box by Tab or by a click
                // also writes the node.
                bind.UpdateSource();
                SyncSpinnerValue();
            }
        }

        /// <summary>
        /// Callback for track bar event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">Slider thumb drag completed event after release of left mouse button</param>
        private void sliderbar_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            //Smooth out the value to multiples of increment since this is keyboard increment press and up/down/left/right shortcut keys displacement is not properly synced
            //after this has been dragged.
            CurrentValue = log2Double(sliderbar.Value);

            // On release, the value is written once more. _dragStarted is cleared only after this
            // write, so callbacks raised by the write are still dropped.
            UpdateNodeValue();            
            _dragStarted = false;
            SyncSpinnerValue();
        }

        /// <summary>
        /// Sets Bool to true when drag of slider starts
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">Slider thumb drag started event</param>
        private void sliderbar_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // While this is set, node_Updated and timer_Tick leave the control alone.
            _dragStarted = true;
        }

        /// <summary>
        /// CallBack for Track Bar Drag
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">Slider thumb value changed event</param>
        private void sliderbar_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (_skipCallback || _initializing)
            {
                return;
            }

            //Do the calculation once for logarithmic 
            CurrentValue = log2Double(sliderbar.Value);
            // This runs on every position change, including each step of a drag, so the camera
            // follows the thumb while it moves.
            UpdateNodeValue();
        }

        /// <summary>
        /// Updates the actual Genicam Node with the recent value its been set.
        /// </summary>
        /// <returns>True if the node was writable and the update was attempted.</returns>
        private bool UpdateNodeValue()
        {
            // While values are being loaded, nothing is written and false is returned.
            if (_initializing)
            {
                return false;
            }

            bool bSucceed = true;
             
            if (_nodeType == typeof (Integer))
            {
                try
                {
                    if (_integerNode != null && _integerNode.IsWritable)
                    {
                        double received_value = CurrentValue;
                        double check_value    = _integerNode.Value;

                        if (PropertyToControl == "DeviceLinkThroughputLimit")
                        {
                            // the value must be in this list, or else will always be rounded to next value
                            long val = 0;
                            long newVal = 0;
                            int counter = 0;

                            // DeviceLinkThroughputLimit accepts only Min + k * Increment. The loop
                            // ends with newVal at the first grid value not below the target and
                            // val at the grid value before it. Example: Min 1000, Increment 500,
                            // target 2300: the grid runs 1000, 1500, 2000, 2500, and the loop
                            // stops with val 2000 and newVal 2500. A target at or below zero skips
                            // the loop and leaves both at 0.
                            while (newVal < received_value)
                            {
                                val = newVal;
                                newVal = _integerNode.Increment * counter++ + _integerNode.Min;
                            }

                            // Rounds in the direction of movement relative to the node's current
                            // value. With the example above and a current value of 2000, the step
                            // is upward and 2500 is written; from a current value of 2600, 2000
                            // would be written.
                            if (received_value < check_value)
                            {
                                received_value = val;
                            }
                            else
                            {
                                received_value = newVal;
                            }
                        }
                        else
                        {
                            // Other integer nodes are stepped one unit at a time in the direction
                            // of movement until the value divides by Increment. This grid counts
                            // from zero, not from Min. Example: Increment 4, current value 8:
                            // target 10 becomes 12, and target 6 becomes 4.
                            received_value = Math.Round(received_value);
                            while (!(received_value % _integerNode.Increment == 0))
                            {
                                if (received_value < check_value)
                                {
                                    received_value--;
                                }
                                else
                                {
                                    received_value++;
                                }
                            }
                        }

                        // Value Correction is automatically done in the Main Property class. This is normal.
                        //Updated to an integer since its value thrown is a double, retries so that the changed value is actually set
                        bool updated = false;
                        int counter1 = 0;

                        // At most k_numOfRetried (5) attempts are made, and each failure is
                        // swallowed. If all of them fail, nothing is thrown and bSucceed stays
                        // true, so the return value means a write was attempted, not that it took
                        // effect.
                        while (!updated && counter1 < k_numOfRetried)
                        {
                            try
                            {
                                // Set around the write so that an Updated callback the write
                                // raises is ignored.
                                _skipCallback      = true;
                                // The cast drops any fractional part.
                                _integerNode.Value = (long)received_value;
                                LogNodeUpdateAction(log, _node, received_value.ToString());
                                updated = true;
                            }
                            catch (Exception)
                            {
                                counter1++;
                            }
                            finally
                            {
                                _skipCallback = false;
                            }
                        }
                    }
                    else
                    {
                        bSucceed = false;
                    }
                }
                catch (Exception ex)
                {
                    bSucceed = false;
                    // The read-back in the finally block still runs before this exception leaves.
                    // Dependent controls below are not refreshed on this path.
                    throw new Exception(string.Format("Error updating node value for {0}. {1}", _propertyToControl, ex.Message));
                }
                finally
                {
                    // Reads the value again and assign it to the control. It is necessary to have this in case, values that has been set are corrected.
                    if (_integerNode != null && _integerNode.IsReadable)
                    {
                        // The node may have corrected the value, so it is read back under
                        // _skipCallback. Without the flag, moving the slider to the corrected
                        // value would fire sliderbar_ValueChanged and write again.
                        _skipCallback = true;
                        CurrentValue = _integerNode.Value;
                        _skipCallback = false;
                    }
                }
            }
            else if (_nodeType == typeof (Float))
            {
                try
                {
                    if (_floatNode != null && _floatNode.IsWritable)
                    {
                        // Value Correction is automatically done in the Main Property class. This is normal.
                        //Retries so that the changed value is actually set
                        bool updated = false;
                        int counter1 = 0;

                        while (!updated && counter1 < k_numOfRetried)
                        {
                            try
                            {
                                _skipCallback      = true;
                                // This writes the value recovered from the slider position, not
                                // the text as typed, so it can differ from the typed number in the
                                // last digits.
                                _floatNode.Value = CurrentValue;
                                LogNodeUpdateAction(log, _node, CurrentValue.ToString());
                                updated = true;
                            }
                            catch (Exception)
                            {
                                counter1++;
                            }
                            finally
                            {
                                _skipCallback = false;
                            }
                        }
                    }
                    else
                    {
                        bSucceed = false;
                    }
                }
                catch (Exception ex)
                {
                    bSucceed = false;
                    throw new Exception(string.Format("Error updating node value for {0}. {1}", _propertyToControl, ex.Message));
                }
                finally
                {
                    // Reads the value again and assign it to the control. It is necessary to have this in case, values that has been set are corrected.
                    if (_floatNode != null && _floatNode.IsReadable)
                    {
                        _skipCallback = true;
                        CurrentValue = _floatNode.Value;
                        _skipCallback = false;
                    }
                }
            }

            // After every write attempt, the controls in the dependency list are refreshed.
            if (_dependencyControlList != null && _dependencyControlList.Count > 0)
            {
                _dependencyControlList.Refresh();
            }

            return bSucceed;
        }

        #region Layout Modifier

        /// <summary>
        /// Makes slider appear on the right part of this control
        /// </summary>
        public void SliderAppearRight()
        {
            try
            {
                // Held while the elements are moved, so slider changes during the rebuild are not
                // written.
                _skipCallback = true;

                //clear children
                rootLayout.Children.Clear();

                //only one dock order
                DockPanel.SetDock(nameLabel, Dock.Left);
                DockPanel.SetDock(editboxContainer, Dock.Left);
                DockPanel.SetDock(unitLabel, Dock.Left);
                DockPanel.SetDock(lockIcon, Dock.Left);

                //re-add everything
                rootLayout.Children.Add(nameLabel);
                rootLayout.Children.Add(editboxContainer);
                rootLayout.Children.Add(unitLabel);
                rootLayout.Children.Add(lockIcon);
                // Added last, so the slider, as the panel's last child, fills the remaining width.
                rootLayout.Children.Add(sliderbar);

                UpdateControlStatus();
            }
            catch
            {
            }
            finally
            {
                _skipCallback = false;
            }
        }

        /// <summary>
        /// Makes slider appear on the left part of this control
        /// </summary>
        public void SliderAppearLeft()
        {
            try
            {
                _skipCallback = true;
                //clear children
                rootLayout.Children.Clear();

                DockPanel.SetDock(nameLabel, Dock.Left);
                DockPanel.SetDock(unitLabel, Dock.Right);
                DockPanel.SetDock(editboxContainer, Dock.Right);
                DockPanel.SetDock(lockIcon, Dock.Right);

                //re-add everything
                rootLayout.Children.Add(nameLabel);
                rootLayout.Children.Add(unitLabel);
                rootLayout.Children.Add(editboxContainer);
                rootLayout.Children.Add(lockIcon);
                rootLayout.Children.Add(sliderbar);

                UpdateControlStatus();
            }
            catch
            {
            }
            finally
            {
                _skipCallback = false;
            }
        }

        /// <summary>
        /// Makes name label appear on the top part of this control.
        /// </summary>
        public void LabelAppearOnTop()
        {
            try
            {
                _skipCallback = true;

                //clear children
                rootLayout.Children.Clear();

                // The root panel must be cleared first: an element can belong to only one panel,
                // and the elements move into a new row panel here.
                DockPanel.SetDock(nameLabel, Dock.Top);
                DockPanel.SetDock(lockIcon, Dock.Right);
                DockPanel.SetDock(unitLabel, Dock.Right);
                DockPanel.SetDock(editboxContainer, Dock.Right);
                DockPanel.SetDock(sliderbar, Dock.Left);

                DockPanel bottomrowpanel = new DockPanel();

                DockPanel.SetDock(bottomrowpanel, Dock.Bottom);

                //re-add everything
                bottomrowpanel.Children.Add(lockIcon);
                bottomrowpanel.Children.Add(unitLabel);
                bottomrowpanel.Children.Add(editboxContainer);
                // The slider is the last child of the new row panel, so it fills the row's
                // remaining width.
                bottomrowpanel.Children.Add(sliderbar);

                // Turned off so the row stays docked at the bottom at its own height instead of
                // filling the space left below the label.
                rootLayout.LastChildFill = false;

                rootLayout.Children.Add(nameLabel);
                rootLayout.Children.Add(bottomrowpanel);

                UpdateControlStatus();
            }
            catch
            {
            }
            finally
            {
                _skipCallback = false;
            }
        }

        /// <summary>
        /// Makes name label appear on the bottom part of this control
        /// </summary>
        public void LabelAppearOnBottom()
        {
            try
            {
                _skipCallback = true;
                //clear children
                rootLayout.Children.Clear();

                DockPanel temprowpanel = new DockPanel();

                DockPanel.SetDock(nameLabel, Dock.Bottom);
                DockPanel.SetDock(lockIcon, Dock.Right);
                DockPanel.SetDock(unitLabel, Dock.Right);
                DockPanel.SetDock(editboxContainer, Dock.Right);
                DockPanel.SetDock(sliderbar, Dock.Left);

                //re-add everything
                temprowpanel.Children.Add(lockIcon);
                temprowpanel.Children.Add(unitLabel);
                temprowpanel.Children.Add(editboxContainer);
                temprowpanel.Children.Add(sliderbar);

                // The label docks at the bottom, and the row panel, added last, fills the space
                // above it.
                rootLayout.Children.Add(nameLabel);
                rootLayout.Children.Add(temprowpanel);

                UpdateControlStatus();
            }
            catch
            {
            }
            finally
            {
                _skipCallback = false;
            }
        }

        /// <summary>
        /// Syncs spinner value if available.
        /// </summary>
        private void SyncSpinnerValue()
        {
            if (_pAliasNode != null && _pAliasNode.IsReadable)
            {
                // The handler is unhooked so that reading the alias back does not write it to the
                // camera again.
                spinnerControl.ValueChanged -= spinnerControl_ValueChanged;
                SpinnerValue = _pAliasNode.Value;
                spinnerControl.ValueChanged += spinnerControl_ValueChanged;
            }
        }

        /// <summary>
        /// Doubleclick Event handler
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">Value to be used</param>
        private void spinnerControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Callback for double clicks on the spinner buttons, stepping the spinner value
        /// </summary>
        /// <param name="sender">Object reference</param>
        /// <param name="e">MouseEventArgs</param>
        private void spinnerControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                e.Handled = true;
                object origsrc = e.OriginalSource;

                if (origsrc != null && origsrc.GetType() == typeof(Rectangle))
                {
                    Rectangle rect = origsrc as Rectangle;

                    if (rect == null)
                    {
                        return;
                    }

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

        /// <summary>
        /// Writes the spinner value to the alias node of this control
        /// </summary>
        /// <param name="sender">Object Sender</param>
        /// <param name="e">Event handler for spinner control valuep changed event arg</param>
        private void spinnerControl_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<decimal> e)
        {
            // Changes made while the control loads its own values are not written.
            if (_skipCallback)
            {
                return;
            }

            if (_pAliasNode != null)
            {
                try
                {
                    if (_pAliasNode.IsWritable)
                    {
                        // Logged before the write, so a write that then fails still appears in the
                        // log.
                        LogNodeUpdateAction(log, _pAliasNode, SpinnerValue.ToString());
                        _pAliasNode.Value = SpinnerValue;
                    }
                }
                catch (Exception exc)
                {
                    log.Debug(string.Format("{1}Problem updating pAlias \"{2}\" for {0} node.", _propertyToControl, this.FormatedSerialNumber, _pAliasNode.Name), exc);
                }
            }
        }

        /// <summary>
        /// Logarithmic Slider Controls begin here
        /// </summary>
        /// <param name="position">slider value to convert logarithmically</param>
        /// <returns>value corresponding to given position (as a value between _minimum and _maximum) </returns>
        double log2Double(double position)
        {
            // position will be between 0 and 100
            const int minp = 0;
            const int maxp = 100;

            // Maps a slider position in 0..100 onto Min..Max, so equal thumb travel multiplies the
            // value by the same factor. Example: Min 10, Max 1000 gives scale ln(100)/100;
            // position 50 gives exp(ln 10 + 50 * ln(100)/100) = 100, position 0 gives 10 and
            // position 100 gives 1000. Both limits must be positive: the log of zero is negative
            // infinity and of a negative number NaN, and either one makes the result NaN or
            // infinite.
            double minv = Math.Log(Min);
            double maxv = Math.Log(Max);

            // calculate adjustment factor
            double scale = (maxv - minv) / (maxp - minp);

            return Math.Exp(minv + scale * (position - minp));
        }

        /// <summary>
        /// Convert value to a logarithmic spot on the slider
        /// </summary>
        /// <param name="value">value to be rendered on the slider logarithmically</param>
        /// <returns>position corresponding to given value</returns>
        double double2Log(double value)
        {
            const int minp = 0;
            const int maxp = 100;

            // Inverse of log2Double. Example: value 100 with Min 10 and Max 1000 gives (ln 100 -
            // ln 10) / (ln(100)/100) = 50.
            double minv = Math.Log(Min);
            double maxv = Math.Log(Max);

            // calculate adjustment factor
            double scale = (maxv - minv) / (maxp - minp);

            // Values outside Min..Max give positions outside 0..100 (with the limits above, 10000
            // gives 150), and the slider then coerces them into its range. When Min equals Max the
            // scale is zero and the result is infinite or NaN, which the CurrentValue setter
            // drops.
            return (Math.Log(value) - minv) / scale + minp;
        }

        /// <summary>
        /// Select All After gaining focus
        /// </summary>
        /// <param name="sender">Object Sender.</param>
        /// <param name="e">Event handler for route event arg</param>
        private void editbox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus selects all the text so typing replaces it, and it starts an edit.
            _editStarted = true;
            editbox.SelectAll();
            BeginEdit();
        }

        #endregion
    }
}
