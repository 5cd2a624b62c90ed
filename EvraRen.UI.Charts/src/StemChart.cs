/*
 * Draws each series as stems rising from a shared base level. Every series is built in AddSeries
 * as a StemSeries with a mouse-down handler, which Clear detaches again. New series read
 * BaseValue, and setting it pushes the value into existing series. A logarithmic axis takes
 * BaseValue as its lower limit.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using EvraRen.Presenter.Base;
using EvraRen.UI.Charts.Common;
using EvraRen.Utilities;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace EvraRen.UI.Charts
{
    public class StemChart : DataPointSeriesChart, IStemChart
    {
        private double _baseValue;

        public StemChart()
        {

        }

        [ExcludeFromCodeCoverage] // Очищаем события
        public override void Clear()
        {
            // Detaches the handler attached in AddSeries while the series are still listed in the
            // model.
            _plotModel.Series.ForEach(item => item.MouseDown -= Series_MouseDown);
            base.Clear();
        }

        private void SetSeriesBaseValueIfAny(double baseValue)
        {
            // Casts each series to StemSeries, so the model must hold only series made by
            // AddSeries.
            _plotModel.Series.ForEach(item => ((StemSeries)item).Base = baseValue);
        }

        [ExcludeFromCodeCoverage]
        protected override Series AddSeries(object moniker)
        {
            // Decimation thins dense data for drawing, and turning off interpolation makes the
            // tracker report only real stems.
            var series = new StemSeries
            {
                Title = moniker.ToString(),
                Base = BaseValue,
                Decimator = OxyPlot.Decimator.Decimate,
                CanTrackerInterpolatePoints = false
            };

            SetLineThickness(series, _lineThickness);
            SetMarkersVisibility(series, _showMarkers);

            series.MouseDown += Series_MouseDown;
            _plotModel.Series.Add(series);
            return series;
        }

        [ExcludeFromCodeCoverage]
        protected override OxyPlot.Axes.Axis SetAxisType(OxyPlot.Axes.Axis axis, AxisType type)
        {
            var returnAxis = base.SetAxisType(axis, type);

            if (type == AxisType.Logarithmic)
            {
                // Starts a logarithmic axis at the current base value with no padding, so stems
                // begin at the bottom edge; later BaseValue changes do not move it.
                returnAxis.AbsoluteMinimum = 0;
                returnAxis.Minimum = BaseValue;
                returnAxis.MinimumPadding = 0;
            }

            return returnAxis;
        }

        /// <summary>
        /// Retrieves whether maxHighQualityPointCount is reached while adding new point to series. Regardless the method result, if the method is called, then series' are permanently updated.
        /// </summary>
        /// <returns>True if maxHighQualityPointCount is reached or exceeded.</returns>
        protected override bool IsMaxHighQualityPointCountReached()
        {
            // Counts visible points over all series. With HighQualityPointCount at 1000, 1000
            // visible points return false and 1001 return true.
            int hqCountPlus1 = 0;
            foreach (var plotModelCurve in _plotModel.Series)
            {
                foreach (var dataPoint in ((StemSeries)plotModelCurve).Points)
                {
                    if (IsPointVisible(dataPoint))
                    {
                        hqCountPlus1++;
                    }
                }
            }

            return hqCountPlus1 > HighQualityPointCount;
        }

        #region IStemChart

        [UsedImplicitly]
        public double BaseValue
        {
            get { return _baseValue; }

            set
            {
                _baseValue = value;
                // Existing series take the new base at once; series added later read it in
                // AddSeries.
                SetSeriesBaseValueIfAny(value);
            }
        }
        #endregion
    }
}
