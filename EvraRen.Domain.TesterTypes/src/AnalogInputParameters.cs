/*
 * Groups the analog input setup of one device: a device number and eight channel slots, each shown
 * in a property grid as an expandable nested object with resource-based names and descriptions.
 * The constructor fills every slot so none starts null, and GetChannels hands them out as one
 * ordered list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    public class AnalogInputParameters : MemberwiseEqualityAndClonableObject
    {
        public AnalogInputParameters()
        {
            // Only the load channel is given channel number 0 here; every other slot keeps the
            // AnalogInputChannel default of -1 along with the 0 to 5 input range, so a fresh
            // instance has just one channel assigned.
            LoadChannel = new AnalogInputChannel { ChannelNumber = 0 };
            ExtensionChannel = new AnalogInputChannel();
            PositionChannel = new AnalogInputChannel();
            Sensor3Channel = new AnalogInputChannel();
            Sensor4Channel = new AnalogInputChannel();
            Sensor5Channel = new AnalogInputChannel();
            Sensor6Channel = new AnalogInputChannel();
            Sensor7Channel = new AnalogInputChannel();
        }

        /// <summary>
        /// Not set in the constructor, so it starts at 0.
        /// </summary>
        [LocalizedDisplayName("deviceNumber")]
        [LocalizedDescription("deviceNumberDesc")]
        public int DeviceNumber { get; set; }

        [LocalizedDisplayName("loadChannel")]
        [LocalizedDescription("loadChannelDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputChannel LoadChannel { get; set; }

        [LocalizedDisplayName("extensionChannel")]
        [LocalizedDescription("extensionChannelDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputChannel ExtensionChannel { get; set; }

        [LocalizedDisplayName("positionChannel")]
        [LocalizedDescription("positionChannelDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputChannel PositionChannel { get; set; }

        [LocalizedDisplayName("sensor3")]
        [LocalizedDescription("sensor3Desc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputChannel Sensor3Channel { get; set; }

        [LocalizedDisplayName("sensor4")]
        [LocalizedDescription("sensor4Desc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputChannel Sensor4Channel { get; set; }

        [LocalizedDisplayName("sensor5")]
        [LocalizedDescription("sensor5Desc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputChannel Sensor5Channel { get; set; }

        [LocalizedDisplayName("sensor6")]
        [LocalizedDescription("sensor6Desc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputChannel Sensor6Channel { get; set; }

        [LocalizedDisplayName("sensor7")]
        [LocalizedDescription("sensor7Desc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputChannel Sensor7Channel { get; set; }
        
        /// <summary>
        /// Builds a new array on each call, ordered position, load, extension, then sensors 3 to 7,
        /// so index 0 is the position channel; the entries are the same objects the properties
        /// hold, so edits made through the list change these parameters.
        /// </summary>
        public IReadOnlyList<AnalogInputChannel> GetChannels()
        {
            return new[]
            {
                PositionChannel,
                LoadChannel,
                ExtensionChannel,
                Sensor3Channel,
                Sensor4Channel,
                Sensor5Channel,
                Sensor6Channel,
                Sensor7Channel
            };
        }
    }
}
