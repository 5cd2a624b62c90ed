/*
 * Runs the measured-data import window. When a project opens, it passes the graph parameters from
 * presentation settings and the identifiers of every enabled series in the reference graph data to
 * the view, then selects the first series. ShowGraphData builds one time/value pair per stored
 * frame for a chosen series and hands both arrays to the view. CheckReferenceIndexInRange asks the
 * user before accepting a frame range that leaves out the reference frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using JetBrains.Annotations;

namespace EvraRen.Presenter.Windows
{
    public class MeasuredDataImportToolPresenter : MasterViewProjectLifetimeAwarePresenter<IMeasuredDataImportToolView>
    {
        #region ctor

        protected MeasuredDataImportToolPresenter([NotNull] ApplicationUiServices appServices, IMeasuredDataImportToolView view)
            : base(appServices, view)
        {
        }

        #endregion

        #region Life cycle

        protected override void OnProjectOpened()
        {
            InitMeasuredGraphSeriesSelector();
            // Defaults the selection to the first entry of the list set just above.
            _masterView.ActiveSeriesIndex = 0;
        }

        protected override void OnProjectClosing()
        {          
        }

        private void InitMeasuredGraphSeriesSelector()
        {
            var graphParameters = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            _masterView.SetGraphParameters(graphParameters.GraphParameters);
            var enabledSeries = ProjectStorageOrNull.GetReferenceGraphData().GetAllEnabledGraphDataUnits().Select(item => item.SeriesIdentifier).ToArray();
            _masterView.SetMeasuredGraphSeriesSelectorItems(enabledSeries);
        }

        #endregion

        #region Presenter Methods

        public void ShowGraphData(GraphDataSeriesIdentifier outputValue)
        {
            // The two lists are filled in step, one entry per frame index, so time i and value i
            // always describe the same frame.
            var measuredDataTimes = new List<double>();
            var measuredDataValues = new List<double>();
            for (int i = 0; i < ProjectStorageOrNull.FrameStorage.Count; i++)
            {
                var graphDataPoint = ProjectStorageOrNull.GetGraphData(i).GetEnabledGraphDataUnit(outputValue.ToString());

                measuredDataTimes.Add(ProjectStorageOrNull.FrameStorage.GetMeasuredData(i).FrameRelativeTimeSeconds);
                // A frame with no enabled unit for this series gets NaN, which keeps the arrays
                // aligned; with 3 frames where frame 1 lacks data, the values become [v0, NaN,
                // v2].
                measuredDataValues.Add(graphDataPoint?.DataValue ?? Double.NaN);
            }

            _masterView.AddMeasuredData(outputValue.ToString(), measuredDataTimes.ToArray(), measuredDataValues.ToArray());
        }

        public bool CheckReferenceIndexInRange(int rangeStart, int rangeEnd)
        {
            // Example: for a range of 10 to 20, a reference index of 25 or 5 triggers the
            // question, while 15 returns true at once.
            var referenceIndex = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
            if (referenceIndex < rangeStart || referenceIndex > rangeEnd)
            {
                var isReferenceToBeChanged = MessageReporter.AskYesNoQuestion(PresenterStrings.referenceOutsideRange, false);
                // Only an explicit No rejects the range; any other answer keeps it.
                if (isReferenceToBeChanged.Result == EnhancedDialogResult.No)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

    }
}
