/*
 * A WinForms user control that hosts an OxyPlot PlotView bound to a PlotModel and holds the chart
 * state shared by its subclasses. The constructor builds the layout. Outside the designer it then
 * links the model, sets up the axes, palette, legend and controller, and only after that
 * subscribes the double-click and axis-change handlers. EnableInteractivity binds or unbinds the
 * mouse commands, while zoom events and double-click resets switch antialiasing using the
 * subclass's point-count test. The chart can be exported as a PDF to a temporary file, or as a PNG
 * to the clipboard or a file after the user confirms image settings in a dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using EvraRen.Presenter.Base.DataTypes;
using EvraRen.UI.Charts.Annotations;
using EvraRen.UI.Charts.Common;
using EvraRen.UI.Charts.Dialogs;
using EvraRen.UI.Controls;
using EvraRen.Utilities;

using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

namespace EvraRen.UI.Charts
{
    /// <summary>
    /// Subclasses decide the point-count threshold, how series are created and how each axis
    /// auto-scales.
    /// </summary>
    public abstract class Chart : UserControl, IChart, IDisplayedChartImageProvider
    {
        protected readonly PlotView _plotView = new PlotView();
        protected readonly PlotModel _plotModel = new PlotModel();
        private bool _isEnabledVPan = true, _isEnabledHPan = true, _isEnabledVZoom = true, _isEnabledHZoom = true;

        private const int DefaultNumberOfDecimalPlaces = 4;

        /// <summary>
        /// Wrappers around the X and Y OxyPlot axes; they stay null in the designer because
        /// InitChart is skipped there, which is why the format setters return early in design mode.
        /// </summary>
        protected AxisWrapper _xAxis, _yAxis;
        /// <summary>
        /// Hover tracking command created in InitChart; it is bound to mouse enter only while
        /// interactivity is enabled.
        /// </summary>
        private IViewCommand<OxyMouseEventArgs> _hoverTrack;
        internal CustomTrackerManipulator TrackerManipulator;
        /// <summary>
        /// Also gates the double-click reset, so double-clicks do nothing while interactivity is
        /// off.
        /// </summary>
        protected bool _isInteractivityEnabled = false;
        private bool _useExactNumberOfDecimalPlaces = false;
        /// <summary>
        /// Holds zero until InitChart assigns the default of four through the property setter.
        /// </summary>
        private int _numberOfDecimalPlaces;

        protected Chart()
        {
            InitializeComponent();

            // In the designer the model is never linked, so no axes or handlers exist.
            if (FormExtensions.IsInDesignMode())
                return;

            _plotView.Model = _plotModel;

            // InitChart must run first because RegisterEvents subscribes to the axis wrappers it
            // creates.
            InitChart();
            RegisterEvents();
        }

        public void InvalidateChart()
        {
            // Passing true refreshes the series data as well as asking the view to redraw.
            _plotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Recomputes the model with updated data through the IPlotModel interface; unlike
        /// InvalidateChart, it does not ask the view to redraw.
        /// </summary>
        public void UpdateChart()
        {
            ((IPlotModel) _plotModel).Update(true);
        }

        /// <summary>
        /// The expandable converter lets a property grid open the axis and edit its members.
        /// </summary>
        [TypeConverter(typeof (ExpandableObjectConverter))]
        public IAxis AxisX
        {
            get { return _xAxis; }
        }

        [TypeConverter(typeof (ExpandableObjectConverter))]
        public IAxis AxisY
        {
            get { return _yAxis; }
        }

        public string Title
        {
            get { return _plotModel.Title; }
            set { _plotModel.Title = value; }
        }

        public bool IsEnabledVPan
        {
            get { return _isEnabledVPan; }
            set { _isEnabledVPan = value; }
        }

        public bool IsEnabledHPan
        {
            get { return _isEnabledHPan; }
            set { _isEnabledHPan = value; }
        }

        public bool IsEnabledVZoom
        {
            get { return _isEnabledVZoom; }
            set { _isEnabledVZoom = value; }
        }

        public bool IsEnabledHZoom
        {
            get { return _isEnabledHZoom; }
            set { _isEnabledHZoom = value; }
        }

        /// <summary>
        /// The getter reads only the X axis, while the setter writes both axes, so they stay in
        /// step when changed here.
        /// </summary>
        public bool UseSuperExponentialFormat
        {
            get { return _xAxis.UseSuperExponentialFormat; }
            set
            {
                if(FormExtensions.IsInDesignMode())
                    return;
                _xAxis.UseSuperExponentialFormat = value;
                _yAxis.UseSuperExponentialFormat = value;
            }
        }

        /// <summary>
        /// This setter and the NumberOfDecimalPlaces setter both rebuild the format from the
        /// current pair of values and push it to both axes, so setting either one keeps the axes
        /// consistent.
        /// </summary>
        public bool UseExactNumberOfDecimalPlaces
        {
            get { return _useExactNumberOfDecimalPlaces; }
            set
            {
                if (FormExtensions.IsInDesignMode())
                    return;

                _useExactNumberOfDecimalPlaces = value;
                string format = StringConversions.GetStringFormat(NumberOfDecimalPlaces, UseExactNumberOfDecimalPlaces);
                SetAxisStringFormat(format);
            }
        }

        public int NumberOfDecimalPlaces
        {
            get { return _numberOfDecimalPlaces; }
            set
            {
                if (FormExtensions.IsInDesignMode())
                    return;

                _numberOfDecimalPlaces = value;
                string format = StringConversions.GetStringFormat(NumberOfDecimalPlaces, UseExactNumberOfDecimalPlaces);
                SetAxisStringFormat(format);
            }
        }

        private void SetAxisStringFormat(string format)
        {
            _xAxis.StringFormat = format;
            _yAxis.StringFormat = format;
        }

        /// <summary>
        /// This only ever switches smoothing on; when the threshold is reached it leaves the
        /// current decorator as it is, unlike ToggleAntialiasingIfNecessary.
        /// </summary>
        public void TurnOnAntialiasingIfPossible()
        {
            if (!IsMaxHighQualityPointCountReached())
            {
                // The decorator factory wraps every render context; Aliased false means shapes are
                // drawn smoothed.
                _plotModel.RenderingDecorator = rc => new RenderingDecorator(rc) {Aliased = false};
            }
        }

        public void TurnOffAntialiasing()
        {
            _plotModel.RenderingDecorator = rc => new RenderingDecorator(rc) { Aliased = true };
        }

        /// <summary>
        /// Removes all series, annotations and category labels but keeps the axes themselves, then
        /// restores their default ranges.
        /// </summary>
        public virtual void Clear()
        {
            _plotModel.Series.Clear();
            _plotModel.Annotations.Clear();
            // Category labels live on the axis rather than on a series, so removing the series
            // alone would leave them in place.
            _plotModel.Axes.Where(item => item is CategoryAxis).ForEach(item => (item as CategoryAxis).Labels.Clear());
            ResetAxes();
        }

        public void SetAxisTitles(string xAxisTitle, string yAxisTitle)
        {
            _xAxis.Title = xAxisTitle;
            _yAxis.Title = yAxisTitle;
        }

        public void SetAxisXType(AxisType type)
        {
            // SetAxisType removes the old axis from the model, and the wrapper then points at the
            // new one.
            _xAxis.AssociatedAxis = SetAxisType(_xAxis.AssociatedAxis, type);
        }

        public void SetAxisYType(AxisType type)
        {
            _yAxis.AssociatedAxis = SetAxisType(_yAxis.AssociatedAxis, type);
        }

        public void AddAxisXCustomLabels(string[] labels)
        {
            _xAxis.AddAxisLabels(labels);
        }

        public void AddAxisYCustomLabels(string[] labels)
        {
            _yAxis.AddAxisLabels(labels);
        }

        public abstract void SetAxisXAutoScale(double minBound, double maxBound);

        public abstract void SetAxisYAutoScale(double minBound, double maxBound);

        /// <summary>
        /// Renders the model as a PDF at its current on-screen size with a white background; the
        /// caller receives the path and decides what happens to the file.
        /// </summary>
        public string AcquireDisplayedImage()
        {
            var imagePars = GetDefaultImageParameters();

            var exporter = new PdfExporter { Width = imagePars.Width, Height = imagePars.Height, Background = OxyColor.FromArgb(imagePars.BackColor.A, imagePars.BackColor.R, imagePars.BackColor.G, imagePars.BackColor.B) };
            string fileName = Path.GetTempFileName();
            // Only the name changes here; File.Create then creates the .pdf file, overwriting one
            // already at that path.
            fileName = Path.ChangeExtension(fileName, "pdf");
            using(var fileStream = File.Create(fileName))
            {
                exporter.Export(_plotModel, fileStream);
            }
            
            return fileName;
        }

        /// <summary>
        /// The dialog opens prefilled with the on-screen size and a white background; if it is
        /// cancelled, nothing is copied.
        /// </summary>
        public void CopyToClipboard()
        {
            using (var graphImageDialog = new ExportGraphImageDialog())
            {
                graphImageDialog.ImageParameters = GetDefaultImageParameters();

                if (graphImageDialog.ShowDialog() == DialogResult.OK)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ExportChartToPngStream(ms, graphImageDialog.ImageParameters);
                        // The PNG was just written, so the stream must be rewound before
                        // Image.FromStream can read it from the start.
                        ms.Position = 0;

                        using (Image image = Image.FromStream(ms))
                        {
                            Clipboard.SetImage(image);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is written unless the dialog returns OK; File.Create replaces any existing file
        /// with that name.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            using (var graphImageDialog = new ExportGraphImageDialog())
            {
                graphImageDialog.ImageParameters = GetDefaultImageParameters();

                if (graphImageDialog.ShowDialog() == DialogResult.OK)
                {
                    using (var fileStream = File.Create(fileName))
                    {
                        ExportChartToPngStream(fileStream, graphImageDialog.ImageParameters);
                    }
                }
            }
        }

        private ExportGraphImageParameters GetDefaultImageParameters()
        {
            // The model's size is truncated to whole pixels, so a width of 640.7 becomes 640.
            return new ExportGraphImageParameters((int)_plotModel.Width, (int)_plotModel.Height, Color.White);
        }

        /// <summary>
        /// Each axis takes part in interactivity only when both the global switch and its own zoom
        /// flag are on: for example, enabled true with IsEnabledHZoom false leaves the X axis
        /// inactive. The zoom flags are read only here, so changing them later has no effect until
        /// this is called again.
        /// </summary>
        public virtual void EnableInteractivity(bool enabled)
        {
            _isInteractivityEnabled = enabled;
            _xAxis.EnableInteractivity(enabled && IsEnabledHZoom);
            _yAxis.EnableInteractivity(enabled && IsEnabledVZoom);
            if (enabled)
            {
                // Mouse enter starts hover tracking, the wheel zooms, a left drag pans and a
                // middle drag draws a zoom rectangle.
                _plotView.Controller.BindMouseEnter(_hoverTrack);
                _plotView.Controller.BindMouseWheel(PlotCommands.ZoomWheel);
                _plotView.Controller.BindMouseDown(OxyMouseButton.Left, PlotCommands.PanAt);
                _plotView.Controller.BindMouseDown(OxyMouseButton.Middle, PlotCommands.ZoomRectangle);
            }
            else
            {
                _plotView.Controller.UnbindMouseEnter();
                _plotView.Controller.UnbindMouseWheel();
                _plotView.Controller.UnbindMouseDown(OxyMouseButton.Left);
                _plotView.Controller.UnbindMouseDown(OxyMouseButton.Middle);
            }
        }

        public virtual void SetSeriesVisibilityFlags(Dictionary<string, bool> visibilityFlags)
        {
            // Each series is looked up by title or by its X/Y name pair; a name that is missing
            // from the dictionary makes the indexer throw.
            _plotModel.Series.ForEach(item => item.IsVisible = IsSeriesVisible(item, visibilityFlags));
        }

        public void AddChartAnnotation(IChartAnnotation annotation)
        {
            _plotModel.Annotations.Add(annotation.Annotation);
        }

        public void SetCursor(Cursor cursor)
        {
            _plotView.Cursor = cursor;
        }

        public string[] GetSeriesNames()
        {
            // Series without a title are skipped, so positions here need not match
            // GetSeriesVisibilityFlags, which includes every series.
            return _plotModel.Series.Where(item => !string.IsNullOrEmpty(item.Title)).Select(item => item.Title).ToArray();
        }

        public virtual bool[] GetSeriesVisibilityFlags()
        {
            return _plotModel.Series.Select(item => item.IsVisible).ToArray();
        }

        public virtual void SetSeriesVisibilityFlags(bool[] flags)
        {
            // Flags are matched to series by position; an array longer than the series list is
            // rejected.
            if (flags.Length > _plotModel.Series.Count)
            {
                throw new ChartException("flags array length and series count mismatch.");
            }
            _plotModel.Series.ForEach((item, i) => item.IsVisible = flags[i]);
        }

        #region Private methods

        /// <summary>
        /// The plot view is docked to fill the control and shows a hand cursor while panning.
        /// </summary>
        private void InitializeComponent()
        { 
            SuspendLayout();
            // 
            // _plotView
            // 
            _plotView.BackColor = System.Drawing.Color.White;
            _plotView.Dock = System.Windows.Forms.DockStyle.Fill;
            _plotView.Location = new System.Drawing.Point(0, 0);
            _plotView.Name = "_plotView";
            _plotView.PanCursor = Cursors.Hand;
            Controls.Add(_plotView);
            // 
            // Chart
            // 
            Name = "Chart";
            ResumeLayout(false);

        }

        private void InitChart()
        {
            // Both axes start as linear, with dotted major gridlines and titles that are not
            // clipped.
            var xAxis = new LinearAxis { Position = AxisPosition.Bottom, ClipTitle = false, MajorGridlineStyle = LineStyle.Dot };
            var yAxis = new LinearAxis { Position = AxisPosition.Left, ClipTitle = false, MajorGridlineStyle = LineStyle.Dot };
            _xAxis = new AxisWrapper(xAxis, _plotModel);
            _yAxis = new AxisWrapper(yAxis, _plotModel);
            
            // Assigning through the property also pushes the matching format string to both axes.
            NumberOfDecimalPlaces = DefaultNumberOfDecimalPlaces;
            
            // OxyPlot takes series colours from this list in order when a series has none of its
            // own.
            _plotModel.DefaultColors = new List<OxyColor>
            {
                OxyColor.FromRgb(051, 160, 044),
                OxyColor.FromRgb(031, 120, 180),
                OxyColor.FromRgb(227, 026, 028),
                OxyColor.FromRgb(255, 127, 000),
                OxyColor.FromRgb(106, 061, 154),
                OxyColor.FromRgb(177, 089, 040),
                OxyColor.FromRgb(102, 102, 102),
                OxyColor.FromRgb(202, 178, 214),
                OxyColor.FromRgb(166, 206, 227),
                OxyColor.FromRgb(178, 223, 138),
                OxyColor.FromRgb(251, 154, 153),
                OxyColor.FromRgb(255, 255, 153)
            };

            _plotModel.Padding = new OxyThickness(0, 0, 15, 0);
            // The legend sits outside the plot area at the top centre, with its items laid out in
            // a row.
            _plotModel.LegendPosition = LegendPosition.TopCenter;
            _plotModel.LegendPlacement = LegendPlacement.Outside;
            _plotModel.LegendOrientation = LegendOrientation.Horizontal;
            _plotModel.LegendItemSpacing = 10;

            TrackerManipulator = new CustomTrackerManipulator(_plotView, 500);
            // Each mouse enter attaches the shared tracker manipulator to the view, so one tracker
            // instance serves every hover.
            _hoverTrack = new DelegatePlotCommand<OxyMouseEventArgs>((view, ctrl, args) =>
                ctrl.AddHoverManipulator(view, TrackerManipulator, args));

            var controller = new PlotController();
            // Removes OxyPlot's default right-button binding, so mouse handling comes only from
            // the bindings set in EnableInteractivity.
            controller.UnbindMouseDown(OxyMouseButton.Right);
            _plotView.Controller = controller;
        }

        private void RegisterEvents()
        {
            _plotView.MouseDoubleClick += PlotView_MouseDoubleClick;
            _xAxis.AxisChanged += AxisChanged;
            _yAxis.AxisChanged += AxisChanged;
        }

        private void PlotView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A left double-click while interactive restores the full view, re-evaluates
            // antialiasing for the newly visible range and redraws.
            if (e.Button == MouseButtons.Left && _isInteractivityEnabled)
            {
                ResetAxes();
                ToggleAntialiasingIfNecessary();
                InvalidateChart();
            }
        }

        public void ResetAxes()
        {
            // Resets every axis in the model, including any that are not held by the wrappers.
            foreach (Axis item in _plotModel.Axes)
                item.Reset();
        }

        private void AxisChanged(object sender, AxisChangedEventArgs e)
        {
            // Only zoom changes re-evaluate antialiasing; pans and other changes are ignored.
            if (e.ChangeType == AxisChangeTypes.Zoom)
            {
                ToggleAntialiasingIfNecessary();
            }
        }

        private void ToggleAntialiasingIfNecessary()
        {
            // The subclass's point-count test chooses between smoothed and aliased drawing.
            if (!IsMaxHighQualityPointCountReached())
            {
                _plotModel.RenderingDecorator = rc => new RenderingDecorator(rc) {Aliased = false};
            }
            else
            {
                _plotModel.RenderingDecorator = rc => new RenderingDecorator(rc) { Aliased = true };
            }
        }

        protected Series GetSeries(string seriesName)
        {
            // Returns the first series whose title matches, or null; the list is scanned twice,
            // once by Any and once by First.
            if (IsSeriesAvailable(seriesName))
                return _plotModel.Series.First(item => item.Title == seriesName);
            return null;
        }

        protected bool IsSeriesAvailable(string seriesName)
        {
            return _plotModel.Series.Any(item => item.Title == seriesName);
        }

        protected abstract bool IsMaxHighQualityPointCountReached();

        protected abstract Series AddSeries(object moniker);

        /// <summary>
        /// Only the settings copied below carry over to the new axis, so other state such as
        /// category labels or the current range starts fresh. An unsupported type throws before the
        /// model is touched.
        /// </summary>
        protected virtual Axis SetAxisType(Axis axis, AxisType type)
        {
            Axis newAxis;

            switch (type)
            {
                case AxisType.Linear:
                    newAxis = new LinearAxis();
                    break;

                case AxisType.Logarithmic:
                    newAxis = new LogarithmicAxis();
                    break;

                case AxisType.Category:
                    newAxis = new CategoryAxis();
                    break;

                default:
                    throw new ChartException("Axis type " + type + " is not implemented.");
            }

            newAxis.Title = axis.Title;
            newAxis.Position = axis.Position;
            newAxis.MajorGridlineStyle = axis.MajorGridlineStyle;
            newAxis.ClipTitle = axis.ClipTitle;
            newAxis.MajorStep = axis.MajorStep;
            newAxis.MinorStep = axis.MinorStep;
            newAxis.IsZoomEnabled = axis.IsZoomEnabled;
            newAxis.IsPanEnabled = axis.IsPanEnabled;
            newAxis.UseSuperExponentialFormat = axis.UseSuperExponentialFormat;
            newAxis.StringFormat = axis.StringFormat;

            // The AxisChanged subscription moves from the old axis to the new one, so zoom
            // handling keeps working after the swap.
            newAxis.AxisChanged += AxisChanged;

            axis.AxisChanged -= AxisChanged;
            _plotModel.Axes.Remove(axis);
            // The replacement is added at the end of the model's Axes collection rather than at
            // the old axis's position.
            _plotModel.Axes.Add(newAxis);

            return newAxis;
        }

        private void ExportChartToPngStream(Stream outputStream, ExportGraphImageParameters imagePars)
        {
            var exporter = new PngExporter { Width = imagePars.Width, Height = imagePars.Height, Background = OxyColor.FromArgb(imagePars.BackColor.A, imagePars.BackColor.R, imagePars.BackColor.G, imagePars.BackColor.B)};
            exporter.Export(_plotModel, outputStream);
        }

        /// <summary>
        /// A series tagged with an X/Y name pair is visible only if both names are flagged true;
        /// for example, X true and Y false hides it. Any other series is keyed by its title.
        /// </summary>
        protected bool IsSeriesVisible(Series series, Dictionary<string, bool> visibilityFlags)
        {
            var pair = series.Tag as SeriesNamePair;
            if (pair != null)
            {
                return visibilityFlags[pair.XValueName] && visibilityFlags[pair.YValueName];
            }
            return visibilityFlags[series.Title];
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The tracker manipulator is released only during explicit disposal, after the base
            // control has been disposed.
            if (disposing && TrackerManipulator != null)
                TrackerManipulator.Dispose();
        }

        #endregion
    }
}
