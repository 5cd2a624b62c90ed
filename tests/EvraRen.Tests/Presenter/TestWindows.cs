using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Services;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Tests.PresenterBase;
using EvraRen.Utilities;

namespace EvraRen.Tests.Presenter
{
    /// <summary>The main window: what the presenter shows is kept where a test reads it.</summary>
    internal sealed class MainTestWindow : TestWindow<MainPresenter>, IApplicationMainWindowView
    {
        /// <summary>
        /// Only group availability is kept; the other view calls are ignored.
        /// </summary>
        public bool ProjectGroupsAvailable { get; private set; }

        public void SetDiskSpaceInfo(DiskSpaceInfo spaceInfo) { }
        public void SetProjectGroupsAvailable(bool available, bool notesRolledUp) { ProjectGroupsAvailable = available; }
        public void SetTestRigGroupAvailable(bool available) { }
        public void SetCameraSyncPanelEnabled(bool enabled) { }
        public void SetDigitalBoxPanelEnabled(bool enabled) { }
        public void SetFilteringGroupsEnabled(bool enabled) { }
        public void SetExtensometerCalibrationGroupEnabled(bool enabled) { }
        public void ShowExtensometerCalibrationPanel() { }
        public void RestoreCollapsedMinorGroups() { }
        public void CollapseAllMinorGroups() { }
        public void SetUiToCalibrationMode(bool calibrationModeOn) { }
        public void UpdateUIState() { }
        /// <summary>
        /// Closing is never held up by a prompt.
        /// </summary>
        public bool CanClose() { return true; }
    }

    /// <summary>The Copy Project dialog; the options the presenter turned off are kept.</summary>
    internal sealed class CopyProjectTestDialog : TestDialog<CopyProjectDialogPresenter>, ICopyProjectDialogView
    {
        /// <summary>
        /// The test's OnShow sets this from the presenter's copy result.
        /// </summary>
        public ICopyProjectInfo ModalData { get; set; }
        /// <summary>
        /// The presenter sets this; the test asserts that image copying was forced.
        /// </summary>
        public bool ForceCopyImages { get; set; }
        public string FileNameAndDir { get; private set; }
        public bool ReuseNoneDisabled { get; private set; }
        public bool CalibrationDisabled { get; private set; }
        public bool ReuseFramesDisabled { get; private set; }
        public bool CopyNotesDisabled { get; private set; }

        public void SetFileNameAndDir(string fullFilePath) { FileNameAndDir = fullFilePath; }
        public void DisableReuseNone() { ReuseNoneDisabled = true; }
        public void DisableCalibration() { CalibrationDisabled = true; }
        public void DisableReuseFrames() { ReuseFramesDisabled = true; }
        public void DisableCopyNotes() { CopyNotesDisabled = true; }
    }

    /// <summary>The main window's graphs panel: the graphs made for the presets and their points.</summary>
    internal sealed class GraphsPanelTestView : TestView, IGraphsPanelView
    {
        /// <summary>
        /// Panels of the main window use the default id of the IWindowView type.
        /// </summary>
        public GraphsPanelTestView()
            : base(WindowId.CreateDefaultByType<IWindowView>())
        {
        }

        public readonly List<string> Graphs = new List<string>();
        public readonly Dictionary<string, List<double?[]>> Points = new Dictionary<string, List<double?[]>>();

        public bool InteractivityEnabled { get; set; }
        public void SetGraphParameters(GraphParameters parameters) { }
        public void UnhighlightAllGraphPoints() { }
        public void HighlightGraphPoints(string graphName, IReadOnlyList<GraphDataUnitBase> xVals, IReadOnlyList<GraphDataUnitBase> yVals) { }
        public void AddPointsToChartHistory(string graphName, IReadOnlyList<GraphDataUnitBase> xValues, IReadOnlyList<GraphDataUnitBase> yValues) { }

        public void AddPoints(string graphName, IReadOnlyList<GraphDataUnitBase> xVals, IReadOnlyList<GraphDataUnitBase> yVals)
        {
            // The first points for a graph create its list.
            if (!Points.ContainsKey(graphName))
                Points[graphName] = new List<double?[]>();
            // One array per call: x values followed by y values, null where a unit is missing.
            Points[graphName].Add(xVals.Concat(yVals).Select(unit => unit?.DataValue).ToArray());
        }

