using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using EvraRen.Utilities;

namespace EvraRen.SSG.Hw
{
    // Represents a camera layout of a system in terms of types of cameras used and range of area covered by the images
    [ImmutableObject(true)]
    public class CameraLayout
    {
        public const double ExtendedAreaOverlapPercent = 8; // 8% overlap, as defined in specifications

        // Known implementations of CameraLayout
        public enum LayoutKind
        {
            SingleCamera, // One camera is used to cover the entire scene
            ExtendedFieldOfView, // One type of camera is used to cover the entire scene without gaps, with overlapping areas
            SmallDeformationsNonOverlapping, // Two cameras are used to cover the entire scene without gaps or overlaps - High resolution camera on top of low resolution camera, with no overlaps.
            LargeDeformationsOverlapping // Two cameras are used to cover the entire scene - High resolution camera on the deformation part, and low resolution camera on the entire scene, with overlaps
        }

        /// <summary>
        /// Cameras and FoVs are parallel lists: index i pairs a camera with its FoV. Both are
        /// stored without copying.
        /// </summary>
        private CameraLayout(LayoutKind layoutKind, IReadOnlyList<CameraSystem> cameras, IReadOnlyList<RangeD> fieldOfViews)
        {
            if (cameras == null)
                throw new ArgumentNullException("cameras");
            if (fieldOfViews == null)
                throw new ArgumentNullException("fieldOfViews");
            if (cameras.Count != fieldOfViews.Count)
                throw new ArgumentException("Array length is not the same.");

            for (int i = 0; i < cameras.Count; i++)
            {
                if (cameras[i] == null)
                    throw new ArgumentNullException("cameras");
                if (fieldOfViews[i] == null)
                    throw new ArgumentNullException("fieldOfViews");

                // Cameras that cannot be combined are accepted only in a single-camera layout.
                // TransformToLayoutWithFps goes through this check again.
                if (!cameras[i].Applicability.IsSystemCombinable && layoutKind != LayoutKind.SingleCamera)
                    throw new InvalidOperationException("Camera is not combinable.");
            }

            Kind = layoutKind;
            Cameras = cameras;
            FoVs = fieldOfViews;
        }

        public LayoutKind Kind
        {
            get;
            private set;
        }

        public IReadOnlyList<CameraSystem> Cameras
        {
            get;
            private set;
        }

        public IReadOnlyList<RangeD> FoVs
        {
            get;
            private set;
        }

        // NOTE: Price factor is calculated without taking into account complex lenses needed for specific FoV
        // and complex attachments needed for different resolutions; this has optimistic price factor.
        // In any case, the intention is to compare layouts and not to have an absolute price estimation.
        // NOTE#2: Price factor is used inside layouts to compare different types of magazines,
        // so that we get larger magazine on a cheaper camera -
        // and is not reliable for comparing totally different layouts from different types of cameras.
        public double GetPriceFactor()
        {
            double priceFactor = Cameras.Sum(camera => camera.RelativePriceFactor);
            // Also take into account that a combined magazine is necessary
            priceFactor += (Cameras.Count - 1) * (priceFactor / Cameras.Count);

            return priceFactor;
        }

        public RangeD GetTotalCameraFoV()
        {
            // Every factory places a FoV starting at 0, so the seed at 0 does not widen the
            // result.
            return FoVs.Aggregate(new RangeD(0, 0), (union, fov) => union.GetUnifyingUnion(fov));
        }

        public double GetMaximalCommonFps()
        {
            // The slowest camera bounds the rate all cameras can share.
            return Cameras.Min(camera => camera.ActualFps);
        }

        public double? GetBestResolutionMm(RangeD fovMm)
        {
            if (fovMm == null)
                throw new ArgumentNullException("fovMm");
            if (!fovMm.IsValid)
                throw new ArgumentException("fovMm must be valid.");

            // Stays null when no camera FoV intersects fovMm. Otherwise it holds the smallest,
            // i.e. finest, value.
            double? bestResolutionMm = null;

            for (int i = 0; i < Cameras.Count; i++)
            {
                if (fovMm.GetIntersection(FoVs[i]) != null)
                {
                    // The camera count is passed so the resolution reflects the whole layout, as
                    // in ToStringWithOptionalParameters.
                    var resolutionMm = Cameras[i].GetAdjustedResolutionMicroMeters(FoVs[i].RangeSize, Cameras.Count);
                    bestResolutionMm = NullableMath.MinOrValue(bestResolutionMm, resolutionMm);
                }
            }

            return bestResolutionMm;
        }

