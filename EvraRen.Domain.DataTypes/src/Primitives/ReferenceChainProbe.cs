using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;


namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "ChainProbe")]
    public sealed class ReferenceChainProbe : DecorableReferencePrimitive<ReferenceChainProbe>, IReferenceChain, IStressableLine
    {
        #region Constants
        private const int DefaultNumberOfDividers = 6;
        #endregion

        #region Private fields
        [DataMember(Name = "AveragingThreshold", EmitDefaultValue = false)]
        private double? _averagingThreshold;
        [DataMember(Name = "CrossSectionArea", EmitDefaultValue = false)]
        private double _crossSectionArea;
        [DataMember(Name = "ExtendedGaugeMeasured")]
        private bool _extendedGaugeMeasured;
        [DataMember(Name = "GaugeSpan")]
        private int _gaugeSpan;
        [DataMember(Name = "OriginalGaugeLength")]
        private double _originalGaugeLength;
        #endregion

        #region Constructors
        internal ReferenceChainProbe(DoublePoint startPos, DoublePoint endPos)
        {
            Line = new DoubleLine(startPos, endPos);
            Dividers = new DoublePoint[DefaultNumberOfDividers];
        }

        internal ReferenceChainProbe(ReferenceChainProbe primitiveToDecorate)
            : base(primitiveToDecorate)
        {
            Line = primitiveToDecorate.Line;
            Dividers = new DoublePoint[primitiveToDecorate.Dividers.Length];
        }
        #endregion

        #region Public properties
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.ChainProbe;
            }
        }

        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
        {
            get
            {
                return SupportedGraphDataValueTypes3D;
            }
        }

        public override GraphDataValueType[] SupportedGraphDataValueTypes3D
        {
            get
            {
                return GraphDataValueTypeExtensions.Lengths
                    .Concat(GraphDataValueTypeExtensions.LengthChanges)
                    .Concat(new[] { GraphDataValueType.Stress, GraphDataValueType.TrueStress })
                    .OrderBy(item => item)
                    .ToArray();
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public DoubleLine Line { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public DoublePoint[] Dividers { get; set; }
        public int SelectedGaugeId
        {
            get
            {
                return (Dividers.Length - GaugeSpan) / 2;
            }
        }
        public int SelectedExtendedGaugeId
        {
            get
            {
                if (!ExtendedGaugeMeasured)
                {
                    return -1;
                }
                return (Dividers.Length - GaugeSpan * 2) / 2;
            }
        }

        public double OriginalGaugeLength
        {
            get
            {
                return CommonSource._originalGaugeLength;
            }

            internal set
            {
                CommonSource._originalGaugeLength = value;
            }
        }

        public int GaugeSpan
        {
            get
            {
                return CommonSource._gaugeSpan;
            }
            private set
            {
                CommonSource._gaugeSpan = value;
            }
        }

        public bool ExtendedGaugeMeasured
        {
            get
            {
                return CommonSource._extendedGaugeMeasured;
            }

            internal set
            {
                CommonSource._extendedGaugeMeasured = value;
            }
        }
        #endregion

        #region IMultiGauge interface implementation
        public DoublePoint[] GetAllPoints()
        {
            return new[] { Line.StartPoint, Line.EndPoint }.Concat(Dividers).ToArray();
        }

        public DoubleLine[] GetGauges(int gaugeSpan)
        {
            var gauges = new DoubleLine[Dividers.Length - gaugeSpan];
            for (int i = 0; i < gauges.Length; ++i)
            {
                gauges[i] = new DoubleLine(Dividers[i], Dividers[i + gaugeSpan]);
            }
            return gauges;
        }
        #endregion

        #region Public properties
        public double? AveragingThreshold
        {
            get
            {
                return CommonSource._averagingThreshold;
            }

            internal set
            {
                CommonSource._averagingThreshold = value;
            }
        }

        public double CrossSectionArea
        {
            get
            {
                return CommonSource._crossSectionArea;
            }

            set
            {
                CommonSource._crossSectionArea = value;
            }
        }
        #endregion

        #region Serialization methods
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (Dividers == null)
            {
                Dividers = new DoublePoint[DefaultNumberOfDividers];
            }
        }
        #endregion

        #region Internal methods
        internal override void Move(DoublePoint location0, DoublePoint locationX = new DoublePoint(), DoublePoint locationY = new DoublePoint(), DoublePoint locationXY = new DoublePoint())
        {
            Line = new DoubleLine(location0, locationX);
        }

        public double AdjustParameters(double lineLengthMm, bool originalGaugeLengthFixed)
        {
            var numberOfPoints = Dividers.Length;
            var virtualGaugeLength = 0.0;
            if (originalGaugeLengthFixed && OriginalGaugeLength > 0)
            {
                var maxGaugeSpan = ExtendedGaugeMeasured ? (numberOfPoints - 1) / 2 : numberOfPoints - 1;
                var gaugeSpan = 0;
                while (gaugeSpan < maxGaugeSpan)
                {
                    gaugeSpan++;
                    virtualGaugeLength = OriginalGaugeLength / gaugeSpan * (numberOfPoints - 1);
                    if (virtualGaugeLength <= lineLengthMm)
                    {
                        break;
                    }
                }
                GaugeSpan = gaugeSpan;
            }
            else
            {
                OriginalGaugeLength = lineLengthMm / (numberOfPoints + 1);
                GaugeSpan = 1;
                virtualGaugeLength = OriginalGaugeLength * (numberOfPoints - 1);
            }
            return virtualGaugeLength;
        }
        #endregion
    }
}
