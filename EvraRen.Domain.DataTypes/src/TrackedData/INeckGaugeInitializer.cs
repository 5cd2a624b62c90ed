/*
 * Neck gauge cross-section setup: creation inside a bounding rectangle, edge detection with a
 * fixed mask, and length equalization, optionally against a reference index or a given length.
 */
using EvraRen.Domain.DataTypes.Geometry;
using CameraCalibration_NET;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    public interface INeckGaugeInitializer
    {
        int MinimumSize { get; }
        int DefaultNumberOfCrossSections { get; }

        DoubleLine[] CreateCrossSections(DoubleLine measuredLine, DoubleRectangle boundingRectangle,
            int numberOfCrossSections);

        void DetectEdges(DoubleLine measuredLine, DoubleRectangle boundingRectangle,
            DoubleLine[] crossSections, bool[] fixedMask, out bool[] isCrossSectionDetected);

        /// <summary>
        /// measuredLine is passed by ref, so this call may replace the caller's line.
        /// </summary>
        void MakeCrossSectionsSameLength(DoubleLine[] crossSections,
            ref DoubleLine measuredLine, DoubleRectangle boundingRectangle, int? referenceCrossSectionIndex,
            PerspectiveCoordinateSystemComputer pcsc, double? length, bool[] crossSectionValidities);
    }
}
