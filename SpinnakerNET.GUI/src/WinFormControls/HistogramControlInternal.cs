/*
 * Plots statistics of the latest camera frame on an OpenTK GL canvas: per-channel histograms on
 * one tab, and per-row or per-column min/max/mean curves on the other. Callers push frames through
 * UpdateCameraImage, which deep-copies the image, keeps the bitmap reference and signals an
 * AutoResetEvent. A BackgroundWorker loop wakes on that signal, skips any pass that would start
 * within 300 ms of the previous one, computes the enabled statistics, and reports progress stages
 * 0, 10, 20 and 100. Those stages run on the UI thread, which makes the GL context current, clears
 * the canvas, draws the label texture and grid, plots the lines and swaps buffers. The _busy flag
 * keeps new frames and checkbox changes out while a pass is in flight. Axis labels are drawn with
 * GDI+ into a bitmap that is uploaded as a GL texture.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using log4net;

namespace SpinnakerNET.GUI.WinFormControls
{
    /// <summary>
    /// Capable of displaying histogram/ row plot, column plot 
    /// </summary>
    internal class HistogramControlInternal : UserControl
    {
        /// <summary>
        /// log4net logger for failures inside the worker's pixel loops and statistics calculation.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(HistogramControlInternal));

        /// <summary>
        /// Static, so all instances share it; it is created by the first constructor that finds it
        /// null.
        /// </summary>
        internal static Mutex HistogramDrawingMutex;
        /// <summary>
        /// Font used for the axis numbers that are drawn into m_labelsBitmap.
        /// </summary>
        private static readonly Font m_textFont = new Font(FontFamily.GenericSerif, 13.5f, FontStyle.Bold);
        /// <summary>
        /// Number of grid cells per axis; most label and grid-line positions are multiples of 1/10
        /// of the diagram size.
        /// </summary>
        private const int NUM_OF_GRID_PARTITIONS = 10;
        /// <summary>
        /// The diagram spans 0..0.9 of the unit canvas; CenterCurrentCanvas shifts it by 0.05,
        /// leaving a 5% margin on each side for the labels.
        /// </summary>
        private const float DIAGRAM_IMAGE_SCALE = 0.9f;
        private const float DIAGRAM_LINE_WIDTH = 1f;
        /// <summary>
        /// Size of the off-screen label bitmap. It is stretched over the whole canvas as a texture,
        /// so label coordinates are in this 1000x500 space, not in control pixels.
        /// </summary>
        private const int LABEL_BITMAP_WIDTH = 1000;
        private const int LABEL_BITMAP_HEIGHT = 500;
        /// <summary>
        /// Label offsets in label-bitmap pixels, used by the two label drawing methods.
        /// </summary>
        private const int VERTICAL_LAEBL_PADDED_LEFT = 10;
        private const int VERTICAL_LAEBL_PADDED_TOP = 17;
        private const int HORIZONTAL_LABEL_PADDED_LEFT = 40;
        private const int HORIZONTAL_LABEL_PADDED_BOTTOM = 20;
        /// <summary>
        /// Divisor for row/column plot values. These come from bitmap Color bytes, so a value of
        /// 255 reaches the top of the diagram.
        /// </summary>
        private const uint MAX_RANGE_VALUE = 255;
        /// <summary>
        /// Axis-label maxima: Mono16 images are labelled up to 65536 and every other format up to
        /// 256 (see UpdateCurrentMaxPixelValue).
        /// </summary>
        private const uint MAX_NORMAL_PIXEL_VALUE = 256;
        private const uint MAX_MONO16_PIXEL_VALUE = 65536;
        /// <summary>
        /// String form of the last seen pixel format. UpdateCameraImage compares against it to
        /// decide when to rebuild the checkboxes and labels.
        /// </summary>
        private string m_previousImageFormat;
        /// <summary>
        /// Only affects the numbers drawn on the axes, not the plotted data.
        /// </summary>
        private uint m_currentMaxPixelValue = MAX_NORMAL_PIXEL_VALUE;
        /// <summary>
        /// Target of the GDI+ label drawing. GetTextureFromBitmapData uploads it to m_texture.
        /// </summary>
        private Bitmap m_labelsBitmap = new Bitmap(LABEL_BITMAP_WIDTH, LABEL_BITMAP_HEIGHT);
        /// <summary>
        /// Private deep copy of the latest frame. The worker reads its size and pixel format and
        /// computes histogram statistics from it.
        /// </summary>
        private ManagedImage m_cameraImage = new ManagedImage();
        /// <summary>
        /// Bitmap of the latest frame, read pixel by pixel for the row/column plot. The 640x480
        /// blank is used until the first frame arrives.
        /// </summary>
        private Bitmap m_cameraImageBitmap = new Bitmap(640, 480);
        /// <summary>
        /// GL texture name for the labels. Zero means no texture has been generated yet.
        /// </summary>
        private int m_texture = 0;
        /// <summary>
        /// Holds the histogram results. It is filled on the worker thread and read on the UI thread
        /// in progress stage 20.
        /// </summary>
        private ManagedImageStatistics m_imageStatistics = new ManagedImageStatistics();

        /// <summary>
        /// Runs worker_DoWork for the control's lifetime. Its ProgressChanged handler executes the
        /// GL drawing.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Wake-up signal for the worker. Several Set calls before one WaitOne collapse into a
        /// single pass.
        /// </summary>
        private AutoResetEvent _ImageReadyEvent;
        /// <summary>
        /// True while a pass runs. It is set by the worker under _imageLock and cleared on the UI
        /// thread at stage 100, or by the worker's catch block.
        /// </summary>
        private bool _busy = false;
        /// <summary>
        /// Guards the _busy check and image copy against the worker starting a pass.
        /// </summary>
        private readonly object _imageLock = new object();
        /// <summary>
        /// Loop condition for worker_DoWork; Cleanup clears it.
        /// </summary>
        private bool _keepAlive = false;
        /// <summary>
        /// Calculation switches derived from the tab and checkbox state by
        /// UpdateRequiredCalculations, then read by the worker.
        /// </summary>
        private bool _doRowColCalculation = false;
        private bool _doHistogramCalculation = false;
        private bool _performRowStatCalculation = false;
        private bool _performColStatCalculation = false;
        /// <summary>
        /// Per-channel switches for the row/column plot. They decide which channel lists receive
        /// entries.
        /// </summary>
        private bool _red = false;
        private bool _green = false;
        private bool _grey = false;
        private bool _blue = false;
        /// <summary>
        /// True only while HistogramDrawingControl_Load runs. It stops
        /// DrawHistogramLabelsOnGraphics from waking the worker.
        /// </summary>
        private bool _controlIsLoading = false;
        /// <summary>
        /// Mirror of the auto-scale checkbox. It is read during histogram drawing.
        /// </summary>
        private bool _autoScalingEnabled = false;

        /// <summary>
        /// Wrapper around m_cameraImageBitmap. It is locked for the duration of the row/column
        /// pixel reads.
        /// </summary>
        private LockBitmap _lockBitmap;
        /// <summary>
        /// Measures time since the start of the last pass for the 300 ms throttle.
        /// </summary>
        private Stopwatch _stopwatch;
        /// <summary>
        /// Peak bin percentage per statistics channel, indexed by the channel cast to int, and
        /// sized to the number of StatisticsChannel names. Auto-scale takes the maximum over all
        /// entries, including channels not drawn in the current pass.
        /// </summary>
        private int[] _maxValues = new int[Enum.GetNames(typeof(StatisticsChannel)).Length];
        private System.Drawing.Imaging.BitmapData _data;
        /// <summary>
        /// Holds the converted copy used when statistics are computed on a converted pixel format.
        /// </summary>
        private IManagedImage _tempImage;

        private IContainer components = null;
        private GLControl m_histogramDrawingControl;
        private TabControl m_tabPageControl;
        private TabPage m_histogramPage;
        private TabPage m_rowColPlotPage;
        private RadioButton m_rowRadioButton;
        private RadioButton m_columnRadioButton;
        private Label m_plotModeLabel;
        private Label m_displayLabel;
        private CheckBox m_blueCheckBox;
        private CheckBox m_greenCheckBox;
        private CheckBox m_redCheckBox;
        private CheckBox m_greyCheckBox;
        private CheckBox m_minCheckBox;
        private CheckBox m_meanCheckBox;
        private CheckBox m_maxCheckBox;
        private Label m_functionLabel;
        private Label m_channelLabel;
        private Label m_label4;
        private Label m_maxLabel;
        private Label m_meanLabel;
        private Label m_rangeLabel;
        private Label m_redMaxValue;
        private Label m_redMinValue;
        private Label m_redMeanValue;
        private Label m_redRangeValue;
        private CheckBox m_redHistogramCheckBox;
        private GroupBox m_optionsGroupBox;
        private Label m_percentLabel;
        private NumericUpDown m_maxPercentUpDown;
        private CheckBox m_AutoScaleCheckBox;
        private Label m_greyMaxValue;
        private Label m_lightnessMaxValue;
        private Label m_saturationMaxValue;
        private Label m_hueMaxValue;
        private Label m_blueMaxValue;
        private Label m_greenMaxValue;
        private Label m_greyMinValue;
        private Label m_lightnessMinValue;
        private Label m_saturationMinValue;
        private Label m_hueMinValue;
        private Label m_blueMinValue;
        private Label m_greenMinValue;
        private Label m_greyMeanValue;
        private Label m_lightnessMeanValue;
        private Label m_saturationMeanValue;
        private Label m_hueMeanValue;
        private Label m_blueMeanValue;
        private Label m_greenMeanValue;
        private Label m_greyRangeValue;
        private Label m_lightnessRangeValue;
        private Label m_saturationRangeValue;
        private Label m_hueRangeValue;
        private Label m_blueRangeValue;
        private Label m_greenRangeValue;
        private CheckBox m_greyHistogramCheckBox;
        private CheckBox m_lightnessHistogramCheckBox;
        private CheckBox m_saturationHistogramCheckBox;
        private CheckBox m_hueHistogramCheckBox;
        private CheckBox m_blueHistogramCheckBox;
        private CheckBox m_greenHistogramCheckBox;
        private GroupBox m_binningGroupBox;
        private RadioButton m_binning12Button;
        private RadioButton m_binning10Button;
        private RadioButton m_binning8or16Button1;

        /// <summary>
        /// Default constructor for HistogramControlInternal
        /// </summary>
        public HistogramControlInternal()
        {
            // Creates the child controls before anything below touches them.
            InitializeComponent();

            if (HistogramDrawingMutex == null)
            {
                HistogramDrawingMutex = new Mutex(false);
            }

            // Starts every statistics label at its zero text.
            IinitializeAllLabels();

            // Enables every channel until a frame's pixel format narrows the set in
            // UpdateCheckBoxes.
            m_imageStatistics.EnableAll();
            // Taken from the empty ManagedImage, so the first real frame with a different format
            // counts as a format change.
            m_previousImageFormat = m_cameraImage.PixelFormat.ToString();

            // Created on the UI thread, so ProgressChanged (and with it all GL calls) is raised
            // back on this thread.
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            // Starts unsignalled, so the worker waits for the first frame or UI change.
            _ImageReadyEvent = new AutoResetEvent(false);

            // Must be true before RunWorkerAsync, or the worker loop would exit at once.
            _keepAlive = true;
            _stopwatch = new Stopwatch();
            // Copies the designer default (checked) into the field.
            _autoScalingEnabled = m_AutoScaleCheckBox.Checked;
            _worker.RunWorkerAsync();

            // Handlers are attached after InitializeComponent, so the designer's initial Checked
            // values do not raise them.
            RegisterUIEvents();
        }

        /// <summary>
        /// Every channel, function and row/column control shares one handler. Any toggle recomputes
        /// the calculation flags and requests a pass.
        /// </summary>
        private void RegisterUIEvents()
        {
            m_greyHistogramCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_redHistogramCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_greenHistogramCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_blueHistogramCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_hueHistogramCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_saturationHistogramCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_lightnessHistogramCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_greyCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_redCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_greenCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_blueCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_maxCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_minCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_meanCheckBox.CheckedChanged += CheckBox_CheckedChanged;
            m_columnRadioButton.CheckedChanged += CheckBox_CheckedChanged;
            m_rowRadioButton.CheckedChanged += CheckBox_CheckedChanged;
        }

        /// <summary>
        /// Ignored while a pass is busy. The flags are then refreshed anyway at the next stage 0
        /// through UpdateRequiredCalculations.
        /// </summary>
        void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!_busy)
            {
                UpdateRequiredCalculations();
                // Requests a redraw of the current frame with the new selection.
                _ImageReadyEvent.Set();
            }
        }

        /// <summary>
        /// Stops the worker loop after its current wait. The event is closed here, so it must not
        /// be used afterwards.
        /// </summary>
        internal void Cleanup()
        {
            _ImageReadyEvent.Close();
            _keepAlive = false;
        }

        /// <summary>
        /// Get updated camera image.
        /// </summary>
        /// <param name="rawimage">The raw camera image</param>
        /// <param name="bitmap">The bitmap of the camera image</param>
        [HandleProcessCorruptedStateExceptions]
        public void UpdateCameraImage(IManagedImage rawimage, Bitmap bitmap)
        {
            // The lock covers the whole if block. The _busy test and the copy therefore cannot
            // interleave with the worker setting _busy at the start of a pass, and frames that
            // arrive during a pass are dropped.
            lock (_imageLock)
            if (!_busy)
            {
                try
                {
                    // Deep copy, so the caller may reuse or release rawimage after this call
                    // returns.
                    m_cameraImage.DeepCopy(rawimage);
                    // Only the reference is kept. The row/column pass reads this bitmap later on
                    // the worker thread.
                    m_cameraImageBitmap = bitmap;
                    // On a new pixel format, the label scale, enabled channels and label texture
                    // are rebuilt before the format string is updated.
                    if (IsPixelFormatChanged())
                    {
                        UpdateCurrentMaxPixelValue(m_cameraImage);
                        UpdateCheckBoxes();
                        UpdateLabels();
                        // Recorded last, so a failure in the steps above leaves the format marked
                        // as changed for the next frame.
                        m_previousImageFormat = m_cameraImage.PixelFormat.ToString();
                    }
                    // Wakes the worker. Any exception above is swallowed, the frame is dropped and
                    // no pass is requested.
                    _ImageReadyEvent.Set();
                }
                catch (Exception)
                {
                }
            }
        }

        #region Background Worker Thread
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Worker-thread loop. Each wake-up runs at most one pass: it reports stage 0, optionally
        /// computes column or row statistics and reports stage 10, optionally computes histogram
        /// statistics and reports stage 20, then reports stage 100. The attribute lets the catch
        /// blocks in this method receive corrupted-state exceptions on the .NET Framework.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (_keepAlive)
            {
                // Blocks until a frame, a checkbox change or a label update sets the event.
                _ImageReadyEvent.WaitOne();

                try
                {
                    // Throttle: a wake-up within 300 ms of the previous pass's start is consumed
                    // without drawing, and the loop waits for the next signal.
                    if (_stopwatch.IsRunning && _stopwatch.ElapsedMilliseconds < 300)
                    {
                        Thread.Sleep(10);
                        continue;
                    }

                    // The entire pass runs inside the SingleGlobalInstance scope, which is
                    // disposed when the pass ends.
                    using (new SingleGlobalInstance(1000))
                    {
                        // Taken under the same lock as UpdateCameraImage, so no frame copy can
                        // start after this point until _busy is cleared.
                        lock (_imageLock)
                        {
                            _busy = true;
                        }
                        // Restarted at the start of each pass, so the 300 ms throttle is measured
                        // from pass start.
                        _stopwatch.Restart();

                        BackgroundWorker worker = sender as BackgroundWorker;
                        // Posts stage 0 to the UI thread. Stages run there in the order reported,
                        // while the worker continues computing.
                        worker.ReportProgress(0);

                        // Pixel access goes through LockBitmap between LockBits and UnlockBits.
                        _lockBitmap = new LockBitmap(m_cameraImageBitmap);
                        _lockBitmap.LockBits();

                        // Column mode gives one data point per image column, summarising all the
                        // rows in that column.
                        if (_doRowColCalculation && _performColStatCalculation)
                        {
                            RowColStats rowColCalculationResult = new RowColStats();

                            // Fresh records per column. Each collects min, max and running total
                            // for one channel across the column.
                            for (int x = 0; x < m_cameraImage.Width; x++)
                            {
                                SingleChannelRecord currRedVal = new SingleChannelRecord();
                                SingleChannelRecord currBlueVal = new SingleChannelRecord();
                                SingleChannelRecord currGreenVal = new SingleChannelRecord();
                                SingleChannelRecord currGreyVal = new SingleChannelRecord();

                                // Rows are read in parallel. The four records are shared across
                                // threads, so UpdateChannelRecord locks each one.
                                Parallel.For(0, (int)m_cameraImage.Height, (y) =>
                                {
                                    try
                                    {
                                        // A failing pixel read skips only that pixel; its values
                                        // are missing from the column's min, max and total.
                                        Color currentPixel = _lockBitmap.GetPixel(x, (int)y);

                                        UpdateChannelRecord(currRedVal, currentPixel.R);
                                        UpdateChannelRecord(currGreenVal, currentPixel.G);
                                        UpdateChannelRecord(currBlueVal, currentPixel.B);
                                        // Grey is derived from the same pixel with the fixed
                                        // weights in GetGreyValue.
                                        UpdateChannelRecord(currGreyVal, GetGreyValue(currentPixel));
                                    }
                                    catch (Exception)
                                    {
                                    }
                                });

                                // Only channels selected at the last UpdateRequiredCalculations
                                // get a list entry. Each enabled list ends with one entry per
                                // column.
                                if (_red)
                                    AddRecordToChannelStats(rowColCalculationResult.Red, currRedVal, (uint)m_cameraImage.Height);
                                if (_green)
                                    AddRecordToChannelStats(rowColCalculationResult.Green, currGreenVal, (uint)m_cameraImage.Height);
                                if (_blue)
                                    AddRecordToChannelStats(rowColCalculationResult.Blue, currBlueVal, (uint)m_cameraImage.Height);
                                if (_grey)
                                    AddRecordToChannelStats(rowColCalculationResult.Grey, currGreyVal, (uint)m_cameraImage.Height);
                            }
                            // Passes the per-column lists to the UI thread as UserState for stage
                            // 10.
                            worker.ReportProgress(10, rowColCalculationResult);
                        }

                        // Row mode mirrors the column case. Here x walks rows and y walks columns,
                        // which is why GetPixel receives (y, x).
                        if (_doRowColCalculation && _performRowStatCalculation)
                        {
                            RowColStats rowColCalculationResult = new RowColStats();

                            // The outer loop runs once per image row.
                            for (int x = 0; x < m_cameraImage.Height; x++)
                            {
                                SingleChannelRecord currRedVal = new SingleChannelRecord();
                                SingleChannelRecord currBlueVal = new SingleChannelRecord();
                                SingleChannelRecord currGreenVal = new SingleChannelRecord();
                                SingleChannelRecord currGreyVal = new SingleChannelRecord();

                                Parallel.For(0, (int)m_cameraImage.Width, (y) =>
                                {
                                    try
                                    {
                                        // Column index first, then row index.
                                        Color currentPixel = _lockBitmap.GetPixel((int)y, x);

                                        UpdateChannelRecord(currRedVal, currentPixel.R);
                                        UpdateChannelRecord(currGreenVal, currentPixel.G);
                                        UpdateChannelRecord(currBlueVal, currentPixel.B);
                                        UpdateChannelRecord(currGreyVal, GetGreyValue(currentPixel));
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Warn(string.Format("UpdateChanelRecord Error: {0}", ex.Message));
                                    }
                                });

                                // The mean divisor is the image width, the number of pixels in one
                                // row.
                                if (_red)
                                    AddRecordToChannelStats(rowColCalculationResult.Red, currRedVal, (uint)m_cameraImage.Width);
                                if (_green)
                                    AddRecordToChannelStats(rowColCalculationResult.Green, currGreenVal, (uint)m_cameraImage.Width);
                                if (_blue)
                                    AddRecordToChannelStats(rowColCalculationResult.Blue, currBlueVal, (uint)m_cameraImage.Width);
                                if (_grey)
                                    AddRecordToChannelStats(rowColCalculationResult.Grey, currGreyVal, (uint)m_cameraImage.Width);
                            }
                            // Both row and column passes report stage 10.
                            // UpdateRequiredCalculations sets at most one of the two mode flags.
                            worker.ReportProgress(10, rowColCalculationResult);
                        }

                        // Releases the bitmap before the histogram step, which works on
                        // m_cameraImage instead.
                        _lockBitmap.UnlockBits();

                        // Histogram statistics come from the ManagedImage, not from the bitmap.
                        if (_doHistogramCalculation)
                        {
                            try
                            {
                                // For the listed formats, statistics are computed on a copy
                                // converted to another format. All other formats are measured
                                // directly.
                                if (m_cameraImage.PixelFormat == (PixelFormatEnums)4 ||
                                    m_cameraImage.PixelFormat == (PixelFormatEnums)8 ||
                                    m_cameraImage.PixelFormat == (PixelFormatEnums)3 ||
                                    m_cameraImage.PixelFormat == (PixelFormatEnums)7 ||
                                    m_cameraImage.PixelFormat == (PixelFormatEnums)16 ||
                                    m_cameraImage.PixelFormat == (PixelFormatEnums)17 ||
                                    m_cameraImage.PixelFormat == (PixelFormatEnums)18)
                                {
                                    _tempImage = new ManagedImage();
                                    // Convert returns the image that is measured. It replaces the
                                    // instance created on the line above.
                                    _tempImage = m_cameraImage.Convert((PixelFormatEnums)54);
                                    _tempImage.CalculateStatistics(m_imageStatistics);
                                    // The converted copy is released as soon as m_imageStatistics
                                    // is filled.
                                    _tempImage.Dispose();
                                }
                                else
                                {
                                    m_cameraImage.CalculateStatistics(m_imageStatistics);
                                }
                                // Stage 20 is reported only when statistics were computed; on
                                // failure no histogram lines or labels are drawn.
                                worker.ReportProgress(20);
                            }
                            catch (Exception ex)
                            {
                                log.Warn(string.Format("CalculateStatistics error: {0}", ex.Message));
                            }
                        }
                        // Stage 100 swaps buffers and clears _busy on the UI thread, so new frames
                        // are accepted only after the pass is shown.
                        worker.ReportProgress(100);
                    }
                }
                catch (Exception ex)
                {
                    // An exception outside the inner handlers ends the pass without stage 100, so
                    // _busy is cleared here instead.
                    _busy = false;
                }
            }
        }

        /// <summary>
        /// Integer-weighted grey in 0..255 with weights 3:6:1 for R:G:B, truncated. Example: R=100,
        /// G=200, B=50 gives (50 + 1200 + 300) / 10 = 155.
        /// </summary>
        private uint GetGreyValue(Color currentPixel)
        {
            // general algorithm
            return (uint)((currentPixel.B + currentPixel.G * 6 + currentPixel.R * 3) / 10);
        }

        // .net BackgroundWorker event, let it clear the canvas, draw diagram and update textures. 
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, where the GL context lives. The stage number chooses which
            // drawing step to perform.
            switch (e.ProgressPercentage)
            {
                // Stage 0 starts a frame: white clear, label texture, grid, then a refresh of the
                // calculation flags from the current UI state.
                case 0:
                    {
                        // The GL context must be current on this thread before any GL call in the
                        // later stages.
                        m_histogramDrawingControl.MakeCurrent();
                        
                        CleanUpHistogram();
                        DrawLabels();
                        DrawBackgroundGrid();
                        UpdateRequiredCalculations();

                        break;
                    }

                // Stage 10 draws the row or column curves that the worker passed as UserState.
                case 10:
                    {
                        if (_doRowColCalculation)
                        {
                            RowColStats result = e.UserState as RowColStats;
                            DrawDiagramForRowColStats(result);
                        }
                        break;
                    }
                // Stage 20 draws the histogram curves and fills the statistics labels from
                // m_imageStatistics.
                case 20:
                    {
                        if (_doHistogramCalculation)
                        {
                            UpdateGraphicsForHistogramStates();
                            UpdateHistogramChannelLabels();
                        }
                        break;
                    }

                // Stage 100 presents the finished frame and reopens the control to new frames and
                // checkbox changes.
                case 100:
                    {
                        m_histogramDrawingControl.SwapBuffers();
                        _busy = false;
                        break;
                    }
            }
        }
        #endregion

        #region UpdateData
        /// <summary>
        /// Turns the current tab and checkbox state into the worker's calculation flags. Only the
        /// selected tab's calculation is switched on; the other is switched off.
        /// </summary>
        private void UpdateRequiredCalculations()
        {
            if (m_tabPageControl.SelectedTab == m_rowColPlotPage)
            {
                _doHistogramCalculation = false;
                // The row/column plot needs at least one channel and at least one of max, min or
                // mean; otherwise the flags below are left as they are.
                if ((m_greyCheckBox.Checked ||
                    m_redCheckBox.Checked ||
                    m_greenCheckBox.Checked ||
                    m_blueCheckBox.Checked) &&
                    (m_maxCheckBox.Checked ||
                     m_minCheckBox.Checked ||
                     m_meanCheckBox.Checked))
                {
                    _doRowColCalculation = true;
                    if (m_redCheckBox.Checked) _red = true; else _red = false;
                    if (m_greenCheckBox.Checked) _green = true; else _green = false;
                    if (m_blueCheckBox.Checked) _blue = true; else _blue = false;
                    if (m_greyCheckBox.Checked) _grey = true; else _grey = false;

                    // Column and row modes exclude each other, so exactly one of the two perform
                    // flags is set.
                    if (m_columnRadioButton.Checked)
                    {
                        _performColStatCalculation = true;
                        _performRowStatCalculation = false;
                    }
                    else
                    {
                        _performColStatCalculation = false;
                        _performRowStatCalculation = true;
                    }
                }
            }
            else if (m_tabPageControl.SelectedTab == m_histogramPage)
            {
                _doRowColCalculation = false;
                // Any histogram channel checkbox enables the statistics calculation. Which lines
                // are drawn is decided again per checkbox at drawing time.
                if (m_greyHistogramCheckBox.Checked ||
                    m_redHistogramCheckBox.Checked ||
                    m_greenHistogramCheckBox.Checked ||
                    m_blueHistogramCheckBox.Checked ||
                    m_hueHistogramCheckBox.Checked ||
                    m_saturationHistogramCheckBox.Checked ||
                    m_lightnessHistogramCheckBox.Checked)
                {
                    _doHistogramCalculation = true;
                }
            }
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Plots one row/column value. x is the index as a fraction of the list length, and y is
        /// inverted because the ortho projection puts y = 0 at the top; both are scaled into the
        /// 0.9 diagram. Example: index 5 of 10 with value 51 gives x = 0.5 * 0.9 = 0.45 and y = (1
        /// - 51/255) * 0.9 = 0.72.
        /// </summary>
        private void DrawCurrentValueOnTheCanvas(ref ArrayList statsDataArray, int index)
        {
            float currentXPosition = (index) * (1.0f / statsDataArray.Count);
            float currentValue = (float)statsDataArray[index];
            float currentYPosition = 1f - currentValue * (1.0f / MAX_RANGE_VALUE);
            GL.Vertex2(currentXPosition * DIAGRAM_IMAGE_SCALE, currentYPosition * DIAGRAM_IMAGE_SCALE);
        }

        /// <summary>
        /// Resets the model-view matrix to a unit canvas with y running downward. It then moves the
        /// origin by 0.05 on both axes, so the 0..0.9 diagram sits in 0.05..0.95.
        /// </summary>
        private void CenterCurrentCanvas()
        {
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
            // Left 0, right 1, bottom 1, top 0: y grows downward, matching the bitmap label
            // layout.
            GL.Ortho(0, 1.0, 1.0, 0.0, 0.0, 1.0f);

            GL.Translate(0.050, 0.050, 0.00);
        }

        /// <summary>
        /// Thick axis line along the bottom of the diagram at y = 0.9.
        /// </summary>
        private void DrawBottomLine(Color lineColor)
        {
            GL.Color3(lineColor);
            GL.LineWidth(2);

            GL.Begin(PrimitiveType.Lines);
            {
                GL.Vertex2(0, DIAGRAM_IMAGE_SCALE);
                GL.Vertex2(DIAGRAM_IMAGE_SCALE, DIAGRAM_IMAGE_SCALE);
            }
            GL.End();
        }

        /// <summary>
        /// Nine vertical grid lines at x = 0.09, 0.18, ..., 0.81. The Lines primitive opened here
        /// is closed by DrawHorizontalLines, so the two must be called back to back in that order.
        /// </summary>
        private void DrawVerticalLines(Color lineColor)
        {
            GL.Color3(lineColor);
            GL.LineWidth(0.5f);

            GL.Begin(PrimitiveType.Lines);
            {
                for (int i = 1; i < NUM_OF_GRID_PARTITIONS; i++)
                {
                    // One tenth of the diagram width; scaled by 0.9, so line i sits at i * 0.09.
                    float partitionLength = 1.0f / NUM_OF_GRID_PARTITIONS;
                    GL.Vertex2(i * partitionLength * DIAGRAM_IMAGE_SCALE, 0);
                    GL.Vertex2(i * partitionLength * DIAGRAM_IMAGE_SCALE, DIAGRAM_IMAGE_SCALE);
                }
            }
        }
        #endregion

        #region UserInterface
        /// <summary>
        /// White background for each pass. Texturing is switched off so the clear is not tied to
        /// the label texture state.
        /// </summary>
        private void CleanUpHistogram()
        {
            GL.Disable(EnableCap.Texture2D);
            GL.ClearColor(Color.White);
            GL.Clear(ClearBufferMask.ColorBufferBit);
        }

        /// <summary>
        /// Sets all seven channel rows (grey, red, green, blue, hue, saturation, lightness) to the
        /// zero texts.
        /// </summary>
        private void IinitializeAllLabels()
        {
            ResetLabelsForHistogramStates(m_greyRangeValue, m_greyMeanValue, m_greyMaxValue, m_greyMinValue);
            ResetLabelsForHistogramStates(m_redRangeValue, m_redMeanValue, m_redMaxValue, m_redMinValue);
            ResetLabelsForHistogramStates(m_greenRangeValue, m_greenMeanValue, m_greenMaxValue, m_greenMinValue);
            ResetLabelsForHistogramStates(m_blueRangeValue, m_blueMeanValue, m_blueMaxValue, m_blueMinValue);
            ResetLabelsForHistogramStates(m_hueRangeValue, m_hueMeanValue, m_hueMaxValue, m_hueMinValue);
            ResetLabelsForHistogramStates(m_saturationRangeValue, m_saturationMeanValue, m_saturationMaxValue, m_saturationMinValue);
            ResetLabelsForHistogramStates(m_lightnessRangeValue, m_lightnessMeanValue, m_lightnessMaxValue, m_lightnessMinValue);
        }

        /// <summary>
        /// Mono16 uses a 0..65536 label scale and every other format 0..256. Only the axis numbers
        /// depend on this.
        /// </summary>
        private void UpdateCurrentMaxPixelValue(ManagedImage image)
        {
            if (image.PixelFormat == PixelFormatEnums.Mono16)
            {
                m_currentMaxPixelValue = MAX_MONO16_PIXEL_VALUE;
            }
            else
            {
                m_currentMaxPixelValue = MAX_NORMAL_PIXEL_VALUE;
            }
        }

        /// <summary>
        /// Compared by string form of the enum, against the value stored after the last format
        /// change.
        /// </summary>
        private bool IsPixelFormatChanged()
        {
            return !m_previousImageFormat.Equals(m_cameraImage.PixelFormat.ToString());
        }

        #endregion

        #region Event Handler
        /// <summary>
        /// Runs once the GL control exists. It builds the first label texture and sets the
        /// viewport, with the worker wake-up suppressed while doing so.
        /// </summary>
        private void HistogramDrawingControl_Load(object sender, EventArgs e)
        {
            // Set around UpdateLabels, so DrawHistogramLabelsOnGraphics does not signal the worker
            // during load.
            _controlIsLoading = true;
            UpdateLabels();
            AdjustViewport();
            _controlIsLoading = false;
        }
        #endregion

        #region Update diagram
        /// <summary>
        /// Chooses which channel controls a pixel format supports. Checking or unchecking boxes
        /// here raises CheckBox_CheckedChanged, and AutoResetEvent collapses the resulting Set
        /// calls into one pass.
        /// </summary>
        private void UpdateCheckBoxes()
        {
            switch (m_cameraImage.PixelFormat)
            {
                // Mono8 and Mono16 offer only the grey channel.
                case PixelFormatEnums.Mono8:
                case PixelFormatEnums.Mono16:
                    {
                        EnableGreyChannelOnly();
                        break;
                    }
                // These format values enable and check all seven channels.
                case (PixelFormatEnums)3:
                case (PixelFormatEnums)4:
                case (PixelFormatEnums)7:
                case (PixelFormatEnums)8:
                case (PixelFormatEnums)16:
                case (PixelFormatEnums)17:
                case (PixelFormatEnums)18:
                case (PixelFormatEnums)27:
                case (PixelFormatEnums)28:
                case (PixelFormatEnums)54:
                case (PixelFormatEnums)61:
                case (PixelFormatEnums)71:
                case (PixelFormatEnums)225:
                case (PixelFormatEnums)226:
                    {
                        EnableAllChannel();
                        CheckAllChannelCheckbox();
                        break;
                    }
                // Any other format disables every channel and shows N/A in every statistics label.
                default:
                    {
                        UncheckAllChannelCheckbox();
                        DisableAllChannel();
                        break;
                    }
            }
        }

        /// <summary>
        /// Clears and disables everything first, which also calls DisableAll on the statistics.
        /// EnableGreyOnly must therefore follow, or grey would be disabled again.
        /// </summary>
        private void EnableGreyChannelOnly()
        {
            UncheckAllChannelCheckbox();
            DisableAllChannel();
            m_imageStatistics.EnableGreyOnly();
            m_greyCheckBox.Enabled = true;
            m_greyHistogramCheckBox.Enabled = true;
            // Grey switches from N/A back to zero texts; the other channels stay N/A.
            ResetLabelsForHistogramStates(m_greyRangeValue, m_greyMeanValue, m_greyMaxValue, m_greyMinValue);
            m_greyHistogramCheckBox.Checked = true;
        }

        /// <summary>
        /// Enables the controls and statistics for all channels without changing label texts; the
        /// next stage 20 overwrites them.
        /// </summary>
        private void EnableAllChannel()
        {
            m_imageStatistics.EnableAll();
            m_greyCheckBox.Enabled = true;
            m_redCheckBox.Enabled = true;
            m_greenCheckBox.Enabled = true;
            m_blueCheckBox.Enabled = true;
            m_greyHistogramCheckBox.Enabled = true;
            m_redHistogramCheckBox.Enabled = true;
            m_greenHistogramCheckBox.Enabled = true;
            m_blueHistogramCheckBox.Enabled = true;
            m_hueHistogramCheckBox.Enabled = true;
            m_saturationHistogramCheckBox.Enabled = true;
            m_lightnessHistogramCheckBox.Enabled = true;
        }

        /// <summary>
        /// Disables every channel in the statistics object and the UI, and shows N/A in all channel
        /// label rows.
        /// </summary>
        private void DisableAllChannel()
        {
            m_imageStatistics.DisableAll();
            m_greyCheckBox.Enabled = false;
            m_redCheckBox.Enabled = false;
            m_greenCheckBox.Enabled = false;
            m_blueCheckBox.Enabled = false;
            m_greyHistogramCheckBox.Enabled = false;
            m_redHistogramCheckBox.Enabled = false;
            m_greenHistogramCheckBox.Enabled = false;
            m_blueHistogramCheckBox.Enabled = false;
            m_hueHistogramCheckBox.Enabled = false;
            m_saturationHistogramCheckBox.Enabled = false;
            m_lightnessHistogramCheckBox.Enabled = false;

            // N/A also stops the per-channel label updaters from touching these rows, because they
            // only write when the checkbox is enabled.
            DisableLabelsForHistogramStates(m_greyRangeValue, m_greyMeanValue, m_greyMaxValue, m_greyMinValue);
            DisableLabelsForHistogramStates(m_redRangeValue, m_redMeanValue, m_redMaxValue, m_redMinValue);
            DisableLabelsForHistogramStates(m_greenRangeValue, m_greenMeanValue, m_greenMaxValue, m_greenMinValue);
            DisableLabelsForHistogramStates(m_blueRangeValue, m_blueMeanValue, m_blueMaxValue, m_blueMinValue);
            DisableLabelsForHistogramStates(m_hueRangeValue, m_hueMeanValue, m_hueMaxValue, m_hueMinValue);
            DisableLabelsForHistogramStates(m_saturationRangeValue, m_saturationMeanValue, m_saturationMaxValue, m_saturationMinValue);
            DisableLabelsForHistogramStates(m_lightnessRangeValue, m_lightnessMeanValue, m_lightnessMaxValue, m_lightnessMinValue);
        }

        /// <summary>
        /// Unchecks every row/column and histogram channel box; the function boxes (max, min, mean)
        /// are left alone.
        /// </summary>
        private void UncheckAllChannelCheckbox()
        {
            m_greyCheckBox.Checked = false;
            m_redCheckBox.Checked = false;
            m_greenCheckBox.Checked = false;
            m_blueCheckBox.Checked = false;
            m_greyHistogramCheckBox.Checked = false;
            m_redHistogramCheckBox.Checked = false;
            m_greenHistogramCheckBox.Checked = false;
            m_blueHistogramCheckBox.Checked = false;
            m_hueHistogramCheckBox.Checked = false;
            m_saturationHistogramCheckBox.Checked = false;
            m_lightnessHistogramCheckBox.Checked = false;
        }

        /// <summary>
        /// Checks every row/column and histogram channel box; the function boxes are left alone.
        /// </summary>
        private void CheckAllChannelCheckbox()
        {
            m_greyCheckBox.Checked = true;
            m_redCheckBox.Checked = true;
            m_greenCheckBox.Checked = true;
            m_blueCheckBox.Checked = true;
            m_greyHistogramCheckBox.Checked = true;
            m_redHistogramCheckBox.Checked = true;
            m_greenHistogramCheckBox.Checked = true;
            m_blueHistogramCheckBox.Checked = true;
            m_hueHistogramCheckBox.Checked = true;
            m_saturationHistogramCheckBox.Checked = true;
            m_lightnessHistogramCheckBox.Checked = true;
        }
        #endregion

        #region Labels
        /// <summary>
        /// Redraws the axis numbers for the selected tab into m_labelsBitmap, then uploads the
        /// bitmap to the GL label texture.
        /// </summary>
        private void UpdateLabels()
        {
            // Cleared to white, the same color as the canvas background.
            Graphics labelGraphics = Graphics.FromImage(m_labelsBitmap);
            labelGraphics.Clear(Color.White);

            // The histogram tab has a percentage y-axis and pixel-value x-axis; the other tab has
            // pixel-value y-axis and column or row positions on x.
            if (m_tabPageControl.SelectedTab == m_histogramPage)
            {
                DrawHistogramLabelsOnGraphics(labelGraphics);
            }
            else
            {
                DrawColumnRowPlotLabelsOnGraphics(labelGraphics);
            }
            // Must follow the drawing, or the texture would show the previous labels.
            UpdateTexture();
        }

        /// <summary>
        /// Creates the label texture on first use, uploads the current label bitmap into it, and
        /// sets linear filtering. Exceptions are swallowed, and the attribute extends that to
        /// corrupted-state exceptions.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void UpdateTexture()
        {
            try
            {
                GL.Enable(EnableCap.Texture2D);
                GL.Hint(HintTarget.PerspectiveCorrectionHint,
                HintMode.Nicest);

                // Zero means no texture exists yet; later calls reuse the same texture name.
                if (m_texture == 0)
                {
                    m_texture = GL.GenTexture();
                }
                GL.BindTexture(TextureTarget.Texture2D, m_texture);

                // Upload happens while the texture is bound, so the data goes into m_texture.
                GetTextureFromBitmapData();

                GL.TexParameter(TextureTarget.Texture2D,
                    TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
                GL.TexParameter(TextureTarget.Texture2D,
                    TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uploads the whole 1000x500 label bitmap as an RGBA texture.
        /// </summary>
        private void GetTextureFromBitmapData()
        {
            // Format32bppArgb stores bytes as B, G, R, A in memory, which matches the
            // Bgra/UnsignedByte source format used below.
            _data = m_labelsBitmap.LockBits(
            new Rectangle(0, 0, m_labelsBitmap.Width, m_labelsBitmap.Height),
            ImageLockMode.ReadOnly,
            System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Reads straight from Scan0, so this call must run before UnlockBits releases the
            // pixel buffer.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba,
                _data.Width, _data.Height, 0,
                OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, _data.Scan0);

            m_labelsBitmap.UnlockBits(_data);
        }

        /// <summary>
        /// Row/column axis labels in label-bitmap pixels. The left axis shows pixel values from the
        /// current maximum down to 0; the bottom axis shows column or row positions.
        /// </summary>
        private void DrawColumnRowPlotLabelsOnGraphics(Graphics labelGraphics)
        {
            // row column plot
            // draw vertical row pixel value labels
            float partitionLength = 1.0f / NUM_OF_GRID_PARTITIONS;
            // Eleven labels, top to bottom, at y = 450 * 0.1 * i + 17, i.e. 17, 62, ... 467.
            // Example with max 256: i = 1 gives 256 - 25.6, truncated to 230.
            for (int i = 0; i <= NUM_OF_GRID_PARTITIONS; i++)
            {
                float xPosition = 0;
                // Only the 256 scale is indented by 10 pixels; the Mono16 scale starts at x = 0.
                if (m_currentMaxPixelValue == MAX_NORMAL_PIXEL_VALUE)
                {
                    xPosition += VERTICAL_LAEBL_PADDED_LEFT;
                }

                float rangeSpace = m_labelsBitmap.Height * DIAGRAM_IMAGE_SCALE;
                float yPosition = rangeSpace * partitionLength * i + VERTICAL_LAEBL_PADDED_TOP;
                int legendNumber = (int)(m_currentMaxPixelValue - m_currentMaxPixelValue * partitionLength * i);

                labelGraphics.DrawString(legendNumber.ToString(), m_textFont, Brushes.Black, xPosition, yPosition);
            }

            // draw horizontal row pixel value labels
            for (int i = 1; i <= NUM_OF_GRID_PARTITIONS; i++)
            {
                // Ten labels at x = 90, 180, ... 900, along the bottom of the bitmap at y = 480.
                float rangeSpace = m_labelsBitmap.Width * DIAGRAM_IMAGE_SCALE;
                float xPosition = rangeSpace * i * partitionLength;
                float yPosition = m_labelsBitmap.Height - HORIZONTAL_LABEL_PADDED_BOTTOM;
                int legendNumber = 0;
                // Column mode labels with image width fractions, row mode with height. Example:
                // width 640 gives 64, 128, ... 640.
                if (m_columnRadioButton.Checked)
                {
                    legendNumber = (int)(m_cameraImage.Width * partitionLength * i);
                }
                else
                {
                    legendNumber = (int)(m_cameraImage.Height * partitionLength * i);
                }

                labelGraphics.DrawString(legendNumber.ToString(), m_textFont, Brushes.Black, xPosition, yPosition);
            }
        }

        /// <summary>
        /// Histogram axis labels. The y-axis shows percentages up to the Max Percent value; the
        /// x-axis shows pixel values from 0 to the current maximum. The method ends by waking the
        /// worker, so a changed scale is redrawn with data.
        /// </summary>
        private void DrawHistogramLabelsOnGraphics(Graphics labelGraphics)
        {
            // histogram
            // draw vertical histogram percentage labels
            float partitionLength = (float)((Convert.ToDouble(m_maxPercentUpDown.Value) / 100.0f) / NUM_OF_GRID_PARTITIONS);
            // Nine percentage labels, i = 1..9, measured from the bottom of the bitmap. Example at
            // 100%: rangeSpace = 450, offset 35, so y = 45i + 35 and the labels read 10%, 20%, ...
            // 90%.
            for (int i = 1; i < NUM_OF_GRID_PARTITIONS; i++)
            {
                float xPosition = VERTICAL_LAEBL_PADDED_LEFT;
                // Stretches the axis by 100 / Max Percent so the labels follow the GL scaling in
                // AdjustCanvasToCurrentPercentage. At 50%, rangeSpace is 900.
                float rangeSpace = m_labelsBitmap.Height * ((100.0f / Convert.ToInt32(m_maxPercentUpDown.Value))) * DIAGRAM_IMAGE_SCALE;
                // The extra offset shrinks with Max Percent and uses integer division. At 50%, 35
                // * 50 / 100 = 17, so y = 900 * 0.05 * i + 17 = 45i + 17.
                float yPosition = rangeSpace * partitionLength * i + 35 * Convert.ToInt32(m_maxPercentUpDown.Value) / 100;
                // Label value as a fraction of one: Max Percent / 1000 * i. At 50%, 0.05 * i,
                // shown as 5%, 10%, ... 45%.
                float legendNumber = (float)((Convert.ToDouble(m_maxPercentUpDown.Value) / 100.0f / 10) * i);

                // Drawn at Height - y, because the bitmap's y grows downward while the percentages
                // grow upward.
                labelGraphics.DrawString(string.Format("{0:0.#%}", legendNumber), m_textFont, Brushes.Black, xPosition, m_labelsBitmap.Height - yPosition);
            }


            // draw horizontal histogram pixel value labels
            partitionLength = 0.1f;
            // Eleven pixel-value labels at x = 90i + 40. Example with max 256: i = 1 gives 25 and
            // i = 5 gives 128.
            for (int i = 0; i <= NUM_OF_GRID_PARTITIONS; i++)
            {
                float rangeSpace = m_labelsBitmap.Width * DIAGRAM_IMAGE_SCALE;
                float xPosition = rangeSpace * i * partitionLength + HORIZONTAL_LABEL_PADDED_LEFT;
                float yPosition = m_labelsBitmap.Height - HORIZONTAL_LABEL_PADDED_BOTTOM;
                int legendNumber = (int)(m_currentMaxPixelValue * partitionLength * i);

                labelGraphics.DrawString(legendNumber.ToString(), m_textFont, Brushes.Black, xPosition, yPosition);
            }

            // Skipped during load. Otherwise any label redraw, including a Max Percent change,
            // requests a new pass.
            if (!_controlIsLoading)
            {
                _ImageReadyEvent.Set();
            }
        }
        #endregion

        #region Histogram stuff
        /// <summary>
        /// Draws each checked histogram channel in its own color and records each channel's peak
        /// bin percentage. With auto-scale on, it then sets Max Percent to the highest peak plus 5,
        /// capped at 100.
        /// </summary>
        private void UpdateGraphicsForHistogramStates()
        {
            if (m_greyHistogramCheckBox.Checked)
            {
                _maxValues[((int)StatisticsChannel.GREY)] = DrawLineForHistogramStates(StatisticsChannel.GREY, Color.Gray);
            }
            if (m_redHistogramCheckBox.Checked)
            {
                _maxValues[((int)StatisticsChannel.RED)] = DrawLineForHistogramStates(StatisticsChannel.RED, Color.Red);
            }
            if (m_greenHistogramCheckBox.Checked)
            {
                _maxValues[((int)StatisticsChannel.GREEN)] = DrawLineForHistogramStates(StatisticsChannel.GREEN, Color.LawnGreen);
            }
            if (m_blueHistogramCheckBox.Checked)
            {
                _maxValues[((int)StatisticsChannel.BLUE)] = DrawLineForHistogramStates(StatisticsChannel.BLUE, Color.Blue);
            }
            if (m_hueHistogramCheckBox.Checked)
            {
                _maxValues[((int)StatisticsChannel.HUE)] = DrawLineForHistogramStates(StatisticsChannel.HUE, Color.Orange);
            }
            if (m_saturationHistogramCheckBox.Checked)
            {
                _maxValues[((int)StatisticsChannel.SATURATION)] = DrawLineForHistogramStates(StatisticsChannel.SATURATION, Color.Cyan);
            }
            if (m_lightnessHistogramCheckBox.Checked)
            {
                _maxValues[((int)StatisticsChannel.LIGHTNESS)] = DrawLineForHistogramStates(StatisticsChannel.LIGHTNESS, Color.Violet);
            }

            // Reads _maxValues across all channels, so peaks stored in earlier passes also count.
            if (_autoScalingEnabled)
            {
                int currentMax = _maxValues[((int)StatisticsChannel.GREY)];
                for (int i = 0; i < _maxValues.Length; i++)
                {
                    if (currentMax < _maxValues[i])
                    {
                        currentMax = _maxValues[i];
                    }
                }

                // Example: a 12% peak sets Max Percent to 17; a 97% peak would give 102 and is
                // capped at 100.
                if (currentMax + 5 > 100)
                {
                    // Changing the value raises MaxPercentUpDown_ValueChanged, which relabels and
                    // wakes the worker for another pass at the new scale.
                    m_maxPercentUpDown.Value = 100;
                }
                else
                {
                    m_maxPercentUpDown.Value = currentMax + 5;
                }
            }
        }

        /// <summary>
        /// Refreshes the four statistics labels for each of the seven channels.
        /// </summary>
        private void UpdateHistogramChannelLabels()
        {
            UpdateGreyChannelHistogramLabels();
            UpdateRedChannelHistogramLabels();
            UpdateGreenChannelHistogramLabels();
            UpdateBlueChannelHistogramLabels();
            UpdateHueChannelHistogramLabels();
            UpdateSaturationChannelHistogramLabels();
            UpdateLightnessChannelHistogramLabels();
        }

        /// <summary>
        /// Disabled channels keep their N/A text; enabled ones show statistics when checked and
        /// zero texts when not. The six sibling methods below follow the same rule.
        /// </summary>
        private void UpdateLightnessChannelHistogramLabels()
        {
            if (m_lightnessHistogramCheckBox.Enabled)
            {
                if (m_lightnessHistogramCheckBox.Checked)
                {
                    UpdateLabelsForHistogramStates(StatisticsChannel.LIGHTNESS, m_lightnessRangeValue, m_lightnessMeanValue, m_lightnessMaxValue, m_lightnessMinValue);
                }
                else
                {
                    ResetLabelsForHistogramStates(m_lightnessRangeValue, m_lightnessMeanValue, m_lightnessMaxValue, m_lightnessMinValue);
                }
            }
        }

        private void UpdateSaturationChannelHistogramLabels()
        {
            if (m_saturationHistogramCheckBox.Enabled)
            {
                if (m_saturationHistogramCheckBox.Checked)
                {
                    UpdateLabelsForHistogramStates(StatisticsChannel.SATURATION, m_saturationRangeValue, m_saturationMeanValue, m_saturationMaxValue, m_saturationMinValue);
                }
                else
                {
                    ResetLabelsForHistogramStates(m_saturationRangeValue, m_saturationMeanValue, m_saturationMaxValue, m_saturationMinValue);
                }
            }
        }

        private void UpdateHueChannelHistogramLabels()
        {
            if (m_hueHistogramCheckBox.Enabled)
            {
                if (m_hueHistogramCheckBox.Checked)
                {
                    UpdateLabelsForHistogramStates(StatisticsChannel.HUE, m_hueRangeValue, m_hueMeanValue, m_hueMaxValue, m_hueMinValue);
                }
                else
                {
                    ResetLabelsForHistogramStates(m_hueRangeValue, m_hueMeanValue, m_hueMaxValue, m_hueMinValue);
                }
            }
        }

        private void UpdateBlueChannelHistogramLabels()
        {
            if (m_blueHistogramCheckBox.Enabled)
            {
                if (m_blueHistogramCheckBox.Checked)
                {
                    UpdateLabelsForHistogramStates(StatisticsChannel.BLUE, m_blueRangeValue, m_blueMeanValue, m_blueMaxValue, m_blueMinValue);
                }
                else
                {
                    ResetLabelsForHistogramStates(m_blueRangeValue, m_blueMeanValue, m_blueMaxValue, m_blueMinValue);
                }
            }
        }

        private void UpdateGreenChannelHistogramLabels()
        {
            if (m_greenHistogramCheckBox.Enabled)
            {
                if (m_greenHistogramCheckBox.Checked)
                {
                    UpdateLabelsForHistogramStates(StatisticsChannel.GREEN, m_greenRangeValue, m_greenMeanValue, m_greenMaxValue, m_greenMinValue);
                }
                else
                {
                    ResetLabelsForHistogramStates(m_greenRangeValue, m_greenMeanValue, m_greenMaxValue, m_greenMinValue);
                }
            }
        }

        private void UpdateRedChannelHistogramLabels()
        {
            if (m_redHistogramCheckBox.Enabled)
            {
                if (m_redHistogramCheckBox.Checked)
                {
                    UpdateLabelsForHistogramStates(StatisticsChannel.RED, m_redRangeValue, m_redMeanValue, m_redMaxValue, m_redMinValue);
                }
                else
                {
                    ResetLabelsForHistogramStates(m_redRangeValue, m_redMeanValue, m_redMaxValue, m_redMinValue);
                }
            }
        }

        private void UpdateGreyChannelHistogramLabels()
        {
            if (m_greyHistogramCheckBox.Enabled)
            {
                if (m_greyHistogramCheckBox.Checked)
                {
                    UpdateLabelsForHistogramStates(StatisticsChannel.GREY, m_greyRangeValue, m_greyMeanValue, m_greyMaxValue, m_greyMinValue);
                }
                else
                {
                    ResetLabelsForHistogramStates(m_greyRangeValue, m_greyMeanValue, m_greyMaxValue, m_greyMinValue);
                }
            }
        }

        /// <summary>
        /// Reads three statistics for one channel from m_imageStatistics and writes them into that
        /// channel's label row.
        /// </summary>
        private void UpdateLabelsForHistogramStates(StatisticsChannel channel, Label rangeLabel, Label meanLabel, Label maxLabel, Label minLabel)
        {
            uint rangeMax = 0;
            uint rangeMin = 0;
            uint valueMax = 0;
            uint valueMin = 0;
            float mean = 0;

            // Fills the ref locals; if a call leaves them untouched, the label shows the zero
            // initial value.
            m_imageStatistics.GetRange(channel, ref rangeMin, ref rangeMax);
            m_imageStatistics.GetPixelValueRange(channel, ref valueMin, ref valueMax);
            m_imageStatistics.GetMean(channel, ref mean);
            // Range label reads "min - max", e.g. "0 - 255".
            rangeLabel.Text = string.Format("{0} - {1}", rangeMin, rangeMax);
            meanLabel.Text = string.Format("{0:0.##}", mean);
            maxLabel.Text = string.Format("{0:0.##}", valueMax);
            minLabel.Text = string.Format("{0:0.##}", valueMin);
        }

        /// <summary>
        /// Draws one channel's histogram and returns its peak percentage. A channel disabled in the
        /// statistics object draws nothing and returns 0.
        /// </summary>
        private int DrawLineForHistogramStates(StatisticsChannel channel, Color lineColor)
        {
            // GetChannelStatus reflects EnableAll, EnableGreyOnly or DisableAll as chosen in
            // UpdateCheckBoxes.
            if (m_imageStatistics.GetChannelStatus(channel))
            {
                int[] histogram = GetHistogramData(channel);
                return DrawHistogramLine(lineColor, histogram);
            }
            else
                return 0;
        }

        /// <summary>
        /// Fetches one channel's histogram. The bin count comes from the statistics object, so the
        /// array length can differ by pixel format.
        /// </summary>
        private int[] GetHistogramData(StatisticsChannel channel)
        {
            uint numOfValues = 0;

            m_imageStatistics.GetNumPixelValues(channel, ref numOfValues);

            // Sized to exactly the reported number of pixel values before GetHistogram fills it.
            int[] histogram = new int[numOfValues];

            m_imageStatistics.GetHistogram(channel, histogram);
            return histogram;
        }

        /// <summary>
        /// Draws bin counts as one line strip. It returns the highest bin's share of all pixels in
        /// whole percent (at least 1) when auto-scale is on, and 1 when it is off.
        /// </summary>
        private int DrawHistogramLine(Color lineColor, int[] histogram)
        {
            uint imageWidth = m_cameraImage.Width;
            uint imageHeight = m_cameraImage.Height;
            // Total pixel count used to turn bin counts into fractions. Example: 640 x 480 =
            // 307200.
            float totalPixelAmount = (imageHeight * imageWidth);
            float autoScaleMax = 1;
            GL.Color3(lineColor);
            GL.LineWidth(DIAGRAM_LINE_WIDTH);

            GL.Begin(PrimitiveType.LineStrip);
            {
                for (int i = 0; i < histogram.Length; i++)
                {
                    // x is the bin index over the bin count; y is 1 minus the bin's pixel
                    // fraction; both are scaled by 0.9. Example: bin 128 of 256 holding 15360 of
                    // 307200 pixels gives x = 0.45 and y = (1 - 0.05) * 0.9 = 0.855.
                    GL.Vertex2(i * (1.0 / histogram.Length) * DIAGRAM_IMAGE_SCALE, (1 - (histogram[i] * (1.0 / totalPixelAmount))) * DIAGRAM_IMAGE_SCALE);
                }
            }
            GL.End();

            float maxPixelPercentage = 0;
            float currentPixelPercentage = 0;
            // Finds the highest bin share in percent for auto-scale. Empty bins are skipped.
            for (int i = 0; i < histogram.Length; i++)
            {
                currentPixelPercentage = histogram[i] * (1.0f / totalPixelAmount);
                if (currentPixelPercentage == 0)
                {
                    continue;
                }
                // Starts from 1, so the result is never below 1%. Example: a 5% bin raises it to
                // 5.
                if (_autoScalingEnabled && (currentPixelPercentage * 100 > autoScaleMax))
                {
                    autoScaleMax = currentPixelPercentage * 100;
                }
            }
            // Truncated to whole percent; 12.7 becomes 12.
            return (int)autoScaleMax;
        }

        /// <summary>
        /// Zero texts for a channel that is enabled but has no data shown.
        /// </summary>
        private void ResetLabelsForHistogramStates(Label rangeLabel, Label meanLabel, Label maxLabel, Label minLabel)
        {
            rangeLabel.Text = "0 - 0";
            meanLabel.Text = "0";
            maxLabel.Text = "0";
            minLabel.Text = "0";
        }

        /// <summary>
        /// N/A texts for a channel the current pixel format does not support.
        /// </summary>
        private void DisableLabelsForHistogramStates(Label rangeLabel, Label meanLabel, Label maxLabel, Label minLabel)
        {
            rangeLabel.Text = "N/A";
            meanLabel.Text = "N/A";
            maxLabel.Text = "N/A";
            minLabel.Text = "N/A";
        }

        #endregion

        #region Row Column Diagram
        /// <summary>
        /// Folds one pixel value into a channel record. It is called concurrently from
        /// Parallel.For, so the record itself is the lock and min, max and total are updated
        /// together.
        /// </summary>
        private void UpdateChannelRecord(SingleChannelRecord valueStates, uint value)
        {
            lock (valueStates)
            {
                if (value < valueStates.Min)
                {
                    valueStates.Min = value;
                }
                if (value > valueStates.Max)
                {
                    valueStates.Max = value;
                }
                valueStates.Total += value;
            }
        }

        /// <summary>
        /// Draws the row/column curves for each channel whose checkbox is checked. Channels that
        /// were not calculated have empty lists and draw nothing.
        /// </summary>
        private void DrawDiagramForRowColStats(RowColStats result)
        {
            if (m_greyCheckBox.Checked)
                DrawLineForRowColStats(result.Grey, Color.Gray);
            if (m_redCheckBox.Checked)
                DrawLineForRowColStats(result.Red, Color.Red);
            if (m_greenCheckBox.Checked)
                DrawLineForRowColStats(result.Green, Color.LawnGreen);
            if (m_blueCheckBox.Checked)
                DrawLineForRowColStats(result.Blue, Color.Blue);
        }

        /// <summary>
        /// Appends one column's or row's results to the channel lists. The mean is the total
        /// divided by the pixels compared; example: a total of 48000 over 480 pixels gives 100.
        /// </summary>
        private void AddRecordToChannelStats(RowColChannelStats singleChannelStats, SingleChannelRecord channelRecord, uint totalNumOfPixelCompared)
        {
            singleChannelStats.Min.Add((float)channelRecord.Min);
            singleChannelStats.Max.Add((float)channelRecord.Max);
            // Divides by the full count passed in, including pixels whose read failed in the
            // parallel loop.
            singleChannelStats.Mean.Add((float)channelRecord.Total / (float)totalNumOfPixelCompared);
        }

        /// <summary>
        /// Draws up to three line strips in one color: max, min, mean. Each strip is drawn only if
        /// its function checkbox is checked, and an unchecked function yields an empty Begin/End
        /// pair.
        /// </summary>
        private void DrawLineForRowColStats(RowColChannelStats singleChannelStats, Color lineColor)
        {
            GL.Color3(lineColor);
            GL.LineWidth(DIAGRAM_LINE_WIDTH);

            // A separate strip per function keeps the three curves from being joined end to end.
            GL.Begin(PrimitiveType.LineStrip);
            {
                if (m_maxCheckBox.Checked)
                {
                    for (int i = 0; i < singleChannelStats.Max.Count; i++)
                    {
                        DrawCurrentValueOnTheCanvas(ref singleChannelStats.Max, i);
                    }
                }
            }
            GL.End();

            GL.Begin(PrimitiveType.LineStrip);
            {
                if (m_minCheckBox.Checked)
                {
                    for (int i = 0; i < singleChannelStats.Min.Count; i++)
                    {
                        DrawCurrentValueOnTheCanvas(ref singleChannelStats.Min, i);
                    }
                }
            }
            GL.End();

            GL.Begin(PrimitiveType.LineStrip);
            {
                if (m_meanCheckBox.Checked)
                {
                    for (int i = 0; i < singleChannelStats.Mean.Count; i++)
                    {
                        DrawCurrentValueOnTheCanvas(ref singleChannelStats.Mean, i);
                    }
                }
            }
            GL.End();
        }
        #endregion

        #region Draw overlay
        /// <summary>
        /// Paints the label texture over the whole canvas as one quad. This happens before the grid
        /// and data lines, so those are drawn on top.
        /// </summary>
        private void DrawLabels()
        {
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
            // Same y-down unit projection as CenterCurrentCanvas, but without the 0.05 shift, so
            // the texture covers the full canvas.
            GL.Ortho(0, 1.0, 1.0, 0.0, 0.0, 1.0f);

            // Uses the texture bound by the last UpdateTexture. The white vertex color leaves the
            // texture colors unchanged.
            GL.Enable(EnableCap.Texture2D);
            GL.Begin(PrimitiveType.Quads);
            {
                GL.Color3(Color.White);
                // Texture t = 1 maps to canvas y = 1 (the bottom), so the bitmap's first row
                // appears at the top and the labels are upright.
                GL.TexCoord2(0.0f, 1.0f); GL.Vertex2(0, 1.0f);
                GL.TexCoord2(1.0f, 1.0f); GL.Vertex2(1.0f, 1.0f);
                GL.TexCoord2(1.0f, 0.0f); GL.Vertex2(1.0f, 0);
                GL.TexCoord2(0.0f, 0.0f); GL.Vertex2(0, 0);
            }
            GL.End();
        }

        /// <summary>
        /// Draws the grid and bottom axis in the same coordinate space as the data lines that
        /// follow in later stages.
        /// </summary>
        private void DrawBackgroundGrid()
        {
            // Turned off so grid lines are drawn in flat color rather than sampling the label
            // texture.
            GL.Disable(EnableCap.Texture2D);

            CenterCurrentCanvas();

            // On the histogram tab, the grid, axis and histogram lines share the percentage
            // scaling set here. That matrix stays in effect until the next CenterCurrentCanvas or
            // DrawLabels.
            if (m_tabPageControl.SelectedTab == m_histogramPage)
            {
                AdjustCanvasToCurrentPercentage();
            }

            DrawVerticalLines(Color.LightGray);
            DrawHorizontalLines(Color.LightGray);
            DrawBottomLine(Color.DarkGray);
        }

        /// <summary>
        /// Stretches y by 100 / Max Percent about the diagram bottom. Example at 50%: scale 2 and
        /// shift -0.45, so y = 0.45 (a 50% bin) maps to the top at 0.05 and y = 0.9 stays at the
        /// bottom at 0.95.
        /// </summary>
        private void AdjustCanvasToCurrentPercentage()
        {
            GL.Scale(1.0, 100.0 / Convert.ToDouble(m_maxPercentUpDown.Value), 1.0);
            // The shift is applied to vertices before the scale, because GL multiplies this
            // translation onto the right of the scale.
            GL.Translate(0.0, ((-1.0) * Convert.ToDouble((new decimal(100) - m_maxPercentUpDown.Value)) * 0.9) / 100.0, 0.0);
        }

        /// <summary>
        /// Adds horizontal grid vertices to the Lines primitive opened by DrawVerticalLines and
        /// then ends it.
        /// </summary>
        private void DrawHorizontalLines(Color lineColor)
        {
            GL.Color3(lineColor);
            GL.LineWidth(0.5f);

            {
                // The row/column tab gets ten divisions; the histogram tab gets four, i.e. lines
                // at 0.225, 0.45 and 0.675 before scaling.
                int numOfDivisions = 0;
                if (m_tabPageControl.SelectedTab == m_rowColPlotPage)
                    numOfDivisions = NUM_OF_GRID_PARTITIONS;
                else
                    numOfDivisions = 4;
                for (int i = 1; i < numOfDivisions; i++)
                {
                    float partitionLength = 1.0f / numOfDivisions;
                    GL.Vertex2(0, i * partitionLength * DIAGRAM_IMAGE_SCALE);
                    GL.Vertex2(DIAGRAM_IMAGE_SCALE, i * partitionLength * DIAGRAM_IMAGE_SCALE);
                }
            }
            // Closes the primitive begun in DrawVerticalLines.
            GL.End();
        }
        #endregion

        /// <summary>
        /// Cancels the close and hides the window, so the instance and its worker stay alive.
        /// </summary>
        private void HistogramWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // we don't want to close - simply hiding it
            e.Cancel = true;
            this.Hide();
        }

        private void HistogramDrawingControl_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Bottom-axis labels depend on the column/row choice, so the label texture is rebuilt.
        /// </summary>
        private void ColumnRadioButton_Click(object sender, EventArgs e)
        {
            UpdateLabels();
        }

        private void RowRadioButton_Click(object sender, EventArgs e)
        {
            UpdateLabels();
        }

        /// <summary>
        /// Each tab has its own label layout and viewport.
        /// </summary>
        private void TabPageControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateLabels();
            AdjustViewport();
        }

        /// <summary>
        /// Sets the GL viewport for the selected tab after making the GL context current.
        /// </summary>
        private void AdjustViewport()
        {
            if (m_tabPageControl.SelectedTab == m_histogramPage)
            {
                m_histogramDrawingControl.MakeCurrent();
                // The histogram tab raises the viewport by 2% of the height and makes it 102%
                // tall. Example with height 262: y = 5, height 267.
                GL.Viewport(0, 
                            Convert.ToInt32(m_histogramDrawingControl.Height * 0.02), 
                            m_histogramDrawingControl.Width, 
                            Convert.ToInt32(m_histogramDrawingControl.Height * 1.02));
            }
            else
            {
                m_histogramDrawingControl.MakeCurrent();
                GL.Viewport(0, 0, m_histogramDrawingControl.Width, m_histogramDrawingControl.Height);
            }
        }

        /// <summary>
        /// Relabels for the new percentage scale. The label drawer also wakes the worker, so the
        /// grid and lines are redrawn at that scale.
        /// </summary>
        private void MaxPercentUpDown_ValueChanged(object sender, EventArgs e)
        {
            UpdateLabels();
        }

        /// <summary>
        /// Takes effect at the next histogram drawing; no pass is requested here.
        /// </summary>
        private void m_AutoScaleCheckBox_Click(object sender, EventArgs e)
        {
            _autoScalingEnabled = m_AutoScaleCheckBox.Checked;
        }

        /// <summary>
        /// Disposes the designer component container only.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree and the designer defaults: Column mode, Minimum/Mean/Maximum and
        /// Auto Scale checked, Max Percent at 100 with minimum 1, and a hidden binning group with
        /// disabled buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_histogramDrawingControl = new GLControl();
            this.m_tabPageControl = new TabControl();
            this.m_histogramPage = new TabPage();
            this.m_binningGroupBox = new GroupBox();
            this.m_binning12Button = new RadioButton();
            this.m_binning10Button = new RadioButton();
            this.m_binning8or16Button1 = new RadioButton();
            this.m_optionsGroupBox = new GroupBox();
            this.m_AutoScaleCheckBox = new CheckBox();
            this.m_percentLabel = new Label();
            this.m_maxPercentUpDown = new NumericUpDown();
            this.m_greyMaxValue = new Label();
            this.m_lightnessMaxValue = new Label();
            this.m_saturationMaxValue = new Label();
            this.m_hueMaxValue = new Label();
            this.m_blueMaxValue = new Label();
            this.m_greenMaxValue = new Label();
            this.m_redMaxValue = new Label();
            this.m_greyMinValue = new Label();
            this.m_lightnessMinValue = new Label();
            this.m_saturationMinValue = new Label();
            this.m_hueMinValue = new Label();
            this.m_blueMinValue = new Label();
            this.m_greenMinValue = new Label();
            this.m_redMinValue = new Label();
            this.m_greyMeanValue = new Label();
            this.m_lightnessMeanValue = new Label();
            this.m_saturationMeanValue = new Label();
            this.m_hueMeanValue = new Label();
            this.m_blueMeanValue = new Label();
            this.m_greenMeanValue = new Label();
            this.m_redMeanValue = new Label();
            this.m_greyRangeValue = new Label();
            this.m_lightnessRangeValue = new Label();
            this.m_saturationRangeValue = new Label();
            this.m_hueRangeValue = new Label();
            this.m_blueRangeValue = new Label();
            this.m_greenRangeValue = new Label();
            this.m_redRangeValue = new Label();
            this.m_greyHistogramCheckBox = new CheckBox();
            this.m_lightnessHistogramCheckBox = new CheckBox();
            this.m_saturationHistogramCheckBox = new CheckBox();
            this.m_hueHistogramCheckBox = new CheckBox();
            this.m_blueHistogramCheckBox = new CheckBox();
            this.m_greenHistogramCheckBox = new CheckBox();
            this.m_redHistogramCheckBox = new CheckBox();
            this.m_label4 = new Label();
            this.m_maxLabel = new Label();
            this.m_meanLabel = new Label();
            this.m_rangeLabel = new Label();
            this.m_channelLabel = new Label();
            this.m_rowColPlotPage = new TabPage();
            this.m_minCheckBox = new CheckBox();
            this.m_meanCheckBox = new CheckBox();
            this.m_maxCheckBox = new CheckBox();
            this.m_functionLabel = new Label();
            this.m_blueCheckBox = new CheckBox();
            this.m_greenCheckBox = new CheckBox();
            this.m_redCheckBox = new CheckBox();
            this.m_greyCheckBox = new CheckBox();
            this.m_displayLabel = new Label();
            this.m_rowRadioButton = new RadioButton();
            this.m_columnRadioButton = new RadioButton();
            this.m_plotModeLabel = new Label();
            this.m_tabPageControl.SuspendLayout();
            this.m_histogramPage.SuspendLayout();
            this.m_binningGroupBox.SuspendLayout();
            this.m_optionsGroupBox.SuspendLayout();
            ((ISupportInitialize)(this.m_maxPercentUpDown)).BeginInit();
            this.m_rowColPlotPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_histogramDrawingControl
            // 
            this.m_histogramDrawingControl.BackColor = Color.Black;
            this.m_histogramDrawingControl.Location = new Point(13, 13);
            this.m_histogramDrawingControl.Name = "m_histogramDrawingControl";
            this.m_histogramDrawingControl.Size = new Size(607, 262);
            this.m_histogramDrawingControl.TabIndex = 0;
            this.m_histogramDrawingControl.VSync = false;
            this.m_histogramDrawingControl.Load += new EventHandler(this.HistogramDrawingControl_Load);
            this.m_histogramDrawingControl.Resize += new EventHandler(this.HistogramDrawingControl_Resize);
            // 
            // m_tabPageControl
            // 
            this.m_tabPageControl.Controls.Add(this.m_histogramPage);
            this.m_tabPageControl.Controls.Add(this.m_rowColPlotPage);
            this.m_tabPageControl.Location = new Point(13, 281);
            this.m_tabPageControl.Multiline = true;
            this.m_tabPageControl.Name = "m_tabPageControl";
            this.m_tabPageControl.SelectedIndex = 0;
            this.m_tabPageControl.Size = new Size(607, 205);
            this.m_tabPageControl.TabIndex = 1;
            this.m_tabPageControl.SelectedIndexChanged += new EventHandler(this.TabPageControl_SelectedIndexChanged);
            // 
            // m_histogramPage
            // 
            this.m_histogramPage.Controls.Add(this.m_binningGroupBox);
            this.m_histogramPage.Controls.Add(this.m_optionsGroupBox);
            this.m_histogramPage.Controls.Add(this.m_greyMaxValue);
            this.m_histogramPage.Controls.Add(this.m_lightnessMaxValue);
            this.m_histogramPage.Controls.Add(this.m_saturationMaxValue);
            this.m_histogramPage.Controls.Add(this.m_hueMaxValue);
            this.m_histogramPage.Controls.Add(this.m_blueMaxValue);
            this.m_histogramPage.Controls.Add(this.m_greenMaxValue);
            this.m_histogramPage.Controls.Add(this.m_redMaxValue);
            this.m_histogramPage.Controls.Add(this.m_greyMinValue);
            this.m_histogramPage.Controls.Add(this.m_lightnessMinValue);
            this.m_histogramPage.Controls.Add(this.m_saturationMinValue);
            this.m_histogramPage.Controls.Add(this.m_hueMinValue);
            this.m_histogramPage.Controls.Add(this.m_blueMinValue);
            this.m_histogramPage.Controls.Add(this.m_greenMinValue);
            this.m_histogramPage.Controls.Add(this.m_redMinValue);
            this.m_histogramPage.Controls.Add(this.m_greyMeanValue);
            this.m_histogramPage.Controls.Add(this.m_lightnessMeanValue);
            this.m_histogramPage.Controls.Add(this.m_saturationMeanValue);
            this.m_histogramPage.Controls.Add(this.m_hueMeanValue);
            this.m_histogramPage.Controls.Add(this.m_blueMeanValue);
            this.m_histogramPage.Controls.Add(this.m_greenMeanValue);
            this.m_histogramPage.Controls.Add(this.m_redMeanValue);
            this.m_histogramPage.Controls.Add(this.m_greyRangeValue);
            this.m_histogramPage.Controls.Add(this.m_lightnessRangeValue);
            this.m_histogramPage.Controls.Add(this.m_saturationRangeValue);
            this.m_histogramPage.Controls.Add(this.m_hueRangeValue);
            this.m_histogramPage.Controls.Add(this.m_blueRangeValue);
            this.m_histogramPage.Controls.Add(this.m_greenRangeValue);
            this.m_histogramPage.Controls.Add(this.m_redRangeValue);
            this.m_histogramPage.Controls.Add(this.m_greyHistogramCheckBox);
            this.m_histogramPage.Controls.Add(this.m_lightnessHistogramCheckBox);
            this.m_histogramPage.Controls.Add(this.m_saturationHistogramCheckBox);
            this.m_histogramPage.Controls.Add(this.m_hueHistogramCheckBox);
            this.m_histogramPage.Controls.Add(this.m_blueHistogramCheckBox);
            this.m_histogramPage.Controls.Add(this.m_greenHistogramCheckBox);
            this.m_histogramPage.Controls.Add(this.m_redHistogramCheckBox);
            this.m_histogramPage.Controls.Add(this.m_label4);
            this.m_histogramPage.Controls.Add(this.m_maxLabel);
            this.m_histogramPage.Controls.Add(this.m_meanLabel);
            this.m_histogramPage.Controls.Add(this.m_rangeLabel);
            this.m_histogramPage.Controls.Add(this.m_channelLabel);
            this.m_histogramPage.Location = new Point(4, 22);
            this.m_histogramPage.Name = "m_histogramPage";
            this.m_histogramPage.Padding = new Padding(3);
            this.m_histogramPage.Size = new Size(599, 179);
            this.m_histogramPage.TabIndex = 0;
            this.m_histogramPage.Text = "Histogram";
            this.m_histogramPage.UseVisualStyleBackColor = true;
            // 
            // m_binningGroupBox
            // 
            this.m_binningGroupBox.Controls.Add(this.m_binning12Button);
            this.m_binningGroupBox.Controls.Add(this.m_binning10Button);
            this.m_binningGroupBox.Controls.Add(this.m_binning8or16Button1);
            this.m_binningGroupBox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_binningGroupBox.Location = new Point(451, 7);
            this.m_binningGroupBox.Name = "m_binningGroupBox";
            this.m_binningGroupBox.Size = new Size(142, 79);
            this.m_binningGroupBox.TabIndex = 8;
            this.m_binningGroupBox.TabStop = false;
            this.m_binningGroupBox.Text = "Binning";
            this.m_binningGroupBox.Visible = false;
            // 
            // m_binning12Button
            // 
            this.m_binning12Button.AutoSize = true;
            this.m_binning12Button.Enabled = false;
            this.m_binning12Button.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.m_binning12Button.Location = new Point(16, 57);
            this.m_binning12Button.Name = "m_binning12Button";
            this.m_binning12Button.Size = new Size(51, 17);
            this.m_binning12Button.TabIndex = 0;
            this.m_binning12Button.Text = "12 bit";
            this.m_binning12Button.UseVisualStyleBackColor = true;
            // 
            // m_binning10Button
            // 
            this.m_binning10Button.AutoSize = true;
            this.m_binning10Button.Enabled = false;
            this.m_binning10Button.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.m_binning10Button.Location = new Point(16, 38);
            this.m_binning10Button.Name = "m_binning10Button";
            this.m_binning10Button.Size = new Size(51, 17);
            this.m_binning10Button.TabIndex = 0;
            this.m_binning10Button.Text = "10 bit";
            this.m_binning10Button.UseVisualStyleBackColor = true;
            // 
            // m_binning8or16Button1
            // 
            this.m_binning8or16Button1.AutoSize = true;
            this.m_binning8or16Button1.Checked = true;
            this.m_binning8or16Button1.Enabled = false;
            this.m_binning8or16Button1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.m_binning8or16Button1.Location = new Point(16, 19);
            this.m_binning8or16Button1.Name = "m_binning8or16Button1";
            this.m_binning8or16Button1.Size = new Size(68, 17);
            this.m_binning8or16Button1.TabIndex = 0;
            this.m_binning8or16Button1.TabStop = true;
            this.m_binning8or16Button1.Text = "8 / 16 bit";
            this.m_binning8or16Button1.UseVisualStyleBackColor = true;
            // 
            // m_optionsGroupBox
            // 
            this.m_optionsGroupBox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.m_optionsGroupBox.Controls.Add(this.m_AutoScaleCheckBox);
            this.m_optionsGroupBox.Controls.Add(this.m_percentLabel);
            this.m_optionsGroupBox.Controls.Add(this.m_maxPercentUpDown);
            this.m_optionsGroupBox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_optionsGroupBox.Location = new Point(451, 92);
            this.m_optionsGroupBox.Name = "m_optionsGroupBox";
            this.m_optionsGroupBox.Size = new Size(142, 81);
            this.m_optionsGroupBox.TabIndex = 7;
            this.m_optionsGroupBox.TabStop = false;
            this.m_optionsGroupBox.Text = "Options";
            // 
            // m_AutoScaleCheckBox
            // 
            this.m_AutoScaleCheckBox.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.m_AutoScaleCheckBox.AutoSize = true;
            this.m_AutoScaleCheckBox.Checked = true;
            this.m_AutoScaleCheckBox.CheckState = CheckState.Checked;
            this.m_AutoScaleCheckBox.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.m_AutoScaleCheckBox.Location = new Point(9, 47);
            this.m_AutoScaleCheckBox.Name = "m_AutoScaleCheckBox";
            this.m_AutoScaleCheckBox.RightToLeft = RightToLeft.Yes;
            this.m_AutoScaleCheckBox.Size = new Size(92, 20);
            this.m_AutoScaleCheckBox.TabIndex = 2;
            this.m_AutoScaleCheckBox.Text = "Auto Scale";
            this.m_AutoScaleCheckBox.TextAlign = ContentAlignment.MiddleRight;
            this.m_AutoScaleCheckBox.UseVisualStyleBackColor = true;
            this.m_AutoScaleCheckBox.Click += new EventHandler(this.m_AutoScaleCheckBox_Click);
            // 
            // m_percentLabel
            // 
            this.m_percentLabel.AutoSize = true;
            this.m_percentLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.m_percentLabel.Location = new Point(6, 21);
            this.m_percentLabel.Name = "m_percentLabel";
            this.m_percentLabel.Size = new Size(82, 16);
            this.m_percentLabel.TabIndex = 1;
            this.m_percentLabel.Text = "Max Percent";
            // 
            // m_maxPercentUpDown
            // 
            this.m_maxPercentUpDown.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.m_maxPercentUpDown.Location = new Point(92, 19);
            this.m_maxPercentUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_maxPercentUpDown.Name = "m_maxPercentUpDown";
            this.m_maxPercentUpDown.Size = new Size(44, 22);
            this.m_maxPercentUpDown.TabIndex = 0;
            this.m_maxPercentUpDown.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.m_maxPercentUpDown.ValueChanged += new EventHandler(this.MaxPercentUpDown_ValueChanged);
            // 
            // m_greyMaxValue
            // 
            this.m_greyMaxValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greyMaxValue.Location = new Point(354, 25);
            this.m_greyMaxValue.Name = "m_greyMaxValue";
            this.m_greyMaxValue.Size = new Size(91, 13);
            this.m_greyMaxValue.TabIndex = 4;
            this.m_greyMaxValue.Text = "Max";
            this.m_greyMaxValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_lightnessMaxValue
            // 
            this.m_lightnessMaxValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_lightnessMaxValue.Location = new Point(354, 161);
            this.m_lightnessMaxValue.Name = "m_lightnessMaxValue";
            this.m_lightnessMaxValue.Size = new Size(91, 13);
            this.m_lightnessMaxValue.TabIndex = 4;
            this.m_lightnessMaxValue.Text = "Max";
            this.m_lightnessMaxValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_saturationMaxValue
            // 
            this.m_saturationMaxValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_saturationMaxValue.Location = new Point(354, 138);
            this.m_saturationMaxValue.Name = "m_saturationMaxValue";
            this.m_saturationMaxValue.Size = new Size(91, 13);
            this.m_saturationMaxValue.TabIndex = 4;
            this.m_saturationMaxValue.Text = "Max";
            this.m_saturationMaxValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_hueMaxValue
            // 
            this.m_hueMaxValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_hueMaxValue.Location = new Point(354, 115);
            this.m_hueMaxValue.Name = "m_hueMaxValue";
            this.m_hueMaxValue.Size = new Size(91, 13);
            this.m_hueMaxValue.TabIndex = 4;
            this.m_hueMaxValue.Text = "Max";
            this.m_hueMaxValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_blueMaxValue
            // 
            this.m_blueMaxValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_blueMaxValue.Location = new Point(354, 92);
            this.m_blueMaxValue.Name = "m_blueMaxValue";
            this.m_blueMaxValue.Size = new Size(91, 13);
            this.m_blueMaxValue.TabIndex = 4;
            this.m_blueMaxValue.Text = "Max";
            this.m_blueMaxValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_greenMaxValue
            // 
            this.m_greenMaxValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greenMaxValue.Location = new Point(354, 69);
            this.m_greenMaxValue.Name = "m_greenMaxValue";
            this.m_greenMaxValue.Size = new Size(91, 13);
            this.m_greenMaxValue.TabIndex = 4;
            this.m_greenMaxValue.Text = "Max";
            this.m_greenMaxValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_redMaxValue
            // 
            this.m_redMaxValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_redMaxValue.Location = new Point(354, 46);
            this.m_redMaxValue.Name = "m_redMaxValue";
            this.m_redMaxValue.Size = new Size(91, 13);
            this.m_redMaxValue.TabIndex = 4;
            this.m_redMaxValue.Text = "Max";
            this.m_redMaxValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_greyMinValue
            // 
            this.m_greyMinValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greyMinValue.Location = new Point(269, 25);
            this.m_greyMinValue.Name = "m_greyMinValue";
            this.m_greyMinValue.Size = new Size(74, 13);
            this.m_greyMinValue.TabIndex = 5;
            this.m_greyMinValue.Text = "Min";
            this.m_greyMinValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_lightnessMinValue
            // 
            this.m_lightnessMinValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_lightnessMinValue.Location = new Point(269, 161);
            this.m_lightnessMinValue.Name = "m_lightnessMinValue";
            this.m_lightnessMinValue.Size = new Size(74, 13);
            this.m_lightnessMinValue.TabIndex = 5;
            this.m_lightnessMinValue.Text = "Min";
            this.m_lightnessMinValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_saturationMinValue
            // 
            this.m_saturationMinValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_saturationMinValue.Location = new Point(269, 138);
            this.m_saturationMinValue.Name = "m_saturationMinValue";
            this.m_saturationMinValue.Size = new Size(74, 13);
            this.m_saturationMinValue.TabIndex = 5;
            this.m_saturationMinValue.Text = "Min";
            this.m_saturationMinValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_hueMinValue
            // 
            this.m_hueMinValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_hueMinValue.Location = new Point(269, 115);
            this.m_hueMinValue.Name = "m_hueMinValue";
            this.m_hueMinValue.Size = new Size(74, 13);
            this.m_hueMinValue.TabIndex = 5;
            this.m_hueMinValue.Text = "Min";
            this.m_hueMinValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_blueMinValue
            // 
            this.m_blueMinValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_blueMinValue.Location = new Point(269, 92);
            this.m_blueMinValue.Name = "m_blueMinValue";
            this.m_blueMinValue.Size = new Size(74, 13);
            this.m_blueMinValue.TabIndex = 5;
            this.m_blueMinValue.Text = "Min";
            this.m_blueMinValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_greenMinValue
            // 
            this.m_greenMinValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greenMinValue.Location = new Point(269, 69);
            this.m_greenMinValue.Name = "m_greenMinValue";
            this.m_greenMinValue.Size = new Size(74, 13);
            this.m_greenMinValue.TabIndex = 5;
            this.m_greenMinValue.Text = "Min";
            this.m_greenMinValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_redMinValue
            // 
            this.m_redMinValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_redMinValue.Location = new Point(269, 46);
            this.m_redMinValue.Name = "m_redMinValue";
            this.m_redMinValue.Size = new Size(74, 13);
            this.m_redMinValue.TabIndex = 5;
            this.m_redMinValue.Text = "Min";
            this.m_redMinValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_greyMeanValue
            // 
            this.m_greyMeanValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greyMeanValue.Location = new Point(182, 25);
            this.m_greyMeanValue.Name = "m_greyMeanValue";
            this.m_greyMeanValue.Size = new Size(59, 13);
            this.m_greyMeanValue.TabIndex = 6;
            this.m_greyMeanValue.Text = "Mean";
            this.m_greyMeanValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_lightnessMeanValue
            // 
            this.m_lightnessMeanValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_lightnessMeanValue.Location = new Point(182, 161);
            this.m_lightnessMeanValue.Name = "m_lightnessMeanValue";
            this.m_lightnessMeanValue.Size = new Size(59, 13);
            this.m_lightnessMeanValue.TabIndex = 6;
            this.m_lightnessMeanValue.Text = "Mean";
            this.m_lightnessMeanValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_saturationMeanValue
            // 
            this.m_saturationMeanValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_saturationMeanValue.Location = new Point(182, 138);
            this.m_saturationMeanValue.Name = "m_saturationMeanValue";
            this.m_saturationMeanValue.Size = new Size(59, 13);
            this.m_saturationMeanValue.TabIndex = 6;
            this.m_saturationMeanValue.Text = "Mean";
            this.m_saturationMeanValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_hueMeanValue
            // 
            this.m_hueMeanValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_hueMeanValue.Location = new Point(182, 115);
            this.m_hueMeanValue.Name = "m_hueMeanValue";
            this.m_hueMeanValue.Size = new Size(59, 13);
            this.m_hueMeanValue.TabIndex = 6;
            this.m_hueMeanValue.Text = "Mean";
            this.m_hueMeanValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_blueMeanValue
            // 
            this.m_blueMeanValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_blueMeanValue.Location = new Point(182, 92);
            this.m_blueMeanValue.Name = "m_blueMeanValue";
            this.m_blueMeanValue.Size = new Size(59, 13);
            this.m_blueMeanValue.TabIndex = 6;
            this.m_blueMeanValue.Text = "Mean";
            this.m_blueMeanValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_greenMeanValue
            // 
            this.m_greenMeanValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greenMeanValue.Location = new Point(182, 69);
            this.m_greenMeanValue.Name = "m_greenMeanValue";
            this.m_greenMeanValue.Size = new Size(59, 13);
            this.m_greenMeanValue.TabIndex = 6;
            this.m_greenMeanValue.Text = "Mean";
            this.m_greenMeanValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_redMeanValue
            // 
            this.m_redMeanValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_redMeanValue.Location = new Point(182, 47);
            this.m_redMeanValue.Name = "m_redMeanValue";
            this.m_redMeanValue.Size = new Size(59, 13);
            this.m_redMeanValue.TabIndex = 6;
            this.m_redMeanValue.Text = "Mean";
            this.m_redMeanValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_greyRangeValue
            // 
            this.m_greyRangeValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greyRangeValue.Location = new Point(74, 26);
            this.m_greyRangeValue.Name = "m_greyRangeValue";
            this.m_greyRangeValue.Size = new Size(89, 13);
            this.m_greyRangeValue.TabIndex = 3;
            this.m_greyRangeValue.Text = "Range";
            this.m_greyRangeValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_lightnessRangeValue
            // 
            this.m_lightnessRangeValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_lightnessRangeValue.Location = new Point(74, 162);
            this.m_lightnessRangeValue.Name = "m_lightnessRangeValue";
            this.m_lightnessRangeValue.Size = new Size(89, 13);
            this.m_lightnessRangeValue.TabIndex = 3;
            this.m_lightnessRangeValue.Text = "Range";
            this.m_lightnessRangeValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_saturationRangeValue
            // 
            this.m_saturationRangeValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_saturationRangeValue.Location = new Point(74, 139);
            this.m_saturationRangeValue.Name = "m_saturationRangeValue";
            this.m_saturationRangeValue.Size = new Size(89, 13);
            this.m_saturationRangeValue.TabIndex = 3;
            this.m_saturationRangeValue.Text = "Range";
            this.m_saturationRangeValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_hueRangeValue
            // 
            this.m_hueRangeValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_hueRangeValue.Location = new Point(74, 116);
            this.m_hueRangeValue.Name = "m_hueRangeValue";
            this.m_hueRangeValue.Size = new Size(89, 13);
            this.m_hueRangeValue.TabIndex = 3;
            this.m_hueRangeValue.Text = "Range";
            this.m_hueRangeValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_blueRangeValue
            // 
            this.m_blueRangeValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_blueRangeValue.Location = new Point(74, 93);
            this.m_blueRangeValue.Name = "m_blueRangeValue";
            this.m_blueRangeValue.Size = new Size(89, 13);
            this.m_blueRangeValue.TabIndex = 3;
            this.m_blueRangeValue.Text = "Range";
            this.m_blueRangeValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_greenRangeValue
            // 
            this.m_greenRangeValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greenRangeValue.Location = new Point(74, 70);
            this.m_greenRangeValue.Name = "m_greenRangeValue";
            this.m_greenRangeValue.Size = new Size(89, 13);
            this.m_greenRangeValue.TabIndex = 3;
            this.m_greenRangeValue.Text = "Range";
            this.m_greenRangeValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_redRangeValue
            // 
            this.m_redRangeValue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_redRangeValue.Location = new Point(74, 47);
            this.m_redRangeValue.Name = "m_redRangeValue";
            this.m_redRangeValue.Size = new Size(89, 13);
            this.m_redRangeValue.TabIndex = 3;
            this.m_redRangeValue.Text = "Range";
            this.m_redRangeValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_greyHistogramCheckBox
            // 
            this.m_greyHistogramCheckBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greyHistogramCheckBox.AutoSize = true;
            this.m_greyHistogramCheckBox.Location = new Point(3, 25);
            this.m_greyHistogramCheckBox.Name = "m_greyHistogramCheckBox";
            this.m_greyHistogramCheckBox.Size = new Size(48, 17);
            this.m_greyHistogramCheckBox.TabIndex = 2;
            this.m_greyHistogramCheckBox.Text = "Grey";
            this.m_greyHistogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_lightnessHistogramCheckBox
            // 
            this.m_lightnessHistogramCheckBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_lightnessHistogramCheckBox.AutoSize = true;
            this.m_lightnessHistogramCheckBox.Location = new Point(3, 161);
            this.m_lightnessHistogramCheckBox.Name = "m_lightnessHistogramCheckBox";
            this.m_lightnessHistogramCheckBox.Size = new Size(71, 17);
            this.m_lightnessHistogramCheckBox.TabIndex = 2;
            this.m_lightnessHistogramCheckBox.Text = "Lightness";
            this.m_lightnessHistogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_saturationHistogramCheckBox
            // 
            this.m_saturationHistogramCheckBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_saturationHistogramCheckBox.AutoSize = true;
            this.m_saturationHistogramCheckBox.Location = new Point(3, 138);
            this.m_saturationHistogramCheckBox.Name = "m_saturationHistogramCheckBox";
            this.m_saturationHistogramCheckBox.Size = new Size(74, 17);
            this.m_saturationHistogramCheckBox.TabIndex = 2;
            this.m_saturationHistogramCheckBox.Text = "Saturation";
            this.m_saturationHistogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_hueHistogramCheckBox
            // 
            this.m_hueHistogramCheckBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_hueHistogramCheckBox.AutoSize = true;
            this.m_hueHistogramCheckBox.Location = new Point(3, 115);
            this.m_hueHistogramCheckBox.Name = "m_hueHistogramCheckBox";
            this.m_hueHistogramCheckBox.Size = new Size(46, 17);
            this.m_hueHistogramCheckBox.TabIndex = 2;
            this.m_hueHistogramCheckBox.Text = "Hue";
            this.m_hueHistogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_blueHistogramCheckBox
            // 
            this.m_blueHistogramCheckBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_blueHistogramCheckBox.AutoSize = true;
            this.m_blueHistogramCheckBox.Location = new Point(3, 92);
            this.m_blueHistogramCheckBox.Name = "m_blueHistogramCheckBox";
            this.m_blueHistogramCheckBox.Size = new Size(47, 17);
            this.m_blueHistogramCheckBox.TabIndex = 2;
            this.m_blueHistogramCheckBox.Text = "Blue";
            this.m_blueHistogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_greenHistogramCheckBox
            // 
            this.m_greenHistogramCheckBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_greenHistogramCheckBox.AutoSize = true;
            this.m_greenHistogramCheckBox.Location = new Point(3, 69);
            this.m_greenHistogramCheckBox.Name = "m_greenHistogramCheckBox";
            this.m_greenHistogramCheckBox.Size = new Size(55, 17);
            this.m_greenHistogramCheckBox.TabIndex = 2;
            this.m_greenHistogramCheckBox.Text = "Green";
            this.m_greenHistogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_redHistogramCheckBox
            // 
            this.m_redHistogramCheckBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.m_redHistogramCheckBox.AutoSize = true;
            this.m_redHistogramCheckBox.Location = new Point(3, 46);
            this.m_redHistogramCheckBox.Name = "m_redHistogramCheckBox";
            this.m_redHistogramCheckBox.Size = new Size(46, 17);
            this.m_redHistogramCheckBox.TabIndex = 2;
            this.m_redHistogramCheckBox.Text = "Red";
            this.m_redHistogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_label4
            // 
            this.m_label4.AutoSize = true;
            this.m_label4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_label4.Location = new Point(279, 7);
            this.m_label4.Name = "m_label4";
            this.m_label4.Size = new Size(55, 13);
            this.m_label4.TabIndex = 0;
            this.m_label4.Text = "Minimum";
            // 
            // m_maxLabel
            // 
            this.m_maxLabel.AutoSize = true;
            this.m_maxLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_maxLabel.Location = new Point(371, 7);
            this.m_maxLabel.Name = "m_maxLabel";
            this.m_maxLabel.Size = new Size(58, 13);
            this.m_maxLabel.TabIndex = 0;
            this.m_maxLabel.Text = "Maximum";
            // 
            // m_meanLabel
            // 
            this.m_meanLabel.AutoSize = true;
            this.m_meanLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_meanLabel.Location = new Point(192, 7);
            this.m_meanLabel.Name = "m_meanLabel";
            this.m_meanLabel.Size = new Size(38, 13);
            this.m_meanLabel.TabIndex = 0;
            this.m_meanLabel.Text = "Mean";
            // 
            // m_rangeLabel
            // 
            this.m_rangeLabel.AutoSize = true;
            this.m_rangeLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_rangeLabel.Location = new Point(98, 7);
            this.m_rangeLabel.Name = "m_rangeLabel";
            this.m_rangeLabel.Size = new Size(44, 13);
            this.m_rangeLabel.TabIndex = 0;
            this.m_rangeLabel.Text = "Range";
            // 
            // m_channelLabel
            // 
            this.m_channelLabel.AutoSize = true;
            this.m_channelLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_channelLabel.Location = new Point(7, 7);
            this.m_channelLabel.Name = "m_channelLabel";
            this.m_channelLabel.Size = new Size(53, 13);
            this.m_channelLabel.TabIndex = 0;
            this.m_channelLabel.Text = "Channel";
            // 
            // m_rowColPlotPage
            // 
            this.m_rowColPlotPage.Controls.Add(this.m_minCheckBox);
            this.m_rowColPlotPage.Controls.Add(this.m_meanCheckBox);
            this.m_rowColPlotPage.Controls.Add(this.m_maxCheckBox);
            this.m_rowColPlotPage.Controls.Add(this.m_functionLabel);
            this.m_rowColPlotPage.Controls.Add(this.m_blueCheckBox);
            this.m_rowColPlotPage.Controls.Add(this.m_greenCheckBox);
            this.m_rowColPlotPage.Controls.Add(this.m_redCheckBox);
            this.m_rowColPlotPage.Controls.Add(this.m_greyCheckBox);
            this.m_rowColPlotPage.Controls.Add(this.m_displayLabel);
            this.m_rowColPlotPage.Controls.Add(this.m_rowRadioButton);
            this.m_rowColPlotPage.Controls.Add(this.m_columnRadioButton);
            this.m_rowColPlotPage.Controls.Add(this.m_plotModeLabel);
            this.m_rowColPlotPage.Location = new Point(4, 22);
            this.m_rowColPlotPage.Name = "m_rowColPlotPage";
            this.m_rowColPlotPage.Padding = new Padding(3);
            this.m_rowColPlotPage.Size = new Size(599, 179);
            this.m_rowColPlotPage.TabIndex = 1;
            this.m_rowColPlotPage.Text = "Row / Column Plot";
            this.m_rowColPlotPage.UseVisualStyleBackColor = true;
            // 
            // m_minCheckBox
            // 
            this.m_minCheckBox.AutoSize = true;
            this.m_minCheckBox.Checked = true;
            this.m_minCheckBox.CheckState = CheckState.Checked;
            this.m_minCheckBox.Location = new Point(191, 71);
            this.m_minCheckBox.Name = "m_minCheckBox";
            this.m_minCheckBox.Size = new Size(67, 17);
            this.m_minCheckBox.TabIndex = 6;
            this.m_minCheckBox.Text = "Minimum";
            this.m_minCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_meanCheckBox
            // 
            this.m_meanCheckBox.AutoSize = true;
            this.m_meanCheckBox.Checked = true;
            this.m_meanCheckBox.CheckState = CheckState.Checked;
            this.m_meanCheckBox.Location = new Point(191, 47);
            this.m_meanCheckBox.Name = "m_meanCheckBox";
            this.m_meanCheckBox.Size = new Size(53, 17);
            this.m_meanCheckBox.TabIndex = 6;
            this.m_meanCheckBox.Text = "Mean";
            this.m_meanCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_maxCheckBox
            // 
            this.m_maxCheckBox.AutoSize = true;
            this.m_maxCheckBox.Checked = true;
            this.m_maxCheckBox.CheckState = CheckState.Checked;
            this.m_maxCheckBox.Location = new Point(191, 24);
            this.m_maxCheckBox.Name = "m_maxCheckBox";
            this.m_maxCheckBox.Size = new Size(70, 17);
            this.m_maxCheckBox.TabIndex = 6;
            this.m_maxCheckBox.Text = "Maximum";
            this.m_maxCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_functionLabel
            // 
            this.m_functionLabel.AutoSize = true;
            this.m_functionLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_functionLabel.Location = new Point(188, 7);
            this.m_functionLabel.Name = "m_functionLabel";
            this.m_functionLabel.Size = new Size(56, 13);
            this.m_functionLabel.TabIndex = 5;
            this.m_functionLabel.Text = "Function";
            // 
            // m_blueCheckBox
            // 
            this.m_blueCheckBox.AutoSize = true;
            this.m_blueCheckBox.Location = new Point(102, 94);
            this.m_blueCheckBox.Name = "m_blueCheckBox";
            this.m_blueCheckBox.Size = new Size(47, 17);
            this.m_blueCheckBox.TabIndex = 4;
            this.m_blueCheckBox.Text = "Blue";
            this.m_blueCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_greenCheckBox
            // 
            this.m_greenCheckBox.AutoSize = true;
            this.m_greenCheckBox.Location = new Point(102, 71);
            this.m_greenCheckBox.Name = "m_greenCheckBox";
            this.m_greenCheckBox.Size = new Size(55, 17);
            this.m_greenCheckBox.TabIndex = 4;
            this.m_greenCheckBox.Text = "Green";
            this.m_greenCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_redCheckBox
            // 
            this.m_redCheckBox.AutoSize = true;
            this.m_redCheckBox.Location = new Point(102, 48);
            this.m_redCheckBox.Name = "m_redCheckBox";
            this.m_redCheckBox.Size = new Size(46, 17);
            this.m_redCheckBox.TabIndex = 4;
            this.m_redCheckBox.Text = "Red";
            this.m_redCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_greyCheckBox
            // 
            this.m_greyCheckBox.AutoSize = true;
            this.m_greyCheckBox.Location = new Point(102, 24);
            this.m_greyCheckBox.Name = "m_greyCheckBox";
            this.m_greyCheckBox.Size = new Size(48, 17);
            this.m_greyCheckBox.TabIndex = 4;
            this.m_greyCheckBox.Text = "Grey";
            this.m_greyCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_displayLabel
            // 
            this.m_displayLabel.AutoSize = true;
            this.m_displayLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_displayLabel.Location = new Point(99, 7);
            this.m_displayLabel.Name = "m_displayLabel";
            this.m_displayLabel.Size = new Size(48, 13);
            this.m_displayLabel.TabIndex = 3;
            this.m_displayLabel.Text = "Display";
            // 
            // m_rowRadioButton
            // 
            this.m_rowRadioButton.AutoSize = true;
            this.m_rowRadioButton.Location = new Point(7, 47);
            this.m_rowRadioButton.Name = "m_rowRadioButton";
            this.m_rowRadioButton.Size = new Size(47, 17);
            this.m_rowRadioButton.TabIndex = 2;
            this.m_rowRadioButton.Text = "Row";
            this.m_rowRadioButton.UseVisualStyleBackColor = true;
            this.m_rowRadioButton.Click += new EventHandler(this.RowRadioButton_Click);
            // 
            // m_columnRadioButton
            // 
            this.m_columnRadioButton.AutoSize = true;
            this.m_columnRadioButton.Checked = true;
            this.m_columnRadioButton.Location = new Point(7, 24);
            this.m_columnRadioButton.Name = "m_columnRadioButton";
            this.m_columnRadioButton.Size = new Size(60, 17);
            this.m_columnRadioButton.TabIndex = 1;
            this.m_columnRadioButton.TabStop = true;
            this.m_columnRadioButton.Text = "Column";
            this.m_columnRadioButton.UseVisualStyleBackColor = true;
            this.m_columnRadioButton.Click += new EventHandler(this.ColumnRadioButton_Click);
            // 
            // m_plotModeLabel
            // 
            this.m_plotModeLabel.AutoSize = true;
            this.m_plotModeLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.m_plotModeLabel.Location = new Point(7, 7);
            this.m_plotModeLabel.Name = "m_plotModeLabel";
            this.m_plotModeLabel.Size = new Size(64, 13);
            this.m_plotModeLabel.TabIndex = 0;
            this.m_plotModeLabel.Text = "Plot Mode";
            // 
            // HistogramControlInternal
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_tabPageControl);
            this.Controls.Add(this.m_histogramDrawingControl);
            this.MinimumSize = new Size(640, 250);
            this.Name = "HistogramControlInternal";
            this.Size = new Size(640, 488);
            this.m_tabPageControl.ResumeLayout(false);
            this.m_histogramPage.ResumeLayout(false);
            this.m_histogramPage.PerformLayout();
            this.m_binningGroupBox.ResumeLayout(false);
            this.m_binningGroupBox.PerformLayout();
            this.m_optionsGroupBox.ResumeLayout(false);
            this.m_optionsGroupBox.PerformLayout();
            ((ISupportInitialize)(this.m_maxPercentUpDown)).EndInit();
            this.m_rowColPlotPage.ResumeLayout(false);
            this.m_rowColPlotPage.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
