/*
 * Models a testing norm whose absolute limit resolution grows with the specimen's initial length,
 * unlike the European norm's fixed value. The base class receives the name and the percentage
 * limit, and this class supplies the norm type and the per-millimeter factor.
 */
using System;
using System.ComponentModel;

namespace EvraRen.SSG.Hw
{
    /// <summary>
    /// American testing norm, e.g. "ASTM E83 (based on 10^-4) with 0.2% limit resolution".
    /// </summary>
    [ImmutableObject(true)]
    internal sealed class AmericanTestingNorm : TestingNorm
    {
        internal AmericanTestingNorm(string name, double absLimitFactorMicroMeters, double limitResolutionPercent)
            : base(name, limitResolutionPercent)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Value cannot be null or whitespace.", "name");
            // The limit is the product of this factor and L0, so a zero factor would give a zero
            // limit for every specimen.
            if (absLimitFactorMicroMeters <= 0)
                throw new ArgumentOutOfRangeException("absLimitFactorMicroMeters");
            AbsLimitFactorMicroMeters = absLimitFactorMicroMeters;
        }

        public double AbsLimitFactorMicroMeters { get; private set; }

        protected override NormType Type
        {
            get { return NormType.AstmE83; }
        }

        protected override double GetAbsLimitResolutionMicroMeters(double initialLengthL0Mm)
        {
            // The limit is linear in L0: with a factor of 0.1 µm per mm and L0 = 50 mm, the
            // absolute limit resolution is 5 µm.
            return initialLengthL0Mm*AbsLimitFactorMicroMeters;
        }
    }
}
