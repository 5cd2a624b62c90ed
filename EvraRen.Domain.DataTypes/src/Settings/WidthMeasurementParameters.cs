/*
 * Groups the three option sets used for width measurement: neck detection, width detection and
 * correlation options from DigitalImageCorrelation, each shown as an expandable entry in the
 * property editor. The constructor builds defaults, including a 7 × 7 correlation template with
 * spline interpolation, translation plus rotation, and fast speed. A data contract deserializer
 * does not run the constructor, so OnValuesDeserialized replaces any nested object missing from
 * the stored data and resets correlation enum values marked obsolete to the constructor's choices.
 * The data contract namespace is fixed in the attribute, and stored data only matches this type if
 * that namespace stays the same.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using DigitalImageCorrelation;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    public class WidthMeasurementParameters : MemberwiseEqualityAndClonableObject
    {
        public WidthMeasurementParameters()
        {
            NeckDetectionParameters = new NeckDetectionParameters();
            
            WidthDetectionParameters = new WidthDetectorOptions();

            WidthCorrelationParameters = new CorrelationOptions
            {
                Interpolation = CorrelationInterpolation.Spline,
                Parameters = CorrelatedParameters.Translation | CorrelatedParameters.Rotation,
                Speed = CorrelationSpeed.Fast,
                TemplateSizeWidth = 7,
                TemplateSizeHeight = 7
            };
        }

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "neckDetection")]
        [LocalizedDescription(ResourceType.Settings, "neckDetectionDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NeckDetectionParameters NeckDetectionParameters { get; set; }

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "widthDetection")]
        [LocalizedDescription(ResourceType.Settings, "widthDetectionDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public WidthDetectorOptions WidthDetectionParameters { get; set; }

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "widthCorrelation")]
        [LocalizedDescription(ResourceType.Settings, "widthCorrelationDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CorrelationOptions WidthCorrelationParameters { get; set; }

        [Browsable(false)]
        [LocalizedDescription(ResourceType.Settings, "templateSizeDesc")]
        public Size WidthCorrelationTemplate => new Size(WidthCorrelationParameters.TemplateSizeWidth, WidthCorrelationParameters.TemplateSizeHeight);


        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // These null checks must come before the enum checks below, which dereference
            // WidthCorrelationParameters.
            if (NeckDetectionParameters == null)
            {
                NeckDetectionParameters = new NeckDetectionParameters();
            }

            if (WidthDetectionParameters == null)
            {
                WidthDetectionParameters = new WidthDetectorOptions();
            }

            if (WidthCorrelationParameters == null)
            {
                // A correlation object created here uses CorrelationOptions' own defaults, not the
                // spline, 7 × 7 and fast values set in the constructor.
                WidthCorrelationParameters = new CorrelationOptions();
            }

            // Each fallback matches the value the constructor uses, so an obsolete stored value
            // ends up the same as a new instance's default.
            if (WidthCorrelationParameters.Interpolation.IsEnumObsolete())
            {
                WidthCorrelationParameters.Interpolation = CorrelationInterpolation.Spline;
            }
            if (WidthCorrelationParameters.Parameters.IsEnumObsolete())
            {
                WidthCorrelationParameters.Parameters = CorrelatedParameters.Translation | CorrelatedParameters.Rotation;
            }
            if (WidthCorrelationParameters.Speed.IsEnumObsolete())
            {
                WidthCorrelationParameters.Speed = CorrelationSpeed.Fast;
            }
        }
    }
}
