/*
 * Settings for one analog output channel: the graph data series it outputs, its channel number,
 * and absolute and relative minimum and maximum bounds. The ExpandableObjectConverter and the
 * localized attributes let a property grid show it as an expandable nested item. Equality and
 * cloning come from MemberwiseEqualityAndClonableObject.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes
{
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AnalogOutputValue : MemberwiseEqualityAndClonableObject
    {
        public AnalogOutputValue()
        {
            // Defaults are channel 0, absolute bounds 0 to 100 and relative bounds -1 to 1.
            Value = new GraphDataSeriesIdentifier();

            ChannelNumber = 0;
            MinOutputValueAbsolute = 0.0;
            MaxOutputValueAbsolute = 100.0;
            MinOutputValueRelative = -1.0;
            MaxOutputValueRelative = 1.0;
        }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "value")]
        [LocalizedDescription(ResourceType.Settings, "valueDesc")]
        public GraphDataSeriesIdentifier Value { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "analogChannelNumber")]
        [LocalizedDescription(ResourceType.Settings, "analogChannelNumberDesc")]
        public int ChannelNumber { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "minOutputValueAbsolute")]
        [LocalizedDescription(ResourceType.Settings, "minOutputValueAbsoluteDesc")]
        public double MinOutputValueAbsolute { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "maxOutputValueAbsolute")]
        [LocalizedDescription(ResourceType.Settings, "maxOutputValueAbsoluteDesc")]
        public double MaxOutputValueAbsolute { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "minOutputValueRelative")]
        [LocalizedDescription(ResourceType.Settings, "minOutputValueRelativeDesc")]
        public double MinOutputValueRelative { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "maxOutputValueRelative")]
        [LocalizedDescription(ResourceType.Settings, "maxOutputValueRelativeDesc")]
        public double MaxOutputValueRelative { get; set; }

        /// <summary>
        /// Deserialization skips the constructor, so Value can arrive null. Numeric members missing
        /// from the stream stay at 0 rather than taking the constructor defaults, so absolute
        /// bounds become 0 to 0.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (Value == null)
                Value = new GraphDataSeriesIdentifier();
        }
    }
}
