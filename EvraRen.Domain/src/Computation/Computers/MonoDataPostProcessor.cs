/*
 * Post-processes the DIC result of a single camera. Tracked image points in pixels are converted
 * to millimetres through a position-locked coordinate system and handed to the scene data computer
 * base class, which recomputes post-correlation data and stress values. The constructor does a
 * full first pass on the supplied image data. Each Process call repeats that pass for a new
 * result, or invalidates the scene data when correlation failed, and Dispose releases the counted
 * reference to the coordinate system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Computers
{

    /// <summary>
    /// This data computer is intended for data post processing of DIC results for postprocessing dialog window. 
    /// </summary>
    internal class MonoDataPostProcessor : SceneDataComputer, ISceneDataPostProcessor, IDisposable
    {
        private readonly CountedRef<CoordinateSystem2D> _coordinateSystem;

        public MonoDataPostProcessor(ReferenceTrackedData referenceInfo, ImageTrackedData computedImageData, CountedRef<CoordinateSystem2D> coordinateSystem, MeasuredData measuredData, IPointFilter pointFilter, IMeasurementCalibration measurementCalibration) : base(referenceInfo, pointFilter, measurementCalibration)
        {
            if (computedImageData == null) throw new ArgumentNullException("computedImageData");
            if (coordinateSystem == null) throw new ArgumentNullException("coordinateSystem");
            if (measuredData == null) throw new ArgumentNullException("measuredData");

            // Its own counted copy is kept for pixel-to-millimetre conversion in later Process
            // calls and is released in Dispose.
            _coordinateSystem = coordinateSystem.Copy();
            _coordinateSystem.Value.PositionLocked = true;

            ReinitializeSceneData(GetPointsMmFromImageData(computedImageData), measuredData.ComputationTimestampSeconds, true);

            // Scene data is reinitialized before the post-correlation step, both here and in
            // Process.
            InitializePostCorrelationComputer(measuredData, false, coordinateSystem.Value);

            UpdateComputedPostCorrelationData(new ImageTrackedData[] { computedImageData });
            UpdateStressValues(measuredData);
        }

        private DoublePoint[] GetPointsMmFromImageData(ImageTrackedData imageData)
        {
            var coordSystem = _coordinateSystem.Value;
            return imageData.GetAllPoints(false).Select(pointPx => coordSystem.ConvertPxToMm(pointPx)).ToArray();
        }

        /// <summary>
        /// Recomputes the measured data to get all the results.
        /// </summary>        
        public void Process(IList<ImageTrackedData> computedImageData, MeasuredData measuredData, bool batchFinished)
        {
            // Exactly one non-null item is accepted, and anything else throws ArgumentException.
            if (computedImageData == null || computedImageData.Any(item => item == null) || computedImageData.Count != 1)
            {
                throw new ArgumentException("computedImageData");
            }

            if (measuredData == null)
            {
                throw new ArgumentNullException("measuredData");
            }

            var imageData = computedImageData[0];

            // An invalid motion removal matrix returns early, so post-correlation data and stress
            // values are left as they were.
            if (!imageData.MotionRemovalMatrix.IsValid)
            {
                // Correlation failed => invalidate data
                InvalidateSceneData();

                return;
            }

            // De-trend and convert image data to scene data
            ReinitializeSceneData(GetPointsMmFromImageData(imageData), measuredData.ComputationTimestampSeconds, batchFinished);
            RecomputePostCorrelationData(measuredData);

            UpdateComputedPostCorrelationData(new[] { imageData });
            UpdateStressValues(measuredData);
        }

        public void Dispose()
        {
            _coordinateSystem.Dispose();
        }
    }
}
