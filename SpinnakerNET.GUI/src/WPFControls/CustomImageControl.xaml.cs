/*
 * Hosts a region-of-interest preview for a camera node map inside a WPF control and wires up the
 * buttons and text around it. Connect builds a new ROIControl from the node map and places it and
 * a text overlay in row 1 of rootLayout. It puts a two-button strip in row 2 and then connects the
 * preview; if that fails, the control is marked unavailable and an exception is thrown. The
 * preview reports back through three events that enable the buttons and rewrite the position and
 * dimension text, and the buttons call back into the preview. A Windows Forms timer set by
 * SetRefreshTime calls Refresh on each tick, and Disconnect, reached from Dispose and the
 * finalizer, uninitializes the preview.
 */
using System;
using System.Runtime.CompilerServices;
using SpinnakerNET.GenApi;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using log4net;

namespace SpinnakerNET.GUI.WPFControls
{
    public partial class CustomImageControl : BaseClass
    {
        /// <summary>
        /// The current preview; it is null until the first Connect and is replaced on every later
        /// Connect, which is why the click handlers and Disconnect check it for null.
        /// </summary>
        private ROIControl _control;
        private readonly ILog log = LogManager.GetLogger(typeof(CustomImageControl));
        private TextBlock txt_position;
        private TextBlock txt_dimension;
        private StackPanel sp_text;
        private Button _maxRoi;
        private Button _centerRoi;
        /// <summary>
        /// Set after the first Dispose, so repeated Dispose calls run Disconnect only once through
        /// that path.
        /// </summary>
        private bool _disposed; 

        public CustomImageControl()
        {
            InitializeComponent();
        }

        ~CustomImageControl()
        {
            Disconnect();
        }

        /// <summary>
        /// Connects with the other instance's mapper, node map, node name and label first, so the
        /// preview exists before the display settings are copied one by one. A failing tooltip copy
        /// is swallowed so the remaining settings still apply, and copying a positive refresh time
        /// starts this instance's own timer.
        /// </summary>
        internal CustomImageControl(CustomImageControl originalControl) : this()
        {
            SetMapper(originalControl.GetMapper());
            Connect(originalControl.NodeMap, originalControl.GetNodeToControl(), originalControl.GetControlNameLabel());

            SetNameLabelBoldness(originalControl.NameLabelBoldness);
            SetVisibility(originalControl.Visibility);
            SetControlID(originalControl.ControlID);
            SetMin(originalControl.GetMin());
            SetMax(originalControl.GetMax());            
            SetControlNameLabel(originalControl.ControlNameLabel);
            SetNameLabelVisibility(originalControl.GetNameLabelVisibility());
            SetNameLabelBoldness(originalControl.GetNameLabelBoldness());
            try { SetToolTip(originalControl.GetToolTip()); }
            catch (Exception) { }

            SetMaximumControlSize(originalControl.GetMaximumControlSize());
            SetMinimumControlSize(originalControl.GetMinimumControlSize());
            SetControlHeight(originalControl.GetControlHeight());
            SetControlWidth(originalControl.GetControlWidth());
            SetRefreshTime(originalControl.GetRefreshTime());
            SetMargin(originalControl.GetMargin());
        }

