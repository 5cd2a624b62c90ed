using System;
using System.Diagnostics.CodeAnalysis;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.UI.Charts.Common;
using EvraRen.Utilities;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

namespace EvraRen.UI.Charts
{
    /// <summary>
    /// Heat map chart.
    /// </summary>
    public class HeatMapChart : Chart
    {
        /// <summary>
        /// The series.
        /// </summary>
        private OxyPlot.Series.HeatMapSeries _series;

        /// <summary>
        /// The axis.
        /// </summary>
        private CategoryColorAxis _colorAxis;

        /// <summary>
        /// Stores original data for redrawing heat-map after call <see cref="SetColorScale"/>.
        /// </summary>
        private double[,] _originalData;

        /// <summary>
        /// Stores used color scale transformator.
        /// </summary>
        private IColorScaleTransformator _colorScaleTransformator = new LinearColorScaleTransformator();

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapChart"/> class.
        /// </summary>
        public HeatMapChart()
        {
            // The colour axis is created before the series so AddSeries can read its key.
            AddColorAxis();
            SetAxisXType(AxisType.Category);
            SetAxisYType(AxisType.Category);

            // Series bind to these keys through XAxisKey and YAxisKey in AddSeries.
            _xAxis.Key = "xKey";
            _yAxis.Key = "yKey";

            ((CategoryAxis)_xAxis.AssociatedAxis).IsTickCentered = true;
            ((CategoryAxis)_yAxis.AssociatedAxis).IsTickCentered = true;
        }
        #region IHeatMapChart

        /// <summary>
        /// Sets data of heat map series.
        /// </summary>
        /// <param name="seriesName">The name of heat map series.</param>
        /// <param name="data">The points of series.</param>
        /// <param name="rgbaColors">The array of color in rgba format. Must contain four value for each colors.</param>
        public void SetData(string seriesName, double[,] data, byte[] rgbaColors)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (rgbaColors == null)
            {
                throw new ArgumentNullException("rgbaColors");
            }

            // Two RGBA colours take eight bytes, so fewer than eight cannot form a palette of two
            // colours.
            if (rgbaColors.Length < 8)
            {
                throw new ArgumentException("At least two argb values must exist.");
            }

            if (rgbaColors.Length % 4 != 0)
            {
                throw new ArgumentException("Bad format of colors. RGBA expected.");
            }

            // Kept untouched so that a later change of colour scale recomputes the cells from the
            // raw values rather than from already transformed ones.
            _originalData = data;

            var series = (OxyPlot.Series.HeatMapSeries)(GetSeries(seriesName) ?? AddSeries(seriesName));

            // The palette must be filled first, because the labels and the transformed cells both
            // depend on its colour count.
            SetColors(rgbaColors);

            SetColorScale(_colorScaleTransformator);

            // Bounds run from 0 to the length minus one, so each cell is centred on an integer
            // category; a 5 by 3 grid gives X1 = 4 and Y1 = 2.
            series.X0 = 0;
            series.X1 = data.GetLength(0) - 1;
            series.Y0 = 0;
            series.Y1 = data.GetLength(1) - 1;
        }

        public void SetColorAxisTitle(string title)
        {
            _colorAxis.Title = title;
        }

