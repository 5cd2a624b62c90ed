/*
 * Maps the data contract name DigitalOutputServiceValues onto a type that adds nothing to
 * GenericServiceValues.
 */
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes
{    
    [DataContract(Name = "DigitalOutputServiceValues")]
    public class LegacyDigitalOutputServiceValues : GenericServiceValues { }
}
