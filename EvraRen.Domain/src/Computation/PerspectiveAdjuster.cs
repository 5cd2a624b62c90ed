/*
 * Finds a calibration grid in a camera frame and keeps the matched pixel and millimetre
 * coordinates of its points. It can then shift the pixel points as if the grid lay a given
 * distance off its plane, and it can look up the indices of the origin and two axis points.
 * FromImage must succeed first, because it stores the grid spacing and both coordinate arrays that
 * the other methods read. The index getters return -1 while no millimetre coordinates are set.
 */
using CameraCalibration_NET;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using System;
using System.Drawing;
using System.Linq;

namespace EvraRen.Domain.Computation
{
    public class PerspectiveAdjuster
    {
        /// <summary>
        /// Millimetre distance between neighbouring grid points. Only FromImage sets it, and the
        /// axis lookups scale their target coordinates by it.
        /// </summary>
        private double _gridSpacing;

        /// <summary>
        /// Entry i here pairs with entry i of PointCoordinatesMm, because OffsetPointsPx matches
        /// the two arrays by index.
        /// </summary>
        public DoublePoint[] PointCoordinatesPx { get; set; }

        public DoublePoint[] PointCoordinatesMm { get; set; }

        /// <summary>
        /// Throws when no grid spacing is configured. Returns false when the finder locates no
        /// grid, and then both coordinate arrays keep their previous values even though the spacing
        /// has already been updated.
        /// </summary>
        public bool FromImage (CountedRef<CameraFrameData> frame)
        {
            var calibrationSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>().CalibrationParameters;

            if (calibrationSettings.GridNullableUnitDistanceMm.HasValue)
            {
                _gridSpacing = calibrationSettings.GridNullableUnitDistanceMm.Value;
            }
            else
            {
                throw new ArgumentException ("GridUnitDistanceMm must be specified before using it.");
            }

            PointF[] pointsPx;
            PointF[] pointsMm;

            // The finder works on a copy of the frame, and both the copy and the finder are
            // disposed once the search ends.
            using (var frameCopy = frame.Copy())
            using (var gridFinder = calibrationSettings.CreateGridFinder())
            {
                if (! gridFinder.Find (frameCopy.Value.GetDicImage(), out pointsPx, out pointsMm))
                {
                    return false;
                }
            }

            PointCoordinatesPx = pointsPx.Select (item => new DoublePoint (item)).ToArray();
            PointCoordinatesMm = pointsMm.Select (item => new DoublePoint (item)).ToArray();

            return true;
        }

        public void OffsetPointsPx (MonoCameraCalibration cameraInfo, double planeOffsetMm)
        {
            if (cameraInfo == null)
            {
                throw new ArgumentNullException ("cameraInfo", "Cannot apply offset when camera has not been calibrated.");
            }

            using (
                var dcalc = new DistortionsCalculator (cameraInfo.Calibration.Cameras[0]))
            {
                // A pixel point whose millimetre counterpart is invalid becomes a default
                // DoublePoint instead of being removed. This keeps indices aligned, so the offset
                // results can later be expanded back into the same positions.
                var relaxedPxCoordinates = PointCoordinatesPx
                                                .Select (
                                                                              (item, id) =>
                                                                              {
                                                                                  if (PointCoordinatesMm[id].IsValid)
                                                                                  {
                                                                                      return (DoublePoint)item;
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                      return new DoublePoint();
                                                                                  }
                                                                              })
                                                                          .ToArray();

                var pxCoordinatesPruned = relaxedPxCoordinates.PruneToPointF().ToArray();

                //return if no valid points.
                if (pxCoordinatesPruned.Length == 0)
                {
                    // With no usable points, PointCoordinatesPx is left exactly as it was.
                    return;
                }


                //undistort
                pxCoordinatesPruned = dcalc.UndistortPoints (pxCoordinatesPruned);

                //offset
                var mmCoordinatesPruned = PointCoordinatesMm.PruneToPointF().ToArray();
                // The offsetter is built from the undistorted pixel points, the pruned millimetre
                // points, the plane offset and the first camera of the calibration.
                using (var poffsetter = new PerspectivePointsOffsetter (pxCoordinatesPruned, mmCoordinatesPruned, planeOffsetMm,
                    cameraInfo.Calibration.Cameras[0]))
                {
                    // The offset is computed in undistorted space and then distorted again, so the
                    // results are back in raw image coordinates like the inputs.
                    var pxOffsetted = poffsetter.OffsetPoints (pxCoordinatesPruned);

                    //distort
                    pxOffsetted = dcalc.DistortPoints (pxOffsetted);

                    //unprune points
                    PointCoordinatesPx = relaxedPxCoordinates.ExpandFromPrunedPointF(pxOffsetted)
                                                            .Select (
                        (item, id) =>
                        {
                            // Positions that the expansion leaves invalid keep their previous
                            // pixel coordinate rather than being lost.
                            if (item.IsValid)
                            {
                                return item;
                            }
                            else
                            {
                                return PointCoordinatesPx[id];
                            }
                        })
                                                            .ToArray();
                }
            }
        }

        /// <summary>
        /// Index of the grid point whose millimetre coordinate is exactly (0, 0).
        /// </summary>
        public int GetOriginIndex()
        {
            if (PointCoordinatesMm == null)
            {
                return -1;
            }

            var originMm = new DoublePoint (0.0, 0.0);
            return PointCoordinatesMm.IndexOfFirst (item => item.Equals (originMm));
        }

        public int GetXAxisIndex()
        {
            if (PointCoordinatesMm == null)
            {
                return -1;
            }

            // Five grid steps along x: with a spacing of 2 mm, the target is (10, 0).
            var xAxisMm = new DoublePoint (5 * _gridSpacing, 0.0);
            return PointCoordinatesMm.IndexOfFirst (item => item.Equals (xAxisMm));
        }

        public int GetYAxisIndex()
        {
            if (PointCoordinatesMm == null)
            {
                return -1;
            }

            // Four grid steps along y: with a spacing of 2 mm, the target is (0, 8).
            var yAxisMm = new DoublePoint (0.0, 4 * _gridSpacing);
            return PointCoordinatesMm.IndexOfFirst (item => item.Equals (yAxisMm));
        }
    }
}
