/*
 * Exposes the infra-red camera of the current scene camera to its panel, with each public property
 * reading from or writing straight through to that camera. When the window opens with such a
 * camera present, the view is filled, the controls are enabled from the camera's supported
 * features, and two camera events are subscribed; they are unsubscribed on close. Property changes
 * refresh the view's values, and starting or stopping the camera re-evaluates which controls are
 * usable.
 */
using System;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Panels
{
    public class InfraCameraPanelPresenter : SingleViewSceneProjectPresenter<IInfraCameraPanelView>
    {
        protected InfraCameraPanelPresenter(ApplicationUiServices appServices, IInfraCameraPanelView view)
            : base(appServices, view)
        {
        }

        /// <summary>
        /// Every pass-through property goes through InfraCamera, so using any of them when the
        /// scene has no infra camera throws InvalidOperationException.
        /// </summary>
        public RangeD ShownTemperatures
        {
            get { return InfraCamera.ShownTemperatures; }
            set { InfraCamera.ShownTemperatures = value; }
        }

        public RangeD SupportedTemperatures
        {
            get { return InfraCamera.SupportedTemperatures; }
        }

        public string CalibrationFilePath
        {
            get { return InfraCamera.UsedCalibrationFilePath; }
            // Setting a path loads that calibration into the camera rather than just storing the
            // string.
            set { InfraCamera.LoadCalibration(value); }
        }


        public double Emissivity
        {
            get { return InfraCamera.Emissivity; }
            set { InfraCamera.Emissivity = value; }
        }

        public double AmbientTemperature
        {
            get { return InfraCamera.AmbientTemperature; }
            set { InfraCamera.AmbientTemperature = value; }
        }

        public double Transmittance
        {
            get { return InfraCamera.Transmittance; }
            set { InfraCamera.Transmittance = value; }
        }

        public double AtmosphereTemperature
        {
            get { return InfraCamera.AtmosphereTemperature; }
            set { InfraCamera.AtmosphereTemperature = value; }
        }


        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();
            if (HasInfraCamera)
            {
                View.UpdateValues();
                // Called directly once to set the controls for the camera's current running state,
                // since the subscription below only covers later changes.
                InfraCameraOnStartingOrStopping(this, EventArgs.Empty);
                InfraCamera.InfraPropertyChanged += InfraCameraOnPropertyChanged;
                InfraCamera.StartingOrStopping += InfraCameraOnStartingOrStopping;
            }
        }

        protected override void OnWindowClose()
        {
            if (HasInfraCamera)
            {
                InfraCamera.InfraPropertyChanged -= InfraCameraOnPropertyChanged;
                InfraCamera.StartingOrStopping -= InfraCameraOnStartingOrStopping;
            }
            base.OnWindowClose();
        }

        private bool HasInfraCamera
        {
            get { return SceneCameraOrNull != null && SceneCameraOrNull.InfraCamera != null; }
        }

        private IInfraCamera InfraCamera
        {
            get
            {
                if(!HasInfraCamera)
                    throw new InvalidOperationException("There is no infra camera.");
                return SceneCameraOrNull.InfraCamera;
            }
        }

        private void InfraCameraOnPropertyChanged(object sender, InfraCameraPropertyName infraCameraPropertyName)
        {
            View.UpdateValues();
        }

        private void InfraCameraOnStartingOrStopping(object sender, EventArgs eventArgs)
        {
            // A running camera uses its running feature set, otherwise its open feature set. For
            // example, if Emissivity is only in the open set, that flag is true while the camera
            // is stopped and false while it runs.
            var supportedFeatures = InfraCamera.IsRunning
                ? InfraCamera.SupportedFeaturesWhenRunning
                : InfraCamera.SupportedFeaturesWhenOpen;
            // Only these four features are tested, and the view receives one flag per feature in
            // this order.
            View.EnableControls(
                supportedFeatures.HasFlag(CameraSupportedFeature.ShownTemperatures),
                supportedFeatures.HasFlag(CameraSupportedFeature.LoadThermalCalibration),
                supportedFeatures.HasFlag(CameraSupportedFeature.Emissivity),
                supportedFeatures.HasFlag(CameraSupportedFeature.Transmittance));
        }
    }
}
