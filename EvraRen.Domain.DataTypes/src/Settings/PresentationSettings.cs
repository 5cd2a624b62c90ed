/*
 * Groups the presentation parameter objects (graph, color scale, metrology tool, playback,
 * post-processing and vibrography) together with an alias store, so they can be stored as one
 * settings object. Construction and deserialization both begin with SetDefaults, so every group
 * starts as a fresh object and stored groups replace it. AssignFrom and Clone move the six
 * parameter groups between instances. CompareAndNotifyChanges compares those six groups with
 * another instance and raises PropertyChanged once for each group that differs. AliasStorage takes
 * part in none of these three.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using System.Xml.Serialization;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// A class that holds various parameters settings for mercury.
    /// </summary>
    [DataContract]
    public class PresentationSettings : IStorableSettings, ITypeSafePropertyChanged<PresentationSettingPropertyName>
    {
        /// <summary>
        /// Shares SetDefaults with the OnDeserializing hook, because a data contract deserializer
        /// does not call this constructor.
        /// </summary>
        public PresentationSettings()
        {
            SetDefaults(new StreamingContext());
        }

        /// <summary>
        /// The parameters that specify what the graph is to display and some display parameters.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "graph")]
        [LocalizedDescription(ResourceType.Settings, "graphDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public GraphParameters GraphParameters { get; set; }

        /// <summary>
        /// The parameters that specify the color scale for temperatures
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "colorScale")]
        [LocalizedDescription(ResourceType.Settings, "colorScaleDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ColorScaleParameters ColorScaleParameters { get; set; }

        /// <summary>
        /// The parameters for the metrology tool.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "metrologyTool")]
        [LocalizedDescription(ResourceType.Settings, "metrologyToolDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public MetrologyToolParameters MetrologyToolParameters { get; set; }

        /// <summary>
        /// The parameters that specify the playback of recorded data.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "recordedDataPlayback")]
        [LocalizedDescription(ResourceType.Settings, "recordedDataPlaybackDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RecordedDataPlaybackParameters RecordedDataPlaybackParameters { get; set; }

        /// <summary>
        /// The parameters that specify the post-processing parameters.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "postProcessingParameters")]
        [LocalizedDescription(ResourceType.Settings, "postProcessingParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public PostProcessingParameters PostProcessingParameters { get; set; }

        /// <summary>
        /// The parameters that specify the vibrography parameters.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "vibrographyParameters")]
        [LocalizedDescription(ResourceType.Settings, "vibrographyParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public VibrographyParameters VibrographyParameters { get; set; }

        /// <summary>
        /// Gets or sets custom names for analysis
        /// </summary>
        [Browsable(false)]
        [DataMember]
        [XmlIgnore]
        public AliasStorage AliasStorage { get; set; }

        /// <summary>
        /// Fires when a read only property has been changed.
        /// </summary>
        public event TypeSafePropertyChangedEventHandler<PresentationSettingPropertyName> PropertyChanged;
        
        /// <summary>
        /// Creates a new instance for every group, including AliasStorage, so no group is null
        /// unless it is later set to null; stored groups then overwrite these.
        /// </summary>
        [OnDeserializing]
        void SetDefaults(StreamingContext context)
        {
            GraphParameters = new GraphParameters();
            ColorScaleParameters = new ColorScaleParameters();
            MetrologyToolParameters = new MetrologyToolParameters();
            RecordedDataPlaybackParameters = new RecordedDataPlaybackParameters();
            PostProcessingParameters = new PostProcessingParameters();
            VibrographyParameters = new VibrographyParameters();
            AliasStorage = new AliasStorage();
        }

        /// <summary>
        /// Assigns the six group references from src; for GraphParameters, a class, both instances
        /// then hold the same object. AliasStorage is left unchanged, no PropertyChanged event is
        /// raised, and a null src throws.
        /// </summary>
        public void AssignFrom(PresentationSettings src)
        {
            GraphParameters = src.GraphParameters;
            ColorScaleParameters = src.ColorScaleParameters;
            MetrologyToolParameters = src.MetrologyToolParameters;
            RecordedDataPlaybackParameters = src.RecordedDataPlaybackParameters;
            PostProcessingParameters = src.PostProcessingParameters;
            VibrographyParameters = src.VibrographyParameters;
        }

        /// <summary>
        /// Starts from a default instance, then replaces each of the six groups with the result of
        /// that group's own Clone. The copy's AliasStorage is the fresh one from the constructor,
        /// not this instance's, and PropertyChanged subscribers are not carried over. A null group
        /// here makes the call throw.
        /// </summary>
        public IStorableSettings Clone()
        {
            PresentationSettings newObj = new PresentationSettings();
            newObj.GraphParameters = (GraphParameters) GraphParameters.Clone();
            newObj.ColorScaleParameters = (ColorScaleParameters) ColorScaleParameters.Clone();
            newObj.MetrologyToolParameters = (MetrologyToolParameters) MetrologyToolParameters.Clone();
            newObj.RecordedDataPlaybackParameters = (RecordedDataPlaybackParameters) RecordedDataPlaybackParameters.Clone();
            newObj.PostProcessingParameters = (PostProcessingParameters) PostProcessingParameters.Clone();
            newObj.VibrographyParameters = (VibrographyParameters) VibrographyParameters.Clone();
            return newObj;
        }

        public void CompareAndNotifyChanges(object other)
        {
            // The direct cast throws InvalidCastException for an object of another type, while a
            // null argument passes the cast and returns here without raising anything.
            PresentationSettings newSettings = (PresentationSettings) other;
            if (newSettings == null) return;

            // Each group is compared with Equals and reported separately, in this fixed order. If
            // only the graph and playback groups differ, two events fire: GraphParameters, then
            // RecordedDataPlaybackParameters. This instance keeps its own values, and AliasStorage
            // is not compared.
            if (!GraphParameters.Equals(newSettings.GraphParameters))
                PropertyChanged.SafeInvoke(this, PresentationSettingPropertyName.GraphParameters);
            if (!ColorScaleParameters.Equals(newSettings.ColorScaleParameters))
                PropertyChanged.SafeInvoke(this, PresentationSettingPropertyName.ColorScaleParameters);
            if (!MetrologyToolParameters.Equals(newSettings.MetrologyToolParameters))
                PropertyChanged.SafeInvoke(this, PresentationSettingPropertyName.MetrologyToolParameters);
            if (!RecordedDataPlaybackParameters.Equals(newSettings.RecordedDataPlaybackParameters))
                PropertyChanged.SafeInvoke(this, PresentationSettingPropertyName.RecordedDataPlaybackParameters);
            if (!PostProcessingParameters.Equals(newSettings.PostProcessingParameters))
                PropertyChanged.SafeInvoke(this, PresentationSettingPropertyName.PostProcessingParameters);
            if (!VibrographyParameters.Equals(newSettings.VibrographyParameters))
                PropertyChanged.SafeInvoke(this, PresentationSettingPropertyName.VibrographyParameters);
        }
    }
}
