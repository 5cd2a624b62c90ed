/*
 * Builds the graph data units reported for a measured primitive. For points, lines, widths and
 * stress, each requested GraphDataValueType is paired with its value and tagged with the source
 * primitive, its pixel geometry, a selector type and a descriptor. Point and line vectors are
 * passed as IGraphDataProvider to the two generic helpers, which ask them for each type in a fixed
 * type list. Line and stress measures also add derived values computed here from the deformed and
 * reference vectors. These share the stretch ratio from GetStressStrainLambda for true strain and
 * true stress. Nullable arithmetic carries missing lengths through as null values rather than
 * errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Primitives
{
    internal static class PrimitiveGraphDataGeneration
    {
        #region Generic

        /// <summary>
        /// Maps each type in typesToGet, in order, to one unit holding
        /// value.GetGraphDataValue(type), all tagged with the same primitive, pixel point, selector
        /// type and descriptor; the result has as many units as typesToGet.
        /// </summary>
        private static ICollection<PrimitiveGraphDataUnit> GetPointGraphDataUnits(IGraphDataProvider value,
                                                                                  GraphDataValueType[] typesToGet,
                                                                                  ReferencePrimitiveBase sourcePrimitive, DoublePoint sourcePointPx,
                                                                                  GraphDataSelectorType selectorType =
                                                                                      GraphDataSelectorType.None, string selectorDescriptor = null)
        {
            return typesToGet
                .Select(graphType
                            => new PrimitiveGraphDataUnit(value.GetGraphDataValue(graphType), graphType,
                                                          sourcePrimitive, sourcePointPx,
                                                          selectorType, selectorDescriptor))
                .ToArray();
        }

        /// <summary>
        /// Line counterpart of GetPointGraphDataUnits: the mapping is identical, but the units are
        /// anchored to a pixel line instead of a pixel point.
        /// </summary>
        private static ICollection<PrimitiveGraphDataUnit> GetLineGraphDataUnits(IGraphDataProvider value,
                                                                                 GraphDataValueType[] typesToGet,
                                                                                 ReferencePrimitiveBase sourcePrimitive, DoubleLine sourceLinePx,
                                                                                 GraphDataSelectorType selectorType =
                                                                                     GraphDataSelectorType.None, string selectorDescriptor = null)
        {
            return typesToGet
                .Select(graphType
                            => new PrimitiveGraphDataUnit(value.GetGraphDataValue(graphType), graphType,
                                                          sourcePrimitive, sourceLinePx, selectorType, selectorDescriptor))
                .ToArray();
        }

        #endregion

        #region Position

        /// <summary>
        /// Reports a Cartesian position as one unit per type in the Positions list, via the point
        /// helper.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetPositionGraphDataUnits(DoublePoint position,
                                                                                      ReferencePrimitiveBase
                                                                                          sourcePrimitive,
                                                                                      DoublePoint sourcePointPx,
                                                                                      GraphDataSelectorType selectorType =
                                                                                          GraphDataSelectorType.None, string selectorDescriptor = null)
        {
            return GetPointGraphDataUnits(position,
                                          GraphDataValueTypeExtensions.Positions,
                                          sourcePrimitive, sourcePointPx, selectorType, selectorDescriptor);
        }

        /// <summary>
        /// Polar variant of the position units, using the PolarPositions type list.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetPolarPositionGraphDataUnits(PolarDoublePoint position,
                                                                                      ReferencePrimitiveBase
                                                                                          sourcePrimitive,
                                                                                      DoublePoint sourcePointPx,
                                                                                      GraphDataSelectorType selectorType =
                                                                                          GraphDataSelectorType.None, string selectorDescriptor = null)
        {
            return GetPointGraphDataUnits(position,
                                          GraphDataValueTypeExtensions.PolarPositions,
                                          sourcePrimitive, sourcePointPx, selectorType, selectorDescriptor);
        }

        #endregion

        #region Displacement

        /// <summary>
        /// Displacement units use the same point helper and differ from position units only in the
        /// type list, so the caller decides whether the vector passed is a displacement.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetDisplacementGraphDataUnits(DoublePoint displacement,
                                                                                          ReferencePrimitiveBase
                                                                                              sourcePrimitive,
                                                                                          DoublePoint sourcePointPx,
                                                                                          GraphDataSelectorType
                                                                                              selectorType =
                                                                                              GraphDataSelectorType
                                                                                                  .None, string selectorDescriptor = null)
        {
            return GetPointGraphDataUnits(displacement,
                                          GraphDataValueTypeExtensions.Displacements,
                                          sourcePrimitive, sourcePointPx, selectorType, selectorDescriptor);
        }

        /// <summary>
        /// Polar displacement units, drawn from the PolarDisplacements type list.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetPolarDisplacementGraphDataUnits(PolarDoublePoint displacement,
                                                                                          ReferencePrimitiveBase
                                                                                              sourcePrimitive,
                                                                                          DoublePoint sourcePointPx,
                                                                                          GraphDataSelectorType
                                                                                              selectorType =
                                                                                              GraphDataSelectorType
                                                                                                  .None, string selectorDescriptor = null)
        {
            return GetPointGraphDataUnits(displacement,
                                          GraphDataValueTypeExtensions.PolarDisplacements,
                                          sourcePrimitive, sourcePointPx, selectorType, selectorDescriptor);
        }

        #endregion

        #region Length

        /// <summary>
        /// Produces every length measure for a line vector compared with its reference vector, in
        /// this order: the vector's own length types, per-axis changes, extension as a difference
        /// and as a percentage, and true strain. With lengths 12 and 10, the extension is 2 and the
        /// percentage 20; the stretch ratio is 1.2, so the true strain is 100*ln(1.2), about 18.23.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetLineGraphDataUnits(this DoublePoint lineVector, DoublePoint referenceLineVector,
                                                                                        ReferencePrimitiveBase
                                                                                            sourcePrimitive, DoubleLine
                                                                                        sourceLinePx,
                                                                                        GraphDataSelectorType
                                                                                            selectorType =
                                                                                            GraphDataSelectorType.None, string selectorDescriptor = null)
        {
            // Axis-aligned changes subtract the results of GetElementwiseAbs on the two vectors,
            // so the sign of each component does not affect the change reported for that axis.
            var changeLinesV = lineVector.GetElementwiseAbs() - referenceLineVector.GetElementwiseAbs();

            // NullableLength is nullable, so a missing length on either side makes the extension,
            // the percentage and the ratio null.
            var extensionmm = (lineVector.NullableLength - referenceLineVector.NullableLength);
            const double pct = 100;
            // A zero reference length follows double division rules and gives infinity or NaN
            // rather than an exception.
            var extensionpct = (extensionmm/referenceLineVector.NullableLength)*pct;
            var logstrain = GetStressStrainLambda(lineVector, referenceLineVector);

            // The logarithm is taken only for a positive ratio. A ratio of zero or below, such as
            // from a line shrunk to zero length, would give -Infinity or NaN, so it is reported as
            // null instead.
            var lnstr =   logstrain.HasValue && (logstrain.Value > 0 ) ? (double?)(100 * Math.Log(logstrain.Value)) : null;

            // The provider-based overload is chosen here because the second argument is a type
            // list, not a reference vector; the single derived units follow the typed ones.
            var res =
                GetLineGraphDataUnits(lineVector, GraphDataValueTypeExtensions.Lengths, sourcePrimitive, sourceLinePx, selectorType,
                                      selectorDescriptor)
                    .Concat(GetLineGraphDataUnits(changeLinesV,
                                                  GraphDataValueTypeExtensions.LengthAxisAlignedAbsoluteChanges,
                                                  sourcePrimitive, sourceLinePx, selectorType, selectorDescriptor))
                    .ConcatOne(new PrimitiveGraphDataUnit(extensionmm,
                                                          GraphDataValueType.LengthExtensionMm,
                                                          sourcePrimitive, sourceLinePx,
                                                          selectorType, selectorDescriptor))
                    .ConcatOne(new PrimitiveGraphDataUnit(extensionpct,
                                                          GraphDataValueType.LengthExtensionPercentage,
                                                          sourcePrimitive, sourceLinePx, selectorType,
                                                          selectorDescriptor))
                    .ConcatOne(new PrimitiveGraphDataUnit(lnstr, 
                                                          GraphDataValueType.TrueStrain, 
                                                          sourcePrimitive, sourceLinePx, 
                                                          selectorType, selectorDescriptor))
                    .ToArray();

            return res;
        }

        /// <summary>
        /// Polar counterpart of the length units, reporting only the polar length types and their
        /// per-component changes; no extension, percentage or true strain is computed for polar
        /// vectors.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetPolarLineGraphDataUnits(PolarDoublePoint lineVector, PolarDoublePoint referenceLineVector,
                                                                                 ReferencePrimitiveBase
                                                                                     sourcePrimitive, DoubleLine sourceLinePx,
                                                                                 GraphDataSelectorType
                                                                                     selectorType =
                                                                                     GraphDataSelectorType.None, 
                                                                                 string selectorDescriptor = null)
        {
            // Per-component change uses the same subtraction of GetElementwiseAbs results as the
            // Cartesian case.
            var changeLinesV = lineVector.GetElementwiseAbs() - referenceLineVector.GetElementwiseAbs();

            var res =
                GetLineGraphDataUnits(lineVector, GraphDataValueTypeExtensions.PolarLengths, sourcePrimitive, 
                                      sourceLinePx, selectorType, selectorDescriptor)
                    .Concat(GetLineGraphDataUnits(changeLinesV,
                                                  GraphDataValueTypeExtensions.PolarLengthChanges,
                                                  sourcePrimitive, sourceLinePx, 
                                                  selectorType, selectorDescriptor))
                    .ToArray();

            return res;
        }

        #endregion

        #region Width

        /// <summary>
        /// Width measures for a width vector against its reference: the width types, the change in
        /// length, and that change as a percentage of the reference, so widths 5 and 4 give 1 and
        /// 25. Unlike lengths, no axis changes or true strain are added.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetWidthGraphDataUnits(DoublePoint widthVector, DoublePoint referenceWidthVector,
                                                                                        ReferencePrimitiveBase
                                                                                            sourcePrimitive, DoubleLine
                                                                                        sourceWidthPx,
                                                                                        GraphDataSelectorType
                                                                                            selectorType =
                                                                                            GraphDataSelectorType.None, string selectorDescriptor = null)
        {
            // Same nullable difference as for lengths; a null length on either side makes both
            // change values null.
            var changeWidthV = widthVector.NullableLength - referenceWidthVector.NullableLength;
            const double pct = 100;

            var extensionpct = (changeWidthV/referenceWidthVector.NullableLength)*pct;

            var res =
                GetLineGraphDataUnits(widthVector, GraphDataValueTypeExtensions.Widths, sourcePrimitive, sourceWidthPx, selectorType,
                                      selectorDescriptor)
                    .ConcatOne(new PrimitiveGraphDataUnit(changeWidthV,
                                                          GraphDataValueType.WidthExtensionMm,
                                                          sourcePrimitive, sourceWidthPx,
                                                          selectorType, selectorDescriptor))
                    .ConcatOne(new PrimitiveGraphDataUnit(extensionpct,
                                                          GraphDataValueType.WidthExtensionPercentage,
                                                          sourcePrimitive, sourceWidthPx, selectorType,
                                                          selectorDescriptor))
                    .ToArray();

            return res;
        }

        /// <summary>
        /// Polar widths report only the PolarWidths types; with no reference vector there are no
        /// change values.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetPolarWidthGraphDataUnits(PolarDoublePoint widthVector,
                                                                     ReferencePrimitiveBase
                                                                         sourcePrimitive, DoubleLine sourceWidthPx,
                                                                     GraphDataSelectorType
                                                                         selectorType =
                                                                         GraphDataSelectorType.None, string selectorDescriptor = null)
        {
            return GetLineGraphDataUnits(widthVector, GraphDataValueTypeExtensions.PolarWidths, sourcePrimitive, sourceWidthPx,
                                         selectorType, selectorDescriptor);
        }
        #endregion
    
        #region Stress
        /// <summary>
        /// Builds stress units from the stress entries. The entry with an empty or null name is the
        /// main stress, reported with the caller's selector. Each true stress is the stress
        /// multiplied by the line's stretch ratio, so stress 50 at ratio 1.2 gives 60.
        /// </summary>
        internal static ICollection<PrimitiveGraphDataUnit> GetStressGraphDataUnits(ValueNamePair[] stressValues,
         DoublePoint defLineVector, DoublePoint refLineVector,
            ReferencePrimitiveBase
                sourcePrimitive, DoubleLine sourceLinePx,
            GraphDataSelectorType
                selectorType =
                GraphDataSelectorType.None, string selectorDescriptor = null)
             {
                 // Units are appended in order: main Stress, main TrueStress, then a pair for each
                 // named entry in array order.
                 var res = new List<PrimitiveGraphDataUnit>();
                 var strLambda = GetStressStrainLambda(defLineVector, refLineVector);

                // Only the first unnamed entry is used; any later unnamed entries are ignored.
                var peakStress = stressValues.FirstOrDefault(item=>string.IsNullOrEmpty(item.Name));
                 res.Add(new PrimitiveGraphDataUnit(peakStress.Value, GraphDataValueType.Stress, 
                sourcePrimitive, sourceLinePx,
            selectorType, selectorDescriptor));
                 // A null ratio, from a missing length, makes the true stress null.
                 res.Add(new PrimitiveGraphDataUnit(peakStress.Value*strLambda, GraphDataValueType.TrueStress, 
                sourcePrimitive, sourceLinePx,
            selectorType, selectorDescriptor));

                 // Named entries are expanded only for a request without a selector. Each adds a
                 // Stress and a TrueStress unit with selector StressSource and the entry's name as
                 // descriptor, so a request already filtered by selector gets just the main pair.
                 if(selectorType == GraphDataSelectorType.None)
                 {
                     foreach(var str in stressValues)
                     {
                         // Unnamed entries are skipped here, so the main stress added above is not
                         // repeated.
                         if(!string.IsNullOrEmpty(str.Name))
                         {
                            res.Add( new PrimitiveGraphDataUnit(str.Value, GraphDataValueType.Stress, 
                            sourcePrimitive, sourceLinePx,
                            GraphDataSelectorType.StressSource, str.Name));
                            res.Add( new PrimitiveGraphDataUnit(str.Value*strLambda, GraphDataValueType.TrueStress, 
                            sourcePrimitive, sourceLinePx,
                            GraphDataSelectorType.StressSource, str.Name));
                         }
                     }
                 }
                
                 return res;
        }

        /// <summary>
        /// Stretch ratio of the deformed line relative to the reference, 1 + (deformed -
        /// reference)/reference, which equals deformed/reference. Lengths 12 and 10 give 1.2, and a
        /// null length on either side gives null.
        /// </summary>
        internal static double? GetStressStrainLambda(DoublePoint defLineVector, DoublePoint refLineVector)
        {
            double? extension = defLineVector.NullableLength - refLineVector.NullableLength;
            double? extensionPct = 1 + extension / refLineVector.NullableLength;
            return extensionPct;
        }

        #endregion

    }

}
