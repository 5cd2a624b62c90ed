/*
 * Holds legacy test-rig readings and converts them to the current sensor struct, where load
 * becomes ForceN.
 */
using System.Runtime.Serialization;
using EvraRen.Domain.Testers;

namespace EvraRen.Domain.Repository.Import
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.Testers", Name="SD")]
    public class LegacySensorData
    {
        /// <summary>
        /// With EmitDefaultValue false, zero values are not written, so an absent member reads back
        /// as 0.
        /// </summary>
        [DataMember(Name = "EM", EmitDefaultValue = false)]
        public double ExtensionMm;
        
        [DataMember(Name = "LN", EmitDefaultValue = false)]
        public double LoadN;
        
        [DataMember(Name = "PM", EmitDefaultValue = false)]
        public double PositionMm;

        public SensorData ToSensorData()
        {
            return new SensorData() { ForceN = LoadN, PositionMm = PositionMm, ExtensionMm = ExtensionMm };
        }
    }
}
