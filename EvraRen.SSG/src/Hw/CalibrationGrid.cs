/*
 * Holds a fixed list of calibration grid sizes in millimetres and picks one of them for a
 * calculated size. The constructor is private and is only called while building the static Grids
 * list, so every instance comes from that list. GetClosestSmallerCalibrationGridSize first scales
 * the calculated size by a coverage ratio. It then returns either the nearest grid or the largest
 * grid that does not exceed the scaled size.
 */
#region Using Directives
using EvraRen.Utilities;

using System;
using System.Collections.Generic;
using System.ComponentModel;
#endregion

namespace EvraRen.SSG.Hw
{
    [ImmutableObject(true)]
    public sealed class CalibrationGrid
    {
        #region Constructors
        
        /// <summary>
        /// Only reached from the Grids initializer; a size of zero or below throws before any grid
        /// is stored.
        /// </summary>
        private CalibrationGrid(int sizeMm)
        {
            if (sizeMm <= 0)
            {
                throw new ArgumentOutOfRangeException("sizeMm");
            }

            SizeMm = sizeMm;
        }

        #endregion

        #region Properties: Public

        public int SizeMm { get; private set; }

        #endregion

        #region Methods: Public

        public override string ToString()
        {
            return "OverallSize[mm]: " + this.SizeMm;
        }

        #endregion

        #region Properties: Static

        /// <summary>
        /// Sizes are in ascending order, and the backward loop in the selector relies on this to
        /// find the largest fitting grid first.
        /// </summary>
        public static readonly IReadOnlyList<CalibrationGrid> Grids = new[]
            {
                new CalibrationGrid(33),
                new CalibrationGrid(44),
                new CalibrationGrid(55),
                new CalibrationGrid(66),
                new CalibrationGrid(88),
                new CalibrationGrid(110),
                new CalibrationGrid(120),
                new CalibrationGrid(132),
                new CalibrationGrid(165),
                new CalibrationGrid(220),
                new CalibrationGrid(330),
            };

        #endregion

        #region Methods: Public Static

        public static CalibrationGrid GetClosestSmallerCalibrationGridSize(double calculatedSizeMm, bool forNewVersion)
        {
            if (calculatedSizeMm <= 0d)
            {
                throw new ArgumentOutOfRangeException("calculatedSizeMm");
            }

            const double coveragePercentForNewVersion = CoveragePercentForNewVersion;
            const double coveragePercentForOriginalVersion = CoveragePercentForOriginalVersion;
            var coveragePercent = forNewVersion ? coveragePercentForNewVersion : coveragePercentForOriginalVersion;

            // For the new version the ratio is 100/100, so the size is unchanged; for the original
            // version it is 60/100, so 200 mm becomes 120 mm.
            var adjustedSize = coveragePercent * calculatedSizeMm / coveragePercentForNewVersion;

            if (forNewVersion)
            {
                // Chooses the smallest absolute difference, so the result can be larger than the
                // size: 100 mm picks 110 (difference 10) over 88 (difference 12).
                return Grids.MinBy(grid => Math.Abs(adjustedSize - grid.SizeMm));
            }

            // Walks from the largest grid down; a calculated 200 mm with the original version
            // scales to 120 and returns the 120 grid.
            for (var index = Grids.Count - 1; index >= 0; --index)
            {
                if (Grids[index].SizeMm <= adjustedSize)
                {
                    return Grids[index];
                }
            }

            // Reached when the scaled size is below 33 mm, for example 50 mm with the original
            // version scaling to 30; callers must handle null.
            return null;
        }

        public const double CoveragePercentForNewVersion = 100;
        public const double CoveragePercentForOriginalVersion = 60;
        #endregion
    }
}
