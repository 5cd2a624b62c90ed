/*
 * ITestRig that TestRigManager uses when no rig was created: it reports not connected, returns a
 * fresh SensorData on each call and ignores tares and Subscribe.
 */
using EvraRen.Domain.DataTypes.General;

namespace EvraRen.Domain.Testers
{
    public class NullTestRig : ITestRig
    {
        public bool GetIsConnected()
        {
            return false;
        }

        public SensorData GetLastSensorData()
        {
            return new SensorData();
        }

        public void TareAll()
        {
        }

        public void TareSensor(SensorType sensorType)
        {
        }

        public void Subscribe()
        {
        }
    }
}
