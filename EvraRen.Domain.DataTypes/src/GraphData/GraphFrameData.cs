using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>
    /// The graph data of one frame: the values of every primitive, measured quantity, expression
    /// and filter, in the order they were added. Indices into it ("compressed" = among the enabled
    /// units only) stay valid from frame to frame as long as the same series are present.
    /// </summary>
    public class GraphFrameData
    {
        private readonly List<GraphDataUnitBase> _units = new List<GraphDataUnitBase>();

        public GraphFrameData()
        {
        }

        /// <summary>
        /// The values of the primitives of a frame, each measured against its reference primitive
        /// and against its state in the reference frame.
        /// </summary>
        /// <param name="referenceInfo">The reference primitives.</param>
        /// <param name="referenceData">The primitives as computed in the reference frame.</param>
        /// <param name="data">The primitives as computed in this frame.</param>
        public GraphFrameData(ReferenceTrackedData referenceInfo, DeformedTrackedData referenceData, DeformedTrackedData data)
        {
            var referencePrimitives = referenceInfo.AllPrimitives;
            var referenceFramePrimitives = referenceData.AllPrimitives;
            var primitives = data.AllPrimitives;
            for (var i = 0; i < primitives.Count; i++)
                _units.AddRange(primitives[i].GetGraphData(referencePrimitives[i], referenceFramePrimitives[i]));
        }

        /// <summary>The values of the primitives of a frame that is its own reference.</summary>
        public GraphFrameData(ReferenceTrackedData referenceInfo, DeformedTrackedData data) : this(referenceInfo, data, data)
        {
        }

        public void Merge(GraphFrameData other)
        {
            _units.AddRange(other._units);
        }

        public void Merge(IEnumerable<GraphDataUnitBase> units)
        {
            _units.AddRange(units);
        }

        /// <summary>
        /// Takes the units of the other frame that hold a value: each replaces this frame's unit of
        /// the same series, or is added. Units without a value in the other frame keep the last
        /// known one here.
        /// </summary>
        public void Update(GraphFrameData other)
        {
            foreach (var unit in other._units.Where(item => item.DataValue.HasValue))
            {
                var index = _units.FindIndex(item => item.SeriesIdentifier == unit.SeriesIdentifier);
                if (index >= 0)
                    _units[index] = unit;
                else
                    _units.Add(unit);
            }
        }

        /// <summary>A copy whose list of units can change apart from this one (the units are shared).</summary>
        public GraphFrameData Clone()
        {
            var clone = new GraphFrameData();
            clone._units.AddRange(_units);
            return clone;
        }

        public GraphDataUnitBase[] GetAllEnabledGraphDataUnits()
        {
            return _units.Where(item => item.Enabled).ToArray();
        }

        /// <summary>The enabled units of a physical unit whose category is among the given ones.</summary>
        public GraphDataUnitBase[] GetEnabledGraphDataUnits(GraphPhysicalUnit unit, GraphDataCategoryType category)
        {
            return _units.Where(item => item.Enabled && item.PhysicalUnit == unit && (item.Category & category) != 0).ToArray();
        }

        /// <summary>The (compressed) indices of <see cref="GetEnabledGraphDataUnits(GraphPhysicalUnit, GraphDataCategoryType)"/>.</summary>
        public int[] GetEnabledGraphDataIndices(GraphPhysicalUnit unit, GraphDataCategoryType category)
        {
            return GetAllEnabledGraphDataUnits()
                .Select((item, index) => item.PhysicalUnit == unit && (item.Category & category) != 0 ? index : -1)
                .Where(index => index >= 0)
                .ToArray();
        }

        /// <returns>The enabled unit of the series, or null.</returns>
        public GraphDataUnitBase GetEnabledGraphDataUnit(GraphDataSeriesIdentifier seriesIdentifier)
        {
            return _units.FirstOrDefault(item => item.Enabled && item.SeriesIdentifier == seriesIdentifier);
        }

        /// <returns>The enabled unit of the series shown under this name, or null.</returns>
        public GraphDataUnitBase GetEnabledGraphDataUnit(string seriesName)
        {
            return _units.FirstOrDefault(item => item.Enabled && item.SeriesName == seriesName);
        }

        public MeasuredGraphDataUnit GetMeasuredGraphDataUnit(MeasuredQuantityType type)
        {
            return _units.OfType<MeasuredGraphDataUnit>().FirstOrDefault(item => item.Type == type);
        }

        public ExpressionGraphDataUnit GetExpressionGraphDataUnit(string expressionName)
        {
            return _units.OfType<ExpressionGraphDataUnit>().FirstOrDefault(item => item.ExpressionName == expressionName);
        }

        /// <summary>
        /// The units of the named primitive (under its current name) of one value type; an empty
        /// name takes every primitive's (an extensometer calibration project holds only its
        /// calibration probe, whose units its presenter reads so).
        /// </summary>
        public PrimitiveGraphDataUnit[] GetPrimitiveGraphDataUnits(string primitiveName, GraphDataValueType valueType)
        {
            return _units.OfType<PrimitiveGraphDataUnit>()
                .Where(item => item.ValueType == valueType && (primitiveName == string.Empty || item.SourcePrimitive.Name == primitiveName))
                .ToArray();
        }

        /// <summary>
        /// The enabled series a vibration analysis can take: all but the time and frequency
        /// readings.
        /// </summary>
        public GraphDataUnitBase[] GetVibrographySourceGraphDataUnits()
        {
            return _units.Where(item => item.Enabled &&
                                        !(item is MeasuredGraphDataUnit &&
                                          (item.PhysicalUnit == GraphPhysicalUnit.Second || item.PhysicalUnit == GraphPhysicalUnit.Hertz)))
                .ToArray();
        }

        /// <param name="applyCompression">True for the index among the enabled units, false among all.</param>
        /// <param name="graphDataName">The series name as shown.</param>
        /// <returns>The index, or -1 if no such series.</returns>
        public int GetGraphDataIndex(bool applyCompression, string graphDataName)
        {
            var units = applyCompression ? _units.Where(item => item.Enabled).ToList() : _units;
            return units.FindIndex(item => item.SeriesName == graphDataName);
        }

        /// <summary>The enabled units at the given (compressed) indices; null where an index is out of range.</summary>
        public GraphDataUnitBase[] GetGraphDataUnitsByIndices(int[] indices)
        {
            var enabled = GetAllEnabledGraphDataUnits();
            return indices.Select(index => index >= 0 && index < enabled.Length ? enabled[index] : null).ToArray();
        }
    }
}
