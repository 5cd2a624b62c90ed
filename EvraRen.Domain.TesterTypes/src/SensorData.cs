using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Class that holds latest data that is sampled from the
    /// sensors
    /// </summary>
    [DataContract]
    public struct SensorData
    {
        /// <summary>
        /// Gets or sets the test rig load
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? ForceN;

        /// <summary>
        /// Gets or sets the current position
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? PositionMm;

        /// <summary>
        /// Gets or sets the current extension of the specimen
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? ExtensionMm;

        /// <summary>
        /// Gets or sets the sensor input channel 3
        /// </summary> 
        [DataMember(EmitDefaultValue = false)]
        public double? Sensor3;

        /// <summary>
        /// Gets or sets the sensor input channel 4
        /// </summary> 
        [DataMember(EmitDefaultValue = false)]
        public double? Sensor4;

        /// <summary>
        /// Gets or sets the sensor input channel 5
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? Sensor5;

        /// <summary>
        /// Gets or sets the sensor input channel 6
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? Sensor6;

        /// <summary>
        /// Gets or sets the sensor input channel 7
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? Sensor7;
        
        /// <summary>
        /// Gets the value of the given sensor type
        /// </summary>
        /// <param name="sensorType">The type of sensor to return the value from</param>
        /// <returns>The value stored in the instance</returns>
        public double? GetValue(SensorType sensorType)
        {
            // Each enum member maps to exactly one field. A null result means no valid reading,
            // not zero.
            switch (sensorType)
            {
                case SensorType.ForceN:
                    return ForceN;

                case SensorType.PositionMm:
                    return PositionMm;

                case SensorType.ExtensionMm:
                    return ExtensionMm;

                case SensorType.Sensor3:
                    return Sensor3;

                case SensorType.Sensor4:
                    return Sensor4;

                case SensorType.Sensor5:
                    return Sensor5;

                case SensorType.Sensor6:
                    return Sensor6;

                case SensorType.Sensor7:
                    return Sensor7;
            }

            // Reached only for an enum value with no case above. Adding a SensorType member
            // requires new cases here and in CloneWithChangedValue.
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Creates a new SensorData instance and changes one value in it
        /// </summary>
        /// <param name="sensorType">Which sensor value to change</param>
        /// <param name="value">The new sensor value, or null if not valid</param>
        /// <returns>New SensorData instance</returns>
        public SensorData CloneWithChangedValue(SensorType sensorType, double? value)
        {
            // SensorData is a struct, so this copy is separate from the original. Only the
            // selected field then differs. For example, changing ForceN to null keeps every other
            // reading.
            var newInstance = new SensorData
            {
                ForceN = ForceN,
                PositionMm = PositionMm,
                ExtensionMm = ExtensionMm,
                Sensor3 = Sensor3,
                Sensor4 = Sensor4,
                Sensor5 = Sensor5,
                Sensor6 = Sensor6,
                Sensor7 = Sensor7
            };

            switch (sensorType)
            {
                case SensorType.ForceN:
                    newInstance.ForceN = value;
                    break;

                case SensorType.PositionMm:
                    newInstance.PositionMm = value;
                    break;

                case SensorType.ExtensionMm:
                    newInstance.ExtensionMm = value;
                    break;

                case SensorType.Sensor3:
                    newInstance.Sensor3 = value;
                    break;

                case SensorType.Sensor4:
                    newInstance.Sensor4 = value;
                    break;

                case SensorType.Sensor5:
                    newInstance.Sensor5 = value;
                    break;

                case SensorType.Sensor6:
                    newInstance.Sensor6 = value;
                    break;

                case SensorType.Sensor7:
                    newInstance.Sensor7 = value;
                    break;

                // The copy is discarded for an unmapped sensor type, so no partly changed instance
                // is returned.
                default:
                    throw new System.NotImplementedException();
            }

            return newInstance;
        }

        /// <summary>
        /// Produces one "name = value" line per enum member, in enum order, each ending in "\n".
        /// Missing readings print as "null".
        /// </summary>
        public override string ToString()
        {
            var sb = string.Empty;
            // Because every enum member is passed to GetValue, a member with no case there makes
            // ToString throw.
            foreach (SensorType sensorType in System.Enum.GetValues(typeof(SensorType)).OfType<SensorType>())
            {
                double? val = GetValue(sensorType);
                sb += string.Format("{0} = {1}\n", sensorType, val.HasValue ? val.Value.ToStringWithPoint() : "null");
            }

            return sb;
        }
    }
}