        #endregion

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            if (_colorAxis != null)
            {
                _colorAxis.Labels.Clear();
            }
            _originalData = null;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        /// <param name="minBound"></param>
        /// <param name="maxBound"></param>
        public override void SetAxisXAutoScale(double minBound, double maxBound)
        {
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        /// <param name="minBound"></param>
        /// <param name="maxBound"></param>
        public override void SetAxisYAutoScale(double minBound, double maxBound)
        {
        }

        public override void EnableInteractivity(bool enabled)
        {
            base.EnableInteractivity(enabled);

            if (enabled)
            {
                // The left mouse button shows the tracker only on existing cells, with no
                // interpolation between them.
                _plotView.Controller.BindMouseDown(OxyMouseButton.Left, PlotCommands.HoverPointsOnlyTrack);
            }
            else
            {
                _plotView.Controller.UnbindMouseDown(OxyMouseButton.Left);
            }

            // Unbound whether interactivity is on or off, so hovering alone never shows the
            // tracker.
            _plotView.Controller.UnbindMouseEnter();
        }

        [ExcludeFromCodeCoverage]
        public void SetLinearColorScale()
        {
            SetColorScale(new LinearColorScaleTransformator());
        }

        [ExcludeFromCodeCoverage]
        public void SetLogColorScale()
        {
            SetColorScale(new LogColorScaleTransformator());
        }

        [ExcludeFromCodeCoverage]
        public void SetDecibelColorScale()
        {
            SetColorScale(new DecibelColorScaleTransformator());
        }

        /// <summary>
        /// Retrieves whether maxHighQualityPointCount is reached while adding new point to series. Regardless the method result, if the method is called, then series' are permanently updated.
        /// </summary>
        /// <returns>True if maxHighQualityPointCount is reached or exceeded.</returns>
        protected override bool IsMaxHighQualityPointCountReached()
        {
            // Always true, so every call takes the path that updates the series permanently.
            return true;
        }

        /// <summary>
        /// <see cref="Chart.AddSeries"/>
        /// Adds new heat-map series.
        /// </summary>
        /// <param name="moniker">The name of new heat-map series.</param>
        /// <returns>New series added to <see cref="Chart._plotModel"/>.</returns>
        protected override OxyPlot.Series.Series AddSeries(object moniker)
        {
            // A single series instance is reused, so every series name maps to the same heat map.
            if (_series == null)
            {
                _series = new OxyPlot.Series.HeatMapSeries();
            }

            _series.Title = moniker.ToString();
            _series.ColorAxisKey = _colorAxis.Key;
            _series.XAxisKey = _xAxis.Key;
            _series.YAxisKey = _yAxis.Key;
            _series.TrackerFormatString = "{0}\n{1}: {2:0.###}\n{3}: {4:0.###}\n";

            if (!_plotModel.Series.Contains(_series))
            {
                _plotModel.Series.Add(_series);
            }

            if (_series.Data != null)
            {
                UpdateChart();
            }

            return _series;
        }

        /// <summary>
        /// Throws unless SetData has run; the chosen scale is stored only after that check, so an
        /// early call leaves the previous scale in place.
        /// </summary>
        private void SetColorScale(IColorScaleTransformator transofrmator)
        {
            if (_originalData == null)
            {
                throw new InvalidOperationException("Call SetData() firstly!");
            }

            _colorScaleTransformator = transofrmator;

            // Labels and cell data change under the plot model lock so a render never sees the two
            // out of step.
            lock (_plotModel.SyncRoot)
            {
                SetColorScaleLabels(_colorScaleTransformator);

                SetColorCategoryData(_originalData, _series, _colorScaleTransformator);
            }
        }

        private void SetColorScaleLabels(IColorScaleTransformator transformator)
        {
            if (_originalData == null)
            {
                throw new InvalidOperationException("Call SetData() firstly!");
            }

            _colorAxis.Labels.Clear();

            var colorsCount = _colorAxis.Palette.Colors.Count;
            // The minimum is computed with the flag set to true while the maximum has no flag, so
            // the two bounds may treat values differently.
            var minZ = _originalData.Min2D(true);
            var maxZ = _originalData.Max2D();

            // There is one label per band edge, so N colours give N + 1 labels: with 4 colours the
            // fractions are 0, 0.25, 0.5, 0.75 and 1.
            for (int i = 0; i <= colorsCount; i++)
            {
                string value = StringConversions.FormatValue(transformator.Transform(minZ, maxZ, i / (double)(colorsCount)), NumberOfDecimalPlaces, UseExactNumberOfDecimalPlaces, UseSuperExponentialFormat);
                _colorAxis.Labels.Add(value);
            }
        }

        private void SetColorCategoryData(double[,] data, OxyPlot.Series.HeatMapSeries series, IColorScaleTransformator transformator)
        {
            var min = data.Min2D(true);
            var max = data.Max2D();
            var colorsCount = _colorAxis.Palette.Colors.Count;

            // The array is reallocated only when its size changes; otherwise it is overwritten in
            // place.
            if (series.Data == null || series.Data.GetLength(0) != data.GetLength(0) || series.Data.GetLength(1) != data.GetLength(1))
            {
                series.Data = new double[data.GetLength(0), data.GetLength(1)];
            }

            for (int i = 0; i < data.GetLength(0); i++)
            {
                for (int j = 0; j < data.GetLength(1); j++)
                {
                    // Each raw value becomes a colour category index in the range 0 to colorsCount
                    // for the category colour axis.
                    series.Data[i, j] = transformator.InverseTransform(data[i, j], min, max, colorsCount);
                }
            }
        }

        /// <summary>
        /// Adds the color axis.
        /// </summary>
        private void AddColorAxis()
        {
            _colorAxis = new CategoryColorAxis
            {
                Position = AxisPosition.Right,
                Key = "ccc",
                InvalidCategoryColor = OxyColors.Gray
            };

            _plotModel.Axes.Add(_colorAxis);
        }

        /// <summary>
        /// Sets colors for color axis
        /// </summary>
        /// <param name="rgbaColors">Array of color bytes in rgba format</param>
        private void SetColors(byte[] rgbaColors)
        {
            _colorAxis.Minimum = 0d;
            // One category per colour: 16 bytes give 4 colours and a maximum of 4.
            _colorAxis.Maximum = rgbaColors.Length / 4;

            _colorAxis.Palette.Colors.Clear();

            // The bytes are read from the end, so the last RGBA group becomes the first palette
            // entry and the palette order is reversed. Each group is R, G, B, A, and alpha is
            // passed first to FromArgb.
            for (var i = rgbaColors.Length - 1; i >= 3; i = i - 4)
            {
                var col = OxyColor.FromArgb(rgbaColors[i], rgbaColors[i - 3], rgbaColors[i - 2], rgbaColors[i - 1]);
                _colorAxis.Palette.Colors.Add(col);
            }
        }
    }
}
