/*
 * Ties one numeric integer or float GenICam node to a WPF control made of a slider, a formatted
 * edit box, a unit label and, for float nodes with a readable integer alias, a spinner. Connect
 * looks up the node, fills Min, Max, CurrentValue and labels through UpdateControlValues, sets the
 * enabled state through UpdateControlStatus and subscribes node_Updated. User changes from a
 * slider drag, an edit-box commit or the spinner go through UpdateNodeValue or the alias node,
 * which write the node and then read it back. Node-side changes arrive in node_Updated, which runs
 * a BackgroundWorker to take a NodeStatus snapshot that RunWorkerCompleted applies on the UI
 * before Refresh; a timer also calls Refresh periodically. The flags _skipCallback, _initializing,
 * _dragStarted and _isUpdating are shared across these paths so that the control's own writes do
 * not echo back as new updates.
 */
namespace SpinnakerNET.GUI.WPFControls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using log4net;
    using log4net.Core;
    using log4net.Layout;
    using log4net.Repository.Hierarchy;
    using Microsoft.Win32;
    using SpinnakerNET;
    using SpinnakerNET.GenApi;
    using Visibility = System.Windows.Visibility;

    public sealed partial class SliderControl : BaseClass, IEditableObject
    {
        /// <summary>
        /// Registered under the name "CurrentValue" with a default of 0. CurrentValue reads and
        /// writes through it instead of a backing field, so it can take part in WPF binding and
        /// change notification without NotifyPropertyChanged.
        /// </summary>
        public static DependencyProperty ValueProperty =
            DependencyProperty.Register("CurrentValue", typeof (double), typeof (SliderControl), new FrameworkPropertyMetadata((double)0));

        //
        // Properties
        //

        // IsSliderBarEnabled
        public bool IsSliderBarEnabled
        {
            get
            {
                return this._isSliderBarEnabled;
            }
            set
            {
                this._isSliderBarEnabled = value;
                // Notification is raised on every assignment, even when the value is unchanged.
                // The status methods below assign this flag without comparing first.
                this.NotifyPropertyChanged("IsSliderBarEnabled");
            }
        }

        // IsEditboxEnabled
        public bool IsEditboxEnabled
        {
            get
            {
                return this._isEditboxEnabled;
            }
            set
            {
                this._isEditboxEnabled = value;
                // Like the other state flags, this is set by UpdateControlStatus and the worker
                // completion handler. The read-only branches leave it as it was and only set
                // IsEditboxReadOnly.
                this.NotifyPropertyChanged("IsEditboxEnabled");
            }
        }

        // IsEditboxReadOnly
        public bool IsEditboxReadOnly
        {
            get
            {
                return this._isEditboxReadOnly;
            }
            set
            {
                this._isEditboxReadOnly = value;
                // True when the node is readable but not writable, so the box still shows the
                // value but cannot be typed into.
                this.NotifyPropertyChanged("IsEditboxReadOnly");
            }
        }

        // IsSpinnerControlEnabled
        public bool IsSpinnerControlEnabled
        {
            get
            {
                return this._isSpinnerControlEnabled;
            }
            set
            {
                this._isSpinnerControlEnabled = value;
                // Follows the node's writability in the same places as IsSliderBarEnabled.
                this.NotifyPropertyChanged("IsSpinnerControlEnabled");
            }
        }

        // SpinButtonVisibility
        public Visibility SpinButtonVisibility
        {
            get
            {
                // With no alias node the getter reports Hidden, whatever was stored.
                // UpdateControlStatus setting Visible for a writable node therefore only shows the
                // spinner for float nodes whose integer alias was found in Connect.
                if (this._pAliasNode == null)
                {
                    return Visibility.Hidden;
                }
                return this._SpinButtonVisibility;
            }
            set
            {
                this._SpinButtonVisibility = value;
                this.NotifyPropertyChanged("SpinButtonVisibility");
            }
        }

        // IsNodeReadable
        public bool IsNodeReadable
        {
            get
            {
                return this._isNodeReadable;
            }
            private set
            {
                // The setter is private; it is only assigned from the node's IsReadable &&
                // IsAvailable, in UpdateControlValues and in the worker completion handler.
                this._isNodeReadable = value;
                this.NotifyPropertyChanged("IsNodeReadable");
            }
        }

        // CurrentValue
        public double CurrentValue
        {
            get
            {
                // Stored in ValueProperty; UpdateControlValues and the completion handler assign
                // it from the node value.
                return (double)this.GetValue(ValueProperty);
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        // SpinnerValue
        public Int64 SpinnerValue
        {
            get
            {
                return this._spinnerValue;
            }
            set
            {
                this._spinnerValue = value;
                // Holds the alias node's integer value. spinnerControl_ValueChanged writes it to
                // the alias, and SyncSpinnerValue reloads it from the alias.
                this.NotifyPropertyChanged("SpinnerValue");
            }
        }

        // EditBoxTooltip
        public string EditBoxTooltip
        {
            get
            {
                return this._editBoxTooltip;
            }
            set
            {
                this._editBoxTooltip = value;
                // Set to text of the form "Min: x, Max: y", with both numbers formatted as G5 in
                // the invariant culture.
                this.NotifyPropertyChanged("EditBoxTooltip");
            }
        }

        // Min
        public double Min
        {
            get
            {
                // Holds the node's minimum as last read. CheckValueBounds compares typed input
                // against this field, not against a fresh read of the node. GetMin returns the
                // slider's own Minimum instead.
                return this._min;
            }
            set
            {
                this._min = value;
                this.NotifyPropertyChanged("Min");
            }
        }

        // Max
        public double Max
        {
            get
            {
                // Holds the node's maximum as last read, with a default of 1. GetMax reads the
                // slider's Maximum, not this field.
                return this._max;
            }
            set
            {
                this._max = value;
                this.NotifyPropertyChanged("Max");
            }
        }

        // IncrementSmall
        public double IncrementSmall
        {
            get
            {
                // Recomputed from the integer node's Increment on every integer write in
                // UpdateNodeValue. The default of 1 stays for float nodes.
                return this._smallIncrement;
            }
            set
            {
                this._smallIncrement = value;
                this.NotifyPropertyChanged("IncrementSmall");
            }
        }

        // IncrementLarge
        public double IncrementLarge
        {
            get
            {
                // Always twice IncrementSmall after an integer write; for example, a node
                // increment of 4 gives 8.
                return this._largeIncrement;
            }
            set
            {
                this._largeIncrement = value;
                this.NotifyPropertyChanged("IncrementLarge");
            }
        }

        public string Unit
        {
            get
            {
                // Taken from the float node's Unit. It is set to an empty string for integer
                // nodes.
                return this._unit;
            }
            set
            {
                this._unit = value;
                this.NotifyPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// Unlike the notifying properties above, this and the following layout properties pass
        /// straight through to the named XAML elements and raise no property-change notification.
        /// </summary>
        public Visibility UnitLabelVisibility
        {
            get
            {
                // Retrieve property
                return this.unitLabel.Visibility;
            }
            set
            {
                // Assign property
                this.unitLabel.Visibility = value;
            }
        }

        /// <summary>
        /// Reads and writes the edit box's own Visibility; SetEditBoxVisibility sets it only when
        /// overrideDefault is true.
        /// </summary>
        public Visibility EditBoxVisibility
        {
            get
            {
                // Retrieve property
                return this.editbox.Visibility;
            }
            set
            {
                // Assign property
                this.editbox.Visibility = value;
            }
        }

        /// <summary>
        /// Hides or shows only the slider element; the edit box and labels keep their own
        /// visibility.
        /// </summary>
        public Visibility SliderVisibility
        {
            get
            {
                // Retrieve property
                return this.sliderbar.Visibility;
            }
            set
            {
                // Assign property
                this.sliderbar.Visibility = value;
            }
        }

        /// <summary>
        /// These two width limits apply to the name label only.
        /// </summary>
        public double MinLabelWidth
        {
            get
            {
                // Retrieve property
                return this.nameLabel.MinWidth;
            }
            set
            {
                // Assign property
                this.nameLabel.MinWidth = value;
            }
        }

        public double MaxLabelWidth
        {
            get
            {
                // Retrieve property
                return this.nameLabel.MaxWidth;
            }
            set
            {
                // Assign property
                this.nameLabel.MaxWidth = value;
            }
        }

        /// <summary>
        /// The getter returns ActualWidth, the rendered width, while the setter sets the requested
        /// Width. Reading back right after setting can therefore return the old size until WPF has
        /// run a layout pass.
        /// </summary>
        public double EditBoxWidth
        {
            get
            {
                // Retrieve property
                return this.editbox.ActualWidth;
            }
            set
            {
                // Assign property
                this.editbox.Width = value;
            }
        }

        /// <summary>
        /// Lower and upper width limits for the edit box, passed straight to the element.
        /// </summary>
        public double MinEditBoxWidth
        {
            get
            {
                // Retrieve property
                return this.editbox.MinWidth;
            }
            set
            {
                // Assign property
                this.editbox.MinWidth = value;
            }
        }

        public double MaxEditBoxWidth
        {
            get
            {
                // Retrieve property
                return this.editbox.MaxWidth;
            }
            set
            {
                // Assign property
                this.editbox.MaxWidth = value;
            }
        }

        /// <summary>
        /// Setting true rebuilds the layout at once through LabelAppearOnTop. Setting false only
        /// stores the flag and does not restore a side-by-side layout.
        /// </summary>
        public bool NameLabelOnTop
        {
            get
            {
                // Retrieve property
                return this._nameLabelOnTop;
            }
            set
            {
                // Assign property
                this._nameLabelOnTop = value;

                // The layout is rebuilt on every true assignment, including a repeated one.
                if (this._nameLabelOnTop)
                {
                    this.LabelAppearOnTop();
                }
            }

        }

        bool _nameLabelOnTop = false;

        /// <summary>
        /// Works like NameLabelOnTop but calls LabelAppearOnBottom. The copy constructor assigns
        /// Top and then Bottom, so when both are true the bottom layout is the one left in place.
        /// </summary>
        public bool NameLabelOnBottom
        {
            get
            {
                // Retrieve property
                return this._nameLabelOnBottom;
            }
            set
            {
                // Assign property
                this._nameLabelOnBottom = value;

                if (this._nameLabelOnBottom)
                {
                    this.LabelAppearOnBottom();
                }
            }

        }

        bool _nameLabelOnBottom = false;

        //
        // Fields
        //

        private const int k_numOfRetried = 5;
        /// <summary>
        /// One logger shared by all instances; messages are prefixed with FormatedSerialNumber so
        /// that entries from different cameras can be told apart.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(SliderControl));
        bool _isNodeReadable = false;
        bool _disposed = false;
        /// <summary>
        /// The untyped node found by Connect. UpdateControlStatus checks it for IsAvailable,
        /// IsImplemented and IsWritable.
        /// </summary>
        INode _node;
        /// <summary>
        /// Filled by UpdateControlValues only when _nodeType is Integer; Disconnect unsubscribes
        /// from it and clears it.
        /// </summary>
        IInteger _integerNode;
        /// <summary>
        /// Filled by UpdateControlValues only when _nodeType is Float. Disconnect checks it before
        /// _integerNode.
        /// </summary>
        IFloat _floatNode;
        /// <summary>
        /// The last edit-box number that parsed, recorded by BeginEdit and EndEdit. CancelEdit
        /// writes it back into the box.
        /// </summary>
        double _oldValue = 0;

        /// <summary>
        /// Both increments start at 1 and change only on integer writes.
        /// </summary>
        double _smallIncrement = 1;
        double _largeIncrement = 1;

        double _min = 0;
        double _max = 1;
        string _unit;

        /// <summary>
        /// Set by editbox_TextChanged and cleared by editbox_LostFocus after a valid commit, so
        /// losing focus pushes the text to the slider only when something was typed.
        /// </summary>
        bool _textChanged = false;
        /// <summary>
        /// True between DragStarted and DragCompleted. While it is true, node_Updated and
        /// timer_Tick do nothing.
        /// </summary>
        bool _dragStarted = false;
        /// <summary>
        /// timer_Tick skips refreshes while this is true.
        /// </summary>
        bool _editStarted = false;

        /// <summary>
        /// Raised around the control's own node writes and UI assignments so that node_Updated,
        /// editbox_TextChanged, sliderbar_ValueChanged and spinnerControl_ValueChanged ignore the
        /// changes this causes. Every place that sets it resets it in a finally block.
        /// </summary>
        bool _skipCallback = false;
        /// <summary>
        /// Incremented by each RegisterGenICamCallbacks call and decremented by each Disconnect
        /// call. The finalizer calls Disconnect only while this is non-zero.
        /// </summary>
        private int _counter = 0;
        private string _editBoxTooltip;
        private bool _isEditboxEnabled;
        private bool _isEditboxReadOnly;
        Visibility _SpinButtonVisibility = Visibility.Hidden;
        private bool _isSpinnerControlEnabled;
        private bool _isSliderBarEnabled;
        /// <summary>
        /// The float node's Alias, kept only when that alias is available, readable and exactly of
        /// runtime type Integer. It drives the spinner.
        /// </summary>
        private Integer _pAliasNode;
        private Int64 _spinnerValue;

        /// <summary>
        /// Reads node state off the UI thread after a node Updated notification; one run at a time,
        /// as guarded in node_Updated.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _updateWorker;

        //
        // Constructors
        //

        // SliderControl
        public SliderControl()
            : base()
        {
            // The XAML elements must exist before anything else touches them. Setting DataContext
            // to the control itself makes bindings without an explicit source resolve against
            // properties such as IsSliderBarEnabled and SpinnerValue.
            this.InitializeComponent();
            DataContext = this;

            // Allocate timer first before  Connect() is called
            this._timer = new System.Windows.Forms.Timer();
            // The worker is created once per control and reused for every node notification, so
            // its handlers are attached only here.
            this._updateWorker = new System.ComponentModel.BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;
        }
        
        /// <summary>
        /// Runs only when callbacks were registered and not balanced by a Disconnect call, as
        /// tracked by _counter.
        /// </summary>
        ~SliderControl()
        {
            if (this._counter != 0)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Builds a second control on the same node map and node as originalControl, then copies
        /// its layout, labels, sizes, refresh time and margins. Connect can throw; if it does, the
        /// exception leaves this constructor and none of the later settings are copied.
        /// </summary>
        internal SliderControl(SliderControl originalControl)
            : base()
        {
            this.InitializeComponent();
            DataContext = this;

            // Allocate timer first before  Connect() is called
            this._timer = new System.Windows.Forms.Timer();
            this._updateWorker = new System.ComponentModel.BackgroundWorker();
            _updateWorker.DoWork += _updateWorker_DoWork;
            _updateWorker.RunWorkerCompleted += _updateWorker_RunWorkerCompleted;

            // The mapper is copied before Connect; CheckValueBounds later uses it to turn typed
            // text into the node's format.
            this.SetMapper(originalControl.GetMapper());
            this.Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());
            this.SetNameLabelBoldness(originalControl.NameLabelBoldness);
            this.SetVisibility(originalControl.ControlVisibility);
            this.SetControlID(originalControl.ControlID);
            // GetMin and GetMax on the original read its slider's Minimum and Maximum, not its Min
            // and Max fields.
            this.SetMin(originalControl.GetMin());
            this.SetMax(originalControl.GetMax());
            this.SetControlNameLabel(originalControl.ControlNameLabel);
            this.SetNameLabelVisibility(originalControl.NameLabelVisibility);
            this.SetNameLabelBoldness(originalControl.GetNameLabelBoldness());
            try
            {
                // A failure to read or apply the tooltip is ignored so that the rest of the copy
                // goes ahead.
                this.SetToolTip(originalControl.GetToolTip());
            }
            catch (Exception)
            {

            }
            this.SetMaximumControlSize(originalControl.GetMaximumControlSize());
            this.SetMinimumControlSize(originalControl.GetMinimumControlSize());
            this.SetControlHeight(originalControl.GetControlHeight());
            this.SetControlWidth(originalControl.GetControlWidth());
            // A positive refresh time starts a new timer here; see SetRefreshTime.
            this.SetRefreshTime(originalControl.GetRefreshTime());
            this.SetMargin(originalControl.GetMargin());

            // Each of these setters rebuilds the layout only when the copied value is true.
            this.NameLabelOnTop = originalControl.NameLabelOnTop;
            this.NameLabelOnBottom = originalControl.NameLabelOnBottom;
            this.UnitLabelVisibility = originalControl.UnitLabelVisibility;
            this.MinLabelWidth = originalControl.MinLabelWidth;
            this.MaxLabelWidth = originalControl.MaxLabelWidth;
            this.MinEditBoxWidth = originalControl.MinEditBoxWidth;
            this.MaxEditBoxWidth = originalControl.MaxEditBoxWidth;
        }

        //
        // Methods
        //

        // Dispose(bool)
        protected override void Dispose(bool disposing)
        {
            // _disposed makes the Disconnect below run only once, however often Dispose is called.
            // base.Dispose still runs on every call.
            if (!this._disposed)
            {
                if (disposing)
                {

                }

                this.Disconnect();
                // Indicate that the instance has been disposed.
                this._disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces the edit box's Text binding with a two-way binding to the slider's Value. The
        /// binding's default source trigger for a TextBox is LostFocus, and the key and focus
        /// handlers also call UpdateSource explicitly.
        /// </summary>
        public override void SetDecimalPlaces(int decimalPlaces)
        {
            this.DecimalPlaces = decimalPlaces;

            Binding b = new Binding("Value");
            b.Source = this.sliderbar;
            b.Mode = BindingMode.TwoWay;

            // Builds a custom format of "0." followed by one '#' per place. For example, 3 places
            // give "{0:0.###}", so 1.5 shows as "1.5" and 2 shows as "2". With 0 places the
            // pattern is "0." and no fractional digits appear.
            string strNumDigits = "0.";
            for (int i = 0; i < decimalPlaces; ++i)
            {
                strNumDigits = strNumDigits + "#";
            }

            b.StringFormat = "{0:" + strNumDigits + "}";
            // Setting a new binding replaces whatever binding the Text property had before.
            this.editbox.SetBinding(TextBox.TextProperty, b);
        }

        // SetMin(double)
        public override void SetMin(double min)
        {
            // Only the field and its notification change here; CheckValueBounds reads this value.
            this.Min = min;
        }

        // SetMax(double)
        public override void SetMax(double max)
        {
            this.Max = max;
        }

        // SetRefreshTime(int)
        public override void SetRefreshTime(int seconds)
        {
            // _refreshTime is used directly as the Windows Forms Timer interval, which is in
            // milliseconds. A value of zero or less starts no timer.
            this.RefreshTime = seconds;

            if (this._refreshTime > 0)
            {
                try
                {
                    // The timer raises Tick on the thread that created it. The handler calls
                    // Refresh, which queues its work on the dispatcher anyway.
                    this._timer = new System.Windows.Forms.Timer();
                    this._timer.Interval = this._refreshTime;
                    this._timer.Tick += (timer_Tick);
                    this._timer.Start();
                }
                catch (Exception)
                {
                }
            }
        }

        // Refresh()
        public override void Refresh()
        {
            // The work is queued on the Dispatcher at Background priority, so Refresh can be
            // called from any thread and returns before the values are read. _initializing is true
            // while the values are applied, so TextChanged, slider ValueChanged and node_Updated
            // ignore the changes this causes. Any exception is dropped.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Notify update during Refresh() update to prevent constant
                        // update callback in Control.
                        this._initializing = true;
                        // The current ControlNameLabel is passed as namelabel, so a non-empty
                        // label survives the refresh instead of being replaced by the node's
                        // DisplayName.
                        UpdateControlValues(this._nodeType, this._nodeMap, this.PropertyToControl, this.ControlNameLabel);
                        this.UpdateControlStatus();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Notify end of update during Refresh() update to prevent constant
                        // update callback in Control.
                        this._initializing = false;
                    }
                }), System.Windows.Threading.DispatcherPriority.Background, null);
        }

        // SetUnitLabel(string)
        public void SetUnitLabel(string unitLabel)
        {
            // Only the Unit property changes; the label's visibility is set separately.
            this.Unit = unitLabel;
        }

        // SetUnitLabelVisibility(Visibility)
        public void SetUnitLabelVisibility(Visibility visibility)
        {
            this.UnitLabelVisibility = visibility;
        }

        // SetEditBoxVisibility(bool, Visibility)
        public void SetEditBoxVisibility(bool overrideDefault, Visibility visibility)
        {
            // Without overrideDefault the call does nothing, so the edit box keeps its current
            // visibility.
            if (overrideDefault)
            {
                this.editbox.Visibility = visibility;
            }
        }

        // SetSliderVisibility(Visibility)
        public void SetSliderVisibility(Visibility visibility)
        {
            // Sets the element directly; this matches SliderVisibility.
            this.sliderbar.Visibility = visibility;
        }

        // GetMin()
        public override double GetMin()
        {
            // Reads the slider element's range, which can differ from the Min field until the
            // slider has picked up a change.
            return this.sliderbar.Minimum;
        }

        // GetMax()
        public override double GetMax()
        {
            // This is the slider's Maximum, not the Max field.
            return this.sliderbar.Maximum;
        }

        // Connect(INodeMap, string)
        public override void Connect(INodeMap nodemap, string nodename, string namelabel = "")
        {
            // The name and map are stored before any check, so even a failed or skipped connect
            // leaves them in place for Refresh. When nodemap is not null, nodename must not be
            // null, because its Length is read.
            this._propertyToControl = nodename;
            this._nodeMap = nodemap;

            // Retrieve node of interest from the Node map
            if (nodemap != null && nodename.Length > 0)
            {
                // The device ID is looked up only once per control, on the first Connect that has
                // a map and a name.
                if (string.IsNullOrWhiteSpace(this._serialNumber))
                {
                    this._serialNumber = RetrieveDeviceID(nodemap);
                }
                try
                {
                    // A missing node is turned into an exception so that it takes the same path as
                    // a lookup failure: the control is disabled, the error is logged at debug
                    // level and a new exception carrying only the message is thrown to the caller.
                    this._node = nodemap.GetNode<INode>(nodename);

                    if (this._node == null)
                        throw new Exception("Feature not found");

                    // The runtime type is stored and later compared for exact equality with Float
                    // or Integer. Any other node type makes UpdateControlValues throw "Unexpected
                    // control type!", which is logged as a warning here and rethrown.
                    this._nodeType = _node.GetType();
                    this._featureAvailable = this._node.IsImplemented;
                    this.SetToolTip(this._node.ToolTip);
                }
                catch (Exception e)
                {
                    this._featureAvailable = false;
                    UpdateControlStatus();
                    log.Debug(String.Format("{1}Problem accessing {0} node. {2}", this._propertyToControl, this.FormatedSerialNumber, e.Message), e);
                    throw new Exception(String.Format("Problem accessing {0} node. {1}", this._propertyToControl, e.Message));
                }

                // Kept true until the finally block below, so the value assignments made during
                // setup are not written back to the node.
                this._initializing = true;

                try
                {
                    // Update control current value, Min and Max values
                    UpdateControlValues(this._nodeType, this._nodeMap, this._propertyToControl, namelabel);

                    // Enable access to the pAlias node if this exist within float nodes
                    if (this._nodeType == typeof(Float))
                    {
                        // All four conditions must hold before the spinner is used. When they do,
                        // the spinner takes its value, step, maximum and minimum from the alias
                        // node. Otherwise the spinner stays hidden.
                        if (this._floatNode.Alias != null && this._floatNode.Alias.IsAvailable && this._floatNode.Alias.GetType() == typeof(Integer) && _floatNode.Alias.IsReadable)
                        {
                            this._pAliasNode = _floatNode.Alias as Integer;
                            this.SpinButtonVisibility = Visibility.Visible;

                            // On the first Connect, UpdateControlValues ran before _pAliasNode was
                            // set and could not fill SpinnerValue, so the spinner's value is set
                            // directly here.
                            this.spinnerControl.Value = this._pAliasNode.Value;
                            this.spinnerControl.Change = this._pAliasNode.Increment;
                            this.spinnerControl.Maximum = this._pAliasNode.Max;
                            this.spinnerControl.Minimum = this._pAliasNode.Min;
                            // The handler is attached on each Connect call that finds an alias.
                            spinnerControl.ValueChanged += spinnerControl_ValueChanged;
                        }
                        else
                        {
                            this.SpinButtonVisibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        this.SpinButtonVisibility = Visibility.Hidden;
                    }
                   

                    // Update control status, e.g., enable/disable control
                    UpdateControlStatus();

                    // Register callback events
                    RegisterGenICamCallbacks();

                    // The feature is marked available only after values, status and callbacks were
                    // all set up without error.
                    this._featureAvailable = true;
                }
                catch (Exception e)
                {
                    log.Warn(String.Format("{1}Problem accessing {0} node.", this._propertyToControl, this.FormatedSerialNumber), e);
                    throw e;
                }
                finally
                {
                    this._initializing = false;
                }
            }
            else
            {
                // With no map or an empty name, no lookup happens and the UI state is left as it
                // was; only the availability flag changes.
                this._featureAvailable = false;
            }
        }

        // Disconnect()
        public override void Disconnect()
        {
            // Unsubscribes node_Updated from whichever typed node is set, checking the float node
            // first, then clears the node and the mapper. Removing a newly created delegate works
            // because delegate equality compares target and method. Exceptions here are dropped.
            try
            {
                if (this._floatNode != null)
                {
                    this._floatNode.Updated -= new NodeEventHandler(node_Updated);
                    this._floatNode = null;
                }
                else if (this._integerNode != null)
                {
                    this._integerNode.Updated -= new NodeEventHandler(node_Updated);
                    this._integerNode = null;
                }
                this._node = null;
                this._mapper = null;

                // Balances the increment in RegisterGenICamCallbacks; the finalizer looks at this
                // count.
                this._counter--;

                base.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        // RegisterGenICamCallbacks()
        private void RegisterGenICamCallbacks()
        {
            // Retrieve node of interest
            if (this._floatNode != null)
            {
                // Only the typed node for the current type gets the handler; the untyped _node is
                // never subscribed.
                this._floatNode.Updated += new NodeEventHandler(node_Updated);
            }
            else if (this._integerNode != null)
            {
                this._integerNode.Updated += new NodeEventHandler(node_Updated);
            }

            // Counted even when neither typed node was set and nothing was subscribed.
            this._counter++;
        }

        /// <summary>
        /// Applies the NodeStatus snapshot built in DoWork. A cancelled run, caused by an exception
        /// captured in the snapshot, applies nothing and does not refresh. Otherwise the control's
        /// flags are raised while labels, range, value and enabled state are updated, then reset in
        /// finally. The CheckAccess branches handle the case where this handler is not running on
        /// the UI thread.
        /// </summary>
        private void _updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
            }
            else
            {
                try
                {
                    // A control with no node map is left untouched, and the Refresh at the end is
                    // also skipped.
                    if (_nodeMap == null)
                    {
                        return;
                    }

                    // Errors from DoWork are only logged at debug level; the control keeps its
                    // previous state.
                    if (e.Error != null)
                    {
                        log.Debug(String.Format("{1}There was a problem updating control status for \"{0}\"", this._propertyToControl, this.FormatedSerialNumber), e.Error);
                        return;
                    }

                    NodeStatus currentNodeStatus = (NodeStatus)e.Result;

                    if (currentNodeStatus.IsReadable)
                    {
                        // All three flags are raised together so that the value and label
                        // assignments below do not trigger node writes or start another worker
                        // run.
                        this._skipCallback = true;
                        this._initializing = true;
                        this._isUpdating = true;

                        // Each field is compared before it is assigned, so a property-change
                        // notification fires only when the snapshot actually differs.
                        if (this._controlNameLabel != currentNodeStatus.NodeDisplayName)
                        {
                            this.ControlNameLabel = currentNodeStatus.NodeDisplayName;
                        }

                        if (this._unit != currentNodeStatus.Unit)
                        {
                            this.Unit = currentNodeStatus.Unit;
                        }

                        if (this._tooltip != currentNodeStatus.Tooltip)
                        {
                            this.ControlToolTip = currentNodeStatus.Tooltip;
                        }

                        // Readable here also requires the node to be available, matching
                        // UpdateControlValues.
                        if (this.IsNodeReadable != (currentNodeStatus.IsReadable && currentNodeStatus.IsAvailable))
                        {
                            this.IsNodeReadable = (currentNodeStatus.IsReadable && currentNodeStatus.IsAvailable);
                        }

                        if (this.Min != currentNodeStatus.Min)
                        {
                            this.Min = currentNodeStatus.Min;
                        }

                        // The edit-box tooltip is rebuilt only in this branch, when Max differs.
                        if (this.Max != currentNodeStatus.Max)
                        {
                            this.Max = currentNodeStatus.Max;
                            this.EditBoxTooltip = String.Format("Min: {0}, Max: {1}", Min.ToString("G5", CultureInfo.InvariantCulture),
                                                                Max.ToString("G5", CultureInfo.InvariantCulture));
                        }

                        if (currentNodeStatus.IsReadable)
                        {
                            // The slider's ValueChanged handler is detached around the
                            // CurrentValue assignment, in case setting it moves the slider, so the
                            // new value is not written back to the node.
                            this.sliderbar.ValueChanged -= sliderbar_ValueChanged;

                            // Off the UI thread the assignment is queued at Background priority
                            // instead of being done directly.
                            if (!this.Dispatcher.CheckAccess())
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    CurrentValue = currentNodeStatus.CurrentValue;
                                }),
                                System.Windows.Threading.DispatcherPriority.Background, null);
                            }
                            else
                            {
                                CurrentValue = currentNodeStatus.CurrentValue;
                            }

                            this.sliderbar.ValueChanged += sliderbar_ValueChanged;
                        }

                        // Both branches return, so when the node is readable the Refresh at the
                        // end of this method is not reached; the finally block still resets the
                        // flags. The read-only branch sets IsEditboxReadOnly and leaves
                        // IsEditboxEnabled unchanged.
                        if (!(currentNodeStatus.IsWritable))
                        {
                            // Disable access to setter and getter
                            this.IsEditable = false;
                            this.IsSliderBarEnabled = false;
                            this.IsEditboxReadOnly = true;
                            this.IsSpinnerControlEnabled = false;
                            this.SpinButtonVisibility = Visibility.Hidden;
                            return;
                        }
                        else if (currentNodeStatus.IsWritable)
                        {
                            // Enable access to setter and getter
                            this.IsEditable = true;
                            this.IsSliderBarEnabled = true;
                            this.IsEditboxEnabled = true;
                            this.IsSpinnerControlEnabled = true;
                            this.SpinButtonVisibility = Visibility.Visible;
                            this.IsEditboxReadOnly = false;
                            return;
                        }
                    }
                    else
                    {
                        // Disable control states access to setter and getter
                        this.IsEditable = false;
                        this.IsSliderBarEnabled = false;
                        this.IsEditboxReadOnly = true;
                        this.IsSpinnerControlEnabled = false;
                        this.SpinButtonVisibility = Visibility.Hidden;
                    }
                }
                catch (Exception ie)
                {
                    // Failures while applying the snapshot are logged at debug level and otherwise
                    // ignored.
                    log.Debug(String.Format("{1}There was a problem updating control status for \"{0}\"", this._propertyToControl, this.FormatedSerialNumber), ie);
                }
                finally
                {
                    this._skipCallback = false;
                    this._initializing = false;
                    this._isUpdating = false;
                }

                // A Refresh is queued or run here, so an unreadable snapshot is followed by a full
                // re-read through UpdateControlValues.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Refresh();
                    }),
                    System.Windows.Threading.DispatcherPriority.Background, null);
                }
                else
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It reads the node into a NodeStatus so that the slow node
        /// access stays off the UI thread. An exception captured in the snapshot cancels the run;
        /// the completion handler then sees Cancelled and applies nothing. Otherwise the snapshot
        /// is passed on as Result.
        /// </summary>
        private void _updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            INode lnode = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;

            NodeStatus nodeStatus = new NodeStatus(lnode, null, 2);

            if (nodeStatus.ExceptionObject != null)
            {
                e.Cancel = true;
                return;
            }

            // Log callback for debugging
            string callbackMessage = String.Format("Spinnaker Callback: Feature=\"{0}\"", nodeStatus.NodeName);
            // The value is added to the log line only when the node is readable.
            if (nodeStatus.IsReadable)
            {
                callbackMessage += String.Format(", Value=\"{0}\"", nodeStatus.CurrentStringValue);
            }

            LogNodeCallback(log, nodeStatus.NodeName, callbackMessage);
            e.Result = nodeStatus;
        }

        // node_Updated(INode)
        private void node_Updated(INode node)
        {
            // Notifications are ignored while the user drags, while the control is initializing,
            // or while it is writing the node itself. This prevents the control's own writes from
            // coming back as updates.
            if (this._dragStarted || this._initializing || this._skipCallback)
            {
                return;
            }

            // Only one worker run at a time. A notification that arrives while the worker is busy
            // or an update is being applied is dropped, not queued.
            if (false == this._updateWorker.IsBusy && false == this._isUpdating)
            {
                this._updateWorker.RunWorkerAsync(node);
            }
        }

        // editbox_TextChanged(object, TextChangedEventArgs)
        private void editbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Changes the control makes to the text during refreshes or its own writes are
            // ignored.
            if (this._initializing || this._skipCallback)
            {
                return;
            }

            this._textChanged = true;
            // BeginEdit records the text as it stands after this change, when it parses as a
            // number.
            this.BeginEdit();

            // Do valid checking of input
            if (!this.CheckValueBounds(this.editbox.Text))
            {
                // When the text is out of range or cannot be parsed, the last recorded value is
                // written back into the box.
                this.CancelEdit();
            }
        }

        private void editbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click selects the whole text and marks the event handled, so the TextBox
            // does not apply its own word selection. Every click records the current value through
            // BeginEdit.
            if (e.ClickCount == 2)
            {
                e.Handled = true;
                this.editbox.SelectAll();
            }

            this.BeginEdit();
        }

        private void Sliderbar_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // A double click on the slider is swallowed, so the slider never handles it.
            if (e.ClickCount == 2)
            {
                //Double click gives wrong value on control
                e.Handled = true;
            }

        }

        // CheckValueBounds()
        private bool CheckValueBounds(string input)
        {
            // Returns true unless a writable integer or float node rejects the text. A node of
            // another type, a non-writable node, a null typed node or an exception during the
            // check all leave the result true. During initialization it returns false, so the
            // callers cancel the edit. For example, with Min 0 and Max 100, "150" returns false
            // and a warning is logged.
            if (_initializing)
            {
                return false;
            }
            bool validInput = true;
            // Do valid checking of input
            if (this._nodeType == typeof(Integer))
            {
                try
                {
                    if (this._integerNode != null)
                        if (this._integerNode.IsWritable)
                        {
                            // Converts Input string to node-preferred display formatting
                            //  e.g. ExposureAuto mask is 0, 1, or 2
                            //       ComboBoxText is Off, Once, or Continuous
                            //       Switch from Text to Value formatting when writing Node
                            string convertedInput;
                            // The mapper can turn display text into the node's own format; without
                            // a mapper the raw text is parsed.
                            if (this._mapper != null)
                            {
                                convertedInput = this._mapper.ConvertStringToNodeFormat(this._propertyToControl, input);
                            }
                            else
                            {
                                convertedInput = input;
                            }

                            Int64 intValue = 0;

                            if (this._integerNode.Representation == Representation.HexNumber)
                            {
                                convertedInput.Replace("0x", "");
                            }

                            bool success = true;

                            try
                            {
                                // The converted text is tried first and the raw input second, so
                                // either form passes when it parses as a 64-bit integer.
                                success = long.TryParse(convertedInput, out intValue);
                            }
                            catch
                            {
                                success = false;
                            }

                            if (!success)
                            {
                                try
                                {
                                    success = long.TryParse(input, out intValue);
                                }
                                catch
                                {
                                    success = false;
                                }
                            }

                            if (success)
                                {
                                // The bounds are the cached Min and Max fields. The comparisons
                                // are inclusive, so a value equal to Min or Max is accepted.
                                if (intValue < this.Min)
                                {
                                    validInput = false;
                                    log.Warn(String.Format("{3}{0} is below minimum allowable value of {1} for feature {2}.", convertedInput, this.Min, this._propertyToControl, this.FormatedSerialNumber));
                                }
                                else if (intValue > this.Max)
                                {
                                    validInput = false;
                                    log.Warn(String.Format("{3}{0} is above maximum allowable value of {1} for feature {2}.", convertedInput, this.Max, this._propertyToControl, this.FormatedSerialNumber));
                                }
                            }
                            else
                            {
                                validInput = false;
                                log.Warn(String.Format("{2}Invalid Input: {0} for feature {1}", convertedInput, this._propertyToControl, this.FormatedSerialNumber));
                            }
                        }
                }
                catch (Exception)
                {
                }
            }
            else if (this._nodeType == typeof(Float))
            {
                try
                {
                    // Same flow as the integer branch, but the text is parsed into a
                    // single-precision float before the range check.
                    if (this._floatNode != null)
                        if (this._floatNode.IsWritable)
                        {
                            // Converts Input string to node-preferred display formatting
                            //  e.g. ExposureAuto mask is 0, 1, or 2 and is both readable and writable
                            //       Options are 0, Off, on, On, off, False, false will get all converted to 0
                            //       Switch from Text to Value formatting when writing Node
                            string convertedInput;
                            if (this._mapper != null)
                            {
                                convertedInput = this._mapper.ConvertStringToNodeFormat(this._propertyToControl, input);
                            }
                            else
                            {
                                convertedInput = input;
                            }

                            float floatValue = 0;

                            if (this._floatNode.Representation == Representation.HexNumber)
                            {
                                convertedInput.Replace("0x", "");
                            }

                            bool success = true;

                            try
                            {
                                float.TryParse(convertedInput, out floatValue);
                            }
                            catch
                            {
                                success = false;
                            }

                            if (!success)
                            {
                                try
                                {
                                    float.TryParse(input, out floatValue);
                                    success = true;
                                }
                                catch
                                {
                                    success = false;
                                }
                            }

                            if (success)
                            {
                                if (floatValue < this.Min)
                                {
                                    validInput = false;
                                    log.Warn(String.Format("{3}{0} is below minimum allowable value of {1} for feature {2}.", convertedInput, this.Min, this._propertyToControl, this.FormatedSerialNumber));
                                }
                                else if (floatValue > this.Max)
                                {
                                    validInput = false;
                                    log.Warn(String.Format("{3}{0} is above maximum allowable value of {1} for feature {2}.", convertedInput, this.Max, this._propertyToControl, this.FormatedSerialNumber));
                                }
                            }
                            else
                            {
                                validInput = false;
                                log.Warn(String.Format("{2}Invalid Input: {0} for feature {1}", convertedInput, this._propertyToControl, this.FormatedSerialNumber));
                            }

                        }
                }
                catch (Exception)
                {
                }
            }

            return validInput;
        }

        // UpdateControlStatus()
        private void UpdateControlStatus()
        {
            // update control status depending if feature is currently readable or not
            try
            {
                // Three states: a missing, unavailable or unimplemented node disables everything,
                // including the edit box; a readable but not writable node keeps the box enabled
                // but read-only; a writable node enables everything. Errors are logged and
                // rethrown as a new exception carrying only the message. The layout methods catch
                // that exception, while Connect and Refresh see it.
                if ((this._node == null) || !this._node.IsAvailable || !(this._node.IsImplemented))
                {
                    // Disable access to setter and getter
                    this.IsEditable = false;
                    this.IsSliderBarEnabled = false;
                    this.IsEditboxEnabled = false;
                    this.IsSpinnerControlEnabled = false;
                    this.SpinButtonVisibility = Visibility.Hidden;
                }                
                else if (!(this._node.IsWritable))
                {
                    // Disable access to setter
                    this.IsEditable = false;
                    this.IsSliderBarEnabled = false;
                    this.IsEditboxReadOnly = true;
                    this.IsSpinnerControlEnabled = false;
                    this.SpinButtonVisibility = Visibility.Hidden;
                    
                }
                else
                {
                    // Enable access to setter and getter
                    this.IsEditable = true;
                    this.IsSliderBarEnabled = true;
                    this.IsEditboxEnabled = true;
                    this.IsSpinnerControlEnabled = true;
                    this.SpinButtonVisibility = Visibility.Visible;
                    this.IsEditboxReadOnly = false;
                }
            }
            catch (Exception e)
            {
                log.Error(String.Format("{1}There was a problem updating control status for \"{0}\"", this._propertyToControl, this.FormatedSerialNumber), e);
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Re-reads the typed node by name, then updates label, unit, tooltip, readability and,
        /// when readable, Min, Max, the alias spinner value and CurrentValue. The value assignments
        /// run under _skipCallback. A null map returns at once; a failed node lookup is logged and
        /// returns before anything else changes. A type other than Float or Integer throws.
        /// </summary>
        private void UpdateControlValues(Type type, INodeMap nodemap, string nodename, string namelabel = "")
        {
            if (nodemap == null)
            {
                return;
            }

            // Retrieve type of feature
            if (type == typeof(Float))
            {
                try
                {
                    this._floatNode = nodemap.GetNode<IFloat>(nodename);
                }
                catch (Exception e)
                {
                    log.Error(String.Format("{0}Problem accessing {1} from Nodemap.", this.FormatedSerialNumber, nodename), e);
                    return;
                }

                // An empty namelabel falls back to the node's DisplayName; any other text is kept
                // as given.
                this.ControlNameLabel = namelabel.Length == 0 ? this._floatNode.DisplayName : namelabel;

                this.Unit = this._floatNode.Unit;

                this.ControlToolTip = this._floatNode.ToolTip;
                this.IsNodeReadable = (this._floatNode.IsReadable && this._floatNode.IsAvailable);
                if (this.IsNodeReadable)
                {
                    try
                    {
                        this._skipCallback = true;

                        // Min and Max are compared before assignment so notifications fire only on
                        // a real change. Both are set before CurrentValue so the new value falls
                        // inside the new range.
                        if (this.Min != this._floatNode.Min)
                        {
                            this.Min = this._floatNode.Min;
                        }

                        if (this.Max != this._floatNode.Max)
                        {
                            this.Max = this._floatNode.Max;
                        }

                        // The spinner follows the alias only once Connect has stored _pAliasNode,
                        // so this takes effect on later refreshes.
                        if (this._pAliasNode != null && this._pAliasNode.IsReadable)
                        {
                            this.SpinnerValue = this._pAliasNode.Value;
                        }

                        this.CurrentValue = this._floatNode.Value;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        this._skipCallback = false;
                    }
                }
            }
            else if (type == typeof(Integer))
            {
                try
                {
                    this._integerNode = nodemap.GetNode<IInteger>(nodename);
                }
                catch (Exception e)
                {
                    log.Error(String.Format("{0}Problem accessing {1} from Nodemap.", this.FormatedSerialNumber, nodename), e);
                    return;
                }

                // Integer nodes make the slider snap to its tick marks, so slider values stay on
                // discrete steps.
                this.sliderbar.IsSnapToTickEnabled = true;
                this.IsNodeReadable = (this._integerNode.IsReadable && this._integerNode.IsAvailable);
                if (this.IsNodeReadable)
                {
                    try
                    {
                        this._skipCallback = true;

                        if (this.Min != this._integerNode.Min)
                        {
                            this.Min = this._integerNode.Min;
                        }

                        if (this.Max != this._integerNode.Max)
                        {
                            this.Max = this._integerNode.Max;
                        }

                        // Read errors are logged here, while the float branch drops them.
                        this.CurrentValue = this._integerNode.Value;
                    }
                    catch (Exception e)
                    {
                        log.Error(String.Format("{1}There was a problem fetching node value for \"{0}\"", this._propertyToControl, this.FormatedSerialNumber), e);
                    }
                    finally
                    {
                        this._skipCallback = false;
                    }
                }

                // For integer nodes, the label and tooltip are set after the value read, and the
                // unit is always cleared.
                this.ControlNameLabel = namelabel.Length == 0 ? this._integerNode.DisplayName : namelabel;

                this.Unit = string.Empty;

                this.ControlToolTip = this._integerNode.ToolTip;
            }
            else
            {
                log.Error(String.Format("{0}Unexpected control type!", this.FormatedSerialNumber));
                throw new Exception("Unexpected control type!");
            }

            try
            {
                // For example, Min 0.5 and Max 30000 give "Min: 0.5, Max: 30000", while a Max of
                // 1234567 shows as "1.2346E+06" because of the G5 format.
                this.EditBoxTooltip = string.Format("Min: {0}, Max: {1}", Min.ToString("G5", CultureInfo.InvariantCulture),
                                                        Max.ToString("G5", CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
            }
        }

        // timer_Tick(object, EventArgs)
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Periodic refreshes pause during a drag or an edit, so the slider and the typed
                // text are not overwritten while they are in use.
                if (this._dragStarted || this._editStarted)
                {
                    return;
                }

                // Refresh only queues its work, so this catch sees failures to schedule it, not
                // failures to read the node.
                this.Refresh();
            }
            catch (Exception)
            {
                log.Warn(String.Format("{1}Problem retrieving new value from {0} node", this._propertyToControl, this.FormatedSerialNumber));
            }
        }

        // editbox_KeyDown(object, KeyEventArgs)
        private void editbox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter validates the text. A valid value is recorded and pushed from the edit box
            // into the slider's Value through the binding set in SetDecimalPlaces; the resulting
            // slider change reaches sliderbar_ValueChanged, which writes the node when that
            // handler is attached. An invalid value is replaced by the last recorded one. If the
            // edit box Text has no binding, the exception that follows is swallowed.
            if (e.Key == Key.Return)
            {
                try
                {
                    if (!this.CheckValueBounds(this.editbox.Text))
                    {
                        this.CancelEdit();
                    }
                    else
                    {
                        this.EndEdit();

                        // Explicitly update slider value when "Enter" key is pressed.
                        BindingExpression binding =
                            this.editbox.GetBindingExpression(TextBox.TextProperty);
                        binding.UpdateSource();

                        // Sync spinner if pAlias exists
                        SyncSpinnerValue();
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape throws away the typed text and restores the last recorded value.
                this.CancelEdit();
            }
        }

        // editbox_LostFocus(object, RoutedEventArgs)
        void editbox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Do valid checking of input
            if (!this.CheckValueBounds(this.editbox.Text))
            {
                // Losing focus validates like Enter does, but pushes the value only when the text
                // changed since the last commit. _textChanged is reset only on the valid path.
                this.CancelEdit();
            }
            else
            {
                this.EndEdit();

                if (this._textChanged)
                {
                    // Explicitly update slider value when editbox is out of focus.
                    BindingExpression binding =
                        this.editbox.GetBindingExpression(TextBox.TextProperty);
                    binding.UpdateSource();

                    // Sync spinner if pAlias exists
                    this.SyncSpinnerValue();
                }

                this._textChanged = false;
            }
        }

        // sliderbar_DragCompleted(object, DragCompletedEventArgs)
        private void sliderbar_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Update only once when drag completed
            this.UpdateNodeValue(this.sliderbar.Value, 0);
            this._dragStarted = false;
            this.SyncSpinnerValue();
        }

        // sliderbar_DragStarted(object, DragStartedEventArgs)
        private void sliderbar_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Marks a drag in progress so node_Updated and timer_Tick leave the slider alone.
            this._dragStarted = true;
        }

        // sliderbar_ValueChanged(object, RoutedPropertyChangedEventArgs<double>)
        private void sliderbar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider moves that come from the control's own assignments are ignored; any other
            // change writes the node at once.
            if (this._skipCallback || this._initializing)
            {
                return;
            }

            this.UpdateNodeValue(e.NewValue, e.OldValue);
        }

        public void BeginEdit()
        {
            // Parses with the current culture; text that does not parse leaves the previously
            // recorded value in place.
            double oldvalue = 0;
            if (Double.TryParse(this.editbox.Text, out oldvalue))
            {
                this._oldValue = oldvalue;
            }
        }

        // CancelEdit()
        public void CancelEdit()
        {
            // Written back with the default double formatting, not the decimal-places format used
            // by the binding.
            this.editbox.Text = this._oldValue.ToString();
        }

        // EndEdit()
        public void EndEdit()
        {
            double val = 0;
            // Records the committed text as the value that a later CancelEdit restores.
            if (Double.TryParse(this.editbox.Text, out val))
            {
                this._oldValue = val;
            }
        }

        // UpdateNodeValue(double)
        private bool UpdateNodeValue(double newValue, double oldValue = 0)
        {
            // Writes a slider value to the node, then reads the node back into the slider under
            // _skipCallback so the slider shows what the node accepted. Integer nodes get the
            // value stepped onto the node's increment grid first; float nodes are written with up
            // to k_numOfRetried attempts. The method returns false while initializing, when the
            // node is not writable, or after an exception. Dependent controls are refreshed in
            // every case except initialization.
            if (this._initializing)
            {
                return false;
            }
            bool updatedNode = true;

            // Update node using new value
            if (this._nodeType == typeof(Integer))
            {
                try
                {
                    if (this._integerNode != null)
                        if (this._integerNode.IsWritable)
                        {
                            double currentValue = this._integerNode.Value;
                            double currentMin = this._integerNode.Min;
                            double currentMax = this._integerNode.Max;
                            double calculatedValue = newValue;

                            // Retrieve preferred increment for integer nodes
                            this.IncrementSmall = this._integerNode.Increment;
                            this.IncrementLarge = this.IncrementSmall * 2;

                            // For integer nodes, adjust new value based on current increment before
                            // submitting to Control. This should prevent value "rounding" issues
                            if (((currentMax - currentMin) % this.IncrementSmall) != 0)
                            {
                                // The range is not a multiple of the increment here. The value is
                                // walked one unit at a time, up when it is at or above the current
                                // node value and down otherwise, until it lies on the grid.
                                // Example: min 0, max 10, increment 4, current 0, new 9; the walk
                                // goes 9 to 10, which reaches max, so it takes floor(10 - 1) = 9
                                // and steps down to 8, and 8 is written.
                                while (((calculatedValue - currentMin) % this.IncrementSmall) != 0)
                                {
                                    if (calculatedValue < currentValue)
                                    {
                                        calculatedValue--;
                                    }
                                    else
                                    {
                                        calculatedValue++;
                                    }

                                    //When User drags to the extreme right end of the Exposure Slider, calculatedValue exceeds the maximum value and 
                                    //gives Mod result not 0 as its not divisible by Current increment
                                    if (calculatedValue >= currentMax)
                                    {
                                        calculatedValue = Math.Floor(calculatedValue - 1);
                                        while (((calculatedValue - currentMin) % this.IncrementSmall) != 0)
                                        {
                                            calculatedValue--;
                                        }
                                        break;
                                    }

                                    if (calculatedValue < currentMin)
                                    {
                                        calculatedValue = currentMin;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // The range is a multiple of the increment, so reaching max lands
                                // on the grid. Example: min 0, max 100, increment 4, current 40; a
                                // new value of 45 walks up to 48, and a new value of 37, being
                                // below the current value, walks down to 36.
                                while (((calculatedValue - currentMin) % this.IncrementSmall) != 0)
                                {
                                    if (calculatedValue < currentValue)
                                    {
                                        calculatedValue--;
                                    }
                                    else
                                    {
                                        calculatedValue++;
                                    }

                                    if (calculatedValue >= currentMax)
                                    {
                                        calculatedValue = currentMax;
                                        break;
                                    }

                                    if (calculatedValue < currentMin)
                                    {
                                        calculatedValue = currentMin;
                                        break;
                                    }
                                }
                            }

                            newValue = calculatedValue;

                            // _skipCallback is raised for the write so that the node's Updated
                            // event does not start a worker run or echo back into the slider.
                            this._skipCallback = true;
                            // The cast truncates toward zero, so any fraction left after the grid
                            // walk is dropped.
                            this._integerNode.Value = (Int64)newValue;
                            LogNodeUpdateAction(log, _node, newValue.ToString());
                            this._skipCallback = false;
                        }
                        else
                        {
                            log.Debug(String.Format("{1}{0} node is currently not writable.", this._propertyToControl, this.FormatedSerialNumber));
                            updatedNode = false;
                        }
                }
                catch (Exception e)
                {
                    updatedNode = false;
                    log.Error(String.Format("{1}Problem updating {0} node.", this._propertyToControl, this.FormatedSerialNumber), e);
                }
                finally
                {
                    if (this._integerNode != null)
                        if (this._integerNode.IsReadable)
                        {
                            this._skipCallback = true;

                            // Reading the node back makes the slider show the value the camera
                            // actually holds, even when it coerced or rejected the write.
                            this.sliderbar.Value = (double)this._integerNode.Value;

                            this._skipCallback = false;
                        }
                }
            }
            else if (this._nodeType == typeof(Float))
            {
                try
                {
                    if (this._floatNode != null)
                        if (this._floatNode.IsWritable)
                        {
                            bool done = false;
                            int retryCount = 0;

                            // Each failed attempt is retried immediately, up to k_numOfRetried
                            // times. The exception from each attempt is discarded.
                            while (!done && (retryCount < k_numOfRetried))
                            {
                                try
                                {
                                    this._skipCallback = true;

                                    // The float path writes the slider's current Value, not the
                                    // newValue argument.
                                    this._floatNode.Value = this.sliderbar.Value;
                                    LogNodeUpdateAction(log, _node, this.sliderbar.Value.ToString());
                                    done = true;
                                }
                                catch (Exception)
                                {
                                    retryCount++;
                                }
                                finally
                                {
                                    this._skipCallback = false;
                                }
                            }
                        }
                        else
                        {
                            log.Debug(String.Format("{1}{0} node is currently not writable.", this._propertyToControl, this.FormatedSerialNumber));
                            updatedNode = false;
                        }
                }
                catch (Exception e)
                {
                    updatedNode = false;
                    log.Error(String.Format("{1}Problem updating node value for feature {0}.", this._propertyToControl, this.FormatedSerialNumber), e);
                }
                finally
                {
                    if (this._floatNode != null)
                    {
                        if (this._floatNode.IsReadable)
                        {
                            this._skipCallback = true;
                            // As in the integer branch, the slider is reset to the node's actual
                            // value after the write.
                            this.sliderbar.Value = (double)this._floatNode.Value;
                            this._skipCallback = false;
                        }
                    }
                }
            }

            // Calls Refresh on _dependencyControlList when it has entries, after every write
            // attempt whether it succeeded or not.
            if ((_dependencyControlList != null) && (_dependencyControlList.Count > 0))
            {
                _dependencyControlList.Refresh();
            }

            return updatedNode;
        }

        /// <summary>
        /// Pack the label on the left and the slider on the right
        /// </summary>
        public void SliderAppearRight()
        {
            try
            {
                // _skipCallback stays raised while the children are re-parented, so value changes
                // during the rebuild are not written to the node.
                this._skipCallback = true;
                // Clearing rootLayout detaches its direct children so they can be added again
                // below.
                rootLayout.Children.Clear();

                // Setup controls before adding them to the layout
                DockPanel.SetDock(nameLabel, Dock.Left);
                DockPanel.SetDock(editboxContainer, Dock.Left);
                DockPanel.SetDock(unitLabel, Dock.Left);
                DockPanel.SetDock(lockIcon, Dock.Left);
                // All five parts dock left in order: name, edit box, unit, lock icon, slider. The
                // slider is added last, so it takes the remaining space when rootLayout's
                // LastChildFill is true. LabelAppearOnTop sets that flag to false, and none of
                // these methods sets it back.
                DockPanel.SetDock(sliderbar, Dock.Left);

                // Now add the controls in the reqd Order
                rootLayout.Children.Add(nameLabel);
                rootLayout.Children.Add(editboxContainer);
                rootLayout.Children.Add(unitLabel);
                rootLayout.Children.Add(lockIcon);
                rootLayout.Children.Add(sliderbar);

                // The enabled state is reapplied after the rebuild; a failure there is caught
                // below like any other layout error.
                this.UpdateControlStatus();
            }
            catch
            {
            }
            finally
            {
                this._skipCallback = false;
            }
        }

        /// <summary>
        /// Pack the label on the left and the edit box, unit and lock icon on the right
        /// </summary>
        public void SliderAppearLeft()
        {
            try
            {
                this._skipCallback = true;
                rootLayout.Children.Clear();

                // Setup controls before adding them to the layout
                DockPanel.SetDock(nameLabel, Dock.Left);
                // Children docked Right stack inward from the right edge in the order they are
                // added, so the row reads name, slider, lock icon, edit box, unit. The slider's
                // Dock is not set here and keeps whatever an earlier call gave it.
                DockPanel.SetDock(unitLabel, Dock.Right);
                DockPanel.SetDock(editboxContainer, Dock.Right);
                DockPanel.SetDock(lockIcon, Dock.Right);

                // Now add the controls in the reqd Order
                rootLayout.Children.Add(nameLabel);
                rootLayout.Children.Add(unitLabel);
                rootLayout.Children.Add(editboxContainer);
                rootLayout.Children.Add(lockIcon);
                rootLayout.Children.Add(sliderbar);


                // The enabled and read-only state is reapplied once the controls are back in the
                // tree.
                this.UpdateControlStatus();
            }
            catch
            {
            }
            finally
            {
                this._skipCallback = false;
            }
        }

        public void LabelAppearOnTop()
        {
            try
            {
                // Same guard as the other layout methods.
                this._skipCallback = true;
                rootLayout.Children.Clear();

                // Setup controls before adding them to the layout
                DockPanel.SetDock(nameLabel, Dock.Top);

                // Setup controls before adding them to the layout
                DockPanel.SetDock(lockIcon, Dock.Right);
                DockPanel.SetDock(unitLabel, Dock.Right);
                DockPanel.SetDock(editboxContainer, Dock.Right);
                
                DockPanel.SetDock(sliderbar, Dock.Left);


                // A nested DockPanel holds the slider row so that the name label can sit on its
                // own line above it.
                DockPanel middleDockPanel = new DockPanel();

                // Setup controls before adding them to the layout
                DockPanel.SetDock(middleDockPanel, Dock.Bottom);
                // Inside the nested panel, the lock icon is the rightmost element, then the unit,
                // then the edit box, and the slider fills what is left.
                middleDockPanel.Children.Add(lockIcon);
                middleDockPanel.Children.Add(unitLabel);
                middleDockPanel.Children.Add(editboxContainer);
                middleDockPanel.Children.Add(sliderbar);

                // With LastChildFill off, the bottom-docked row keeps its natural height instead
                // of stretching into the space below the label. The setting stays in effect for
                // any later layout method.
                rootLayout.LastChildFill = false;

                // Now add the controls in the reqd Order
                rootLayout.Children.Add(nameLabel);
                rootLayout.Children.Add(middleDockPanel);


                // Status is reapplied after the rebuild, as in the other layout methods.
                this.UpdateControlStatus();
            }
            catch
            {
            }
            finally
            {
                this._skipCallback = false;
            }
        }
        
        /// <summary>
        /// Mirrors LabelAppearOnTop with the name label docked at the bottom. The nested row is
        /// added after the label with no Dock of its own, and rootLayout's LastChildFill is left as
        /// it was.
        /// </summary>
        public void LabelAppearOnBottom()
        {
            try
            {
                this._skipCallback = true;
                rootLayout.Children.Clear();

                // Setup controls before adding them to the layout
                DockPanel middleDockPanel = new DockPanel();

                // Setup controls before adding them to the layout
                DockPanel.SetDock(nameLabel, Dock.Bottom);

                // Setup controls before adding them to the layout
                DockPanel.SetDock(lockIcon, Dock.Right);
                DockPanel.SetDock(unitLabel, Dock.Right);
                DockPanel.SetDock(editboxContainer, Dock.Right);
                // Same right-to-left packing as LabelAppearOnTop: the lock icon is outermost, and
                // the slider takes the remaining width.
                DockPanel.SetDock(sliderbar, Dock.Left);

                middleDockPanel.Children.Add(lockIcon);
                middleDockPanel.Children.Add(unitLabel);
                middleDockPanel.Children.Add(editboxContainer);
                middleDockPanel.Children.Add(sliderbar);

                rootLayout.Children.Add(nameLabel);
                rootLayout.Children.Add(middleDockPanel);

                this.UpdateControlStatus();

            }
            catch
            {
            }
            finally
            {
                this._skipCallback = false;
            }
        }

        private void spinnerControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // Spinner changes made by the control itself are ignored; SyncSpinnerValue detaches
            // this handler for the same reason.
            if (this._skipCallback)
            {
                return;
            }

            if (this._pAliasNode != null)
            {
                try
                {
                    if (this._pAliasNode.IsWritable)
                    {
                        LogNodeUpdateAction(log, _pAliasNode, SpinnerValue.ToString());
                        // SpinnerValue, not the event's NewValue, is written to the alias node,
                        // and only when the alias is writable. Failures are logged at debug level.
                        this._pAliasNode.Value = this.SpinnerValue;
                    }
                }
                catch (Exception Excep)
                {
                    log.Debug(String.Format("{1}Problem updating pAlias \"{2}\" for {0} node.", this._propertyToControl, this.FormatedSerialNumber, this._pAliasNode.Name), Excep);
                }
            }
        }

        private void SyncSpinnerValue()
        {
            // Reloads SpinnerValue from the alias with the spinner's ValueChanged handler
            // detached, so reading the value does not write it back to the camera. It does nothing
            // when there is no alias or the alias is unreadable.
            if (this._pAliasNode != null)
            {
                if (this._pAliasNode.IsReadable)
                {
                    this.spinnerControl.ValueChanged -= spinnerControl_ValueChanged;
                    this.SpinnerValue = this._pAliasNode.Value;
                    this.spinnerControl.ValueChanged += spinnerControl_ValueChanged;
                }
            }
        }

        /// <summary>
        /// Double clicks are stopped here; the preview handler below steps the value instead.
        /// </summary>
        private void spinnerControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Handled dbl click differently
            e.Handled = true;
        }

        private void spinnerControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the spinner's UpRect or DownRect rectangle is handled here. The
            // value is first re-synced from the alias node, then stepped by exactly 1, not by the
            // alias increment. Double clicks on any other part of the spinner are marked handled
            // and do nothing else.
            if (e.ClickCount == 2)
            {
                e.Handled = true;

                var source = e.OriginalSource;
                if (source!= null && source.GetType() == typeof(System.Windows.Shapes.Rectangle))
                {
                    System.Windows.Shapes.Rectangle temp = source as System.Windows.Shapes.Rectangle;

                    if (temp == null)
                    {
                        return;
                    }

                    SyncSpinnerValue();

                    if (temp.Name == "UpRect")
                    {
                        this.SpinnerValue++;
                    }
                    else if (temp.Name == "DownRect")
                    {
                        this.SpinnerValue--;
                    }                   
                }
            }
        }

        void editbox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus lets a new value replace the old one in a single typing
            // action, and BeginEdit records the starting value for Escape.
            editbox.SelectAll();
            this.BeginEdit();
        }
    }
}
