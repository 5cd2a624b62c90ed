/*
 * Grades the image texture around marker positions in the current camera frame with the
 * correlation pattern analyzer. SetFrame stores the frame, and each public call takes a local copy
 * that it hands to a private evaluator. That evaluator reads the computation settings on every
 * call. It returns Unknown when evaluation is disabled in settings, no frame is set, the position
 * is invalid, or the template would not fit.
 */
using System.Collections.Generic;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using PatternAnalyzer = DigitalImageCorrelation.PatternAnalyzer;


namespace EvraRen.Domain.Computation.Trackers
{
    internal class PatternQualityEvaluator : IPatternQualityEvaluator
    {
        private readonly ThreadSafeFrameProvider _frameProvider = new ThreadSafeFrameProvider();

        public void Dispose()
        {
            _frameProvider.Dispose();
        }

        /// <summary>
        /// Grades one marker against a local copy of the stored frame, and the copy is disposed
        /// when grading ends.
        /// </summary>
        public PatternAnalyzer.Quality EvaluateMarkerTemplate(DoublePoint position, bool isWidthMarker, bool isInStereo)
        {
            using (var frame = _frameProvider.GetLocalFrameCopy())
            {
                return EvaluateMarkerTemplate(position, isWidthMarker, isInStereo, frame.GetValueOrNull());
            }
        }

        /// <summary>
        /// Every position is graded as a non-width marker, and Unknown results are skipped. The
        /// quality that occurs most often is returned, or Unknown if nothing was counted. A quality
        /// met later in the loop needs a strictly higher count to replace an earlier one. Example:
        /// two Fair and one Poor give Fair.
        /// </summary>
        public PatternAnalyzer.Quality EvaluateMarkerTemplate(DoublePoint[] positions, bool areInStereo)
        {
            using (var frame = _frameProvider.GetLocalFrameCopy())
            {
                var currentSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
                if (!currentSettings.CorrelationParameters.EvaluatePatternQuality || frame == null ||
                    positions == null || positions.Length == 0)
                {
                    return PatternAnalyzer.Quality.Unknown;
                }

                var qualityCounter = new Dictionary<PatternAnalyzer.Quality, int>
                {
                    {PatternAnalyzer.Quality.Good, 0},
                    {PatternAnalyzer.Quality.Fair, 0},
                    {PatternAnalyzer.Quality.Poor, 0},
                    {PatternAnalyzer.Quality.Unusable, 0}
                };

                foreach (var position in positions)
                {
                    var quality = EvaluateMarkerTemplate(position, false, areInStereo, frame.GetValueOrNull());
                    if (quality > PatternAnalyzer.Quality.Unknown)
                    {
                        qualityCounter[quality]++;
                    }
                }

                var badestQuality = PatternAnalyzer.Quality.Unknown;
                var count = 0;
                foreach (var qualityAndCount in qualityCounter)
                {
                    if (qualityAndCount.Value > count)
                    {
                        badestQuality = qualityAndCount.Key;
                        count = qualityAndCount.Value;
                    }
                }

                return badestQuality;
            }
        }

        public void SetFrame(CountedRef<CameraFrameData> frame)
        {
            _frameProvider.SetFrame(frame);
        }

        /// <summary>
        /// Picks the template parameters by marker kind. The position plus and minus the template
        /// width and height must then stay within the frame.
        /// </summary>
        private PatternAnalyzer.Quality EvaluateMarkerTemplate(DoublePoint position, bool isWidthMarker, bool isInStereo, CameraFrameData frame)
        {
            var currentSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            if (!currentSettings.CorrelationParameters.EvaluatePatternQuality || frame == null || !position.IsValid)
            {
                return PatternAnalyzer.Quality.Unknown;
            }
            var correlationStepParameters = isWidthMarker
                ? currentSettings.WidthMeasurementParameters.WidthCorrelationParameters
                : currentSettings.CorrelationParameters.SingleCameraCorrelationParameters;

            if (position.X - correlationStepParameters.TemplateSizeWidth < 0 ||
                position.X + correlationStepParameters.TemplateSizeWidth > frame.Width ||
                position.Y - correlationStepParameters.TemplateSizeHeight < 0 ||
                position.Y + correlationStepParameters.TemplateSizeHeight > frame.Height)
            {
                return PatternAnalyzer.Quality.Unknown;
            }

            var singleCamQuality = PatternAnalyzer.EstimateQuality(frame.GetDicImage(), position.ToPointD(),
                correlationStepParameters);

            // In stereo, the position is also graded with the left-to-right camera parameters, and
            // the smaller of the two enum values is returned.
            if (isInStereo)
            {
                var stereoQuality = PatternAnalyzer.EstimateQuality(frame.GetDicImage(), position.ToPointD(),
                    currentSettings.CorrelationParameters.LeftToRightCameraCorrelationParameters);
                if (stereoQuality < singleCamQuality)
                {
                    return stereoQuality;
                }
            }

            return singleCamQuality;
        }
    }
}
