/*
 * Shows included and excluded polygonal areas, grid points and an editable triangle mesh on a 2D
 * OpenGL canvas, and turns mouse input into edits of the reference data. The constructor creates
 * four child overlays next to the base Overlay, registers them with the canvas and hooks their
 * events. Clicks, drags and selections go to _refDataPx.PolygonalAreaModifier or
 * ResultingGridModifier, and the resulting data comes back through UpdateRenderables, which
 * rebuilds polygons, names, grid dots and the mesh in place. Excluded polygons are addressed by
 * their index offset by the count of included polygons. The _gridPointsHidden and _meshEdited
 * flags are set while rendering and read by Visible and the input handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.UI.Base.Controls.Overlays;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;
using SharedCvTypes;

using Point = System.Drawing.Point;
using PolygonComponent = OpenGLCanvas2DProps.Components.PolygonComponent;

namespace EvraRen.UI.Controls.Overlays
{
    internal abstract class AggregatedPolygonsOverlayBase : PrimitivesOverlayBase<CustomOverlay>
    {
        /// <summary>
        /// Vertex colors: green shades mark vertices with a valid estimate (and every vertex in
        /// 2D), red shades those not found, and indigo marks the first node.
        /// </summary>
        private static readonly Color _defaultColor = Color.Green;
        private static readonly Color _defaultLastColor = Color.LimeGreen;
        private static readonly Color _firstColor = Color.Indigo;
        private static readonly Color _notFoundColor = Color.Red;
        private static readonly Color _notFoundLastColor = Color.OrangeRed;

        /// <summary>
        /// Receives the same dot array as the base Overlay whenever dots are set, so template
        /// evaluation can read the dots from either one.
        /// </summary>
        protected readonly CustomOverlay _gridPointsOverlay;
        protected readonly MappedAreaOverlay _meshOverlay;
        private readonly Color _positiveColor;
        private readonly Color _negativeColor;
        /// <summary>
        /// Primary holds the included polygons; secondary holds the excluded ones, drawn in the
        /// negative color.
        /// </summary>
        protected readonly MonoAreaOverlay _primaryAreaOverlay;
        protected readonly MonoAreaOverlay _secondaryAreaOverlay;

        /// <summary>
        /// Set by UpdateGrid when grid points are switched off or absent; a null data refresh
        /// leaves it unchanged.
        /// </summary>
        private bool _gridPointsHidden;
        /// <summary>
        /// True only while the data asks for mesh editing and grid points exist; the input handlers
        /// leave mesh editing before they change polygons.
        /// </summary>
        private bool _meshEdited;

        /// <summary>
        /// Both area overlays share the same NodeMoved and PolygonSelected handlers, which tell
        /// them apart by sender.
        /// </summary>
        protected AggregatedPolygonsOverlayBase(OpenGLCanvas2D glCanvas, PrimitiveType areaType, Color positiveColor, Color negativeColor)
            : base(glCanvas, areaType)
        {
            _positiveColor = positiveColor;
            _negativeColor = negativeColor;

            _primaryAreaOverlay = new MonoAreaOverlay(glCanvas, false);
            _primaryAreaOverlay.NodeMoved += Overlay_NodeMoved;
            _primaryAreaOverlay.PolygonSelected += Overlay_PolygonSelected;
            glCanvas.RegisterOverlay(_primaryAreaOverlay);

            _secondaryAreaOverlay = new MonoAreaOverlay(glCanvas, false);
            _secondaryAreaOverlay.NodeMoved += Overlay_NodeMoved;
            _secondaryAreaOverlay.PolygonSelected += Overlay_PolygonSelected;
            glCanvas.RegisterOverlay(_secondaryAreaOverlay);

            _gridPointsOverlay = new CustomOverlay(glCanvas, false);
            glCanvas.RegisterOverlay(_gridPointsOverlay);

            _meshOverlay = new MappedAreaOverlay(glCanvas, false);
            _meshOverlay.PolygonMovedOrSelected += MeshOverlay_PolygonMovedOrSelected;
            glCanvas.RegisterOverlay(_meshOverlay);

            // Canvas-level mouse events drive the entry of new polygons, independent of the child
            // overlays' own hit testing.
            glCanvas.MouseDown += GlCanvas_MouseDown;
            glCanvas.MouseMove += GlCanvas_MouseMove;
        }

        protected abstract ContextMenuValueType ContextMenuValueTypes { get; }
        protected abstract ContextMenuActionType ContextMenuActionTypes { get; }
        protected override ContextMenuValueType ContextMenuValueTypes2D => ContextMenuValueTypes;
        protected override ContextMenuValueType ContextMenuValueTypes3D => ContextMenuValueTypes;
        protected override ContextMenuActionType ContextMenuActionTypes2D => ContextMenuActionTypes;
        protected override ContextMenuActionType ContextMenuActionTypes3D => ContextMenuActionTypes;

        /// <summary>
        /// The getter reads only the primary overlay. The setter shows grid dots only if they are
        /// not hidden and the mesh only while it is edited, so setting true with _meshEdited false
        /// leaves the mesh hidden.
        /// </summary>
        public bool Visible
        {
            get { return _primaryAreaOverlay.Visible; }
            set
            {
                _primaryAreaOverlay.Visible = _secondaryAreaOverlay.Visible = value;
                _gridPointsOverlay.Visible = Overlay.Visible = value && !_gridPointsHidden;
                _meshOverlay.Visible = value && _meshEdited;
            }
        }

        public override Size TemplateSize
        {
            set
            {
                // The new size is stored before the template color is recomputed, because
                // RefreshTemplateEvalutions returns early on an empty _templateSize.
                _templateSize = value;
                Overlay.TemplateSize = value;
                RefreshTemplateEvalutions(false);
            }
        }

        public override void SetTransparency(bool enabled)
        {
            // All four child overlays get the same value: 0.3 when enabled and 0 otherwise.
            _gridPointsOverlay.Transparency = _meshOverlay.Transparency = _secondaryAreaOverlay.Transparency = _primaryAreaOverlay.Transparency = enabled ? 0.3f : 0f;
        }

        protected override void UpdateInteractivity()
        {
            base.UpdateInteractivity();
            // The child overlays copy the flags after the base update so they follow the base
            // Overlay's current movement and selection state.
            _gridPointsOverlay.MovementEnabled = _meshOverlay.MovementEnabled = _secondaryAreaOverlay.MovementEnabled = _primaryAreaOverlay.MovementEnabled = Overlay.MovementEnabled;
            _gridPointsOverlay.SelectionEnabled = _meshOverlay.SelectionEnabled = _secondaryAreaOverlay.SelectionEnabled = _primaryAreaOverlay.SelectionEnabled = Overlay.SelectionEnabled;
        }

        protected override CustomOverlay CreateOverlay(OpenGLCanvas2D glCanvas)
        {
            // A dot size of 0 keeps the base overlay's dots from being drawn; they are shown
            // through _gridPointsOverlay.
            return new CustomOverlay(glCanvas, false) { DotSize = 0 };
        }

        public override void RefreshTemplateEvalutions(bool isWidth)
        {
            // Nothing is evaluated while manipulation is off, for a width change, for an empty
            // template size or when there are no dots.
            if (!ManipulationEnabled || isWidth || _templateSize.IsEmpty || Overlay.Dots == null)
                return;

            // The current grid dots are evaluated against the template, with the third-dimension
            // flag set whenever the view is not 2D; the quality found picks the template color.
            var templateEvaluation = _refDataPx.EvaluateMarkerTemplate(_gridPointsOverlay.Dots.Select(item => (DoublePoint)item).ToArray(), !Is2D);
            Overlay.TemplateColor = PatternQualityToColor[templateEvaluation];
        }

        public override void FinalizeEnteredPrimitive()
        {
            if (!PrimitiveEntryActive)
                return;

            // The overlay inspected follows the entry mode: excluded polygons while hole entry is
            // active, included polygons otherwise.
            var lastPolygon = _refDataPx.IsHoleEntryActive ? _secondaryAreaOverlay.ColoredPolygons.LastOrDefault() : _primaryAreaOverlay.ColoredPolygons.LastOrDefault();
            if (lastPolygon == null || !lastPolygon.IsUnfinished)
                return;

            lastPolygon.IsUnfinished = false;
            // Removes the vertex at the -1, -1 address, the same one that GlCanvas_MouseMove drags
            // after the cursor while a polygon is being entered.
            _refDataPx.PolygonalAreaModifier.RemoveVertex(_primitiveType, -1, -1);
        }

        private void MeshOverlay_PolygonMovedOrSelected(object sender, PolygonChangedOrSelectedEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A left click selects the node the mesh overlay picked for that polygon; a
                // negative id means none was picked.
                var nodeId = _meshOverlay.ValuedPolygons[e.PolygonId].AutoSelectedNodeId;
                if (nodeId >= 0)
                    _refDataPx.ResultingGridModifier.ChangeSelectedGridPoint(_primitiveType, nodeId, 0);
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right click on the mesh toggles mesh editing instead of opening a menu.
                _refDataPx.PolygonalAreaModifier.ToggleEditMesh(_primitiveType);
            }
        }

        private void GlCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !PrimitiveEntryActive)
                return;

            // Mesh editing is switched off first so the new vertex goes to the polygons rather
            // than the mesh.
            if (_meshEdited)
                _refDataPx.PolygonalAreaModifier.ToggleEditMesh(_primitiveType);

            var overlay = _refDataPx.IsHoleEntryActive ? _secondaryAreaOverlay : _primaryAreaOverlay;
            var imgPosPxF = _glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);
            var imgPosPx = ConvertMmToPxIfNeeded(imgPosPxF);

            // The first click starts a new polygon at the cursor and switches into entry mode.
            if (!_refDataPx.EnteringPrimitive)
            {
                _refDataPx.PolygonalAreaModifier.AddPolygonComponent(_primitiveType, imgPosPx);
                _refDataPx.EnteringPrimitive = true;
                return;
            }

            var polygon = (PolygonComponent)overlay.ColoredPolygons.Last();
            // The hit test uses the canvas point before any mm-to-px conversion; a click on the
            // first node closes the polygon by leaving entry mode.
            if (polygon.Nodes.First().HitTest(imgPosPxF))
            {
                _refDataPx.EnteringPrimitive = false;
                return;
            }

            // Any other click appends a vertex at the -1 address, which MouseMove then keeps
            // dragging.
            _refDataPx.PolygonalAreaModifier.AddVertex(_primitiveType, -1, imgPosPx);
        }

        private void GlCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!PrimitiveEntryActive || !_refDataPx.EnteringPrimitive)
                return;

            var imgPosPxF = _glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);
            var imgPosPx = ConvertMmToPxIfNeeded(imgPosPxF);

            // While entering, the -1, -1 vertex follows the cursor, which gives the rubber-band
            // segment of the unfinished polygon.
            _refDataPx.PolygonalAreaModifier.MoveVertex(_primitiveType, -1, -1, imgPosPx);
        }

        private void Overlay_PolygonSelected(object sender, PolygonSelectedEventArgs e)
        {
            // Excluded polygons come after the included ones in the modifier's numbering; with 3
            // included polygons, excluded polygon 1 becomes id 4.
            var pId = sender == _secondaryAreaOverlay ? _primaryAreaOverlay.ColoredPolygons.Count + e.PolygonId : e.PolygonId;

            // Shift plus left click deletes: a hit node removes one vertex, a negative node id
            // removes the whole polygon.
            if (e.Button == MouseButtons.Left && ManipulationEnabled && Control.ModifierKeys == Keys.Shift)
            {
                if (_meshEdited)
                    _refDataPx.PolygonalAreaModifier.ToggleEditMesh(_primitiveType);

                if (e.NodeId >= 0)
                    _refDataPx.PolygonalAreaModifier.RemoveVertex(_primitiveType, pId, e.NodeId);
                else
                    _refDataPx.PolygonalAreaModifier.RemovePolygonComponent(_primitiveType, pId);
            }
            else if (e.Button == MouseButtons.Right)
            {
                // While the mesh is edited, a right click only leaves mesh editing and shows no
                // context menu.
                if (_meshEdited)
                    _refDataPx.PolygonalAreaModifier.ToggleEditMesh(_primitiveType);
                else
                    ShowUpdatedContextMenu(pId, e.Location);
            }
        }

        private void Overlay_NodeMoved(object sender, PolygonChangedEventArgs e)
        {
            var pId = sender == _secondaryAreaOverlay ? _primaryAreaOverlay.ColoredPolygons.Count + e.PolygonId : e.PolygonId;

            // A non-negative node id means a single node was dragged, so only that vertex is
            // moved.
            if (e.NodeId >= 0)
            {
                _refDataPx.PolygonalAreaModifier.MoveVertex(_primitiveType, pId, e.NodeId, ConvertMmToPxIfNeeded(e.NodePosition));
                return;
            }

            // Otherwise the whole polygon was dragged; every node position is read back from the
            // sender's polygon, converted and sent as one set.
            var vertices = ((PolygonComponent)((MonoAreaOverlay)sender).ColoredPolygons[e.PolygonId]).Nodes.Select(node => (DoublePoint)ConvertMmToPxIfNeeded(node.Position)).ToArray();
            _refDataPx.PolygonalAreaModifier.MoveVertices(_primitiveType, pId, vertices);
        }

        private string[] GetDisplayedNamesOrNull(IGridInfo gridInfo, IAggregatedPolygonsWithGrid aggregatedPolygonsWithGrid)
        {
            // No names are produced without grid info, without grid data or while the mesh is
            // edited.
            if (gridInfo == null || aggregatedPolygonsWithGrid == null || aggregatedPolygonsWithGrid.EditMesh)
                return null;

            if (aggregatedPolygonsWithGrid.SectorsIndependent)
            {
                // With independent sectors each entry names one sector and carries its point
                // count; empty sectors keep a null entry, so SectorLengths {5, 0, 8} yields names
                // for indices 0 and 2 only.
                var names = new string[aggregatedPolygonsWithGrid.SectorLengths.Length];
                for (var i = 0; i < names.Length; i++)
                {
                    var pointsCount = aggregatedPolygonsWithGrid.SectorLengths[i];
                    if (pointsCount <= 0)
                        continue;

                    var circleString = i.GenerateLabelFromId();
                    var currentName = $@"{gridInfo.Name} ({circleString}, {pointsCount}{UiStrings.pts})";
                    names[i] = currentName;
                }
                return names;
            }

            // Otherwise one name covers all grid points and goes to the first included polygon;
            // with no grid points there is no name.
            if (aggregatedPolygonsWithGrid.GridPoints != null && aggregatedPolygonsWithGrid.GridPoints.Length > 0)
            {
                var displayName = $@"{gridInfo.Name} ({aggregatedPolygonsWithGrid.GridPoints.Length}{UiStrings.pts})";
                return new[] { displayName };
            }
            return null;
        }

        private void UpdatePolygons(MonoAreaOverlay overlay, IReadOnlyList<EvraRen.Domain.DataTypes.Primitives.PolygonComponent> polygons, Color polygonColor, IReadOnlyList<string> displayedNames, bool entryActive, bool hideNodes)
        {
            for (var i = 0; i < polygons.Count; i++)
            {
                var polygon = polygons[i];
                // Existing renderables are reused by index and extra ones trimmed afterwards, so
                // the base color is applied only to contours created here and existing contours
                // keep theirs.
                var newContour = i >= overlay.ColoredPolygons.Count;
                var es = overlay.ColoredPolygons.AddOrModify(i);
                if (newContour)
                    es.BaseColor = polygonColor;

                es.Name = (displayedNames != null) && (displayedNames.Count > i) ? displayedNames[i] : String.Empty;
                // Only the last polygon can be unfinished, and only while this overlay's entry
                // mode is active and a polygon is being entered.
                es.IsUnfinished = i == (polygons.Count - 1) && entryActive && _refDataPx.EnteringPrimitive;
                es.HideNodes = hideNodes;

                for (var j = 0; j < polygon.Vertices.Count; j++)
                {
                    var vertex = polygon.Vertices[j];
                    var marker = es.Nodes.AddOrModify(j);
                    marker.IsValid = vertex.IsValid;
                    marker.Position = vertex.ToPointF();
                    // A vertex counts as found if its estimate exists and is valid, or, with
                    // manipulation off, if the vertex itself is valid.
                    var estimateValid = (polygon.Estimates.Count > j && polygon.Estimates[j].HasValue && polygon.Estimates[j].Value.IsValid)
                                        || (!ManipulationEnabled && vertex.IsValid);
                    marker.MarkerColor = Is2D || estimateValid ? _defaultColor : _notFoundColor;
                    marker.FirstMarkerColor = _firstColor;
                    marker.LastMarkerColor = Is2D || estimateValid ? _defaultLastColor : _notFoundLastColor;
                }
                es.Nodes.TrimExcess(polygon.Vertices.Count);
            }
            overlay.ColoredPolygons.TrimExcess(polygons.Count);
        }

        private void UpdateGrid(IGridInfo gridInfo, IAggregatedPolygonsWithGrid aggregatedPolygonsWithGrid)
        {
            // With missing grid info or grid data, both flags and the grid overlays stay as they
            // were.
            if (gridInfo == null || aggregatedPolygonsWithGrid == null)
                return;

            _gridPointsHidden = aggregatedPolygonsWithGrid.HideGridPoints || aggregatedPolygonsWithGrid.GridPoints == null;
            _gridPointsOverlay.Visible = Overlay.Visible = _primaryAreaOverlay.Visible && !_gridPointsHidden;

            if (!_gridPointsHidden)
                _gridPointsOverlay.Dots = Overlay.Dots = aggregatedPolygonsWithGrid.GridPoints.Where(item => item.IsValid).Select(item => item.ToPointF()).ToArray();

            _meshEdited = aggregatedPolygonsWithGrid.EditMesh && aggregatedPolygonsWithGrid.GridPoints != null;
            _meshOverlay.Visible = _primaryAreaOverlay.Visible && _meshEdited;

            // When the mesh is not edited, its contour is left in place and only hidden.
            if (!_meshEdited)
                return;

            var contour = _meshOverlay.ValuedPolygons.AddOrModify(0);
            contour.DisplayMode = ValuedPolygonDisplayMode.PolygonOnly;
            contour.Name = gridInfo.Name;

            for (var i = 0; i < aggregatedPolygonsWithGrid.GridPoints.Length; i++)
            {
                // Every grid point becomes a mesh node, valid or not, so node indices match the
                // triangle indices; selected grid point ids are highlighted.
                var node = contour.Nodes.AddOrModify(i);
                node.Position = aggregatedPolygonsWithGrid.GridPoints[i];
                node.Appearance = gridInfo.SelectedGridPointIds.Contains(i) ? NodeAppearanceType.Highlighted : NodeAppearanceType.Normal;
            }
            contour.Nodes.TrimExcess(aggregatedPolygonsWithGrid.GridPoints.Length);

            // Triangles are flattened into index triples; triangles (0,1,2) and (2,1,3) give
            // 0,1,2,2,1,3.
            var indices = aggregatedPolygonsWithGrid.Triangles.SelectMany(t => new[] { (uint)t.A, (uint)t.B, (uint)t.C }).ToArray();
            contour.SetIndices(indices);
        }

        protected void UpdateRenderables(IGridInfo gridInfo, IAggregatedPolygons aggregatedPolygons)
        {
            // Null data clears dots, both polygon sets and the mesh, and ends mesh editing.
            if (aggregatedPolygons == null)
            {
                _gridPointsOverlay.Dots = Overlay.Dots = null;
                _primaryAreaOverlay.ColoredPolygons.TrimExcess(0);
                _secondaryAreaOverlay.ColoredPolygons.TrimExcess(0);
                _meshOverlay.ValuedPolygons.TrimExcess(0);
                _meshEdited = false;
                return;
            }

            var aggregatedPolygonsWithGrid = aggregatedPolygons as IAggregatedPolygonsWithGrid;
            var displayedNames = GetDisplayedNamesOrNull(gridInfo, aggregatedPolygonsWithGrid);

            // Grid names go to the included polygons only, and nodes are hidden while the mesh is
            // edited.
            UpdatePolygons(_primaryAreaOverlay, aggregatedPolygons.IncludedPolygons, _positiveColor, displayedNames, PrimitiveEntryActive && !_refDataPx.IsHoleEntryActive, aggregatedPolygonsWithGrid != null && aggregatedPolygonsWithGrid.EditMesh);
            // When there are no excluded polygons the secondary overlay is not updated and keeps
            // its current contents.
            if (aggregatedPolygons.ExcludedPolygons != null)
                UpdatePolygons(_secondaryAreaOverlay, aggregatedPolygons.ExcludedPolygons, _negativeColor, null, PrimitiveEntryActive && _refDataPx.IsHoleEntryActive, aggregatedPolygonsWithGrid != null && aggregatedPolygonsWithGrid.EditMesh);

            UpdateGrid(gridInfo, aggregatedPolygonsWithGrid);
        }
    }
}
