/*
 * Holds four graph data series identifiers, L, Q, A and B, and keeps them non-null after
 * construction and deserialization. It exposes them to ServiceValuesBase callers as an array in
 * that fixed order.
 */
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes
{
    [DataContract]
    public class HPVideoServiceValues : ServiceValuesBase
    {
        public HPVideoServiceValues()
        {
            L = new GraphDataSeriesIdentifier();
            Q = new GraphDataSeriesIdentifier();
            A = new GraphDataSeriesIdentifier();
            B = new GraphDataSeriesIdentifier();
        }

        [DataMember]
        [LocalizedDescription(ResourceType.Settings, "hpVideoValueLDesc")]
        public GraphDataSeriesIdentifier L { get; set; }

        [DataMember]
        [LocalizedDescription(ResourceType.Settings, "hpVideoValueQDesc")]
        public GraphDataSeriesIdentifier Q { get; set; }

        [DataMember]
        [LocalizedDescription(ResourceType.Settings, "hpVideoValueADesc")]
        public GraphDataSeriesIdentifier A { get; set; }

        [DataMember]
        [LocalizedDescription(ResourceType.Settings, "hpVideoValueBDesc")]
        public GraphDataSeriesIdentifier B { get; set; }
         
        /// <summary>
        /// DataContractSerializer does not call the constructor, so any identifier absent from the
        /// stream is recreated here.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
	        if (L == null)
	            L = new GraphDataSeriesIdentifier();

	        if (Q == null)
                Q = new GraphDataSeriesIdentifier();

             if (A == null)
                 A = new GraphDataSeriesIdentifier();

             if (B == null)
                 B = new GraphDataSeriesIdentifier();
        }

        public override GraphDataSeriesIdentifier[] GetAllValues()
        {
            // Indices 0 to 3 map to L, Q, A and B, the same order SetAllValues reads.
            return new[] {L, Q, A, B};
        }

        public override void SetAllValues(GraphDataSeriesIdentifier[] values)
        {
            // Replaces the properties themselves with clones, and needs at least four entries; any
            // extra entries are ignored.
            L = (GraphDataSeriesIdentifier) values[0].Clone();
            Q = (GraphDataSeriesIdentifier) values[1].Clone();
            A = (GraphDataSeriesIdentifier) values[2].Clone();
            B = (GraphDataSeriesIdentifier) values[3].Clone();
        }
    }
}
