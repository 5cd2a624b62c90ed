using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.SSG.Hw
{
    /// <summary>
    /// Scene of specimen. The scene maybe a little wider than the sample including some margin.
    /// </summary>
    [ImmutableObject(true)]
    public sealed class SpecimenScene
    {
        /// <summary>
        /// 5% of the maximal extended length on each side of the specimen are used as a border.
        /// This means the maximal extended length is enlarged by 10% to get the complete scene.
        /// </summary>
        /// <remarks>
        /// The reason for introducing a border is as follows.
        /// In ISO, the inner length Lx of the gauge section is defined like this: L0+2h where h=L0/20.
        /// Though, if the specimen is mounted manually, then these two areas can be slightly washed out (cf. Figure 2). Actually we would have to capture a Lx as min. length and another
        /// Lx as max. length then, since they differ in size. For the sake of simplicity, we only assume a 10% error
        /// (cf. Equation 3). Here the FoV determination of Equation 2 is held modest in that measurement error is
        /// modelled there somewhat. We expect by the experience we have gained through manual tension testing machien operators that measurement precision that goes beyond the
        /// described assumptions is hardly possible. With a 10% error assumed, at least 10% margin being wasted on each
        /// side is to be expected in the worst-case scenario.
        /// From the ISO definition, Lx_max is used to calculate the device's FoV. In ASTM, only L0 is defined. Here
        /// the FoV is calculated with the following equation: FoV = L0 + 2*0.1333*L0.
        /// </remarks>
        public const double BorderOnEachSideInPercentOfLongestMaximalLength = 5;

        /// <summary>
        /// Every specimen must be valid and lie within [0, totalFoVMm]. The scene always starts at
        /// zero.
        /// </summary>
        private SpecimenScene(double totalFoVMm, IReadOnlyList<PositionedTestSpecimen> positionedSpecimens)
        {
            if (positionedSpecimens == null)
                throw new ArgumentNullException("positionedSpecimens");
            if (totalFoVMm <= 0)
                throw new ArgumentOutOfRangeException("totalFoVMm", "Scene FoV must be positive.");
            foreach (var spec in positionedSpecimens)
            {
                RangeD specLength = spec.PositionedMaxLengthMm;
                if (!specLength.IsValid)
                    throw new ArgumentException("Specimen position must be valid.");
                if (specLength.Min < 0)
                    throw new ArgumentException("Specimen must start within FoV.");
                if (specLength.Max > totalFoVMm)
                    throw new ArgumentException("Specimen end must be within FoV.");
            }
            TotalFieldOfViewMm = totalFoVMm;
            Specimens = positionedSpecimens;
        }

        /// <summary>
        /// Total FoV in mm which is gauge section including some border. Note that it has to start at zero so
        /// its size must equal the end position of the specimen.
        /// </summary>
        public double TotalFieldOfViewMm { get; private set; }
        public IReadOnlyList<PositionedTestSpecimen> Specimens { get; private set; }

        public static SpecimenScene CreateAlignedSpecimens(
            IReadOnlyList<TestSpecimen> origSpecimens, double initialOffsetMm)
        {
            if (initialOffsetMm < 0)
                throw new ArgumentOutOfRangeException("initialOffsetMm");
            ValidateSpecimens(origSpecimens);

            // Every specimen gets the same initial offset.
            double[] offsetForEachSpecimen = Enumerable.Repeat(initialOffsetMm, origSpecimens.Count).ToArray();
            return CreatedOffsettedScene(origSpecimens, offsetForEachSpecimen);
        }

        public static SpecimenScene CreateCenteredSpecimens(
            IReadOnlyList<TestSpecimen> origSpecimens, double totalInitialFreeLengthMm)
        {
            ValidateSpecimens(origSpecimens);
            foreach (TestSpecimen spec in origSpecimens)
            {
                // The free length has to hold the gauge length L0 of every specimen.
                if (totalInitialFreeLengthMm < spec.L0Mm)
                    throw new ArgumentException("totalInitialFreeLengthMm must be greater or equal to L0.");
            }
            // The largest extended free length decides the offsets for all specimens, so they end
            // up centred on a common length.
            double maxExtendedFreeLengthMm = origSpecimens.Max(spec => (totalInitialFreeLengthMm*spec.ExtensionFactor));

            IEnumerable<double> offsetForEachSpecimen = origSpecimens.Select(
                spec => GetInitialOffsetMmForExtendedFreeLengthMm(spec, maxExtendedFreeLengthMm));

            return CreatedOffsettedScene(origSpecimens, offsetForEachSpecimen.ToArray());
        }

        /// <summary>
        /// A specimen already having undergone some extension (as “slack compensation”) can be described as follows.
        /// The length of the with an initial offset applied specimen is the sum of the original length plus its extended
        /// portion of free specimen. The free part here is the part of the specimen which is extended. After the
        /// extension the initial free length will be the extended free length.
        ///
        /// <para>SpecimenLength = OrigLength + ExtendedFreeLength - InitialFreeLength</para>
        /// <para>OrigLength = InitialFreeLength * ExtensionFactor</para>
        /// <para>
        ///     SpecimenLength = InitialFreeLength * ExtensionFactor + ExtendedFreeLength - InitialFreeLength
        /// </para>
        /// </summary>
        private static double GetInitialOffsetMmForExtendedFreeLengthMm(TestSpecimen origSpecimen, double extendedFreeLengthMm)
        {
            if (origSpecimen == null)
                throw new ArgumentNullException("origSpecimen");
            // This keeps the returned offset non-negative, which CreatedOffsettedScene requires.
            if (extendedFreeLengthMm < origSpecimen.MaxLengthMm)
                throw new ArgumentException(
                    "Free length after extension must be longer than length of the extended specimen.");
            // Example: an extended free length of 120, a MaxLengthMm of 100 and a factor of 1.2
            // give 20 / 2.2, about 9.09 mm.
            return (extendedFreeLengthMm - origSpecimen.MaxLengthMm) / (origSpecimen.ExtensionFactor + 1);
        }

        private static SpecimenScene CreatedOffsettedScene(
            IReadOnlyList<TestSpecimen> origSpecimens, IReadOnlyList<double> initialOffsetsMm)
        {
            if (origSpecimens.Count != initialOffsetsMm.Count)
                throw new ArgumentException("Requires equal array size.");
            ValidateSpecimens(origSpecimens);
            // Negative offsets are rejected before any specimen is extended.
            if (initialOffsetsMm.Any(offsetMm => offsetMm < 0))
                throw new ArgumentOutOfRangeException("origSpecimens");


            // Create array of extended specimen with the passed offsets.
            var extSpecs = new TestSpecimen[origSpecimens.Count];
            for (int i = 0; i < origSpecimens.Count; i++)
            {
                extSpecs[i] = origSpecimens[i].CreateExtendedSpecimenToCompensateMovement(initialOffsetsMm[i]);
            }
            // The longest extended specimen fixes both the scene size and the reference position.
            int longestSpecimenIdx = extSpecs.IndexMaxBy(specimen => specimen.MaxLengthMm).Item2;
            double maxLengthMm = extSpecs[longestSpecimenIdx].MaxLengthMm;

            // Example: a longest length of 200 mm gives a 10 mm border and a 220 mm total FoV.
            double borderLength = maxLengthMm * BorderOnEachSideInPercentOfLongestMaximalLength / 100;

            double totalFovMm = maxLengthMm + 2 * borderLength;

            // Implant specimen into scene.
            var posSpecs = new PositionedTestSpecimen[extSpecs.Length];
            for (int i = 0; i < extSpecs.Length; i++)
            {
                // Positions are relative to the longest specimen, which starts exactly at the
                // border. Example: border 10, offset 2 and longest offset 5 give a start of 7. A
                // start below zero makes the constructor throw.
                double posStart = borderLength + initialOffsetsMm[i] - initialOffsetsMm[longestSpecimenIdx];
                posSpecs[i] = new PositionedTestSpecimen(extSpecs[i], posStart);
            }

            return new SpecimenScene(totalFovMm, posSpecs.ToArray());
        }

        private static void ValidateSpecimens(IReadOnlyCollection<TestSpecimen> specimens)
        {
            if (specimens == null)
                throw new ArgumentNullException("specimens");
            if (!specimens.Any())
                throw new ArgumentException("At least one item is needed.");
            // Null entries are rejected so later per-specimen calls cannot fail on them.
            if (specimens.Any(specimen => specimen == null))
                throw new ArgumentOutOfRangeException("specimens");
        }

        public double GetMinPositionMm()
        {
            // Scenes are only built through the factories, which require at least one specimen, so
            // Min and Max never see an empty list.
            return Specimens.Min(specimen => specimen.PositionedMaxLengthMm.Min);
        }

        /// <summary>
        /// Returns first applied extension of the specimens.
        /// </summary>
        public double GetFirstExtensionPositionMm()
        {
            // This is the earliest extension start among all specimens, not that of the first
            // specimen in the list.
            return Specimens.Min(specimen => specimen.PositionedExtensionMm.Min);
        }

        public double GetMaxPositionMm()
        {
            return Specimens.Max(specimen => specimen.PositionedMaxLengthMm.Max);
        }

        public double GetMaxWidthMm()
        {
            return Specimens.Max(specimen => specimen.WidthMm);
        }

        /// <summary>
        /// Textual representation.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            s += "MaximalSampleWidth[mm]: " + GetMaxWidthMm() + Environment.NewLine;
            s += Environment.NewLine;
            s += string.Join(Environment.NewLine, Specimens);
            return s;
        }
    }
}
