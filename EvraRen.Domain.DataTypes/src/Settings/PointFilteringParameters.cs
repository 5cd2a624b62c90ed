/*
 * Holds point filtering settings: filter type, time window size and whether only valid samples are
 * filtered. SetDefaults supplies the defaults both on construction and before deserialization.
 * Afterwards, an obsolete filter type is reset to Disabled.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    public class PointFilteringParameters : MemberwiseEqualityAndClonableObject
    {
        private const double DefaultFilteredTimeWindowSize = 2D;

        /// <summary>
        /// The backing field is the data member, so deserialization writes it directly and the
        /// setter's positive-value check does not run then.
        /// </summary>
        [DataMember(Name = "FilteredTimeWindowSize")]
        private double _filteredTimeWindowSize;

        public PointFilteringParameters()
        {
            SetDefaults(new StreamingContext());
        }

        /// <summary>
        /// SetDefaults leaves this unset, so new instances and data without it hold the enum's zero
        /// value.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "filterType")]
        [LocalizedDescription(ResourceType.Settings, "filterTypeDesc")]
        [TypeConverter(typeof(DescriptionEnumConverter))]
        public FilterType FilterType { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "filteredTimeWindowSize")]
        [LocalizedDescription(ResourceType.Settings, "filteredTimeWindowSizeDesc")]
        public double FilteredTimeWindowSize
        {
            get
            {
                return _filteredTimeWindowSize;
            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(Properties.Settings.filteredTimeWindowSize, Properties.Settings.valueLargerThanZeroMsg);
                }

                this._filteredTimeWindowSize = value;
            }
        }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "filterOnlyValidSamples")]
        [LocalizedDescription(ResourceType.Settings, "filterOnlyValidSamplesDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool FilterOnlyValidSamples { get; set; }
        
        [OnDeserializing]
        void SetDefaults(StreamingContext context)
        {
            // This goes through the setter, so the constant 2 must stay above zero.
            this.FilteredTimeWindowSize = DefaultFilteredTimeWindowSize;
            FilterOnlyValidSamples = true;
        }

        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            // A stored type that IsEnumObsolete flags is replaced with Disabled, so loaded
            // settings never keep it.
            if (this.FilterType.IsEnumObsolete())
            {
                this.FilterType = FilterType.Disabled;
            }
        }
    }
}