        /// <summary>
        /// Disconnect runs before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                Disconnect();
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        public override void Connect(INodeMap map, string nodename, string label = "")
        {
            // A null map is rejected before any field or layout changes.
            if (map == null)
            {
                throw new NullReferenceException("Nodemap object is null");
            }

            // The device id is read only while no serial number is stored, so reconnecting to
            // another map keeps the first one.
            if (string.IsNullOrWhiteSpace(_serialNumber))
            {
                _serialNumber = RetrieveDeviceID(map);
            }

            _nodeMap = map;

            // A previous preview, its buttons and its text overlay are released and taken out of
            // the layout before new ones are added.
            if (_control != null)
            {
                _control.UnInitializePage();
                _control.OnUpdateImageTextInformation -= OnUpdateImageTextInformation;
                _control.OnUpdateMaxImageSizeButton -= OnUpdateMaxImageSizeButton;
                _control.OnUpdateCenterROIButton -= OnUpdateCenterROIButton;
                rootLayout.Children.Remove(_control);
                rootLayout.Children.Remove(sp_text);
                // The button strip has no field of its own, so it is found as the parent of the
                // Center ROI button, which is the UniformGrid built below.
                rootLayout.Children.Remove(_centerRoi.Parent as UIElement);
            }


            _control = new ROIControl(map);
            _control.OnUpdateImageTextInformation += OnUpdateImageTextInformation;
            _control.OnUpdateMaxImageSizeButton += OnUpdateMaxImageSizeButton;
            _control.OnUpdateCenterROIButton += OnUpdateCenterROIButton;
            Grid.SetRow(_control, 1);
            rootLayout.Children.Add(_control);


            // UniformGrid fills its two cells in the order children are added, so Center ROI takes
            // the left cell and Max Image Size the right.
            var grid = new System.Windows.Controls.Primitives.UniformGrid();
            grid.Columns = 2;
            grid.Rows = 1;
            grid.Margin = new Thickness(3);
            

            _centerRoi = new Button();
            _centerRoi.Content = "Center ROI";
            _centerRoi.ToolTip = "Move ROI to center of sensor";
            _centerRoi.HorizontalAlignment = HorizontalAlignment.Stretch;
            _centerRoi.Margin = new Thickness(10, 3, 10, 3);
            _centerRoi.Click += centerRoi_Click;
            
            _maxRoi = new Button();
            _maxRoi.Content = "Max Image Size";
            _maxRoi.ToolTip = "Set ROI to maximum sensor size";
            _maxRoi.HorizontalAlignment = HorizontalAlignment.Stretch;
            _maxRoi.Margin = new Thickness(10, 3, 10, 3);
            _maxRoi.Click += maxRoi_Click;
            
            Grid.SetColumn(_centerRoi, 0);
            Grid.SetColumn(_maxRoi, 0);
            grid.Children.Add(_centerRoi);
            grid.Children.Add(_maxRoi);

            Grid.SetRow(grid, 2);
            rootLayout.Children.Add(grid);


            txt_position = new TextBlock();
            txt_position.TextWrapping = TextWrapping.Wrap;
            txt_position.HorizontalAlignment = HorizontalAlignment.Center;
            txt_position.VerticalAlignment = VerticalAlignment.Center;
            txt_position.Background = null;
            txt_position.IsHitTestVisible = false;
            txt_position.Text = "Position";


            txt_dimension = new TextBlock();
            txt_dimension.TextWrapping = TextWrapping.Wrap;
            txt_dimension.HorizontalAlignment = HorizontalAlignment.Center;
            txt_dimension.VerticalAlignment = VerticalAlignment.Center;
            txt_dimension.Background = null;
            txt_dimension.IsHitTestVisible = false;
            txt_dimension.Text = "Dimension";


            // The overlay shares row 1 with the preview and is added after it, so it draws on top;
            // turning off hit testing lets mouse input pass through to the preview.
            sp_text = new StackPanel();
            sp_text.Orientation = Orientation.Vertical;
            sp_text.HorizontalAlignment = HorizontalAlignment.Center;
            sp_text.VerticalAlignment = VerticalAlignment.Center;
            sp_text.IsHitTestVisible = false;
            sp_text.Children.Add(txt_position);
            sp_text.Children.Add(txt_dimension);

            Grid.SetRow(sp_text, 1);
            rootLayout.Children.Add(sp_text);


            // The preview is connected only after the whole layout is built; on failure the new
            // elements stay in rootLayout, the error is logged with the serial prefix, and the
            // exception propagates to the caller.
            var success = _control.Connect();
            if (!success)
            {
                _featureAvailable = false;
                log.Error(string.Format("{0}There was a problem creating CustomImageControl.", FormatedSerialNumber));
                throw new Exception("There was a problem creating CustomImageControl");
            }

            _featureAvailable = true;
            RegisterInterfaceEvents();
            _control.Margin = new Thickness(3);
            // ActualWidth is 0 before the control has been laid out, so the declared Width is used
            // until then.
            _control.Width = ActualWidth == 0
                ? Width
                : ActualWidth;
        }

        /// <summary>
        /// The preview decides when each button is usable; these two handlers only apply the status
        /// it sends.
        /// </summary>
        private void OnUpdateCenterROIButton(bool status)
        {
            _centerRoi.IsEnabled = status;
        }

        private void OnUpdateMaxImageSizeButton(bool status)
        {
            _maxRoi.IsEnabled = status;
        }

        /// <summary>
        /// The preview's events are subscribed before the text blocks are created, so an update
        /// arriving in between is ignored instead of touching null fields.
        /// </summary>
        private void OnUpdateImageTextInformation(string position, string dimenstion)
        {
            if (txt_position != null && txt_dimension != null)
            {
                txt_position.Text = position;
                txt_dimension.Text = dimenstion;
            }
        }

        /// <summary>
        /// Does nothing before the first Connect, and base.Disconnect is skipped in that case too.
        /// Any exception is swallowed, so calls from Dispose and the finalizer never throw.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (_control != null)
                {
                    _control.UnInitializePage();
                    base.Disconnect();
                }
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Zero or a negative value only stores the setting and starts no timer. A positive value
        /// becomes the timer Interval, which Windows Forms counts in milliseconds, so 500 gives a
        /// tick every half second.
        /// </summary>
        public override void SetRefreshTime(int seconds)
        {
            _refreshTime = seconds;

            if (_refreshTime > 0)
            {
                try
                {
                    _timer = new System.Windows.Forms.Timer();
                    _timer.Interval = _refreshTime;
                    _timer.Tick += timer_Tick;
                    _timer.Start();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Delegates to the preview; timer ticks reach it through timer_Tick, which swallows any
        /// exception it raises.
        /// </summary>
        public override void Refresh()
        {
            _control.Refresh();
        }

        private void maxRoi_Click(object sender, RoutedEventArgs e)
        {
            if (_control != null)
            {
                _control.SetMaxROI();
            }
        }

        private void centerRoi_Click(object sender, RoutedEventArgs e)
        {
            if (_control != null)
            {
                _control.SetCenterROI();
            }
        }

        /// <summary>
        /// Runs on the UI thread, because a Windows Forms timer raises Tick through the message
        /// loop.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                Refresh();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Forwards the height limit to the preview's MaxViewboxHeight.
        /// </summary>
        public void SetCanvasMaximumHeight(int maxHeight)
        {
            if (!_featureAvailable || _control != null)
            {
                _control.MaxViewboxHeight = maxHeight;
            }
            else
            {
                throw new Exception("CustomImageControl not initialized.");
            }
        }

        /// <summary>
        /// Reads MaxViewboxHeight back from the preview under the same condition as the setter.
        /// </summary>
        public int GetCanvasMaximumHeight()
        {
            if (!_featureAvailable || _control != null)
            {
                return _control.MaxViewboxHeight;
            }
            throw new Exception("CustomImageControl not initialized.");
        }
    }    
}
