/*
 * Triangulates matched left and right image points into 3D points with a calibrated stereo
 * triangulator. A point is marked invalid when either input is invalid or its reported error
 * exceeds the configured maximum.
 */
using System;
using EvraRen.Utilities.DomainTools;
using SharedCvTypes;
using CameraCalibration_NET;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;

namespace EvraRen.Domain.Computation.Computers
{
    public class StereoTriangulator : IDisposable
    {
        private readonly StereoCameraTriangulator _triangulator;

        public StereoTriangulator(StereoCalibrationInfo calibration)
        {
            _triangulator = new StereoCameraTriangulator(calibration);
        }

        public DoublePoint[] Triangulate(DoublePoint[] leftPoints, DoublePoint[] rightPoints)
        {
            // The limit is read on every call, so settings changes take effect at the next
            // triangulation.
            double maxError = SettingsLocator.Instance.GetSettings<ComputationSettings>()
                .CorrelationParameters.StereoCorrelationParameters.MaximumAcceptedTriangulationError;

            // A configured maximum of zero turns the error limit off, so every triangulated point
            // is accepted.
            if (Math.Abs(maxError) < double.Epsilon)
            {
                maxError = double.MaxValue;
            }

            // The output takes the left array's length, and rightPoints must have at least as many
            // entries.
            var output = new DoublePoint[leftPoints.Length];
            double error = 0;
            for (int i = 0; i < output.Length; i++)
            {
                if (!leftPoints[i].IsValid || !rightPoints[i].IsValid)
                {
                    output[i] = DoublePoint.Invalid;
                    continue;
                }

                PointD3D triangPt =
                    _triangulator.TriangulatePoint(leftPoints[i].ToPointD(), rightPoints[i].ToPointD(), ref error);
                if (error > maxError)
                {
                    output[i] = DoublePoint.Invalid;
                    continue;
                }

                output[i] = new DoublePoint(triangPt);
            }

            return output;
        }

        public void Dispose()
        {
            _triangulator.Dispose();
        }
    }
}
