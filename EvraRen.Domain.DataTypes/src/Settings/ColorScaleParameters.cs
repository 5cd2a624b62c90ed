using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Properties;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// Contains the parameters for the <see cref="LevelViewer"/> color scale.
    /// </summary>
    [DataContract]
    public class ColorScaleParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// The field is serialized under the property name, so the stored name stays stable;
        /// deserialization writes it directly and bypasses the range check.
        /// </summary>
        [DataMember(Name = "LevelCount")]
        private int _levelCount;

        [DataMember(Name = "HueRange")]
        private float _hueRange;

        #region CTors

        /// <summary>
        /// Standard Ctor, calls <see cref="SetDefaults"/>.
        /// </summary>
        public ColorScaleParameters()
        {
            SetDefaults(new StreamingContext());
        }

        #endregion CTors

        #region Properties

        /// <summary>
        /// Gets/sets the number of background color levels.
        /// May not be less than 1.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "levelCount")]
        [LocalizedDescription(ResourceType.Settings, "levelCountDesc")]
        public int LevelCount
        {
            get { return _levelCount; }
            set
            {
                // Zero and negatives are rejected, so the level count is always at least 1 when
                // set through the property.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(Properties.Settings.levelCount, Properties.Settings.valueLargerThanZeroMsg);
                _levelCount = value;
            }
        }

        /// <summary>
        /// Gets/sets the hue range used. Note: Lower values represent the red colors while higher values represent the blue colors.
        /// May not be less than 0 and not exceed 360.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "hueRange")]
        [LocalizedDescription(ResourceType.Settings, "hueRangeDesc")]
        public float HueRange
        {
            get { return _hueRange; }
            set
            {
                // Both limits are inclusive, so 0 and 360 are accepted.
                if (value < 0 || value > 360)
                    throw new ArgumentOutOfRangeException(Properties.Settings.hueRange, string.Format(Properties.Settings.valueInRangeMsg, 0, 360));
                _hueRange = value;
            }
        }

        /// <summary>
        /// Gets/sets the color scale's min and max range in pixels.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "minResolutionPx")]
        [LocalizedDescription(ResourceType.Settings, "minResolutionPxDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RangeF MinResolutionPx { get; set; }

        /// <summary>
        /// Gets/sets the color scale's min and max range in percent of the primitive width/height.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "minResolutionPercent")]
        [LocalizedDescription(ResourceType.Settings, "minResolutionPercentDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RangeF MinResolutionPercent { get; set; }

        /// <summary>
        /// Gets/sets the color scale's min and max range in mm.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "minResolutionMmIn3d")]
        [LocalizedDescription(ResourceType.Settings, "minResolutionMmIn3dDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RangeF MinResolutionMmIn3D { get; set; }

        #endregion Properties

        #region On(De)Serialization

        /// <summary>
        /// Defaults are set before deserializing, so members missing from old data keep these
        /// values.
        /// </summary>
        [OnDeserializing]
        private void SetDefaults(StreamingContext context)
        {
            LevelCount = 10;
            HueRange = 240;
            MinResolutionPx = new RangeF(-5, 5);
            MinResolutionPercent = new RangeF(-.5f, .5f);
            MinResolutionMmIn3D = new RangeF(-.1f, .1f);
        }
        #endregion On(de)serialization
    }
}
