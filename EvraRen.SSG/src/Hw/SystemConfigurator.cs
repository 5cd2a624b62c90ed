/*
 * Builds candidate camera layouts for one norm and aligned scene and wraps each one in a
 * SystemComplianceReport. Basic layouts come first: for each camera count from 1 up to a cap,
 * every system in CameraSystem.Cameras is tried, either as a single-camera layout or as an
 * extended multi-camera layout. When experimental configurations are requested, the cap rises and
 * small- and large-deformation layouts built from pairs of camera systems are appended after the
 * basic ones. Before its report is created, each layout is converted to its frame-rate variant
 * using the widest specimen in the scene.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EvraRen.SSG.Hw
{
    /// <summary>
    /// Configures a camera system for a specified scene.
    /// </summary>
    /// <remarks>
    /// This is an application of the Strategy Pattern.
    /// </remarks>
    [ImmutableObject(true)]
    internal sealed class SystemConfigurator
    {
        /// <summary>
        /// Caps on the number of cameras in basic even distributions; the experimental flag
        /// switches from the first cap to the second.
        /// </summary>
        private const int MaxCameraCountForEvenDistribution = 2;
        private const int MaxCameraCountForExperimentalEvenDistribution = 4;

        public SystemConfigurator(TestingNorm norm, SpecimenScene scene)
        {
            if (norm == null)
                throw new ArgumentNullException("norm");
            if (scene == null)
                throw new ArgumentNullException("scene");
            Standard = norm;
            AlignedScene = scene;
        }

        public TestingNorm Standard { get; private set; }
        public SpecimenScene AlignedScene { get; private set; }

        /// <summary>
        /// Returns a list of layout compliance reports for the standard and the aligned scene.
        /// </summary>
        public List<SystemComplianceReport> CreateConfigurations(bool includeExperimentalConfigurations)
        {
            // Uses the stored norm and scene, and each call builds and returns a new list.
            return CreateConfigurations(Standard, AlignedScene, includeExperimentalConfigurations);
        }

        private static List<SystemComplianceReport> CreateConfigurations(
            TestingNorm norm, SpecimenScene scene, bool includeExperimentalConfigurations)
        {
            if (norm == null)
                throw new ArgumentNullException("norm");
            if (scene == null)
                throw new ArgumentNullException("scene");

            var compatibleSystems = new List<SystemComplianceReport>();

            // With experimental configurations off, camera counts 1 and 2 are tried; with them on,
            // counts 1 through 4 are tried.
            int maxCameraAmount = includeExperimentalConfigurations
                ? MaxCameraCountForExperimentalEvenDistribution
                : MaxCameraCountForEvenDistribution;

            AppendBasicConfigurations(norm, scene, maxCameraAmount, compatibleSystems);

            if (includeExperimentalConfigurations)
            {
                AppendExperimentalConfigurations(norm, scene, compatibleSystems);
            }

            return compatibleSystems;
        }

        private static void AppendBasicConfigurations(
            TestingNorm norm, SpecimenScene scene, int maxCameraCount, ICollection<SystemComplianceReport> reports)
        {
            // The widest specimen is computed once and passed into every TransformToLayoutWithFps
            // call.
            double maxWidthMm = scene.GetMaxWidthMm();

            // Consider standard camera systems.
            for (int camsCount = 1; camsCount <= maxCameraCount; camsCount++)
            {
                foreach (CameraSystem camSystem in CameraSystem.Cameras)
                {
                    CameraLayout layout;
                    if (camsCount == 1)
                    {
                        // A single-camera attempt is made for every system, including those that
                        // cannot be combined.
                        layout = CameraLayout.TryCreateSingleCameraLayout(scene, camSystem);
                    }
                    else
                    {
                        // Systems that cannot be combined contribute only single-camera layouts.
                        if (!camSystem.Applicability.IsSystemCombinable)
                            continue;

                        layout = CameraLayout.CreateExtentedAreaOfInterestCameraLayout(scene, camsCount, camSystem);
                    }

                    // A factory may return null; such combinations add no report, so the list can
                    // hold fewer entries than the combinations tried.
                    if (layout != null)
                    {
                        reports.Add(SystemComplianceReport.Create(scene,
                            layout.TransformToLayoutWithFps(maxWidthMm), norm));
                    }
                }
            }
        }

        private static void AppendExperimentalConfigurations(
            TestingNorm norm, SpecimenScene scene, ICollection<SystemComplianceReport> reports)
        {
            double maxWidthMm = scene.GetMaxWidthMm();

            // Consider even more camera numbers and layout categories.
            const int layoutTypeCount = 2;
            // Type 1 builds small-deformation layouts and type 2 builds large-deformation layouts.
            // For each type, every ordered pair of combinable systems is tried, including a system
            // paired with itself, so N combinable systems add 2*N*N reports.
            for (int layoutType = 1; layoutType <= layoutTypeCount; layoutType++)
            {
                foreach (CameraSystem camSystem in CameraSystem.Cameras)
                {
                    // Do not apply ROI for experimental layouts.
                    if (!camSystem.Applicability.IsSystemCombinable)
                        continue;

                    foreach (CameraSystem camSystem2 in CameraSystem.Cameras)
                    {
                        // Do not apply ROI for experimental layouts.
                        if (!camSystem2.Applicability.IsSystemCombinable)
                            continue;

                        CameraLayout layout;
                        switch (layoutType)
                        {
                            case 1:
                                layout = CameraLayout.CreateSmallDeformationsLayout(scene, camSystem, camSystem2);
                                break;
                            case 2:
                                layout = CameraLayout.CreateLargeDeformationsLayout(scene, camSystem, camSystem2, norm);
                                break;
                            // This branch cannot be reached while the loop bound equals the number
                            // of cases.
                            default:
                                throw new InvalidOperationException(
                                    "Specified iteration does not relate to any layout type.");
                        }
                        // Every pair adds exactly one report, after the basic ones.
                        reports.Add(SystemComplianceReport.Create(scene, layout.TransformToLayoutWithFps(maxWidthMm), norm));
                    }
                }
            }
        }
    }
}
