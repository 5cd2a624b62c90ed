/*
 * Holds an ordered list of deformed primitives and derives it from a reference tracked data
 * object, one entry for each reference primitive for which DeformedPrimitiveBase.Create returns
 * non-null. Typed getters filter that list by runtime type, and the renderable methods cast those
 * results to geometry interfaces for drawing. The update methods wrap flat arrays in a queue and
 * let each primitive, in list order, dequeue what it needs, so callers must supply values in the
 * order the matching getters produced them. Consistency checks compare primitive types position by
 * position against a reference, and FindPrimitiveByTypeIndex resolves a type and index to one
 * primitive for reanalysis and full-field save/load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    /// <summary>
    /// The short contract name is what the serializer writes and reads, so renaming it stops data
    /// written under the old name from matching this type.
    /// </summary>
    [DataContract(Name = "DTD")]
    public abstract class DeformedTrackedData : IRenderableTrackedData
    {
        #region IRenderableTrackedData

        /// <summary>
        /// Each GetRenderable method copies its typed array into a new interface array in list
        /// order; Cast throws InvalidCastException if an element does not implement the target
        /// interface.
        /// </summary>
        public IPoint[] GetRenderablePointProbes()
        {
            return GetPointProbes().Cast<IPoint>().ToArray();
        }

        public IPoint[] GetRenderableRigidPlaneProbes()
        {
            return GetRigidPlaneProbes().Cast<IPoint>().ToArray();
        }

        public IPoint[] GetRenderableCalibrationProbes()
        {
            return GetCalibrationProbes().Cast<IPoint>().ToArray();
        }

        public ILine[] GetRenderableLineProbes()
        {
            return GetLineProbes().Cast<ILine>().ToArray();
        }

        public ILine[] GetRenderableChainProbes()
        {
            return GetChainProbes().Cast<ILine>().ToArray();
        }

        public ILine[] GetRenderablePolylineProbes()
        {
            return GetPolylineProbes().Cast<ILine>().ToArray();
        }

        public ILine[] GetRenderableForceGauges()
        {
            return GetForceGauges().Cast<ILine>().ToArray();
        }

        public IQuad[] GetRenderableStrainGauges()
        {
            return GetStrainGauges().Cast<IQuad>().ToArray();
        }

        public ILine[] GetRenderableNeckGauges()
        {
            return GetNeckGauges().Cast<ILine>().ToArray();
        }

        public IPolygon[] GetRenderableSurfaces()
        {
            return GetSurfaces().Cast<IPolygon>().ToArray();
        }

        public IPointGroup[] GetRenderablePointGroups()
        {
            return GetPointGroups().Cast<IPointGroup>().ToArray();
        }

        public ILine[] GetRenderableCrackProbes()
        {
            return GetCrackProbes().Cast<ILine>().ToArray();
        }

        #endregion

        /// <summary>
        /// List order matters: the update methods hand out queued values in this order, and
        /// CheckConsistency compares types index by index against it.
        /// </summary>
        [DataMember(Name = "P")]
        private List<DeformedPrimitiveBase> _deformedPrimitives = new List<DeformedPrimitiveBase>();

        /// <summary>
        /// Leaves the list empty; a subclass or the serializer fills it later.
        /// </summary>
        protected DeformedTrackedData()
        {
        }

        /// <summary>
        /// Follows the reference order, but skips primitives for which Create returns null, so this
        /// list can be shorter than the reference list.
        /// </summary>
        protected DeformedTrackedData(ReferenceTrackedData referenceData, DeformedPrimitiveCategory primitivesCategory)
        {
            foreach (ReferencePrimitiveBase referencePrimitive in referenceData.AllPrimitives)
            {
                var deformedPrimitive = DeformedPrimitiveBase.Create(referencePrimitive, primitivesCategory);
                if (deformedPrimitive != null)
                {
                    this._deformedPrimitives.Add(deformedPrimitive);
                }
            }
        }

        #region Serialization Helpers

        /// <summary>
        /// DataContract deserialization runs no constructors or field initializers, so when member
        /// P is absent the field is null; restoring an empty list keeps every other member from
        /// throwing.
        /// </summary>
        [OnDeserialized]
        // ReSharper disable once UnusedParameter.Local
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (this._deformedPrimitives == null)
            {
                this._deformedPrimitives = new List<DeformedPrimitiveBase>();
            }
        }

        #endregion

        #region Manipulating positions of measured points

        /// <summary>
        /// Routes the specified points back to deformed primitives. The order of the points must be same as in method GetRenderableTrackedPoints.
        /// </summary>
        public void UpdateCorrelablePoints(IReadOnlyList<DoublePoint> pts)
        {
            // Each primitive dequeues its own share, so the input must be laid out in primitive
            // order; with primitives taking 1 and 2 points, 3 points are used up exactly, while 4
            // leave one over and throw after all primitives have already been updated.
            var points = new Queue<DoublePoint>(pts);
            this._deformedPrimitives.ForEach(item => item.UpdateCorrelablePoints(points));
            if (points.Count != 0)
            {
                throw new InvalidOperationException("All points must be used.");
            }
        }

        /// <summary>
        /// Routes the specified points back to rigid plane probes. The order of the points must be same as in their interface.
        /// </summary>
        public void UpdateMotionRemovalPoints(DoublePoint[] pts)
        {
            var points = new Queue<DoublePoint>(pts);
            // Only rigid plane probes take part, in the order GetRigidPlaneProbes returns them.
            GetRigidPlaneProbes().ForEach(item => item.UpdateMotionRemovalPoint(points));
            if (points.Count != 0)
            {
                throw new InvalidOperationException("All points must be used.");
            }
        }

        /// <summary>
        /// Routes the specified points back to deformed PIV field. The order of the points must be same as in their interface.
        /// </summary>
        public void UpdatePivPoints(DoublePoint[] pts)
        {
            var points = new Queue<DoublePoint>(pts);
            var piv = GetPivField();
            // With no PIV field nothing is dequeued, so an empty array succeeds and any non-empty
            // array throws.
            if (piv != null)
            {
                piv.UpdateGridPoints(points);
            }
            if (points.Count != 0)
            {
                throw new InvalidOperationException("All points must be used.");
            }
        }


        /// <summary>
        /// Routes the specified points back to deformed primitives. The order of the points must be same as in method GetRenderableTrackedPoints.
        /// </summary>
        public void UpdateTensileTrackedPoints(DoublePoint[] pts)
        {
            var points = new Queue<DoublePoint>(pts);
            // Only chain probes take part, each dequeuing its divider points in list order.
            GetChainProbes().ForEach(item => item.UpdateDividers(points));
            if (points.Count != 0)
            {
                throw new InvalidOperationException("All points must be used.");
            }
        }

        /// <summary>
        /// Routes the specified points back to deformed primitives. The order of the points must be same as in method GetRenderableTrackedPoints.
        /// </summary>
        public void UpdateDetectedCracks(DoublePoint[] detectedCracks)
        {
            // I do not bother with queues here and just use arrays
            foreach (var obj in GetCrackProbes().Zip(detectedCracks, (probe, crack) => new { probe, crack }))
            {
                // Zip stops at the shorter sequence: extra crack points are ignored, probes beyond
                // the array keep their previous CurrentCrackEnd, and no count check is made.
                obj.probe.CurrentCrackEnd = obj.crack;
            }
        }

        #endregion

        #region Manipulating measured points in bulk

        /// <summary>
        /// Gets the all measured points from deformed primitives.
        /// </summary>
        public DoublePoint[] GetAllPoints(bool reasonIsMotionRemoval = false)
        {
            // Each primitive appends its points in list order; the flag is passed through so a
            // primitive can choose which points it contributes.
            var queue = new Queue<DoublePoint>();
            foreach (var primitive in AllPrimitives)
            {
                primitive.AppendAllMeasuredPoints(queue, reasonIsMotionRemoval);
            }
            return queue.ToArray();
        }

        /// <summary>
        /// Routes the specified points back into deformed primitives. Do not expect them to be in same order as in GetAllPoints(). The order is optimized for throwing, not for receiving.
        /// </summary>
        public void UpdateAllPoints(IEnumerable<DoublePoint> points, bool reasonIsMotionRemoval = false)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            // Unlike the other update methods, points still left in the queue after every
            // primitive has been served are dropped without an error.
            var queue = new Queue<DoublePoint>(points);

            foreach (var primitive in AllPrimitives)
            {
                primitive.UpdateAllMeasuredPoints(queue, reasonIsMotionRemoval);
            }
        }

        #endregion

        #region Full-field data save/load

        /// <summary>
        /// Bulk saver of interpolated full-field data, to be used for file export using IDataExporter.ExportTestBinary().
        /// </summary>
        public void SaveAreaData(PrimitiveType type, BinaryWriter writer)
        {
            // With index -1, the list-based types always resolve to null, so only the single grid
            // area or PIV field can be found; the as-cast then gives null unless it derives from
            // ComputedPolygonArea, and either case throws NotSupportedException.
            var polygon = FindPrimitiveByTypeIndex(type, -1) as ComputedPolygonArea;
            if (polygon == null)
            {
                throw new NotSupportedException("Primitive does not contain any full-field data!");
            }
            polygon.SaveData(writer);
        }

        /// <summary>
        /// Bulk loader of interpolated full-field data, to be used for file import using IDataProvider<IProgressReporter>.LoadTestBinary().
        /// </summary>
        public void LoadAreaData(PrimitiveType type, BinaryReader reader, bool useLegacyFormat)
        {
            // Uses the same lookup as SaveAreaData, so a load must name the same type that was
            // used when saving.
            var polygon = FindPrimitiveByTypeIndex(type, -1) as ComputedPolygonArea;
            if (polygon == null)
            {
                throw new NotSupportedException("Primitive does not contain any full-field data!");
            }
            polygon.LoadData(reader, useLegacyFormat);
        }

        #endregion

        #region Accessing measured points of a single primitive

        /// <summary>
        /// Returns the sequence of primitives.
        /// </summary>
        public ReadOnlyCollection<DeformedPrimitiveBase> AllPrimitives
        {
            get
            {
                // AsReadOnly wraps the live list without copying, so later changes to the list
                // show through this view.
                return this._deformedPrimitives.AsReadOnly();
            }
        }

        public bool ValidResultsAvailable
        {
            get 
            {
                // True when at least one primitive reports IsValid; false for an empty list.
                return AllPrimitives.Any(item => item.IsValid);
            }
        }

        /// <summary>
        /// Implements a shorthand for checking whether full-field results are available.
        /// This does not check for actual interpolated contents to determine if they are
        /// interpolated, just whether the data structures are present to do so.
        /// </summary>
        public bool FullfieldResultsAvailable
        {
            get
            {
                var grid = GetGridArea();
                var piv = GetPivField();
                // Only checks that the first grid area or PIV field exists and has grid points;
                // either one is enough, and interpolated values are not examined.
                return (grid != null && grid.GridPoints.Length != 0) || (piv != null && piv.GridPoints.Length != 0);
            }
        }

        #endregion

        #region Manipulating attached probes

        /// <summary>
        /// Each typed getter returns a fresh array filtered by runtime type in list order; the
        /// elements are the same objects held in the list.
        /// </summary>
        public DeformedPointProbe[] GetPointProbes()
        {
            return GetPrimitivesOfType<DeformedPointProbe>();
        }

        public DeformedRigidPlaneProbe[] GetRigidPlaneProbes()
        {
            return GetPrimitivesOfType<DeformedRigidPlaneProbe>();
        }

        public DeformedCalibrationProbe[] GetCalibrationProbes()
        {
            return GetPrimitivesOfType<DeformedCalibrationProbe>();
        }

        public DeformedLineProbe[] GetLineProbes()
        {
            return GetPrimitivesOfType<DeformedLineProbe>();
        }

        public DeformedChainProbe[] GetChainProbes()
        {
            return GetPrimitivesOfType<DeformedChainProbe>();
        }

        public DeformedPolylineProbe[] GetPolylineProbes()
        {
            return GetPrimitivesOfType<DeformedPolylineProbe>();
        }

        public DeformedForceGauge[] GetForceGauges()
        {
            return GetPrimitivesOfType<DeformedForceGauge>();
        }

        public DeformedStrainGauge[] GetStrainGauges()
        {
            return GetPrimitivesOfType<DeformedStrainGauge>();
        }

        public DeformedNeckGauge[] GetNeckGauges()
        {
            return GetPrimitivesOfType<DeformedNeckGauge>();
        }

        public DeformedSurface[] GetSurfaces()
        {
            return GetPrimitivesOfType<DeformedSurface>();
        }

        public DeformedGridArea GetGridArea()
        {
            // Only the first grid area is returned, or null when there is none.
            return GetPrimitivesOfType<DeformedGridArea>().FirstOrDefault();
        }

        public DeformedPivField GetPivField()
        {
            return GetPrimitivesOfType<DeformedPivField>().FirstOrDefault();
        }

        public ComputedPolygonArea[] GetPolygonalAreas()
        {
            return GetPrimitivesOfType<ComputedPolygonArea>();
        }

        public DeformedPointGroup[] GetPointGroups()
        {
            return GetPrimitivesOfType<DeformedPointGroup>();
        }

        public DeformedCrackProbe[] GetCrackProbes()
        {
            return GetPrimitivesOfType<DeformedCrackProbe>();
        }

        public T[] GetPrimitivesOfType<T>()
        {
            // OfType matches derived types as well and skips null entries.
            return _deformedPrimitives.OfType<T>().ToArray();
        }

        /// <summary>
        /// Verifies whether this tracked data object contains data suitable for a reference tracked data object.
        /// </summary>
        public void CheckConsistency(ReferenceTrackedData referenceInfo)
        {
            var refprimitives = referenceInfo.AllPrimitives;
            // The loop runs over this object's count only, so a longer reference passes: deformed
            // [Point, Line] against reference [Point, Line, Surface] succeeds, while three
            // deformed against two reference primitives throws at index 2.
            for (var i = 0; i < _deformedPrimitives.Count; i++)
            {
                if (i >= refprimitives.Count || _deformedPrimitives[i].Type != refprimitives[i].Type)
                {
                    throw new InvalidOperationException("Collections of primitives are inconsistent with each other.");
                }
            }
        }


        /// <summary>
        /// Verifies whether this tracked data object contains data suitable for a reference tracked data object.
        /// </summary>
        internal void CheckConsistency(DeformedTrackedData referenceData)
        {
            // Same positional rule as the public overload, but compared against another deformed
            // object's private list.
            for (var i = 0; i < _deformedPrimitives.Count; i++)
            {
                if (i >= referenceData._deformedPrimitives.Count || _deformedPrimitives[i].Type != referenceData._deformedPrimitives[i].Type)
                {
                    throw new InvalidOperationException("Collections of primitives are inconsistent with each other.");
                }
            }
        }

        #endregion

        #region Support for post-run reanalysis

        /// <summary>
        /// Retrieves a primitive by specifying type and index. Single objects are find by index -1.
        /// </summary>
        protected DeformedPrimitiveBase FindPrimitiveByTypeIndex(PrimitiveType type, int primitiveIndex)
        {
            // For list-based types the index counts only primitives of that type, not positions in
            // the whole list; GridArea and PivField ignore the index, and None or any type without
            // a case throws.
            switch (type)
            {
                case PrimitiveType.PointProbe:
                    return GetPrimitiveOrNullWhenNotComputed(GetPointProbes(), primitiveIndex);
                case PrimitiveType.RigidPlaneProbe:
                    return GetPrimitiveOrNullWhenNotComputed(GetRigidPlaneProbes(), primitiveIndex);
                case PrimitiveType.CalibrationProbe:
                    return GetPrimitiveOrNullWhenNotComputed(GetCalibrationProbes(), primitiveIndex);
                case PrimitiveType.LineProbe:
                    return GetPrimitiveOrNullWhenNotComputed(GetLineProbes(), primitiveIndex);
                case PrimitiveType.ChainProbe:
                    return GetPrimitiveOrNullWhenNotComputed(GetChainProbes(), primitiveIndex);
                case PrimitiveType.PolylineProbe:
                    return GetPrimitiveOrNullWhenNotComputed(GetPolylineProbes(), primitiveIndex);
                case PrimitiveType.ForceGauge:
                    return GetPrimitiveOrNullWhenNotComputed(GetForceGauges(), primitiveIndex);
                case PrimitiveType.StrainGauge:
                    return GetPrimitiveOrNullWhenNotComputed(GetStrainGauges(), primitiveIndex);
                case PrimitiveType.NeckGauge:
                    return GetPrimitiveOrNullWhenNotComputed(GetNeckGauges(), primitiveIndex);
                case PrimitiveType.Surface:
                    return GetPrimitiveOrNullWhenNotComputed(GetSurfaces(), primitiveIndex);
                case PrimitiveType.GridArea:
                    return GetGridArea();
                case PrimitiveType.PivField:
                    return GetPivField();
                default:
                    throw new InvalidOperationException("Invalid probe type.");
            }
        }

        /// <summary>
        /// Out-of-range indices, including -1, return null instead of throwing; with two point
        /// probes, index 2 gives null.
        /// </summary>
        static DeformedPrimitiveBase GetPrimitiveOrNullWhenNotComputed(IReadOnlyList<DeformedPrimitiveBase> primitives, int index)
        {
            if (index < 0 || index >= primitives.Count)
            {
                return null;
            }
            return primitives[index];
        }

        #endregion

        #region Width data reanalysis

        /// <summary>
        /// Gathers one tracked line from each IWidthTrackable primitive, appended in list order.
        /// </summary>
        public DoubleLine[] WidthTrackedLines
        {
            get
            {
                var lines = new Queue<DoubleLine>();
                _deformedPrimitives.OfType<IWidthTrackable>().ForEach(primitive => primitive.AppendWidthTrackedLine(lines));
                return lines.ToArray();
            }
        }

        /// <summary>
        /// Each IWidthTrackable primitive appends its own line arrays, giving a jagged array in
        /// list order.
        /// </summary>
        public DoubleLine[][] WidthLines
        {
            get
            {
                var lines = new Queue<DoubleLine[]>();
                _deformedPrimitives.OfType<IWidthTrackable>().ForEach(primitive => primitive.AppendWidthLines(lines));
                return lines.ToArray();
            }
        }

        public void UpdateWidthLines(DoubleLine[][] lns)
        {
            // Reverses WidthLines: the input must follow the same order, and leftover arrays throw
            // only after earlier primitives have already been updated.
            var lines = new Queue<DoubleLine[]>(lns);
            _deformedPrimitives.OfType<IWidthTrackable>().ForEach(primitive => primitive.UpdateWidthLines(lines));
            if (lines.Count > 0)
            {
                throw new InvalidOperationException("All lines must be used.");
            }
        }

        #endregion
    }
}
