/*
 * Models a testing norm with a fixed absolute limit resolution in micrometers that does not depend
 * on specimen length. The base class receives the name and the percentage limit, and this class
 * returns the ISO 9513 type and the stored value.
 */
using System;
using System.ComponentModel;

namespace EvraRen.SSG.Hw
{
    /// <summary>
    /// European testing norm, e.g. "ISO 9513 (based on 100x0 um) with 5% limit resolution".
    /// </summary>
    [ImmutableObject(true)]
    internal class EuropeanTestingNorm : TestingNorm
    {
        internal EuropeanTestingNorm(string name, double absLimitResolutionMicroMeters, double limitResolutionPercent)
            : base(name, limitResolutionPercent)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Value cannot be null or whitespace.", "name");
            if (absLimitResolutionMicroMeters <= 0)
                throw new ArgumentOutOfRangeException("absLimitResolutionMicroMeters");
            AbsLimitResolutionMicroMeters = absLimitResolutionMicroMeters;
        }

        public double AbsLimitResolutionMicroMeters { get; private set; }

        protected override NormType Type
        {
            get { return NormType.Iso9513; }
        }

        protected override double GetAbsLimitResolutionMicroMeters(double initialLengthL0Mm)
        {
            // initialLengthL0Mm is ignored, so short and long specimens get the same absolute
            // limit, unlike the American norm, which multiplies by L0.
            return AbsLimitResolutionMicroMeters;
        }
    }
}
