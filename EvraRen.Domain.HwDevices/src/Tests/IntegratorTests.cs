using System;
using NUnit.Framework;

namespace EvraRen.Domain.HwDevices.Tests
{
    [TestFixture]
    public class IntegratorTests
    {
        private const double AllowedTolerance = 1e-7;

        [Test]
        public void IntegratorCorreclyIntegrates()
        {
            var integrator = new IndexedIncrementValueIntegrator();
            // Starts at index 10 with value 5. Index 11 gives 6 and index 14 adds three steps of 2
            // to give 12. The null at 15 leaves the state at 14 and 12, so 18 integrates four
            // steps to 16.
            integrator.Init(10, 5);

            // An index below the last one throws before any step is taken.
            Assert.Throws<ArgumentException>(() => integrator.GetNextValue(9, ValueProvider.GetOneValue));

            //No integration at first step and use of init value
            Assert.AreEqual(5, integrator.GetNextValue(10, ValueProvider.GetNullValue));
            //Integrate with the same value
            Assert.AreEqual(5, integrator.GetNextValue(10, ValueProvider.GetOneValue), AllowedTolerance);
            //Add on integration step
            Assert.AreEqual(6, integrator.GetNextValue(11, ValueProvider.GetOneValue), AllowedTolerance);
            //Calculate the next step, which shall be 2 times the input in and the integrstor skips a integrator step. The uses the additional value as intended
            Assert.AreEqual(12, integrator.GetNextValue(14, ValueProvider.GetTwoValue), AllowedTolerance);
            //Return null in case of a null value
            Assert.AreEqual(null, integrator.GetNextValue(15, ValueProvider.GetNullValue));

            //Checks wether the integration started correctly again
            Assert.AreEqual(16, integrator.GetNextValue(18, ValueProvider.GetOneValue), AllowedTolerance);

        }
    }
}
