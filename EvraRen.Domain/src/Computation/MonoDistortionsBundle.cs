/*
 * Supplies the distortion calculator and camera info for one camera. It switches between a fixed
 * identity model built at construction and a model taken from the first camera of a replaceable
 * MonoCameraCalibration. CameraCalibrationActive decides which of the two the
 * DistortionsCalculator and CameraInfo getters return. Whenever the calibration is replaced or its
 * area of interest changes, the custom calculator is disposed and rebuilt from the calibration's
 * first camera. Dispose releases the identity calculator and, through the same rebuild path, the
 * custom one.
 */
using System;
using System.Drawing;
using CameraCalibration_NET;

namespace EvraRen.Domain.Computation
{
    internal class MonoDistortionsBundle : IDisposable
    {
        private readonly CameraInfo _identityCameraInfo;

        private readonly DistortionsCalculator _identityDistCalculator;

        private bool _cameraCalibrationActive;

        private DistortionsCalculator _customDistCalculator;

        public MonoDistortionsBundle()
        {
            // Fixed model built from CameraMatrix(1, 1, 0, 0) with all three radial coefficients
            // zero; it is used whenever calibration is inactive.
            _identityCameraInfo =
                new CameraInfo(new CameraMatrix(1, 1, 0, 0), new RadialDistortionCoefficients(0, 0, 0));

            _identityDistCalculator = new DistortionsCalculator(_identityCameraInfo);
        }

        public bool CameraCalibrationActive
        {
            get
            {
                if (_cameraCalibrationActive)
                {
                    CheckCustomCalibrationIsPresent();
                }
                return _cameraCalibrationActive;
            }
            set
            {
                if (value)
                {
                    CheckCustomCalibrationIsPresent();
                }
                _cameraCalibrationActive = value;
            }
        }

        public DistortionsCalculator DistortionsCalculator
        {
            get { return CameraCalibrationActive ? _customDistCalculator : _identityDistCalculator; }
        }

        public CameraInfo CameraInfo
        {
            get
            {
                // Only the first camera of the calibration is used, the same one the custom
                // calculator is built from.
                return CameraCalibrationActive ?
                    MonoCameraCalibration.Calibration.Cameras[0] : _identityCameraInfo;
            }
        }

        public Calibrations.MonoCameraCalibration MonoCameraCalibration { get; private set; }

        public void Dispose()
        {
            _identityDistCalculator.Dispose();
            // The calibration is cleared before the rebuild, so RecreateCustomCalculator only
            // disposes the old custom calculator and creates no new one.
            ReplaceCustomCalibration(null);
            RecreateCustomCalculator();
        }

        public void ReplaceAndOwnMonoCameraCalibration(Calibrations.MonoCameraCalibration calibration)
        {
            ReplaceCustomCalibration(calibration);
            RecreateCustomCalculator();
        }

        public void SetAoiIfApplicable(Rectangle aoi)
        {
            if (MonoCameraCalibration != null)
            {
                // The single rectangle is wrapped in a one-element array, and the calculator is
                // then rebuilt from the calibration after SetAoi. Without a calibration nothing
                // happens.
                MonoCameraCalibration.SetAoi(new[] {aoi});
                RecreateCustomCalculator();
            }
        }

        private void ReplaceCustomCalibration(Calibrations.MonoCameraCalibration calibration)
        {
            MonoCameraCalibration = calibration;
        }

        private void RecreateCustomCalculator()
        {
            // The old calculator is disposed before its reference is dropped; the field stays null
            // when no calibration is set.
            if (_customDistCalculator != null)
            {
                _customDistCalculator.Dispose();
                _customDistCalculator = null;
            }
            if (MonoCameraCalibration != null)
                _customDistCalculator =
                    new DistortionsCalculator(MonoCameraCalibration.Calibration.Cameras[0]);
        }

        private void CheckCustomCalibrationIsPresent()
        {
        }
    }
}
