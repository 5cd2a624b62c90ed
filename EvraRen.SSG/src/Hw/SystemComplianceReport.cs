using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.SSG.Hw
{
    /// <summary>
    /// Contains information how well the camera system complies with the testing norm.
    /// </summary>
    [ImmutableObject(true)]
    internal sealed class SystemComplianceReport
    {
        /// <summary>
        /// Members run roughly from best to worst.
        /// </summary>
        public enum ComplianceGroup // NOTE This may not be the best place to put this enum into.
        {
            FullyCompliant,

            /// Best case scenario for each segment is compliant, but there is some consequence affecting the
            /// overall measurement experience like for example not plugged-in cameras are disabled, or there is
            /// an issue with the standard configuration not regarding the limit resolution.
            CompliantButSystemRestrictionsApply,

            /// For each segment the most precise camera is within the limit (always the case since we 
            /// introduced the more-dense-cameras-layout experiment).
            CompliantButFieldOfViewTooNarrowOrWide,

            /// This is an interesting case for us: Cameras could not provide enough resolution for the spot
            /// which is measured best. Only with a very low trigger signal (and thus a really small
            /// maximal camera speed) it would fit the norm.
            ResolutionIsNotCompliant,

            NotCompliant
        }

        /// <summary>
        /// Positions closer than 0.01 mm are treated as the same point when segments are merged and
        /// the start is checked.
        /// </summary>
        private const double MaxDistanceWherePositionsAreConsideredEqualMm = 0.01;

        private SystemComplianceReport(CameraLayout layout,
            IReadOnlyList<RangeD> allSegmentPositions, 
            IReadOnlyList<double?> bestCamResolutionForSegments,
            IReadOnlyList<double?> limitResolutionsForNorm,
            bool systemRestrictionsApply)
        {
            if (layout == null)
                throw new ArgumentNullException("layout");
            if (allSegmentPositions == null)
                throw new ArgumentNullException("allSegmentPositions");
            if (bestCamResolutionForSegments == null)
                throw new ArgumentNullException("bestCamResolutionForSegments");
            if (limitResolutionsForNorm == null)
                throw new ArgumentNullException("limitResolutionsForNorm");
            // The three lists are parallel and indexed by segment.
            if (allSegmentPositions.Count != bestCamResolutionForSegments.Count)
                throw new ArgumentException("Array lengths do not equal.");
            if (bestCamResolutionForSegments.Count != limitResolutionsForNorm.Count)
                throw new ArgumentException("Array lengths do not equal.");

            Layout = layout;
            SegmentPositions = allSegmentPositions;
            BestResolutionForSegments = bestCamResolutionForSegments;
            LimitResolutionsForNorm = limitResolutionsForNorm;
            SystemRestrictionsApply = systemRestrictionsApply;
            ResolutionIsStandardCompliant = ResolutionCompliesWithStandard(
                bestCamResolutionForSegments, limitResolutionsForNorm);
        }

        public CameraLayout Layout { get; private set; }
        public IReadOnlyList<RangeD> SegmentPositions { get; private set; }
        /// <summary>
        /// The resolution for each segment is the resolution of the best camera in that area (0..1).
        /// </summary>
        public IReadOnlyList<double?> BestResolutionForSegments { get; private set; }
        public IReadOnlyList<double?> LimitResolutionsForNorm { get; private set; }
        public bool SystemRestrictionsApply { get; private set; }
        public bool ResolutionIsStandardCompliant { get; private set; }

        public ComplianceGroup GetComplianceGroup()
        {
            // Restrictions only matter for a layout that is otherwise compliant, so this group
            // requires resolution compliance and a common frame rate.
            if (SystemRestrictionsApply && ResolutionIsStandardCompliant && Layout.GetMaximalCommonFps() > 0)
                return ComplianceGroup.CompliantButSystemRestrictionsApply;
            if (ResolutionIsStandardCompliant)
            {
                // A common frame rate above zero is what separates a usable layout from one whose
                // field of view does not fit.
                if (Layout.GetMaximalCommonFps() > 0)
                {
                    return ComplianceGroup.FullyCompliant;
                }
                return ComplianceGroup.CompliantButFieldOfViewTooNarrowOrWide;
            }
            if (Layout.GetMaximalCommonFps() > 0)
            {
                return ComplianceGroup.ResolutionIsNotCompliant;
            }
            return ComplianceGroup.NotCompliant;
        }

        private static bool ResolutionCompliesWithStandard(
            IReadOnlyList<double?> bestCamResolutionForSegments, IReadOnlyList<double?> limitResolutionsForNorm)
        {
            if (bestCamResolutionForSegments == null)
                throw new ArgumentNullException("bestCamResolutionForSegments");
            if (limitResolutionsForNorm == null)
                throw new ArgumentNullException("limitResolutionsForNorm");

            // Empty lists count as compliant.
            for (int i = 0; i < bestCamResolutionForSegments.Count; i++)
            {
                double? bestRes = bestCamResolutionForSegments[i];
                double? limitRes = limitResolutionsForNorm[i];
                // A segment with no camera value or no limit never causes a failure. Only two
                // present values with the best one above the limit fail.
                if (bestRes > limitRes && bestRes.HasValue && limitRes.HasValue)
                    return false;
            }
            return true;
        }

        public static SystemComplianceReport Create(
            SpecimenScene scene, CameraLayout layout, TestingNorm norm)
        {
            if (scene == null)
                throw new ArgumentNullException("scene");
            if (layout == null)
                throw new ArgumentNullException("layout");
            if (norm == null)
                throw new ArgumentNullException("norm");

            RangeD camTotalFov = layout.GetTotalCameraFoV();
            // The camera coverage must start at zero within tolerance, as the scene does.
            if (!DistanceDifferenceWithinTolerance(0, camTotalFov.Min))
                throw new ArgumentException("The total camera field of view should start at 0.");

            // Here we determine distinct areas which are compared for norm compliance.
            RangeD[] allSegmentPositions = RangeD.MergeIntersections(
                scene.Specimens.Select(specimen => specimen.PositionedMaxLengthMm).Concat(layout.FoVs),
                MaxDistanceWherePositionsAreConsideredEqualMm);

            var layoutResolutions = new List<double?>(allSegmentPositions.Length);
            var limitResolutions = new List<double?>(allSegmentPositions.Length);
            foreach (RangeD position in allSegmentPositions)
            {
                layoutResolutions.Add(layout.GetBestResolutionMm(position));
                limitResolutions.Add(norm.GetLimitResolutionMicroMeters(scene, position));
            }
            return new SystemComplianceReport(layout, allSegmentPositions, layoutResolutions, limitResolutions,
                IsSystemRestricted(layout, norm));
        }

        /// <summary>
        /// Returns if the camera system is restricted compared to the standard (true).
        /// </summary>
        private static bool IsSystemRestricted(CameraLayout layout, TestingNorm norm)
        {
            // Cameras and FoVs are parallel lists. A single camera outside its FoV range or not
            // suited to the norm marks the whole layout restricted.
            for (int i = 0; i < layout.Cameras.Count; i++)
            {
                CameraSystemApplicability applicability = layout.Cameras[i].Applicability;
                if (!applicability.IsFoVApplicable(layout.FoVs[i].RangeSize))
                    return true;
                if (!applicability.IsTestingNormApplicable(norm))
                    return true;
            }
            return false;
        }

        private static bool DistanceDifferenceWithinTolerance(double position1, double position2)
        {
            // The tolerance is inclusive, so a difference of exactly 0.01 mm still counts as
            // equal.
            return Math.Abs(position2 - position1) <= MaxDistanceWherePositionsAreConsideredEqualMm;
        }
    }
}