        public void FinalizeGraphs(IReadOnlyList<GraphPreset> presets) { }
        /// <summary>
        /// New data clears the stored points but keeps the graph names.
        /// </summary>
        public void PrepareGraphsForNewData() { Points.Clear(); }
        public void RenderGraphs() { }

        /// <summary>
        /// Each call replaces the names with those of the given presets.
        /// </summary>
        public void CreatesGraphsForPresets(IReadOnlyList<GraphPreset> presets)
        {
            Graphs.Clear();
            Graphs.AddRange(presets.Select(preset => preset.Name));
        }

        public void ShowGraphs(IReadOnlyList<GraphPreset> presets) { }
        /// <summary>
        /// No chart images are provided.
        /// </summary>
        public IReadOnlyCollection<IDisplayedChartImageProvider> GetImageProviders(IReadOnlyList<GraphPreset> presets) { return new IDisplayedChartImageProvider[0]; }
        public void HideAllGraphs() { }
        public void SetAreaCrossSectionGraphVisibility(bool visible) { }
        public void UpdateSeriesVisibility(Dictionary<string, bool> visibilityFlags, bool invalidateCharts) { }
    }

    /// <summary>The results list beside the graphs.</summary>
    internal sealed class ResultsTestView : TestView, IScrollableResultsDisplayView
    {
        public ResultsTestView()
            : base(WindowId.CreateDefaultByType<IWindowView>())
        {
        }

        /// <summary>
        /// No series is hidden.
        /// </summary>
        public Dictionary<string, bool> GetVisibilityFlags() { return new Dictionary<string, bool>(); }
        public void SetDisplayedData(GraphFrameData graphDataMm, bool renamedOnly) { }
        public void RefreshAssociatedServices(GraphFrameData graphFrameData) { }
        public void SetButtonsEnabled(bool enabled) { }
    }

    /// <summary>
    /// The graph configurator dialog keeps the last preset list it was given.
    /// </summary>
    internal sealed class GraphConfiguratorTestDialog : TestDialog<GraphConfiguratorPresenter>, IGraphConfiguratorView
    {
        public IReadOnlyList<GraphPreset> Presets { get; private set; }

        public void InitializeComboboxes() { }
        public void PopulateGraphPresetList(IReadOnlyList<GraphPreset> presets) { Presets = presets; }
    }

    /// <summary>
    /// The custom series dialog keeps the last graph data list it was given.
    /// </summary>
    internal sealed class CustomSeriesTestDialog : TestDialog<CustomSeriesPresenter>, ICustomSeriesView
    {
        public GraphDataUnitBase[] GraphData { get; private set; }

        public void PopulateExpressionList(IList<ValueExpression> exprs) { }
        public void PopulateGraphDataList(GraphDataUnitBase[] graphData) { GraphData = graphData; }
    }

    /// <summary>The measured data import tool: the series offered and the curves drawn.</summary>
    internal sealed class MeasuredDataImportTestDialog : TestDialog<MeasuredDataImportToolPresenter>, IMeasuredDataImportToolView
    {
        /// <summary>
        /// Keyed by series name: [0] holds x values and [1] holds y values; a repeated name
        /// replaces the earlier curve.
        /// </summary>
        public readonly Dictionary<string, double[][]> Curves = new Dictionary<string, double[][]>();

        public MeasuredDataImportParams ModalData { get; set; }
        public int ActiveSeriesIndex { get; set; }
        public GraphDataSeriesIdentifier[] Series { get; private set; }

        public void SetGraphParameters(GraphParameters parameters) { }
        public void SetMeasuredGraphSeriesSelectorItems(GraphDataSeriesIdentifier[] outputValue) { Series = outputValue; }
        public void AddMeasuredData(string seriesName, double[] xValues, double[] yValues) { Curves[seriesName] = new[] { xValues, yValues }; }
        /// <summary>
        /// The prefix keeps an imported curve apart from a measured curve of the same name.
        /// </summary>
        public void AddImportedData(string seriesName, double[] xValues, double[] yValues) { Curves["imported " + seriesName] = new[] { xValues, yValues }; }
    }

    /// <summary>The vibrography tool with its panels: the series offered and the spectra shown.</summary>
    internal sealed class VibrographyTestDialog : TestDialog<VibrographyPresenter>, IVibrographyToolView
    {
        public readonly VibrographyPanelsTestView Panels = new VibrographyPanelsTestView();
        public readonly List<FftResults> Spectra = new List<FftResults>();

