/*
 * Builds a stereo calibration for a large object from two mono camera calibrations and matching
 * left and right image points of at least four known 3D points. It then stores that calibration in
 * the current stereo scene and saves it to a file. It also lets the user edit the marker detection
 * settings and enter 3D coordinates for named probes through modal dialogs. A missing calibration
 * or too few points gives a warning and a null result, while mismatched inputs throw.
 */
using System;
using System.Collections.Generic;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Windows.Views;
using PCL_NET;
using SharedCvTypes;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.Repository;
using EvraRen.Domain.DataTypes;
using EvraRen.Presenter.Properties;
using System.Linq;

namespace EvraRen.Presenter.Windows
{
    public class StereoCalibrationForLargeObjectPresenter : SingleViewSceneProjectPresenter<IStereoCalibrationForLargeObjectView>
    {
        // Only 4 points at least.
        private readonly int RequiredPointCount = 4;
        /// <summary>
        /// Taken from the application services in the constructor and used to open the modal
        /// dialogs.
        /// </summary>
        private readonly IViewFactory _viewFactory;

        protected StereoCalibrationForLargeObjectPresenter(ApplicationUiServices appServices, IStereoCalibrationForLargeObjectView view)
            : base(appServices, view)

        {
            _viewFactory = appServices.ViewFactory;
        }

        /// <summary>
        /// The explicit cast throws if the loaded calibration is not a MonoCameraCalibration.
        /// </summary>
        public MonoCameraCalibration LoadMonoCalibration(string calibrationFilePath)
        {
            return (MonoCameraCalibration)ProjectManager.LoadCameraCalibration(calibrationFilePath, false);
        }

        public void ModifyDetectionSettings()
        {
            using (var markerDetectionView = _viewFactory.CreateStandaloneWindow<IMarkerDetectorView>(View.Id))
            {
                // The settings are committed only when the dialog is confirmed. Cancelling leaves
                // them unchanged.
                if (markerDetectionView.ShowModal() == EnhancedDialogResult.OK)
                {
                    var settings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
                    settings.MarkerDetectionParameters = markerDetectionView.ModalData;
                    SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
                }
            }
        }

        public StereoCameraCalibration GetStereoCalib(
            MonoCameraCalibration leftCamCalib,
            MonoCameraCalibration rightCamCalib,
            PointD[] leftImagePoints,
            PointD[] rightImagePoints,
            PointD3D[] objectPoints)
        {
            // Wrong arguments throw, while missing calibrations or too few points only warn and
            // return null.
            if (leftImagePoints == null)
            {
                throw new ArgumentNullException(nameof(leftImagePoints));
            }
            if (rightImagePoints == null)
            {
                throw new ArgumentNullException(nameof(rightImagePoints));
            }
            if (leftImagePoints.Length != objectPoints.Length)
            {
                throw new ArgumentException("leftImagePoints.Length must equal to objectPoints.Length");
            }
            if (rightImagePoints.Length != objectPoints.Length)
            {
                throw new ArgumentException("rightImagePoints.Length must equal to objectPoints.Length");
            }
            StereoCameraCalibration stereoCalib = null;
            // Missing calibrations are checked before the point count, so only one warning is
            // shown.
            if (leftCamCalib == null || rightCamCalib == null)
            {
                MessageReporter.ReportWarning(PresenterStrings.loadBothCalibrationsWarning, false);
            }
            else if (objectPoints.Length < RequiredPointCount)
            {
                MessageReporter.ReportWarning(PresenterStrings.stereoCalibFrom2MonoMinPointsWarning, false);
            }
            else
            {
                stereoCalib = new StereoCameraCalibration(leftCamCalib, rightCamCalib,
                    leftImagePoints, rightImagePoints, objectPoints);
            }
            return stereoCalib;
        }

        public void ApplyStereoCalib(StereoCameraCalibration calibration)
        {
            // The cast assumes the current scene is a stereo scene. The calibration is saved for
            // index 0, and the returned file name goes into the info message.
            var storage = (StereoSceneStorage)_sceneStorage;
            storage.CameraCalibration = calibration;
            var savedFile = storage.SaveCameraCalibrationIfAny(0);
            MessageReporter.ReportInfoSilent(string.Format(PresenterStrings.stereoCameraCalibrationFileSaved, savedFile), true);
        }

        public IReadOnlyList<NameCoordinatesPair> SpecifiyProbe3dPositions(IReadOnlyList<String> probeNames)
        {
            // Fewer than RequiredPointCount names means the dialog is not shown at all.
            if (probeNames.Count < RequiredPointCount)
            {
                MessageReporter.ReportWarning(PresenterStrings.pointProbesMissingWarning, true);
                return null;
            }
            using (var dialog = _viewFactory.CreateStandaloneWindow<IProbeCoordinatesView>(View.Id))
            {
                dialog.AddPointProbes(probeNames);
                if (dialog.ShowModal() == EnhancedDialogResult.OK)
                {
                    // Keeps only entries whose name is one of the requested probes and whose
                    // coordinates are valid. The result can therefore hold fewer than
                    // RequiredPointCount entries. Cancelling the dialog returns null.
                    return dialog.GetCoordinateData()
                        .Where(item => probeNames.Any(name => name == item.Name) && item.Coordinates.IsValid)
                        .ToArray();
                }
                return null;
            }
        }
    }
}
