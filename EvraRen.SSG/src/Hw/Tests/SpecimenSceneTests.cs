/*
 * NUnit tests that build specimen scenes from three fixed specimens and check each resulting
 * specimen and the total field of view against set expected values within a tolerance of 1.
 */
using System.Collections.Generic;
using NUnit.Framework;

namespace EvraRen.SSG.Hw.Tests
{
    [TestFixture]
    public class SpecimenSceneTests
    {
        /// <summary>
        /// Arguments follow the order L0Mm, extension percent, WidthMm, as the helpers below
        /// rebuild them.
        /// </summary>
        private static readonly TestSpecimen[] Specimens =
        {
            new TestSpecimen(50, 30, 30),
            new TestSpecimen(70, 1000, 28),
            new TestSpecimen(180, 20, 12)
        };

        /// <summary>
        /// Serves both as the epsilon for ApproximatelyEquals and as the delta for the
        /// field-of-view asserts, in the units of the compared values.
        /// </summary>
        private const double AllowedTolerance = 1;

        private static TestSpecimen CreateExtendedSpecimen(TestSpecimen origSpecimen,
            double newExtensionPercent)
        {
            return new TestSpecimen(origSpecimen.L0Mm,
                newExtensionPercent, origSpecimen.WidthMm);
        }

        private static PositionedTestSpecimen CreatePositionedSpecimen(TestSpecimen origSpecimen,
            double newExtensionPercent,
            double offsetWithinSceneMm)
        {
            return new PositionedTestSpecimen(
                new TestSpecimen(origSpecimen.L0Mm, newExtensionPercent, origSpecimen.WidthMm)
                , offsetWithinSceneMm);
        }

        /// <summary>
        /// Checks that the counts are equal, then each actual element against the expected one at
        /// the same index; order matters, so a scene listing the right specimens in another order
        /// fails.
        /// </summary>
        private static void ApproximatelyCompare<T>(IReadOnlyList<T> expected, IReadOnlyList<T> actual)
            where T : IApproximatelyEquatable
        {
            Assert.AreEqual(expected.Count, actual.Count);

            for (int i = 0; i < expected.Count; i++)
                Assert.IsTrue(actual[i].ApproximatelyEquals(expected[i], AllowedTolerance));
        }

        [Test]
        public void AlignedSpecimens_AreCreatedCorrectlyWithinScene()
        {
            var scene = SpecimenScene.CreateAlignedSpecimens(Specimens, 85);

            // Every specimen is expected at offset 81, and the extension percentages are the same
            // ones the last test expects from CreateExtendedSpecimenToCompensateMovement(85).
            ApproximatelyCompare(new[]
            {
                CreatePositionedSpecimen(Specimens[0], 81, 81),
                CreatePositionedSpecimen(Specimens[1], 2214.285714, 81),
                CreatePositionedSpecimen(Specimens[2], 29.444444, 81)
            }, scene.Specimens);

            Assert.AreEqual(1782, scene.TotalFieldOfViewMm, AllowedTolerance);
        }

        [Test]
        public void CenteredSpecimens_AreCreatedCorrectlyWithinScene()
        {
            var scene = SpecimenScene.CreateCenteredSpecimens(Specimens, 300);

            ApproximatelyCompare(new[]
            {
                CreatePositionedSpecimen(Specimens[0], 873.913, 1339.61),
                CreatePositionedSpecimen(Specimens[1], 4011.905, 143.92),
                CreatePositionedSpecimen(Specimens[2], 175.758, 1334.9)
            }, scene.Specimens);

            Assert.AreEqual(3166.163, scene.TotalFieldOfViewMm, AllowedTolerance);
        }

        [Test]
        public void ExtendedSpeciments_AreCorrectlyExtended()
        {
            // Each call passes 85, the same value given to CreateAlignedSpecimens above.
            var res = new[]
            {
                Specimens[0].CreateExtendedSpecimenToCompensateMovement(85),
                Specimens[1].CreateExtendedSpecimenToCompensateMovement(85),
                Specimens[2].CreateExtendedSpecimenToCompensateMovement(85)
            };
            ApproximatelyCompare(new[]
            {
                CreateExtendedSpecimen(Specimens[0], 81),
                CreateExtendedSpecimen(Specimens[1], 2214.285714),
                CreateExtendedSpecimen(Specimens[2], 29.444444)
            }, res);
        }
    }
}
