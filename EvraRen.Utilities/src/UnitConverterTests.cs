/*
 * NUnit tests for UnitConverter. They check one ordinary value per conversion, remainders that
 * integer division must drop, and zero inputs.
 */
using NUnit.Framework;

namespace EvraRen.Utilities
{
    [TestFixture]
    public class UnitConverterTests
    {
        [Test]
        public void MmPerMinToMmPerSecTest()
        {
            // 90 / 60 is exactly 1.5 in double and 1.5 * 60 is exactly 90, so exact equality holds
            // in these double tests without a tolerance.
            const double mmPerMin = 90;
            const double expected = 1.5;

            Assert.AreEqual(UnitConverter.MmPerMinToMmPerSec(mmPerMin), expected);
        }

        [Test]
        public void MmPerSecToMmPerMinTest()
        {
            const double mmPerSec = 1.5;
            const double expected = 90;
            Assert.AreEqual(UnitConverter.MmPerSecToMmPerMin(mmPerSec), expected);
        }

        [Test]
        public void MsToMinTest1()
        {
            const int ms = 60000;
            const int expected = 1;
            Assert.AreEqual(UnitConverter.MsToMin(ms), expected);
        }

        [Test]
        public void MsToMinTest2()
        {
            // 60001 ms becomes 60 s and then 1 min, because the extra millisecond is truncated
            // away in the first division.
            const int ms = 60001;
            const int expected = 1;
            Assert.AreEqual(UnitConverter.MsToMin(ms), expected);
        }

        [Test]
        public void MsToSecTest()
        {
            const int ms = 1000;
            const int expected = 1;
            Assert.AreEqual(UnitConverter.MsToSec(ms), expected);
        }

        [Test]
        public void MsToSecTest1()
        {
            // 1005 / 1000 truncates to 1, dropping the 5 ms remainder.
            const int ms = 1005;
            const int expected = 1;
            Assert.AreEqual(UnitConverter.MsToSec(ms), expected);
        }

        [Test]
        public void ZeroMsToMinTest()
        {
            // Zero passes through both divisions and stays 0.
            const int ms = 0;
            const int expected = 0;
            Assert.AreEqual(UnitConverter.MsToMin(ms), expected);
        }

        [Test]
        public void ZeroMsToSecTest()
        {
            const int ms = 0;
            const int expected = 0;
            Assert.AreEqual(UnitConverter.MsToSec(ms), expected);
        }

        [Test]
        public void ZeroToMmPerMinTest()
        {
            const double mmPerSec = 0;
            const double expected = 0;
            Assert.AreEqual(UnitConverter.MmPerSecToMmPerMin(mmPerSec), expected);
        }

        [Test]
        public void ZeroToMmPerSecTest()
        {
            const double mmPerMin = 0;
            const double expected = (double)0;
            Assert.AreEqual(UnitConverter.MmPerMinToMmPerSec(mmPerMin), expected);
        }
    }
}