        public static CameraLayout TryCreateSingleCameraLayout(SpecimenScene scene, CameraSystem camera)
        {
            if (scene == null)
                throw new ArgumentNullException("scene");
            if (camera == null)
                throw new ArgumentNullException("camera");

            double totalFieldOfViewMm = scene.TotalFieldOfViewMm;
            // Returns null rather than throwing when the camera cannot cover the scene.
            if (!camera.Applicability.IsFoVApplicable(totalFieldOfViewMm))
                return null;

            // A finite MaxFoVMm is used as is, even when it is larger than the scene.
            var cameraFieldOfView = new RangeD(
                0,
                camera.Applicability.MaxFoVMm < double.MaxValue ? camera.Applicability.MaxFoVMm : totalFieldOfViewMm);

            return new CameraLayout(
                LayoutKind.SingleCamera,
                new[] { camera },
                new[] { cameraFieldOfView });
        }

        public static CameraLayout CreateExtentedAreaOfInterestCameraLayout(
            SpecimenScene scene, int cameraCount, CameraSystem camera)
        {
            if (scene == null)
                throw new ArgumentNullException("scene");
            if (camera == null)
                throw new ArgumentNullException("camera");
            // Fewer than two cameras would make the interval below divide by zero.
            if (cameraCount < 2)
                throw new ArgumentException("At least two cameras are needed for this layoyut.");
            // Widths here come only from the scene size, so a camera with a finite MaxFoVMm could
            // be given more than it can cover.
            if (camera.Applicability.MaxFoVMm < double.MaxValue)
                throw new InvalidOperationException("Limited FoV is not supported for this configuration.");

            // Calculate requested FoV for each camera        
            var cameraFoVs = new RangeD[cameraCount];
            // With an 8% overlap, a 300 mm scene on 3 cameras gives a width of 108 and an interval
            // of 96. That makes FoVs 0–108, 96–204 and 192–300: neighbours overlap by 12 mm and
            // the last one ends exactly at the scene end.
            var cameraFoVWidth = OverlapPoint(scene.TotalFieldOfViewMm / cameraCount);
            // Dividing by cameraCount − 1 relies on the count check above.
            var cameraInterval = (scene.TotalFieldOfViewMm - cameraFoVWidth) / (cameraCount - 1);

            for (int i = 0; i < cameraCount; i++)
            {
                var fromPosition = i * cameraInterval;
                var toPosition = fromPosition + cameraFoVWidth;
                cameraFoVs[i] = new RangeD(fromPosition, toPosition);
            }

            // All cameras are of the same type
            var cameras = Enumerable.Repeat(camera, cameraCount).ToArray();

            return new CameraLayout(LayoutKind.ExtendedFieldOfView, cameras, cameraFoVs);
        }

        public static CameraLayout CreateSmallDeformationsLayout(
            SpecimenScene scene, CameraSystem firstCamera, CameraSystem secondCamera)
        {
            if (scene == null)
                throw new ArgumentNullException("scene");
            if (firstCamera == null)
                throw new ArgumentNullException("firstCamera");
            if (secondCamera == null)
                throw new ArgumentNullException("secondCamera");
            if (firstCamera.Applicability.MaxFoVMm < double.MaxValue || secondCamera.Applicability.MaxFoVMm < double.MaxValue)
                throw new InvalidOperationException("Limited FoV is not supported for this configuration.");

            // We start with the HighResCamera on the left side of the first camera position
            var startingPosition = scene.GetFirstExtensionPositionMm();

            // Calculate HighResCamera FoV to ensure non-overlapping condition between the cameras
            var hrcFovWidth = OverlapSize(scene.TotalFieldOfViewMm - startingPosition);
            // Make sure no rounding errors generated wide FoV than the total w/o it
            if (hrcFovWidth > scene.TotalFieldOfViewMm)
                hrcFovWidth = scene.TotalFieldOfViewMm;

            // Measure HighResCamera FoV (bottom part)
            var hrcFov = new RangeD(scene.TotalFieldOfViewMm - hrcFovWidth, scene.TotalFieldOfViewMm);

            // Now that we've determined FoV of HighResCamera, HighResCamera FoV determines the LowResCamera resolution               
            var smallDeformationsScenario_HighResCameraResolution = secondCamera.GetAdjustedResolutionMicroMeters(hrcFovWidth, 2);

            // And thus we can determine LowResCamera FoV size, which then decides HighResCamera FoV.
            // LowResCamera with resoution as similar to HighResCamera as possible:
            var smallDeformationsScenario_LowResCameraFov = firstCamera.GetFieldOfViewMmForAdjustedResolution(
                smallDeformationsScenario_HighResCameraResolution, 2);

            // Make sure no rounding errors generated wide FoV than the total w/o it
            if (smallDeformationsScenario_LowResCameraFov > scene.TotalFieldOfViewMm)
                smallDeformationsScenario_LowResCameraFov = scene.TotalFieldOfViewMm;
            // The clamp keeps the low-resolution FoV inside the scene. It can overlap hrcFov when
            // this value exceeds hrcFov's start.
            var lrcFov = new RangeD(0, smallDeformationsScenario_LowResCameraFov);

            return new CameraLayout(
                LayoutKind.SmallDeformationsNonOverlapping,
                new[] { firstCamera, secondCamera },
                new[] { lrcFov, hrcFov });
        }

