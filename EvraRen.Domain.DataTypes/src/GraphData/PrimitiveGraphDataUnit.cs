/*
 * Wraps one graph value taken from a reference primitive, together with a series identifier. The
 * identifier is built from the primitive's default name, the value type, the selector, and the
 * unit looked up for that value type. An optional pixel point or pixel line of the source can be
 * kept for later use. Enabled combines the value types selected on the primitive with, for
 * polygonal areas, its statistical selector flags. GetDataPoint pairs a caller-supplied x with the
 * value and drops ratio values that fall outside limits read from the presentation settings.
 */
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities.DomainTools;
using System;

namespace EvraRen.Domain.DataTypes.GraphData {
    public class PrimitiveGraphDataUnit : GraphDataUnitBase {
        private readonly PrimitiveGraphDataSeriesIdentifier _identifier;
        /// <summary>
        /// Both source fields stay at their defaults unless the matching constructor sets them. A
        /// default line or point reports IsValid false.
        /// </summary>
        private readonly DoubleLine _sourceLinePx;
        private readonly DoublePoint _sourcePointPx;
        private readonly ReferencePrimitiveBase _sourcePrimitive;

        /// <summary>
        /// The value type must have an entry in ValueTypeToCategorizedUnit, because the category is
        /// read in the base call and the unit is read for the identifier.
        /// </summary>
        internal PrimitiveGraphDataUnit(double? dataValue, GraphDataValueType valueType,
            ReferencePrimitiveBase sourcePrimitive, GraphDataSelectorType selectorType = GraphDataSelectorType.None,
            string selectorDescriptor = null)
            : base(dataValue, GraphDataValueTypeExtensions.ValueTypeToCategorizedUnit[valueType].Category) {
            // The base constructor has already run, but it does not use the primitive, so the
            // check still comes before the first dereference.
            if(sourcePrimitive == null) {
                throw new ArgumentNullException("sourcePrimitive");
            }

            _identifier = new PrimitiveGraphDataSeriesIdentifier(sourcePrimitive.GetDefaultName(), valueType, GraphDataValueTypeExtensions.ValueTypeToCategorizedUnit[valueType].Unit, selectorType, selectorDescriptor);
            _sourcePrimitive = sourcePrimitive;
        }

        /// <summary>
        /// Chains to the main constructor, so the null check and the identifier apply here too.
        /// Only the point is stored; the line keeps its default.
        /// </summary>
        internal PrimitiveGraphDataUnit(double? dataValue, GraphDataValueType valueType,
            ReferencePrimitiveBase sourcePrimitive, DoublePoint sourcePointPx,
            GraphDataSelectorType selectorType = GraphDataSelectorType.None, string selectorDescriptor = null)
            : this(dataValue, valueType, sourcePrimitive, selectorType, selectorDescriptor) {
            _sourcePointPx = sourcePointPx;
        }

        internal PrimitiveGraphDataUnit(double? dataValue, GraphDataValueType valueType,
            ReferencePrimitiveBase sourcePrimitive, DoubleLine sourceLinePx,
            GraphDataSelectorType selectorType = GraphDataSelectorType.None, string selectorDescriptor = null)
            : this(dataValue, valueType, sourcePrimitive, selectorType, selectorDescriptor) {
            _sourceLinePx = sourceLinePx;
        }

        public GraphDataValueType ValueType { get { return _identifier.ValueType; } }
        internal GraphDataSelectorType SelectorType { get { return _identifier.SelectorType; } }

        public GraphDataSelectorType StatisticalSelectorType {
            get {
                // Keeps only the statistical flags of the selector. For example, Average combined
                // with a non-statistical flag yields just Average.
                return SelectorType & (GraphDataSelectorType.Average | GraphDataSelectorType.Minimum | GraphDataSelectorType.Maximum | GraphDataSelectorType.Median | GraphDataSelectorType.StandardDeviation);
            }
        }

        public ReferencePrimitiveBase SourcePrimitive { get { return _sourcePrimitive; } }
        public DoublePoint SourcePointPx { get { return _sourcePointPx; } }
        public DoubleLine SourceLinePx { get { return _sourceLinePx; } }
        public string SelectorDescription { get { return _identifier.FullSelectorDescription; } }
        public override GraphDataSeriesIdentifier SeriesIdentifier { get { return _identifier; } }

        public override bool Enabled {
            get {
                var typeIsSelected = SourcePrimitive.SelectedValueTypes.Contains(ValueType);

                var isStatisticalSelectorEnabled = true;
                // Only polygonal areas filter by selector, and the cast relies on them
                // implementing IGraphDataSelectorTypes.
                if(SourcePrimitive is ReferencePolygonalArea) {
                    var primitive = (IGraphDataSelectorTypes)SourcePrimitive;
                    // HasFlag with a zero argument returns true, so a unit without a statistical
                    // selector passes this check.
                    isStatisticalSelectorEnabled = primitive.GraphDataSelectorTypes.HasFlag(StatisticalSelectorType);
                }

                return typeIsSelected && isStatisticalSelectorEnabled;
            }
        }

        public override DoublePoint GetDataPoint(double? xValue) {
            var value = DataValue;
            // The settings are fetched on every call, even for value types that need no limits.
            var presentationSettingsService = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            switch(ValueType) {
                case GraphDataValueType.PoissonRatioXY:
                case GraphDataValueType.PoissonRatioZX:
                case GraphDataValueType.PoissonRatioZY:
                    value = InvalidateValueIfNeeded(value, presentationSettingsService.GraphParameters.PoissonRatioMin, presentationSettingsService.GraphParameters.PoissonRatioMax);
                    break;
                case GraphDataValueType.PlasticStrainRatio:
                    value = InvalidateValueIfNeeded(value, presentationSettingsService.GraphParameters.PlasticStrainRatioMin, presentationSettingsService.GraphParameters.PlasticStrainRatioMax);
                    break;
            }
            return new DoublePoint(xValue, value);
        }

        /// <summary>
        /// Both bounds are inclusive. With min 0 and max 0.5, a value of 0.5 is kept and 0.6
        /// becomes null. A null value passes through unchanged.
        /// </summary>
        private static double? InvalidateValueIfNeeded(double? value, double min, double max) {
            if(value.HasValue && (min > value.Value || max < value.Value)) {
                // if value is here and being invalidated don't return double? but null
                return null;
            }

            return value;
        }
    }
}