        /// <summary>
        /// The canvases panel and its two graphs are offered as views together with the dialog
        /// itself.
        /// </summary>
        public override IEnumerable<IView> Views
        {
            get { return new IView[] { this, Panels, Panels.Campbell, Panels.SignalInfo }; }
        }

        public GraphDataUnitBase[] Series { get; private set; }
        /// <summary>
        /// The subset size is fixed at 32.
        /// </summary>
        public int SubsetSize => 32;

        public void SetGraphParameters(GraphParameters parameters, double lowestDecibelValue) { }
        public void AddGraphSeriesSelectorItems(GraphDataUnitBase[] dataUnits) { Series = dataUnits; }
        public void AddVibrographyData(FftResults data) { Spectra.Add(data); }
        /// <summary>
        /// Spectral results are dropped; only FFT results are kept.
        /// </summary>
        public void AddVibrographyData(SpectralResults data, bool isOctaveBandsSpectrum) { }
        public void UpdateVibrographyData(FftResults data) { }
        public void RefreshSubsetSelection(int frameOrBatchCount, int subrangeStart) { }
        public void DisplaySignalInfo(SignalInfoResults info, bool areAverages) { }
        public void DisableSubsetAnalysis() { }
    }

    /// <summary>The vibrography tool's canvases, Campbell diagram and signal info graph.</summary>
    internal sealed class VibrographyPanelsTestView : TestView, IVibrographyCanvasesPanelView
    {
        public VibrographyPanelsTestView()
            : base(WindowId.CreateDefaultByType<IWindowView>())
        {
        }

        public readonly CampbellTestView Campbell = new CampbellTestView();
        public readonly SignalInfoTestView SignalInfo = new SignalInfoTestView();
        public readonly List<string> Points = new List<string>();

        public void DisplaySceneImage(CameraFrameData frame) { }
        /// <summary>
        /// Only point names are recorded, in the order shown.
        /// </summary>
        public void DisplayPoint(string name, DoublePoint point) { Points.Add(name); }
        public void DisplayLine(string name, DoubleLine line) { }
        public void DisplayGrid(ReferencePolygonalArea polygonalArea, bool[] validityFlags, uint[] indices) { }
        public void UpdateValuesInVisiblePrimitives(double?[] amplitudes, double?[] phases, string physicalUnit) { }
        public void SetColorScheme(uint[] colorScale, uint[] circularColorScale) { }

        internal sealed class CampbellTestView : TestView, IVibrographyCampbellDiagramView
        {
            public CampbellTestView()
                : base(WindowId.CreateDefaultByType<IWindowView>())
            {
            }

            /// <summary>
            /// Sweep subsets do not overlap.
            /// </summary>
            public int SweepSubsetOverlap => 0;
            public int QuantizationBinCount { get; set; }
            public void SetGraphParameters(GraphParameters graphParameters) { }
            public void SetData(GraphDataUnitBase dataUnit, IReadOnlyList<FftResults> results, byte[] rgbaColorScale) { }
            public void Clear() { }
            public void AddAxisXCustomLabels(IReadOnlyList<double> yValues) { }
            public void UpdateAxisTitles(bool yDataIsExFreq, GraphDataUnitBase dataUnit) { }
        }

        internal sealed class SignalInfoTestView : TestView, IVibrographySignalInfoGraphView
        {
            public SignalInfoTestView()
                : base(WindowId.CreateDefaultByType<IWindowView>())
            {
            }

            public void SetData(GraphDataUnitBase dataUnit, IReadOnlyList<SignalInfoResults> signalInfoResults, IReadOnlyList<double> xValues) { }
            public void SetGraphParameters(GraphParameters graphParameters) { }
            public void UpdateAxisTitles(bool hasExcFreq) { }
        }
    }

    /// <summary>A mono scene's setup panel (scene 0, one camera).</summary>
    internal sealed class MonoSetupPanelTestView : TestView, IMonoSceneSetupPanelView
    {
        /// <summary>
        /// Scene 0 with one camera, as the summary says.
        /// </summary>
        public MonoSetupPanelTestView()
            : base(new WindowId(typeof(IMonoSceneView), 0, 1, SceneGroupConfigType.Mono, 0))
        {
        }

        public bool CameraCalibrated { get; private set; }

