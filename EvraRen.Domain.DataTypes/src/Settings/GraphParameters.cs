using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// Stored through DataContract, so only fields and properties marked DataMember are saved; the
    /// validated backing fields carry the stable member names used in saved files.
    /// </summary>
    [DataContract]
    public class GraphParameters : MemberwiseEqualityAndClonableObject, IReadOnlyGraphParameters
    {
        /// <summary>
        /// The wire name differs from the field name, so renaming the field leaves saved files
        /// readable as long as Name stays the same.
        /// </summary>
        [DataMember(Name = "HistorySize")]
        private int _historySize;

        [DataMember(Name = "HighQualityPointCount")]
        private int _highQualityPointCount;

        [DataMember(Name = "LineThickness")]
        private int _lineThickness;

        /// <summary>
        /// The field name is misspelt but the saved name comes from Name, so correcting the field
        /// would not change the file format.
        /// </summary>
        [DataMember(Name = "NumberOfDecimalPlacesInScale")]
        private int _numberOfDecimaPlacesInScale;

        public GraphParameters()
        {
            // The constructor reuses the deserialization defaults so new and loaded objects begin
            // from the same values.
            SetDefaults(new StreamingContext());
        }

        [LocalizedDisplayName(ResourceType.Settings, "historySize")]
        [LocalizedDescription(ResourceType.Settings, "historySizeDesc")]
        public int HistorySize
        {
            get { return this._historySize; }
            set
            {
                // Zero is rejected as well as negative numbers, so a history always holds at least
                // one entry.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(Properties.Settings.historySize, Properties.Settings.valueLargerThanZeroMsg);
                }
                this._historySize = value;
            }
        }
        
        /// <summary>
        /// Returns the maximum number of points "drawn" in line series representing test signal data.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "highQualityPointCnt")]
        [LocalizedDescription(ResourceType.Settings, "highQualityPointCntDesc")]
        public int HighQualityPointCount
        {
            get { return this._highQualityPointCount; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(Properties.Settings.highQualityPointCnt, Properties.Settings.valueLargerThanZeroMsg);
                }
                this._highQualityPointCount = value;
            }
        }

        [LocalizedDisplayName(ResourceType.Settings, "lineThickness")]
        [LocalizedDescription(ResourceType.Settings, "lineTinckenssDesc")]
        public int LineThickness
        {
            get { return this._lineThickness; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(Properties.Settings.lineThickness, Properties.Settings.valueLargerThanZeroMsg);
                }
                this._lineThickness = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of series to use when creating a new graph series.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public SeriesType SeriesType { get; set; }

        [DataMember]
        [Browsable(false)]
        public bool ShowMarkers { get; set; }

        [DataMember]
        [Browsable(false)]
        public bool AdjustAxisRanges { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "numberOfDecimalPlacesInScale")]
        [LocalizedDescription(ResourceType.Settings, "numberOfDecimalPlacesInScaleDesc")]
        public int NumberOfDecimalPlacesInScale
        {
            get { return this._numberOfDecimaPlacesInScale; }
            set
            {
                // This rejects zero, so the scale always shows at least one decimal place even
                // though zero decimals could otherwise be meaningful.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(Properties.Settings.numberOfDecimalPlacesInScale, Properties.Settings.valueLargerThanZeroMsg);
                }
                this._numberOfDecimaPlacesInScale = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to use super exponential format (SEF) for non-zero axis tick values that are smaller
        /// than the smallest decimal place representation with the given number of decimal places for label representation.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "useSuperExponentialFormat")]
        [LocalizedDescription(ResourceType.Settings, "useSuperExponentialFormatDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool UseSuperExponentialFormat { get; set; }

        /// <summary>
        /// Gets or sets whether to use exact number of decimal places, meaning to replace e.g. 0.0500 in favor of 0.0500000
        /// if 7 decimal places have been configured in "NumberOfDecimalPlacesInScale". This greatly impacts Y axis label padding
        /// on graphs that exhibit high variance in magnitude of displayed values. When set to False, no padding will occur.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "useExactNumberOfDecimalPlacesInScale")]
        [LocalizedDescription(ResourceType.Settings, "useExactNumberOfDecimalPlacesInScaleDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool UseExactNumberOfDecimalPlacesInScale { get; set; }

        /// <summary>
        /// Gets or sets the minimum poisson ratio to be shown by the poisson/Plastic Strain Ratio graph.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "poissonRatioMin")]
        [LocalizedDescription(ResourceType.Settings, "poissonRatioMinDesc")]
        public double PoissonRatioMin { get; set; }

        /// <summary>
        /// Gets or sets the maximum poisson ratio to be shown by the poisson/Plastic Strain Ratio graph.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "poissonRatioMax")]
        [LocalizedDescription(ResourceType.Settings, "poissonRatioMaxDesc")]
        public double PoissonRatioMax { get; set; }

        /// <summary>
        /// Gets or sets the minimum plastic strain ratio to be shown by the Poisson/Plastic Strain Ratio graph.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "plasticStrainRatioMin")]
        [LocalizedDescription(ResourceType.Settings, "plasticStrainRatioMinDesc")]
        public double PlasticStrainRatioMin { get; set; }

        /// <summary>
        /// Gets or sets the maximum plastic strain ratio to be shown by the Poisson/Plastic Strain Ratio graph.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "plasticStrainRatioMax")]
        [LocalizedDescription(ResourceType.Settings, "plasticStrainRatioMaxDesc")]
        public double PlasticStrainRatioMax { get; set; }

        /// <summary>
        /// The data contract serializer does not run constructors, so this fills defaults before
        /// stored values are applied; members missing from older files keep these values.
        /// </summary>
        [OnDeserializing]
        void SetDefaults(StreamingContext context)
        {
            // Defaults go through the setters, so any default must satisfy the greater-than-zero
            // checks or the constructor and deserialization throw.
            this.HistorySize = 1000;
            this.HighQualityPointCount = 50000;
            this.LineThickness = 3;
            this.SeriesType = SeriesType.Line;
            this.NumberOfDecimalPlacesInScale = 4;
            // Minimum ratios are left unset, so they default to 0, which gives ranges of 0 to 0.5
            // for Poisson and 0 to 10 for plastic strain.
            this.PoissonRatioMax = 0.5D;
            this.PlasticStrainRatioMax = 10;
        }

        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            // A stored enum value that is now marked obsolete is replaced with Line so old files
            // still open with a usable series type.
            if (SeriesType.IsEnumObsolete())
                SeriesType = SeriesType.Line;
        }
    }
}
