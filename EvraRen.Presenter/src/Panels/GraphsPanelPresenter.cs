/*
 * Drives the graphs panel and the scrollable results display from the open project's stored graph
 * data. It follows the project lifecycle, test and workflow states, frame seeks, storage changes,
 * filter and test-rig presets, and graph settings. Most refreshes go through
 * UpdateGraphsWithReporting. That method first updates the results table, then resolves which
 * preset graphs have data, then replots every stored frame and highlights the current frame.
 * During a live test or recomputation, a snapshot of the results display's visibility flags is
 * kept. Only that snapshot decides which series are appended to the chart history as each frame is
 * computed.
 */
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Testers;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.DataTypes;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Services;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraRen.Presenter.Panels
{
	/// <summary>
	/// Presenter for the graphs panel view; it also feeds a separate results display view passed in
	/// at construction.
	/// </summary>
	public class GraphsPanelPresenter : MasterViewProjectLifetimeAwarePresenter<IGraphsPanelView>
	{
		
		/// <summary>
		/// Preset name registered as reserved with the preset manager; its visibility is toggled
		/// apart from the other presets.
		/// </summary>
		public const string AreaCrossSectionGraph = "Area cross sections";

		private readonly IScrollableResultsDisplayView _resultsDisplayView;
		private readonly IViewFactory _viewFactory;
		private readonly GraphPresetManager _graphManager;

		/// <summary>
		/// Last-seen ratio bounds, compared against new graph parameters so that only a change in
		/// these bounds triggers a full graph rebuild.
		/// </summary>
		private double _currentPoissonMin;
		private double _currentPoissonMax;
		private double _currentPlasticMin;
		private double _currentPlasticMax;

		/// <summary>
		/// Visibility flags captured when a test or recomputation starts and cleared when it pauses
		/// or stops; chart-history filtering reads them.
		/// </summary>
		private Dictionary<string, bool> _chartHistoryVisibilityFlags;

		private PresentationSettings _presentationSettings;


		protected GraphsPanelPresenter(ApplicationUiServices appServices, IGraphsPanelView view, IScrollableResultsDisplayView resultsDisplayView) : base(appServices, view)
		{
			_viewFactory = appServices.ViewFactory;
			_graphManager = GraphPresetManager.Instance;
			_resultsDisplayView = resultsDisplayView;

			// The graph manager is a shared instance, so this registration applies to it globally
			// rather than per presenter.
			_graphManager.SetReservedPresetName(AreaCrossSectionGraph);
		}


		#region Overrides of Presenter

		protected override void OnWindowOpen()
		{
			base.OnWindowOpen();

			// Graph controls are rebuilt from the current presets each time the window opens.
			_masterView.HideAllGraphs();
			_masterView.CreatesGraphsForPresets(_graphManager.Presets);

			// These subscriptions are paired with the unsubscriptions in OnWindowClose.
			_appUiServices.DeviceManager.FindDeviceOfType<DigitalSyncBox>().ConnectionChanged += SyncBox_ConnectionChanged;
			TestRigPresetManager.Instance.PresetsChanged += TestRigPresetManager_PresetsChanged;
		}

		protected override void OnWindowClose()
		{
			_appUiServices.DeviceManager.FindDeviceOfType<DigitalSyncBox>().ConnectionChanged -= SyncBox_ConnectionChanged;
			TestRigPresetManager.Instance.PresetsChanged -= TestRigPresetManager_PresetsChanged;

			base.OnWindowClose();
		}

		#endregion

		#region Overrides of Presenter

		protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
		{
			base.OnTestStateChanged(sender, e);

			switch (e.TestState)
			{
				case DomainTestState.TestStarting: // When new measurement starts (but project isn't created yet)
				case DomainTestState.RecomputeStarting: // The new project and storage were created so they can accept a new data 
					// Interaction stays disabled until a pause or stop restores it. The visibility
					// snapshot is taken here so that chart-history points added during the run
					// follow the flags as they were at start.
					_masterView.InteractivityEnabled = false;
					_masterView.PrepareGraphsForNewData();

					_chartHistoryVisibilityFlags = _resultsDisplayView.GetVisibilityFlags();
					break;
				case DomainTestState.TestPaused:
				case DomainTestState.TestStopped:
				case DomainTestState.RecomputeStopped: // The data were loaded in the new storage
					// On pause or stop, every stored frame is replotted before interaction is
					// re-enabled.
					ShowRecordedData();
					_masterView.InteractivityEnabled = true;

					_chartHistoryVisibilityFlags = null;
					break;
			}
		}

		protected override void OnApplicationStateChanging(UiTestManager.WorkflowState state)
		{
			base.OnApplicationStateChanging(state);

			switch (state)
			{
				case UiTestManager.WorkflowState.PlayerStarting:
				case UiTestManager.WorkflowState.SaveVideoStarting:
					_masterView.InteractivityEnabled = false;
					break;
				case UiTestManager.WorkflowState.PlayerStopped:
				case UiTestManager.WorkflowState.SaveVideoStopped:
					_masterView.InteractivityEnabled = true;
					break;
				case UiTestManager.WorkflowState.DataImported:
					// Imported data needs the results table, the graph set and the plotted points
					// refreshed, in that order, because plotting uses the series indices resolved
					// by ShowGraphsForData.
					UpdateResultsDisplay();
					ShowGraphsForData();

					ShowRecordedData();
					break;
			}
		}

		protected override void OnProjectOpened()
		{
			// Each subscription here has a matching unsubscription in OnProjectClosing.
			ShownFramesManagerOrNull.ShownFrames += ShownFramesManager_ShownFrames;
			ProjectStorageOrNull.DataCleared += ProjectStorage_DataCleared;
			foreach (var sceneStorage in ProjectStorageOrNull.SceneStorages)
			{
				sceneStorage.ReferenceDataChanged += SceneStorage_ReferenceDataChanged;
			}
			FilteringManagerOrNull.PresetsChanged += ValueFilteringManager_PresetsChanged;

			_presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
			_presentationSettings.PropertyChanged += PresentationSettings_PropertyChanged;

			// Snapshot the ratio bounds so PresentationSettings_PropertyChanged can tell whether
			// they actually changed.
			_currentPoissonMin = _presentationSettings.GraphParameters.PoissonRatioMin;
			_currentPoissonMax = _presentationSettings.GraphParameters.PoissonRatioMax;
			_currentPlasticMin = _presentationSettings.GraphParameters.PlasticStrainRatioMin;
			_currentPlasticMax = _presentationSettings.GraphParameters.PlasticStrainRatioMax;

			_masterView.SetGraphParameters(_presentationSettings.GraphParameters);

			UpdateGraphsWithReporting();

			_masterView.InteractivityEnabled = true;
		}

		protected override void OnProjectClosing()
		{
			_masterView.InteractivityEnabled = false;
			_masterView.HideAllGraphs();

			// Clears the image providers that ShowGraphsForData handed to the test manager.
			TestManagerOrNull.SetGraphImageProviders(null);

			ProjectStorageOrNull.DataCleared -= ProjectStorage_DataCleared;
			foreach (var sceneStorage in ProjectStorageOrNull.SceneStorages)
			{
				sceneStorage.ReferenceDataChanged -= SceneStorage_ReferenceDataChanged;
			}
			FilteringManagerOrNull.PresetsChanged -= ValueFilteringManager_PresetsChanged;

			_presentationSettings.PropertyChanged -= PresentationSettings_PropertyChanged;

			ShownFramesManagerOrNull.ShownFrames -= ShownFramesManager_ShownFrames;
		}

		#endregion

		/// <summary>
		/// Plots one point per x/y pairing for each frame index from 0 to FrameStorage.Count - 1.
		/// No chart-history filtering is applied.
		/// </summary>
		private void AddRenderedData()
		{
			for (int i = 0; i < ProjectStorageOrNull.FrameStorage.Count; i++)
			{
				var graphsData = GetDataForGraphs(i, false);

				foreach (var graphData in graphsData)
				{
					_masterView.AddPoints(graphData.GraphName, graphData.XValues, graphData.YValues);
				}
			}
		}

		/// <summary>
		/// Rebuilds all plotted data in a fixed order: clear, add points, finalize against the
		/// presets, reapply the visibility flags read beforehand, highlight the shown frame, then
		/// render.
		/// </summary>
		private void ShowRecordedData()
		{
			var visibilityFlags = _resultsDisplayView.GetVisibilityFlags();

			_masterView.InteractivityEnabled = false;

			_masterView.PrepareGraphsForNewData();
			AddRenderedData();
			_masterView.FinalizeGraphs(_graphManager.Presets);
			UpdateSeriesVisibility(visibilityFlags, false);

			HightlightGraphPoints(ShownFramesManagerOrNull.FrameIndexOrNegative);
			_masterView.RenderGraphs();

			_masterView.InteractivityEnabled = true;
		}

		/// <summary>
		/// Resolves each series definition's identifiers into graph data indices and stores them on
		/// the preset. GetDataForGraphs later reads those indices, so this must run before any
		/// replot.
		/// </summary>
		private void ShowGraphsForData()
		{
			if (!IsProjectOpen) return;

			var projectMeasurementData = ProjectStorageOrNull.GetReferenceGraphData();

			List<GraphPreset> missingGraphs = new List<GraphPreset>();
			foreach (var currentGraph in _graphManager.Presets)
			{
				bool graphExists = false;
				foreach (var seriesDefinition in currentGraph.SeriesDefinitions)
				{
					// A wildcard axis takes every enabled data index matching the graph's axis
					// unit and category. A named axis takes its single index, or an empty array
					// when the name is not found.
					if (seriesDefinition.XValueIdentifier.IsWildcard)
					{
						seriesDefinition.XValueIndices = projectMeasurementData.GetEnabledGraphDataIndices(currentGraph.AxisXUnit, currentGraph.AxisXCategory);
					}
					else
					{
						int index = projectMeasurementData.GetGraphDataIndex(true, seriesDefinition.XValueIdentifier.ToString());
						seriesDefinition.XValueIndices = index >= 0 ? new[] { index } : new int[0];
					}

					if (seriesDefinition.YValueIdentifier.IsWildcard)
					{
						seriesDefinition.YValueIndices = projectMeasurementData.GetEnabledGraphDataIndices(currentGraph.AxisYUnit, currentGraph.AxisYCategory);
					}
					else
					{
						int index = projectMeasurementData.GetGraphDataIndex(true, seriesDefinition.YValueIdentifier.ToString());
						seriesDefinition.YValueIndices = index >= 0 ? new[] { index } : new int[0];
					}

					// A preset counts as having data when at least one of its series resolved both
					// an X and a Y index.
					graphExists |= seriesDefinition.XValueIndices.Length != 0 && seriesDefinition.YValueIndices.Length != 0;
				}

				if (graphExists)
				{
					missingGraphs.Add(currentGraph);
				}
			}

			_masterView.ShowGraphs(missingGraphs);

			ShowCrossSectionGraphIfDataAvailable();

			// Only the graphs shown here get image providers on the test manager.
			TestManagerOrNull.SetGraphImageProviders(_masterView.GetImageProviders(missingGraphs));
		}

		/// <summary>
		/// Picks the frame to show in the results table. It uses the shown frame, or the reference
		/// frame when none is shown (index -1).
		/// </summary>
		private void UpdateResultsDisplay(bool renamedOnly = false)
		{
			if (!IsProjectOpen) return;

			int index = ShownFramesManagerOrNull.FrameIndexOrNegative;
			if (index < 0)
			{
				index = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
			}

			// For the unlocked reference frame, the live reference graph data is shown instead of
			// that frame's stored data.
			if (index == ProjectStorageOrNull.ReferenceFrameIndexOrNegative && !ProjectStorageOrNull.ReferenceDataLocked)
			{
				_resultsDisplayView.SetDisplayedData(ProjectStorageOrNull.GetReferenceGraphData(), renamedOnly);
			}
			else
			{
				_resultsDisplayView.SetDisplayedData(ProjectStorageOrNull.GetGraphData(index), renamedOnly);
			}
		}

		private void ShowCrossSectionGraphIfDataAvailable()
		{
			bool hasAreaCrossSections = AreAreaCrossSectionsPresent();
			_masterView.SetAreaCrossSectionGraphVisibility(hasAreaCrossSections);
		}

		/// <summary>
		/// Looks only at the first camera storage of each scene. Returns true if any scene has a
		/// grid area with selected paths.
		/// </summary>
		private bool AreAreaCrossSectionsPresent()
		{
			if (!IsProjectOpen)
				return false;

			return ProjectStorageOrNull.SceneStorages.Any(storage =>
			{
				ReferenceGridArea gridArea = storage.CameraStorages[0].ReferenceData.GetGridArea();
				return gridArea != null && gridArea.SelectedPaths != null;
			});
		}

		/// <summary>
		/// Highlighting starts cleared, and with empty storage nothing stays highlighted. A
		/// negative frame index falls back to the reference frame.
		/// </summary>
		private void HightlightGraphPoints(int frameIndex)
		{
			_masterView.UnhighlightAllGraphPoints();
			if (ProjectStorageOrNull.IsEmpty) return;

			var graphsData = GetDataForGraphs(frameIndex >= 0 ? frameIndex : ProjectStorageOrNull.ReferenceFrameIndexOrNegative, false);
			foreach (var graphData in graphsData)
			{
				_masterView.HighlightGraphPoints(graphData.GraphName, graphData.XValues, graphData.YValues);
			}
		}

		/// <summary>
		/// Builds one GraphSeriesData per preset for the frame at index, pairing X units with Y
		/// units by the indices resolved in ShowGraphsForData.
		/// </summary>
		private List<GraphSeriesData> GetDataForGraphs(int index, bool forChartHistory)
		{
			bool showLockableData = !ProjectStorageOrNull.ReferenceDataLocked;
			var grahpData = ProjectStorageOrNull.GetGraphData(index);

			var result = new List<GraphSeriesData>();

			foreach (var preset in _graphManager.Presets)
			{
				var graphData = new GraphSeriesData(preset.Name);
				foreach (var seriesDef in preset.SeriesDefinitions)
				{
					// forChartHistory keeps only units flagged visible in the run snapshot, so it
					// needs _chartHistoryVisibilityFlags to have been captured at start.
					// Otherwise, while reference data is unlocked, primitive units and filters
					// over primitive units are dropped.
					var xValues = grahpData.GetGraphDataUnitsByIndices(seriesDef.XValueIndices);
					var yValues = grahpData.GetGraphDataUnitsByIndices(seriesDef.YValueIndices);

					// Filter nonvisible x and y items
					if (forChartHistory)
					{
						// Filter according to chart history
						xValues = xValues.Where(item => _chartHistoryVisibilityFlags[item.ToString()]).ToArray();
						yValues = yValues.Where(item => _chartHistoryVisibilityFlags[item.ToString()]).ToArray();
					}
					else if (showLockableData)
					{
						// Filter so that primitive and filtered primitive data are not visible
						xValues = xValues.Where(item => !(item is PrimitiveGraphDataUnit || (item is FilteredGraphDataUnit && ((FilteredGraphDataUnit)item).Source is PrimitiveGraphDataUnit))).ToArray();
						yValues = yValues.Where(item => !(item is PrimitiveGraphDataUnit || (item is FilteredGraphDataUnit && ((FilteredGraphDataUnit)item).Source is PrimitiveGraphDataUnit))).ToArray();
					}

					// Contact every X item with every Y item
					foreach (var x in xValues)
					{
						// Pairing skips a unit with itself and any pair whose Y already appears as
						// an X. For example, units A and B give the pair (A,B), but (B,A) is
						// skipped because A is already an X value.
						foreach (var y in yValues)
						{
							// Avoid mirrored series or series that would use identical dataseries as identical
							if (!ReferenceEquals(x, y) && !graphData.XValues.Contains(y))
							{
								graphData.XValues.Add(x);
								graphData.YValues.Add(y);
							}
						}
					}
				}

				result.Add(graphData);
			}

			return result;
		}

		#region Event handlers

		private void ShownFramesManager_ShownFrames(object sender, ShownFramesEventArgs e)
		{
			switch (e.EventType)
			{
				// A seek only moves the highlight and re-renders; no data is replotted.
				case ShownFramesEventType.SeekPerformed:
					HightlightGraphPoints(e.FrameIndexOrNegative);
					_masterView.RenderGraphs();
					break;
				case ShownFramesEventType.FrameDataComputed:
					// Each newly computed frame is appended to the chart history, filtered by the
					// snapshot taken at test start.
					var graphsData = GetDataForGraphs(e.FrameIndexOrNegative, true);

					foreach (var graphData in graphsData)
					{
						_masterView.AddPointsToChartHistory(graphData.GraphName, graphData.XValues, graphData.YValues);
					}

					break;
			}
		}

		private void PresentationSettings_PropertyChanged(object sender, PresentationSettingPropertyName propertyName)
		{
			switch (propertyName)
			{
				case PresentationSettingPropertyName.GraphParameters:
					var parameters = _presentationSettings.GraphParameters;

					// The view always receives the new parameters, but a full rebuild happens only
					// if the Poisson or plastic strain ratio bounds differ from the stored
					// snapshot.
					_masterView.SetGraphParameters(parameters);

					bool changed = false;

					if (Math.Abs(parameters.PoissonRatioMin - _currentPoissonMin) > double.Epsilon || Math.Abs(parameters.PoissonRatioMax - _currentPoissonMax) > double.Epsilon)
					{
						_currentPoissonMin = parameters.PoissonRatioMin;
						_currentPoissonMax = parameters.PoissonRatioMax;
						changed = true;
					}
					if (Math.Abs(parameters.PlasticStrainRatioMin - _currentPlasticMin) > double.Epsilon || Math.Abs(parameters.PlasticStrainRatioMax - _currentPlasticMax) > double.Epsilon)
					{
						_currentPlasticMin = parameters.PlasticStrainRatioMin;
						_currentPlasticMax = parameters.PlasticStrainRatioMax;
						changed = true;
					}

					if (changed)
					{
						UpdateGraphsWithReporting();
					}
					break;
			}
		}

		/// <summary>
		/// The handler is attached for the window's lifetime, so it checks that a project is open
		/// before refreshing.
		/// </summary>
		private void SyncBox_ConnectionChanged(object sender, EventArgs e)
		{
			if (IsProjectOpen)
			{
				UpdateGraphsWithReporting();
			}
		}

		private void ProjectStorage_DataCleared(object sender, EventArgs e)
		{
			// With no live test or recomputation running, everything is rebuilt. During a live
			// test, only the results table and the graph set are refreshed. During a recomputation
			// alone, nothing is done.
			if (!(TestManagerOrNull.LiveTestRunning || TestManagerOrNull.RecomputationRunning))
			{
				UpdateGraphsWithReporting();
			}
			else if (TestManagerOrNull.LiveTestRunning)
			{
				UpdateResultsDisplay();
				ShowGraphsForData();
			}
		}

		private void SceneStorage_ReferenceDataChanged(object sender, ReferenceTrackedDataChangedEventArgs e)
		{
			// Expressions are recompiled first so the refresh below sees the edited expression
			// list.
			if (e.Reason == DataChangeReason.ExpressionList)
			{
				ExpressionsManagerOrNull.CompileActiveExpressions();
			}

			if (e.IsPrimitiveDataChanged() || e.IsExistingDataChanged())
			{
				// Prevents painting pieces of changes when complex operation is in progress
				if (!e.ComplexOperationInProgress)
				{
					// An expression-list change is passed on as a rename-only update of the
					// results table.
					UpdateResultsDisplay(e.Reason == DataChangeReason.ExpressionList);
					ShowGraphsForData();

					// When reference data is locked, the plotted points are redrawn as well.
					if (ProjectStorageOrNull.ReferenceDataLocked)
					{
						ShowRecordedData();
					}
				}
			}

			if (e.Reason == DataChangeReason.SelectedPathsChanged)
			{
				ShowCrossSectionGraphIfDataAvailable();
			}
		}

		private void ValueFilteringManager_PresetsChanged(object sender, EventArgs e)
		{
			UpdateGraphsWithReporting();
		}

		private void TestRigPresetManager_PresetsChanged(object sender, EventArgs e)
		{
			if (!IsProjectOpen) return;

			var presetManager = sender as TestRigPresetManager;
			if (presetManager != null)
			{
				// Only presets that compute test-rig stress or strain cause measured graph data to
				// be invalidated and the graphs rebuilt.
				if (presetManager.Presets.Any(p => p.SpecimenParameters.ComputeTestRigStress || p.SpecimenParameters.ComputeTestRigStrain))
				{
					ProjectStorageOrNull.InvalidateMeasuredGraphData();
					UpdateGraphsWithReporting();
				}
			}
		}

		#endregion

		/// <summary>
		/// Runs the three-step refresh as one blocking operation with a progress message. The order
		/// matters because each step depends on the state left by the previous one.
		/// </summary>
		private void UpdateGraphsWithReporting(bool renamedOnly = false)
		{
			MessageReporter.RunBlockingWithReporting(
				() =>
				{
					UpdateResultsDisplay(renamedOnly);
					ShowGraphsForData();
					ShowRecordedData();
				}, PresenterStrings.updatingGraphsInfo);
		}

		public void SeekToFrame(int frameId)
		{
			ShownFramesManagerOrNull.SeekToFrame(frameId, false);
		}

		/// <summary>
		/// After the modal dialog closes, expressions are recompiled and filter source indices
		/// refreshed before any graph update, so the new series definitions are in place.
		/// </summary>
		public void ConfigureCustomSeries()
		{
			using (ICustomSeriesView view = _viewFactory.CreateWindow<ICustomSeriesView>(_masterView.Id))
			{
				view.ShowModal();

				ExpressionsManagerOrNull.CompileActiveExpressions();
				FilteringManagerOrNull.UpdateSourceGraphDataIndices();

				// Project may be closed (EventStream loading)
				if (!ProjectStorageOrNull.IsEmpty)
				{
					// External graph data is invalidated so that stored frames are recomputed with
					// the changed series.
					ProjectStorageOrNull.InvalidateExternalGraphData();
					// Completly recreate over all scenes and replay it
					UpdateGraphsWithReporting();
				}
				else
				{
					// Only recreate graphs for all scenes
					UpdateResultsDisplay();
					ShowGraphsForData();
				}
			}
		}

		/// <summary>
		/// After the configurator closes, graph controls are recreated from the possibly edited
		/// presets, then fully refreshed.
		/// </summary>
		public void ShowGraphConfigurator()
		{
			using (IGraphConfiguratorView view = _viewFactory.CreateWindow<IGraphConfiguratorView>(_masterView.Id))
			{
				view.ShowModal();
			}

			_masterView.CreatesGraphsForPresets(_graphManager.Presets);
			UpdateGraphsWithReporting();
		}

		/// <summary>
		/// Sets or removes the display alias for a series, then recompiles expressions and
		/// refreshes the graphs with the rename-only flag.
		/// </summary>
		public void UpdateSeriesAlias(GraphDataSeriesIdentifier seriesIdentifier, string requestedAlias)
		{
			var aliasStorage = SettingsLocator.Instance.GetSettings<PresentationSettings>().AliasStorage;
			var aliases = aliasStorage.GraphDataAliases;

			var definitions = aliases.Where(item => item.Key == seriesIdentifier).ToArray();
			// When exactly one stored key equals the identifier, that stored key is reused.
			// Otherwise the Clone result is used as the key.
			if (definitions.Length == 1)
			{
				seriesIdentifier = definitions[0].Key;
			}
			else
			{
				seriesIdentifier = (GraphDataSeriesIdentifier)seriesIdentifier.Clone();
			}

			// Check if the alias should be null (either is empty or same as name)
			if (string.IsNullOrWhiteSpace(requestedAlias) || requestedAlias == seriesIdentifier.OriginalName)
			{
				// Remove alias from the storage
				if (!aliases.Remove(seriesIdentifier))
				{
					// Removing an alias that was never stored changes nothing, so there is no
					// recompile or refresh.
					return;
				}
			}
			else
			{
				// Remove alias that has the same alias
				aliases.Where(item => item.Value == requestedAlias).ToArray().ForEach(item => aliases.Remove(item.Key));

				// Update or add new alias to the storage
				aliases[seriesIdentifier] = requestedAlias;
			}

			// Compile all arithmetic expressions
			ExpressionsManagerOrNull.CompileActiveExpressions();

			// Sets all graph series for all graphs to not be computed
			if (!ProjectStorageOrNull.IsEmpty)
			{
				// Non-empty storage gets its external graph data invalidated and a full rebuild.
				// Empty storage only updates the results table and the graph set.
				ProjectStorageOrNull.InvalidateExternalGraphData();

				UpdateGraphsWithReporting(renamedOnly: true);
			}
			else
			{
				UpdateResultsDisplay(renamedOnly: true);
				ShowGraphsForData();
			}
		}

		/// <summary>
		/// Passes flags keyed by series name to the view. ShowRecordedData calls this with
		/// invalidateCharts set to false.
		/// </summary>
		public void UpdateSeriesVisibility(Dictionary<string, bool> visibilityFlags, bool invalidateCharts)
		{
			_masterView.UpdateSeriesVisibility(visibilityFlags, invalidateCharts);
		}

		/// <summary>
		/// Throws when settings have not been loaded by OnProjectOpened. The change is committed
		/// through the settings locator.
		/// </summary>
		public void SetSeriesType(SeriesType seriesType)
		{
			if (_presentationSettings == null)
			{
				throw new InvalidOperationException("SeriesType cannot be changed on closed project.");
			}
			_presentationSettings.GraphParameters.SeriesType = seriesType;
			SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();
		}

		public void ShowMarkers(bool show)
		{
			if (_presentationSettings == null)
			{
				throw new InvalidOperationException("ShowMarkers cannot be changed on closed project.");
			}
			_presentationSettings.GraphParameters.ShowMarkers = show;
			SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();
		}

		public void EnabledAxisRangesAdjustment(bool enabled)
		{
			if (_presentationSettings == null)
			{
				throw new InvalidOperationException("AdjustAxisRanges cannot be changed on closed project.");
			}
			_presentationSettings.GraphParameters.AdjustAxisRanges = enabled;
			SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();
		}

		/// <summary>
		/// Falls back to a fresh default GraphParameters instance when no settings have been
		/// loaded.
		/// </summary>
		public IReadOnlyGraphParameters GraphParameters
		{
			get
			{
				if (_presentationSettings == null)
				{
					return new GraphParameters();
				}
				return _presentationSettings.GraphParameters;
			}
		}

	}
}
