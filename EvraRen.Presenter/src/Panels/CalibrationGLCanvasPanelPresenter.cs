/*
 * Drives a pair of calibration canvas views, left and right, for a stereo scene. On opening the
 * window, marker positions in pixels are loaded from the scene's stereo-calibration points file,
 * or created empty, and wrapped in a StereoReferenceDataAggregator. RefreshFrames then sends the
 * shown frames to both views and to the aggregator, and keeps them for marker detection. Markers
 * are added, cleared and detected only through the left view. Closing the window releases the kept
 * frames, writes both views' pixel data back to the same file and tears down the aggregator and
 * its subscriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Trackers;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    /// <summary>
    /// This Presenter for <see cref="ICalibrationGLCanvasPanelView"/> displays image from camera.
    /// </summary>
    public class CalibrationGLCanvasPanelPresenter : SceneProjectPresenter<ICalibrationGLCanvasPanelView>
    {
        #region Constants and Fields

        /// <summary>
        /// These indices address both _views and the list of shown frames, so views[0] must show
        /// the left camera and views[1] the right camera.
        /// </summary>
        private const int LeftId = 0;
        private const int RightId = 1;

        /// <summary>
        /// The settings object is fetched once at construction; the same instance is subscribed to
        /// on open and unsubscribed from on close.
        /// </summary>
        private readonly ComputationSettings _computationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
        private readonly IStereoCalibrationForLargeObjectView _stereoCalibrationWindowView;
        /// <summary>
        /// Frames held for marker detection. They are disposed and replaced on each refresh, and
        /// released on close.
        /// </summary>
        private CountedRef<CameraFrameData>[] _detectionFrames;
        /// <summary>
        /// Exists only between OnWindowOpen and OnWindowClose; RefreshFrames needs it set.
        /// </summary>
        private StereoReferenceDataAggregator _refDataAggregator;
        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationGLCanvasPanelPresenter"/> class.
        /// </summary>
        /// <param name="appServices">The application services provider.</param>
        /// <param name="view">The associated view (for window opening and closing notifications).</param>
        /// <param name="views">The views to present</param>
        protected CalibrationGLCanvasPanelPresenter(ApplicationUiServices appServices, IStereoCalibrationForLargeObjectView view, ICalibrationGLCanvasPanelView[] views)
            : base(appServices, views)
        {
            // The class indexes views by LeftId and RightId, so exactly two views are required.
            if (views.Length != 2)
            {
                throw new ArgumentOutOfRangeException(nameof(views), "Two CalibrationGLCanvasPanelViews must be used for initialization.");
            }

            _stereoCalibrationWindowView = view;
        }
        #endregion

        #region Overrides of ViewPresenterBase
        /// <summary>
        /// Called when the views are to be shown.
        /// </summary>
        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            // The left/right frame pairing below assumes a stereo scene, so any other scene
            // storage is rejected when the window opens.
            if (!(_sceneStorage is StereoSceneStorage))
            {
                throw new ArgumentException("CalibrationGLCanvasPanelPresenter can be used only with StereoSceneStorage.");
            }

            ReferenceTrackedData[] loadedRefData = LoadRefDataPx();
            // A null array means no file was found or the load failed; each side then starts with
            // empty reference data.
            ReferenceTrackedData leftRefData = loadedRefData?[0] ?? new ReferenceTrackedData();
            leftRefData.Initialize(null, null, null, null); //We do not need any dependencies while we are only moving with the points
            ReferenceTrackedData rightRefData = loadedRefData?[1] ?? new ReferenceTrackedData();
            rightRefData.Initialize(null, null, null, null); //We do not need any dependencies while we are only moving with the points
            _refDataAggregator = new StereoReferenceDataAggregator(leftRefData, rightRefData);
            _refDataAggregator.DataChanged += RefDataAggregator_DataChanged;
            _computationSettings.PropertyChanged += ComputationSettings_PropertyChanged;

            // The views must hold their reference data before RegisterAllNames runs on each of
            // them.
            _views[LeftId].ReferenceDataPx = leftRefData;
            _views[RightId].ReferenceDataPx = rightRefData;
            _views.ForEach(view => view.ReferenceDataPx.RegisterAllNames());

            // This must run after the aggregator is created, because RefreshFrames passes the
            // frames to it.
            UpdateTemplateSize();
            RefreshFrames();
        }

        /// <summary>
        /// Called when window is closed.
        /// </summary>
        protected override void OnWindowClose()
        {
            // Frames are released before the points are saved. The file is written while the views
            // still hold their data and before their names are unregistered.
            RemoveDetectionFramesIfAny();
            SaveRefDataPx();
            _computationSettings.PropertyChanged -= ComputationSettings_PropertyChanged;

            // The handler is detached before the aggregator is disposed, so disposal cannot raise
            // an event into this presenter.
            _refDataAggregator.DataChanged -= RefDataAggregator_DataChanged;
            _refDataAggregator.Dispose();
            _refDataAggregator = null;
            _views.ForEach(view => view.ReferenceDataPx.UnregisterAllNames());
            base.OnWindowClose();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// This method activates/deactivates the mode in which marker can be added by a mouse-click.
        /// </summary>
        /// <param name="active">The new state of the activation.</param>
        public void ActivateAddingMarkerByClick(bool active)
        {
            // Only the left view takes clicks; the right view is never switched into this mode.
            _views[LeftId].AddMarkerByClickActive = active;
        }

        /// <summary>
        /// This method refreshes the shown frames in the wrapped views.
        /// </summary>
        public void RefreshFrames()
        {
            using (DisposableIList<CountedRef<CameraFrameData>> shownFrames = ShownFramesManager.GetShownFrames(_sceneIndex))
            {
                // The previously kept frames are disposed before being replaced; the shown-frame
                // list itself is disposed when the using block ends.
                RemoveDetectionFramesIfAny();
                _detectionFrames = shownFrames.CopyOrNull();

                // A missing frame is passed to the view as null through GetValueOrNull.
                _views[LeftId].DisplayImage(shownFrames[LeftId].GetValueOrNull());
                _views[RightId].DisplayImage(shownFrames[RightId].GetValueOrNull());

                _refDataAggregator.SetLeftReferenceFrame(shownFrames[LeftId]);
                _refDataAggregator.SetRightReferenceFrame(shownFrames[RightId]);
            }
        }

        /// <summary>
        /// This method clears all the markers, which were placed on the images.
        /// </summary>
        public void ClearAllMarkers()
        {
            // Only the left view is cleared directly.
            _views[LeftId].ClearAll();
        }

        /// <summary>
        /// This method detects previously initialized marker and adds them on the points.
        /// </summary>
        public void DetectMarkers()
        {
            // When detection is unavailable FindMarkers returns null, and AddMarkers then adds
            // nothing.
            IList<DoublePoint> detectedPoints = FindMarkers();
            AddMarkers(detectedPoints);
        }

        /// <summary>
        /// Gets the marker names shown on the view.
        /// </summary>
        /// <returns>Array of marker names.</returns>
        public IReadOnlyList<string> GetMarkerNames()
        {
            return _views[LeftId].ReferenceDataPx.GetPointProbes().Select(item => item.Name).ToArray();
        }
        #endregion

        #region Private methods

        private IList<DoublePoint> FindMarkers()
        {
            IList<DoublePoint> detectedPoints = null;
            // Null is returned when no frames are kept, when detection is switched off in the
            // settings, or when the left frame or its value is missing.
            if (_detectionFrames == null)
            {
                return null;
            }

            if (SettingsLocator.Instance.GetSettings<ComputationSettings>().MarkerDetectionParameters.Type == MarkerDetectorType.NoDetection)
            {
                return null;
            }

            CountedRef<CameraFrameData> gridDetFrame = _detectionFrames[LeftId]; //Assuming that left and right frames have the same grid or some markers in both frames.
            if (gridDetFrame != null && gridDetFrame.Value != null)
            {
                using (var detector = new MarkerDetector())
                {
                    // Detection runs on the left frame only, inside a blocking call that reports
                    // its own errors.
                    detector.SetFrame(gridDetFrame);
                    MessageReporter.RunBlockingWithReporting(() => detectedPoints = detector.Detect(out _, null), null);
                }
            }
            else
            {
                return null;
            }
            return detectedPoints;
        }

        private void AddMarkers(IList<DoublePoint> markersPositions)
        {
            if (markersPositions != null)
            {
                // Each marker takes a fresh project-wide ReferencePrimitive id, so its id cannot
                // match any other reference primitive in the project.
                UniqueIdProvider<ProjectUniqueIdType> idProvider = UniqueIdService.Instance.ProjectIdProvider;
                foreach (DoublePoint point in markersPositions)
                {
                    int uniqueId = idProvider.GetId(ProjectUniqueIdType.ReferencePrimitive);
                    _views[LeftId].AddMarker(uniqueId, (System.Drawing.PointF)point);
                }
            }
        }

        private void RemoveDetectionFramesIfAny()
        {
            if (_detectionFrames != null)
            {
                foreach (CountedRef<CameraFrameData> frame in _detectionFrames)
                {
                    frame?.Dispose();
                }
                _detectionFrames = null;
            }
        }

        private void SaveRefDataPx()
        {
            string pointsFilePath = _sceneStorage.FilePaths.GetStereoCalibraionPointsFilePath();
            // The array follows the order of _views, so element 0 is the left view and element 1
            // the right, matching how OnWindowOpen reads it back.
            ReferenceTrackedData[] refData = _views.Select(item => item.ReferenceDataPx).ToArray();
            try
            {
                ObjectSerializer<ReferenceTrackedData[]>.Serialize(pointsFilePath, refData, false);
            }
            catch (Exception ex)
            {
                // Save errors are reported rather than thrown, so OnWindowClose still finishes its
                // cleanup.
                MessageReporter.ReportError(PresenterStrings.saveStereoCalibPointLocationsFailed, ex);
            }
        }

        private ReferenceTrackedData[] LoadRefDataPx()
        {
            string pointsFilePath = _sceneStorage.FilePaths.GetStereoCalibraionPointsFilePath();
            if (!File.Exists(pointsFilePath))
            {
                return null;
            }
            try
            {
                // A read error is reported, and null is returned so the caller falls back to empty
                // data.
                return ObjectSerializer<ReferenceTrackedData[]>.DeserializeFromFile(pointsFilePath, false);
            }
            catch (Exception ex)
            {
                MessageReporter.ReportError(PresenterStrings.loadStereoCalibPointLocationsFailed, ex);
                return null;
            }
        }

        private void UpdateTemplateSize()
        {
            // Both views use the left-to-right correlation template size, so markers on both sides
            // show the same template box.
            var correlationOptions = _computationSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters;
            System.Drawing.Size templateSize = new System.Drawing.Size(correlationOptions.TemplateSizeWidth, correlationOptions.TemplateSizeHeight);
            foreach (ICalibrationGLCanvasPanelView view in _views)
            {
                view.SetTemplateSize(templateSize);
            }
        }

        private void RefDataAggregator_DataChanged(object sender, ReferenceTrackedDataChangedEventArgs e)
        {
            foreach (ICalibrationGLCanvasPanelView view in _views)
            {
                // Any change in the aggregated data refreshes the markers on both views and
                // re-applies the template size.
                view.UpdateMarkers();
            }
            UpdateTemplateSize();
        }

        private void ComputationSettings_PropertyChanged(object sender, ComputationSettingPropertyName args)
        {
            // Every property change updates the template size, whether or not the correlation
            // template changed.
            UpdateTemplateSize();
        }
        #endregion
    }
}
