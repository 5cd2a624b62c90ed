using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using SpinnakerNET.GUI.WinFormControls;
using SpinnakerNET.GenApi;
using Brushes = System.Windows.Media.Brushes;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using PixelFormat = System.Windows.Media.PixelFormat;
using SpinnakerNET;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Linq;
using SpinnakerNET.GUI.Properties;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Windows.Forms.Integration;
using Label = System.Windows.Controls.Label;
using Window = System.Windows.Window;
using log4net.Core;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    internal partial class DXImageDrawingWindow : System.Windows.Controls.UserControl, IDrawingControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Direct memory copy imported from RtlMoveMemory, with no bounds checking, so the caller
        /// must make sure Destination has at least Length bytes. DrawingWorkerDoWork uses it to
        /// move Stride*Height bytes of the converted frame into the locked WriteableBitmap back
        /// buffer.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr Destination, IntPtr Source, [MarshalAs(UnmanagedType.U4)] int Length);

        /// <summary>
        /// Logger
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ImageDrawingControl));

        /// <summary>
        /// For monitoring image drawing FPS
        /// </summary>
        private readonly FrameRateCalculator _displayedFrameRate = new FrameRateCalculator(20);

        /// <summary>
        /// Camera that is connected to the control
        /// </summary>
        private IManagedCamera _camera = null;

        /// <summary>
        /// Node map
        /// </summary>
        private INodeMap _nodeMap = null;

        /// <summary>
        /// Track pixel information at cursor position
        /// </summary>
        private bool _trackPixel = true;

        /// <summary>
        /// Zoom level
        /// </summary>
        private double _zoomlevel = 1.0f;

        /// <summary>
        /// What is the serial number of this camera?
        /// </summary>
        private string _serialNumber = "";

        /// <summary>
        /// Is the camera currently capturing images?
        /// </summary>
        private bool _isCameraCapturing = false;

        /// <summary>
        /// Is the camera currently streaming?
        /// </summary>
        private bool _isStarted = false;

        /// <summary>
        /// Should the image fit window?
        /// </summary>
        private bool _stretchtoFitEnabled = false;

        /// <summary>
        /// Is the camera currently capturing an image?
        /// </summary>
        private bool _capturingImage = false;

        /// <summary>
        /// Indicating whether or not the crosshair is to be drawn
        /// </summary>
        private bool _drawCrosshair = false;

        /// <summary>
        /// True is the the background worker is still drawing the image.
        /// </summary>
        private bool _drawingImage = false;

        /// <summary>
        /// Should the WPF drawing control paint the image or leave the WPF drawing control blank
        /// </summary>
        private bool _enableDrawingImage = true;

        /// <summary>
        /// Should the Loupe tool currently be active
        /// </summary>
        private bool _enableLoupeTool = false;

        private bool _enablePolarization = true;

        /// <summary>
        /// This control should only display completed image only. If the image is incompleted the last completed image is drawn
        /// </summary>
        private bool _displayIncomplete = false;

        /// <summary>
        /// Whether or not the cursor is in the viewbox
        /// Used by Loupe tool to determine if it should be visible
        /// </summary>
        private bool _inViewbox = false;

        /// <summary>
        /// Contains UI updated by main thread
        /// </summary>
        Line _horizontal = new Line();

        /// <summary>
        /// Contains UI updated by main thread
        /// </summary>
        Line _vertical = new Line();

        /// <summary>
        /// True is the the drawing thread is running.
        /// </summary>
        private bool _keepAlive = false;

        /// <summary>
        /// For tracking the number of images processed
        /// </summary>
        private int _imageCounter = 0;

        /// <summary>
        /// Rotation in degrees that is reapplied to rotateTransform when streaming starts, a snap
        /// is drawn or Hold keeps an image. The RotationAngle overload of SetRotationAngle stores
        /// 0, 90, 180 or 270 here even while the logo is shown, and the transform catches up later.
        /// </summary>
        private uint _rotationAngle = 0;

        /// <summary>
        /// Raised after the display settings change (drawing, stretch, incomplete frames,
        /// polarization, crosshair, loupe, rotation, colour processing, hold) so subscribers can
        /// react. Crosshair and loupe geometry is saved separately through SaveSettings.
        /// </summary>
        public event System.Action OnSettingsChanged;

        /// <summary>
        /// Set by the drawing loop or the snap worker when a frame's size differs from
        /// _lastImageSize. The next UI-thread update re-runs StretchToFit if stretching is on and
        /// then clears the flag.
        /// </summary>
        private bool _imageSizeChanged = false;

        /// <summary>
        /// Makes scrollviewer_Loaded fit the logo only once, together with the handler
        /// unsubscribing itself.
        /// </summary>
        bool _scrolviewerResizeHandled = false;

        /// <summary>
        /// Original acquistion mode value befpre
        /// snapping operation.
        /// </summary>
        private EnumValue _curentAcquisitionNodeValue = null;

        /// <summary>
        /// Keeps track of whether or not the last image was snapped.
        /// </summary>
        private bool _snappedLastImage = false;

        /// <summary>
        /// Mirrors the ticked colour-processing menu item. Each click handler also pushes it to
        /// ManagedImage.SetDefaultColorProcessing, and the drawing loop and UpdateBasicInfo read
        /// that default back.
        /// </summary>
        private ColorProcessingAlgorithm _currentColorProcessingMethod = ColorProcessingAlgorithm.NEAREST_NEIGHBOR;

        /// <summary>
        /// Enum form of the rotation, returned by CurrentRotationAngle. The degree value actually
        /// applied is _rotationAngle.
        /// </summary>
        private RotationAngle _angle = RotationAngle._0;

        /// <summary>
        /// The polarization algorithm last chosen from the menu. Each polarization click handler
        /// forwards it to the capture thread object.
        /// </summary>
        private PolarizationMethod _polarizationMethod = PolarizationMethod.POLAR_OFF;

        /// <summary>
        /// Backing fields for the bound error text. Setting them through their properties raises
        /// PropertyChanged so the XAML bound to m_errorText updates.
        /// </summary>
        private Visibility _errorTextVisibility = Visibility.Collapsed;

        private string _errorTextMessage = string.Empty;

        /// <summary>
        /// Thread for image drawing
        /// </summary>
        private BackgroundWorker _drawingWorker = new BackgroundWorker();

        /// <summary>
        /// Determines whether the AcquisitionMode is changed/set to SingleFrame mode
        /// when snapping current buffer.
        /// </summary>
        private bool _acquisitionModeChanged = false;

        /// <summary>
        /// Color of the crosshair
        /// </summary>
        private System.Windows.Media.SolidColorBrush _crosshairColor = Brushes.Red;

        /// <summary>
        /// Offset of the crosshair's X/Y
        /// </summary>
        private int _crosshairOffsetX = 0;
        private int _crosshairOffsetY = 0;

        /// <summary>
        /// Length each line of the crosshair
        /// </summary>
        private uint _crosshairLineLength = 100;

        /// <summary>
        /// Stroke size of the crosshair line
        /// </summary>
        private uint _crosshairStrokeThickness = 4;

        /// <summary>
        /// Resolution to zoom by
        /// </summary>
        private double _loupeAspectRatio = 0.3;

        /// <summary>
        /// Size in pixels of the loupe rectangle
        /// </summary>
        private double _loupeWindowWidth = 400;
        private double _loupeWindowHeight = 400;

        /// <summary>
        /// Clamps a numeric type between a minimum and maximum value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private static T Clamp<T>(T value, T min, T max) where T : System.IComparable<T>
        {
            // Checks max first and min second, so if min exceeds max the min bound wins. For
            // example, Clamp(550, 0, 399) gives 399 and Clamp(-5, 0, 399) gives 0. With
            // MoveCrossHair's bounds of 0 and -1 (zero-sized viewbox), a positive value gives -1
            // and a negative one gives 0.
            T result = value;
            if (value.CompareTo(max) > 0)
                result = max;
            if (value.CompareTo(min) < 0)
                result = min;
            return result;
        }

        /// <summary>
        /// Property changed event
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            // The null check skips raising when nothing is subscribed. The constructor sets
            // DataContext to this control, so XAML bindings to these property names refresh on
            // each call.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal delegate void UpdateStreamInformationEvent(ImageStreamInformation information);

        /// <summary>
        /// Receives the tracker's StreamInfo after each UpdateStreamInformation pass.
        /// OnUpdateImageInformation raises it only while a capture thread object exists.
        /// </summary>
        internal event UpdateStreamInformationEvent OnUpdateStreamInformation;

        internal delegate void SnapOperationFinishedEvent();

        /// <summary>
        /// Raised from the snap completion handler's finally block, whether the snap succeeded or
        /// failed. StopCapture also raises it when it cancels a snap that is still running.
        /// </summary>
        internal event SnapOperationFinishedEvent OnSnapOperationFinished;

        /// <summary>
        /// Cursor Position
        /// </summary>
        private Point _cursorPosition = new Point();
        /// <summary>
        /// Image-space cursor position written by UpdateBasicInfo. The drawing loop samples the
        /// converted frame at this point for the live RGB readout.
        /// </summary>
        internal Point CursorPosition
        {
            get { return _cursorPosition; }
            set { _cursorPosition = value; }
        }

        internal WriteableBitmap RenderedBitmap
        {
            get { return _renderedBitmap; }
        }

        internal bool RecordingInProgress
        {
            // True only once the recorder window has been created and its control reports an
            // active recording. The snap progress handler uses it to append snapped frames.
            get { return _recordingWindow != null && _recorderControl != null && _recorderControl.RecordingInProgress; }
        }

        internal bool HistogramInSession
        {
            // Reports whether the histogram window exists and is currently shown. Closing that
            // window only hides it, so the window instance is kept.
            get { return _histogramWindow != null && _histogramWindow.IsVisible; }
        }

        internal RecorderControl RecorderControl
        {
            get
            {
                return _recorderControl;
            }
        }

        internal HistogramControlInternal HistogramControl
        {
            get
            {
                return _histogramControl;
            }
        }

        public Visibility ErrorTextVisibility
        {
            get { return _errorTextVisibility; }
            set
            {
                _errorTextVisibility = value;
                NotifyPropertyChanged("ErrorTextVisibility");
            }
        }

        public string ErrorTextMessage
        {
            get { return _errorTextMessage; }
            set
            {
                _errorTextMessage = value;
                NotifyPropertyChanged("ErrorTextMessage");
            }
        }

        /// <summary>
        /// Read by the drawing loop on every frame. When false, the loop skips copying frames and
        /// switches the display to the fitted logo.
        /// </summary>
        public bool DrawImageEnable
        {
            get { return _enableDrawingImage; }
            set
            {
                _enableDrawingImage = value;
                NotifyPropertyChanged("DrawImageEnable");
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Stores the flag and notifies. SetStretchToFit is what saves or restores the zoom and
        /// fits the image. The drawing loop, snap handlers and size-change handler read this flag
        /// to decide whether to refit.
        /// </summary>
        public bool StretchToFitEnable
        {
            get { return _stretchtoFitEnabled; }
            set
            {
                _stretchtoFitEnabled = value;
                NotifyPropertyChanged("StretchToFitEnable");
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Hold state lives only in the menu item's IsChecked. StopCapture reads it to decide
        /// whether to keep showing the last frame or to return to the logo, and Stop reads it to
        /// decide whether Save stays enabled.
        /// </summary>
        public bool HoldImageEnable
        {
            get { return m_dp_contextmenu_hold.IsChecked; }
            set { m_dp_contextmenu_hold.IsChecked = value; }
        }

        public bool DisplayIncomplete
        {
            get { return _displayIncomplete; }
            set
            {
                _displayIncomplete = value;
                NotifyPropertyChanged("DisplayIncomplete");
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool PolarizationEnable
        {
            get { return _enablePolarization; }
            set
            {
                _enablePolarization = value;
                NotifyPropertyChanged("PolarizationEnable");
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Repaints right away only when a camera is attached and a frame (not the logo) is on
        /// screen. Otherwise the flag is only stored, and StartCapture or a snap applies it through
        /// SetDrawCrosshair.
        /// </summary>
        public bool CrosshairDraw
        {
            get { return _drawCrosshair; }
            set
            {
                _drawCrosshair = value;
                if (_camera != null && NotShowingLogo())
                {
                    SetDrawCrosshair(value);
                }
                NotifyPropertyChanged("CrosshairDraw");
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Stores the flag only. The loupe becomes visible at the next viewbox_MouseEnter, and it
        /// follows the cursor in viewbox_MouseMove while the flag is set.
        /// </summary>
        public bool LoupeToolEnable
        {
            get { return _enableLoupeTool; }
            set
            {
                _enableLoupeTool = value;
                NotifyPropertyChanged("LoupeToolEnable");
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Routes through the matching menu click handler, so the check marks, _angle and the
        /// transform stay in step. Values outside the four cases change nothing.
        /// </summary>
        public RotationAngle CurrentRotationAngle
        {
            get { return _angle; }
            set
            {
                switch (value)
                {
                    case RotationAngle._0:
                        m_dp_contextmenu_0_Click(this, null);
                        break;
                    case RotationAngle._90:
                        m_dp_contextmenu_90_Click(this, null);
                        break;
                    case RotationAngle._180:
                        m_dp_contextmenu_180_Click(this, null);
                        break;
                    case RotationAngle._270:
                        m_dp_contextmenu_270_Click(this, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Routes through the matching menu click handler, so the check mark and the library
        /// default colour processing change together. Any unlisted value falls back to nearest
        /// neighbor.
        /// </summary>
        public ColorProcessingAlgorithm CurrentColorProcessingMethod
        {
            get { return _currentColorProcessingMethod; }
            set
            {
                switch (value)
                {
                    case ColorProcessingAlgorithm.DIRECTIONAL_FILTER:
                        m_dp_contextmenu_Directional_Click(this, null);
                        break;
                    case ColorProcessingAlgorithm.WEIGHTED_DIRECTIONAL_FILTER:
                        m_dp_contextmenu_WeightedDirectional_Click(this, null);
                        break;
                    case ColorProcessingAlgorithm.EDGE_SENSING:
                        m_dp_contextmenu_edgesensing_Click(this, null);
                        break;
                    case ColorProcessingAlgorithm.HQ_LINEAR:
                        m_dp_contextmenu_HQLinear_Click(this, null);
                        break;
                    case ColorProcessingAlgorithm.IPP:
                        m_dp_contextmenu_IPP_Click(this, null);
                        break;
                    case ColorProcessingAlgorithm.NEAREST_NEIGHBOR:
                        m_dp_contextmenu_nearfast_Click(this, null);
                        break;
                    case ColorProcessingAlgorithm.NONE:
                        m_dp_contextmenu_None_Click(this, null);
                        break;
                    case ColorProcessingAlgorithm.RIGOROUS:
                        m_dp_contextmenu_Rigorous_Click(this, null);
                        break;
                    default:
                        m_dp_contextmenu_nearfast_Click(this, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Auto-reset event: each Set releases one WaitOne in the drawing loop, and several Sets
        /// before the loop waits collapse into one drawn frame. StartCapture replaces it, and
        /// StopCapture sets it so a blocked loop can see _keepAlive is false and exit.
        /// </summary>
        private AutoResetEvent _imageReadyEvent;
        /// <summary>
        /// Recreated alongside _imageReadyEvent in StartCapture and signalled together with it by
        /// StopCapture.
        /// </summary>
        private AutoResetEvent _copyImageEndEvent;
        /// <summary>
        /// Camera-less placeholder image. Other code compares the display source to it by
        /// reference, as in NotShowingLogo, to tell the logo apart from camera frames.
        /// </summary>
        private BitmapSource _logo;
        /// <summary>
        /// Collects cursor, zoom, frame-rate and image details; its StreamInfo is what
        /// OnUpdateStreamInformation hands out. It is created by InitializeUI after SetCamera.
        /// </summary>
        private StreamInformationTracker _informationtracker;
        /// <summary>
        /// Capture thread object that supplies ConvertedImage, its mutex, RawImageInfo, FPS figures
        /// and copies of the raw image. It can be created by StartCapture, a snap or
        /// RegisterImageGrabbedEvent, and is disposed and cleared by StopCapture.
        /// </summary>
        private WPFCameraCaptureThread _cameraThread;

        /// <summary>
        /// Created once, so the chosen folder and FilterIndex carry over between saves.
        /// </summary>
        private readonly System.Windows.Forms.SaveFileDialog _saveImageDialog;

        /// <summary>
        /// For holding the image prior to be saved to a file.
        /// Once the image is copied to the Drawing backgroundwork the original source is 
        /// disposed and hence, is not used to create a Bitmap. The _convertedImage instead is created by
        /// the drawing backgroundworker thread and the image data is just copied to the Write enabled bitmap.
        /// </summary>
        private IManagedImage _convertedImage;

        /// <summary>
        /// Transport-layer device details. They supply the serial-number prefix for log messages
        /// and the titles of the recorder and histogram windows.
        /// </summary>
        private DeviceInformation _devInfo;

        /// <summary>
        /// Size of the frame last taken for display, written by the drawing loop or a snap. It is
        /// used for the dirty rectangle, the WritePixels rectangle and clamping the cursor readout.
        /// </summary>
        private uint _imageWidth;
        private uint _imageHeight;

        /// <summary>
        /// Zoom saved when stretch-to-fit is turned on, and restored when it is turned off.
        /// </summary>
        private double _oldzoomlevel;

        /// <summary>
        /// Image-grid point under the viewport centre, recorded after each zoom.
        /// OnScrollViewerScrollChanged uses it to keep that point centred once the extent changes.
        /// </summary>
        private Point? _lastCenterPositionOnTarget;
        /// <summary>
        /// Image-grid point under the mouse at a wheel zoom. It takes precedence over the centre
        /// point and is cleared after one use.
        /// </summary>
        private Point? _lastMousePositionOnTarget;
        /// <summary>
        /// Scroll-viewer position of the last drag step. It is non-null only between a left press
        /// inside the viewport and the release, and OnMouseMove pans only while it has a value.
        /// </summary>
        private Point? _lastDragPoint;
        /// <summary>
        /// WPF pixel format for the render bitmap. The drawing loop always sets Bgr32, and the snap
        /// worker maps it from the converted format.
        /// </summary>
        private PixelFormat _pixelFormatToUse;

        private readonly List<float> _zoomLevels;
        private int _zoomLevelIndex;

        /// <summary>
        /// True while the camera's PixelFormat node reads Polarized8. It is set at registration and
        /// on every node update.
        /// </summary>
        private bool _isPolar = false;

        #region Snap Operation Declarations

        /// <summary>
        /// Created on the first Snap and reused afterwards. It supports cancellation, which
        /// StopCapture requests.
        /// </summary>
        private BackgroundWorker _snapOperationWorker = null;

        #endregion

        #region FPS INPUT

        /// <summary>
        /// Displayed-FPS limit, set from the FPS dialog. _desiredFPSInterval is the minimum number
        /// of milliseconds between drawn frames.
        /// </summary>
        private bool _limitDisplayedFPS = false;
        private float _desiredDisplayedFPS = 0;
        private float _desiredFPSInterval = 0;
        private DisplayedFPSControl _fpsControl;

        #endregion

        #region Histogram

        private CrosshairControl _crosshairControl;

        /// <summary>
        /// Histogram window
        /// </summary>
        private Window _histogramWindow;

        /// <summary>
        /// Histogram control object
        /// </summary>
        private SpinnakerNET.GUI.WinFormControls.HistogramControlInternal _histogramControl;

        /// <summary>
        /// Recording Window Objects
        /// </summary>
        private Window _recordingWindow;
        private RecorderControl _recorderControl;
        #endregion

        /// <summary>
        /// Temporary Converted image for holding the converted image from the  snap operation.
        /// This temp converted image will replace the oriiginal _convertedImage once the
        /// snap operation is complete.
        /// </summary>
        private IManagedImage _tempConvetedImage;

        /// <summary>
        /// Temporary Raw image for holding the converted image from the  snap operation.
        /// This temp Raw image will replace the original _convertedImage once the
        /// snap operation is complete.
        /// </summary>
        private IManagedImage _tempRawImage;

        /// <summary>
        /// Write enabled bitmap for directly rendering native image data
        /// </summary>
        private WriteableBitmap _renderedBitmap;
        /// <summary>
        /// Back buffer address read on the UI thread while the bitmap is locked. The worker copies
        /// into it, and DrawingWorker_RunWorkerCompleted resets it to zero.
        /// </summary>
        private IntPtr pBackBuffer;

        /// <summary>
        /// Size of the image the render bitmap was last created for
        /// </summary>
        private Size _lastImageSize;

        #region Loupe Tool Objects

        LoupeControl _loupeControl;

        #endregion

        #region Settings

        /// <summary>
        /// Shared settings instance. It is loaded into the crosshair and loupe fields at
        /// construction and written back by SaveSettings.
        /// </summary>
        private readonly PersistentSettings _settings;

        #endregion

        public DXImageDrawingWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            _imageReadyEvent = new AutoResetEvent(false);
            _copyImageEndEvent = new AutoResetEvent(false);

            LoadLogo();

            // ApplySettings must run before PreCreateCrossHair, because the crosshair lines take
            // their stroke thickness from the values loaded here.
            if (_settings == null)
            {
                _settings = PersistentSettings.Instance;
                ApplySettings(_settings);
            }

            // Adds the two crosshair lines to imagegrid once, hidden. Later code only moves them
            // and changes their visibility.
            PreCreateCrossHair();

            // FilterIndex is 1-based in this order, and SaveImageFile switches on it. Reordering
            // the entries would change which format each index saves and which ones skip
            // conversion.
            _saveImageDialog = new System.Windows.Forms.SaveFileDialog
            {
                Filter = string.Format(
                    "{0}|*.bmp|{1}|*.ppm|{2}|*.pgm|{3}|*.jpg,*.jpeg|{4}|*.tiff|{5}|*.png|{6}|*.raw|{7}|*.*",
                    "Bitmap files (*.bmp)",
                    "Portable Pixelmap (*.ppm)",
                    "Portable Greymap (*.pgm)",
                    "JPEG files (*.jpg , *.jpeg)",
                    "Tagged Image File Format (*.tiff)",
                    "Portable Network Graphics (*.png)",
                    "Raw format (*.raw)",
                    "All files (*.*)")
            };

            // The logo is shown until a frame arrives; its reference identity marks the no-image
            // state everywhere else.
            m_displayArea.Source = _logo;
            m_errorText.DataContext = this;
            // Mouse and size handlers implement drag-panning, wheel zoom around the cursor and
            // refitting on resize. OnMouseLeftButtonUp is attached to both the preview and the
            // bubbling release; running it twice only resets the cursor and the drag point again.
            scrollviewer.ScrollChanged += OnScrollViewerScrollChanged;
            scrollviewer.MouseLeftButtonUp += OnMouseLeftButtonUp;
            scrollviewer.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
            scrollviewer.PreviewMouseWheel += OnPreviewMouseWheel;
            scrollviewer.SizeChanged += scrollviewer_SizeChanged;
            scrollviewer.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            scrollviewer.MouseMove += OnMouseMove;

            m_dp_contextmenu_save.IsEnabled = true;
            m_dp_contextmenu_crosshair.IsEnabled = true;
            m_dp_contextmenu_draw.IsEnabled = true;

            // The Checked handler is detached while the item is ticked, so this initial tick
            // doesn't call EnableDrawImage or raise OnSettingsChanged during construction.
            m_dp_contextmenu_draw.Checked -= m_dp_contextmenu_draw_Checked;
            m_dp_contextmenu_draw.IsChecked = true;
            m_dp_contextmenu_draw.Checked += m_dp_contextmenu_draw_Checked;


            m_dp_contextmenu_stretch.IsEnabled = true;
            m_dp_contextmenu_rotation.IsEnabled = true;

            viewbox.SizeChanged += viewbox_SizeChanged;
            viewbox.MouseMove += viewbox_MouseMove;
            viewbox.MouseEnter += viewbox_MouseEnter;
            viewbox.MouseLeave += viewbox_MouseLeave;

            LoupeRectangle.Visibility = Visibility.Hidden;

            rotateTransform.Angle = 0.0;
            // Nearest-neighbour scaling keeps each sensor pixel a sharp block when zoomed in, and
            // aliased edges stop WPF from blending at pixel boundaries.
            RenderOptions.SetBitmapScalingMode(m_displayArea, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetBitmapScalingMode(viewbox, BitmapScalingMode.LowQuality);
            RenderOptions.SetBitmapScalingMode(imagegrid, BitmapScalingMode.LowQuality);
            RenderOptions.SetEdgeMode(m_displayArea, EdgeMode.Aliased);
            RenderOptions.SetEdgeMode(viewbox, EdgeMode.Aliased);
            RenderOptions.SetEdgeMode(imagegrid, EdgeMode.Aliased);

            VisualBitmapScalingMode = BitmapScalingMode.LowQuality;
            // Save is turned off again after the bulk enable above; Start and Snap re-enable it
            // once there is something to save.
            m_dp_contextmenu_save.IsEnabled = false;

            _limitDisplayedFPS = false;
        }

        /// <summary>
        /// Creates the write enabled bitmap the image data is rendered into
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
        private void InitializeRenderBitmap(int width, int height, int stride, PixelFormat pixelformat)
        {
            // Runs on the UI thread, since it assigns m_displayArea.Source; the workers marshal
            // their calls through the Dispatcher. At 96 DPI, one image pixel is one
            // device-independent unit at 100% zoom. Recording _lastImageSize here is what the
            // workers compare against to detect size changes. On failure the old bitmap and size
            // are kept and the error is only logged.
            try
            {
                _renderedBitmap = new WriteableBitmap(width, height, 96, 96, pixelformat, null);
                m_displayArea.Source = _renderedBitmap;
                _lastImageSize = new Size(width, height);
                GC.Collect();
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}Problem initializing Render Bitmap.", _serialNumber), ex);
            }
        }

        /// <summary>
        /// Signal that the camera image is ready
        /// </summary>
        internal void SetImageReadyEvent()
        {
            // Wakes one WaitOne in the drawing loop. StopCapture calls it so a loop blocked on the
            // event can return and see that _keepAlive is false.
            _imageReadyEvent.Set();
        }

        internal void SetCopyImageEndEvent()
        {
            _copyImageEndEvent.Set();
        }

        private void DrawingWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        private void DrawingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs once the drawing loop has returned. It drops the stale back buffer address and
            // clears the busy flag so BusyPaintingLastImage reports idle.
            pBackBuffer = IntPtr.Zero;
            _drawingImage = false;
        }

        internal bool BusyPaintingLastImage()
        {
            // True from the moment the loop wakes for a frame until the UI thread finishes
            // unlocking it, or until the frame is skipped.
            return _drawingImage;
        }

        /// <summary>
        /// Paint the captured images to the window
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        unsafe private void DrawingWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker w = (BackgroundWorker)sender;

            bool copyImageData = true;

            // Reset on every run, so the first frame after each start gets ZoomTo100 or
            // StretchToFit.
            _imageCounter = 0;
            _snappedLastImage = false;
            // Discards a signal left over from before this run, so the first wait blocks until a
            // new frame is announced.
            _imageReadyEvent.Reset();

            var oldTime = _displayedFrameRate.GetElapsedTimeInMilliseconds();

            while (_keepAlive)
            {
                if (!_keepAlive) //App quitting
                {
                    return;
                }

                // With a limit, the loop goes round again without blocking until
                // _desiredFPSInterval has passed since the last drawn frame, and only then waits
                // for a frame. For example, a 10 FPS limit gives 100 ms, and signals arriving in
                // between collapse in the auto-reset event.
                if (_limitDisplayedFPS)
                {
                    //Control Displayed FPS
                    if ((_displayedFrameRate.GetElapsedTimeInMilliseconds() - oldTime) < _desiredFPSInterval)
                    {
                        continue;
                    }
                    _imageReadyEvent.WaitOne();
                    oldTime = _displayedFrameRate.GetElapsedTimeInMilliseconds();
                }
                else
                {
                    _imageReadyEvent.WaitOne();
                }

                // From here until the UI-thread update finishes or a frame is skipped,
                // BusyPaintingLastImage reports true.
                _drawingImage = true;

                if (_displayedFrameRate != null)
                {
                    _displayedFrameRate.UpdateFrameRate();
                }

                                 // When drawing is disabled, no pixels are copied; the else branch
                                 // only swaps in the logo and refreshes the stream info.
                                 if (_enableDrawingImage)
                {
                    if (!_keepAlive) //App quitting
                    {
                        return;
                    }

                    try
                    {
                        // The mutex is held from reading ConvertedImage until the CopyMemory call
                        // finishes. Every continue inside this try still goes through the finally
                        // block, so the mutex is released on each path.
                        _cameraThread.ConvertedImageMutex.WaitOne();
                        _convertedImage = _cameraThread.ConvertedImage;

                        if (_convertedImage == null)
                        {
                            log.Warn("Converted Image is null.");
                            _drawingImage = false;
                            continue;
                        }

                        //Save here so that if this image is saved when display isn't updated (using C++ graychanger for example) saved image is incomplete
                        try
                        {
                            // Width and height are read inside their own try block, so a frame
                            // whose native image cannot be read is skipped without stopping the
                            // loop.
                            _imageWidth = _convertedImage.Width;
                            _imageHeight = _convertedImage.Height;
                        }
                        catch (Exception ex)
                        {
                            log.Warn("There was a problem accessing converted Image.", ex);
                            _drawingImage = false;
                            continue;
                        }

                        // Zero-sized frames are skipped before they could create a bitmap with a
                        // zero dimension.
                        if (_imageHeight == 0 || _imageWidth == 0)
                        {
                            _drawingImage = false;
                            continue;
                        }

                        var sourcecursorpos = _cursorPosition;

                        // The live pixel readout comes from the converted frame only when a
                        // colour-processing algorithm is set. With NONE, UpdateBasicInfo reads raw
                        // bytes instead.
                        var defaultColorProcessing = ManagedImage.GetDefaultColorProcessing();
                        if (defaultColorProcessing != ColorProcessingAlgorithm.NONE)
                        {
                            // The bounds use strict greater-than-zero, so row 0 and column 0 fall
                            // into the N/A branch.
                            if (_cursorPosition.Y > 0 && _cursorPosition.Y < _convertedImage.Height && _cursorPosition.X > 0 && _cursorPosition.X < _convertedImage.Width)
                            {
                                // Byte offset is floor(y) * Stride + floor(x) * bytes per pixel.
                                // For example, x = 10, y = 2, Stride 2560 and 32 bpp give 2*2560 +
                                // 10*4 = 5160.
                                Int64 pos = (int)Math.Floor(_cursorPosition.Y) * _convertedImage.Stride + (int)Math.Floor(_cursorPosition.X) * (int)(_convertedImage.BitsPerPixel / 8);
                                byte red, green, blue;
                                blue = _convertedImage.NativeData[pos + 2];
                                green = _convertedImage.NativeData[pos + 1];
                                red = _convertedImage.NativeData[pos + 0];

                                _cameraThread.ConvertedImagePixelValue = string.Format("(RGB: {0,2:000},{1,2:000},{2,2:000})", blue, green, red);
                            }
                            else
                            {
                                _cameraThread.ConvertedImagePixelValue = string.Format("(RGB: N/A, N/A, N/A)");
                            }
                        }

                        // Live frames are always rendered as Bgr32 (four bytes per pixel). The
                        // copy below moves Stride*Height bytes, so the converted frame must have
                        // that layout and a stride equal to the bitmap's row size, width*4.
                        _pixelFormatToUse = PixelFormats.Bgr32;


                        // Created on the UI thread, either directly or through a synchronous
                        // Invoke. Because it records _lastImageSize, the size check below does not
                        // fire for the very first frame; _imageCounter == 0 covers that frame
                        // instead.
                        if (_renderedBitmap == null)
                        {
                            if (this.Dispatcher.CheckAccess())
                            {
                                InitializeRenderBitmap((int)_imageWidth, (int)_imageHeight, (int)_convertedImage.Stride, _pixelFormatToUse); ;
                            }
                            else
                            {
                                this.Dispatcher.Invoke(() => InitializeRenderBitmap((int)_imageWidth, (int)_imageHeight, (int)_convertedImage.Stride, _pixelFormatToUse));
                            }
                        }

                        // A resolution change recreates the bitmap at the new size and flags
                        // _imageSizeChanged so the UI update can refit.
                        if (_lastImageSize.Height != _imageHeight || _lastImageSize.Width != _imageWidth)
                        {
                            _imageSizeChanged = true;

                            if (this.Dispatcher.CheckAccess())
                            {
                                InitializeRenderBitmap((int)_imageWidth, (int)_imageHeight, (int)_convertedImage.Stride, _pixelFormatToUse); ;
                            }
                            else
                            {
                                this.Dispatcher.Invoke(() => InitializeRenderBitmap((int)_imageWidth, (int)_imageHeight, (int)_convertedImage.Stride, _pixelFormatToUse));
                            }
                        }

                        //Main UI thread context
                        System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                        {
                            if (_keepAlive == false) //App quitting
                                return;

                            try
                            {
                                // Restores the bitmap as the display source if the logo or null
                                // was swapped in meanwhile.
                                if (m_displayArea.Source != _renderedBitmap)
                                    m_displayArea.Source = _renderedBitmap;

                                if (RenderedBitmap != null)
                                {
                                    RenderedBitmap.Lock();

                                    //Allocate shared pointer on main thread
                                    pBackBuffer = RenderedBitmap.BackBuffer;
                                }
                            }
                            catch (Exception exception)
                            {
                                log.Warn(string.Format("{0}DrawingControl worker error.", _serialNumber), exception);
                            }
                        }));

                        if (!copyImageData)
                        {
                            _drawingImage = false;
                            continue;
                        }

                        // For example, a 1920x1080 BGRA frame with Stride 7680 copies 7680 * 1080
                        // = 8,294,400 bytes.
                        int imageDataSize = (int)(_convertedImage.Stride * _convertedImage.Height);
                        {
                            //Copy the new image data into the allocated buffer to draw the image
                            DXImageDrawingWindow.CopyMemory(pBackBuffer, (IntPtr)_convertedImage.NativeData, imageDataSize);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any failure while reading or copying skips this frame; the finally block
                        // still releases the mutex.
                        _drawingImage = false;
                        continue;
                    }
                    finally
                    {
                        _cameraThread.ConvertedImageMutex.ReleaseMutex();
                    }

                    //Main UI thread context
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        try
                        {
                            RenderedBitmap.AddDirtyRect(new Int32Rect(0, 0, (int)_imageWidth, (int)_imageHeight));
                            RenderedBitmap.Unlock();

                            // With stretch on, the first frame and any size change refit. With
                            // stretch off, the first frame resets to 100%, and later size changes
                            // keep the current zoom.
                            if (_imageSizeChanged || _imageCounter == 0)
                            {
                                if (_stretchtoFitEnabled)
                                    StretchToFit();
                            }

                            if (_imageCounter == 0 && !_stretchtoFitEnabled)
                            {
                                ZoomTo100();
                            }
                            _imageSizeChanged = false;
                        }
                        catch (Exception exception)
                        {
                            if (_keepAlive) //App quitting
                                log.Warn(string.Format("{0}DrawingControl worker thread error.", _serialNumber), exception);
                        }

                        _drawingImage = false;
                        // The counter is incremented on the UI thread after each displayed frame.
                        // StopCapture treats zero as meaning no frame was ever shown.
                        _imageCounter++;

                        OnUpdateImageInformation();
                    }));
                }
                else
                {
                    //Main UI thread context
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        try
                        {
                            if (_enableDrawingImage == false && m_displayArea.Source != _logo)
                            {
                                m_displayArea.Source = _logo;
                                StretchToFit();
                            }

                            _drawingImage = false;
                            OnUpdateImageInformation();
                        }
                        catch (Exception exception)
                        {
                            log.Warn(exception);
                        }
                    }));
                }
            }
        }

        #region Public Properties
        /// <summary>
        /// Public Properties to expose Drawing control states
        /// </summary>
        public void SetRenderingMethod(bool status)
        {
            // RenderOptions.ProcessRenderMode applies to the whole process, so passing false
            // forces software rendering for every WPF window in it, not only this control.
            if (status) RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.Default;
            else RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }
        public void SetCursorTracking(bool enable)
        {
            // When false, UpdateBasicInfo still reports cursor coordinates but leaves the pixel
            // value empty.
            _trackPixel = enable;
        }

        public bool IsStarted
        {
            get { return _isStarted; }
        }

        /// <summary>
        /// Start the grabbing of images. Begin Acquisition
        /// </summary>
        public void Start()
        {
            Notice(log, string.Format("{0}Begin Acquisition.", _serialNumber));
            try
            {
                // Start does nothing when streaming is already running. StartCapture throws if the
                // drawing worker is still busy or capture flags are set.
                if (!_isStarted)
                {
                    StartCapture();
                }
            }
            catch (Exception ex)
            {
                // On failure the image menu items are disabled, the error is logged and the
                // exception is rethrown to the caller.
                m_dp_contextmenu_save.IsEnabled = false;

                m_dp_contextmenu_crosshair.IsEnabled = false;
                m_dp_contextmenu_draw.IsEnabled = false;
                m_dp_contextmenu_stretch.IsEnabled = false;
                m_dp_contextmenu_rotation.IsEnabled = false;

                log.Error(string.Format("{0}Error starting device acquisition.", _serialNumber), ex);
                throw ex;
            }

            // Reapplies the stored zoom, because StopCapture may have changed the transform when
            // it fitted the logo.
            scaleTransform.ScaleX = _zoomlevel;
            scaleTransform.ScaleY = _zoomlevel;

            m_dp_contextmenu_save.IsEnabled = true;
            m_dp_contextmenu_crosshair.IsEnabled = true;
            m_dp_contextmenu_draw.IsEnabled = true;
            m_dp_contextmenu_stretch.IsEnabled = true;
            m_dp_contextmenu_rotation.IsEnabled = true;
        }

        /// <summary>
        /// Snaps an image to the buffer.
        /// </summary>
        /// <returns></returns>
        public bool Snap()
        {
            //This snap method sets the acquisition mode to single frame if possible, grabs one image
            //on a backgroundworker thread, converts it and draws it once the worker reports progress.

            if (_snapOperationWorker == null)
            {
                // BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the
                // synchronization context captured by RunWorkerAsync, so the snap's UI work runs
                // on the thread that called Snap.
                _snapOperationWorker = new BackgroundWorker();
                _snapOperationWorker.WorkerSupportsCancellation = true;
                _snapOperationWorker.DoWork += new DoWorkEventHandler(SnapOperationWorker_DoWork);
                _snapOperationWorker.ProgressChanged += new ProgressChangedEventHandler(SnapOperationWorker_ProgressChanged);
                _snapOperationWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SnapOperationWorker_RunWorkerCompleted);

                _snapOperationWorker.WorkerReportsProgress = true;
                _snapOperationWorker.WorkerSupportsCancellation = true;
            }

            // A snap only runs while streaming is off and no earlier snap is busy. A true return
            // means the worker was queued, not that an image arrived; OnSnapOperationFinished
            // reports the end.
            if (!_isStarted && !_snapOperationWorker.IsBusy)
            {
                m_dp_contextmenu_save.IsEnabled = true;
                m_dp_contextmenu_crosshair.IsEnabled = true;
                m_dp_contextmenu_draw.IsEnabled = true;
                m_dp_contextmenu_stretch.IsEnabled = true;
                m_dp_contextmenu_rotation.IsEnabled = true;

                _snapOperationWorker.RunWorkerAsync();
            }
            else
            {
                //Snap can't be performed
                return false;
            }
            return true;
        }

        private void SnapOperationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Set even when the snap failed or was cancelled; the Hold handler uses it to
                // decide whether there is an image to keep.
                _snappedLastImage = true;

                // Error path: restore the saved AcquisitionMode, end acquisition if DoWork left it
                // running, then rethrow. The catch below turns that into a log entry and a message
                // box.
                if (e.Error != null)
                {
                    //If baground thread returns error, return AcquisitionMode to previous value, end acquisition and bubble up error
                    //If snap operation is cancelled, e.Error will be null, continue on to set AcquisitionMode to previous value and end acquisition
                    if (_acquisitionModeChanged)
                    {
                        _acquisitionModeChanged = false;
                        try
                        {
                            if (_camera.AcquisitionMode != null && _camera.AcquisitionMode.IsWritable && _camera.AcquisitionMode.IsReadable)
                            {
                                _camera.AcquisitionMode.Value = _curentAcquisitionNodeValue;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(string.Format("{0}Problem setting AcquisitionMode to previous value.", _serialNumber), ex);
                            System.Windows.Forms.MessageBox.Show(string.Format("Problem setting AcquisitionMode to previous value: {0}", ex.Message));
                        }

                    }

                    if (_capturingImage)
                    {
                        try
                        {
                            _camera.EndAcquisition();
                        }
                        catch { }
                    }
                    //Throw e.Error, to resolt in proper error handling
                    throw e.Error;
                }

                // _capturingImage is still true only when DoWork returned early after
                // BeginAcquisition, such as when cancelled after GetNextImage; otherwise DoWork
                // has already ended acquisition.
                if (_capturingImage)
                {
                    try
                    {
                        _camera.EndAcquisition();
                    }
                    catch { }
                }

                // The mode is restored only if DoWork actually switched it, that is, when a
                // single-frame entry was found and written.
                if (_acquisitionModeChanged)
                {
                    _acquisitionModeChanged = false;
                    try
                    {
                        if (_camera.AcquisitionMode != null && _camera.AcquisitionMode.IsWritable && _camera.AcquisitionMode.IsReadable)
                        {
                            _camera.AcquisitionMode.Value = _curentAcquisitionNodeValue;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("{0}Problem setting AcquisitionMode to previous value.", _serialNumber), ex);
                    }
                }

                // Refits or reapplies the stored zoom once the snapped frame is in place.
                if (_stretchtoFitEnabled)
                    StretchToFit();
                else
                {
                    scaleTransform.ScaleX = _zoomlevel;
                    scaleTransform.ScaleY = _zoomlevel;
                }

                OnUpdateImageInformation();
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}Snap operation error.", _serialNumber), ex);
                MessageBox.Show(ex.Message, "Snap Operation Incomplete", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Raised in finally, so subscribers hear the end of every snap, including failed
                // ones.
                if (OnSnapOperationFinished != null)
                {
                    OnSnapOperationFinished();
                }
                Notice(log, string.Format("{0}Snap operation finished.", _serialNumber));
            }
        }

        unsafe private void SnapOperationWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // When drawing is disabled, the snapped pixels are not written, but the histogram
                // and recorder below still get the frame.
                if (_enableDrawingImage == true)
                {
                    m_displayArea.Source = _renderedBitmap;
                    rotateTransform.Angle = _rotationAngle;

                    ManagedImage snapOpImage = e.UserState as ManagedImage;
                    int imageDataSize = (int)(snapOpImage.Stride * snapOpImage.Height);
                    // Copies Stride*Height bytes into the bitmap. DoWork recreated the bitmap
                    // before ReportProgress whenever the size changed, so the rectangle given by
                    // _imageWidth and _imageHeight matches it.
                    RenderedBitmap.WritePixels(new Int32Rect(0, 0, (int)_imageWidth, (int)_imageHeight),
                                               (IntPtr)snapOpImage.NativeData,
                                               imageDataSize,
                                               (int)snapOpImage.Stride);

                    if (_stretchtoFitEnabled)
                        StretchToFit();
                    _imageSizeChanged = false;

                    OnUpdateImageInformation();
                    SetDrawCrosshair(CrosshairDraw);

                    //Update histogram with the snapped image
                    if (_histogramWindow != null && _histogramWindow.IsVisible && _cameraThread.RawImage != null && _convertedImage.bitmap != null)
                    {
                        _histogramControl.UpdateCameraImage(_cameraThread.RawImage, _cameraThread.ConvertedImage.bitmap);
                    }
                }

                //If Histogram is open, update Snap image to histogram.
                if (_histogramWindow != null && _histogramWindow.IsVisible && _tempRawImage != null && _tempConvetedImage.bitmap != null)
                {
                    _histogramControl.UpdateCameraImage(_tempRawImage, _tempConvetedImage.bitmap);
                }

                //If Recording in progress, record snap image
                if (RecordingInProgress)
                {
                    this.RecorderControl.AppendImage(_tempConvetedImage);
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}Snap operation error.", _serialNumber), ex);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void SnapOperationWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Notice(log, string.Format("{0}Snap operation started.", _serialNumber));
            BackgroundWorker context = sender as BackgroundWorker;
            // Each snap starts from new holders; the converted one is replaced by the Convert
            // result further down.
            _tempRawImage = new ManagedImage();
            _tempConvetedImage = new ManagedImage();

            //For Snapshot, Acquisition mode is set to single frame!
            try
            {
                //Save the current acquisition mode
                if (_camera.AcquisitionMode != null && _camera.AcquisitionMode.IsWritable && _camera.AcquisitionMode.IsReadable)
                {
                    // Saves the current mode, then picks the first entry whose symbolic name
                    // contains "single", ignoring case. If none matches, the mode is left alone
                    // and _acquisitionModeChanged stays false, so completion restores nothing. A
                    // failure here is only logged, and the snap goes ahead in the current mode.
                    _curentAcquisitionNodeValue = _camera.AcquisitionMode.Value;
                    EnumEntry singleFrameEntry = null;
                    bool singleFrameFound = false;
                    foreach (EnumEntry mode in _camera.AcquisitionMode.Entries)
                    {
                        if (mode.Symbolic.ToLower().Contains("single"))
                        {
                            singleFrameEntry = mode;
                            singleFrameFound = true;
                            break;
                        }
                    }
                    if (singleFrameFound)
                    {
                        _camera.AcquisitionMode.Value = singleFrameEntry.Value;
                        _acquisitionModeChanged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}Snap Operation: Problem setting AcquisitionMode to SingleFrame.", _serialNumber), ex);
            }

            // Cancelling before acquisition starts leaves nothing to clean up apart from the mode,
            // which the completion handler restores.
            if (context.CancellationPending) //Cancel button on GUI clicked
            {
                //If the cancellation came after the image capturing loop, image will be cleaned already.
                return;
            }

            //Back to main Thread
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
            {
                // BeginAcquisition runs on the UI thread through a synchronous Invoke, so the
                // worker continues only after acquisition has started.
                _camera.BeginAcquisition();
                _capturingImage = true;
            }));

            // Blocks this worker thread until the camera delivers a frame.
            IManagedImage rawImageBuffer = _camera.GetNextImage();

            if (context.CancellationPending)
            {
                return;
            }
            // The frame is deep-copied so its buffer can be released straight back to the stream.
            _tempRawImage.DeepCopy(rawImageBuffer);
            rawImageBuffer.Release();

            if (context.CancellationPending)
            {
                return;
            }

            try
            {
                // Acquisition ends before conversion; a failure to stop is logged, and the snap
                // still proceeds.
                _camera.EndAcquisition();
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}There was a problem stopping acquisition.", _serialNumber), ex);
            }
            _capturingImage = false;

            // Converted to BGRa8, which the switch below maps to Bgr32 for the render bitmap.
            _tempConvetedImage = _tempRawImage.Convert(PixelFormatEnums.BGRa8);

            // A capture thread object is created if needed so the raw image, converted image and
            // RawImageInfo have somewhere to live for the stream info, saving and the histogram.
            if (_cameraThread == null)
            {
                _cameraThread = new WPFCameraCaptureThread(_camera, this);
            }

            _cameraThread.RawImage = _tempRawImage;
            _cameraThread.ConvertedImage = _tempConvetedImage;

            _convertedImage = _tempConvetedImage;
            _imageWidth = _tempConvetedImage.Width;
            _imageHeight = _tempConvetedImage.Height;

            // ImageInfo is a struct filled field by field; every field must be assigned before it
            // is passed on.
            ImageInfo descImage;
            descImage.Width = _imageWidth;
            descImage.Height = _imageHeight;
            descImage.PixelFormat = _tempRawImage.PixelFormatName;
            descImage.BPP = _tempRawImage.BitsPerPixel;
            descImage.FrameId = _tempRawImage.FrameID;
            descImage.Timestamp = _tempRawImage.TimeStamp;

            _cameraThread.RawImageInfo = descImage;

            if (context.CancellationPending)
            {
                return;
            }

            // The other cases map 3-byte BGR and the mono formats to their WPF equivalents. Any
            // other format falls back to PixelFormats.Default.
            switch (_tempConvetedImage.PixelFormat)
            {
                case PixelFormatEnums.BGR8:
                    _pixelFormatToUse = PixelFormats.Bgr24;
                    break;
                case PixelFormatEnums.BGRa8:
                    _pixelFormatToUse = PixelFormats.Bgr32;
                    break;
                case PixelFormatEnums.Mono8:
                case PixelFormatEnums.BayerRG8_MONO8:
                    _pixelFormatToUse = PixelFormats.Gray8;
                    break;
                default:
                    _pixelFormatToUse = PixelFormats.Default;
                    break;
            }

            // Created or recreated on the UI thread as in the drawing loop, so the progress
            // handler's WritePixels rectangle fits the bitmap.
            if (_renderedBitmap == null)
            {
                if (this.Dispatcher.CheckAccess())
                {
                    InitializeRenderBitmap((int)_imageWidth, (int)_imageHeight, (int)_tempConvetedImage.Stride, _pixelFormatToUse); ;
                }
                else
                {
                    this.Dispatcher.Invoke(() => InitializeRenderBitmap((int)_imageWidth, (int)_imageHeight, (int)_tempConvetedImage.Stride, _pixelFormatToUse));
                }
            }

            if (_lastImageSize.Height != _imageHeight || _lastImageSize.Width != _imageWidth)
            {
                _imageSizeChanged = true;
                if (this.Dispatcher.CheckAccess())
                {
                    InitializeRenderBitmap((int)_imageWidth, (int)_imageHeight, (int)_tempConvetedImage.Stride, _pixelFormatToUse); ;
                }
                else
                {
                    this.Dispatcher.Invoke(() => InitializeRenderBitmap((int)_imageWidth, (int)_imageHeight, (int)_tempConvetedImage.Stride, _pixelFormatToUse));
                }
            }
            // Hands the converted image to SnapOperationWorker_ProgressChanged on the UI thread,
            // which draws it.
            context.ReportProgress(0, _tempConvetedImage);
        }

        /// <summary>
        /// Stops the grabbing of images. End Acquisition
        /// </summary>
        public bool Stop()
        {
            // Always returns true. After StopCapture, Save stays enabled only when Hold is ticked,
            // since the held frame is then still available.
            StopCapture();
            _capturingImage = false;

            if (m_dp_contextmenu_hold.IsChecked)
            {
                m_dp_contextmenu_save.IsEnabled = true;
            }
            else
            {
                m_dp_contextmenu_save.IsEnabled = false;
            }
            return true;
        }

        public bool GetImageHoldingStatus()
        {
            // Returns the Save item's enabled state, which Stop sets from the Hold check.
            return m_dp_contextmenu_save.IsEnabled;
        }

        /// <summary>
        /// Unhook from events like AcquisitionMode change
        /// </summary>
        public void Disconnect()
        {
            // The callback is unregistered first, because UnRegisterPixelFormatCallback does
            // nothing once _camera is null.
            UnRegisterPixelFormatCallback();

            if (_capturingImage)
            {
                Stop();
            }
            // Close is intercepted by the Closing handlers, which cancel it and hide the window,
            // so these windows are hidden rather than destroyed.
            if (_recordingWindow != null && _recordingWindow.IsVisible)
            {
                _recordingWindow.Close();
            }
            //Checking for not null to avoid stack trace while closing wpf app.
            if (_histogramWindow != null && _histogramWindow.IsVisible)
            {
                _histogramWindow.Close();
            }

            // After this, menu handlers that check _camera do nothing, and the transform and
            // bitmap references are dropped.
            _camera = null;
            try
            {
                scaleTransform = null;
                rotateTransform = null;
                _renderedBitmap = null;
                GC.Collect();
            }
            catch
            {
            }
        }

        public void ToggleRecordingWindow()
        {

            // The window is created on first use and then only shown or hidden.
            if (_recordingWindow == null)
            {
                CreateRecorderWindow();
            }

            if (_recordingWindow.IsVisible)
            {
                _recordingWindow.Hide();
            }
            else
            {
                _recordingWindow.Show();
            }
        }

        public void ToggleHistogramWindow()
        {
            // The window is created on first use; closing it later only hides it.
            if (_histogramWindow == null)
            {
                CreateHistogramWindow();
            }

            if (_histogramWindow.IsVisible)
            {
                _histogramWindow.Hide();
            }
            else
            {
                _histogramWindow.Show();
                //If capturing is stopped, and image is on hold show histogram
                if (!_isStarted && !_keepAlive && m_dp_contextmenu_hold.IsChecked && _tempRawImage != null && _tempConvetedImage != null)
                {
                    _histogramControl.UpdateCameraImage(_tempRawImage, _tempConvetedImage.bitmap);
                }
            }
        }

        /// <summary>
        /// Save the copy of current image
        /// </summary>
        public void SaveImage()
        {
            SaveImageFile();
        }
        #endregion
        /// <summary>
        /// Uses a camera that was already connected outside of this control.
        /// </summary>
        public bool SetCamera(IManagedCamera camera, bool BeginAcquisition = true)
        {
            _devInfo = new DeviceInformation(camera.GetTLDeviceNodeMap());

            if (!string.IsNullOrEmpty(_devInfo.DeviceID))
            {
                _serialNumber = string.Format("[SN:{0}] ", _devInfo.DeviceID);
            }
            else
            {
                _serialNumber = "";
            }

            if (_isCameraCapturing)
            {
                StopCapture();
            }

            _camera = camera;
            RegisterPixelFormatCallback();

            _drawingWorker = new BackgroundWorker();
            _drawingWorker.DoWork += DrawingWorkerDoWork;
            _drawingWorker.ProgressChanged += DrawingWorker_ProgressChanged;
            _drawingWorker.RunWorkerCompleted += DrawingWorker_RunWorkerCompleted;

            
            _drawingWorker.WorkerReportsProgress = true;
            _drawingWorker.WorkerSupportsCancellation = true;

            if (!BeginAcquisition)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    m_displayArea.Source = _logo;
                    m_displayArea.UpdateLayout();
                    scrollviewer.Loaded += scrollviewer_Loaded;
                }));

                InitializeUI();
                return true;
            }

            Start();
            InitializeUI();
            return true;
        }

        private void scrollviewer_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_scrolviewerResizeHandled)
            {
                StretchToFit();
                scrollviewer.Loaded -= scrollviewer_Loaded;
                _scrolviewerResizeHandled = true;
            }
        }

        /// <summary>
        /// Gets called during form closing.
        /// </summary>
        public void CleanUp()
        {
            if (_camera == null)
                return;

            try
            {
                if (_cameraThread != null)
                {
                    _cameraThread.StopCapture();
                }

                StopCapture();
            }
            catch (Exception ex)
            {
                // Stop capture may be called again during window close and this may throw an exception the second
                // time. This can be resolved by setting the camera to disconnected outside of this class.
                log.Debug(string.Format("{0}There was a problem stopping capturing.", _serialNumber), ex);
            }
        }

        public void EnableDrawImage(bool drawImage)
        {
            DrawImageEnable = drawImage;
        }

        internal void PaintCrosshair(bool visibility)
        {
            if (visibility)
            {
                MoveCrossHair();
            }

            _vertical.Visibility = visibility ? Visibility.Visible : Visibility.Hidden;
            _horizontal.Visibility = visibility ? Visibility.Visible : Visibility.Hidden;
        }

        public void SetDrawCrosshair(bool enabled)
        {
            _drawCrosshair = enabled;
            PaintCrosshair(_drawCrosshair);
        }

        public void SetStretchToFit(bool enabled)
        {
            try
            {
                StretchToFitEnable = enabled;

                if (enabled)
                {
                    _oldzoomlevel = _zoomlevel;
                    StretchToFit();
                }
                else
                {
                    _zoomlevel = _oldzoomlevel;
                    scaleTransform.ScaleX = _zoomlevel;
                    scaleTransform.ScaleY = _zoomlevel;

                    var centerOfViewport = new Point(scrollviewer.ViewportWidth / 2,
                                                     scrollviewer.ViewportHeight / 2);
                    _lastCenterPositionOnTarget =
                        scrollviewer.TranslatePoint(centerOfViewport, imagegrid);
                }
            }
            catch (Exception ex)
            {
                log.Warn("Problem performing stretch to fit", ex);
            }
        }
        public void SetRotationAngle(uint angle)
        {
            rotateTransform.Angle = angle;
            _rotationAngle = angle;
        }

        public void SetRotationAngle(RotationAngle angle)
        {
            switch (angle)
            {
                case RotationAngle._0:
                    if (m_displayArea.Source != _logo)
                    {
                        rotateTransform.Angle = 0;
                    }

                    _rotationAngle = 0;
                    break;

                case RotationAngle._90:
                    if (m_displayArea.Source != _logo)
                    {
                        rotateTransform.Angle = 90;
                    }

                    _rotationAngle = 90;
                    break;

                case RotationAngle._180:
                    if (m_displayArea.Source != _logo)
                    {
                        rotateTransform.Angle = 180;
                    }

                    _rotationAngle = 180;
                    break;

                case RotationAngle._270:
                    if (m_displayArea.Source != _logo)
                    {
                        rotateTransform.Angle = 270;
                    }

                    _rotationAngle = 270;
                    break;
                default:
                    throw new InvalidEnumArgumentException("Invalid rotation angle.");
            }
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }

        }
        private void InitializeUI()
        {
            InitializeStreamInformation();
        }

        private void InitializeStreamInformation()
        {
            _informationtracker = new StreamInformationTracker();
        }

        private void SaveImageFile()
        {
            try
            {
                ManagedImage tempRawImage = new ManagedImage();

                bool isPGMSave = false;

                // With the drawing loop not running, the held copy (from StopCapture or the last
                // snap) is saved; otherwise a fresh copy is taken from the capture thread object.
                if (!_keepAlive)//Image is on Hold
                {
                    if (_tempRawImage != null)
                    {
                        tempRawImage.DeepCopy(_tempRawImage);
                    }
                    else
                    {
                        throw new SpinnakerException("Source image is null.");
                    }

                }
                else
                {
                    if (_cameraThread == null)
                    {
                        throw new SpinnakerException("Source image is null.");
                    }
                    // CopiedRawImage gives this method its own image, which is disposed once it
                    // has been deep-copied.
                    IManagedImage thisImage = _cameraThread.CopiedRawImage;
                    if (thisImage == null)
                    {
                        throw new SpinnakerException("Source image is null.");
                    }
                    tempRawImage.DeepCopy(thisImage);
                    thisImage.Dispose();
                }
                if (System.Windows.Forms.DialogResult.OK == _saveImageDialog.ShowDialog())
                {
                    // FilterIndex follows the filter order in the constructor. Index 8, "All
                    // files", reaches default and is refused.
                    switch (_saveImageDialog.FilterIndex)
                    {
                        case 1://BMP
                        case 2://PPM
                            break;

                        // PGM takes the raw Mono8 or Mono16 data unconverted; any other pixel
                        // format is rejected before writing.
                        case 3://PGM
                            if (tempRawImage.PixelFormat == PixelFormatEnums.Mono16 ||
                                tempRawImage.PixelFormat == PixelFormatEnums.Mono8)
                            {
                                isPGMSave = true;
                            }
                            else
                            {
                                string msg = "Non mono / raw images cannot be saved as PGM.\nPlease use Mono8 or Mono16 format.";
                                MessageBox.Show(msg,
                                "Invalid file format",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                                return;
                            }
                            break;

                        case 4://JPEG
                        case 5://TIFF
                        case 6://PNG
                            break;

                        // RAW also skips conversion. isPGMSave therefore really means "save the
                        // raw data as is".
                        case 7://RAW
                            isPGMSave = true;
                            break;

                        default:
                            MessageBox.Show("Unknown file format specified.",
                                "Invalid file format",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return;
                    }
                    IManagedImage imageToSave = tempRawImage;
                    // Every other format saves a BGRa8 conversion, which is disposed separately
                    // from the raw copy.
                    if (!isPGMSave)
                    {
                        imageToSave = tempRawImage.Convert(PixelFormatEnums.BGRa8);
                    }

                    imageToSave.Save(_saveImageDialog.FileName);
                    if (imageToSave != tempRawImage)
                        imageToSave.Dispose();
                    tempRawImage.Dispose();
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}Unable to save the image file.", _serialNumber), ex);
                string errorMsg = string.Format(
                    "Unable to save the image file. {0}",
                    ex.Message);
                MessageBox.Show(errorMsg,
                    "Invalid file format",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void StartCapture()
        {
            // A second start while capturing is refused, rather than started twice.
            if (_isCameraCapturing)
            {
                log.Error(string.Format("{0}Device is already capturing images.", _serialNumber));
                throw new Exception("Device is already capturing images.");
            }

            // IsReady is false while the previous drawing loop is still busy, so a restart must
            // wait until that loop has exited.
            if (IsReady() == false)
            {
                throw new SpinnakerException("ImageDrawingControl is not ready. Please try again later.");
            }

            try
            {
                // Acquisition begins and _keepAlive is set before the worker starts, so the loop's
                // while condition is already true when it runs.
                _camera.BeginAcquisition();
                _capturingImage = true;
                _keepAlive = true;

                // Setting the source to null first forces the Image to refresh, even when the
                // reference is unchanged.
                m_displayArea.Source = null;
                m_displayArea.Source = _renderedBitmap;
                rotateTransform.Angle = _rotationAngle;

                // The events and the worker are disposed and the events recreated. The loop reads
                // the event fields on each pass, so it waits on the new events.
                if (_imageReadyEvent != null)
                    _imageReadyEvent.Dispose();
                if (_copyImageEndEvent != null)
                    _copyImageEndEvent.Dispose();
                if (_drawingWorker != null)
                    _drawingWorker.Dispose();

                _imageReadyEvent = new AutoResetEvent(false);
                _copyImageEndEvent = new AutoResetEvent(false);
                // Starts DrawingWorkerDoWork, which blocks until the first frame is signalled.
                _drawingWorker.RunWorkerAsync();
                SetDrawCrosshair(CrosshairDraw);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}StartCapture() fail.", _serialNumber), ex);
                throw;
            }

            // Reuses an existing capture thread object, such as one created by
            // RegisterImageGrabbedEvent or a snap.
            if (_cameraThread == null)
            {
                _cameraThread = new WPFCameraCaptureThread(_camera, this);
            }

            // If the grab thread is already running, the user is told, but the start still
            // completes and the flags are set.
            if (!_cameraThread.IsRunning())
            {

                try
                {
                    _cameraThread.StartCapture();

                }
                catch (Exception ex)
                {
                    log.Error(string.Format("{0}Failed to start camera grab thread.", _serialNumber), ex);
                    throw;
                }
            }
            else
            {
                log.Error(string.Format("{0}Grab thread is already running!", _serialNumber));
                MessageBox.Show("Grab thread is already running!");
            }

            SetDrawCrosshair(CrosshairDraw);
           
            // The flags are set only after every step has succeeded; an exception above leaves
            // them false.
            _isStarted = true;
            _isCameraCapturing = true;
        }

        [HandleProcessCorruptedStateExceptions]
        unsafe private void StopCapture()
        {
            // Returns without doing anything when neither streaming nor a snap is active, so
            // repeated calls from Stop, SetCamera or CleanUp are harmless.
            if (!_isCameraCapturing && (_snapOperationWorker == null || (_snapOperationWorker != null && !_snapOperationWorker.IsBusy)))
                return;

            // Everything below touches UI elements, so a call from another thread is re-run
            // synchronously on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    StopCapture();
                }));
                return;
            }

            Notice(log, string.Format("{0}End Acquisition.", _serialNumber));
            // A running snap is asked to cancel, and listeners are told it has finished; its
            // DoWork checks CancellationPending at several points.
            if (_snapOperationWorker != null && _snapOperationWorker.IsBusy)
            {
                _snapOperationWorker.CancelAsync();
                if (OnSnapOperationFinished != null)
                {
                    //Notify DrawingPage to revert arrangeMenu
                    OnSnapOperationFinished();
                }
            }
            // _keepAlive is cleared before the events are signalled, so a loop woken from WaitOne
            // exits at its next check instead of drawing another frame.
            _isStarted = false;
            _keepAlive = false;
            if (_drawingWorker.IsBusy)
            {
                _drawingWorker.CancelAsync();
                SetImageReadyEvent();
                SetCopyImageEndEvent();  //Unlock thread context
            }

            _drawingImage = false;

            //No way to stop asymchronous callback explicitly - trick is to simply not stop the drawing worker, stop the camera async leaving the
            //drawing worker to keep updating display when nothing changes (not using up CPU)

            try
            {
                // Keeps a private copy of the last raw frame for Hold, Save and pixel readout. If
                // the capture thread object is missing or has no data, the copy stays empty, and
                // the error is only logged.
                if (_tempRawImage != null)
                    _tempRawImage.Dispose();
                _tempRawImage = new ManagedImage();
                IManagedImage thisImage = _cameraThread.CopiedRawImage;
                if ((thisImage != null) && (thisImage.DataSize != 0)) //No image
                {
                    _tempRawImage.DeepCopy(thisImage); //Required if history isn't empty, dispose due to display
                    thisImage.Dispose();
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Problem copying Raw image from CaptureThread in StopCapture(). {0}", ex.Message));
            }
            try
            {
                // The matching BGRa8 copy is rebuilt from the held raw frame; it is set to null
                // when there is no data.
                if (_tempConvetedImage != null)
                    _tempConvetedImage.Dispose(); //Dispose old
                if (_tempRawImage != null && _tempRawImage.DataSize != 0)
                    _tempConvetedImage = _tempRawImage.Convert(PixelFormatEnums.BGRa8);//Save last converted image
                else
                    _tempConvetedImage = null;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Problem creating Converted image in StopCapture(). {0}", ex.Message));
            }

            try
            {
                if (_snapOperationWorker != null && _snapOperationWorker.IsBusy)
                {
                    _snapOperationWorker.CancelAsync();
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Failed to stop snap operation", _serialNumber), ex);
            }

            // The capture thread object is stopped, disposed and cleared, so the next start or
            // snap creates a new one.
            if (_cameraThread != null)
            {
                _cameraThread.StopCapture();
                _cameraThread.Dispose();
                _cameraThread = null;
            }

            // The logo returns unless Hold is on and at least one frame was drawn since the last
            // start.
            if (m_dp_contextmenu_hold.IsChecked == false || _imageCounter == 0)
            {
                m_displayArea.Source = null;
                m_displayArea.Source = _logo;
                m_displayArea.UpdateLayout();

                PaintCrosshair(false);
            }

            // With Hold on, the held converted copy is written back into the bitmap so the display
            // matches what Save and the pixel readout use.
            if (m_dp_contextmenu_hold.IsChecked == true && _tempConvetedImage != null)
            {
                //Scenario where the image is on hold should refresh on stop as stop kills the display thread
                try
                {
                    int imageDataSize = (int)(_tempConvetedImage.Stride * _tempConvetedImage.Height);
                    RenderedBitmap.WritePixels(new Int32Rect(0, 0, (int)_tempConvetedImage.Width, (int)_tempConvetedImage.Height),
                        (IntPtr)_tempConvetedImage.NativeData,
                        imageDataSize,
                        (int)_tempConvetedImage.Stride);
                }
                catch { } //Not much we can do
            }

            // Whenever the logo ends up shown, it is fitted and shown unrotated.
            if ((m_dp_contextmenu_hold.IsChecked == false) || (m_displayArea.Source == _logo))
            {
                StretchToFit();
                rotateTransform.Angle = 0;
            }

            _isCameraCapturing = false;
        }

        private void OnUpdateImageInformation(bool updateTimestamp = true)
        {
            // Nothing happens without a subscriber or a capture thread object, because frame rates
            // and RawImageInfo come from that object.
            if (OnUpdateStreamInformation != null && _cameraThread != null)
            {
                UpdateStreamInformation(_cameraThread.RawImageInfo, updateTimestamp);
                OnUpdateStreamInformation(_informationtracker.StreamInfo);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void UpdateStreamInformation(ImageInfo rawImageInfo, bool updateTimeStamp)
        {
            try
            {
                if (_cameraThread != null)
                {
                    // Each part is updated in its own try block, so one failing source does not
                    // stop the others.
                    try { UpdateBasicInfo(); }
                    catch (Exception ex)
                    {
                        log.Warn(string.Format("{0}Problem updating basic info.", _serialNumber), ex);
                    }
                    // Displayed FPS is capped at the received rate. For example, 31.2 displayed
                    // against 30 received reports 30.
                    try
                    {
                        // currently we calculate the displayed FPS here. That can be done where the image drawing happens.
                        _informationtracker.UpdateFrameRates(
                        _cameraThread.GetProcessedFPS(),						// processedFPS,
                        (_displayedFrameRate.GetFrameRate() > _cameraThread.GetReceivedFPS()) ? _cameraThread.GetReceivedFPS() : _displayedFrameRate.GetFrameRate(),
                        _cameraThread.GetReceivedFPS());	// receivedFPS
                    }
                    catch (Exception ex)
                    {
                        log.Warn(string.Format("{0}Problem updating frame rates.", _serialNumber), ex);
                    }
                    try
                    {
                        _informationtracker.UpdateImageInfo(rawImageInfo);
                    }
                    catch (Exception ex)
                    {
                        log.Warn(string.Format("{0}Problem updating raw image info.", _serialNumber), ex);
                    }
                    try
                    {
                        _informationtracker.UpdateInfoData(_camera, updateTimeStamp);
                    }
                    catch (Exception ex)
                    {
                        log.Warn(string.Format("{0}Problem updating info data.", _serialNumber), ex);
                    }
                }
                else
                {
                    UpdateBasicInfo();
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Problem updating image information.", _serialNumber), ex);
            }
        }

        unsafe private void UpdateBasicInfo()
        {
            string temp = string.Empty;
            string pixelvalue = "";
            try
            {
                if (DrawImageEnable)
                {
                    // The mouse position relative to m_displayArea is treated as an image pixel
                    // coordinate; -1 on either axis is reported as N/A.
                    Point currentPoint = Mouse.GetPosition(m_displayArea);

                    if (currentPoint.X == -1 || currentPoint.Y == -1)
                        temp = "X: N/A, Y: N/A";
                    else
                    {
                        // Clamped to [0, size]. For example, with width 1920, x = 2000 becomes
                        // 1920, not 1919.
                        if (currentPoint.X < 0)
                            currentPoint.X = 0;
                        if (currentPoint.Y < 0)
                            currentPoint.Y = 0;
                        if (_imageWidth != 0 && currentPoint.X >= _imageWidth)
                            currentPoint.X = _imageWidth;
                        if (_imageHeight != 0 && currentPoint.Y >= _imageHeight) //last line problem
                            currentPoint.Y = _imageHeight;

                        temp = string.Format("X:{0:0} , Y:{1:0} ", Math.Floor(currentPoint.X),
                            Math.Floor(currentPoint.Y));

                        if (_trackPixel)
                        {
                            try
                            {
                                // While streaming, this method only publishes the cursor position
                                // and shows the string the drawing loop computed, so the value
                                // shown comes from the most recent frame drawn.
                                if (_keepAlive == true && DrawImageEnable) //Image on display
                                {
                                    CursorPosition = currentPoint;
                                    _cameraThread.CursorPosition = currentPoint;
                                    pixelvalue = _cameraThread.ConvertedImagePixelValue;
                                }
                                else
                                {
                                    if (m_displayArea.Source != _logo)
                                    {
                                        // While a snap is running, the held images may be replaced
                                        // at any moment, so no value is read.
                                        if (_snapOperationWorker != null && _snapOperationWorker.IsBusy)
                                        {
                                            pixelvalue = string.Format("(N/A)");
                                        }
                                        else
                                        {
                                            // With colour processing off, the raw bytes are read
                                            // and combined little-endian into an int. For example,
                                            // Mono16 bytes 52 and 18 give 18*256 + 52 = 4660;
                                            // Mono8 reads a single byte.
                                            var defaultColorProcessing = ManagedImage.GetDefaultColorProcessing();
                                            if (defaultColorProcessing == ColorProcessingAlgorithm.NONE)
                                            {
                                                if(_tempRawImage != null && _tempRawImage.IsIncomplete == false)
                                                {
                                                    uint numBytes = _tempRawImage.BitsPerPixel / 8;
                                                    Int64 pos = (int)Math.Floor(currentPoint.Y) * _tempRawImage.Stride + (int)Math.Floor(currentPoint.X) * (int)numBytes;
                                                    byte[] data = new byte[4];
                                                    for (int i = 0; i < numBytes; i++)
                                                    {
                                                        data[i] = _tempRawImage.NativeData[pos + i];
                                                    }

                                                    var val = BitConverter.ToInt32(data, 0);
                                                    pixelvalue = string.Format("({1}: {0})", val, _tempRawImage.PixelFormatName);
                                                }
                                                else
                                                {
                                                    pixelvalue = string.Format("(N/A)");
                                                }
                                            }
                                            else
                                            {
                                                // With colour processing on, the value is read from
                                                // the held BGRa8 copy at the same kind of offset the
                                                // drawing loop uses.
                                                if (_tempConvetedImage != null && _tempConvetedImage.IsIncomplete == false)
                                                {
                                                    Int64 pos2 = (int)Math.Floor(currentPoint.Y) * _tempConvetedImage.Stride + (int)Math.Floor(currentPoint.X) * (int)(_tempConvetedImage.BitsPerPixel / 8);
                                                    if (pos2 >= _tempConvetedImage.DataSize)
                                                    {
                                                        pos2 = (int)_tempConvetedImage.DataSize - 2;
                                                    }
                                                    byte red, green, blue;

                                                    blue = _tempConvetedImage.NativeData[pos2 + 2];
                                                    green = _tempConvetedImage.NativeData[pos2 + 1];
                                                    red = _tempConvetedImage.NativeData[pos2 + 0];

                                                    pixelvalue = string.Format("(RGB: {0,2:000},{1,2:000},{2,2:000})", blue, green, red);
                                                }
                                                else
                                                {
                                                    pixelvalue = string.Format("(N/A)");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        pixelvalue = string.Format("(N/A)");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Warn("Problem fetching pixel value info.", ex);
                                pixelvalue = string.Format("(N/A)");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            try
            {
                // Cursor text and pixel value are always sent, and are empty when drawing is
                // disabled or the lookup failed.
                _informationtracker.UpdateCursorPositions(temp, pixelvalue);
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Problem updating cursor position.", _serialNumber), ex);
            }
            try
            {
                temp = string.Empty;
                // The "0%" format multiplies by 100. For example, a zoom of 1.25 shows "125%".
                temp = string.Format("{0:0%}", _zoomlevel);
                _informationtracker.UpdateZoomLevel(temp);
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Problem updating zoom level.", _serialNumber), ex);
            }
            try
            {
                // Displayed size is the viewbox layout size times the zoom. For example, 1920x1080
                // at 0.5 gives "(960,540)".
                temp = string.Format("({0:0},{1:0})", viewbox.ActualWidth * _zoomlevel, viewbox.ActualHeight * _zoomlevel);
                _informationtracker.UpdateDisplaySize(temp);
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Problem updating display size.", _serialNumber), ex);
            }
        }
        private bool IsReady()
        {
            // Ready means a drawing worker exists and is not running a previous loop.
            if (_drawingWorker != null)
                return _drawingWorker.IsBusy == false;
            else return false;
        }
        private void PreCreateCrossHair()
        {
            // The lines are created once and added to imagegrid; PaintCrosshair and MoveCrossHair
            // only change their visibility and coordinates.
            _horizontal = new Line();
            _vertical = new Line();

            _horizontal.Stroke = _crosshairColor;
            _horizontal.StrokeThickness = _crosshairStrokeThickness;
            _horizontal.Fill = _crosshairColor;

            _vertical.Stroke = _crosshairColor;
            _vertical.StrokeThickness = _crosshairStrokeThickness;
            _vertical.Fill = _crosshairColor;

            imagegrid.Children.Add(_vertical);
            imagegrid.Children.Add(_horizontal);

            _vertical.Visibility = Visibility.Hidden;
            _horizontal.Visibility = Visibility.Hidden;
        }

        private void LoadLogo()
        {
            // The embedded bitmap is converted to a WPF BitmapSource through a GDI bitmap handle.
            System.Drawing.Bitmap myAwesomeIcon = SpinnakerNET.GUI.Properties.Resources.logo;
            IntPtr hBitmap = myAwesomeIcon.GetHbitmap();

            try
            {
                _logo = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                GC.Collect();
            }
        }

        internal bool NotShowingLogo()
        {
            // A reference comparison; any frame bitmap, or null, counts as not showing the logo.
            return m_displayArea.Source != _logo;
        }

        /// <summary>
        /// Update cursor position label
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Passes false so cursor-driven refreshes do not update the timestamp part of the
            // stream info.
            OnUpdateImageInformation(false);
            // Panning: a drag of 30 px to the right lowers the horizontal offset by 30, so the
            // image follows the mouse.
            if (_lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(scrollviewer);
                double dX = posNow.X - _lastDragPoint.Value.X;
                double dY = posNow.Y - _lastDragPoint.Value.Y;

                _lastDragPoint = posNow;

                scrollviewer.ScrollToHorizontalOffset(scrollviewer.HorizontalOffset - dX);
                scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - dY);

                if (_drawCrosshair)
                {
                    MoveCrossHair();
                }
            }
        }

        /// <summary>
        /// Capture the mouse and setup the drag mode
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point posNow = e.GetPosition(scrollviewer);
            // Only presses inside the viewport start a drag, so clicks on the scroll bars keep
            // working normally.
            if (posNow.X <= scrollviewer.ViewportWidth && posNow.Y < scrollviewer.ViewportHeight)
            {
                scrollviewer.Cursor = System.Windows.Input.Cursors.SizeAll;
                _lastDragPoint = posNow;
                System.Windows.Input.Mouse.Capture(scrollviewer);
            }
        }

        private void ZoomTo100()
        {
            try
            {
                // Does nothing while stretch-to-fit owns the zoom.
                if (_stretchtoFitEnabled)
                    return;

                _zoomlevel = 1.0;
                scaleTransform.ScaleX = 1.0;
                scaleTransform.ScaleY = 1.0;

                var centerOfViewport = new Point(scrollviewer.ViewportWidth / 2,
                                                 scrollviewer.ViewportHeight / 2);
                _lastCenterPositionOnTarget =
                    scrollviewer.TranslatePoint(centerOfViewport, imagegrid);

                if (_drawCrosshair)
                {
                    MoveCrossHair();
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Problem zooming to 100%.", _serialNumber), ex);
            }
        }

        private void CalculateZoom(bool zoomIn)
        {
            // Zooming in adds 0.25 between 0.5 and 1.75, adds 0.125 from 0.25 up to 0.5, and
            // doubles the zoom elsewhere up to 40. Zooming out subtracts 0.25 between 0.75 and
            // 2.0, subtracts 0.125 above 0.25 up to 0.5, does nothing at or below 0.0625, and
            // halves otherwise. For example, 2.0 in gives 4.0, 0.5 out gives 0.375, and 0.25 out
            // gives 0.125.
            double adjustingFactor = 0.0;
            if (zoomIn)
            {
                if (0.5 <= _zoomlevel && _zoomlevel <= 1.75)
                {
                    adjustingFactor = 0.25;
                }
                else if (0.25 <= _zoomlevel && _zoomlevel < 0.5)
                {
                    adjustingFactor = 0.125;
                }
                else if (_zoomlevel <= 40.0)
                {
                    adjustingFactor = _zoomlevel;
                }
            }
            else
            {
                if (0.75 <= _zoomlevel && _zoomlevel <= 2.0)
                {
                    adjustingFactor = -0.25;
                }
                else if (_zoomlevel <= 0.0625)
                {
                }
                else if (0.25 < _zoomlevel && _zoomlevel <= 0.50f)
                {
                    adjustingFactor = -0.125;
                }
                else
                {
                    adjustingFactor = -0.5 * _zoomlevel;
                }
            }
            // The transform is shifted by the same step, so it matches _zoomlevel only when the
            // two were equal beforehand.
            _zoomlevel += adjustingFactor;
            scaleTransform.ScaleX += adjustingFactor;
            scaleTransform.ScaleY += adjustingFactor;
        }

        public void ZoomIn()
        {
            try
            {
                // Blocked while stretching or while the logo is shown. Recording the viewport
                // centre lets the scroll handler keep that point centred.
                if (_stretchtoFitEnabled || m_displayArea.Source == _logo)
                    return;

                CalculateZoom(true);

                var centerOfViewport = new Point(scrollviewer.ViewportWidth / 2,
                                                 scrollviewer.ViewportHeight / 2);
                _lastCenterPositionOnTarget =
                    scrollviewer.TranslatePoint(centerOfViewport, imagegrid);

                if (_drawCrosshair)
                {
                    MoveCrossHair();
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Problem zooming in.", _serialNumber), ex);
            }
        }

        public void ZoomOut()
        {
            try
            {
                // Same guards and centre bookkeeping as ZoomIn.
                if (_stretchtoFitEnabled || m_displayArea.Source == _logo)
                    return;

                CalculateZoom(false);

                var centerOfViewport = new Point(scrollviewer.ViewportWidth / 2,
                                                 scrollviewer.ViewportHeight / 2);
                _lastCenterPositionOnTarget =
                    scrollviewer.TranslatePoint(centerOfViewport, imagegrid);

                if (_drawCrosshair)
                {
                    MoveCrossHair();
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Problem zooming out.", _serialNumber), ex);
            }
        }

        public void ToggleLoupeTool()
        {
            try
            {
                if (m_displayArea.Source == _logo)
                    return;

                // Only the flag is flipped; the loupe appears at the next viewbox_MouseEnter.
                _enableLoupeTool = !_enableLoupeTool;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("{0}Problem {} loupe tool", _serialNumber, !_enableLoupeTool ? "enabling" : "disabling", ex));
            }
        }

        #region Event Handlers

        private void UserControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Both the numeric keypad and main-keyboard plus and minus keys zoom.
            if (e.Key == Key.Add || e.Key == Key.OemPlus)
            {
                ZoomIn();
            }
            else if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
            {
                ZoomOut();
            }
        }

        void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // With the logo shown, the wheel is swallowed so it neither zooms nor scrolls.
            if (NotShowingLogo() == false)
            {
                e.Handled = true;
                return;
            }

            // Unticking the stretch item fires its Unchecked handler, which restores _oldzoomlevel
            // before this wheel step is applied.
            if (_stretchtoFitEnabled)
                m_dp_contextmenu_stretch.IsChecked = false;

            // The image point under the mouse is recorded before the zoom, so
            // OnScrollViewerScrollChanged can keep it under the cursor.
            _lastMousePositionOnTarget = Mouse.GetPosition(imagegrid);

            if (e.Delta > 0)
            {
                CalculateZoom(true);
            }
            else
            {
                CalculateZoom(false);
            }

            var centerOfViewport = new Point(scrollviewer.ViewportWidth / 2,
                                             scrollviewer.ViewportHeight / 2);
            _lastCenterPositionOnTarget =
                scrollviewer.TranslatePoint(centerOfViewport, imagegrid);

            if (_drawCrosshair)
            {
                MoveCrossHair();
            }
            // Marking the event handled stops the ScrollViewer from also scrolling on the wheel.
            e.Handled = true;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The cursor stays hidden over the image while the loupe is active, because the loupe
            // takes its place.
            if (_inViewbox && _enableLoupeTool)
                scrollviewer.Cursor = Cursors.None;
            else
                scrollviewer.Cursor = System.Windows.Input.Cursors.Arrow;

            scrollviewer.ReleaseMouseCapture();
            _lastDragPoint = null;
        }

        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //only act when the extent changed (zoom in/out)
            if (e.ExtentHeightChange == 0 && e.ExtentWidthChange == 0)
            {
                return;
            }
            // First fetch the point to the place which should be the center point.
            Point? targetBefore = null;
            Point? targetNow = null;

            // Next, try to get the point on the image you are currently zooming in to/out off.
            if (!_lastMousePositionOnTarget.HasValue)
            {
                //If there is no mouse position on the image, get the last center position of the screen on the image
                if (_lastCenterPositionOnTarget.HasValue)
                {
                    var centerOfViewport = new Point(scrollviewer.ViewportWidth / 2,
                                                     scrollviewer.ViewportHeight / 2);
                    Point centerOfTargetNow =
                          scrollviewer.TranslatePoint(centerOfViewport, imagegrid);

                    targetBefore = _lastCenterPositionOnTarget;
                    targetNow = centerOfTargetNow;
                }
            }
            else
            {
                //if you have the mouse position on the image use that position
                targetBefore = _lastMousePositionOnTarget;
                targetNow = Mouse.GetPosition(imagegrid);

                _lastMousePositionOnTarget = null;
            }

            if (targetBefore.HasValue)
            {
                //Calculate the point that is the target now (target after zoom in/out)
                double dXInTargetPixels = targetNow.Value.X - targetBefore.Value.X;
                double dYInTargetPixels = targetNow.Value.Y - targetBefore.Value.Y;

                // The offset shift is the image-space drift times the scale. For example, going
                // from zoom 1 to 2 with the mouse at viewport (200,100) and offset 0 moves the
                // target from (200,100) to (100,50); the drift of -100 times 2 gives a new
                // horizontal offset of 200, and (200+200)/2 = 200 keeps the same point under the
                // mouse.
                double multiplicatorX = e.ExtentWidth / imagegrid.ActualWidth;
                double multiplicatorY = e.ExtentHeight / imagegrid.ActualHeight;

                double newOffsetX = scrollviewer.HorizontalOffset - dXInTargetPixels * multiplicatorX;
                double newOffsetY = scrollviewer.VerticalOffset - dYInTargetPixels * multiplicatorY;

                // NaN appears when imagegrid has no layout size yet; scrolling is skipped in that
                // case.
                if (double.IsNaN(newOffsetX) || double.IsNaN(newOffsetY))
                {
                    return;
                }

                scrollviewer.ScrollToHorizontalOffset(newOffsetX);
                scrollviewer.ScrollToVerticalOffset(newOffsetY);
            }
        }

        private void ApplyScaleFactor(double scaleX, double scaleY)
        {
            try
            {
                // Infinity comes from a zero-sized viewbox before layout; the current zoom is kept
                // in that case.
                if (double.IsInfinity(scaleX) || double.IsInfinity(scaleY))
                    return;

                // The smaller factor makes the whole image fit. For example, an 800x600 viewport
                // and a 1920x1080 image give 0.417 and 0.556, so 0.417 is used.
                var scale = scaleX < scaleY ? scaleX : scaleY;
                _zoomlevel = scale;
                scaleTransform.ScaleX = scale;
                scaleTransform.ScaleY = scale;

                var centerOfViewport = new Point(scrollviewer.ViewportWidth / 2,
                                                 scrollviewer.ViewportHeight / 2);
                _lastCenterPositionOnTarget =
                    scrollviewer.TranslatePoint(centerOfViewport, imagegrid);

                if (_drawCrosshair)
                {
                    MoveCrossHair();
                }
            }
            catch (Exception)
            {
            }
        }

        private void StretchToFit(Size newSize)
        {
            try
            {
                // Uses the scroll viewer's new outer size from the event rather than its viewport
                // size.
                var scalex = (newSize.Width / viewbox.ActualWidth);
                var scaley = (newSize.Height / viewbox.ActualHeight);
                ApplyScaleFactor(scalex, scaley);
            }
            catch (Exception)
            {
            }
        }

        private void StretchToFit()
        {
            try
            {
                // Fits to the scroll viewer's current viewport.
                var scalex = (scrollviewer.ViewportWidth / viewbox.ActualWidth);
                var scaley = (scrollviewer.ViewportHeight / viewbox.ActualHeight);
                ApplyScaleFactor(scalex, scaley);
            }
            catch (Exception)
            {
            }
        }

        private void scrollviewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // With both stretch on and the logo shown, the fit runs twice with the same size.
            if (_stretchtoFitEnabled)
            {
                StretchToFit(e.NewSize);
            }
            try
            {
                if (m_displayArea.Source == _logo)
                {
                    StretchToFit(e.NewSize);
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0}There was a problem auto fitting background image.", _serialNumber), ex);
            }

            if (_drawCrosshair)
            {
                MoveCrossHair();
            }
        }

        /// <summary>
        /// Position the crosshair lines within the viewbox.
        /// </summary>
        private void MoveCrossHair()
        {
            // Coordinates are in viewbox units; the line length is a percentage of the viewbox
            // size, and 100 spans the full width or height.
            var maxWidth = viewbox.ActualWidth - 1;
            var maxHeight = viewbox.ActualHeight - 1;
            var centerX = viewbox.ActualWidth / 2;
            var centerY = viewbox.ActualHeight / 2;
            // For example, a 1000-wide viewbox with a length of 50 gives 500; the Max keeps each
            // arm at least 10 units long.
            var lineLengthX = Math.Max(viewbox.ActualWidth * _crosshairLineLength / 100, 10);
            var lineLengthY = Math.Max(viewbox.ActualHeight * _crosshairLineLength / 100, 10);

            // At 100%, the lines span edge to edge and the offsets move only their crossing point.
            if (_crosshairLineLength == 100)
            {
                _horizontal.X1 = 0;
                _horizontal.X2 = maxWidth;
                _vertical.Y1 = 0;
                _vertical.Y2 = maxHeight;
            }
            else
            {
                // For example, width 1000, length 50 and offset X 20 give X1 = 500 - 250 + 20 =
                // 270 and X2 = 770, clamped to 0..999.
                _horizontal.X1 = Clamp(centerX - lineLengthX / 2 + _crosshairOffsetX, 0, maxWidth);
                _horizontal.X2 = Clamp(centerX + lineLengthX / 2 + _crosshairOffsetX, 0, maxWidth);
                _vertical.Y1 = Clamp(centerY - lineLengthY / 2 + _crosshairOffsetY, 0, maxHeight);
                _vertical.Y2 = Clamp(centerY + lineLengthY / 2 + _crosshairOffsetY, 0, maxHeight);
            }

            // The horizontal line sits at the centre plus offset Y, and the vertical line at the
            // centre plus offset X.
            _horizontal.Y1 = Clamp(centerY + _crosshairOffsetY, 0, maxHeight);
            _horizontal.Y2 = Clamp(centerY + _crosshairOffsetY, 0, maxHeight);
            _vertical.X1 = Clamp(centerX + _crosshairOffsetX, 0, maxWidth);
            _vertical.X2 = Clamp(centerX + _crosshairOffsetX, 0, maxWidth);

            _horizontal.StrokeThickness = _crosshairStrokeThickness;
            _vertical.StrokeThickness = _crosshairStrokeThickness;
        }

        private void viewbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The lines are placed in viewbox units, so they are repositioned whenever the viewbox
            // is resized.
            if (_drawCrosshair)
            {
                MoveCrossHair();
            }
        }

        private void viewbox_MouseLeave(object sender, MouseEventArgs e)
        {
            // The cursor is restored only when no drag is in progress; during a drag it keeps the
            // SizeAll cursor.
            LoupeRectangle.Visibility = Visibility.Hidden;
            if (e.LeftButton != MouseButtonState.Pressed)
                scrollviewer.Cursor = System.Windows.Input.Cursors.Arrow;
            _inViewbox = false;
        }

        private void viewbox_MouseEnter(object sender, MouseEventArgs e)
        {
            // The loupe and a hidden cursor go together, shown only while the loupe is enabled.
            LoupeRectangle.Visibility = _enableLoupeTool ? Visibility.Visible : Visibility.Hidden;
            if (_enableLoupeTool)
                scrollviewer.Cursor = Cursors.None;
            _inViewbox = true;
        }

        private void viewbox_MouseMove(object sender, MouseEventArgs e)
        {
            if (_enableLoupeTool)
            {
                // The sampled square is centred on the cursor. With a 400-wide loupe and ratio
                // 0.3, it is 120 units across. The width is used for both sides, so the sample is
                // always square.
                Point p = e.GetPosition(viewbox);

                double adjusted_width = LoupeRectangle.ActualWidth * _loupeAspectRatio;
                double adjusted_width_offset = adjusted_width / 2;
                var sourceRect = new Rect(p.X - adjusted_width_offset, p.Y - adjusted_width_offset, adjusted_width, adjusted_width);
                LoupeBrush.Viewbox = sourceRect;

                // Canvas.Left and Canvas.Top centre the loupe rectangle on the cursor.
                LoupeRectangle.SetValue(Canvas.LeftProperty, p.X - (LoupeRectangle.ActualWidth / 2));
                LoupeRectangle.SetValue(Canvas.TopProperty, p.Y - (LoupeRectangle.ActualHeight / 2));
            }
        }

        private void CreateRecorderWindow()
        {
            // The recorder control is given the current camera when the window is created.
            _recordingWindow = new Window();

            _recorderControl = new RecorderControl();
            _recordingWindow.Content = _recorderControl;
            _recorderControl.CameraObject = _camera;

            _recordingWindow.Title = string.Format("Recording Window - {0} ({1})", _devInfo.DeviceModelName, _devInfo.DeviceID);
            _recordingWindow.SizeToContent = SizeToContent.Height;
            _recordingWindow.ResizeMode = System.Windows.ResizeMode.CanMinimize;
            _recordingWindow.Width = 450;
            //We shouldn't destroy window, because the content of the window is holding AVI session. When user 
            //closes the window, it is going to be hidden and we release its resources
            _recordingWindow.Closing += RecorderWindow_Closing;
            // At dispatcher shutdown, the hide-on-close handlers are detached so the windows can
            // really close.
            _recordingWindow.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
        }

        private void CreateHistogramWindow()
        {
            // The WinForms histogram control is hosted in WPF through a WindowsFormsHost.
            _histogramWindow = new Window();

            _histogramControl = new HistogramControlInternal();
            _histogramControl.Margin = new System.Windows.Forms.Padding(3);

            System.Windows.Forms.Integration.WindowsFormsHost _host = new System.Windows.Forms.Integration.WindowsFormsHost();
            _host.Child = _histogramControl;
            _host.Padding = new Thickness(30);
            _histogramWindow.Content = _host;
            _histogramWindow.Width = 740;
            _histogramWindow.Height = 600;

            _histogramWindow.Title = string.Format("Histogram - {0} {1}", _devInfo.DeviceDisplayName, _devInfo.DeviceID);
            _histogramWindow.ResizeMode = System.Windows.ResizeMode.CanMinimize;

            //Closing only hides the window so it can be shown again
            _histogramWindow.Closing += HistogramWindow_Closing;
            _histogramWindow.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            // Cleans up the histogram control and detaches the Closing handlers for the histogram,
            // recorder and FPS windows. Any failure is logged at Debug level.
            try
            {
                _histogramControl.Cleanup();
                _histogramWindow.Closing -= HistogramWindow_Closing;
                _recordingWindow.Closing -= RecorderWindow_Closing;

                if (_fpsControl != null)
                {
                    _fpsControl.Closing -= fpsControl_Closing;
                }
            }
            catch (Exception ex)
            {
                log.Debug(string.Format("{2} {0} {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "", _serialNumber));
            }

        }

        private void HideHistogram()
        {
            if (_histogramWindow != null)
            {
                try
                {
                    _histogramWindow.Hide();
                }
                catch (Exception ex)
                {
                    log.Debug(string.Format("{2} {0} {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "", _serialNumber));
                }
            }
        }

        private void HideRecorder()
        {
            if (_recordingWindow != null)
            {
                try
                {
                    _recordingWindow.Hide();
                }
                catch (Exception ex)
                {
                    log.Debug(string.Format("{2} {0} {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "", _serialNumber));
                }
            }
        }

        private void HistogramWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps the window and its control alive for the next
            // toggle.
            e.Cancel = true;
            _histogramWindow.Hide();
        }

        private void RecorderWindow_Closing(object sender, CancelEventArgs e)
        {
            // Hides instead of closing, so the recorder control and its session survive.
            e.Cancel = true;
            _recordingWindow.Hide();
        }
        #endregion

        #region IDrawingControl Members

        public bool GetIsPolar()
        {
            return _isPolar;
        }

        internal PolarizationMethod GetPolarAlgorithm()
        {
            return _polarizationMethod;
        }

        /// <summary>
        /// Set up the DisplayControl to listen to the camera object PixelFormat
        /// node event (Updated)
        /// </summary>
        internal void RegisterPixelFormatCallback()
        {
            // Registration happens once; _nodeMap is cached on the first call, and later calls do
            // nothing while it is set.
            if (_camera != null && _nodeMap == null)
            {
                _nodeMap = _camera.GetNodeMap();

                //Get the PixelFormat enumeration node
                IEnum iPixelFormat = _nodeMap.GetNode<IEnum>("PixelFormat");

                if (iPixelFormat == null || !iPixelFormat.IsReadable)
                {
                    return;
                }

                //Register for updates to PixelFormat
                iPixelFormat.Updated += OnPixelFormatNodeUpdate;

                //If we're already Polarized8, we never get an Updated event, so we need to do this now
                EnumValue currentFormat = iPixelFormat.Value;
                if (iPixelFormat.Value.String == "Polarized8")
                {
                    // Polarized8 enables the polarization submenu and disables colour processing;
                    // every other format does the opposite.
                    _isPolar = true;
                    m_dp_contextmenu_polarization.IsEnabled = true;
                    m_dp_contextmenu_color_processing.IsEnabled = false;
                }
                else
                {
                    _isPolar = false;
                    m_dp_contextmenu_polarization.IsEnabled = false;
                    m_dp_contextmenu_color_processing.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Stop listening to the camera object PixelFormat node event (Updated)
        /// </summary>
        internal void UnRegisterPixelFormatCallback()
        {
            // Looks the node up through the cached _nodeMap, so the handler removed is the one
            // that was added.
            if (_camera != null && _nodeMap != null)
            {
                //Get the PixelFormat enumeration node
                IEnum iPixelFormat = _nodeMap.GetNode<IEnum>("PixelFormat");

                if (iPixelFormat == null || !iPixelFormat.IsReadable)
                {
                    return;
                }

                //Unregister from updates to PixelFormat
                iPixelFormat.Updated -= OnPixelFormatNodeUpdate;
            }
        }

        /// <summary>
        /// Update pixelFormat variable, change menu items to reflect current selection
        /// </summary>
        /// <param name="node"></param>
        private void OnPixelFormatNodeUpdate(INode node)
        {
            // Repeats the Polarized8 menu switching whenever the camera's PixelFormat node reports
            // an update.
            IEnum iPixelFormat = (IEnum)node;
            if (iPixelFormat.Value.String == "Polarized8")
            {
                _isPolar = true;
                m_dp_contextmenu_polarization.IsEnabled = true;
                m_dp_contextmenu_color_processing.IsEnabled = false;
            }
            else
            {
                _isPolar = false;
                m_dp_contextmenu_polarization.IsEnabled = false;
                m_dp_contextmenu_color_processing.IsEnabled = true;
            }
        }

        private void OpenContextMenu()
        {
            // The menu opens at the root grid rather than at the mouse position.
            if (rootGrid.ContextMenu != null)
            {
                rootGrid.ContextMenu.PlacementTarget = rootGrid;
                rootGrid.ContextMenu.IsOpen = true;
            }
        }

        private void m_dp_contextmenu_save_Click(object sender, RoutedEventArgs e)
        {
            // Saving requires a camera and a camera frame on screen.
            if (_camera == null || NotShowingLogo() == false)
            {
                return;
            }

            SaveImage();

        }

        private void m_dp_contextmenu_stretch_Checked(object sender, RoutedEventArgs e)
        {
            if (_camera == null || NotShowingLogo() == false)
            {
                return;
            }

            // Checked and Unchecked both pass the item's current state, so one call covers both
            // directions.
            SetStretchToFit(m_dp_contextmenu_stretch.IsChecked);
        }

        private void m_dp_contextmenu_stretch_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_camera == null || NotShowingLogo() == false)
            {
                return;
            }

            SetStretchToFit(m_dp_contextmenu_stretch.IsChecked);
        }

        private void m_dp_contextmenu_draw_Checked(object sender, RoutedEventArgs e)
        {
            // Drawing can be toggled even while the logo is shown, but only once a camera is set.
            if (_camera == null)
            {
                return;
            }

            EnableDrawImage(m_dp_contextmenu_draw.IsChecked);
        }

        private void m_dp_contextmenu_draw_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_camera == null)
            {
                return;
            }

            EnableDrawImage(m_dp_contextmenu_draw.IsChecked);
        }

        private void m_dp_contextmenu_crosshair_Checked(object sender, RoutedEventArgs e)
        {
            // The crosshair can only be toggled over a camera frame, not over the logo.
            if (_camera == null || NotShowingLogo() == false)
            {
                return;
            }

            SetDrawCrosshair(m_dp_contextmenu_crosshair.IsChecked);
        }

        private void m_dp_contextmenu_crosshair_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_camera == null || NotShowingLogo() == false)
            {
                return;
            }

            SetDrawCrosshair(m_dp_contextmenu_crosshair.IsChecked);
        }

        private void m_sb_contextmenu_uncheck_Click(object sender, RoutedEventArgs e)
        {
            //Only applicable if all menu items in submenu are mutually exclusive

            if (sender is MenuItem)
            {
                IEnumerable<MenuItem> items = null;
                MenuItem target = (MenuItem)sender;

                if (target.Parent is ContextMenu) items = ((ContextMenu)target.Parent).Items.OfType<MenuItem>();
                if (target.Parent is MenuItem) items = ((MenuItem)target.Parent).Items.OfType<MenuItem>();

                if (items != null)
                {
                    foreach (MenuItem child in items)
                    {
                        // Only checkable siblings are cleared; the clicked item and non-checkable
                        // items keep their state.
                        if (child.IsCheckable && child != target) child.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Every colour-processing handler follows the same pattern: clear all eight items, tick
        /// its own, store the algorithm, make it the ManagedImage default, and raise
        /// OnSettingsChanged.
        /// </summary>
        private void m_dp_contextmenu_None_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllColorProcessingMethods();
            m_dp_contextmenu_None.IsChecked = true;
            _currentColorProcessingMethod = ColorProcessingAlgorithm.NONE;

            // The default is static on ManagedImage, so it affects conversions that rely on the
            // default, not only this control's display.
            ManagedImage.SetDefaultColorProcessing(_currentColorProcessingMethod);
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void m_dp_contextmenu_nearfast_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllColorProcessingMethods();
            m_dp_contextmenu_nearfast.IsChecked = true;
            _currentColorProcessingMethod = ColorProcessingAlgorithm.NEAREST_NEIGHBOR;

            ManagedImage.SetDefaultColorProcessing(_currentColorProcessingMethod);
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void m_dp_contextmenu_edgesensing_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllColorProcessingMethods();
            m_dp_contextmenu_edgesensing.IsChecked = true;
            _currentColorProcessingMethod = ColorProcessingAlgorithm.EDGE_SENSING;

            ManagedImage.SetDefaultColorProcessing(_currentColorProcessingMethod);
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void m_dp_contextmenu_HQLinear_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllColorProcessingMethods();
            m_dp_contextmenu_HQLinear.IsChecked = true;
            _currentColorProcessingMethod = ColorProcessingAlgorithm.HQ_LINEAR;

            ManagedImage.SetDefaultColorProcessing(_currentColorProcessingMethod);
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void m_dp_contextmenu_Directional_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllColorProcessingMethods();
            m_dp_contextmenu_Directional.IsChecked = true;
            _currentColorProcessingMethod = ColorProcessingAlgorithm.DIRECTIONAL_FILTER;

            ManagedImage.SetDefaultColorProcessing(_currentColorProcessingMethod);
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void m_dp_contextmenu_WeightedDirectional_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllColorProcessingMethods();
            m_dp_contextmenu_WeightedDirectional.IsChecked = true;
            _currentColorProcessingMethod = ColorProcessingAlgorithm.WEIGHTED_DIRECTIONAL_FILTER;

            ManagedImage.SetDefaultColorProcessing(_currentColorProcessingMethod);
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void m_dp_contextmenu_Rigorous_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllColorProcessingMethods();
            m_dp_contextmenu_Rigorous.IsChecked = true;
            _currentColorProcessingMethod = ColorProcessingAlgorithm.RIGOROUS;

            ManagedImage.SetDefaultColorProcessing(_currentColorProcessingMethod);
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void m_dp_contextmenu_IPP_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllColorProcessingMethods();
            m_dp_contextmenu_IPP.IsChecked = true;
            _currentColorProcessingMethod = ColorProcessingAlgorithm.IPP;

            ManagedImage.SetDefaultColorProcessing(_currentColorProcessingMethod);
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged();
            }
        }

        private void m_dp_contextmenu_polar_quad_Click(object sender, RoutedEventArgs e)
        {       
            // Every polarization handler needs a camera, and it also calls _cameraThread, so a
            // capture thread object must already exist from StartCapture, a snap or
            // RegisterImageGrabbedEvent.
            if (_camera != null)
            {
                uncheckAllPolarizationMethods();
                m_dp_contextmenu_polar_quad.IsChecked = true;
                _polarizationMethod = PolarizationMethod.POLAR_QUAD;

                // Forwards the choice to the capture thread object.
                _cameraThread.SetPolarizationMethod(_polarizationMethod);
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        private void m_dp_contextmenu_polar_stokes_grayscale_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null)
            {
                uncheckAllPolarizationMethods();
                m_dp_contextmenu_polar_stokes_grayscale.IsChecked = true;
                _polarizationMethod = PolarizationMethod.POLAR_STOKES_GRAYSCALE;

                _cameraThread.SetPolarizationMethod(_polarizationMethod);
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        private void m_dp_contextmenu_polar_stokes_heatmap_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null)
            {
                uncheckAllPolarizationMethods();
                m_dp_contextmenu_polar_stokes_heatmap.IsChecked = true;
                _polarizationMethod = PolarizationMethod.POLAR_STOKES_HEATMAP;

                _cameraThread.SetPolarizationMethod(_polarizationMethod);
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        private void m_dp_contextmenu_polar_heatmap_dolp_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null)
            {
                uncheckAllPolarizationMethods();
                m_dp_contextmenu_polar_heatmap_dolp.IsChecked = true;
                _polarizationMethod = PolarizationMethod.POLAR_HEATMAP_DOLP;

                _cameraThread.SetPolarizationMethod(_polarizationMethod);
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        private void m_dp_contextmenu_polar_heatmap_aop_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null)
            {
                uncheckAllPolarizationMethods();
                m_dp_contextmenu_polar_heatmap_aop.IsChecked = true;
                _polarizationMethod = PolarizationMethod.POLAR_HEATMAP_AOP;

                _cameraThread.SetPolarizationMethod(_polarizationMethod);
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        private void m_dp_contextmenu_polar_heatmap_dolp_full_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null)
            {
                uncheckAllPolarizationMethods();
                m_dp_contextmenu_polar_heatmap_dolp_full.IsChecked = true;
                _polarizationMethod = PolarizationMethod.POLAR_HEATMAP_DOLP_FULL;

                _cameraThread.SetPolarizationMethod(_polarizationMethod);
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        private void m_dp_contextmenu_polar_heatmap_aop_full_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null)
            {
                uncheckAllPolarizationMethods();
                m_dp_contextmenu_polar_heatmap_aop_full.IsChecked = true;
                _polarizationMethod = PolarizationMethod.POLAR_HEATMAP_AOP_FULL;

                _cameraThread.SetPolarizationMethod(_polarizationMethod);
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        private void m_dp_contextmenu_polar_off_Click(object sender, RoutedEventArgs e)
        {
            if (_camera != null)
            {
                uncheckAllPolarizationMethods();
                m_dp_contextmenu_polar_off.IsChecked = true;
                _polarizationMethod = PolarizationMethod.POLAR_OFF;

                _cameraThread.SetPolarizationMethod(_polarizationMethod);
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        private void uncheckAllColorProcessingMethods()
        {
            m_dp_contextmenu_HQLinear.IsChecked = false;
            m_dp_contextmenu_IPP.IsChecked = false;
            m_dp_contextmenu_nearfast.IsChecked = false;
            m_dp_contextmenu_None.IsChecked = false;
            m_dp_contextmenu_Rigorous.IsChecked = false;
            m_dp_contextmenu_edgesensing.IsChecked = false;
            m_dp_contextmenu_Directional.IsChecked = false;
            m_dp_contextmenu_WeightedDirectional.IsChecked = false;
        }

        private void uncheckAllPolarizationMethods()
        {
            m_dp_contextmenu_polar_off.IsChecked = false;
            m_dp_contextmenu_polar_quad.IsChecked = false;
            m_dp_contextmenu_polar_heatmap_dolp.IsChecked = false;
            m_dp_contextmenu_polar_heatmap_aop.IsChecked = false;
            m_dp_contextmenu_polar_heatmap_dolp_full.IsChecked = false;
            m_dp_contextmenu_polar_heatmap_aop_full.IsChecked = false;
            m_dp_contextmenu_polar_stokes_grayscale.IsChecked = false;
            m_dp_contextmenu_polar_stokes_heatmap.IsChecked = false;
        }
        private void m_dp_contextmenu_hold_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
                // If nothing was streamed or snapped, the logo comes back fitted, unrotated and
                // without the crosshair; otherwise the stored rotation is reapplied to the held
                // image.
                if (!_keepAlive && !_snappedLastImage) //None of the two has captured an image
                {
                    //Revert back from logo
                    m_displayArea.Source = _logo;
                    StretchToFit();
                    PaintCrosshair(false);
                    rotateTransform.Angle = 0;
                }
                else
                {
                    rotateTransform.Angle = _rotationAngle;
                }
            }
            catch (Exception ex)
            {
                log.Error("Problem changing Hold Image status", ex);
            }
        }

        internal void SetErrorTextMessage(string message)
        {
            // A null or empty message hides the error text; the visibility is set only when it
            // actually changes, which avoids redundant notifications.
            if (string.IsNullOrEmpty(message))
            {
                if (ErrorTextVisibility != Visibility.Collapsed)
                {
                    ErrorTextVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                ErrorTextVisibility = Visibility.Visible;
                ErrorTextMessage = message;
            }
        }

        private void ResetRotationAngle()
        {
            // Same steps as choosing 0° from the menu.
            uncheckAllRotations();
            m_dp_contextmenu_0.IsChecked = true;
            _angle = RotationAngle._0;
            SetRotationAngle(RotationAngle._0);
        }

        private void m_dp_contextmenu_0_Click(object sender, RoutedEventArgs e)
        {
            // Each rotation handler clears the four rotation items, ticks its own, stores the enum
            // and applies it through SetRotationAngle, which also raises OnSettingsChanged.
            uncheckAllRotations();
            m_dp_contextmenu_0.IsChecked = true;
            _angle = RotationAngle._0;
            SetRotationAngle(RotationAngle._0);
        }

        private void m_dp_contextmenu_90_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllRotations();
            m_dp_contextmenu_90.IsChecked = true;
            _angle = RotationAngle._90;
            SetRotationAngle(RotationAngle._90);
        }

        private void m_dp_contextmenu_180_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllRotations();
            m_dp_contextmenu_180.IsChecked = true;
            _angle = RotationAngle._180;
            SetRotationAngle(RotationAngle._180);
        }

        private void m_dp_contextmenu_270_Click(object sender, RoutedEventArgs e)
        {
            uncheckAllRotations();
            m_dp_contextmenu_270.IsChecked = true;
            _angle = RotationAngle._270;
            SetRotationAngle(RotationAngle._270);
        }

        private void uncheckAllRotations()
        {
            m_dp_contextmenu_0.IsChecked = false;
            m_dp_contextmenu_90.IsChecked = false;
            m_dp_contextmenu_180.IsChecked = false;
            m_dp_contextmenu_270.IsChecked = false;
        }

        #endregion

        internal void RegisterImageGrabbedEvent(WPFCameraCaptureThread.RawImageGrabbedEvent grabbedEvent)
        {
            try
            {
                // The capture thread object is created on demand so subscribers can attach before
                // streaming starts. A failure, including having no camera, is wrapped in a
                // SpinnakerException.
                if (_cameraThread == null && _camera != null)
                {
                    _cameraThread = new WPFCameraCaptureThread(_camera, this);
                }
                _cameraThread.OnRawImageGrabbed += grabbedEvent;
            }
            catch (Exception ex)
            {
                throw new SpinnakerException(string.Format("{0} Problem registering callback.", _serialNumber), ex);
            }
        }

        internal void UnRegisterImageGrabbedEvent(WPFCameraCaptureThread.RawImageGrabbedEvent grabbedEvent)
        {
            try
            {
                _cameraThread.OnRawImageGrabbed -= grabbedEvent;
            }
            catch (Exception ex)
            {
                throw new SpinnakerException(string.Format("{0} Problem unregistering callback.", _serialNumber), ex);
            }
        }

        public static void Notice(log4net.ILog log, Object message, Exception ex = null)
        {
            // log4net's ILog has no Notice shortcut, so the underlying logger is called at
            // Level.Notice directly.
            log.Logger.Log(null, Level.Notice, message, ex);
        }

        private void LimitFPSMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_fpsControl == null)
            {
                InitializeFPSControlWindow();
            }
            // The flag is cleared before the dialog opens, so only changes confirmed in this
            // session are applied.
            _fpsControl.NewChangesMade = false;

            Point controlCoordinates = this.PointToScreen(new Point(0, 0));
            // Places the dialog a third of the way across the control, with its bottom edge at the
            // control's vertical middle.
            _fpsControl.Left = controlCoordinates.X + this.ActualWidth / 3;
            _fpsControl.Top = controlCoordinates.Y - _fpsControl.Height + this.ActualHeight / 2;
            _fpsControl.ShowDialog();

            // ShowDialog blocks until the dialog is hidden, since its Closing handler hides it
            // instead of closing.
            if (_fpsControl.NewChangesMade == false)
            {
                return;
            }

            _limitDisplayedFPS = _fpsControl.EnableFPSControl;
            _desiredDisplayedFPS = _fpsControl.DisplayedFPS;
            // Interval in milliseconds between drawn frames. For example, 25 FPS gives 40 ms.
            _desiredFPSInterval = 1000.0f / _desiredDisplayedFPS;
        }

        private void InitializeFPSControlWindow()
        {
            // Created once; it starts with the limit off and, when streaming, with the current
            // processed FPS as the suggested value.
            _fpsControl = new DisplayedFPSControl();
            _fpsControl.Closing += fpsControl_Closing;
            if (_cameraThread != null)
            {
                _fpsControl.DisplayedFPS = (float)_cameraThread.GetProcessedFPS();

            }

            _fpsControl.EnableFPSControl = false;
        }

        private void fpsControl_Closing(object sender, CancelEventArgs e)
        {
            // The dialog is hidden instead of closed, so the same instance can be shown again.
            e.Cancel = true;
            _fpsControl.Hide();
        }

        private void m_dp_contextmenu_crosshair_color_OnClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
            var result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Only the RGB channels are used, so the brush is opaque; the colour is not among
                // the values FetchSettings stores.
                _crosshairColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(dialog.Color.R, dialog.Color.G, dialog.Color.B));

                _horizontal.Stroke = _crosshairColor;
                _horizontal.Fill = _crosshairColor;
                _vertical.Stroke = _crosshairColor;
                _vertical.Fill = _crosshairColor;
            }
        }

        private void m_dp_contextmenu_crosshair_config_OnClick(object sender, RoutedEventArgs e)
        {
            // A new dialog is opened each time, pre-filled with the current geometry; confirmed
            // values are applied, repainted and saved.
            _crosshairControl = new CrosshairControl(_crosshairLineLength, _crosshairStrokeThickness, _crosshairOffsetX, _crosshairOffsetY);
            if (_crosshairControl.ShowDialog().Value)
            {
                _crosshairOffsetX = _crosshairControl.OffsetX;
                _crosshairOffsetY = _crosshairControl.OffsetY;
                _crosshairLineLength = _crosshairControl.LineLength;
                _crosshairStrokeThickness = _crosshairControl.StrokeThickness;

                // Repaints with the current visibility, so new geometry shows at once when the
                // crosshair is on.
                PaintCrosshair(_drawCrosshair);

                SaveSettings();
            }
        }



        private void m_dp_contextmenu_loupe_config_OnClick(object sender, RoutedEventArgs e)
        {
            // A new dialog is opened each time, pre-filled with the current loupe size and ratio.
            _loupeControl = new LoupeControl(_loupeWindowWidth, _loupeWindowHeight, _loupeAspectRatio);
            if (_loupeControl.ShowDialog().Value)
            {
                _loupeWindowHeight = _loupeControl.LoupeHeight;
                _loupeWindowWidth = _loupeControl.LoupeWidth;
                _loupeAspectRatio = _loupeControl.LoupeAspectRatio;

                // Resizes the rectangle straight away; the new ratio takes effect at the next
                // viewbox_MouseMove.
                LoupeRectangle.Height = _loupeWindowHeight;
                LoupeRectangle.Width = _loupeWindowWidth;

                SaveSettings();
            }
        }

        bool _applyingSettings = false;
        public void ApplySettings(PersistentSettings settings)
        {
            // While this flag is set, SaveSettings returns at once, so applying values cannot
            // trigger a write.
            _applyingSettings = true;

            //Apply crosshair settings
            _crosshairOffsetX = settings.ImageDrawingWindowPersistentSettings.CrosshairOffsetX;
            _crosshairOffsetY = settings.ImageDrawingWindowPersistentSettings.CrosshairOffsetY;
            _crosshairLineLength = settings.ImageDrawingWindowPersistentSettings.CrosshairLineLength;
            _crosshairStrokeThickness = settings.ImageDrawingWindowPersistentSettings.CrosshairStrokeThickness;

            //Apply loupe settings
            _loupeWindowHeight = settings.ImageDrawingWindowPersistentSettings.LoupeHeight;
            _loupeWindowWidth = settings.ImageDrawingWindowPersistentSettings.LoupeWidth;
            _loupeAspectRatio = settings.ImageDrawingWindowPersistentSettings.LoupeZoomRatio;

            _applyingSettings = false;
        }

        public void FetchSettings(PersistentSettings settings)
        {
            //Fetch crosshair settings
            settings.ImageDrawingWindowPersistentSettings.CrosshairOffsetX = _crosshairOffsetX;
            settings.ImageDrawingWindowPersistentSettings.CrosshairOffsetY = _crosshairOffsetY;
            settings.ImageDrawingWindowPersistentSettings.CrosshairLineLength = _crosshairLineLength;
            settings.ImageDrawingWindowPersistentSettings.CrosshairStrokeThickness = _crosshairStrokeThickness;

            //Fetch loupe settings
            settings.ImageDrawingWindowPersistentSettings.LoupeHeight = _loupeWindowHeight;
            settings.ImageDrawingWindowPersistentSettings.LoupeWidth = _loupeWindowWidth;
            settings.ImageDrawingWindowPersistentSettings.LoupeZoomRatio = _loupeAspectRatio;
        }

        public void SaveSettings()
        {
            // Skipped while ApplySettings is copying values in.
            if (_applyingSettings)
            {
                return;
            }
            // Reloads the shared settings, overwrites only the crosshair and loupe values through
            // FetchSettings, then saves.
            _settings.LoadPersistentSettings();
            FetchSettings(_settings);
            _settings.SavePersistentSettings();
        }
    }
}
