/*
 * Holds vibrography settings by wrapping a SpectrumAnalyzerSettings object. Method, WindowType,
 * DataStep and WindowSize have no fields of their own: they read and write BaseSettings, and the
 * two enum properties cast between local enums and the library's enums. For that reason
 * BaseSettings must exist before any of them is used. SetDefaults makes sure of this in the
 * constructor, and as the OnDeserializing callback it runs again before the serializer sets the
 * data members. After deserialization, enum values marked obsolete are replaced, and Dispose is
 * passed on to BaseSettings.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EvraRen.Utilities;
using SpectrumAnalysis;
using ComponentModel = System.ComponentModel;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    public class VibrographyParameters : MemberwiseEqualityAndClonableObject, IDisposable
    {
        public VibrographyParameters()
        {
            SetDefaults(default(StreamingContext));
        }

        /// <summary>
        /// Not a data member and ignored by XML, so its content is kept only through the four
        /// wrapper properties that are marked as data members.
        /// </summary>
        [ComponentModel.Browsable(false)]
        [XmlIgnore]
        public SpectrumAnalyzerSettings BaseSettings { get; private set; }

        [DataMember(IsRequired = false)]        
        [LocalizedDisplayName(ResourceType.Settings, "vibrographyParametersMethod")]
        [LocalizedDescription(ResourceType.Settings, "vibrographyParametersMethodDesc")]
        public VibrographyComputationMethod Method
        {
            // The cast keeps the underlying number, so the local and library enums must use the
            // same numbers for the same meaning; a C# enum cast does not check that the value is
            // defined.
            get { return (VibrographyComputationMethod)BaseSettings.Method; }
            set { BaseSettings.Method = (ComputationMethod)value; }
        }

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "vibrographyParametersWindowType")]
        [LocalizedDescription(ResourceType.Settings, "vibrographyParametersWindowTypeDesc")]
        public VibrographyWindowFunctionType WindowType
        {
            get { return (VibrographyWindowFunctionType)BaseSettings.WindowType; }
            set { BaseSettings.WindowType = (WindowFunctionType)value; }
        }

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "vibrographyParametersDataStep")]
        [LocalizedDescription(ResourceType.Settings, "vibrographyParametersDataStepDesc")]
        public int DataStep
        {
            get { return BaseSettings.DataStep; }
            set { BaseSettings.DataStep = value; }
        }

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "vibrographyParametersWindowSize")]
        [LocalizedDescription(ResourceType.Settings, "vibrographyParametersWindowSizeDesc")]
        public int WindowSize
        {
            get { return BaseSettings.WindowSize; }
            set { BaseSettings.WindowSize = value; }
        }

        [DataMember(IsRequired = false)]
        [LocalizedDisplayName(ResourceType.Settings, "octaveAnalysisParameters")]
        [LocalizedDescription(ResourceType.Settings, "octaveAnalysisParametersDesc")]
        [ComponentModel.TypeConverter(typeof(ComponentModel.ExpandableObjectConverter))]
        public OctaveAnalysisParameters OctaveAnalysisParameters { get; set; }

        /// <summary>
        /// Deserialization writes this field directly, so the setter check applies only to
        /// assignments made through the property.
        /// </summary>
        [DataMember(Name = "LowestDecibelValue")]
        private double _lowestDecibelValue;

        [LocalizedDisplayName(ResourceType.Settings, "lowestDecibelValue")]
        [LocalizedDescription(ResourceType.Settings, "lowestDecibelValueDesc")]
        public double LowestDecibelValue
        {
            get { return _lowestDecibelValue; }
            set
            {
                // Zero and negative values are allowed; for example -50 is accepted and 3 throws.
                if (value > 0)
                {
                    throw new ArgumentOutOfRangeException(Properties.Settings.lowestDecibelValue, Properties.Settings.valueLowerThanZeroMsg);
                }

                _lowestDecibelValue = value;
            }
        }

        public void Dispose() => BaseSettings.Dispose();

        [OnDeserializing]
        private void SetDefaults(StreamingContext context)
        {
            // Creates a new wrapped settings object each time this runs; during deserialization
            // this happens before the wrapper properties are set, so they never reach a null
            // BaseSettings.
            BaseSettings = new SpectrumAnalyzerSettings();

            // When stored data contains this element, the deserializer replaces this default
            // object; otherwise the default stays.
            OctaveAnalysisParameters = new OctaveAnalysisParameters();

            LowestDecibelValue = -50;
        }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Goes through the wrapper properties, so both the check and the replacement act on
            // BaseSettings.
            if (Method.IsEnumObsolete())
            {
                Method = VibrographyComputationMethod.SingleSpectrum;
            }

            if (WindowType.IsEnumObsolete())
            {
                WindowType = VibrographyWindowFunctionType.RectangularWindow;
            }
        }
    }
}
