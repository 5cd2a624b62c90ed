/*
 * Runs the vibrography analysis for the tool window. For the chosen graph series, it takes
 * per-frame values over the sweep between the reference frame and the end frame, resamples them
 * onto a uniform time step, runs an FFT through VibrographyComputer, and sends the results to the
 * master view, the canvases, the Campbell diagram and the signal-info graph. A source that is a
 * polygonal area with a statistical selector takes the full-field path, with one series per grid
 * point; every other source takes the single-series path. PerformFftAndShowData fills
 * _allFftResults, which the spectrum, canvas, ODS and export methods then read. AnalyseSubsets
 * caches a quantized subset sweep in _fftSubsetResults, which the Campbell and signal-info
 * displays require, and ResetFftSubsetValues clears that cache so the sweep can be computed again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedCvTypes;
using EvraRen.Domain;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.Domain.Repository;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using PresenterBaseStrings = EvraRen.Presenter.Base.Properties.PresenterBaseStrings;

namespace EvraRen.Presenter.Windows
{
	/// <summary>
	/// Presenter for IVibrographyToolView that also drives three subordinate views; OnWindowOpen,
	/// OnProjectOpened and OnProjectClosing override hooks of the project-lifetime-aware base
	/// class.
	/// </summary>
	public class VibrographyPresenter : MasterViewProjectLifetimeAwarePresenter<IVibrographyToolView>
	{
		private const int WaveResolution = 100; // number of points per one period of a wave (lower number means faster computation)
		/// <summary>
		/// The bin count derived from it gets one more bin in AnalyseSubsets; e.g. a subset size of
		/// 64 gives 32 bins here and 33 there.
		/// </summary>
		private const double QuantizationBinCountFraction = 0.5; // fraction of the subset size used for quantization of hue values grayscale range

        /// <summary>
        /// Fetched once at construction; ModifySettings writes new vibrography parameters into this
        /// same object before committing it.
        /// </summary>
        private readonly PresentationSettings _presentationSettings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
		private readonly IVibrographyCampbellDiagramView _campbellDiagramView;
		private readonly IVibrographyCanvasesPanelView _canvases;
		private readonly IVibrographySignalInfoGraphView _signalInfoGraphView;
		private readonly IViewFactory _viewFactory;

		/// <summary>
		/// Instance used for the whole-sweep FFT; the spectral density and octave-band methods read
		/// from it, so they reflect whatever PerformFft last ran through it.
		/// </summary>
		private readonly VibrographyComputer _vibroComputer = new VibrographyComputer();
		/// <summary>
		/// One entry per analysed series: a single entry for a basic series, or one per grid point
		/// for full-field data, where entries may be null or empty. Overwritten, possibly with
		/// null, on every PerformFftAndShowData call.
		/// </summary>
		private FftResults[] _allFftResults;
		/// <summary>
		/// Quantized subset-sweep results; null means the sweep has not been computed since the
		/// last reset.
		/// </summary>
		private FftSubsetResults _fftSubsetResults;

		protected VibrographyPresenter(ApplicationUiServices appServices, IVibrographyToolView view,
			IVibrographyCanvasesPanelView canvases, IVibrographyCampbellDiagramView campbellDiagramView,
			IVibrographySignalInfoGraphView signalInfoView)
			: base(appServices, view)
		{
			_viewFactory = appServices.ViewFactory;
			_canvases = canvases;
			_campbellDiagramView = campbellDiagramView;
			_signalInfoGraphView = signalInfoView;

			// The master view is the only view that also receives the lowest decibel value.
			_masterView.SetGraphParameters(_presentationSettings.GraphParameters, 
				_presentationSettings.VibrographyParameters.LowestDecibelValue);
			_campbellDiagramView.SetGraphParameters(_presentationSettings.GraphParameters);
			_signalInfoGraphView.SetGraphParameters(_presentationSettings.GraphParameters);
		}

		protected override void OnWindowOpen()
		{
			base.OnWindowOpen();
			ColorScaleParameters csParameters = _presentationSettings.ColorScaleParameters;
			int levelCount = csParameters.LevelCount;
			{
				float hueRange = csParameters.HueRange;
				// The first scheme uses the configured level count and hue range; the second uses
				// 1.5 times as many levels over the full 360-degree hue circle, with integer
				// rounding, e.g. 7 levels gives 7 * 3 / 2 = 10.
				_canvases.SetColorScheme(CommonUtils.GetSimpleColorScheme(levelCount, QuantizationBinCountFraction, hueRange),
					CommonUtils.GetSimpleColorScheme(levelCount * 3 / 2, QuantizationBinCountFraction, 360));
			}
		}

		/// <summary>
		/// Loads the selectable series and resets subset selection for the newly opened project;
		/// this hook relies on ProjectStorageOrNull being set.
		/// </summary>
		protected override void OnProjectOpened()
		{
			GraphDataUnitBase[] units = ProjectStorageOrNull.GetReferenceGraphData().GetVibrographySourceGraphDataUnits();
			_masterView.AddGraphSeriesSelectorItems(units);
			_masterView.DisableSubsetAnalysis();
			_masterView.RefreshSubsetSelection(ProjectStorageOrNull.FrameStorage.Count, ProjectStorageOrNull.ReferenceFrameIndexOrNegative);

			// E.g. a subset size of 100 gives 50 quantization bins.
			_campbellDiagramView.QuantizationBinCount = (int) (_masterView.SubsetSize * QuantizationBinCountFraction);
        }

        protected override void OnProjectClosing()
		{
		}

		/// <summary>
		/// Returns 0 when the whole frame storage has zero or one frame, which GetFftResults
		/// rejects as invalid. Otherwise it divides the time between the subset's first and last
		/// frames (end index exclusive) by the number of frames; e.g. frames 10 to 19 stamped 2.0 s
		/// and 2.9 s give 0.9 / 10 = 0.09 s.
		/// </summary>
		private double GetAverageTimeStep(int subsetStart, int subsetEnd)
		{
			IFrameStorage frameStorage = ProjectStorageOrNull.FrameStorage;
			if (frameStorage.Count <= 1) // zero or one
			{
				return 0;
			}

			MeasuredData firstData = frameStorage.GetMeasuredData(subsetStart);
			MeasuredData lastData = frameStorage.GetMeasuredData(subsetEnd - 1);
			return (lastData.ComputationTimestampSeconds - firstData.ComputationTimestampSeconds) / (subsetEnd - subsetStart);
		}

		/// <summary>
		/// Single-series path. It reads the series value in each frame, pairs it with that frame's
		/// timestamp, resamples quadratically onto a uniform timeStep grid, then runs the FFT and
		/// signal info. Both outputs stay null when there are too few points or the timestamps run
		/// backwards.
		/// </summary>
		private void PerformBasicFft(GraphDataUnitBase dataUnit, VibrographyComputer vibroComputer, double timeStep,
			int subsetStart, int subsetEnd,
			out FftResults[] fftResults, out SignalInfoResults signalInfo)
		{
			fftResults = null;
			signalInfo = null;

			/***** COLLECT RAW DATA *****/

			GraphFrameData[] subsetOfGraphData = GetSubsetOfGraphData(subsetStart, subsetEnd);
			// Units that are disabled in a frame yield null here, so every value keeps the index
			// of its frame. The nulls are dropped below, after the index is attached.
			IEnumerable<double?> yData = subsetOfGraphData.Select(item => item.GetEnabledGraphDataUnit(dataUnit.SeriesName))
				.Select(item => item != null ? item.DataValue : (double?)null);

			IFrameStorage frameStorage = ProjectStorageOrNull.FrameStorage;
			// Index maps each value's position back to its absolute frame; e.g. with subsetStart
			// 50 the third value belongs to frame 52.
			PointD[] dataPoints = yData
				.Select((item, i) => new { Data = item, Index = i + subsetStart })
				.Where(item => item.Data.HasValue)
				.Select(item => new PointD(frameStorage.GetMeasuredData(item.Index).ComputationTimestampSeconds, item.Data.Value))
				.ToArray();

			// Four points is the minimum; the full-field path applies the same limit through its
			// Length > 3 test.
			if (dataPoints.Length < 4)
			{
				return;
			}

			/***** UNIFY DATA *****/

			double tStart = dataPoints.First().X;
			double tLast = dataPoints.Last().X;
			// Equal first and last times pass this check; only a decreasing time order stops the
			// analysis.
			if (tStart > tLast)
			{
				return;
			}

			double[] yDataUnified = UnificationResampler.Resample(dataPoints, UnificationResampler.Interpolation.Quadratic,
					timeStep, tStart, tLast);

			/***** PERFORM FFT *****/

			fftResults = new[] { vibroComputer.PerformFft(yDataUnified, timeStep * 1000) };
			// The single series is wrapped in a one-element array so the same signal-info routine
			// serves both paths.
			signalInfo = VibrographyComputer.ComputeSignalInfo(new[] { yDataUnified });
		}

		/// <summary>
		/// Full-field path: each frame yields a vector of values, one per grid point. These are
		/// turned into one time series per point, unified onto a common time window, resampled
		/// linearly and transformed per point.
		/// </summary>
		private void PerformFullfieldFft(ISceneStorage sceneStorage, PrimitiveGraphDataUnit dataUnit, 
			VibrographyComputer vibroComputer, double timeStep, int subsetStart, int subsetEnd, int dataCount,
			out FftResults[] fftResults, out SignalInfoResults signalInfo)
		{
			fftResults = null;
			signalInfo = null;

			/***** COLLECT RAW DATA *****/

			double?[][] dataPoints = GetSubsetOfFullfieldValuesMm(sceneStorage, subsetStart, subsetEnd, dataUnit.SourcePrimitive.Type, dataUnit.ValueType);

			IFrameStorage frameStorage = ProjectStorageOrNull.FrameStorage;
			var timeStamps = new List<double>();
			// Timestamps are kept only for frames with data; the next statement drops the same
			// frames, so timeStamps[k] stays matched with dataPoints[k].
			for (int i = 0; i < dataPoints.Length; i++)
			{
				if (dataPoints[i].Length != 0)
				{
					timeStamps.Add(frameStorage.GetMeasuredData(subsetStart + i).ComputationTimestampSeconds);
				}
			}
			dataPoints = dataPoints.Where(item => item.Length != 0).ToArray();

			var fullfieldDataPoints = new double?[dataCount][];
			// Transposes frames × points into points × frames; e.g. 3 frames of 4 values give 4
			// arrays of 3. A point beyond a frame's vector length becomes null.
			for (int j = 0; j < dataCount; j++)
			{
				double?[] points = dataPoints.Select(a => j < a.Length ? a[j] : (double?)null).ToArray();
				fullfieldDataPoints[j] = points;
			}


			PointD[][] yDataUnified = VibrographyComputer.UnifyFullfieldData(timeStamps.ToArray(), fullfieldDataPoints);
			PointD[][] filteredData = yDataUnified.Where(item => item != null && item.Length != 0).ToArray();
			if (filteredData.Length == 0)
			{
				return;
			}

			/***** UNIFY DATA *****/

			double tStart = filteredData.Max(item => item.First().X); // intersection of intervals of data
			double tLast = filteredData.Min(item => item.Last().X);

			var yDataValSeqs = new double[dataCount][];
			for (int i = 0; i < dataCount; i++)
			{
				// Points with three or fewer samples stay in place as null, so later positions
				// still follow grid-point order.
				yDataValSeqs[i] = (yDataUnified[i] != null && yDataUnified[i].Length > 3)
					? UnificationResampler.Resample(yDataUnified[i], UnificationResampler.Interpolation.Linear,
					timeStep, tStart, tLast)
					: null;
			}
			// If no grid point could be resampled, both outputs stay null.
			if (yDataValSeqs.All(item => item == null || item.Length == 0))
			{
				return;
			}

			/***** PERFORM FFT *****/

			fftResults = vibroComputer.PerformFft(yDataValSeqs, timeStep * 1000);
			signalInfo = VibrographyComputer.ComputeSignalInfo(yDataValSeqs);
		}

		/// <summary>
		/// Slides a window of SubsetSize frames over the sweep and runs one FFT per window. The
		/// step is the size minus the overlap; e.g. size 100 with 25% overlap gives step 75. At
		/// 100% overlap the step would be 0, so it is clamped to 1.
		/// </summary>
		private FftSubsetResults GetFftSubsetResults(GraphDataUnitBase dataUnit)
		{
			int subsetSize = _masterView.SubsetSize;
			double subsetOverlap = _campbellDiagramView.SweepSubsetOverlap / 100.0;

			int subsetStep = subsetSize - (int)(subsetSize * subsetOverlap);
			subsetStep = Math.Max(subsetStep, 1); // minimal step is 1

			var primitiveDataUnit = dataUnit as PrimitiveGraphDataUnit;

			// The sweep is end-exclusive and works whichever of the reference and end frames comes
			// first; e.g. reference 0 and end 499 give frames 0 to 499.
			int sweepStart = Math.Min(ProjectStorageOrNull.ReferenceFrameIndexOrNegative, ProjectStorageOrNull.EndFrameIndexOrNegative);
			int sweepEnd = Math.Max(ProjectStorageOrNull.ReferenceFrameIndexOrNegative, ProjectStorageOrNull.EndFrameIndexOrNegative) + 1;

			var listFftResults = new List<FftResults>();
			var listFftSubsetInfo = new List<FftSubsetInfo>();
			var listSignalInfo = new List<SignalInfoResults>();

			bool lastSubset = false;
			for (int start = sweepStart; !lastSubset; start += subsetStep)
			{
				int end = start + subsetSize;

				// last part (may be shorter than the others)
				if (end >= sweepEnd)
				{
					end = sweepEnd;
					lastSubset = true;
				}

				// perform next FFT with specified start and end (and do not count the end index)
				FftResults[] fftResults;
				SignalInfoResults signalInfo;
				// Each window gets a fresh computer, so the sweep never passes through
				// _vibroComputer.
				GetFftResults(out fftResults, out signalInfo, dataUnit, new VibrographyComputer(), start, end);

				if (fftResults == null)
				{
					continue;
				}
				// Full-field windows combine all per-point results into one FftResults; a basic
				// window must hold exactly one result, or Single throws.
				if (primitiveDataUnit != null &&
					primitiveDataUnit.SourcePrimitive is ReferencePolygonalArea &&
					primitiveDataUnit.StatisticalSelectorType != GraphDataSelectorType.None)
				{
					listFftResults.Add(new FftResults(fftResults, -1));
				}
				else
				{
					listFftResults.Add(fftResults.Single());
				}
				// One entry is added to each of the three lists only for windows that produced
				// results, which keeps the lists index-aligned.
				listSignalInfo.Add(signalInfo);

				// store info data
				MeasuredData md1 = GetFrameMeasuredData(start);
				MeasuredData md2 = GetFrameMeasuredData(end - 1);
				double? freq1 = (md1.SyncBoxData != null) ? md1.SyncBoxData.Value.ExcitationFrequencyHz : null;
				double? freq2 = (md2.SyncBoxData != null) ? md2.SyncBoxData.Value.ExcitationFrequencyHz : null;
				double time1 = md1.ComputationTimestampSeconds;
				double time2 = md2.ComputationTimestampSeconds;
				listFftSubsetInfo.Add(new FftSubsetInfo(freq1, freq2, time1, time2));
			}
			return new FftSubsetResults(listFftResults.ToArray(), listFftSubsetInfo.ToArray(), listSignalInfo.ToArray());
		}

		/// <summary>
		/// A subset length of zero or less, as with the default 0 and 0, means the whole sweep. Any
		/// other range is clipped to the sweep, and one lying entirely outside it yields null
		/// outputs; e.g. with sweep 0 to 500, a request for 450 to 600 becomes 450 to 500.
		/// </summary>
		private void GetFftResults(out FftResults[] fftResults, out SignalInfoResults signalInfo,
			GraphDataUnitBase dataUnit, VibrographyComputer vibroComputer,
			int subsetStart = 0, int subsetEnd = 0)
		{
			fftResults = null;
			signalInfo = null;

			var primitiveDataUnit = dataUnit as PrimitiveGraphDataUnit;

			bool takeWholeSweep = (subsetEnd - subsetStart) <= 0;

			// cut end before reference if there are records after reference
			var sweepStart = Math.Min(ProjectStorageOrNull.ReferenceFrameIndexOrNegative, ProjectStorageOrNull.EndFrameIndexOrNegative);
			var sweepEnd = Math.Max(ProjectStorageOrNull.ReferenceFrameIndexOrNegative, ProjectStorageOrNull.EndFrameIndexOrNegative) + 1;

			if (takeWholeSweep)
			{
				subsetStart = sweepStart;
				subsetEnd = sweepEnd;
			}
			else
			{
				// subset out of valid range
				if (subsetEnd <= sweepStart || subsetStart >= sweepEnd)
				{
					return;
				}

				subsetStart = Math.Max(subsetStart, sweepStart);
				subsetEnd = Math.Min(subsetEnd, sweepEnd);
			}
			
			/***** COMPUTE TIME STEP *****/

			double timeStep = GetAverageTimeStep(subsetStart, subsetEnd);
			// A non-positive step cannot drive resampling, so the user is warned and both outputs
			// stay null.
			if (timeStep <= 0)
			{
				MessageReporter.ReportWarning(PresenterStrings.timeStepInvalid, false);
				return;
			}

			/***** COLLECT AND UNIFY DATA + FFT *****/

			if (primitiveDataUnit != null &&
				primitiveDataUnit.SourcePrimitive is ReferencePolygonalArea &&
				primitiveDataUnit.StatisticalSelectorType != GraphDataSelectorType.None)
			{
				// The same three-part test appears in GetFftSubsetResults and
				// PerformFftAndShowData and decides how they read the results: combined per grid
				// point here, or via Single on the basic path.
				var polygonalArea = ((ReferencePolygonalArea) primitiveDataUnit.SourcePrimitive);
				// The lookup throws when no scene has the primitive, so the null check below is
				// reached only for a found scene.
				int sceneStorageId = GetSceneStorageIdFromPrimitiveName(primitiveDataUnit.SourcePrimitive.Name);
				ISceneStorage sceneStorage = (sceneStorageId >= 0)
					? ProjectStorageOrNull.SceneStorages[sceneStorageId] : null;

				if (sceneStorage == null)
				{
					throw new InvalidOperationException();
				}

				// Only the first camera's reference data is checked for available full-field
				// results.
				if (!sceneStorage.CameraStorages[0].ReferenceData.FullfieldResultsAvailable)
				{
					MessageReporter.ReportWarning(PresenterStrings.fullfieldResultsUnavailable, false);
					return;
				}

				// The grid-point count fixes how many per-point series are built.
				PerformFullfieldFft(sceneStorage, primitiveDataUnit, vibroComputer, timeStep, subsetStart, subsetEnd,
					polygonalArea.GridPoints.Length, out fftResults, out signalInfo);
			}
			else
			{
				PerformBasicFft(dataUnit, vibroComputer, timeStep, subsetStart, subsetEnd, out fftResults, out signalInfo);
			}
		}

		/// <summary>
		/// Returns false and shows a warning when the current license has the trial designation.
		/// </summary>
		public bool CheckNonTrialLicense()
		{
			bool isTrial = RegistrationManager.Instance.CurrentLicense.LicenseDesignation == LicenseDesignation.Trial;
			if (isTrial)
			{
				MessageReporter.ReportWarning(PresenterStrings.unavailableInTrialWarning, true);
			}
			return !isTrial;
		}

		/// <summary>
		/// Runs inside the blocking reporter. The result is true only if the body reaches its end;
		/// an early return when no FFT results exist leaves it false. Each call replaces
		/// _allFftResults.
		/// </summary>
		public bool PerformFftAndShowData(GraphDataUnitBase dataUnit, int subsetStart = 0, int subsetEnd = 0)
		{
			bool success = false;
			MessageReporter.RunBlockingWithReporting(() =>
			{
				/***** DATA PROCESSING & FFT *****/
				SignalInfoResults signalInfo;
				GetFftResults(out _allFftResults, out signalInfo, dataUnit, _vibroComputer, subsetStart, subsetEnd);

				var primitiveDataUnit = dataUnit as PrimitiveGraphDataUnit;

				if (primitiveDataUnit != null &&
					primitiveDataUnit.SourcePrimitive is ReferencePolygonalArea &&
					primitiveDataUnit.StatisticalSelectorType != GraphDataSelectorType.None)
				{
					// VIBROGRAPHY
					if (_allFftResults == null)
					{
						return;
					}
					_masterView.AddVibrographyData(new FftResults(_allFftResults, -1));
					_masterView.DisplaySignalInfo(signalInfo, true);

					// CANVASES
					var filteredGridTriangles = _allFftResults.Select(item => !FftResults.IsNullOrEmpty(item)).ToArray();
					var polygonalArea = ((ReferencePolygonalArea)primitiveDataUnit.SourcePrimitive);
					var visibleTriangleIndices = polygonalArea.Triangles
						.FilterTriangles(filteredGridTriangles)
						.SelectMany(t => new uint[] {(uint) t.A, (uint) t.B, (uint) t.C}).ToArray();
					_canvases.DisplayGrid(polygonalArea, filteredGridTriangles, visibleTriangleIndices);
				}
				else
				{
					// VIBROGRAPHY
					if (_allFftResults == null)
					{
						return;
					}
					_masterView.AddVibrographyData(_allFftResults.Single());
					_masterView.DisplaySignalInfo(signalInfo, false);
					// A filtered series is unwrapped to its source so the canvas can still show
					// the underlying point or line; this stays null if that source is not a
					// primitive unit.
					if(dataUnit as FilteredGraphDataUnit!=null)
					 primitiveDataUnit = ((dataUnit as FilteredGraphDataUnit).Source as PrimitiveGraphDataUnit);
					

					if (primitiveDataUnit != null)
					{
						var name = primitiveDataUnit.SourcePrimitive.Name;
						// E.g. a primitive named P1 with selector description "mean" is labelled
						// "P1 (mean)".
						var nameStr = !string.IsNullOrWhiteSpace(primitiveDataUnit.SelectorDescription)
							? string.Format("{0} ({1})", name, primitiveDataUnit.SelectorDescription)
							: name;

						// CANVASES
						if (primitiveDataUnit.SourcePointPx.IsValid)
						{
							_canvases.DisplayPoint(nameStr, primitiveDataUnit.SourcePointPx);
						}
						else if (primitiveDataUnit.SourceLinePx.IsValid)
						{
							_canvases.DisplayLine(nameStr, primitiveDataUnit.SourceLinePx);
						}
					}
				}

				// The lookup itself throws on an unknown name, so -1 here comes only from having
				// no primitive unit.
				int sceneStorageId = (primitiveDataUnit != null) ? GetSceneStorageIdFromPrimitiveName(primitiveDataUnit.SourcePrimitive.Name) : -1;
				if (sceneStorageId >= 0)
				{
					/***** GET REFERENCE IMAGE AND SHOW DATA *****/
					using (DisposableIList<CountedRef<CameraFrameData>> cameraFrameCRefs = ProjectStorageOrNull.FrameStorage.GetFrameData(ProjectStorageOrNull.ReferenceFrameIndexOrNegative, sceneStorageId))
					{
						// When frame data exists, the first camera's image of the reference frame
						// is shown.
						if (cameraFrameCRefs != null)
						{
							_canvases.DisplaySceneImage(cameraFrameCRefs[0].GetValueOrNull());
						}
					}

					// Canvases are filled with amplitude and phase at data index 1.
					DisplayVibrographyDataOnCanvases(1, dataUnit.PhysicalUnit);
				}

				success = true;
			});
			return success;
		}

		/// <summary>
		/// Computes the sweep only when no cached result exists, so a change of series or
		/// parameters needs ResetFftSubsetValues first.
		/// </summary>
		public void AnalyseSubsets(GraphDataUnitBase dataUnit)
		{
			if (dataUnit == null)
			{
				return;
			}
			MessageReporter.RunBlockingWithReporting(() =>
			{
				if (_fftSubsetResults == null)
				{
					_fftSubsetResults = GetFftSubsetResults(dataUnit);
					int binCount = _campbellDiagramView.QuantizationBinCount + 1; // additional one for zero bin
					_fftSubsetResults = _fftSubsetResults.QuantizeSubsetResults(binCount);
				}
			}, PresenterStrings.analysingSubsets);
		}

		/// <summary>
		/// Needs AnalyseSubsets to have run first, and draws only when at least two windows exist.
		/// </summary>
		public void ShowCampbelDiagramData(GraphDataUnitBase dataUnit)
		{
			if (dataUnit == null)
			{
				return;
			}
			if (_fftSubsetResults == null)
			{
				throw new InvalidOperationException("Call AnalyseSubsets() method before calling this.");
			}
			MessageReporter.RunBlockingWithReporting(() =>
			{
				_campbellDiagramView.Clear();
				// if there are results, compute averages of subsetInfo and use them as x coordinates
				if (_fftSubsetResults.SubsetResults.Count >= 2)
				{
					/***** PREPARE BACKGROUND COLORS *****/

					uint[] colorScheme = CommonUtils.GetSimpleColorScheme(10, 1, 240);
					// skip first and last color (limit the range)
					colorScheme = colorScheme.Skip(1).Take(colorScheme.Length - 2).ToArray();

					/***** SET UP AND DISPLAY DATA *****/

					byte[] colorProfile = colorScheme.SelectMany(BitConverter.GetBytes).ToArray();
					_campbellDiagramView.SetData(dataUnit, _fftSubsetResults.SubsetResults, colorProfile);
					// The axis naming depends only on whether the reference frame carries an
					// excitation frequency.
					bool computationIsSyncboxControlled =
                        GetFrameMeasuredData(ProjectStorageOrNull.ReferenceFrameIndexOrNegative).SyncBoxData?.ExcitationFrequencyHz != null;
					double[] xValues = _fftSubsetResults.SubsetInfo.Select(i => i.GetAverageInfoValue()).ToArray();
					_campbellDiagramView.AddAxisXCustomLabels(xValues);
					_campbellDiagramView.UpdateAxisTitles(computationIsSyncboxControlled, dataUnit);
				}
			});
		}

		/// <summary>
		/// Unlike the Campbell diagram, one window is enough to draw here.
		/// </summary>
		public void ShowSignalInfoData(GraphDataUnitBase dataUnit)
		{
			if (dataUnit == null)
			{
				return;
			}
			if (_fftSubsetResults == null)
			{
				throw new InvalidOperationException("Call AnalyseSubsets() method before calling this.");
			}
			MessageReporter.RunBlockingWithReporting(() =>
			{
				if (_fftSubsetResults.SubsetResults.Count != 0)
				{
					// Is the computation controlled by a synchroboard (for the X-axis naming purposes)
					bool computationIsSyncboxControlled =
						GetFrameMeasuredData(ProjectStorageOrNull.ReferenceFrameIndexOrNegative).SyncBoxData?.ExcitationFrequencyHz != null;
					
					// compute averages of subsetInfo and use them as x coordinates
					double[] xValues = _fftSubsetResults.SubsetInfo.Select(i => i.GetAverageInfoValue()).ToArray();

					_signalInfoGraphView.SetData(dataUnit, _fftSubsetResults.SubsetSignalInfo, xValues);
					_signalInfoGraphView.UpdateAxisTitles(computationIsSyncboxControlled);
				}
			});
		}

		public MeasuredData GetFrameMeasuredData(int frameIndex)
		{
			return ProjectStorageOrNull.FrameStorage.GetMeasuredData(frameIndex);
		}

		/// <summary>
		/// Clears the cache so the next AnalyseSubsets call recomputes the sweep.
		/// </summary>
		public void ResetFftSubsetValues()
		{
			_fftSubsetResults = null;
		}

		/// <summary>
		/// Derives the spectrum from _vibroComputer's state after the last whole-sweep FFT; the
		/// second argument is true only for octave bands.
		/// </summary>
		public void ComputeSpectrumAndShowGraphData(SpectrumType type)
		{
			if ((_allFftResults == null) || (_allFftResults.Length == 0))
			{
				throw new InvalidOperationException("Results of FFT are not available yet!");
			}
			MessageReporter.RunBlockingWithReporting(() =>
			{
				switch (type)
				{
					case SpectrumType.SpectralDensity:
						_masterView.AddVibrographyData(_vibroComputer.ComputeSpectralDensity(), false);
						break;
					case SpectrumType.OctaveBandsSpectrum:
						_masterView.AddVibrographyData(_vibroComputer.ComputeOctaveBandsSpectrum(), true);
						break;
					default:
						throw new InvalidOperationException("type");
				}
			});
		}

		public void UpdateVibrographyDataInGraphs(int zeroValueIndex)
		{
			// Wraps the same results as the other views but passes zeroValueIndex instead of -1.
			_masterView.UpdateVibrographyData(new FftResults(_allFftResults, zeroValueIndex));
		}

		/// <summary>
		/// Expects _allFftResults to be set. It takes one amplitude and one phase per result at
		/// dataIndex, with null for empty results, and strips square brackets from both ends of the
		/// unit description.
		/// </summary>
		public void DisplayVibrographyDataOnCanvases(int dataIndex, GraphPhysicalUnit unit)
		{
			if (_allFftResults.Length == 0)
			{
				return;
			}
			var amplitudeSeq = _allFftResults.Select(item => FftResults.IsNullOrEmpty(item) ? null : (double?)item.AmplitudeSequence[dataIndex]).ToArray();
			var phaseSeq = _allFftResults.Select(item => FftResults.IsNullOrEmpty(item) ? null : (double?)item.PhaseSequence[dataIndex]).ToArray();
			string unitName = unit.GetDescription().TrimStart('[').TrimEnd(']');

			_canvases.UpdateValuesInVisiblePrimitives(amplitudeSeq, phaseSeq, unitName);
		}

		/// <summary>
		/// Handles only grid-area sources with one of the supported value types; anything else just
		/// gets a warning. Data is prepared inside the blocking reporter, then the window is shown
		/// modally and disposed by the using block.
		/// </summary>
		public void DisplayOdsIfAble(GraphDataUnitBase dataUnit, double selectedFrequency, int selectedDataIndex)
		{
			var primitiveDataUnit = dataUnit as PrimitiveGraphDataUnit;

			if (primitiveDataUnit == null || !(primitiveDataUnit.SourcePrimitive is ReferenceGridArea) ||
				!IsValueTypeOdsApplicable(primitiveDataUnit.ValueType))
			{
				MessageReporter.ReportWarning(PresenterStrings.displayOdsWarning, false);
				return;
			}
            
            using (IVibrographyOdsView odsView = _viewFactory.CreateWindow<IVibrographyOdsView>(_masterView.Id))
            {
                MessageReporter.RunBlockingWithReporting(() =>
                {
                    int sceneStorageId = GetSceneStorageIdFromPrimitiveName(primitiveDataUnit.SourcePrimitive.Name);
                    ISceneStorage sceneStorage = (sceneStorageId >= 0)
                        ? ProjectStorageOrNull.SceneStorages[sceneStorageId] : null;

                    if (sceneStorage == null)
                    {
                        throw new InvalidOperationException();
                    }

                    int referenceIndex = ProjectStorageOrNull.ReferenceFrameIndexOrNegative;
                    var reference = sceneStorage.CameraStorages[0].ReferenceData.GetGridArea();
                    // The computed data at the reference index is cast to DeformedTrackedData to
                    // get the deformed grid.
                    var deformed = ((DeformedTrackedData)sceneStorage.ComputedData[referenceIndex]).GetGridArea();

                    // COLLECT AVAILABLE VIBROGRAPHY DATA
                    var amplitudeSeqResonance = _allFftResults.Select(item => FftResults.IsNullOrEmpty(item) ? null : (double?)item.AmplitudeSequence[0]).ToArray();
                    var amplitudeSeqSpecDens = _allFftResults.Select(item => FftResults.IsNullOrEmpty(item) ? null : (double?)item.AmplitudeSequence[0]).ToArray();
                    var amplitudeSeqCurrentFreq = _allFftResults.Select(item => FftResults.IsNullOrEmpty(item) ? null : (double?)item.AmplitudeSequence[selectedDataIndex]).ToArray();
                    var phaseSeqCurrentFreq = _allFftResults.Select(item => FftResults.IsNullOrEmpty(item) ? null : (double?)item.PhaseSequence[selectedDataIndex]).ToArray();

                    // COMPUTE WAVES
                    double[][] waves = VibrographyComputer.ComputeWaves(amplitudeSeqSpecDens, amplitudeSeqCurrentFreq,
                        phaseSeqCurrentFreq, selectedFrequency, WaveResolution);

                    using (DisposableIList<CountedRef<CameraFrameData>> cameraFrameCRefs = ProjectStorageOrNull.FrameStorage.GetFrameData(referenceIndex, sceneStorageId))
                    {
                        odsView.SetupDisplay(primitiveDataUnit.ValueType, selectedFrequency, deformed.GridPoints, amplitudeSeqResonance,
                                waves, deformed.Triangles, reference.GridPoints, cameraFrameCRefs[0].GetValueOrNull());
                    }
                });
                
                // Shown only after the blocking preparation has returned.
                odsView.ShowModal();
            }
		}

		// return true if changes were stored
		public bool ModifySettings()
		{
			// On OK, replaces the vibrography parameters and commits the settings; any other
			// dialog result leaves them unchanged.
			using (IVibrographySettingsView view = _viewFactory.CreateWindow<IVibrographySettingsView>(_masterView.Id))
			{
				if (view.ShowModal() == EnhancedDialogResult.OK)
				{
					_presentationSettings.VibrographyParameters = view.ModalData;
					SettingsLocator.Instance.CommitChangesInSettings<PresentationSettings>();
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Writes a header row, then one row per frequency of the combined results. Exceptions are
		/// caught and reported as an export error instead of leaving the reporter.
		/// </summary>
		public void ExportData(GraphDataUnitBase dataUnit, string filePath)
		{
			MessageReporter.RunBlockingWithReporting(() =>
			{
				try
				{
					var fftResultsToExport = new FftResults(_allFftResults, -1);
					using (var exporter = new CsvStreamExporter(filePath, new CsvFormatter()))
					{
						exporter.Export(FftResults.ExtractCsvHeaders(dataUnit.PhysicalUnit), true);
						for (int i = 0; i < fftResultsToExport.FrequencySequence.Length; i++)
						{
							exporter.Export(fftResultsToExport.ExtractCsvValuesAtIndex(i), true);
						}
					}
					MessageReporter.ReportInfoSilent(PresenterBaseStrings.dataExportedInfo, true);
				}
				catch (Exception ex)
				{
					MessageReporter.ReportError(PresenterBaseStrings.failedToExportError, ex);
				}
			}, PresenterBaseStrings.dataExportingInfo);
		}

		/// <summary>
		/// Warns instead of exporting if no sweep is cached; otherwise writes one row per window.
		/// </summary>
		public void ExportSubsetSweep(GraphDataUnitBase dataUnit, string filePath)
		{
			if (_fftSubsetResults == null)
			{
				MessageReporter.ReportWarning(PresenterStrings.subsetSweepNotComputed, true);
				return;
			}
			MessageReporter.RunBlockingWithReporting(() =>
			{
				try
				{
					using (var exporter = new CsvStreamExporter(filePath, new CsvFormatter()))
					{
						exporter.Export(FftSubsetResults.ExtractCsvHeaders(dataUnit.PhysicalUnit), true);
						for (int i = 0; i < _fftSubsetResults.SubsetResults.Count; i++)
						{
							exporter.Export(_fftSubsetResults.ExtractCsvValues(i), true);
						}
					}
					MessageReporter.ReportInfoSilent(PresenterBaseStrings.dataExportedInfo, true);
				}
				catch (Exception ex)
				{
					MessageReporter.ReportError(PresenterBaseStrings.failedToExportError, ex);
				}
			}, PresenterBaseStrings.dataExportingInfo);
		}

		// index from zero to the number of valid items
		private int GetSceneStorageIdFromPrimitiveName(string primitiveName)
		{
			for (int i = 0; i < ProjectStorageOrNull.SceneStorages.Count; i++)
			{
				if (ProjectStorageOrNull.SceneStorages[i].CameraStorages[0].ReferenceData.AllPrimitives
					.Any(item => item.Name == primitiveName))
				{
					return i;
				}
			}
			throw new InvalidOperationException("Primitive of the specified name was not found!");
		}

		/// <summary>
		/// The end index is exclusive, so the array holds subsetEnd - subsetStart frames.
		/// </summary>
		private GraphFrameData[] GetSubsetOfGraphData(int subsetStart, int subsetEnd)
		{
			var results = new GraphFrameData[subsetEnd - subsetStart];
			for (int i = 0; i < results.Length; i++)
			{
				results[i] = ProjectStorageOrNull.GetGraphData(subsetStart + i);
			}
			return results;
		}

		private double?[][] GetSubsetOfFullfieldValuesMm(ISceneStorage sceneStorage, int subsetStart, int subsetEnd,
			PrimitiveType primitiveType, GraphDataValueType valueType)
		{
			// Frames with null computed data yield an empty vector, which PerformFullfieldFft
			// treats as a missing frame.
			return sceneStorage.ComputedData.Skip(subsetStart).Take(subsetEnd - subsetStart)
				.Select(item => item != null ? item.ExtractSourceVibrographyData(primitiveType, valueType) : new double?[0])
				.ToArray();
		}

		/// <summary>
		/// Exactly twelve value types allow ODS: three displacements, three strains, three stresses
		/// and three lengths.
		/// </summary>
		private bool IsValueTypeOdsApplicable(GraphDataValueType type)
		{
			return type == GraphDataValueType.DisplacementInX
				   || type == GraphDataValueType.DisplacementInY
				   || type == GraphDataValueType.DisplacementInZ
				   || type == GraphDataValueType.StrainE1
				   || type == GraphDataValueType.StrainE2
				   || type == GraphDataValueType.StrainEXY
				   || type == GraphDataValueType.Stress1
				   || type == GraphDataValueType.Stress2
				   || type == GraphDataValueType.StressXY
				   || type == GraphDataValueType.LengthEuclidean
				   || type == GraphDataValueType.LengthInX
				   || type == GraphDataValueType.LengthInY;
		}
	}
}