        public static CameraLayout CreateLargeDeformationsLayout(
            SpecimenScene scene, CameraSystem firstCamera, CameraSystem secondCamera, TestingNorm norm)
        {
            if (scene == null)
                throw new ArgumentNullException("scene");
            if (firstCamera == null)
                throw new ArgumentNullException("firstCamera");
            if (secondCamera == null)
                throw new ArgumentNullException("secondCamera");
            if (norm == null)
                throw new ArgumentNullException("norm");
            if (firstCamera.Applicability.MaxFoVMm < double.MaxValue || secondCamera.Applicability.MaxFoVMm < double.MaxValue)
                throw new InvalidOperationException("Limited FoV is not supported for this configuration.");

            // LowResCamera FoV is entire RFoV
            var lrcFov = new RangeD(0, scene.TotalFieldOfViewMm);
            var lrcResolutionMicroMeters = secondCamera.GetAdjustedResolutionMicroMeters(
                scene.TotalFieldOfViewMm, 2);

            // HighResCamera FoV determined according to standard
            var hrcLengthMm = norm.GetScenePositionMmForResolutionMicroMeters(
                scene, lrcResolutionMicroMeters);

            RangeD hrcFov;
            if (hrcLengthMm == null)
            {
                // When the scene length is too small, it will never reach the resolution.
                // This is a very small scene, so take the whole part up until the first extension.
                hrcFov = new RangeD(0, OverlapPoint(scene.GetFirstExtensionPositionMm()));
            }
            else if (hrcLengthMm.Value >= scene.TotalFieldOfViewMm)
            {
                // If the scene length is larger than the whole scene, just stick to the whole scene:
                hrcFov = new RangeD(0, scene.TotalFieldOfViewMm);
            }
            else
            {
                // Take the whole deformation upto the equal resolution point
                hrcFov = new RangeD(0, OverlapPoint(hrcLengthMm.Value));
            }

            return new CameraLayout(
                LayoutKind.LargeDeformationsOverlapping,
                new[] { firstCamera, secondCamera },
                new[] { hrcFov, lrcFov });
        }

        internal static double OverlapPoint(double pointPosition)
        {
            // An 8% overlap turns a position of 100 into 108.
            return (1 + ExtendedAreaOverlapPercent / 100) * pointPosition;
        }

        internal static double OverlapSize(double lineSize)
        {
            // Because the line has only one end overlapping,
            // the line size should grow quickly enough to compensate:
            return (1 + 2 * ExtendedAreaOverlapPercent / 100) * lineSize;
        }

        public CameraLayout TransformToLayoutWithFps(double maxFovWidthMm)
        {
            var transformedCameras = new List<CameraSystemWithFps>();
            for (int i = 0; i < Cameras.Count; i++)
            {
                // Each camera is wrapped with its own FoV width. Kind and FoVs stay the same, so
                // indices still pair up.
                transformedCameras.Add(new CameraSystemWithFps(Cameras[i], FoVs[i].RangeSize, maxFovWidthMm));
            }

            return new CameraLayout(Kind, transformedCameras.ToArray(), FoVs.ToArray());
        }

        public CameraLens SuggestBestLensForCamera(int cameraIndex, double workingDistanceMm)
        {
            var camera = Cameras[cameraIndex];
            var fovSizeMm = FoVs[cameraIndex].RangeSize;
            // Sensor width 10, working distance 500 and FoV 200 give 25 mm.
            var focalLengthMm = CameraLens.GetFocalLengthMmForFoVAndWorkingDistance(camera, fovSizeMm, workingDistanceMm);
            // The nearest standard lens can be shorter or longer than the exact focal length, so
            // the real working distance differs. ToStringWithOptionalParameters reports it.
            var closestLens = CameraLens.GetClosestFocalLengthLens(focalLengthMm);

            return closestLens;
        }

