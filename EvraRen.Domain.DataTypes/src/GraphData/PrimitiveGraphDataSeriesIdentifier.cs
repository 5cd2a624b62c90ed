using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>
    /// Names a series of a primitive: its default name, the value type and the selector (which
    /// point, section or statistic of the primitive).
    /// </summary>
    [DataContract]
    public sealed class PrimitiveGraphDataSeriesIdentifier : GraphDataSeriesIdentifier
    {
        private string _string;

        internal PrimitiveGraphDataSeriesIdentifier(string primitiveName, GraphDataValueType valueType, GraphPhysicalUnit physicalUnit,
            GraphDataSelectorType selectorType, string selectorDescriptor) : base(physicalUnit)
        {
            PrimitiveName = primitiveName;
            ValueType = valueType;
            SelectorType = selectorType;
            SelectorDescriptor = selectorDescriptor;
            RefreshCache();
        }

        /// <summary>The default name of the primitive (the key of its alias).</summary>
        [DataMember]
        public string PrimitiveName { get; set; }

        [DataMember]
        public GraphDataValueType ValueType { get; set; }

        [DataMember]
        public GraphDataSelectorType SelectorType { get; set; }

        [DataMember]
        public string SelectorDescriptor { get; set; }

        /// <summary>
        /// The selector as shown: its description with the descriptor put in ("{0}") or after it.
        /// </summary>
        public string FullSelectorDescription
        {
            get
            {
                var description = SelectorType.GetDescription();
                if (description.Contains("{0}"))
                    return string.Format(description, SelectorDescriptor);
                return string.IsNullOrEmpty(SelectorDescriptor) ? description : description + " " + SelectorDescriptor;
            }
        }

        public override string OriginalName
        {
            get { return _string; }
        }

        internal override string Key
        {
            get { return PrimitiveName + "|" + ValueType + "|" + SelectorType + "|" + SelectorDescriptor; }
        }

        [OnDeserialized]
        public void OnValuesDeserialized(StreamingContext context)
        {
            SetValuesOnDeserialized();
        }

        internal override void SetValuesOnDeserialized()
        {
            base.SetValuesOnDeserialized();
            RefreshCache();
        }

        /// <summary>
        /// "&lt;primitive&gt; [&lt;selector&gt;] &lt;value type&gt; &lt;unit&gt;", with the
        /// primitive under its alias, if it has one.
        /// </summary>
        protected override void RefreshCache()
        {
            string primitiveName;
            var aliases = SettingsLocator.Instance.GetSettings<PresentationSettings>().AliasStorage.PrimitiveAliases;
            if (PrimitiveName == null || !aliases.TryGetValue(PrimitiveName, out primitiveName))
                primitiveName = PrimitiveName;

            var selector = FullSelectorDescription;
            _string = string.IsNullOrEmpty(selector)
                ? string.Format("{0} {1} {2}", primitiveName, ValueType.GetDescription(), PhysicalUnit.GetDescription())
                : string.Format("{0} {1} {2} {3}", primitiveName, selector, ValueType.GetDescription(), PhysicalUnit.GetDescription());
        }
    }
}
