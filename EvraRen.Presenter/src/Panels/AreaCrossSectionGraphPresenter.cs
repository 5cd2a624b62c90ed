/*
 * Plots strain values along the selected paths of each scene's reference grid area for the frame
 * being shown, and adds fitted E1 and E2 curves when a path carries both strains. While a project
 * is open, the graph is rebuilt on every seek and on every grid-point change in any scene's
 * reference data. Each rebuild clears the view, fixes the Y scale from all scenes, adds one series
 * per selected path and plotted strain, then finalizes the graph. The presentation settings supply
 * the analysis specimen size, the curve segment count and the graph parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Regression;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    /// <summary>
    /// This presenter for <see cref="IAreaCrossSectionGraphView"/> shows the strains along the selected paths of grid areas.
    /// </summary>
    public class AreaCrossSectionGraphPresenter : MasterViewProjectLifetimeAwarePresenter<IAreaCrossSectionGraphView>
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaCrossSectionGraphPresenter"/> class.
        /// </summary>
        /// <param name="appServices">The application services for presenters.</param>
        /// <param name="view">The area cross-section graph view.</param>
        protected AreaCrossSectionGraphPresenter(ApplicationUiServices appServices, IAreaCrossSectionGraphView view)
            : base(appServices, view)
        {
        }

        #endregion

        protected override void OnProjectOpened()
        {
            // Subscribes to every scene so that editing grid points in any scene redraws the
            // graph; OnProjectClosing removes these same handlers.
            foreach (ISceneStorage sceneStorage in ProjectStorageOrNull.SceneStorages)
            {
                sceneStorage.ReferenceDataChanged += SceneStorage_ReferenceDataChanged;
            }

            ShownFramesManagerOrNull.ShownFrames += ShownFramesManager_ShownFrames;
        }

        protected override void OnProjectClosing()
        {
            // Unsubscribes in the reverse order of OnProjectOpened, while the project storage is
            // still available to enumerate the scenes.
            ShownFramesManagerOrNull.ShownFrames -= ShownFramesManager_ShownFrames;

            foreach (ISceneStorage sceneStorage in ProjectStorageOrNull.SceneStorages)
            {
                sceneStorage.ReferenceDataChanged -= SceneStorage_ReferenceDataChanged;
            }
        }

        private void SceneStorage_ReferenceDataChanged(object sender, ReferenceTrackedDataChangedEventArgs e)
        {
            // Other change reasons are ignored; only a change of grid points alters the
            // cross-section values.
            if (e.Reason == DataChangeReason.GridPointsChanged)
            {
                // The graph is redrawn for the frame currently shown, since this event carries no
                // frame index of its own.
                ShowCrossSectionDataInGraph(ShownFramesManagerOrNull.FrameIndexOrNegative);
            }
        }

        private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
        {
            switch (e.EventType)
            {
            // Only seeks redraw the graph; other shown-frame event types leave it as it is.
            case ShownFramesEventType.SeekPerformed:
                ShowCrossSectionDataInGraph(e.FrameIndexOrNegative);
                break;
            }
        }

        private void ShowCrossSectionDataInGraph(int index)
        {
            // With no frames loaded there is no computed data to index, so the previous graph is
            // left untouched.
            if (ProjectStorageOrNull.FrameStorage.Count == 0)
            {
                return;
            }

            _masterView.ClearGraph();

            // The Y scale is set before any series is added and does not depend on the frame
            // index.
            SetAxisYScale();

            foreach (ISceneStorage sceneStorage in ProjectStorageOrNull.SceneStorages)
            {
                ReferenceGridArea gridInfo = sceneStorage.CameraStorages[0].ReferenceData.GetGridArea(); //gridInfo may be null

                // A scene is skipped unless it has a grid area, selected paths, and at least one
                // strain among its selected value types.
                if (gridInfo == null || gridInfo.SelectedPaths == null || !gridInfo.SelectedValueTypes.Intersect(GraphDataValueTypeExtensions.Strains).Any())
                {
                    continue;
                }

                // There may be no computed result for this frame yet, for example before
                // computation has run.
                RealTrackedData computedData = sceneStorage.ComputedData[index];

                if (computedData == null)
                {
                    continue;
                }

                // The cast requires computed data in this slot to be DeformedTrackedData; any
                // other type throws InvalidCastException.
                IGridData gridData = ((DeformedTrackedData)computedData).GetGridArea(); //gridData may be null

                if (gridData == null)
                {
                    continue;
                }

                foreach (ISelectedPath selectedPath in gridInfo.SelectedPaths)
                {
                    AddSeries(gridData, gridInfo, selectedPath);
                }
            }

            PresentationSettings presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            // FinalizeGraph is called even when no scene added a series, so the view is finalized
            // after every clear.
            _masterView.FinalizeGraph(presentationSettings.GraphParameters);
        }

        private void AddSeries(IGridData gridData, ReferenceGridArea gridInfo, ISelectedPath selectedPath)
        {
            // An empty path has no points to plot, so it adds no series.
            if (selectedPath.Points.Count == 0)
            {
                return;
            }

            List<double?> positions = selectedPath.GetPathPointsPositions(gridData);
            // At least two known positions are needed to span an X range. For example, [0, null,
            // 2.5] passes, while [null, 1.0] returns.
            if (positions == null || positions.Count(item => item.HasValue) < 2)
            {
                return;
            }

            // For grid "G", description "E1" and path "P" the name is "G: E1(P)", with no space
            // before the parenthesis.
            Func<string, string> seriesNameGetter = desc => gridInfo.Name + ": " + desc + "(" + selectedPath.Name + ")";
            var usedStrains = new Dictionary<GraphDataValueType, double?[]>();
            foreach (GraphDataValueType strainType in GraphDataValueTypeExtensions.Strains)
            {
                if (gridInfo.SelectedValueTypes.Contains(strainType))
                {
                    // A strain is plotted only when it is selected and the grid holds at least one
                    // non-null value for it. One value is read per path point, so the values line
                    // up with the positions.
                    if (!gridData.GetValues(strainType).All(o => o == null))
                    {
                        var values = selectedPath.Points.Select(p => gridData.GetSelectedPointValue(p, strainType)).ToArray();
                        _masterView.AddSeries(seriesNameGetter(strainType.GetDescription()), positions, values);
                        usedStrains.Add(strainType, values);
                    }
                }
            }

            // The curve fit needs both StrainE1 and StrainE2 series for this path; otherwise only
            // the raw series stay on the graph.
            if (!usedStrains.ContainsKey(GraphDataValueType.StrainE1) || !usedStrains.ContainsKey(GraphDataValueType.StrainE2))
            {
                return;
            }

            double?[] exxVals = usedStrains[GraphDataValueType.StrainE1];
            double?[] exyVals = usedStrains[GraphDataValueType.StrainE2];
            List<double> xInterpolated = FlcCrossSectionData.InterpolateMissingPositions(positions);
            var flcCrossSectionData = new FlcCrossSectionData(
                xInterpolated,
                exxVals,
                exyVals);

            PresentationSettings presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();

            double relativeSizeOfSpecimen = presentationSettings.PostProcessingParameters.FlcAnalysisRelativespecimenSize;
            // A size of zero or less disables the curve fit, while the raw strain series are kept.
            if (relativeSizeOfSpecimen <= 0)
            {
                return; //No valid size defined.
            }

            var analyzer = new FlcAnalyzer(new FlcAnalyzer.Params()
            {
                RelativeSizeOfSpecimen = relativeSizeOfSpecimen
            });

            double radius;
            Func<double, double> e1Line;
            Func<double, double> e2Line;
            bool[] interpolated;
            FlcAnalysisResult flcAnalysisResult = analyzer.AnalyzeCrossSection(
                flcCrossSectionData,
                out radius,
                out e1Line,
                out e2Line,
                out interpolated);

            // Any result other than OK adds no curves, and the raw series already added are kept.
            if (flcAnalysisResult != FlcAnalysisResult.OK)
            {
                return; //Error in the analysis. Skip this.
            }

            int functionSegmentCount = presentationSettings.PostProcessingParameters.SectionSegmentCount;
            // Both curves are sampled over the same X span, from the first to the last entry of
            // xInterpolated, with the configured number of segments.
            _masterView.AddFunctionSeries(seriesNameGetter(PresenterStrings.strainE1CurveStr), e1Line, xInterpolated[0], xInterpolated[xInterpolated.Count - 1], functionSegmentCount);
            _masterView.AddFunctionSeries(seriesNameGetter(PresenterStrings.strainE2CurveStr), e2Line, xInterpolated[0], xInterpolated[xInterpolated.Count - 1], functionSegmentCount);
        }

        private void SetAxisYScale()
        {
            var refRange = new RangeF();
            // Every scene with a grid area counts, including scenes that have no selected paths.
            foreach (ISceneStorage sceneStorage in ProjectStorageOrNull.SceneStorages)
            {
                ReferenceGridArea gridInfo = sceneStorage.CameraStorages[0].ReferenceData.GetGridArea();

                if (gridInfo != null)
                {
                    List<float> stCollector = new List<float>();
                    // The minimum and maximum of each strain type's global range are gathered. For
                    // example, ranges [-0.1, 0.3] and [-0.05, 0.2] give a minimum of -0.1 and a
                    // maximum of 0.3.
                    foreach (GraphDataValueType strainType in GraphDataValueTypeExtensions.Strains)
                    {
                        RangeF strainRange = gridInfo.GlobalRanges.Get(strainType);
                        stCollector.Add(strainRange.Min);
                        stCollector.Add(strainRange.Max);
                    }

                    // The bounds only ever widen, so the final axis always contains the initial
                    // RangeF bounds as well as every scene's strain extremes.
                    if (stCollector.Min() < refRange.Min)
                    {
                        refRange.Min = stCollector.Min();
                    }

                    if (stCollector.Max() > refRange.Max)
                    {
                        refRange.Max = stCollector.Max();
                    }
                }
            }

            _masterView.SetAxisYScale(refRange.Min, refRange.Max);
        }
    }
}
