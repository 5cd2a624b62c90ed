namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using DigitalImageCorrelation;
    using Geometry;
    using Primitives;
    using Settings;
    using SharedCvTypes;
    using Utilities.DomainTools;
    using Utilities;

    /// <summary>
    /// Provides the possibility to add, edit and remove points from polygonal areas in the reference model.
    /// </summary>
    public class PolygonalAreaModifier : ReferenceDataModifierBase
    {
        private int _lastVectorDensity;

        internal PolygonalAreaModifier(IReferenceTrackedData referenceData) : 
            base(referenceData)
        {
            // The handler is subscribed here and never removed in this class, so the settings
            // object keeps a reference to this modifier.
            var settings = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            settings.PropertyChanged += PresentationSettings_PropertyChanged;
            _lastVectorDensity = settings.PostProcessingParameters.VectorDensity;
        }

        /// <summary>
        /// Gets a <see cref="PolygonComponent"/> correspondig to the given primitive. If the given <paramref name="type"/> does not
        /// support polygonal points, (e.g. non-closed <see cref="ReferenceArea"/> or grid points), <see langword="null"/> is returned.
        /// </summary>
        /// <param name="type">Specifies to which <see cref="ReferencePrimitiveBase"/> the points belong.</param>
        /// <param name="areaIndex">Works only for composite areas (<see cref="PrimitiveType.ReferenceArea"/> or <see cref="PrimitiveType.GridArea"/>).
        /// Pass -1 to take the default polygon component, which is the first entry of the include area polygon, when hole entry is disabled,
        /// and the last excluded polygon entry, or if such does not exist, the first included polygon, when hole entry is enabled.
        /// If the given <paramref name="areaIndex"/> is not -1,
        /// then the corresponding polygon inside the current area is returned.</param>
        public PolygonComponent GetOrNull(PrimitiveType type, int areaIndex)
        {
            if (type == PrimitiveType.Surface)
                return GetPrimitive<ReferenceSurface>(type, areaIndex).Polygon;

            var compositeArea = GetOrCreateCompositeArea(type);
            if (areaIndex == -1)
            {
                var enumeration = !ReferenceData.IsHoleEntryActive
                                      ? compositeArea.IncludedPolygons
                                      : compositeArea.ExcludedPolygons;
                // With hole entry active the last excluded polygon is returned; DefaultIfEmpty
                // makes an empty list yield null instead of throwing.
                return enumeration == null
                           ? null
                           : enumeration.DefaultIfEmpty().Last();
            }

            // The area index counts included polygons first, then excluded ones. Example: with 2
            // included and 3 excluded polygons, index 3 is excluded polygon 1.
            if (compositeArea.IncludedPolygons != null &&
                areaIndex < compositeArea.IncludedPolygons.Count)
                return compositeArea.IncludedPolygons[areaIndex];

            if (compositeArea.ExcludedPolygons == null)
                return null;
            // A missing included list counts as zero, so the index maps directly onto the excluded
            // list.
            var incPolyLen = compositeArea.IncludedPolygons != null
                                 ? compositeArea.IncludedPolygons.Count
                                 : 0;
            return compositeArea.ExcludedPolygons[areaIndex - incPolyLen];
        }

        /// <summary>
        /// Adds a polygonal ending to an existing area.
        /// </summary>
        public void AddVertex(PrimitiveType type, int areaIndex, DoublePoint location)
        {
            var polygon = GetOrNull(type, areaIndex);
            if (polygon == null)
                throw new NotSupportedException("Only polygonal areas may have vertices added. " +
                                                "It is also possible, that a composite area does not contain any polygon yet. " +
                                                "If so, use AddPolygonComponent method first!");
            // The new vertex goes to the end, so its index is the count taken before adding.
            var index = polygon.Vertices.Count;
            polygon.AddVertex(location);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved,
                                                                                        type, areaIndex, index, null));
        }

        /// <summary>
        /// Removes the polygonal ending of the given point. Alternatively, you may pass -1
        /// to remove the last vertex.
        /// </summary>
        public void RemoveVertex(PrimitiveType type, int areaIndex, int vertexIndex)
        {
            var polygon = GetOrNull(type, areaIndex);
            if (polygon == null)
                throw new NotSupportedException("Only polygonal areas may have their vertices removed.");
            // At three vertices or fewer, removing one more would leave no enclosed area, so the
            // whole surface or polygon component is removed instead and no vertex is taken out.
            if (polygon.Vertices.Count <= 3)
            {
                // Remove the whole primitive if less than 3 points.
                if (type == PrimitiveType.Surface)
                    ReferenceData.RemovePrimitive(type, areaIndex);
                else
                    RemovePolygonComponent(type, areaIndex);
                return;
            }

            if (vertexIndex < 0)
                vertexIndex = polygon.Vertices.Count - 1;

            polygon.RemoveVertex(vertexIndex);
            RefreshGridIfAny(type);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GridPointsChanged,
                                                                                        type, -1, -1, null));
        }

        /// <summary>
        /// Moves the polygonal point's location.
        /// </summary>
        public void MoveVertex(PrimitiveType type, int areaIndex, int vertexIndex, DoublePoint location)
        {
            var polygon = GetOrNull(type, areaIndex);
            if (polygon == null)
                throw new NotSupportedException("Only polygonal areas may have their vertices moved.");
            if (vertexIndex < 0)
                vertexIndex = polygon.Vertices.Count - 1;

            polygon.MoveVertex(vertexIndex, location);
            RefreshGridIfAny(type);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved,
                                                                                        type, areaIndex, vertexIndex, null));
        }

        /// <summary>
        /// Moves all vertices of a polygonal component.
        /// </summary>
        public void MoveVertices(PrimitiveType type, int areaIndex, DoublePoint[] locations)
        {
            var polygon = GetOrNull(type, areaIndex);
            if (polygon == null)
                throw new NotSupportedException("Only polygonal areas may have their vertices moved.");

            for (int i = 0; i < locations.Length; i++)
                polygon.MoveVertex(i, locations[i]);

            RefreshGridIfAny(type);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved,
                                                                                    type, areaIndex, -1, null));
        }

        /// <summary>
        /// Adds a new inclusive or exclusive polygon to an existing composite area,
        /// such as the <see cref="ReferenceArea"/> and the <see cref="GridArea"/>.
        /// </summary>
        /// <param name="firstVertexPosition">Specifies the location of the first - and the second point,
        /// since <see cref="PolygonComponent"/> has an implicit loop closing.</param>
        public void AddPolygonComponent(PrimitiveType type, DoublePoint firstVertexPosition)
        {
            // The first vertex is passed twice, giving the component two coincident points that
            // the caller can then drag apart.
            AddPolygonComponent(type, ReferenceData.IsHoleEntryActive, firstVertexPosition, firstVertexPosition);
        }

        internal void AddPolygonComponent(PrimitiveType type, bool isExcluded, params DoublePoint[] initialVertices)
        {
            var compositeArea = GetOrCreateCompositeArea(type);
            if (compositeArea == null)
                throw new NotSupportedException("Only composite areas may have polygons added.");

            if (isExcluded)
                compositeArea.ExcludedPolygons.Add(new PolygonComponent(initialVertices));
            else
                compositeArea.AddIncludedPolygon(new PolygonComponent(initialVertices));

            // Excluded polygons are numbered after all included ones, so the new excluded polygon
            // gets the total count minus one.
            var polyIndex = isExcluded
                                ? compositeArea.IncludedPolygons.Count + compositeArea.ExcludedPolygons.Count - 1
                                : compositeArea.IncludedPolygons.Count - 1;
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.AddedPolygonComponent,
                                                                                        type, polyIndex, -1, null));
        }

        /// <summary>
        /// Removes the polygon component from a composite area. Alternatively, you may pass -1
        /// to remove the last polygon.
        /// </summary>
        public void RemovePolygonComponent(PrimitiveType type, int polygonIndex)
        {
            var compositeArea = GetOrCreateCompositeArea(type);
            if (compositeArea == null)
                throw new NotSupportedException("Only composite areas may have polygons removed.");

            // The total is used only to detect the last remaining polygon; in that case the whole
            // composite area primitive is removed instead.
            var polygonCount = compositeArea.IncludedPolygons.Count +
                               (compositeArea.ExcludedPolygons != null ? compositeArea.ExcludedPolygons.Count : 0);
            if (polygonCount == 1)
            {
                // Removing the only polygon deletes the whole area.
                ReferenceData.RemovePrimitive(type, -1);
                return;
            }

            // A negative index picks the last polygon of the list currently being entered: the
            // last excluded one with hole entry active, otherwise the last included one.
            if (polygonIndex < 0)
                polygonIndex = ReferenceData.IsHoleEntryActive
                                   ? polygonCount - 1
                                   : compositeArea.IncludedPolygons.Count - 1;

            if (polygonIndex < compositeArea.IncludedPolygons.Count)
                compositeArea.RemoveIncludedPolygonAt(polygonIndex);
            else
            {
                if (compositeArea.ExcludedPolygons == null)
                    throw new InvalidOperationException();
                // Indices past the included polygons refer to excluded polygons, offset by the
                // included count.
                compositeArea.ExcludedPolygons.RemoveAt(polygonIndex -
                                                        compositeArea.IncludedPolygons.Count);
            }

            RefreshGridIfAny(type);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GridPointsChanged,
                                                                                        type, -1, -1, null));
        }

        /// <summary>
        /// Creates and registers an empty composite area when none of this type exists yet, so
        /// reading a polygon can add a primitive to the reference data.
        /// </summary>
        private IAggregatedPolygons GetOrCreateCompositeArea(PrimitiveType type)
        {
            var primitive = ReferenceData.FindPrimitiveByTypeIndex(type, -1);
            if (primitive == null)
            {
                primitive = ReferencePrimitiveBase.Create(type, default(DoublePoint), default(DoublePoint));
                // A type that is not a composite area throws here and is not added to the
                // reference data.
                if (!(primitive is IAggregatedPolygons))
                    throw new ArgumentException("Specified type does not represent a composite area.");
                ReferenceData.AddPrimitive(primitive);
            }
            return primitive as IAggregatedPolygons;
        }

        /// <summary>
        /// Regenerates the triangulation mesh of triplet/quad points if automatic grid generation is enabled.
        /// </summary>
        public void RefreshGridIfAny(PrimitiveType type)
        {
            // Secondary reference data never regenerates its grid.
            if (ReferenceData.IsSecondary)
                return;

            var compositeArea = ReferenceData.FindPrimitiveByTypeIndex(type, -1) as IAggregatedPolygonsWithGrid;
            if (compositeArea == null)
                return;

            RefreshGrid(compositeArea, null, false);
        }

        internal void RefreshGrid(IAggregatedPolygonsWithGrid compositeArea, DoublePoint[] userDefinedGridPoints,
            bool doNotReplaceGridPoints)
        {
            if (ReferenceData.IsSecondary)
                return;

            // Polygons with fewer than three vertices enclose no area and are left out of grid
            // generation.
            var incPolygons = compositeArea.IncludedPolygons.Where(item => item.Vertices.Count >= 3).Select(
                item => item.Vertices.ToArrayOfPoint()).ToArray();
            var excPolygons = compositeArea.ExcludedPolygons.Where(item => item.Vertices.Count >= 3).Select(
                item => item.Vertices.ToArrayOfPoint()).ToArray();
            var anyPolygons = incPolygons.Any(p => p.Length > 2);
            var usedGridPoints = userDefinedGridPoints ?? compositeArea.GridPoints;
            var usedSectorLengths = compositeArea.SectorLengths;
            // Triangulation needs at least three grid points and at least one included polygon
            // with three or more vertices.
            var doCreateTriangulationOut = usedGridPoints != null &&
                                           usedGridPoints.Length > 2 &&
                                           anyPolygons;

            // User-defined grids, or callers that asked to keep the existing points, only
            // re-triangulate those points against the current polygons instead of generating new
            // ones.
            if (compositeArea.UserDefinedGridPoints || doNotReplaceGridPoints && doCreateTriangulationOut)
            {
                if (doCreateTriangulationOut)
                {
                    using (var triangulation = TriangulationComputer.Triangulate(
                        usedGridPoints.ToArrayOfPoint(),
                        incPolygons, excPolygons))
                    {
                        var settings =
                            SettingsLocator.Instance.GetSettings<ComputationSettings>();
                        var minimumAngle = settings.FullFieldMeasurementParameters.MinimumAngleOfBorderTriangles;
                        using (var filteredTriangles =
                            TriangleFiltering.RemoveSharpBorderTriangles(
                                triangulation,
                                usedGridPoints.ToArrayOfPointF(), minimumAngle/180f*3.14f))
                            compositeArea.SetGridPoints(usedGridPoints, usedSectorLengths,
                                filteredTriangles.GetTriangles());
                    }
                }
                else
                    compositeArea.SetGridPoints(usedGridPoints, usedSectorLengths, new Vec3I[0]);
            }
            else if (!anyPolygons)
            {
                // Without an included polygon the grid is emptied, and the method returns before
                // vector visibilities are refreshed.
                compositeArea.SetGridPoints(new DoublePoint[0], null, new Vec3I[0]);
                return;
            }
            else
            {
                Point[] points;
                Vec3I[] triangles;
                if (compositeArea.SectorsIndependent)
                {
                    // This can be used for legacy auto-grids.
                    var listPoints = new List<DoublePoint>();
                    var listSectorLengths = new List<int>();
                    var listTriangles = new List<Vec3I>();
                    var globalOffset = 0;
                    for (var i = 0; i < incPolygons.Length; i++)
                    {
                        // Polygonal component is wrapped into a collection to appeal to the singular
                        // PolygonGridGenerator.GenerateGrid.
                        var perItemInc = new[] { incPolygons[i] };
                        // Later included polygons are passed as exclusions so each point falls
                        // into only one sector; earlier polygons are not excluded, so their
                        // overlap goes to the earlier polygon.
                        var perItemExc =
                            excPolygons.Concat(incPolygons.Skip(i + 1)).ToArray();
                        var offset = compositeArea.GetGridDensity(i);
                        PolygonGridGenerator.GenerateGrid(perItemInc, perItemExc, offset, out points,
                                                          out triangles);
                        listPoints.AddRange(points.Select(pt => new DoublePoint(pt)));
                        // One sector length per included polygon records how many consecutive grid
                        // points belong to it.
                        listSectorLengths.Add(points.Length);
                        // Triangle indices from each run start at zero, so they are shifted by the
                        // number of points already collected. Example: if the first polygon
                        // produced 40 points, the second polygon's index 0 becomes 40.
                        listTriangles.AddRange(
                            triangles.Select(tri => new Vec3I(tri.A + globalOffset, tri.B + globalOffset,
                                                              tri.C + globalOffset)));
                        globalOffset += points.Length;
                    }
                    compositeArea.SetGridPoints(listPoints.ToArray(), listSectorLengths.ToArray(),
                                                listTriangles.ToArray());
                }
                else
                {
                    // Here, if there are multiple polygons, both "agree" on the same grid density. New app-defined grids
                    // should have this option.
                    var offset = compositeArea.GetGridDensity(-1);
                    PolygonGridGenerator.GenerateGrid(incPolygons, excPolygons, offset, out points, out triangles);
                    compositeArea.SetGridPoints(
                        points.Select(pt => new DoublePoint(pt)).ToArray(), null, triangles);
                }
            }
            // Visibility flags depend on the grid just set, so they are recomputed after every
            // regeneration path except the empty one.
            var settings1 = SettingsLocator.Instance.GetSettings<PresentationSettings>();
            var vectorDenstiy = settings1.PostProcessingParameters.VectorDensity;
            RefreshVectorVisibilities(compositeArea, vectorDenstiy);
        }

        /// <summary>
        /// Defines which vectors should be made visible in case vector density is more than 1.
        /// For example, when vector density is 2 and grid spacing is 5, then 10 vectors are generated
        /// by <see cref="PolygonGridGenerator.GenerateGrid"/> by identical method, but only
        /// every second vector is actually visible in the final application.
        /// </summary>
        private void RefreshVectorVisibilities(IAggregatedPolygonsWithGrid compositeArea, int vectorDensity)
        {
            if (ReferenceData.IsSecondary)
                return;
            // User-defined grids are never thinned, and a density of 1 or less shows every vector,
            // so every flag is set to true.
            if (compositeArea.UserDefinedGridPoints || vectorDensity <= 1)
            {
                compositeArea.VectorVisibilityFlags = Enumerable.Repeat(true, compositeArea.GridPoints.Length).ToArray();
                return;
            }

            var visibilityFlags = new bool[compositeArea.GridPoints.Length];
            var incPolygons = compositeArea.IncludedPolygons.Where(item => item.Vertices.Count >= 3).Select(
                item => item.Vertices.ToArrayOfPoint()).ToArray();
            var excPolygons = compositeArea.ExcludedPolygons.Where(item => item.Vertices.Count >= 3).Select(
                item => item.Vertices.ToArrayOfPoint()).ToArray();
            Point[] rawGridPoints;
            Vec3I[] triangles;
            var listPoints = new List<Point>();
            int i;
            if (compositeArea.SectorsIndependent)
            {
                // This can be used for legacy auto-grids.
                for (i = 0; i < incPolygons.Length; i++)
                {
                    // Polygonal component is wrapped into a collection to appeal to the singular
                    // PolygonGridGenerator.GenerateGrid.
                    var perItemInc = new[] {incPolygons[i]};
                    var perItemExc =
                        excPolygons.Concat(incPolygons.Skip(i + 1)).ToArray();
                    var offset = compositeArea.GetGridDensity(i);
                    // Same per-polygon loop as in RefreshGrid, but with spacing multiplied by the
                    // vector density so the points land in the same order as the full grid.
                    PolygonGridGenerator.GenerateGrid(perItemInc, perItemExc, offset*vectorDensity, out rawGridPoints,
                                                      out triangles);
                    listPoints.AddRange(rawGridPoints);
                }
            }
            else
            {
                // Here, if there are multiple polygons, both "agree" on the same grid density. New app-defined grids
                // should have this option.
                var offset = compositeArea.GetGridDensity(-1);
                PolygonGridGenerator.GenerateGrid(incPolygons, excPolygons, offset*vectorDensity, out rawGridPoints,
                                                  out triangles);
                listPoints.AddRange(rawGridPoints);
            }

            // The generator emits points in the same order at every spacing, so the coarser run
            // (spacing times density) is walked once alongside the full grid: a grid point is
            // marked visible only when it equals the next coarse point, which then advances. With
            // spacing 5 and density 2, the coarse run uses spacing 10 and only matching points are
            // flagged.
            i = 0;
            for (var j = 0; j < compositeArea.GridPoints.Length; j++)
            {
                // Once every coarse point has been matched, the remaining flags stay false as
                // allocated.
                if (i >= listPoints.Count)
                    break;
                var gridPt = compositeArea.GridPoints[j];
                var pt2 = listPoints[i];
                // Comparing against double.Epsilon amounts to exact equality; the coarse points
                // are integer Points, so only grid points that came out as the same whole numbers
                // match.
                if (Math.Abs(gridPt.X - pt2.X) < double.Epsilon && Math.Abs(gridPt.Y - pt2.Y) < double.Epsilon)
                {
                    visibilityFlags[j] = true;
                    i++;
                }
            }

            compositeArea.VectorVisibilityFlags = visibilityFlags;
        }

        /// <summary>
        /// Checks if some composite areas don't have any grids generated. This may occur e.g. if the file was loaded from XML,
        /// but grid points were not generated and saved at that time.
        /// </summary>
        public void RefreshAllMissingGrids()
        {
            if (ReferenceData.IsSecondary)
                return;

            var primitives = ReferenceData.AllPrimitives.OfType<IAggregatedPolygonsWithGrid>().ToArray();
            if (primitives.Length == 0)
                return;
            var tdSettings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
            foreach (var primitive in primitives)
            {
                // A density of zero marks a grid that was never configured; the legacy setting is
                // used when positive, otherwise the class default.
                if (primitive.GetGridDensity(0) == 0)
                {
                    var gridDensity = tdSettings.FullFieldMeasurementParameters.LegacyGridDensity;
                    primitive.SetGridDensity(0, gridDensity > 0 ? gridDensity : ReferencePolygonalArea.DefaultGridDensity);
                }
                // Existing grid points are kept and only re-triangulated when there are enough of
                // them.
                RefreshGrid(primitive, null, true);
                ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GridPointsChanged,
                    ((ReferencePrimitiveBase)(object)primitive).Type, -1, -1, null));
            }
        }

        /// <summary>
        /// Sets the spacing of grid points for the selected aggregated polygon.
        /// </summary>
        public void SetGridSpacing(PrimitiveType type, int sectorIndex, int value)
        {
            // Spacing zero or negative is ignored, with no change and no event.
            if (value <= 0)
                return;                         
            var polygons = GetPrimitive<IAggregatedPolygonsWithGrid>(type, -1);
            polygons.SetGridDensity(sectorIndex, value);
            // User-defined grid points are never regenerated from a spacing change.
            if (!polygons.UserDefinedGridPoints)
            {
                RefreshGrid(polygons, null, false);
                ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GridPointsChanged,
                    type, -1, -1, null));
            }
        }

        /// <summary>
        /// Toggles whether the polygons after grid generation are independent from other polygons in the
        /// same area.
        /// </summary>
        public void ToggleSectorsIndependent(PrimitiveType type)
        {
            var polygons = GetPrimitive<IAggregatedPolygonsWithGrid>(type, -1);
            polygons.SectorsIndependent = !polygons.SectorsIndependent;
            if (!polygons.UserDefinedGridPoints)
            {
                RefreshGrid(polygons, null, false);
                ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.GridPointsChanged,
                    type, -1, -1, null));
            }
        }

        /// <summary>
        /// Toggles whether the polygon after grid generation are hidden.
        /// </summary>
        public void ToggleHideGridPoints(PrimitiveType type)
        {
            var polygons = GetPrimitive<IAggregatedPolygonsWithGrid>(type, -1);
            polygons.HideGridPoints = !polygons.HideGridPoints;
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other,
                PrimitiveType.None, -1, -1, null));
        }

        /// <summary>
        /// Toggles whether the vectors belonging to a polygon are hidden.
        /// </summary>
        public void ToggleHideVectors(PrimitiveType type, int index)
        {
            var primitive = GetPrimitive<IVectorInfo>(type, index);
            primitive.HideVectors = !primitive.HideVectors;
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other,
                PrimitiveType.None, -1, -1, null));
        }

        /// <summary>
        /// Toggles whether mesh can be edited by the user, which influences UI behavior.
        /// </summary>
        public void ToggleEditMesh(PrimitiveType type)
        {
            var area = GetPrimitive<IAggregatedPolygonsWithGrid>(type, -1);
            area.EditMesh = !area.EditMesh;
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other,
                PrimitiveType.None, -1, -1, null));
        }

        private void PresentationSettings_PropertyChanged(object sender, PresentationSettingPropertyName name)
        {
            if (name != PresentationSettingPropertyName.PostProcessingParameters)
                return;

            var newVectorDensity = ((PresentationSettings)sender).PostProcessingParameters.VectorDensity;
            // Visibilities are recomputed only when the density actually changes.
            if (_lastVectorDensity == newVectorDensity)
                return;

            var primitives = ReferenceData.AllPrimitives.OfType<IAggregatedPolygonsWithGrid>().ToArray();
            if (primitives.Length == 0)
                return;

            primitives.ForEach(item => RefreshVectorVisibilities(item, newVectorDensity));
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other,
                PrimitiveType.None, -1, -1, null));
            // The last density is stored only after refreshing. If no composite area exists, it is
            // not updated, so the next settings change compares against the old value again.
            _lastVectorDensity = newVectorDensity;
        }
    }
}