        /// <summary>
        /// Only the calibrated flag is kept; active is ignored.
        /// </summary>
        public void SetCameraCalibrationStatus(bool cameraCalibrated, bool active) { CameraCalibrated = cameraCalibrated; }
        /// <summary>
        /// The value is discarded.
        /// </summary>
        public bool DistortionsMapShown { set { } }
        public void SetExtensometerCalibrationActive(bool calibrationProject, bool active) { }
    }

    /// <summary>
    /// The calibration grid dialog, which 023's project manager drives (no presenter of its own):
    /// the test edits the grid, may press the QR button, and confirms.
    /// </summary>
    internal sealed class CalibrationParametersTestDialog : TestWindow, ICalibrationParametersView
    {
        /// <summary>
        /// The project manager fills this before ShowModal and reads it after; OnShow edits it in
        /// place.
        /// </summary>
        public CalibrationParameters ModalData { get; set; }
        public System.Action<CalibrationParametersTestDialog> OnShow { get; set; }
        public readonly List<bool> QrResults = new List<bool>();

        public event System.EventHandler DetectQRButtonClicked;

        /// <summary>
        /// No presenters are created; the project manager drives this dialog.
        /// </summary>
        protected override void CreatePresenters(IPresenterFactory factory) { }

        /// <summary>
        /// This raises the click as the button would; with no subscriber it does nothing.
        /// </summary>
        public void PressDetectQr() { DetectQRButtonClicked?.Invoke(this, System.EventArgs.Empty); }
        /// <summary>
        /// One entry per detection, in order.
        /// </summary>
        public void ReportQRDetectionResult(bool success) { QrResults.Add(success); }

        /// <summary>
        /// OnShow is called without a null check, so every registration must set it; the result is
        /// always OK.
        /// </summary>
        public EnhancedDialogResult ShowModal()
        {
            OnShow(this);
            return EnhancedDialogResult.OK;
        }
    }

    /// <summary>The coordinate system window: the keypoints the presenter shows per camera.</summary>
    internal sealed class CoordinateSystemTestWindow : TestWindow<CoordinateSystemPresenter>, ICoordinateSystemView
    {
        /// <summary>
        /// Keyed by camera index; a later call for the same camera replaces the earlier keypoints.
        /// </summary>
        public readonly Dictionary<int, CoordinateSystemKeypoints> Keypoints = new Dictionary<int, CoordinateSystemKeypoints>();

        public bool CloseNotHide { get; set; }
        public void Show() { Open(); }
        public void DisplayImage(CountedRef<CameraFrameData> frameData) { }
        public void SetPlaneOffsetDisabled(bool disabled) { }
        public void SetGridImagesFound(bool good, int badCameraIndex) { }
        public void SetKeypoints(int cameraIndex, CoordinateSystemKeypoints keypoints) { Keypoints[cameraIndex] = keypoints; }
    }

    /// <summary>The camera calibration window: the images listed and the errors shown.</summary>
    internal sealed class CameraCalibrationTestWindow : TestWindow<CameraCalibrationPresenter>, ICameraCalibrationView
    {
        /// <summary>
        /// Filled by AppendCalibrationInfo and emptied by ClearAllCalibrationData.
        /// </summary>
        public readonly List<CalibrationFrameDescriptionInfo> Images = new List<CalibrationFrameDescriptionInfo>();

        public bool CloseNotHide { get; set; }
        public double ReprojectionErrorPx { get; private set; }
        public CameraCalibrationViewState State { get; private set; }

        public void Show() { Open(); }
        public void ReinitializeForNewSceneType(int calibrationCount) { }
        public void SetUiState(CameraCalibrationViewState state) { State = state; }
        public void UpdateCalibratedStates(int? currentIndex, bool[] calibrated) { }
        public void ClearAllCalibrationData() { Images.Clear(); }
        public void AppendCalibrationInfo(CalibrationFrameDescriptionInfo info) { Images.Add(info); }
        /// <summary>
        /// Only the average is kept; per-image errors are dropped.
        /// </summary>
        public void UpdateReprojectionErrors(double averageErrorPx, double[] errorsPx) { ReprojectionErrorPx = averageErrorPx; }
        public void SetGridImageFound(bool good) { }
        public void SetCameraCalibrationLabel(EvraRen.Domain.Calibrations.CameraCalibrationBase calibration) { }
    }

