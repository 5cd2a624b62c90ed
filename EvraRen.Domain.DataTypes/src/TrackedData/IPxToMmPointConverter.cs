/*
 * Two-way conversion between pixel and millimetre coordinates, for single points, for arrays and
 * for min-max ranges that also take frame width and height. It also exposes a perspective
 * coordinate system computer and a distance in each unit.
 */
using EvraRen.Domain.DataTypes.Geometry;
using CameraCalibration_NET;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    public interface IPxToMmPointConverter
    {
        PerspectiveCoordinateSystemComputer PcsComputer { get; }

        double DistanceMm { get; }

        double DistancePx { get; }

        DoublePoint ConvertPxToMm(DoublePoint pointPx);

        DoublePoint ConvertMmToPx(DoublePoint pointMm);

        DoublePoint[] ConvertPxToMm(DoublePoint[] pointsPx);

        DoublePoint[] ConvertMmToPx(DoublePoint[] pointsMm);

        System.Tuple<double, double> ConvertMmToPx(double min, double max, int frameWidth, int frameHeight);

        System.Tuple<double, double> ConvertPxToMm(double min, double max, int frameWidth, int frameHeight);
    }
}
