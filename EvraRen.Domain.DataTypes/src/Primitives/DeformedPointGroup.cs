using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;
using EvraRen.Utilities.Windows;
using System.Runtime.Serialization;
using System;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "PG")]
    public sealed class DeformedPointGroup : DeformedPrimitiveBase, IPointGroup
    {
        #region Private fields
        [DataMember(Name = "IPS")]   // "IsPositionSet"
        private bool _isPositionSet;
        [DataMember(Name = "Pts", IsRequired = true)]   // "Points"
        private DoublePoint[] _points;
        [DataMember(Name = "Pos")]   // "Position"
        private DoublePoint _position;
        #endregion

        #region Constructors
        public DeformedPointGroup(ReferencePointGroup refProbe, DeformedPrimitiveCategory primitiveCategory)
        {
            if (primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive)
            {
                _points = refProbe.Points.ToArray();
            }
            else
            {
                _points = new DoublePoint[refProbe.Points.Count];
            }
            Values = new TableOfAverages();
        }
        #endregion

        #region Public properties
        public double? AngleRadians { get; set; }

        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.PointGroup;
            }
        }

        [DataMember]
        public TableOfAverages Values { get; set; }
        #endregion

        #region IPointGroup interface implementation
        public IReadOnlyList<DoublePoint> Points
        {
            get
            {
                return _points;
            }
        }

        public DoublePoint Position
        {
            get
            {
                if (_isPositionSet)
                {
                    return _position;
                }
                _position = Points.Count > 0 ? Points.Average() : DoublePoint.Invalid;
                return _position;
            }
            set
            {
                _isPositionSet = true;
                _position = value;
            }
        }

        public override bool IsValid
        {
            get
            {
                return Position.IsValid;
            }
        }
        #endregion

        #region Internal methods
        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            var refPointGroupInfo = refPrimitiveInfo as ReferencePointGroup;
            var refPointGroupData = refPrimitiveData as DeformedPointGroup;
            if (refPointGroupInfo == null || refPointGroupData == null)
            {
                throw new InvalidOperationException("Invalid reference primitive type.");
            }
            var graphData = new List<PrimitiveGraphDataUnit>();

            graphData.AddRange(PrimitiveGraphDataGeneration.GetPositionGraphDataUnits(Position, refPrimitiveInfo, refPointGroupInfo.Position, GraphDataSelectorType.None, null));
            graphData.AddRange(PrimitiveGraphDataGeneration.GetPolarPositionGraphDataUnits(Position.ToPolarDoublePoint(), refPrimitiveInfo, refPointGroupInfo.Position, GraphDataSelectorType.None, null));

            var computedTypes = graphData.Select(unit => unit.ValueType);
            foreach (var type in refPrimitiveInfo.AllSupportedGraphDataValues.Except(computedTypes))
            {
                graphData.Add(new PrimitiveGraphDataUnit(Values.Get(type), type, refPrimitiveInfo, refPointGroupInfo.Position, GraphDataSelectorType.None, null));
            }

            if (refPointGroupInfo.ArePointsIndependent)
            {
                for (var i = 0; i < Points.Count; i++)
                {
                    var point = Points[i];
                    var refPoint = refPointGroupData.Points[i];
                    PolarDoublePoint polar = point.ToPolarDoublePoint(), polarRef = refPoint.ToPolarDoublePoint();
                    string id = i.GenerateLabelFromId();

                    graphData.AddRange(PrimitiveGraphDataGeneration.GetPositionGraphDataUnits(point, refPrimitiveInfo, refPoint, GraphDataSelectorType.Point, id));
                    graphData.AddRange(PrimitiveGraphDataGeneration.GetDisplacementGraphDataUnits(point - refPoint, refPrimitiveInfo, refPoint, GraphDataSelectorType.Point, id));
                    graphData.AddRange(PrimitiveGraphDataGeneration.GetPolarPositionGraphDataUnits(polar, refPrimitiveInfo, refPoint, GraphDataSelectorType.Point, id));
                    graphData.AddRange(PrimitiveGraphDataGeneration.GetPolarDisplacementGraphDataUnits(polar - polarRef, refPrimitiveInfo, refPoint, GraphDataSelectorType.Point, id));
                }
            }
            return graphData;
        }

        internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
        {
            for (var i = 0; i < _points.Length; i++)
            {
                _points[i] = queue.Dequeue();
            }
            _isPositionSet = false;
        }

        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            foreach (var point in Points)
            {
                queue.Enqueue(point);
            }
        }

        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            for (var i = 0; i < _points.Length; i++)
            {
                _points[i] = queue.Dequeue();
            }
            _isPositionSet = false;
        }
        #endregion

        #region Serialization methods
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            if (Values == null)
            {
                Values = new TableOfAverages();
            }
        }
        #endregion
    }
}