    /// <summary>The camera synchronization panel of the main window.</summary>
    internal sealed class CameraSyncTestView : TestView, ICameraSynchronizationView
    {
        public CameraSyncTestView()
            : base(WindowId.CreateDefaultByType<IWindowView>())
        {
        }

        public bool CameraSyncChecked { get; set; }
        public CameraSyncParameters CameraSyncParameters { get; set; }
        public void PopulateCameraIdsAndSyncFeatures(DeviceCameraInfo[] infos, CameraSyncMode syncModes) { }
        public void HighSpeedEnabled(bool enabled) { }
    }

    /// <summary>The high-speed capture tool: the recordings finished and the frames shown.</summary>
    internal sealed class HighSpeedCaptureTestDialog : TestDialog<EvraRen.Presenter.Windows.HighSpeedCaptureToolPresenter>, IHighSpeedCaptureToolView
    {
        /// <summary>
        /// One entry per finished recording, holding its frame count.
        /// </summary>
        public readonly List<int> Recorded = new List<int>();
        public readonly List<byte> ShownFirstPixels = new List<byte>();

        public DecimalValueAndRange Fps { get; set; }
        public int MaxRecordedFrames { get; set; }
        public int SequenceLengthInFrames { get; set; }
        public int CameraCount { get; set; }
        public SequenceLengthUnit SequenceLengthUnit { get; set; }
        public PretriggerLengthPercentage PretriggerLengthPercentage { get; set; }
        public void NotifyRecordingFinished(int recordedFramesCount) { Recorded.Add(recordedFramesCount); }
        /// <summary>
        /// The first byte records that a frame was shown, which requires non-empty frame data.
        /// </summary>
        public void DisplayFrame(CameraFrameData frame) { ShownFirstPixels.Add(frame.Data[0]); }
        public bool CanClose() { return true; }
    }

    /// <summary>The high-speed download dialog: the progress shown and whether it finished.</summary>
    internal sealed class HighSpeedDownloadTestDialog : TestDialog<HighSpeedDownloadPresenter>, IHighSpeedDownloadView
    {
        public IReadOnlyList<RangeI> Ranges { get; private set; }
        /// <summary>
        /// NotifyDownloadFinished sets this flag and the test's PumpUntil polls it; volatile makes
        /// each poll re-read it.
        /// </summary>
        public volatile bool Finished;
        public string Info { get; private set; }

        /// <summary>
        /// The presenter's ranges are stored for OnShow to pass back to StartDownload.
        /// </summary>
        public void InitParameters(IReadOnlyList<RangeI> frameNumbers) { Ranges = frameNumbers; }
        /// <summary>
        /// Kept as "cameras frames", for example "1 3"; the megabyte total is dropped.
        /// </summary>
        public void ShowInfo(int cameraCount, int frameCount, double totalMbToDownload) { Info = cameraCount + " " + frameCount; }
        public void UpdateProgress(int progressPercentage, int remainingTimeSeconds) { }
        public void NotifyDownloadFinished() { Finished = true; }
    }

    /// <summary>The CAD/FEA validation tool: the models it draws and the values it colours them with.</summary>
    internal sealed class CadFeaTestDialog : TestDialog<CadFeaValidationPresenter>, ICadFeaValidationToolView
    {
        public FeaModelData Computed { get; private set; }
        public FeaModelData Imported { get; private set; }
        public double[] Values { get; private set; }
        public bool[] Valid { get; private set; }
        public string ValueDescription { get; private set; }

        public void InitTransformationParams(DoublePoint translation, DoublePoint rotation, bool flipped) { }
        public void SetColorScheme(uint[] colorScale) { }
        public void SetComputedPolygon(FeaModelData data, CameraFrameData frame, System.Drawing.PointF[] texCoords)
        {
            // As the real view: a value and a texture coordinate for each position.
            if (data.Positions.Length != data.Values.Length || data.Positions.Length != texCoords.Length)
                throw new ArgumentException("Lengths of data.Positions, data.Values and texCoords must match!");
            Computed = data;
        }
        public void SetImportedPolygon(FeaModelData data) { Imported = data; }

        public void UpdateValues(bool[] validityFlags, uint[] indices, double[] values, string description, bool hideImportedValues)
        {
            // SetComputedPolygon must come first, because Computed is read here.
            if (values.Length != Computed.Positions.Length)
                throw new ArgumentException("The number of values must match the number of nodes in the computed polygon!");
            Valid = validityFlags;
            Values = values;
            ValueDescription = description;
        }
    }
}
