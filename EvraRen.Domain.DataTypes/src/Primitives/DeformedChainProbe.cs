using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;
using EvraRen.Utilities.Windows;


namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "ChP")]
    public sealed class DeformedChainProbe : DeformedPrimitiveBase, IMultiGaugeLine, IStressComputable
    {
        #region Private fields
        [DataMember(Name = "SV")]   // "StressValues"
        private ValueNamePair[] _stressValues = new ValueNamePair[0];
        #endregion

        #region Constructors

        internal DeformedChainProbe(ReferenceChainProbe refProbe, DeformedPrimitiveCategory primitiveCategory)
        {
            if (primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive)
            {
                Line = refProbe.Line;
                Dividers = refProbe.Dividers.Select(item => item).ToArray();
            }
            else
            {
                Dividers = new DoublePoint[refProbe.Dividers.Length];
            }
            SelectedGaugeId = refProbe.SelectedGaugeId;
            SelectedExtendedGaugeId = refProbe.SelectedExtendedGaugeId;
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

        public override bool IsValid
        {
            get
            {
                return Dividers.Any(item => item.IsValid);
            }
        }

        public DoubleLine Line { get; private set; }
        [DataMember(Name = "D", EmitDefaultValue = false)]   // "Dividers"
        public DoublePoint[] Dividers { get; set; }
        [DefaultValue(-1)]
        [DataMember(Name = "SGI")]   // "SelectedGaugeId"
        public int SelectedGaugeId { get; set; }
        [DefaultValue(-1)]
        [DataMember(Name = "SEGI")]   // "SelectedExtendedGaugeId"
        public int SelectedExtendedGaugeId { get; set; }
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

        #region Public methods
        public void SetStressValues(ValueNamePair[] stressValues)
        {
            _stressValues = stressValues;
        }
        #endregion

        #region Serialization methods
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (_stressValues == null)
            {
                _stressValues = new ValueNamePair[0];
            }

            if (Dividers == null)
            {
                Dividers = new DoublePoint[0];
            }
        }
        #endregion

        #region Internal methods
        internal void Invalidate()
        {
            Line = DoubleLine.Invalid;
            for (int i = 0; i < Dividers.Length; i++)
            {
                Dividers[i] = DoublePoint.Invalid;
            }
        }

        internal void UpdateDividers(Queue<DoublePoint> queue)
        {
            for (int i = 0; i < Dividers.Length; i++)
            {
                Dividers[i] = queue.Dequeue();
            }
        }

        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            queue.Enqueue(Line.StartPoint);
            queue.Enqueue(Line.EndPoint);
            Dividers.ForEach(queue.Enqueue);
        }

        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            Line = new DoubleLine(queue.Dequeue(), queue.Dequeue());
            for (int i = 0; i < Dividers.Length; i++)
            {
                Dividers[i] = queue.Dequeue();
            }
        }

        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            var refChainProbeInfo = refPrimitiveInfo as ReferenceChainProbe;
            var chainProbeData = refPrimitiveData as DeformedChainProbe;
            if (refChainProbeInfo == null || chainProbeData == null)
            {
                throw new System.NotSupportedException("Invalid reference primitive type.");
            }
            var graphData = new List<PrimitiveGraphDataUnit>();
            AddSelectedGaugeDataUnits(graphData, refChainProbeInfo, chainProbeData, this, refChainProbeInfo.GaugeSpan, SelectedGaugeId, "L0", _stressValues);
            if (refChainProbeInfo.ExtendedGaugeMeasured)
            {
                AddSelectedGaugeDataUnits(graphData, refChainProbeInfo, chainProbeData, this, refChainProbeInfo.GaugeSpan * 2, SelectedExtendedGaugeId, "L0'", _stressValues);
            }
            return graphData;
        }

        private static void AddSelectedGaugeDataUnits(List<PrimitiveGraphDataUnit> graphData, ReferenceChainProbe refInfo, DeformedChainProbe refProbe, DeformedChainProbe defProbe, int gaugeSpan, int selectedGaugeId, string descriptor, ValueNamePair[] stressValues)
        {
            DoubleLine refGauge = refProbe.GetGauges(gaugeSpan).First();
            DoublePoint refVec = refGauge.Vector;
            DoubleLine[] defGauges = defProbe.GetGauges(gaugeSpan);
            DoublePoint selectedDefGauge = selectedGaugeId == -1 ? DoublePoint.Invalid : defGauges[selectedGaugeId].Vector;

            if (refInfo.AveragingThreshold != null)
            {
                var validGauges = defGauges.Where(gauge => gauge.IsValid).ToArray();
                if (validGauges.Length > 0)
                {
                    DoublePoint average = validGauges.Aggregate(new DoublePoint(0, 0, 0), (sum, gauge) => sum + gauge.Vector) / validGauges.Length;
                    var change = (average.NullableLength - refVec.NullableLength) / refVec.NullableLength * 100;    //change in %
                    if (refInfo.AveragingThreshold >= change)
                    {
                        selectedDefGauge = average;
                    }
                }
            }

            graphData.AddRange(PrimitiveGraphDataGeneration.GetLineGraphDataUnits(
                selectedDefGauge, refVec, refInfo, refInfo.Line, GraphDataSelectorType.LongestGauge, descriptor));

            graphData.AddRange(PrimitiveGraphDataGeneration.GetStressGraphDataUnits(stressValues, selectedDefGauge, refVec,
                refInfo, refInfo.Line, GraphDataSelectorType.LongestGauge, descriptor));
        }
        #endregion
    }
}
