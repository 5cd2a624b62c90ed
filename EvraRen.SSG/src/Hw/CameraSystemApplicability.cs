/*
 * Describes the limits of a camera system and answers whether a field of view, testing norm or
 * working distance falls within them. The limits are a maximum field of view, a list of allowed
 * norms, a list of allowed working distances and a combinable flag. The constructor checks the
 * inputs once, and the Is...Applicable methods then read the stored values. An empty list means no
 * restriction, which is how CreateWithNoLimitations builds an instance that accepts everything.
 */
#region Using Directives
using EvraRen.Utilities;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
#endregion

namespace EvraRen.SSG.Hw
{
    [ImmutableObject(true)]
    public class CameraSystemApplicability
    {
        #region Constants
        /// <summary>
        /// Tolerance in mm for matching a working distance: a request of 299.5 matches an allowed
        /// 300, but 301.5 does not.
        /// </summary>
        private const double WorkingDistanceComparisonEpsilonMm = 1;
        #endregion

        #region Constructors
        public CameraSystemApplicability(double maxFoVMm, 
                                         IReadOnlyList<TestingNorm> testingNorms,
                                         IReadOnlyList<double> workingDistancesMm, bool isSystemCombinable)
        {
            if (maxFoVMm <= 0)
            {
                throw new ArgumentOutOfRangeException("maxFoVMm");
            }

            if (testingNorms == null)
            {
                throw new ArgumentNullException("testingNorms");
            }

            if (workingDistancesMm == null)
            {
                throw new ArgumentNullException("workingDistancesMm");
            }

            // Each listed distance must be positive, while an empty list passes and later means
            // any distance is accepted.
            foreach (var workingDistance in workingDistancesMm)
            {
                if (workingDistance <= 0)
                {
                    throw new ArgumentOutOfRangeException("workingDistancesMm");
                }
            }

            // The lists are kept as the references passed in; they are not copied here.
            MaxFoVMm = maxFoVMm;
            TestingNorms = testingNorms;
            WorkingDistancesMm = workingDistancesMm;
            IsSystemCombinable = isSystemCombinable;
        }
        #endregion

        #region Properties
        public double MaxFoVMm { get; private set; }
        
        public IReadOnlyList<TestingNorm> TestingNorms { get; private set; }

        public IReadOnlyList<double> WorkingDistancesMm { get; private set; }

        public bool IsSystemCombinable { get; private set; }
        #endregion

        #region Methods: Public Static
        public static CameraSystemApplicability CreateWithNoLimitations()
        {
            // MaxValue lets any positive field of view pass, and the empty arrays make every norm
            // and working distance applicable.
            return new CameraSystemApplicability(double.MaxValue, new TestingNorm[0], new double[0], true);
        }
        #endregion

        #region Methods: Public
        public bool IsFoVApplicable(double fovMm)
        {
            if (fovMm <= 0)
            {
                throw new ArgumentOutOfRangeException("fovMm");
            }

            // The bound is inclusive, so a field of view equal to MaxFoVMm is applicable.
            return fovMm <= MaxFoVMm;
        }


        public bool IsTestingNormApplicable(TestingNorm norm)
        {
            if (norm == null)
            {
                throw new ArgumentNullException("norm");
            }

            // An empty list accepts any norm; otherwise matching relies on TestingNorm's Equals,
            // not on reference identity.
            return !TestingNorms.Any() || TestingNorms.Any(applicableNorm => applicableNorm.Equals(norm));
        }


        public bool IsWorkingDistanceApplicable(double workingDistanceMm)
        {
            if (workingDistanceMm <= 0)
            {
                throw new ArgumentOutOfRangeException("workingDistanceMm");
            }

            // An empty list accepts any distance; otherwise a distance within 1 mm of a listed
            // value, inclusive, is applicable.
            return !WorkingDistancesMm.Any() ||
                WorkingDistancesMm.Any(applicableWd => Math.Abs(applicableWd - workingDistanceMm) <= WorkingDistanceComparisonEpsilonMm);
        }
        #endregion
    }
}
