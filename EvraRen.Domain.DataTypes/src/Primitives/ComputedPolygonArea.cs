/*
 * Holds the deformed state of a polygonal area primitive: per-grid-point positions, value tables,
 * vectors and averages, built from a ReferencePolygonalArea that supplies the grid size, triangles
 * and graph selections. SaveData and LoadData stream the grid points and then the value and vector
 * tables in a fixed order, so the two must change together. GetGraphData turns the value tables
 * into graph units, using the two RetrieveValue helpers for single points and for statistics over
 * index ranges. AppendAllMeasuredPoints and UpdateAllMeasuredPoints hand the grid points out
 * through a queue and take them back in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "PA")]
    public abstract class ComputedPolygonArea : DeformedPrimitiveBase, IGridData, IVectorData, IMeasuredOnce, IBinaryExportable, ICsvAreaValueExportable
    {
        #region Constructors

        internal ComputedPolygonArea(ReferencePolygonalArea refArea, DeformedPrimitiveCategory primitiveCategory) : base()
        {
            // Grid points are copied from the reference only for the copied-image category when
            // the reference is not a decorator. Every other case starts with an array of the
            // reference's length holding default elements.
            if (primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive && refArea.IsDecorator == false)
            {
                this.GridPoints = refArea.GridPoints.ToArray();
            }
            else
            {
                this.GridPoints = new DoublePoint[refArea.NumberOfGridPoints];
            }

            // We can use the same reference.
            this.Triangles = refArea.Triangles;

            this.Values = new TableOfValues();
            this.Vectors = new TableOfVectors();

            this.Averages = new TableOfAverages();
        }

        #endregion

        #region Public properties

        public TableOfValues Values { get; set; }

        public override bool IsValid
        {
            get
            {
                // If we have any valid points, then it is valid. Only really used for graphs or the table.
                return this.GridPoints.Any(p => p.IsValid);
            }
        }

        #endregion

        #region File I/O

        /// <summary>
        /// Layout: an Int32 count, then for each point a Boolean validity flag, followed by X, Y
        /// and Z as doubles only when the point is valid, then the value table and the vector
        /// table. For two points where only the first is valid, that is 4 + (1 + 24) + 1 = 30 bytes
        /// before the tables. Averages and triangles are not written.
        /// </summary>
        public void SaveData(BinaryWriter writer)
        {
            int numberOfGridPoints = this.GridPoints.Length;
            writer.Write(numberOfGridPoints);

            for (int ii = 0; ii < numberOfGridPoints; ii++)
            {
                DoublePoint gridPoint = this.GridPoints[ii];

                writer.Write(gridPoint.IsValid);

                if (gridPoint.IsValid)
                {
                    writer.Write(gridPoint.X);
                    writer.Write(gridPoint.Y);
                    writer.Write(gridPoint.Z);
                }
            }

            this.Values.SaveData(writer);
            this.Vectors.SaveData(writer);
        }

        /// <summary>
        /// Must read exactly what SaveData wrote, in the same order. The array is replaced, so its
        /// length follows the stream rather than the reference area. Entries whose flag is false
        /// are left as the array's default element rather than constructed.
        /// </summary>
        public void LoadData(BinaryReader reader, bool useLegacyFormat)
        {
            int numberOfGridPoints = reader.ReadInt32();

            this.GridPoints = new DoublePoint[numberOfGridPoints];

            for (int ii = 0; ii < numberOfGridPoints; ii++)
            {
                bool isValid = reader.ReadBoolean();

                if (isValid)
                {
                    double x = reader.ReadDouble();
                    double y = reader.ReadDouble();
                    double z = reader.ReadDouble();

                    this.GridPoints[ii] = new DoublePoint(x, y, z);
                }
            }

            // We can not load the triangles as Cv has restricted access to the primary constructos.

            this.Values.LoadData(reader, useLegacyFormat);
            this.Vectors.LoadData(reader, useLegacyFormat);
        }

        /// <summary>
        /// Builds one row per grid point: the nullable X, Y and Z as text (empty when a coordinate
        /// has no value), then one column per result array from Values, read at the point's own
        /// index. An invalid point gets empty strings in the value columns. Each result array must
        /// therefore be at least as long as GridPoints wherever points are valid.
        /// </summary>
        public IEnumerable<IEnumerable<string>> ExtractCsvValues()
        {
            var csvRows = new List<List<string>>();
            for (int jj = 0; jj < this.GridPoints.Length; jj++)
            {
                var dataRow = new List<string>
                {
                    this.GridPoints[jj].NullableX.ToString(),
                    this.GridPoints[jj].NullableY.ToString(),
                    this.GridPoints[jj].NullableZ.ToString()
                };

                dataRow.AddRange(this.Values.GetResults().Select(valueArray => this.GridPoints[jj].IsValid ? valueArray[jj].ToString() : string.Empty));

                csvRows.Add(dataRow);
            }

            return csvRows;
        }

        #endregion

        #region Public methods

        public DoublePoint[] GridPoints { get; private set; }

        public Vec3I[] Triangles { get; set; }

        public TableOfVectors Vectors { get; set; }

        public double?[] GetValues(GraphDataValueType selectedDataType)
        {
            return this.Values.Get(selectedDataType);
        }

        #endregion

        #region Private

        [DataMember(Name = "A")]
        public TableOfAverages Averages { get; set; }

        /// <summary>
        /// For each selected value type the list receives, in order: the stored average (always,
        /// whatever the Average flag says), then minimum, maximum, median and standard deviation
        /// over the whole grid as flagged, then one unit per selected grid point id, then
        /// per-sector statistics when sectors are independent. Throws NotSupportedException when
        /// the reference is not a ReferencePolygonalArea.
        /// </summary>
        internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
        {
            var refAreaInfo = refPrimitiveInfo as ReferencePolygonalArea;
            if (refAreaInfo == null) throw new NotSupportedException("Invalid reference primitive type.");

            var graphPoints = new List<PrimitiveGraphDataUnit>();
            foreach (var valueType in refPrimitiveInfo.SelectedValueTypes)
            {
                // Average
                var averageValue = this.Averages.Get(valueType);
                graphPoints.Add(new PrimitiveGraphDataUnit(averageValue, valueType, refPrimitiveInfo, GraphDataSelectorType.Average, null));

                if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Minimum))
                {
                    double? minValue = this.RetrieveValue(values => values.Min(), valueType, 0, this.GridPoints.Length);
                    graphPoints.Add(new PrimitiveGraphDataUnit(minValue, valueType, refPrimitiveInfo, GraphDataSelectorType.Minimum, null));
                }

                if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Maximum))
                {
                    double? maxValue = this.RetrieveValue(values => values.Max(), valueType, 0, this.GridPoints.Length);
                    graphPoints.Add(new PrimitiveGraphDataUnit(maxValue, valueType, refPrimitiveInfo, GraphDataSelectorType.Maximum, null));
                }

                if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Median))
                {
                    // The median is the element at index Length / 2 of the sorted values, so for
                    // an even count it is the upper middle: for 1, 2, 3, 4 it picks 3.
                    double? medianValue = this.RetrieveValue(values => values.OrderBy(item => item).ElementAt(values.Length / 2), valueType, 0, this.GridPoints.Length);
                    graphPoints.Add(new PrimitiveGraphDataUnit(medianValue, valueType, refPrimitiveInfo, GraphDataSelectorType.Median, null));
                }

                if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.StandardDeviation))
                {
                    // This is a population standard deviation measured around the stored average
                    // from Averages, not around one recomputed from the filtered values. It is
                    // null when no average is stored.
                    double? standardDeviationValue = averageValue == null
                                                            ? null
                                                            : this.RetrieveValue(values => Math.Sqrt(values.Average(value => Math.Pow(value - averageValue.Value, 2))), valueType, 0, this.GridPoints.Length);
                    graphPoints.Add(new PrimitiveGraphDataUnit(standardDeviationValue, valueType, refPrimitiveInfo, GraphDataSelectorType.StandardDeviation, null));
                }


                // Single points.
                graphPoints.AddRange(refAreaInfo.SelectedGridPointIds.Select(id => new PrimitiveGraphDataUnit(this.RetrieveValue(id, valueType), valueType, refPrimitiveInfo, refAreaInfo.GridPoints[id], GraphDataSelectorType.Point, StringExtensions.GenerateLabelFromId(id))));

                // Sector specific values.

                if (refAreaInfo.SectorsIndependent)
                {
                    // Sectors are consecutive runs of grid point indices. With SectorLengths 3 and
                    // 5, sector 0 covers indices 0 to 2 and sector 1 covers 3 to 7, each labelled
                    // from its sector index.
                    int startIndex = 0;
                    for (int i = 0; i < refAreaInfo.SectorLengths.Length; ++i)
                    {
                        int count = refAreaInfo.SectorLengths[i];
                        string sectorLabel = StringExtensions.GenerateLabelFromId(i);

                        // Inside a sector the average is recomputed from that sector's values, and
                        // the sector's standard deviation below uses it. The unit itself is added
                        // only when the Average flag is set.
                        averageValue = this.RetrieveValue(values => values.Average(), valueType, startIndex, count);
                        if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Average))
                        {
                            graphPoints.Add(new PrimitiveGraphDataUnit(averageValue, valueType, refPrimitiveInfo, GraphDataSelectorType.AverageInSector, sectorLabel));
                        }

                        if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Minimum))
                        {
                            double? minValue = this.RetrieveValue(values => values.Min(), valueType, startIndex, count);
                            graphPoints.Add(new PrimitiveGraphDataUnit(minValue, valueType, refPrimitiveInfo, GraphDataSelectorType.MinimumInSector, sectorLabel));
                        }

                        if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Maximum))
                        {
                            double? maxValue = this.RetrieveValue(values => values.Max(), valueType, startIndex, count);
                            graphPoints.Add(new PrimitiveGraphDataUnit(maxValue, valueType, refPrimitiveInfo, GraphDataSelectorType.MaximumInSector, sectorLabel));
                        }

                        if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.Median))
                        {
                            double? medianValue = this.RetrieveValue(values => values.OrderBy(item => item).ElementAt(values.Length / 2), valueType, startIndex, count);
                            graphPoints.Add(new PrimitiveGraphDataUnit(medianValue, valueType, refPrimitiveInfo, GraphDataSelectorType.MedianInSector, sectorLabel));
                        }

                        if (refAreaInfo.GraphDataSelectorTypes.HasFlag(GraphDataSelectorType.StandardDeviation))
                        {
                            double? standardDeviationValue = averageValue == null
                                                                    ? null
                                                                    : this.RetrieveValue(values => Math.Sqrt(values.Average(value => Math.Pow(value - averageValue.Value, 2))), valueType, startIndex, count);
                            graphPoints.Add(new PrimitiveGraphDataUnit(standardDeviationValue, valueType, refPrimitiveInfo, GraphDataSelectorType.StandardDeviationInSector, sectorLabel));
                        }

                        startIndex += count;
                    }
                }
            }

            return graphPoints;
        }

        /// <summary>
        /// Returns one grid point's value, or null when the id lies beyond the value array or the
        /// point is invalid.
        /// </summary>
        private double? RetrieveValue(int gridPointId, GraphDataValueType type)
        {
            double?[] values = this.Values.Get(type);

            if (gridPointId < values.Length && this.GridPoints[gridPointId].IsValid)
            {
                return values[gridPointId];
            }

            return null;
        }

        /// <summary>
        /// Takes count entries starting at startIndex (fewer if the array ends first) and drops
        /// null and infinite entries. It returns null when nothing remains, so the aggregate
        /// functions never see an empty array, where Min, Max, Average and ElementAt would throw.
        /// </summary>
        private double? RetrieveValue(Func<double[], double> retrievalFunction, GraphDataValueType type, int startIndex, int count)
        {
            double[] values = this.Values.Get(type).Skip(startIndex).Take(count).Where(item => item.HasValue && !double.IsInfinity(item.Value)).Select(item => item.Value).ToArray();

            if (values.Length > 0)
            {
                return retrievalFunction(values);
            }

            return null;
        }

        /// <summary>
        /// Enqueues every grid point, valid or not, in index order so UpdateAllMeasuredPoints can
        /// restore them by position.
        /// </summary>
        internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            foreach (DoublePoint p in this.GridPoints)
            {
                queue.Enqueue(p);
            }
        }

        /// <summary>
        /// Dequeues exactly GridPoints.Length items, which must come in the order
        /// AppendAllMeasuredPoints produced. Dequeue throws InvalidOperationException if the queue
        /// runs out.
        /// </summary>
        internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
        {
            for (int ii = 0; ii < this.GridPoints.Length; ii++)
            {
                this.GridPoints[ii] = queue.Dequeue();
            }
        }

        /// <summary>
        /// Data contract deserialization does not run constructors, so a member absent from the
        /// data would stay null. Each such member is replaced here with an empty instance.
        /// </summary>
        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            // This will ensure that if the grid points data member was not enabled on the render server side (only done in some cases)
            // then we manually initialize this parameter with an empty array.
            if (this.GridPoints == null)
            {
                this.GridPoints = new DoublePoint[0];
            }

            if (Values == null)
            {
                Values = new TableOfValues();
            }

            if (Vectors == null)
            {
                Vectors = new TableOfVectors();
            }

            if (Averages == null)
            {
                Averages = new TableOfAverages();
            }
        }

        #endregion
    }
}
