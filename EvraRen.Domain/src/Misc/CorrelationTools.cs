/*
 * Chooses one template side for digital image correlation by asking the correlation library for
 * the optimal size at each correlable reference point in the current frame and keeping the
 * largest. Null means no point produced a usable size.
 */
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Settings;
using EvraRen.Domain.Workflow;

namespace EvraRen.Domain.Misc
{
    public static class CorrelationTools
    {
        /// <summary>
        /// Finds the optimal template size.
        /// </summary>
        /// <param name="referenceData">The reference data.</param>
        /// <param name="currentFrame">The current frame.</param>
        /// <param name="correlationOptions">The correlation options.</param>
        /// <returns></returns>
        public static int? FindOptimalTemplateSide(
            ReferenceTrackedData referenceData, 
            CameraFrameData currentFrame, 
            CorrelationOptions correlationOptions)
        {
            var correlablePoints = referenceData.GetCorrelablePoints();

            // Zero marks that nothing valid has been found yet, so a library result of zero or
            // less never replaces it.
            var bestSize = 0;

            foreach (var point in correlablePoints)
            {
                // GetDicImage caches per frame, so every loop pass reuses the same DicImage.
                var bestPointSize = DigitalImageCorrelation.CorrelationTools.FindOptimalTemplateSize(
                    dicImage: currentFrame.GetDicImage(),
                    point: point.ToPoint(),
                    correlationOptions: correlationOptions);

                // Per-point results of 21, null and 31 leave bestSize at 31.
                if (bestPointSize != null && bestPointSize.Value > bestSize)
                    bestSize = bestPointSize.Value;
            }

            // An empty point set also reaches this check and returns null.
            if (bestSize > 0)
                return bestSize;

            // all points invalid
            return null;
        }
    }
}
