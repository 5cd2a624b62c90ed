/*
 * Holds the computation settings as six parameter groups (correlation, width, calibration, full
 * field, marker detection, point filtering) plus hidden data: live test values, I/O output values,
 * active expression and filter names, and default graph values per primitive type. SetDefaults
 * builds the defaults both on construction and before data contract deserialization, and
 * OnValuesDeserialized then completes the loaded state. AssignFrom and Clone handle only the six
 * groups. CompareAndNotifyChanges raises one typed PropertyChanged event for each group that
 * differs from another instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// The contract name and namespace are fixed here rather than taken from the class, so the
    /// serialized form stays "ProjectSettings" in that namespace; changing either would stop data
    /// written under them from being read as this type.
    /// </summary>
    [DataContract(Name = "ProjectSettings", Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    public class ComputationSettings : IStorableSettings, ITypeSafePropertyChanged<ComputationSettingPropertyName>
    {
        /// <summary>
        /// Data contract deserialization does not run this constructor, which is why the same
        /// SetDefaults is also hooked as the OnDeserializing callback.
        /// </summary>
        public ComputationSettings()
        {
            SetDefaults(new StreamingContext());
        }

        /// <summary>
        /// ExpandableObjectConverter lets a property grid expand the group into its own editable
        /// properties; the same pattern repeats for the other five groups.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "correlationParameters")]
        [LocalizedDescription(ResourceType.Settings, "correlationParametersDesc")]
        [TypeConverter(typeof (ExpandableObjectConverter))]
        public CorrelationParameters CorrelationParameters { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "widthMeasurementParameters")]
        [LocalizedDescription(ResourceType.Settings, "widthMeasurementParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public WidthMeasurementParameters WidthMeasurementParameters { get; set; }

        /// <summary>
        /// The stored member name CalibrationGridParameters differs from the property name, and
        /// CompareAndNotifyChanges reports this group under the matching CalibrationGridParameters
        /// value, so renaming the property alone changes neither.
        /// </summary>
        [DataMember(Name = "CalibrationGridParameters")]
        [LocalizedDisplayName(ResourceType.Settings, "calibrationParameters")]
        [LocalizedDescription(ResourceType.Settings, "calibrationParametersDesc")]
        [TypeConverter(typeof (ExpandableObjectConverter))]
        public CalibrationParameters CalibrationParameters { get; set; }

        /// <summary>
        /// Stored as AreaMeasurementParameters, so the property can be renamed without breaking
        /// loading as long as this Name stays.
        /// </summary>
        [DataMember(Name = "AreaMeasurementParameters")]
        [LocalizedDisplayName(ResourceType.Settings, "fullFieldMeasurementParameters")]
        [LocalizedDescription(ResourceType.Settings, "fullFieldMeasurementParametersDesc")]
        [TypeConverter(typeof (ExpandableObjectConverter))]
        public FullFieldMeasurementParameters FullFieldMeasurementParameters { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "markerDetectionParameters")]
        [LocalizedDescription(ResourceType.Settings, "markerDetectionParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public MarkerDetectionParameters MarkerDetectionParameters { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "pointFilteringParameters")]
        [LocalizedDescription(ResourceType.Settings, "pointFilteringParametersDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public PointFilteringParameters PointFilteringParameters { get; set; }

        /// <summary>
        /// Hidden from the property grid and skipped by XmlSerializer, but still written and read
        /// by the data contract serializer.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        [XmlIgnore]
        public LiveTestParameters LiveTestParameters { get; set; }

        /// <remarks>Not visible to end users at all.</remarks>
        [Browsable(false)]
        [DataMember]
        [XmlIgnore]
        public IOServiceOutputValuesStorage IOServiceOutputValuesStorage { get; set; }

        /// <summary>
        /// Compares names case-insensitively, so "Abc" and "abc" count as one entry; the set is not
        /// a data member itself and reaches storage only through ActiveExpressionNamesAccessor.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public HashSet<string> ActiveExpressionNames { get; private set; }

        /// <summary>
        /// Private bridge that lets the data contract serializer store the set as a plain string
        /// array.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        [XmlIgnore]
        string[] ActiveExpressionNamesAccessor
        {
            // Returns a new array, so changes to it don't reach the set.
            get { return ActiveExpressionNames.ToArray(); }
            // Rebuilds the set with the ordinal case-insensitive comparer; names differing only in
            // case, such as "Abc" then "ABC", collapse to the first one. A null array makes the
            // HashSet constructor throw ArgumentNullException.
            set { ActiveExpressionNames = new HashSet<string>(value, StringComparer.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Same case-insensitive rule as ActiveExpressionNames, persisted through its own accessor.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public HashSet<string> ActiveFilterNames { get; private set; }

        [Browsable(false)]
        [DataMember]
        [XmlIgnore]
        string[] ActiveFilterNamesAccessor
        {
            get { return ActiveFilterNames.ToArray(); }
            // SetDefaults passes an empty array here, so the set exists before any stored values
            // replace it.
            set { ActiveFilterNames = new HashSet<string>(value, StringComparer.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Maps each primitive type to the graph values shown for it by default; an empty array
        /// means none. Loading replaces the dictionary as a whole, so types absent from stored data
        /// are filled in by OnValuesDeserialized.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        [XmlIgnore]
        public Dictionary<PrimitiveType, GraphDataValueType[]> DefaultPrimitiveGraphData { get; set; }

        /// <summary>
        /// Runs from the constructor and, as the OnDeserializing callback, before stored members
        /// are read, so any member missing from the data keeps the value set here.
        /// </summary>
        [OnDeserializing]
        void SetDefaults(StreamingContext context)
        {
            CorrelationParameters = new CorrelationParameters();
            WidthMeasurementParameters = new WidthMeasurementParameters();
            CalibrationParameters = new CalibrationParameters();
            FullFieldMeasurementParameters = new FullFieldMeasurementParameters();
            MarkerDetectionParameters = new MarkerDetectionParameters();
            PointFilteringParameters = new PointFilteringParameters();
            LiveTestParameters = new LiveTestParameters();
            IOServiceOutputValuesStorage = new IOServiceOutputValuesStorage();
            // Going through the accessors gives both sets the case-insensitive comparer.
            ActiveExpressionNamesAccessor = new string[0];
            ActiveFilterNamesAccessor = new string[0];

            // Keep this table matching the entries in OnValuesDeserialized: a primitive type
            // listed only here gets no default in loaded settings whose stored dictionary lacks
            // it.
            DefaultPrimitiveGraphData = new Dictionary<PrimitiveType, GraphDataValueType[]>
            {
                {PrimitiveType.PointProbe, new[] {GraphDataValueType.DisplacementEuclidean}},
                {PrimitiveType.RigidPlaneProbe, new GraphDataValueType[0]},
                {PrimitiveType.CalibrationProbe, new[] {GraphDataValueType.DisplacementEuclidean}},
                {PrimitiveType.LineProbe, new[] {GraphDataValueType.LengthEuclidean, GraphDataValueType.LengthExtensionPercentage}},
                {PrimitiveType.ChainProbe, new[] {GraphDataValueType.LengthEuclidean, GraphDataValueType.LengthExtensionPercentage}},
                {PrimitiveType.PolylineProbe, new[] {GraphDataValueType.LengthEuclidean, GraphDataValueType.LengthExtensionPercentage}},
                {PrimitiveType.ForceGauge, new[] {GraphDataValueType.Force}},
                {PrimitiveType.StrainGauge, new[] {GraphDataValueType.StrainE1, GraphDataValueType.StrainE2}},
                {PrimitiveType.NeckGauge, new[] {GraphDataValueType.WidthExtensionPercentage}},
                {PrimitiveType.Surface, new GraphDataValueType[0]},
                {
                    PrimitiveType.GridArea,
                    new[]
                    {
                        GraphDataValueType.DisplacementInX,
                        GraphDataValueType.DisplacementInY,
                        GraphDataValueType.StrainE1,
                        GraphDataValueType.StrainE2,
                    }
                },
                {
                    PrimitiveType.PivField,
                    new[]
                    {
                        GraphDataValueType.DisplacementEuclidean,
                        GraphDataValueType.DisplacementInX,
                        GraphDataValueType.DisplacementInY,
                    }
                },
                {PrimitiveType.PointGroup, new[] {GraphDataValueType.DisplacementEuclidean}},
                {PrimitiveType.CrackProbe, new[] {GraphDataValueType.LengthInX}},
                {PrimitiveType.CrackDetectionConstraint, new GraphDataValueType[0]},
            };
        }

        /// <summary>
        /// Raised only by CompareAndNotifyChanges, with the enum value naming the group that
        /// differs.
        /// </summary>
        public event TypeSafePropertyChangedEventHandler<ComputationSettingPropertyName> PropertyChanged;

        /// <summary>
        /// Runs once the whole object has been read, when the stored dictionary has already
        /// replaced the default one.
        /// </summary>
        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            IOServiceOutputValuesStorage.SetValuesOnDeserialized();
            // Each call gives one primitive type the same value SetDefaults uses.
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.PointProbe, new[] {GraphDataValueType.DisplacementEuclidean});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.RigidPlaneProbe, new GraphDataValueType[0]);
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.CalibrationProbe, new[] {GraphDataValueType.DisplacementEuclidean});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.LineProbe, new[] {GraphDataValueType.LengthEuclidean, GraphDataValueType.LengthExtensionPercentage});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.ChainProbe, new[] {GraphDataValueType.LengthEuclidean, GraphDataValueType.LengthExtensionPercentage});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.PolylineProbe, new[] {GraphDataValueType.LengthEuclidean, GraphDataValueType.LengthExtensionPercentage});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.ForceGauge, new[] {GraphDataValueType.Force});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.StrainGauge, new[] {GraphDataValueType.StrainE1, GraphDataValueType.StrainE2});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.NeckGauge, new[] {GraphDataValueType.WidthExtensionPercentage});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.Surface, new GraphDataValueType[0]);
            DefaultPrimitiveGraphData.AddIfMissing(
                PrimitiveType.GridArea,
                new[]
                {
                    GraphDataValueType.DisplacementInX,
                    GraphDataValueType.DisplacementInY,
                    GraphDataValueType.StrainE1,
                    GraphDataValueType.StrainE2,
                });
            DefaultPrimitiveGraphData.AddIfMissing(
                PrimitiveType.PivField,
                new[]
                {
                    GraphDataValueType.DisplacementEuclidean,
                    GraphDataValueType.DisplacementInX,
                    GraphDataValueType.DisplacementInY,
                });
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.PointGroup, new[] {GraphDataValueType.DisplacementEuclidean});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.CrackProbe, new[] {GraphDataValueType.LengthInX});
            DefaultPrimitiveGraphData.AddIfMissing(PrimitiveType.CrackDetectionConstraint, new GraphDataValueType[0]);
        }

        /// <summary>
        /// Copies only the six group references, not clones, so both objects share the same group
        /// instances afterwards; hidden members stay as they were and no PropertyChanged is raised.
        /// A null src throws NullReferenceException.
        /// </summary>
        public void AssignFrom(ComputationSettings src)
        {
            CorrelationParameters = src.CorrelationParameters;
            WidthMeasurementParameters = src.WidthMeasurementParameters;
            CalibrationParameters = src.CalibrationParameters;
            FullFieldMeasurementParameters = src.FullFieldMeasurementParameters;
            MarkerDetectionParameters = src.MarkerDetectionParameters;
            PointFilteringParameters = src.PointFilteringParameters;
        }

        /// <summary>
        /// Only the six groups are cloned; the new instance's live test values, I/O output storage,
        /// active name sets and default graph table are fresh defaults from the constructor, not
        /// copies of this object's.
        /// </summary>
        public IStorableSettings Clone()
        {
            return new ComputationSettings
            {
                CorrelationParameters = (CorrelationParameters) CorrelationParameters.Clone(),
                WidthMeasurementParameters = (WidthMeasurementParameters) WidthMeasurementParameters.Clone(),
                CalibrationParameters = (CalibrationParameters) CalibrationParameters.Clone(),
                FullFieldMeasurementParameters = (FullFieldMeasurementParameters) FullFieldMeasurementParameters.Clone(),
                MarkerDetectionParameters = (MarkerDetectionParameters) MarkerDetectionParameters.Clone(),
                PointFilteringParameters = (PointFilteringParameters) PointFilteringParameters.Clone(),
            };
        }

        /// <summary>
        /// Raises one event per differing group, in the order below; if only marker detection and
        /// point filtering differ, two events fire, MarkerDetectionParameters then
        /// PointFilteringParameters. Live test values, active names and graph defaults are not
        /// compared.
        /// </summary>
        public void CompareAndNotifyChanges(object other)
        {
            // The cast throws InvalidCastException for other types; only null passes it and
            // reaches the early return.
            var o = (ComputationSettings) other;
            if (o == null)
            {
                return;
            }
            if (!CorrelationParameters.Equals(o.CorrelationParameters))
            {
                PropertyChanged.SafeInvoke(this, ComputationSettingPropertyName.CorrelationParameters);
            }
            if (!WidthMeasurementParameters.Equals(o.WidthMeasurementParameters))
            {
                PropertyChanged.SafeInvoke(this, ComputationSettingPropertyName.WidthMeasurementParameters);
            }
            if (!CalibrationParameters.Equals(o.CalibrationParameters))
            {
                PropertyChanged.SafeInvoke(this, ComputationSettingPropertyName.CalibrationGridParameters);
            }
            if (!FullFieldMeasurementParameters.Equals(o.FullFieldMeasurementParameters))
            {
                PropertyChanged.SafeInvoke(this, ComputationSettingPropertyName.FullFieldMeasurementParameters);
            }
            if (!MarkerDetectionParameters.Equals(o.MarkerDetectionParameters))
            {
                PropertyChanged.SafeInvoke(this, ComputationSettingPropertyName.MarkerDetectionParameters);
            }
            if (!PointFilteringParameters.Equals(o.PointFilteringParameters))
            {
                PropertyChanged.SafeInvoke(this, ComputationSettingPropertyName.PointFilteringParameters);
            }

            // Of the hidden members, only the I/O output storage is compared, and it is reported
            // as IOServiceOutputValues.
            if (!IOServiceOutputValuesStorage.Equals(o.IOServiceOutputValuesStorage))
            {
                PropertyChanged.SafeInvoke(this, ComputationSettingPropertyName.IOServiceOutputValues);
            }
        }



    }
}
