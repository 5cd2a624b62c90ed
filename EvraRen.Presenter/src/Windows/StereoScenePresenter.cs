/*
 * Presents a stereo camera pair scene. On open it casts the scene storage to stereo storage,
 * subscribes to its calibration-changed and correlation-suspended events, and shows whether a
 * calibration exists. On close it removes both handlers and clears the storage reference. A loaded
 * calibration replaces the stored one and is saved at once, with no confirmation. Toggling always
 * throws.
 */
using System;

using EvraRen.Domain.Calibrations;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Windows
{
    public class StereoScenePresenter : MainScenePresenter
    {
        readonly IStereoSceneView _stereoSceneView;
        /// <summary>
        /// Set in OnWindowOpen and nulled in OnWindowClose only after both handlers are removed,
        /// since the handlers read it.
        /// </summary>
        StereoSceneStorage _stereoSceneStorage;


        protected StereoScenePresenter(ApplicationUiServices appServices, IStereoSceneView view)
            : base(appServices, view)
        {
            _stereoSceneView = view;
        }


        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            
            _stereoSceneStorage = (StereoSceneStorage)_sceneStorage;

            _stereoSceneStorage.CameraCalibrationChanged += StereoSceneStorage_CameraCalibrationChanged;
            _stereoSceneStorage.CorrelationSuspended     += StereoSceneStorage_CorrelationSuspended;

            _stereoSceneView.SetStereoCameraCalibrated(_stereoSceneStorage.CameraCalibration != null);
        }

        protected override void OnWindowClose()
        {
            _stereoSceneStorage.CameraCalibrationChanged -= StereoSceneStorage_CameraCalibrationChanged;
            _stereoSceneStorage.CorrelationSuspended     -= StereoSceneStorage_CorrelationSuspended;

            _stereoSceneStorage = null;

            base.OnWindowClose();
        }


        public override void LoadCalibration(string calibrationFilePath)
        {
            // Unlike the mono load, this passes true and asks no question; a null result leaves
            // the stored calibration unchanged.
            var calibration = ProjectManager.LoadCameraCalibration(calibrationFilePath, true);

            if (calibration != null)
            {
                _stereoSceneStorage.CameraCalibration = (StereoCameraCalibration)calibration;
                _stereoSceneStorage.SaveCameraCalibrationIfAny(cameraIndex: 0);
            }
        }

        public override void ToggleCalibration()
        {
            // Always throws InvalidOperationException, so callers must not offer toggling for this
            // scene type.
            throw new InvalidOperationException("Stereo calibration is mandatory for stereo cameras and is therefore not allowed to toggle!");
        }


        protected override string GetWindowHeaderPrefix(string cameraName)
        {
            // The title prefix puts a comma between the scene index and the bracketed name, which
            // is empty when the name is null.
            var cameraNameStr = cameraName != null ? string.Format("[{0}]", cameraName) : "";

            return string.Format("{0} {1}, {2}",
                                 PresenterStrings.stereoPairStr,
                                 _sceneIndex,
                                 cameraNameStr);
        }
        

        private void StereoSceneStorage_CameraCalibrationChanged(object sender, EventArgs e)
        {
            _stereoSceneView.SetStereoCameraCalibrated(_stereoSceneStorage.CameraCalibration != null);
        }

        private void StereoSceneStorage_CorrelationSuspended(object sender, CorrelationSuspendedEventArgs e)
        {
            // Reported silently and logged, with the reason placed after a blank line below the
            // warning text.
            MessageReporter.ReportInfoSilent(PresenterStrings.lrCorrelationSuspendedWarning + Environment.NewLine +
                                          Environment.NewLine + e.Reason, logInfo: true);
        }
    }
}
