/*
 * Checks RtssNg's reply-line formatting: number padding, the -999.00000 marker for null and
 * out-of-range values, the letter prefixes and the order of the four value types.
 */
using NUnit.Framework;

namespace EvraRen.Domain.Testers.UnitTests
{
    [TestFixture]
    public class RtssNgFormattingTest
    {
        [Test]
        public void TestVariousFormattedNumbers()
        {
            Assert.AreEqual(RtssNg.AppendSuffixes("-999.00000", RtssNgValueType.L) + '\n', RtssNg.FormatNumbers(new double?[] { null, null, null, null }, new[] { true, false, false, false }));
            // 15000 is above 9999.99999, so it becomes the marker.
            Assert.AreEqual(RtssNg.AppendSuffixes("-999.00000", RtssNgValueType.L) + '\n', RtssNg.FormatNumbers(new double?[] { 15000, null, null, null }, new[] { true, false, false, false }));
            Assert.AreEqual(RtssNg.AppendSuffixes("0000.00000", RtssNgValueType.L) + '\n', RtssNg.FormatNumbers(new double?[] { 0, null, null, null }, new[] { true, false, false, false }));
            Assert.AreEqual(RtssNg.AppendSuffixes("0127.15481", RtssNgValueType.L) + '\n', RtssNg.FormatNumbers(new double?[] { 127.154810, null, null, null }, new[] { true, false, false, false }));
            // Small values keep their leading zeros and five decimals.
            Assert.AreEqual(RtssNg.AppendSuffixes("0000.01001", RtssNgValueType.L) + '\n', RtssNg.FormatNumbers(new double?[] { 0.010010, null, null, null }, new[] { true, false, false, false }));
            Assert.AreEqual(RtssNg.AppendSuffixes("1234.56789", RtssNgValueType.L) + '\n', RtssNg.FormatNumbers(new double?[] { 1234.5678900, null, null, null }, new[] { true, false, false, false }));
            // The negative format keeps three integer digits after the minus sign, so the number
            // stays ten characters long.
            Assert.AreEqual(RtssNg.AppendSuffixes("-014.48000", RtssNgValueType.L) + '\n', RtssNg.FormatNumbers(new double?[] { -14.48, null, null, null }, new[] { true, false, false, false }));
            // A set flag with a null value still writes Q, carrying the marker.
            Assert.AreEqual("L0127.15916Q-999.00000\n", RtssNg.FormatNumbers(new double?[] { 127.159160, null, null, null }, new[] { true, true, false, false }));
            // Entries follow index order L, Q, A, B, with no separators and a single trailing
            // newline.
            Assert.AreEqual("L1234.56789Q0001.23456A-999.00000B0098.76543\n", RtssNg.FormatNumbers(new double?[] { 1234.567890, 1.234560, null, 98.765430 }, new[] { true, true, true, true }));
        }
    }
}
