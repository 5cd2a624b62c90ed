/*
 * NUnit test showing that CloneWithChangedValue updates each of the eight SensorData sensor
 * fields. The calls are chained, and all fields should move from 1.0 to 2.0.
 */
using NUnit.Framework;

namespace EvraRen.Domain.Testers.Tests
{
    [TestFixture]
    public class SensorDataTest
    {
        [Test]
        public void UpdateValueTest()
        {
            // The two values differ, so a field the clone leaves unchanged fails its assertion.
            double currValue = 1.0d;
            double newValue = 2.0d;
            var data = new SensorData
            {
                ForceN = currValue,
                PositionMm = currValue,
                ExtensionMm = currValue,
                Sensor3 = currValue,
                Sensor4 = currValue,
                Sensor5 = currValue,
                Sensor6 = currValue,
                Sensor7 = currValue
            };

            // Each result is assigned back to data, so the next call starts from the previous
            // change.
            data = data.CloneWithChangedValue(SensorType.ForceN, newValue);
            data = data.CloneWithChangedValue(SensorType.PositionMm, newValue);
            data = data.CloneWithChangedValue(SensorType.ExtensionMm, newValue);
            data = data.CloneWithChangedValue(SensorType.Sensor3, newValue);
            data = data.CloneWithChangedValue(SensorType.Sensor4, newValue);
            data = data.CloneWithChangedValue(SensorType.Sensor5, newValue);
            data = data.CloneWithChangedValue(SensorType.Sensor6, newValue);
            data = data.CloneWithChangedValue(SensorType.Sensor7, newValue);

            // All eight fields are checked only after every call, so this also shows that no later
            // call reset an earlier field.
            Assert.AreEqual(newValue, data.ForceN);
            Assert.AreEqual(newValue, data.PositionMm);
            Assert.AreEqual(newValue, data.ExtensionMm);
            Assert.AreEqual(newValue, data.Sensor3);
            Assert.AreEqual(newValue, data.Sensor4);
            Assert.AreEqual(newValue, data.Sensor5);
            Assert.AreEqual(newValue, data.Sensor6);
            Assert.AreEqual(newValue, data.Sensor7);
        }
    }
}
