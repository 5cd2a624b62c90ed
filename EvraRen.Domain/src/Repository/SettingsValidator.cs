/*
 * Builds a readable list of problems for the correlation settings that are set to run on the GPU,
 * as one concatenated string. Each option set is checked against the GPU limits reported by
 * SequenceCorrelator2D: CUDA support, interpolation, transformation type, point count and template
 * area. Point limits come from the largest reference point set found in the project's scenes. An
 * empty result means nothing was found.
 */
using System;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Properties;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Repository
{
    /// <summary>
    /// Validates session settings.
    /// </summary>
    public static class SettingsValidator
    {
        /// <summary>
        /// Validates correlation settings.
        /// </summary>
        /// <param name="projectStorage">project storage with scenes</param>
        /// <returns>list of problems (empty if nothing found)</returns>
        public static string ValidateCorrelationSettings(ProjectStorage projectStorage)
        {
            string invalidVals = string.Empty;
            var settings = SettingsLocator.Instance.GetSettings<ComputationSettings>();

            // Stereo scenes alone set the limit for the left-to-right correlation. Every scene
            // that is a SceneStorage sets the limit for correlation in time.
            int maxReferenceInStereoRT = GetMaxReferencePoints<StereoSceneStorage>(projectStorage);
            int maxReferenceInDic = GetMaxReferencePoints<SceneStorage>(projectStorage);

            invalidVals += ValidateCorrelationOptions(Common.correlationInTime, settings.CorrelationParameters
                .SingleCameraCorrelationParameters, maxReferenceInDic);
            // Width correlation passes 0 points, so its point-count check never reports a problem.
            invalidVals += ValidateCorrelationOptions(Common.widthCorrelation, settings.WidthMeasurementParameters.
                WidthCorrelationParameters, 0);
            invalidVals += ValidateCorrelationOptions(Common.stereoPairCorrelation, settings.CorrelationParameters
                .LeftToRightCameraCorrelationParameters, maxReferenceInStereoRT);

            return invalidVals;
        }

        /// <summary>
        /// Validates for GPU correlation.
        /// </summary>
        /// <param name="options">Correlation settings.</param>
        /// <returns>
        /// List of problems. Empty if everything is correct.
        /// </returns>
        public static string ValidateCorrelationOptions(CorrelationOptions options)
        {
            // With an empty description the messages get no prefix, and with 0 points the
            // point-count check is skipped.
            return ValidateCorrelationOptions(string.Empty, options, 0);
        }

        private static string ValidateCorrelationOptions(string description, CorrelationOptions options, 
            int maxReferencePoints)
        {
            // Options that do not use the GPU are never checked and yield no problems.
            if (options.Speed != CorrelationSpeed.Gpu)
                return string.Empty;

            string colors = string.Empty;

            // Without CUDA only this single problem is returned, because the remaining GPU limits
            // would not apply.
            if (!SequenceCorrelator2D.IsCudaSupported())
            {
                colors += FormatProblemString(description, Common.invalidCorrelationSpeed);
                return colors;
            }

            if (!SequenceCorrelator2D.IsInterpolationGpuSupported(options.Interpolation))
            {
                // The message lists the allowed values as their descriptions joined by ", ".
                string allowedVals = string.Join(", ", SequenceCorrelator2D.GetGpuSupportedInterpolations().Select(
                    interpolation => interpolation.GetDescription()));
                colors += FormatProblemString(description, Common.invalidCorrelationQuality, allowedVals);
            }

            if (!SequenceCorrelator2D.IsTransformationTypeSupported(options.Parameters))
            {
                string allowedVals = string.Join(", ", SequenceCorrelator2D.GetGpuSupportedTransformationTypes().Select(
                    transformation => transformation.GetDescription()));
                colors += FormatProblemString(description, Common.invalidTransformationType, allowedVals);
            }

            if (maxReferencePoints > (long)SequenceCorrelator2D.MaxGpuSupportedNumberOfPoints)
            {
                colors += FormatProblemString(description, Common.invalidNumberOfReferencePoints, (int)SequenceCorrelator2D.MaxGpuSupportedNumberOfPoints);
            }

            // The limit is on the template area; for example, a 31 by 31 template counts as 961
            // and is compared against MaxGpuSupportedTemplateArea.
            if (options.TemplateSizeWidth * options.TemplateSizeHeight > (long)SequenceCorrelator2D.MaxGpuSupportedTemplateArea)
            {
                colors += FormatProblemString(description, Common.invalidTemplateSize, (int)SequenceCorrelator2D.MaxGpuSupportedTemplateArea);
            }

            return colors;
        }

        private static string FormatProblemString(string optionsDescription, string problemDescription, 
            object arg0 = null)
        {
            string colors = string.Empty;

            if (!string.IsNullOrEmpty(optionsDescription))
                colors += optionsDescription + ": ";

            // Each problem ends with two newlines, so consecutive problems are separated by a
            // blank line. When no argument is passed, arg0 is null and is formatted into the
            // message as null.
            colors += string.Format(problemDescription, arg0) + Environment.NewLine + Environment.NewLine;

            return colors;
        }

        private static int GetMaxReferencePoints<TSceneStorage>(ProjectStorage projectStorage) 
            where TSceneStorage : ISceneStorage
        {
            int maxPoints = 0;

            foreach (var scene in projectStorage.SceneStorages.OfType<TSceneStorage>())
            {
                // Only the first camera's reference data is counted. A project with no matching
                // scenes yields 0.
                var refPoints = scene.CameraStorages[0].ReferenceData.GetCorrelablePoints();
                maxPoints = Math.Max(maxPoints, refPoints.Length);
            }

            return maxPoints;
        }
    }
}
