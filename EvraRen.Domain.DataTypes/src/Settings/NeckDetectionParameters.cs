/*
 * Holds the neck detection settings written with a data contract: whether to pick the longest
 * section, and the SelectionMode. A private field reads the older boolean element
 * "SelectBasedOnAbsoluteChange", and after deserialization a true value in it becomes
 * SelectionMode.AbsoluteChange.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    public class NeckDetectionParameters : MemberwiseEqualityAndClonableObject
    {
        [DataMember(Name = "SelectBasedOnAbsoluteChange", EmitDefaultValue = false)]
        private bool _legacySelectBasedOnAbsoluteChange;

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "selectLongest")]
        [LocalizedDescription(ResourceType.Settings, "selectLongestDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool SelectLongest { get; set; }

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "selectionMode")]
        [LocalizedDescription(ResourceType.Settings, "selectionModeDesc")]
        public SectionSelectionMode SelectionMode { get; set; }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (_legacySelectBasedOnAbsoluteChange)
            {
                SelectionMode = SectionSelectionMode.AbsoluteChange;
                // Cleared after the mapping; because EmitDefaultValue is false, the old element is
                // then left out when the object is serialized again.
                _legacySelectBasedOnAbsoluteChange = false;
            }
        }
    }
}
