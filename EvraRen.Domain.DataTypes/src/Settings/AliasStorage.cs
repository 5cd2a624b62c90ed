/*
 * Holds two user-editable alias maps, one keyed by string and one by graph data series identifier,
 * as a serializable data contract. One initializer creates both empty dictionaries, whether the
 * object is built in code or restored by deserialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// Provides stores for user definable primitive and graph data aliases.
    /// </summary>
    [DataContract]
    public class AliasStorage
    {
        #region CTors

        /// <summary>
        /// Standard ctor, calls SetDefaults.
        /// </summary>
        public AliasStorage()
        {
            SetDefaults(new StreamingContext());
        }

        #endregion CTors

        [DataMember]
        public Dictionary<string, string> PrimitiveAliases { get; private set; }

        [DataMember]
        public Dictionary<GraphDataSeriesIdentifier, string> GraphDataAliases { get; private set; }

        #region On(De)Serialization

        /// <summary>
        /// DataContractSerializer does not run constructors, so this hook rebuilds both
        /// dictionaries before members are read; a stream lacking one leaves it empty, not null.
        /// </summary>
        [OnDeserializing]
        private void SetDefaults(StreamingContext context)
        {
            PrimitiveAliases = new Dictionary<string, string>();
            GraphDataAliases = new Dictionary<GraphDataSeriesIdentifier, string>();
        }

        #endregion On(de)serialization
    }
}
