/*
 * Abstract base for service value sets that expose their graph data series identifiers as an
 * ordered array, read by GetAllValues and replaced by SetAllValues. The XmlInclude list lets
 * XmlSerializer handle the listed derived types through this base type.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes
{
    [DataContract]
    [XmlInclude(typeof(HPVideoServiceValues))]
    [XmlInclude(typeof(AnalogOutputServiceValues))]
    [XmlInclude(typeof(LegacyDigitalOutputServiceValues))]
    [XmlInclude(typeof(GenericServiceValues))]
    [XmlInclude(typeof(DoliSerialServiceValues))]
    [XmlInclude(typeof(TestRigOutputServiceValues))]
    public abstract class ServiceValuesBase : MemberwiseEqualityAndClonableObject
    {
        [Browsable(false)]
        [DataMember]
        public int ServiceId { get; set; }

        public abstract GraphDataSeriesIdentifier[] GetAllValues();

        public abstract void SetAllValues(GraphDataSeriesIdentifier[] values);

        protected ServiceValuesBase()
        {            
        }

        internal void SetValuesOnDeserialized()
        {
            // Forwards the post-deserialization step to every identifier in GetAllValues, so each
            // derived type's array order and contents decide what gets fixed up.
            GetAllValues().ForEach(item => item.SetValuesOnDeserialized());
        }
    }
}
