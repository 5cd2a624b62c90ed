using System;
using System.Windows.Input;
using SpinnakerNET;
using SpinnakerNET.GenApi;
using System.ComponentModel;
using System.Timers;
using Timer = System.Windows.Forms.Timer;
using log4net;
using System.Windows;
using System.Windows.Controls;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for RangeSliderControl.xaml
    /// </summary>
    public partial class RangeSliderControl : BaseClass
    {

        private static readonly ILog log = LogManager.GetLogger(typeof(RangeSliderControl));

        private bool _skipCallbacks = false;
        private bool _disposed = false;

        /// <summary>
        /// Minimum value of the slider
        /// </summary>
        private double _minimum = 0;
        /// <summary>
        /// Maximum value for the slider
        /// </summary>
        private double _maximum = 10;
        /// <summary>
        /// How much slider increments when arrow key is pressed
        /// </summary>
        private double _smallChange = 1;

        /// <summary>
        /// How much slider increments when mouse drag or page up down key is pressed
        /// </summary>
        private double _largeChange = 2;

        /// <summary>
        /// Current value of the lower limit node
        /// </summary>
        private double _lowerValue = 0;
        /// <summary>
        /// Current value of the upper limit node
        /// </summary>
        private double _upperValue = 10;

        /// <summary>
        /// Corresponding data unit given by the node representation, eg. I mA for current
        /// </summary>
        private string _unit = "unit";

        /// <summary>
        /// To show the unit label or not
        /// </summary>
        private Visibility _unitLabelVisibility = Visibility.Visible;

        /// <summary>
        /// To show the edit box of the upper limit or not
        /// </summary>
        private Visibility _upperLimitEditBoxVisibility = Visibility.Visible;
        /// <summary>
        /// To show the edit box of the lower limit or not
        /// </summary>
        private Visibility _lowerLimitEditBoxVisibility = Visibility.Visible;

        /// <summary>
        /// Defines the allowed minimum width for the label
        /// </summary>
        private double _minLabelWidth = 120;
        /// <summary>
        /// Defines the allowed maximum width for the label
        /// </summary>
        private double _maxLabelWidth = 300;

        /// <summary>
        /// Defines the width for the textboxes
        /// </summary>
        private double _textBoxWidth = 60;
        /// <summary>
        /// Defines the allowed minimum width for the edit area
        /// </summary>
        private double _minEditboxWidth = 120;
        /// <summary>
        /// Defines the allowed maximum width for the edit area
        /// </summary>
        private double _maxEditboxWidth = 300;

        /// <summary>
        /// Defines if the _nameLabel should be on top of the control horizontal slider
        /// </summary>
        private bool _nameLabelOnTop;

        /// <summary>
        /// Lower limit node name
        /// </summary>
        private string _lowerLimitNodeName;

        /// <summary>
        /// Upper limit node name
        /// </summary>
        private string _upperLimitNodeName;

        /// <summary>
        /// Tooltip for the upper value textbox
        /// </summary>
        private string _upperTextboxTooltip = "";
        /// <summary>
        /// Tooltip for the lower value textbox
        /// </summary>
        private string _lowerTextboxTooltip = "";

        /// <summary>
        /// Float lower limit node for the slider
        /// </summary>
        private IFloat _lowerLimitFloatNode = null;
        /// <summary>
        /// Float upper limit node for the slider
        /// </summary>
        private IFloat _upperLimitFloatNode = null;
        /// <summary>
        /// Integer lower limit node for the slider
        /// </summary>
        private IInteger _lowerLimitIntegerNode = null;
        /// <summary>
        /// Integer upper limit node for the slider
        /// </summary>
        private IInteger _upperLimitIntegerNode = null;

        #region private - asynchronous variables

        /// <summary>
        /// Float upper limit background worker which updates the nodes asynchronously
        /// </summary>
        private BackgroundWorker _floatUpperLimitNodeUpdateWorker;
        /// <summary>
        /// Float lower limit background worker which updates the nodes asynchronously
        /// </summary>
        private BackgroundWorker _floatLowerLimitNodeUpdateWorker;
        /// <summary>
        /// Integer upper limit background worker which updates the nodes asynchronously
        /// </summary>
        private BackgroundWorker _integerUpperLimitNodeUpdateWorker;
        /// <summary>
        /// Integer lower limit background worker which updates the nodes asynchronously
        /// </summary>
        private BackgroundWorker _integerLowerLimitNodeUpdateWorker;

        #endregion
        #region public - exposed properties

        /// <summary>
        /// Returns the lower limit node name 
        /// </summary>
        public string LowerLimitNodeName
        {
            get { return _lowerLimitNodeName; }
        }

        /// <summary>
        /// Returns the upper limit node name
        /// </summary>
        public string UpperLimitNodeName
        {
            get { return _upperLimitNodeName; }
        }

        /// <summary>
        /// Gets and sets the text box width
        /// </summary>
        public double TextBoxWidth
        {
            get { return _textBoxWidth; }
            set
            {
                _textBoxWidth = value;
                NotifyPropertyChanged("TextBoxWidth");
            }
        }

        /// <summary>
        /// Gets and sets the small change of the slider
        /// </summary>
        public double SmallChange
        {
            get { return _smallChange; }
            set
            {
                _smallChange = value;
                NotifyPropertyChanged("SmallChange");
            }
        }

        /// <summary>
        /// Gets and sets the large change of the slider
        /// </summary>
        public double LargeChange
        {
            get { return _largeChange; }
            set
            {
                _largeChange = value;
                NotifyPropertyChanged("LargeChange");
            }
        }

        /// <summary>
        /// Gets and sets the lower value of the slider
        /// </summary>
        public double LowerValue
        {

            get { return _lowerValue; }
            set
            {
                // The flag stays raised while the change notification reaches the bound sliders
                // and text boxes. Any ValueChanged raised by that propagation then returns before
                // it writes back to the device node. A value pushed from the device therefore does
                // not bounce straight back as a write.
                _skipCallbacks = true;
                _lowerValue = value;
                NotifyPropertyChanged("LowerValue");
                _skipCallbacks = false;
            }
        }

        /// <summary>
        /// Gets and sets the higher value of the slider
        /// </summary>
        public double UpperValue
        {
            get { return _upperValue; }
            set
            {
                // Same guard as LowerValue: the flag covers the notification so that slider
                // handlers and node callbacks triggered by it return early.
                _skipCallbacks = true;
                _upperValue = value;
                NotifyPropertyChanged("UpperValue");
                _skipCallbacks = false;
            }
        }

        /// <summary>
        /// Gets and sets the minimum value of the slider
        /// </summary>
        public double Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                NotifyPropertyChanged("Minimum");
            }
        }

        /// <summary>
        /// Gets and sets the maximum value of the slider
        /// </summary>
        public double Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                NotifyPropertyChanged("Maximum");
            }
        }

        /// <summary>
        /// Gets and sets the unit of the node value to display
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                NotifyPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// Gets and sets the visibility of the unit for the display
        /// </summary>
        public Visibility UnitLabelVisibility
        {
            get { return _unitLabelVisibility; }
            set
            {
                _unitLabelVisibility = value;
                NotifyPropertyChanged("UnitLabelVisibility");
            }
        }

        /// <summary>
        /// Gets and sets the visibility of the edit box for the upper limit node, for integer the spin box is displayed
        /// </summary>
        public Visibility UpperLimitEditBoxVisibility
        {
            get { return _upperLimitEditBoxVisibility; }
            set
            {
                _upperLimitEditBoxVisibility = value;
                NotifyPropertyChanged("UpperLimitEditBoxVisibility");
            }
        }

        /// <summary>
        /// Gets and sets the visibility of the edit box for the lower limit node, for integer the spin box is displayed
        /// </summary>
        public Visibility LowerLimitEditBoxVisibility
        {
            get { return _lowerLimitEditBoxVisibility; }
            set
            {
                _lowerLimitEditBoxVisibility = value;
                NotifyPropertyChanged("LowerLimitEditBoxVisibility");
            }
        }

        /// <summary>
        /// Gets and sets the minimum label width
        /// </summary>
        public double MinLabelWidth
        {
            get { return _minLabelWidth; }
            set
            {
                _minLabelWidth = value;
                NotifyPropertyChanged("MinLabelWidth");
            }
        }

        /// <summary>
        /// Gets and sets the maximum label width.
        /// </summary>
        public double MaxLabelWidth
        {
            get { return _maxLabelWidth; }
            set
            {
                _maxLabelWidth = value;
                NotifyPropertyChanged("MaxLabelWidth");
            }
        }

        /// <summary>
        /// Gets and sets the minimum edit area width
        /// </summary>
        public double MinEditBoxWidth
        {
            get { return _minEditboxWidth; }
            set
            {
                _minEditboxWidth = value;
                NotifyPropertyChanged("MinEditBoxWidth");
            }
        }

        /// <summary>
        /// Gets and sets the maximum edit area width
        /// </summary>
        public double MaxEditBoxWidth
        {
            get { return _maxEditboxWidth; }
            set
            {
                _maxEditboxWidth = value;
                NotifyPropertyChanged("MaxEditBoxWidth");
            }
        }

        /// <summary>
        /// Gets and sets if the label should be on top of the slider
        /// </summary>
        public bool NameLabelOnTop
        {
            get { return _nameLabelOnTop; }
            set
            {
                _nameLabelOnTop = value;
                if (_nameLabelOnTop)
                {
                    LabelAppearOnTop();
                }
            }
        }

        /// <summary>
        /// Gets and sets the Tooltips of the Lower Value textbox.
        /// </summary>
        public string LowerValueTextboxTooltip 
        {
            get { return _lowerTextboxTooltip; }
            // The assigned value is not used. The text is always rebuilt from the current node, so
            // callers assign "" just to refresh it after the node limits may have changed. The
            // numbers use "0.##", so a Min of 12.3456 shows as "12.35" and a Max of 30000 shows as
            // "30000".
            set
            {
                // With no node connected, or a node type other than Float or Integer, the tooltip
                // becomes empty rather than throwing.
                if (_nodeType == typeof(Float))
                {
                    if (_lowerLimitFloatNode != null && _lowerLimitFloatNode != null && _lowerLimitFloatNode != null)
                    {
                        _lowerTextboxTooltip = string.Format("{0} Min:{1:0.##} Max:{2:0.##}", _lowerLimitFloatNode.DisplayName, _lowerLimitFloatNode.Min, _lowerLimitFloatNode.Max);
                    }
                    else
                    {
                        _lowerTextboxTooltip = "";
                    }
                }
                else if (_nodeType == typeof(Integer))
                {
                    if (_lowerLimitIntegerNode != null && _lowerLimitIntegerNode != null && _lowerLimitIntegerNode != null)
                    {
                        _lowerTextboxTooltip = string.Format("{0} Min:{1:0.##} Max:{2:0.##}", _lowerLimitIntegerNode.DisplayName, _lowerLimitIntegerNode.Min, _lowerLimitIntegerNode.Max);
                    }
                    else
                    {
                        _lowerTextboxTooltip = "";
                    }
                }
                else
                {
                    _lowerTextboxTooltip = "";
                }

                NotifyPropertyChanged("LowerValueTextboxTooltip");
            }
        }

        /// <summary>
        /// Gets and sets the Tooltips of the Upper Value textbox.
        /// </summary>
        public string UpperValueTextboxTooltip
        {
            get { return _upperTextboxTooltip; }
            // The assigned value is ignored, as with LowerValueTextboxTooltip. The text comes from
            // the upper node's DisplayName, Min and Max, and is empty when no matching node is
            // held.
            set
            {
                if (_nodeType == typeof(Float))
                {
                    if (_upperLimitFloatNode != null && _upperLimitFloatNode != null && _upperLimitFloatNode != null)
                    {
                        _upperTextboxTooltip = string.Format("{0} Min:{1:0.##} Max:{2:0.##}", _upperLimitFloatNode.DisplayName, _upperLimitFloatNode.Min, _upperLimitFloatNode.Max);
                    }
                    else
                    {
                        _upperTextboxTooltip = "";
                    }
                }
                else if (_nodeType == typeof(Integer))
                {
                    if (_upperLimitIntegerNode != null && _upperLimitIntegerNode != null && _upperLimitIntegerNode != null)
                    {
                        _upperTextboxTooltip = string.Format("{0} Min:{1:0.##} Max:{2:0.##}", _upperLimitIntegerNode.DisplayName, _upperLimitIntegerNode.Min, _upperLimitIntegerNode.Max);
                    }
                    else
                    {
                        _upperTextboxTooltip = "";
                    }
                }
                else
                {
                    _upperTextboxTooltip = "";
                }

                NotifyPropertyChanged("UpperValueTextboxTooltip");
            }
        }

        #endregion
        #region constructor and destructor

        public RangeSliderControl()
        {
            InitializeComponent();
            // The XAML binds to properties of this control itself, so the control has to be its
            // own DataContext before any binding resolves.
            DataContext = this;

            //Float limits update worker initialized
            _floatUpperLimitNodeUpdateWorker = new BackgroundWorker();
            // There is one worker per limit and per node type. The float and integer workers for
            // the same limit share one completion handler, because both produce the same
            // NodeStatus result.
            _floatUpperLimitNodeUpdateWorker.DoWork += floatUpperLimitNodeUpdateWorker_DoWork;
            _floatUpperLimitNodeUpdateWorker.RunWorkerCompleted += UpperLimitNodeUpdateWorker_RunWorkerCompleted;

            _floatLowerLimitNodeUpdateWorker = new BackgroundWorker();
            _floatLowerLimitNodeUpdateWorker.DoWork += floatLowerLimitNodeUpdateWorker_DoWork;
            _floatLowerLimitNodeUpdateWorker.RunWorkerCompleted += LowerLimitNodeUpdateWorker_RunWorkerCompleted;

            //Integer limits update worker initialized
            _integerUpperLimitNodeUpdateWorker = new BackgroundWorker();
            _integerUpperLimitNodeUpdateWorker.DoWork += integerUpperLimitUpdateWorker_DoWork;
            _integerUpperLimitNodeUpdateWorker.RunWorkerCompleted += UpperLimitNodeUpdateWorker_RunWorkerCompleted;

            _integerLowerLimitNodeUpdateWorker = new BackgroundWorker();
            _integerLowerLimitNodeUpdateWorker.DoWork += integerLowerLimitUpdateWorker_DoWork;
            _integerLowerLimitNodeUpdateWorker.RunWorkerCompleted += LowerLimitNodeUpdateWorker_RunWorkerCompleted; 

        }

        /// <summary>
        /// Disconnect runs whether or not disposing is true, because it detaches node event
        /// handlers that would otherwise keep calling into this control. The _disposed flag makes a
        /// second Dispose call skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                }

                Disconnect();

                // Note disposing has been done.
                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion
        #region overridden functions for SliderControl

        /// <summary>
        /// Set the minimum of both sliders
        /// </summary>
        /// <param name="min">Min value</param>
        public override void SetMin(double min)
        {
            UpperSlider.Minimum = min;
            LowerSlider.Minimum = min;
        }

        /// <summary>
        /// Set the maximum of both sliders
        /// </summary>
        /// <param name="max">Max value</param>
        public override void SetMax(double max)
        {
            UpperSlider.Maximum = max;
            LowerSlider.Maximum = max;
        }

        /// <summary>
        /// Manually sets the label to visible or hidden
        /// </summary>
        /// <param name="visibility">Label's visibility</param>
        public override void SetNameLabelVisibility(Visibility visibility)
        {
            NameLabelVisibility = visibility;
        }

        /// <summary>
        /// Manually sets the refresh time
        /// </summary>
        /// <param name="seconds">Refresh time interval</param>
        public override void SetRefreshTime(int seconds)
        {
            // RefreshTime is set through the property, while the check and the interval read the
            // backing field _refreshTime. This relies on the property storing into that field.
            RefreshTime = seconds;
            if (_refreshTime > 0)
            {
                try
                {
                    // A Windows Forms timer raises Tick on the thread that created it, so Refresh
                    // touches the bound properties on that thread. Each call here creates and
                    // starts another timer.
                    _timer = new Timer();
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
        /// Callback function of the timer handler for refreshing the slider
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Arguments passed along</param>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Failures during a periodic refresh are swallowed, so one failed read does not
                // stop later ticks.
                Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Manually refreshes the nodes and controls
        /// </summary>
        public override void Refresh()
        {
            try
            {
                // Both limits are re-read before the tooltips are rebuilt, so the tooltips and the
                // values describe the same state of the device.
                RetrieveLatestLowerLimitNodeValue();
                RetrieveLatestUpperLimitNodeValue();
                // Assigning "" rebuilds the tooltip from the node; see LowerValueTextboxTooltip.
                LowerValueTextboxTooltip = "";
                UpperValueTextboxTooltip = "";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Manually sets the unit of the node, this can be used to override the default values
        /// </summary>
        /// <param name="unitLabel">Unit of the node value in string</param>
        public void SetUnitLabel(string unitLabel)
        {
            Unit = unitLabel;
        }

        /// <summary>
        /// Manually sets the UnitLabel's visibility
        /// </summary>
        /// <param name="visibility">UnitLabel's visibility</param>
        public void SetUnitLabelVisibility(Visibility visibility)
        {
            UnitLabelVisibility = visibility;
        }

        /// <summary>
        /// Manually set the Lower Limit Edit Box visibility
        /// </summary>
        /// <param name="overrideDefault">Does it override the default setting, true = yes</param>
        /// <param name="visibility">New edit box visibility</param>
        public void SetLowerLimitEditBoxVisibility(bool overrideDefault, Visibility visibility)
        {
            if (overrideDefault)
            {
                // Without overrideDefault the call has no effect, and the current visibility is
                // kept.
                LowerLimitEditBoxVisibility = visibility;
            }
        }

        /// <summary>
        /// Manually set the Upper Limit Edit Box visibility
        /// </summary>
        /// <param name="overrideDefault">Does it override the default setting, true = yes</param>
        /// <param name="visibility">New edit box visibility</param>
        public void SetUpperLimitEditBoxVisibility(bool overrideDefault, Visibility visibility)
        {
            if (overrideDefault)
            {
                UpperLimitEditBoxVisibility = visibility;
            }
        }

        /// <summary>
        /// This returns the bound Minimum property, not the slider's own Minimum. A value set
        /// through SetMin is therefore not reflected here.
        /// </summary>
        public override double GetMin()
        {
            return Minimum;
        }

        public override double GetMax()
        {
            return Maximum;
        }

        /// <summary>
        /// Dummy function which refers the caller to the overload taking a lower and an upper limit node
        /// </summary>
        /// <param name="nodemap">Nodemap</param>
        /// <param name="nodename">Node name</param>
        /// <param name="namelabel">Name Label</param>
        public override void Connect(INodeMap nodemap, string nodename, string namelabel = "")
        {
            // A range needs two nodes, so this single-node overload always throws, and callers
            // must use the overload that takes a lower and an upper node name.
            throw new NotImplementedException(string.Format("See Connect(NodeMap nodemap, string lowerLimitNodeName, string upperLimitNodeName, string namelabel"));
        }

        /// <summary>
        /// Link the control to a device's features
        /// </summary>
        /// <param name="nodemap">Nodemap</param>
        /// <param name="lowerLimitNodeName">Lower limit node name</param>
        /// <param name="upperLimitNodeName">Upper limit node name</param>
        /// <param name="namelabel">Name of the label</param>
        public void Connect(INodeMap nodemap, string lowerLimitNodeName, string upperLimitNodeName, string namelabel = "")
        {
            
            // If the node map is null or either name is empty, the lookup block is skipped, but
            // the retrieval and registration below still run. Their exceptions are swallowed
            // there.
            if (nodemap != null && lowerLimitNodeName.Length > 0 && upperLimitNodeName.Length > 0)
            {
                try
                {
                    // Retrieve device serial number for filtering purposes.
                    if (string.IsNullOrWhiteSpace(_serialNumber))
                    {
                        // The serial number is looked up only once and then kept, so it prefixes
                        // log messages from later connects too.
                        _serialNumber = RetrieveDeviceID(nodemap);
                    }

                    INode node = nodemap.GetNode<INode>(lowerLimitNodeName);
                    if (node == null)
                    {
                        _featureAvailable = false;
                        log.Debug(string.Format("{2}Unsupported feature in RangeSlider: {0} {1}", lowerLimitNodeName, upperLimitNodeName, FormatedSerialNumber));
                        // This is thrown inside the try and caught just below, so the caller
                        // receives the wrapped "Problem accessing nodes" exception, not this one.
                        throw new Exception(string.Format("{2}Unsupported feature in RangeSlider: {0} {1}", lowerLimitNodeName, upperLimitNodeName, FormatedSerialNumber));
                    }

                    // The type is taken from the lower node only. The upper node is then fetched
                    // as the same type, so both names must refer to nodes of one type.
                    _nodeType = node.GetType();
                    _lowerLimitNodeName = lowerLimitNodeName;
                    _upperLimitNodeName = upperLimitNodeName;

                    if (_nodeType == typeof(Float))
                    {
                        _lowerLimitFloatNode = nodemap.GetNode<Float>(lowerLimitNodeName);
                        _upperLimitFloatNode = nodemap.GetNode<Float>(upperLimitNodeName);

                        // The range spans from the lower node's Min to the upper node's Max. Both
                        // sliders share it, so either handle can reach the whole span.
                        Minimum = _lowerLimitFloatNode.Min;
                        Maximum = _upperLimitFloatNode.Max;
                        // Float nodes get fixed steps of 1 and 2, regardless of the node's own
                        // scale.
                        SmallChange = 1;
                        LargeChange = 2;
                        // LowerValue and UpperValue are set before the slider ValueChanged
                        // handlers exist, because those are attached in Slider_Loaded. This
                        // initial assignment therefore never writes back to the device.
                        LowerValue = _lowerLimitFloatNode.Value;
                        UpperValue = _upperLimitFloatNode.Value;
                        // The unit shown comes from the lower node, on the assumption that both
                        // limits share one unit.
                        unitLabel.Content = _lowerLimitFloatNode.Unit;
                        if (namelabel.Length != 0)
                        {
                            nameLabel.Content = namelabel;
                        }
                    }
                    else if (_nodeType == typeof(Integer))
                    {
                        _lowerLimitIntegerNode = nodemap.GetNode<Integer>(lowerLimitNodeName);
                        _upperLimitIntegerNode = nodemap.GetNode<Integer>(upperLimitNodeName);

                        Minimum = _lowerLimitIntegerNode.Min;
                        Maximum = _upperLimitIntegerNode.Max;
                        // Integer steps follow the node's increment. For example, an increment of
                        // 4 gives arrow-key steps of 4 and page steps of 8.
                        SmallChange = _lowerLimitIntegerNode.Increment;
                        LargeChange = SmallChange * 2;
                        LowerValue = _lowerLimitIntegerNode.Value;
                        UpperValue = _upperLimitIntegerNode.Value;
                        // Integer nodes show no unit.
                        unitLabel.Content = "";
                        if (namelabel.Length != 0)
                        {
                            nameLabel.Content = namelabel;
                        }
                    }
                    else
                    {
                        throw new System.Exception("Unsupported node types. RangeSlider supports IFloat and IInteger types");
                    }
                    
                    RegisterInterfaceEvents();

                    _featureAvailable = true;
                }
                catch (Exception e)
                {
                    // The control is disabled before the exception is rethrown, so a failed
                    // connect leaves it uneditable rather than half-connected.
                    _featureAvailable = false;
                    UpdateControlStatus();
                    log.Debug(string.Format("{0}Problem accessing nodes in RangeSlider.", FormatedSerialNumber), e);
                    // The rethrown exception keeps only the inner message, so the original type
                    // and stack are lost. The full exception goes to the debug log just above.
                    throw new System.Exception(string.Format("{1}Problem accessing nodes in RangeSlider. {0}", e.Message, FormatedSerialNumber));
                }
            }

            // _initializing makes the node Updated handlers return at once. Callbacks raised while
            // values are read and events are registered do not start a worker.
            _initializing = true;
            try
            {
                RetrieveLatestLowerLimitNodeValue();
                RetrieveLatestUpperLimitNodeValue();
                UpdateControlStatus();

                // Callbacks are registered only after the first reads. Any update that arrives
                // from here on is handled by the workers.
                RegisterGenICamCallbacks();

                // Slider ValueChanged handlers are attached only once the control has loaded.
                // Value changes made while the bindings first settle therefore do not write to the
                // device.
                this.Loaded += Slider_Loaded;
                // Reaching this line marks the feature available even when the lookup block above
                // was skipped. If any step in this try throws, the exception is swallowed and this
                // line is not reached.
                _featureAvailable = true;
            }
            catch (Exception)
            {

            }
            finally
            {
                _initializing = false;
            }

        }

        /// <summary>
        /// Unlink the control from the device features
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                // The node callbacks must be detached while the node references still exist,
                // because unregistering dereferences them. If they are already null, the exception
                // is caught and the references are left as they are.
                UnregisterGenICamCallbacks();

                // Only the pair matching _nodeType is cleared. The other pair was never assigned
                // by Connect.
                if (_nodeType == typeof(Float))
                {
                    _lowerLimitFloatNode = null;
                    _upperLimitFloatNode = null;
                }
                else if (_nodeType == typeof(Integer))
                {
                    _lowerLimitIntegerNode = null;
                    _upperLimitIntegerNode = null;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
        #region private - GenICam interface implementations

        private void RegisterGenICamCallbacks()
        {
            if (_nodeType == typeof(Float))
            {
                // These handlers run on the thread the device raises updates on. They only start a
                // worker and do not touch the UI directly.
                _lowerLimitFloatNode.Updated += LowerLimitFloatNode_Updated;
                _upperLimitFloatNode.Updated += UpperLimitFloatNode_Updated;
            }
            else if (_nodeType == typeof(Integer))
            {
                _lowerLimitIntegerNode.Updated += LowerLimitIntegerNode_Updated;
                _upperLimitIntegerNode.Updated += UpperLimitIntegerNode_Updated;
            }
        }

        private void UnregisterGenICamCallbacks()
        {
            if (_nodeType == typeof(Float))
            {
                _lowerLimitFloatNode.Updated -= LowerLimitFloatNode_Updated;
                _upperLimitFloatNode.Updated -= UpperLimitFloatNode_Updated;
            }
            else if (_nodeType == typeof(Integer))
            {
                _lowerLimitIntegerNode.Updated -= LowerLimitIntegerNode_Updated;
                _upperLimitIntegerNode.Updated -= UpperLimitIntegerNode_Updated;
            }
        }

        /// <summary>
        /// Upper Limit node value update worker has done the job
        /// </summary>
        /// <param name="sender">Event's source</param>
        /// <param name="e">Event's arguments</param>
        private void UpperLimitNodeUpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // _initializing blocks node callbacks while the new value propagates through the
                // bindings, so applying a device value does not trigger another read.
                _initializing = true;
                // The value is applied before the availability checks. The display therefore
                // follows the device even when the control ends up disabled.
                NodeStatus ns = (NodeStatus)e.Result;
                UpperValue = ns.CurrentValue;
                // An unavailable or read-only upper limit disables the whole control, including
                // the lower limit. Both limits are edited through one enabled area.
                if (!ns.IsAvailable)
                {
                    SetControlStatus(false);
                    return;
                }

                if (!ns.IsWritable)
                {
                    SetControlStatus(false);
                    return;
                }

                // This path is reached only when the node is available and writable. The tooltips
                // are rebuilt here because the node's Min and Max may have moved along with its
                // value.
                SetControlStatus(true);
                LowerValueTextboxTooltip = "";
                UpperValueTextboxTooltip = "";
            }
            catch (Exception)
            {
            }
            finally
            {
                _initializing = false;
            }
        }


        /// <summary>
        /// Lower Limit node value update worker has done the job
        /// </summary>
        /// <param name="sender">Event's source</param>
        /// <param name="e">Event's arguments</param>
        private void LowerLimitNodeUpdateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                _initializing = true;
                NodeStatus ns = (NodeStatus)e.Result;
                // This mirrors the upper-limit completion handler. The value is shown first, then
                // the node's availability and writability decide whether editing stays enabled.
                LowerValue = ns.CurrentValue;
                if (!ns.IsAvailable)
                {
                    SetControlStatus(false);
                    return;
                }

                if (!ns.IsWritable)
                {
                    SetControlStatus(false);
                    return;
                }

                SetControlStatus(true);
                LowerValueTextboxTooltip = "";
                UpperValueTextboxTooltip = "";
            }
            catch (Exception)
            {
            }
            finally
            {
                _initializing = false;
            }
        }

        #region private -  to do with the backgroundworkers

        private void floatUpperLimitNodeUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on a worker thread, so the node is read here and not on the UI thread.
            // Only the resulting NodeStatus is handed to the completion handler.
            INode node = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;
            NodeStatus ns = new NodeStatus(node, null, NodeStatus.StatusType.VALUE);

            string logMsg = string.Format("Spinnaker Callback: Feature=\"{0}\"", ns.NodeName); ;
            logMsg += string.Format(", Value=\"{0}\"", ns.CurrentStringValue);
            LogNodeCallback(log, ns.NodeName, logMsg);

            // The completion handler casts Result to NodeStatus, so DoWork must always set it.
            e.Result = ns;
        }

        private void floatLowerLimitNodeUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            INode node = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;
            NodeStatus ns = new NodeStatus(node, null, NodeStatus.StatusType.VALUE);

            string logMsg = string.Format("Spinnaker Callback: Feature=\"{0}\"", ns.NodeName);
            logMsg += string.Format(", Value=\"{0}\"", ns.CurrentStringValue);
            LogNodeCallback(log, ns.NodeName, logMsg);

            e.Result = ns;
        }

        private void integerUpperLimitUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            INode node = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;
            NodeStatus ns = new NodeStatus(node, null, NodeStatus.StatusType.VALUE);

            string logMsg = string.Format("Spinnaker Callback: Feature=\"{0}\"", ns.NodeName);
            logMsg += string.Format(", Value=\"{0}\"", ns.CurrentStringValue);
            LogNodeCallback(log, ns.NodeName, logMsg);

            e.Result = ns;
        }
        private void integerLowerLimitUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            INode node = e.Argument as INode;
            BackgroundWorker worker = sender as BackgroundWorker;
            NodeStatus ns = new NodeStatus(node, null, NodeStatus.StatusType.VALUE);

            string logMsg = string.Format("Spinnaker Callback: Feature=\"{0}\"", ns.NodeName);
            logMsg += string.Format(", Value=\"{0}\"", ns.CurrentStringValue);
            LogNodeCallback(log, ns.NodeName, logMsg);

            e.Result = ns;
        }

        #endregion

        #region private - Callback handlers

        /// <summary>
        /// Integer upper limit node update event handler
        /// Is called by the device automatically after node value has updated
        /// </summary>
        /// <param name="node">Node which calls this event</param>
        private void UpperLimitIntegerNode_Updated(INode node)
        {
            // Updates are ignored while connecting, while applying a device value, or while a
            // value set by this control is still propagating.
            if (_initializing || _skipCallbacks)
                return;

            if (_nodeMap == null)
                return;

            if (_nodeMap == null)
                return;

            // Updates that arrive while a read is still running are dropped, not queued. The
            // running read, or the next update, brings the display up to date.
            if (_integerUpperLimitNodeUpdateWorker.IsBusy)
                return;

            _integerUpperLimitNodeUpdateWorker.RunWorkerAsync(node);
        }

        /// <summary>
        /// Integer lower limit node update event handler
        /// Is called by the device automatically after node value has updated
        /// </summary>
        /// <param name="node">Node which calls this event</param>
        private void LowerLimitIntegerNode_Updated(INode node)
        {
            if (_initializing || _skipCallbacks)
                return;

            if (_nodeMap == null)
                return;

            if (_nodeMap == null)
                return;

            if (_integerLowerLimitNodeUpdateWorker.IsBusy)
                return;

            _integerLowerLimitNodeUpdateWorker.RunWorkerAsync(node);
        }

        /// <summary>
        /// Float upper limit node update event handler
        /// Is called by the device automatically after node value has updated
        /// </summary>
        /// <param name="node">Node which calls this event</param>
        private void UpperLimitFloatNode_Updated(INode node)
        {
            // The same gating applies here as in the integer handlers: the update is ignored while
            // initialising, while applying a value, when there is no node map, or while a read is
            // already running.
            if (_initializing || _skipCallbacks)
                return;

            if (_nodeMap == null)
                return;

            if (_floatUpperLimitNodeUpdateWorker.IsBusy)
                return;

            _floatUpperLimitNodeUpdateWorker.RunWorkerAsync(node);
        }

        /// <summary>
        /// Float lower limit node update event handler
        /// Is called by the device automatically after node value has updated
        /// </summary>
        /// <param name="node">Node which calls this event</param>
        private void LowerLimitFloatNode_Updated(INode node)
        {
            if (_initializing || _skipCallbacks)
                return;

            if (_nodeMap == null)
                return;

            if (_floatLowerLimitNodeUpdateWorker.IsBusy)
                return;

            _floatLowerLimitNodeUpdateWorker.RunWorkerAsync(node);
        }

        #endregion

        #endregion
        #region private - Slider specific functions 

        private void SetControlStatus(bool enabledStatus)
        {
            // The flag is bound to IsEnabled of the whole edit area, so the sliders and both text
            // boxes are enabled or disabled together.
            IsEditable = enabledStatus;
        }

        /// <summary>
        /// Update status of the control using node properties
        /// </summary>
        private void UpdateControlStatus()
        {
            try
            {
                if (_nodeType == typeof(Float))
                {
                    // Editing is enabled only when both nodes exist, both are available, and both
                    // are writable. If either fails any of these, the control is locked.
                    if ((_lowerLimitFloatNode != null) && (_upperLimitFloatNode != null) && _lowerLimitFloatNode.IsAvailable && _upperLimitFloatNode.IsAvailable)
                    {
                        if (!_lowerLimitFloatNode.IsWritable || !_upperLimitFloatNode.IsWritable)
                        {
                            SetControlStatus(false);
                            return;
                        }

                        SetControlStatus(true);

                        LowerValueTextboxTooltip = "";
                        UpperValueTextboxTooltip = "";
                    }
                    else
                    {
                        SetControlStatus(false);
                    }
                }
                else if (_nodeType == typeof(Integer))
                {
                    if ((_lowerLimitIntegerNode != null) && (_upperLimitIntegerNode != null) && _lowerLimitIntegerNode.IsAvailable && _upperLimitIntegerNode.IsAvailable)
                    {
                        if (!_lowerLimitIntegerNode.IsWritable || !_upperLimitIntegerNode.IsWritable)
                        {
                            SetControlStatus(false);
                            return;
                        }

                        SetControlStatus(true);

                        LowerValueTextboxTooltip = "";
                        UpperValueTextboxTooltip = "";
                    }
                    else
                    {
                        SetControlStatus(false);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is rethrown with only its message, so callers see a plain
                // Exception whatever the original type was.
                throw new System.Exception(e.Message);
            }
        }
        #endregion
        #region UI functions

        /// <summary>
        /// Initialize slider value changed event handlers only after the control has finished loading
        /// </summary>
        /// <param name="sender">Event's source</param>
        /// <param name="e">Event's arguments</param>
        protected void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached here and not in the constructor, so that the initial values
            // applied during binding are not written to the device. Each Loaded event adds them
            // again.
            LowerSlider.ValueChanged += LowerSlider_ValueChanged;
            UpperSlider.ValueChanged += UpperSlider_ValueChanged;
        }

        /// <summary>
        /// Call back whenever there is change on the slider 
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void LowerSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // When the slider moves because LowerValue was set in code, this returns, so a device
            // value that is displayed is not written straight back.
            if (_skipCallbacks)
                return;

            SetValueToLowerNode();
        }

        /// <summary>
        /// Call back whenever there is change on the slider 
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void UpperSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (_skipCallbacks)
                return;
            SetValueToUpperNode();
        }

        /// <summary>
        /// Callback for the key down event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void lowerValueTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The text boxes update their source only on LostFocus, so Enter forces the typed
                // value through the binding immediately.
                var bindingExpression = lowerValueTextbox.GetBindingExpression(TextBox.TextProperty);
                bindingExpression.UpdateSource();
            }
        }

        /// <summary>
        /// Callback for the key down event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void upperValueTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var bindingExpression = upperValueTextbox.GetBindingExpression(TextBox.TextProperty);
                bindingExpression.UpdateSource();
            }
        }

        #endregion
        #region private functions

        /// <summary>
        /// Write the slider's lower value to the lower limit node
        /// </summary>
        private void SetValueToLowerNode()
        {
            // Writes go through the float or integer node. When neither is held, a slider
            // change is not sent to the device.
            if (_lowerLimitFloatNode == null && _lowerLimitIntegerNode == null)
                return;

            try
            {
                // A rejected write is swallowed. The re-read below then puts the displayed value
                // back to what the device really holds.
                if (_nodeType == typeof(Integer) && _lowerLimitIntegerNode != null)
                {
                    _lowerLimitIntegerNode.Value = (long)Math.Round(LowerValue);
                }
                else if (_lowerLimitFloatNode != null)
                {
                    LogNodeUpdateAction(log, _lowerLimitFloatNode, LowerValue.ToString());
                    _lowerLimitFloatNode.Value = LowerValue;
                }
            }
            catch (Exception)
            {
                
            }


            // Both limits are read back after the write, so the display shows the device's actual
            // state, including any value it adjusted or refused.
            RetrieveLatestLowerLimitNodeValue();
            RetrieveLatestUpperLimitNodeValue();

        }

        /// <summary>
        /// Write the slider's upper value to the upper limit node
        /// </summary>
        private void SetValueToUpperNode()
        {
            if (_upperLimitFloatNode == null && _upperLimitIntegerNode == null)
                return;

            try
            {
                // As with the lower limit, a failed write is swallowed, and the re-read below
                // restores the display from the device.
                if (_nodeType == typeof(Integer) && _upperLimitIntegerNode != null)
                {
                    _upperLimitIntegerNode.Value = (long)Math.Round(UpperValue);
                }
                else if (_upperLimitFloatNode != null)
                {
                    LogNodeUpdateAction(log, _upperLimitFloatNode, UpperValue.ToString());
                    _upperLimitFloatNode.Value = UpperValue;
                }
            }
            catch (Exception)
            {

            }


            RetrieveLatestUpperLimitNodeValue();
            RetrieveLatestLowerLimitNodeValue();

        }

        /// <summary>
        /// Update the slider value with the lower limit node's value
        /// </summary>
        private void  RetrieveLatestLowerLimitNodeValue()
        {
            try
            {
                // While this flag is raised, slider changes caused by the read do not write back
                // to the node. The LowerValue setter also clears the flag when it returns, and
                // finally clears it again.
                _skipCallbacks = true;

                // A null node throws here and the exception is swallowed, so the displayed value
                // simply stays unchanged.
                if (_nodeType == typeof(Integer))
                {
                    LowerValue = _lowerLimitIntegerNode.Value;
                }
                else if (_nodeType == typeof(Float))
                {
                    LowerValue = _lowerLimitFloatNode.Value;
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                _skipCallbacks = false;
            }
        }

        /// <summary>
        /// Update the slider value with the upper limit node's value
        /// </summary>
        private void RetrieveLatestUpperLimitNodeValue()
        {
            try
            {
                // The same pattern as the lower read applies: the flag is raised during the
                // assignment and always cleared in finally.
                _skipCallbacks = true;

                if (_nodeType == typeof(Float))
                {
                    UpperValue = _upperLimitFloatNode.Value;
                }
                else if (_nodeType == typeof(Integer))
                {
                    UpperValue = _upperLimitIntegerNode.Value;
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                _skipCallbacks = false;
            }
        }

        /// <summary>
        /// Change orientation to vertical so label is above the control
        /// </summary>
        private void LabelAppearOnTop()
        {
            // The layout changes only in this one direction. Setting NameLabelOnTop back to false
            // leaves the orientation as it is.
            rootLayout.Orientation = Orientation.Vertical;
        }

        #endregion
    }
}