        public CalibrationGrid TrySuggestBestGridForCamera(int cameraIndex)
        {
            var grid = CalibrationGrid.GetClosestSmallerCalibrationGridSize(FoVs[cameraIndex].RangeSize, true);

            return grid;
        }

        public string ToStringWithAdditionalInfo(double workingDistanceMm)
        {
            return ToStringWithOptionalParameters(workingDistanceMm);
        }

        public override string ToString()
        {
            return ToStringWithOptionalParameters(null);
        }

        private string ToStringWithOptionalParameters(double? workingDistanceMm)
        {
            var builder = new StringBuilder();
            builder.AppendLine("Layout: " + Kind);
            builder.AppendLine();

            for (int i = 0; i < Cameras.Count; i++)
            {
                // Cameras are lettered A, B, … in list order.
                var cameraName = "Camera " + (char)('A' + i);
                builder.AppendLine(string.Format("[{0}] {1}", cameraName, Cameras[i].Name));
                // FoV bounds use the invariant culture, while the resolution's "N2" follows the
                // current culture.
                var from = Math.Round(FoVs[i].Min).ToString(System.Globalization.CultureInfo.InvariantCulture);
                var to = Math.Round(FoVs[i].Max).ToString(System.Globalization.CultureInfo.InvariantCulture);
                builder.AppendLine(string.Format("FoVWithinScene[mm]: {0}-{1}", from, to));
                var resolutionUm = Cameras[i].GetAdjustedResolutionMicroMeters(FoVs[i].RangeSize, Cameras.Count);
                builder.AppendLine("CameraResolution[MicroMeters]: " + resolutionUm.ToString("N2"));
                builder.AppendLine();

                // Lens lines appear only for ToStringWithAdditionalInfo.
                if (workingDistanceMm != null)
                {
                    var lens = SuggestBestLensForCamera(i, workingDistanceMm.Value);
                    var realDistance = lens.GetWorkingDistanceMm(Cameras[i], FoVs[i].RangeSize);
                    builder.AppendLine("Lens " + lens);
                    builder.AppendLine("Actual Working Distance [mm]: " + Math.Round(realDistance));
                    builder.AppendLine();
                }

                builder.AppendLine("Grid " + TrySuggestBestGridForCamera(i));

                builder.AppendLine();
            }

            return builder.ToString();
        }
    }

    // Represents lens that can be mounted onto a camera
    [ImmutableObject(true)]
    public sealed class CameraLens
    {
        // List of known standard focal lengths
        public static readonly IReadOnlyList<CameraLens> Lenses = new CameraLens[]
        {
            new CameraLens(8),
            new CameraLens(12),
            new CameraLens(16),
            new CameraLens(25),
            new CameraLens(35),
            new CameraLens(50),
            new CameraLens(75),
        };

        /// <summary>
        /// Standard f-numbers, one full stop apart.
        /// </summary>
        public static readonly IReadOnlyList<double> Apertures = new double[]
        {
            1.4, 2, 2.8, 4, 5.6, 8, 11, 16, 22, 
        };

        private CameraLens(double focalLengthMm)
        {
            if (focalLengthMm <= 0)
                throw new ArgumentOutOfRangeException("focalLengthMm");

            FocalLengthMm = focalLengthMm;
        }

        public double FocalLengthMm
        {
            get;
            private set;
        }

        // Gets the working distance, for a specific camera, such that specific area would fit into the camera FoV
        public double GetWorkingDistanceMm(CameraSystem camera, double fovMm)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");
            if (fovMm <= 0)
                throw new ArgumentOutOfRangeException("fovMm");

            // this equation does not work for arbitrary camera sensor rotation angle,
            // but we have simplification that the sensor is aligned and therefore the equation holds.
            return fovMm * FocalLengthMm / camera.FullSensorSizeMm.Width;
        }

        // Hyperfocal distance is the first point of DoF when the focus is set to infinity
        public double GetHyperfocalDistanceMm(double aperture, CameraSystem camera)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");
            if (aperture <= 0)
                throw new ArgumentOutOfRangeException("aperture");

