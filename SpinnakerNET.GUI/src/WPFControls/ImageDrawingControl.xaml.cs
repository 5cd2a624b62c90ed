/*
 * Shows a camera's images in a WPF control by hosting a DirectX drawing window, with toolbar
 * buttons for start, snap, stop, zoom, loupe, histogram, recording and save, plus a status bar of
 * stream values. Connect hands the camera to the drawing window, wires the acquisition-mode combo
 * box, and starts a ViewerParser on the camera's GUI XML or on Input.xml from the working
 * directory. The parser's completion callback installs the status bar panel and applies any
 * settings that were held back while it was busy. After that, each stream-information update from
 * the drawing window is copied into the matching status bar items. Display flags and the names of
 * visible status items go through a shared PersistentSettings object. ApplySettings reads them in,
 * FetchSettings writes them out, and SaveSettings persists them unless the control is initializing
 * or applying settings.
 */
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SpinnakerNET.GenApi;
using System.Threading;
using System.Xml.Linq;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for ImageDrawingControl.xaml
    /// </summary>
    public partial class ImageDrawingControl :
        BaseClass,
        INotifyPropertyChanged,
        ISettings
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of the control.
        /// </summary>
        private static readonly log4net.ILog log = LogManager.GetLogger(typeof(ImageDrawingControl));

        /// <summary>
        /// The image is passed by ref, so a handler may replace the reference, and the caller sees
        /// the new one.
        /// </summary>
        public delegate void ImageGrabbedEvent(ref IManagedImage image);

        /// <summary>
        /// Connect assigns this event with "=" rather than "+=", so a callback passed to Connect
        /// replaces any handlers already attached.
        /// </summary>
        public event ImageGrabbedEvent OnImageGrabbed;

        /// <summary>
        /// Copies the stored display flags into the drawing window and marks the named status bar
        /// items visible. While the parser is still building the status bar, the settings are only
        /// stored here, and parser_UICreationCompletedEventCallback applies them once it finishes.
        /// </summary>
        public void ApplySettings(PersistentSettings settings)
        {
            if (_viewerParser != null && _viewerParser.IsBusy)
            {
                _delayApplyingSettings = true;
                _settings = settings;
            }
            else
            {
                // Set for the duration of the update, so SaveSettings ignores any settings-changed
                // notification raised while the properties below are assigned and does not persist
                // a half-applied state.
                _applyingSettings = true;
                _DXDrawingWindow.HoldImageEnable = settings.ImageDrawingWindowPersistentSettings.HoldLastImage;
                _DXDrawingWindow.CurrentColorProcessingMethod = settings.ImageDrawingWindowPersistentSettings.ColorProcessingAlgorithm;
                _DXDrawingWindow.StretchToFitEnable =  settings.ImageDrawingWindowPersistentSettings.StretchToFit;
                _DXDrawingWindow.DrawImageEnable =  settings.ImageDrawingWindowPersistentSettings.EnableDrawImage;
                _DXDrawingWindow.CrosshairDraw =  settings.ImageDrawingWindowPersistentSettings.EnableCrosshair;
                _DXDrawingWindow.CurrentRotationAngle = settings.ImageDrawingWindowPersistentSettings.RotationAngle;

                // No parser means no status bar items exist yet. The flag is cleared before
                // returning so that later saves are not suppressed.
                if (_viewerParser == null)
                {
                    _applyingSettings = false;
                    return;
                }
                
                foreach (ViewerParser.StatusbarHierarchicalModel item in _viewerParser.Models)
                {
                    foreach (DynamicStatusBarViewModel child in item.Children)
                    {
                        // Only turns items on. An item whose name is missing from the list keeps
                        // its current visibility and is never hidden here.
                        if (settings.ImageDrawingWindowPersistentSettings.SelectedItems.Contains(child.Name))
                        {
                            child.IsVisible = true;
                        }
                    }
                }
                _applyingSettings = false;
            }
        }

        /// <summary>
        /// Reverse of ApplySettings. It reads the same six drawing-window flags back into the
        /// settings object, then rebuilds the list of visible status item names from the parser's
        /// models.
        /// </summary>
        public void FetchSettings(PersistentSettings settings)
        {
            settings.ImageDrawingWindowPersistentSettings.HoldLastImage = _DXDrawingWindow.HoldImageEnable;
            settings.ImageDrawingWindowPersistentSettings.ColorProcessingAlgorithm = _DXDrawingWindow.CurrentColorProcessingMethod;
            settings.ImageDrawingWindowPersistentSettings.StretchToFit = _DXDrawingWindow.StretchToFitEnable;
            settings.ImageDrawingWindowPersistentSettings.EnableDrawImage = _DXDrawingWindow.DrawImageEnable;
            settings.ImageDrawingWindowPersistentSettings.EnableCrosshair = _DXDrawingWindow.CrosshairDraw;
            settings.ImageDrawingWindowPersistentSettings.RotationAngle = _DXDrawingWindow.CurrentRotationAngle;

            if (_viewerParser == null)
            {
                return;
            }
            
            // The list is rebuilt from scratch. The Contains check keeps a name from being added
            // twice when it appears under more than one group.
            settings.ImageDrawingWindowPersistentSettings.SelectedItems.Clear();
            foreach (ViewerParser.StatusbarHierarchicalModel item in _viewerParser.Models)
            {
                foreach (DynamicStatusBarViewModel child in item.Children)
                {
                    if (child.IsVisible && !settings.ImageDrawingWindowPersistentSettings.SelectedItems.Contains(child.Name))
                    {
                        settings.ImageDrawingWindowPersistentSettings.SelectedItems.Add(child.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Calls LoadPersistentSettings, then FetchSettings, then SavePersistentSettings on the
        /// same object. This control's current values therefore overwrite whatever the load placed
        /// in its section before everything is written back.
        /// </summary>
        public void SaveSettings()
        {
            // Guards against saving during construction or in the middle of ApplySettings. Either
            // case would store values that are still being set up.
            if (_initializing || _applyingSettings)
            {
                return;
            }
            _settings.LoadPersistentSettings();
            FetchSettings(_settings);
            _settings.SavePersistentSettings();
        }

        /// <summary>
        /// Every settings change reported by the drawing window is persisted immediately.
        /// </summary>
        void DXDrawingWindow_OnSettingsChanged()
        {
            SaveSettings();
        }

        private DXImageDrawingWindow _DXDrawingWindow;
        private ImageStreamInformation _info;
        /// <summary>
        /// Holds the same object as _DXDrawingWindow, seen through its interface. Most operations
        /// go through this reference, and several methods do nothing when it is null.
        /// </summary>
        private IDrawingControl _drawingControl;
        private IManagedCamera _camera;
        private ViewerParser _viewerParser;
        /// <summary>
        /// Together with _isPaused, this flag feeds IsStreaming. It tracks whether acquisition is
        /// running, whether started by Connect or by Start.
        /// </summary>
        private bool _isGrabbingImages = false;
        private bool _isPaused = false;
        private bool _isConnected = false;
        /// <summary>
        /// Set when parser setup throws. The completion callback then leaves the status bar's
        /// existing items in place.
        /// </summary>
        private bool _useDefaultStatusBar = false;
        private bool _disposed = false;
        private bool _applyingSettings = false;
        /// <summary>
        /// True while settings received during a busy parse are waiting to be applied by the parser
        /// completion callback.
        /// </summary>
        private bool _delayApplyingSettings = false;
        /// <summary>
        /// Defaults to the PersistentSettings.Instance object, so every control using the default
        /// writes to the same settings object.
        /// </summary>
        private PersistentSettings _settings;

        /// <summary>
        /// In streamOnlyMode, the expander and status bar are collapsed and only the image area
        /// remains. Buttons start disabled and are enabled by Connect through InitializeControls.
        /// </summary>
        public ImageDrawingControl(bool streamOnlyMode = false)
        {
            _initializing = true;
            _info = new ImageStreamInformation();
            InitializeComponent();

            if (streamOnlyMode)
            {
                myExpander.Visibility = System.Windows.Visibility.Collapsed;
                m_statusbar.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (_settings == null)
            {
                _settings = PersistentSettings.Instance;
            }

            // On dispatcher shutdown, the drawing window is cleaned up even if Disconnect was
            // never called.
            this.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            if (_DXDrawingWindow == null)
            {
                _DXDrawingWindow = new DXImageDrawingWindow();
                // Subscribed only when the window is created here, so settings changes in the
                // drawing window lead to SaveSettings.
                _DXDrawingWindow.OnSettingsChanged += DXDrawingWindow_OnSettingsChanged;
            }
            m_container.Children.Add(_DXDrawingWindow);
            _drawingControl = _DXDrawingWindow;
            _DXDrawingWindow.OnUpdateStreamInformation += OnUpdateStreamInformation;
            _DXDrawingWindow.OnSnapOperationFinished += OnSnapOperationFinished;
            DisableControls();

            _initializing = false;
        }

        /// <summary>
        /// Builds a second control with its own drawing window. It then copies the original's node
        /// map, mapper and base-control properties through their Get/Set pairs.
        /// </summary>
        internal ImageDrawingControl(ImageDrawingControl originalControl)
        {
            _initializing = true;
            InitializeComponent();
            _initializing = false;
            _info = new ImageStreamInformation();

            if (_settings == null)
            {
                _settings = PersistentSettings.Instance;
            }

            this.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            if (_DXDrawingWindow == null)
            {
                _DXDrawingWindow = new DXImageDrawingWindow();
            }

            m_container.Children.Add(_DXDrawingWindow);
            _drawingControl = _DXDrawingWindow;
            _DXDrawingWindow.OnUpdateStreamInformation += OnUpdateStreamInformation;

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
            // A failure while copying the tooltip is swallowed, so construction continues with the
            // remaining properties.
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
        /// _disposed ensures Disconnect runs at most once, even if Dispose is called repeatedly.
        /// The base Dispose is always called.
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

        /// <summary>
        /// Registered with the drawing window only when Connect received a callback. It forwards
        /// each raw image by ref, so a replacement made by the handler goes back through the same
        /// reference.
        /// </summary>
        private void OnRawImageGrabbed(ref IManagedImage image)
        {
            if (OnImageGrabbed != null)
            {
                OnImageGrabbed(ref image);
            }
        }

        /// <summary>
        /// Runs for each update from the drawing window. Every status item in every group gets the
        /// field that matches its ItemType, and undefined or unknown types keep their old value.
        /// Nothing happens before a parser exists.
        /// </summary>
        private void OnUpdateStreamInformation(ImageStreamInformation information)
        {
            if (_viewerParser != null)
            {
                foreach (ViewerParser.StatusbarHierarchicalModel item in _viewerParser.Models)
                {
                    foreach (DynamicStatusBarViewModel child in item.Children)
                    {
                        switch (child.ItemType)
                        {
                        case DynamicStatusBarItemTypes.bpp:
                            child.Value = information.BPP;
                            break;
                        case DynamicStatusBarItemTypes.cursorposition:
                            child.Value = information.CursorPosition;
                            break;
                        case DynamicStatusBarItemTypes.displayfps:
                            child.Value = information.DisplayedFPS;
                            break;
                        case DynamicStatusBarItemTypes.displaysize:
                            child.Value = information.DisplaySize;
                            break;
                        case DynamicStatusBarItemTypes.height:
                            child.Value = information.Height;
                            break;
                        case DynamicStatusBarItemTypes.millisecond:
                            child.Value = information.Milliseconds;
                            break;
                        case DynamicStatusBarItemTypes.pixelformat:
                            child.Value = information.PixelFormat;
                            break;
                        case DynamicStatusBarItemTypes.pixelvalue:
                            child.Value = information.PixelValue;
                            break;
                        case DynamicStatusBarItemTypes.processedfps:
                            child.Value = information.ProcessedFPS;
                            break;
                        case DynamicStatusBarItemTypes.receivedfps:
                            child.Value = information.ReceivedFPS;
                            break;
                        case DynamicStatusBarItemTypes.seconds:
                            child.Value = information.Seconds;
                            break;
                        case DynamicStatusBarItemTypes.width:
                            child.Value = information.Width;
                            break;
                        case DynamicStatusBarItemTypes.zoomlevel:
                            child.Value = information.ZoomLevel;
                            break;
                        case DynamicStatusBarItemTypes.frameid:
                            child.Value = information.FrameID;
                            break;
                        case DynamicStatusBarItemTypes.timestamp:
                            child.Value = information.Timestamp;
                            break;
                        case DynamicStatusBarItemTypes.undefined:
                            break;
                        default:
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the lock taken in btn_Snap_Click. It re-attaches the Checked handler, restores
        /// hit testing and unchecks the toggle, then returns the buttons to the stopped layout with
        /// Save enabled.
        /// </summary>
        private void OnSnapOperationFinished()
        {
            btn_Snap.Checked += btn_Snap_Click;
            btn_Snap.IsEnabled = true;
            btn_Snap.IsHitTestVisible = true;
            btn_Snap.IsChecked = false;
            btn_Start.IsEnabled = true;
            btn_Stop.IsEnabled = false;
            btn_Save.IsEnabled = true;
        }

        /// <summary>
        /// Called at construction and on Disconnect, so no acquisition button works without a
        /// connected camera.
        /// </summary>
        private void DisableControls()
        {
            btn_Start.IsEnabled = false;
            btn_Snap.IsEnabled = false;
            btn_Stop.IsEnabled = false;
            btn_zoomin.IsEnabled = false;
            btn_zoomout.IsEnabled = false;
            btn_loupe_tool.IsEnabled = false;
            btn_Save.IsEnabled = false;
        }

        /// <summary>
        /// The unregister mirrors Connect, which registers OnRawImageGrabbed only when a callback
        /// was supplied. CleanUp then runs on the drawing control either way.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (_drawingControl != null)
            {
                if (OnImageGrabbed != null)
                {
                    _DXDrawingWindow.UnRegisterImageGrabbedEvent(OnRawImageGrabbed);
                }
                _drawingControl.CleanUp();
            }
        }

        /// <summary>
        /// Connects acqusition camera control image drawing control
        /// </summary>
        /// <param name="camera">The device/acquision manager being controled</param>
        /// <returns>True If the operation was successful</returns>
        public bool Connect(IManagedCamera camera, INodeMap map = null, ImageGrabbedEvent OnImageGrabbedEventCallback = null, bool BeginAcquisition = true)
        {
            // Each control serves one camera at a time. Disconnect must run before connecting
            // again.
            if (_isConnected)
            {
                throw new InvalidOperationException("Already connected.");
            }

            if (_drawingControl != null)
            {
                _camera = camera;
                // An existing _nodeMap is kept, and the map argument is ignored in that case.
                // Otherwise the given map is used, falling back to the camera's own node map.
                if (_nodeMap == null)
                {
                    if (map != null)
                    {
                        _nodeMap = map;
                    }
                    else
                    {
                        _nodeMap = camera.GetNodeMap();
                    }
                }

                // If the AcquisitionMode node cannot be bound, the combo box and its separator are
                // hidden rather than failing the connect.
                try
                {
                    cboAcqModeSelector.Connect(_nodeMap, "AcquisitionMode", "");
                    cboAcqModeSelector.lockIcon.Visibility = Visibility.Collapsed;
                    cboAcqModeSelector.VerticalAlignment = VerticalAlignment.Center;
                    cboAcqModeSelector.label.HorizontalAlignment = HorizontalAlignment.Center;
                }
                catch (Exception ex)
                {
                    log.Debug("Problem connecting Combobox control.", ex);
                    cboAcqModeSelector.Visibility = Visibility.Collapsed;
                    cboSeparator.Visibility = Visibility.Collapsed;
                }

                // The device ID is read from the node map only when no serial number is stored.
                // OnDeviceRemoval later compares against this value.
                if (String.IsNullOrWhiteSpace(_serialNumber))
                {
                    _serialNumber = RetrieveDeviceID(_nodeMap);
                }

                // When the drawing control rejects the camera, the user sees a message box, the
                // whole control is disabled and Connect returns false.
                if (!_drawingControl.SetCamera(_camera, BeginAcquisition))
                {
                    System.Windows.Forms.MessageBox.Show("Error setting new camera object!", "ImageDrawingControl Error");
                    IsEnabled = false;
                    return false;
                }

                if (OnImageGrabbedEventCallback != null)
                {
                    OnImageGrabbed = OnImageGrabbedEventCallback;
                    _DXDrawingWindow.RegisterImageGrabbedEvent(OnRawImageGrabbed);
                }

                // Parses XML File
                try
                {
                    // A null camera ends the connect here with false, after SetCamera has already
                    // been called with it.
                    if (camera == null)
                    {
                        return false;
                    }

                    bool CustomXML = false;
                    XElement InputXml = null;

                    string guiXml = _camera.GetGuiXml();

                    // A null or empty GUI XML from the camera means no custom layout, so the code
                    // falls back to Input.xml.
                    if (guiXml != null && guiXml.Length > 0)
                    {
                        InputXml = XElement.Parse(guiXml);
                        CustomXML = true;
                    }

                    if (!CustomXML)
                    {
                        try
                        {
                            if (!File.Exists("Input.xml"))
                            {
                                throw new FileNotFoundException(String.Format("XML file {0} can not be found. Current Working Directiory is: {1}", "Input.xml", Directory.GetCurrentDirectory()));
                            }
                            InputXml = XElement.Load("Input.xml");
                        }
                        catch (Exception exception)
                        {
                            // Both a missing file and a parse error reach the caller as
                            // InvalidOperationException carrying the inner message.
                            throw new InvalidOperationException(String.Format("Error Parsing XML! {0}Details: {1}", Environment.NewLine, exception.Message));
                        }
                    }

                    log.Debug(String.Format("{0}Viewer Parser Starting", FormatedSerialNumber));
                    _useDefaultStatusBar = false;
                    _viewerParser = new ViewerParser(camera, _nodeMap, null, null, InputXml);
                    // The handler is attached before ParserUI is called, so the completion
                    // callback cannot fire before anyone is listening.
                    _viewerParser.UICreationCompletedEventCallback += parser_UICreationCompletedEventCallback;
                    _viewerParser.ParserUI();
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("{0}ImageDrawingControl ViewerParser Exception.", FormatedSerialNumber), ex);
                    _useDefaultStatusBar = true;
                    throw;
                }
                
                // Button state and _isGrabbingImages follow BeginAcquisition, so acquisition
                // started by Connect shows as streaming.
                InitializeControls(BeginAcquisition);
                _isGrabbingImages = BeginAcquisition;
                _isConnected = true;
                RegisterInterfaceEvents();
            }
            else
            {
                _isConnected = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs when the parser has built its UI. Deferred settings are applied before the panel is
        /// shown. The status bar's contents are replaced by the parser's panel and context menu,
        /// and closing that menu saves the chosen items.
        /// </summary>
        private void parser_UICreationCompletedEventCallback(WrapPanel panel)
        {
            if (!_useDefaultStatusBar)
            {
                if (_delayApplyingSettings && _settings != null)
                {
                    ApplySettings(_settings);
                    _delayApplyingSettings = false;
                }
                m_statusbar.Items.Clear();
                m_statusbar.ContextMenu = _viewerParser.Menu;
                m_statusbar.Items.Add(_viewerParser.Panel);
                m_statusbar.ContextMenuClosing += ContextMenu_ContextMenuClosing;
            }
            log.Debug(String.Format("{0}Viewer Parser Finished!", FormatedSerialNumber));
        }

        private void ContextMenu_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// The removal notice carries the serial as a number. It is converted to its decimal string
        /// to compare with _serialNumber. Only the connected device triggers a disconnect, which is
        /// queued with BeginInvoke so the notifying thread does not wait for it.
        /// </summary>
        protected override void OnDeviceRemoval(ulong serialNumber)
        {
            if (_nodeMap == null)
            {
                return;
            }
            string currentSerialNumber = serialNumber.ToString();
            try
            {
                if (currentSerialNumber == _serialNumber)
                {
                    // Disconnect from Video Control must occur on GUI thread
                    Dispatcher.BeginInvoke(new ThreadStart(() => { this.Disconnect(); }));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Start Streaming Image(s) from camera buffer to the Bitmap image control
        /// </summary>
        public void Start()
        {
            if (_isConnected)
            {
                btn_Start_Click(this, null);
                _isGrabbingImages = true;
            }
        }

        /// <summary>
        /// Snap a single image from camera buffer to the Bitmap image control
        /// </summary>
        public void Snap()
        {
            if (_isConnected && btn_Snap.IsEnabled)
            {
                btn_Snap_Click(this, null);
            }
        }

        /// <summary>
        /// Stop Streaming Image(s) from camera buffer to the Bitmap image control
        /// </summary>
        public void Stop()
        {
            if (_isConnected)
            {
                btn_Stop_Click(this, null);
                _isGrabbingImages = false;
            }
        }

        /// <summary>
        /// Determines if the camera is connected to a physical camera
        /// </summary>
        /// <returns>True is the control is using a physical camera</returns>
        public bool IsConnected()
        {
            return _isConnected;
        }

        /// <summary>
        /// Determines if the camera is connected to a physical camera and currently acquiring images
        /// </summary>
        /// <returns>True if the object is connected and acquiring images</returns>
        public bool IsStreaming()
        {
            return _isGrabbingImages && !_isPaused;
        }

        /// <summary>
        /// Releases the camera interface and releases control resources
        /// </summary>
        public override void Disconnect()
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate
            {
                _drawingControl.Disconnect();
                try
                {
                    cboAcqModeSelector.Disconnect();
                }
                catch(Exception exception)
                {
                    log.Debug(exception);
                }

                if (_viewerParser != null)
                {
                    _viewerParser.Cleanup();
                }
                DisableControls();

                _isConnected = false;
                _isGrabbingImages = false;
                _camera = null;

                base.Disconnect();
            });
        }

        /// <summary>
        /// Passes the GPU rendering choice to the drawing control. It is a no-op without one.
        /// </summary>
        public void SetRenderingMethod(bool GPURenderingEnabled)
        {
            if (_drawingControl != null)
            {
                _drawingControl.SetRenderingMethod(GPURenderingEnabled);
            }
        }

        /// <summary>
        /// Sets the buttons for the state Connect leaves behind. With BeginAcquisition false, Start
        /// and Snap are on and everything else is off. With it true, Stop, zoom and loupe are on,
        /// and Save is on only if the drawing control also reports image holding.
        /// </summary>
        private void InitializeControls(bool BeginAcquitision)
        {
            btn_Start.IsEnabled = !BeginAcquitision;
            btn_Snap.IsEnabled = !BeginAcquitision;
            btn_Stop.IsEnabled = BeginAcquitision;
            btn_zoomin.IsEnabled = BeginAcquitision;
            btn_zoomout.IsEnabled = BeginAcquitision;
            btn_loupe_tool.IsEnabled = BeginAcquitision;
            btn_Save.IsEnabled =  (BeginAcquitision) && (_drawingControl.GetImageHoldingStatus());
        }

        /// <summary>
        /// Ignored while initializing. If the drawing control's Start throws, the buttons are put
        /// back into the stopped layout before the exception is rethrown.
        /// </summary>
        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            if (!_initializing)
            {
                try
                {
                    _drawingControl.Start();
                    _isGrabbingImages = true;
                    btn_Snap.IsEnabled = false;
                    btn_Start.IsEnabled = false;
                    btn_Stop.IsEnabled = true;
                    btn_Save.IsEnabled = true;
                    btn_zoomin.IsEnabled = true;
                    btn_zoomout.IsEnabled = true;
                    btn_loupe_tool.IsEnabled = true;
                }
                catch (Exception)
                {
                    btn_Snap.IsEnabled = true;
                    btn_Start.IsEnabled = true;
                    btn_Stop.IsEnabled = false;
                    btn_zoomin.IsEnabled = false;
                    btn_zoomout.IsEnabled = false;
                    btn_loupe_tool.IsEnabled = false;
                    btn_Save.IsEnabled = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// Also called by the public Snap method. Detaching Checked and disabling hit testing
        /// blocks repeated snaps, and OnSnapOperationFinished reverses both, so these two must stay
        /// paired.
        /// </summary>
        private void btn_Snap_Click(object sender, RoutedEventArgs e)
        {
            if (btn_Snap.IsEnabled)
            {
                // prevent snap button clicking multiple times while snapping
                btn_Snap.Checked -= btn_Snap_Click;
                btn_Snap.IsHitTestVisible = false;
                btn_Snap.IsEnabled = false;
                btn_Start.IsEnabled = false;
                btn_Stop.IsEnabled = true;
                btn_zoomin.IsEnabled = true;
                btn_zoomout.IsEnabled = true;
                btn_loupe_tool.IsEnabled = true;
                btn_Save.IsEnabled = false;
                _drawingControl.Snap();
            }
        }

        /// <summary>
        /// An active loupe is toggled off before acquisition stops. The button updates go through
        /// Dispatcher.Invoke, so a call from a non-UI thread still touches the controls on the GUI
        /// thread.
        /// </summary>
        private void btn_Stop_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null && !_initializing)
            {
                if (btn_loupe_tool.IsChecked.Equals(true))
                {
                    _drawingControl.ToggleLoupeTool();
                }
                _isGrabbingImages = false;
                _drawingControl.Stop();
                Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate
                {
                    btn_Snap.IsEnabled = true;
                    btn_Start.IsEnabled = true;
                    btn_Stop.IsEnabled = false;
                    btn_zoomin.IsEnabled = false;
                    btn_zoomout.IsEnabled = false;
                    btn_loupe_tool.IsEnabled = false;
                    btn_loupe_tool.IsChecked = false;

                    // Save stays available after stopping only when the drawing control is holding
                    // the last image.
                    if (_drawingControl.GetImageHoldingStatus())
                    {
                        btn_Save.IsEnabled = true;
                    }
                    else
                    {
                        btn_Save.IsEnabled = false;
                    }
                });
            }
        }

        /// <summary>
        /// This and the following tool handlers do nothing until a camera is set and initialization
        /// has finished.
        /// </summary>
        private void btn_Histogram_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null && !_initializing)
            {
                _drawingControl.ToggleHistogramWindow();
            }
        }

        private void btn_Recorder_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null && !_initializing)
            {
                _drawingControl.ToggleRecordingWindow();
            }
        }


        private void btn_zoomin_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null && !_initializing)
            {
                _drawingControl.ZoomIn();
            }
        }

        private void btn_zoomout_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null && !_initializing)
            {
                _drawingControl.ZoomOut();
            }
        }

        private void btn_loupe_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null && !_initializing)
            {
                _drawingControl.ToggleLoupeTool();
            }
        }

        /// <summary>
        /// Hides the standard WPF ToolBar template's overflow grid and zeroes its main border
        /// margin. The null checks let a template that lacks these named parts pass unchanged.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness();
            }
        }

        #region Mapper Methods

        /// <summary>
        /// Mapper overrides. This control is not bound to a single node, so it reports no node
        /// name, and the setters below are deliberately empty.
        /// </summary>
        public override string GetNodeToControl()
        {
            return string.Empty;
        }

        /// <summary>
        /// The node-map overload cannot connect this control. Only the camera overload of Connect
        /// sets it up.
        /// </summary>
        public override void Connect(INodeMap nodemap, string nodename = "", string namelabel = "")
        {
            throw new NotImplementedException("See \"public bool Connect(ManagedCamera camera, NodeMap map = null, ImageGrabbedEvent OnImageGrabbedEventCallback = null)\"");
        }

        public override void SetNameLabelBoldness(bool status) { }

        public override void SetToolTip(string tooltip) { }

        public override void SetControlNameLabel(string nameLabel) { }

        public override void SetNameLabelVisibility(Visibility visibility) { }

        public override void SetRefreshTime(int seconds) { }

        #endregion

        #region GetandSet Methods

        public override void Refresh() { }

        public override string GetControlNameLabel() { return String.Empty; }

        /// <summary>
        /// Returns the control's own Visibility, since it has no separate name label.
        /// </summary>
        public override Visibility GetNameLabelVisibility() { return (this.Visibility); }

        /// <summary>
        /// Returns null before Connect and after Disconnect.
        /// </summary>
        public IManagedCamera GetConnectedDevice() { return _camera; }


        /// <summary>
        /// Saving is passed to the drawing control, but only when a camera is set and
        /// initialization has finished.
        /// </summary>
        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null && !_initializing)
            {
                _drawingControl.SaveImage();
            }
        }

        #endregion
    }
}
