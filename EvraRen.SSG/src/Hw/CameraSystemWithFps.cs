/*
 * Derives a reduced sensor height from the share of the total field of view that is kept, then
 * reports that height in mm and an estimated frame rate. The constructor computes and stores the
 * used pixel height once. FullVsReducedFactor turns that height into a full-to-used ratio, which
 * ActualSensorHeightMm divides by and ActualFps multiplies by. A stored height of 0 marks an
 * unusable configuration and makes both derived values 0.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace EvraRen.SSG.Hw
{
    /// <summary>
    /// Camera system including frame rate and sensor height calculations.
    /// </summary>
    [ImmutableObject(true)]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly",
        MessageId = "MM", Justification = "It's short for millimeter.")]
    internal class CameraSystemWithFps : CameraSystem
    {
        private readonly int _usedSensorHeightPx;

        /// <summary>
        /// Camera system using only some part of the full field of view (aka region of interest configuration)
        /// in order to increase speed.
        /// </summary>
        public CameraSystemWithFps(CameraSystem camera, double totalFoVMm, double reducedFovWidthMm)
            : base(camera)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");

            if (totalFoVMm <= 0)
                throw new ArgumentOutOfRangeException("totalFoVMm", "Must be positive.");
            if (reducedFovWidthMm <= 0)
                throw new ArgumentOutOfRangeException("reducedFovWidthMm", "Must be positive.");

            // The full sensor width in pixels is scaled by the fraction of the field of view that
            // is kept: 2048 px with 20 mm of a 100 mm total gives round(409.6) = 410 px.
            int sensorHeightPx = (int)Math.Round(FullSensorResolutionPx.Width * reducedFovWidthMm / totalFoVMm);
            // A height taller than the full sensor, or one that is zero or negative, is stored as
            // 0, which FullVsReducedFactor and everything built on it treat as unusable.
            if (sensorHeightPx > FullSensorResolutionPx.Height)
            {
                _usedSensorHeightPx = 0;
            }
            else if (sensorHeightPx <= 0)
            {
                _usedSensorHeightPx = 0;
            }
            else
            {
                _usedSensorHeightPx = sensorHeightPx;
            }
        }

        public override int ActualSensorHeightPx
        {
            get
            {
                return _usedSensorHeightPx;
            }
        }

        public override double ActualSensorHeightMm
        {
            get
            {
                if (FullVsReducedFactor <= 0)
                    return 0;
                // The physical height shrinks by the full-to-used ratio: a 10 mm sensor with 2048
                // px full height and 512 px used gives a factor of 4 and 2.5 mm.
                return FullSensorSizeMm.Height/FullVsReducedFactor;
            }
        }

        public override double ActualFps
        {
            // The normalized FPS follows a certain grade of discretization, which approximately
            // equals a real division: [H/hUsed](px/px) * f_max(Hz) = f_new(Hz).
            get
            {
                if (FullVsReducedFactor <= 0)
                    return 0;
                const double confirmedDfpsFactorForReducingHeightPx = 0.15;
                const double confirmedDfpsFactorForIncreasingFs = 0.75;
                // With a factor of 4 and 100 Hz at full resolution, the divisor is 4*0.15+0.75 =
                // 1.35 and the rate is 400/1.35 ≈ 296 Hz before the AbsoluteFpsMax cap. At a
                // factor of 1 the divisor is 0.9, giving about 111 Hz.
                double factorizedFrequencyDivisor = FullVsReducedFactor*confirmedDfpsFactorForReducingHeightPx 
                    + confirmedDfpsFactorForIncreasingFs;
                double possibleFps = (FullVsReducedFactor*MaxFpsHzAtFullResolution) / factorizedFrequencyDivisor;
                return possibleFps <= AbsoluteFpsMax ? possibleFps : AbsoluteFpsMax;
            }
        }

        private double FullVsReducedFactor
        {
            get
            {
                // Returning 0 here avoids a division by zero and passes the unusable marker on to
                // both consumers.
                if (_usedSensorHeightPx <= 0)
                    return 0;
                return ((double)FullSensorResolutionPx.Height) / ((double)_usedSensorHeightPx);
            }
        }
    }
}