            // f² / (N·c). For example, f 25, N 8 and c 0.02 give 625 / 0.16 = 3906.25 mm.
            return FocalLengthMm * FocalLengthMm / (aperture * camera.CircleOfConfusionMm);
        }

        public double GetDoFPointMm(bool frontNotBack, double aperture, CameraSystem camera, double distanceMm)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");
            if (aperture <= 0)
                throw new ArgumentOutOfRangeException("aperture");
            if (distanceMm <= 0)
                throw new ArgumentOutOfRangeException("distanceMm");

            var hyperfocalDistance = GetHyperfocalDistanceMm(aperture, camera);
            var sign = frontNotBack ? 1 : -1;
            // A true frontNotBack gives the near limit H·s / (H + (s − f)), and false gives the
            // far limit H·s / (H − (s − f)). With H 3906.25, s 1000 and f 25 these are about 800
            // mm and 1333 mm. Once s − f reaches H, the far-limit denominator is zero or negative.
            var dofPoint = hyperfocalDistance * distanceMm / (hyperfocalDistance + sign * (distanceMm - FocalLengthMm));

            return dofPoint;
        }

        public static double GetFocalLengthMmForFoVAndWorkingDistance(

            CameraSystem camera, double fovSizeMm, double workingDistanceMm)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");
            if (fovSizeMm <= 0)
                throw new ArgumentOutOfRangeException("fovSizeMm");
            if (workingDistanceMm <= 0)
                throw new ArgumentOutOfRangeException("workingDistanceMm");

            // This equation works only if the camera sensor is aligned with the scene,
            // which is always true in the actual system.
            return camera.FullSensorSizeMm.Width * workingDistanceMm / fovSizeMm;
        }

        public static CameraLens GetClosestFocalLengthLens(double focalLengthMm)
        {
            if (focalLengthMm <= 0)
                throw new ArgumentOutOfRangeException("focalLengthMm");

            // For 20 mm, 16 is 4 away and 25 is 5 away, so 16 is chosen.
            return Lenses.MinBy(lens => Math.Abs(focalLengthMm - lens.FocalLengthMm));
        }

        public override string ToString()
        {
            return "FocalLength[mm]: " + FocalLengthMm;
        }
    }

    // Represents specific test specimen with its L0 and max extension range
    [ImmutableObject(true)]
    public class TestSpecimen : IApproximatelyEquatable
    {
        public TestSpecimen(double l0Mm, double maxExtensionPercent, double widthMm)
        {
            if (l0Mm <= 0)
                throw new ArgumentOutOfRangeException("l0Mm");
            if (maxExtensionPercent < 0)
                throw new ArgumentOutOfRangeException("maxExtensionPercent");
            if (widthMm <= 0)
                throw new ArgumentOutOfRangeException("widthMm");

            L0Mm = l0Mm;
            MaxExtensionPercent = maxExtensionPercent;
            WidthMm = widthMm;
        }

        protected TestSpecimen(TestSpecimen specimen)
            : this(specimen.L0Mm, specimen.MaxExtensionPercent, specimen.WidthMm)
        {
        }

        public double L0Mm
        {
            get;
            private set;
        }

        public double MaxExtensionPercent
        {
            get;
            private set;
        }

        public double WidthMm
        {
            get;
            private set;
        }

        /// <summary>
        /// 50% gives 1.5, so an L0 of 100 has a MaxLengthMm of 150.
        /// </summary>
        public double ExtensionFactor { get { return 1 + MaxExtensionPercent / 100; } }

        public double MaxLengthMm { get { return L0Mm * ExtensionFactor; } }

        public virtual bool ApproximatelyEquals(object obj, double epsilon)
        {
            if (epsilon < 0)
                throw new ArgumentOutOfRangeException("epsilon");

            var other = obj as TestSpecimen;
            if (other == null)
                return false;

            // A single epsilon applies to both millimetre and percent values. A
            // PositionedTestSpecimen passed in is compared on these three values only.
            return Math.Abs(L0Mm - other.L0Mm) <= epsilon
                && Math.Abs(MaxExtensionPercent - other.MaxExtensionPercent) <= epsilon
                && Math.Abs(WidthMm - other.WidthMm) <= epsilon;
        }

        public TestSpecimen CreateExtendedSpecimenToCompensateMovement(double initialOffsetMm)
        {
            if (initialOffsetMm < 0)
                throw new ArgumentOutOfRangeException("initialOffsetMm");

            // After the maximum movement, the extension of the specimen will be about offset + extension
            // (the movement of the end).
            // This is when the camera should focus.
            // The specimen formula will become L0 + (offset + extension), so to calculate the new compensated specimen length,
            // we would perform the division of (L0 + offset + extension) / L0, -1 for extension and then *100.
            var movementCompensatedMaxPercentage = ((L0Mm + (L0Mm + initialOffsetMm) * MaxExtensionPercent / 100) / L0Mm - 1) * 100;

            return new TestSpecimen(L0Mm, movementCompensatedMaxPercentage, WidthMm);
        }

        public double GetMaxSampleWidthMm(CameraLens lens, CameraSystem camera)
        {
            if (lens == null)
                throw new ArgumentNullException("lens");
            if (camera == null)
                throw new ArgumentNullException("camera");

            // Calculate the max distance, to know the working distance during calculating the FoV
            var workingDistanceMm = lens.GetWorkingDistanceMm(camera, MaxLengthMm);

            // The working distance is MaxLengthMm × f / sensor width, so the focal length cancels.
            // The result is MaxLengthMm × ActualSensorHeightMm / FullSensorSizeMm.Width, e.g. 150
            // × 8 / 10 = 120 mm.
            return camera.ActualSensorHeightMm * workingDistanceMm / lens.FocalLengthMm;
        }

        public double GetExtensionPercent(double extensionMm)
        {
            if (extensionMm < 0)
                throw new ArgumentOutOfRangeException("extensionMm");

            return extensionMm / L0Mm * 100;
        }

        public double GetExtensionMm(double extensionPercent)
        {
            if (extensionPercent < 0)
                throw new ArgumentOutOfRangeException("extensionPercent");

            return L0Mm * extensionPercent / 100;
        }

        public override string ToString()
        {
            // We don't include width because its' too specific for the arm and doesn't affect everything else:
            return "" + "L0[mm]: " + L0Mm + "; Extension[%]: " + MaxExtensionPercent;
        }
    }

    // Specimen that can be positioned for a given scene
    [ImmutableObject(true)]
    public class PositionedTestSpecimen : TestSpecimen
    {
        private readonly double _offsetMm; // Length, distance from the left edge of the scene

        public PositionedTestSpecimen(TestSpecimen specimen, double offsetMm)
            : base(specimen)
        {
            if (specimen == null)
                throw new ArgumentNullException("specimen");
            if (offsetMm < 0)
                throw new ArgumentOutOfRangeException("offsetMm");

            _offsetMm = offsetMm;
        }

        public RangeD PositionedMaxLengthMm
        {
            get
            {
                // Offset 20, L0 100 and 50% extension span the scene from 20 to 170. The extension
                // part below spans 120–170.
                return new RangeD(0, MaxLengthMm) + _offsetMm;
            }
        }

        public RangeD PositionedExtensionMm
        {
            get
            {
                return new RangeD(L0Mm, MaxLengthMm) + _offsetMm;
            }
        }

        // Gets the size of sample in FoV, in terms of length ranges
        public RangeD GetExtensionRangeMm(RangeD fovRangeMm)
        {
            if (fovRangeMm == null)
                throw new ArgumentNullException("fovRangeMm");

            // Null means the specimen lies wholly outside the FoV. Callers must tell this apart
            // from the (0,0) result below.
            if (fovRangeMm.GetIntersection(PositionedMaxLengthMm) == null) // If sample is not in FoV
                return null;

            var intersectionWithSample = fovRangeMm.GetIntersection(PositionedExtensionMm);
            
            // null would indicate that only L0 part of the specimen is in the FoV
            if (intersectionWithSample != null)
                return intersectionWithSample - _offsetMm;

            // If intersection was null - this means that only L0 or nothing is in the FoV
            return new RangeD(0, 0);
        }

        public double GetPositionForExtensionMm(double extensionMm)
        {
            if (extensionMm < 0)
                throw new ArgumentOutOfRangeException("extensionMm");

            // NOTE: we place the sample at right extreme of determined range
            // because we seem to have more space left and with the winter time
            // the sample might grow (due to possible shrink of the rail)
            return L0Mm + extensionMm + _offsetMm;
        }

        public override bool ApproximatelyEquals(object obj, double epsilon)
        {
            if (epsilon < 0)
                throw new ArgumentOutOfRangeException("epsilon");

            var other = obj as PositionedTestSpecimen;
            if (other == null)
                return false;

            // A plain TestSpecimen never matches here, even when the base values agree.
            return base.ApproximatelyEquals(obj, epsilon)
                && Math.Abs(_offsetMm - other._offsetMm) <= epsilon;
        }

        public override string ToString()
        {
            // The offset is not printed, so specimens differing only in position print the same.
            return base.ToString();
        }
    }
}
