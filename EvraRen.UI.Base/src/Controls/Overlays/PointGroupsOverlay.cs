/*
 * Keeps an anchored-marker overlay in step with the reference point groups and turns mouse input
 * into edits of those groups. Clicks on the canvas start a new group or append points to it, mouse
 * moves drag the trailing (-1, -1) point, and FinalizeEnteredPrimitive drops that point when entry
 * ends. Marker events from the overlay move, delete or open a context menu for a whole group
 * (negative anchor id) or one of its points. UpdateRenderables rebuilds markers and anchors from
 * the renderable groups, and the template size and evaluation colors are pushed onto every anchor.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;

namespace EvraRen.UI.Base.Controls.Overlays
{
    public class PointGroupsOverlay : PrimitivesOverlayBase<AnchoredMarkersOverlay>
    {
        /// <summary>
        /// Anchor color when the group is valid but this point has no valid estimate.
        /// </summary>
        private static readonly Color _notFoundProbeColor = Color.DarkRed;
        /// <summary>
        /// Anchor color for every point of a group whose renderable is invalid; it overrides the
        /// not-found color.
        /// </summary>
        private static readonly Color _orphanedProbeColor = Color.DarkGray;

        public PointGroupsOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.PointGroup)
        {
            // Canvas mouse handlers do primitive entry; the overlay marker handlers below do
            // editing of existing groups.
            glCanvas.MouseDown += GlCanvas_MouseDown;
            glCanvas.MouseMove += GlCanvas_MouseMove;

            // Initiate events
            Overlay.MarkerSelected += Overlay_MarkerSelected;
            Overlay.MarkerMoved += Overlay_MarkerMoved;
        }

        /// <summary>
        /// Point groups offer no value entries in the context menu, in 2D or in 3D.
        /// </summary>
        protected override ContextMenuValueType ContextMenuValueTypes2D
        {
            get { return ContextMenuValueType.None; }
        }

        protected override ContextMenuValueType ContextMenuValueTypes3D
        {
            get { return ContextMenuValueType.None; }
        }

        /// <summary>
        /// Shared by the 2D and 3D menus; ShowUpdatedContextMenu hides PointsIndependent again once
        /// a group already has independent points.
        /// </summary>
        private ContextMenuActionType ContextMenuActionTypes =>
            ContextMenuActionType.PointsIndependent | ContextMenuActionType.ConvertToPoint |
            ContextMenuActionType.ConvertToPoints | ContextMenuActionType.Delete;

        protected override ContextMenuActionType ContextMenuActionTypes2D
        {
            get
            {
                return ContextMenuActionTypes;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes3D
        {
            get
            {
                return ContextMenuActionTypes;
            }
        }

        public override Size TemplateSize
        {
            set
            {
                // Stored before the loop so RefreshTemplateEvalutions sees the new size and does
                // not take its empty-size early return.
                _templateSize = value;
                foreach (var anchoredMarker in Overlay.AnchoredMarkers)
                {
                    for (var i = 0; i < anchoredMarker.AnchorLines.Count; i++)
                    {
                        var anchoredMarkerPoint = anchoredMarker[i];
                        anchoredMarkerPoint.TemplateSize = value;
                    }
                }

                // Passing false lets the evaluation run, since a true argument makes it return
                // without touching the markers.
                RefreshTemplateEvalutions(false);
            }
        }

        protected override AnchoredMarkersOverlay CreateOverlay(OpenGLCanvas2D glCanvas)
        {
            return new AnchoredMarkersOverlay(glCanvas, false);
        }

        public override void RefreshTemplateEvalutions(bool isWidth)
        {
            // Nothing is evaluated when editing is off, for width requests, or before a template
            // size has been set.
            if (!ManipulationEnabled || isWidth || _templateSize.IsEmpty)
                return;

            foreach (var anchoredMarker in Overlay.AnchoredMarkers)
            {
                for (var i = 0; i < anchoredMarker.AnchorLines.Count; i++)
                {
                    var anchoredMarkerPoint = anchoredMarker[i];
                    var anchorPoint = (DoublePoint) anchoredMarkerPoint.Position;

                    // Each anchor is scored from its own current position, so this must be called
                    // again after anchors move for the colors to stay current.
                    anchoredMarkerPoint.TemplateColor = EvaluateMarkerTemplate(anchorPoint, false);
                }
            }
        }

        public override void FinalizeEnteredPrimitive()
        {
            if (!PrimitiveEntryActive)
                return;

            // Removes the trailing point that GlCanvas_MouseMove keeps at the cursor, leaving only
            // the clicked points.
            _refDataPx.PointGroupModifier.RemovePoint(-1, -1);
        }

        private void GlCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !PrimitiveEntryActive)
                return;

            var point = (DoublePoint)_glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);
            // Screen clicks give canvas coordinates; these are turned into the pixel space that
            // the reference data is kept in.
            point = ConvertMmToPxIfNeeded(point);

            // The first click creates the group at the clicked point and switches into entering
            // mode; each later click appends a point.
            if (!_refDataPx.EnteringPrimitive)
            {
                var pointGroup = ReferencePrimitiveBase.Create(_primitiveType, point);
                _refDataPx.AddPrimitive(pointGroup);
                _refDataPx.EnteringPrimitive = true;
            }
            else
            {
                _refDataPx.PointGroupModifier.AddPoint(-1, point);
            }
        }

        private void GlCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Only runs between the first click and finalization, so plain cursor movement never
            // edits data.
            if (!PrimitiveEntryActive || !_refDataPx.EnteringPrimitive)
                return;

            var point = (DoublePoint)_glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);
            point = ConvertMmToPxIfNeeded(point);

            // ReSharper disable once RedundantArgumentDefaultValue
            _refDataPx.PointGroupModifier.ChangePoint(-1, -1, point);
        }

        private void Overlay_MarkerSelected(object sender, AnchoredMarkerSelectedEventArgs e)
        {
            // Shift plus left click deletes, and only while manipulation is enabled.
            if (e.Button == MouseButtons.Left &&
                ManipulationEnabled &&
                Control.ModifierKeys == Keys.Shift
            )
            {
                // A negative anchor id means the main marker was hit, so the whole group goes;
                // otherwise only that point is removed.
                if (e.AnchorId < 0)
                    _refDataPx.RemovePrimitive(_primitiveType, e.MarkerId);
                else
                    _refDataPx.PointGroupModifier.RemovePoint(e.MarkerId, e.AnchorId);
            }
            else if (e.Button == MouseButtons.Right)
            {
                ShowUpdatedContextMenu(e.MarkerId, e.Location);
            }
        }

        private void Overlay_MarkerMoved(object sender, AnchoredMarkerChangedEventArgs e)
        {
            // Dragging the main marker moves the group's probe; dragging an anchor moves just that
            // point.
            if (e.AnchorId < 0)
            {
                _refDataPx.ChangeProbe(_primitiveType, e.MarkerId,
                    ConvertMmToPxIfNeeded((DoublePoint) e.MarkerPosition));
            }
            else
            {
                _refDataPx.PointGroupModifier.ChangePoint(
                    e.MarkerId, e.AnchorId,
                    ConvertMmToPxIfNeeded((DoublePoint) e.AnchorPosition));
            }
        }

        protected override void ShowUpdatedContextMenu(int pointGroupIndex, PointF imageLocation)
        {
            var pointGroups = _refDataPx.GetPointGroups();
            // Guards the index before it is used to read the group's name and flags.
            if (pointGroupIndex >= pointGroups.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(pointGroupIndex));
            }

            var pointGroup = pointGroups[pointGroupIndex];

            var contextMenuActionTypesToHide = ContextMenuActionType.None;
            // Without manipulation the menu is read-only: only the PreviewMesh action and no
            // values.
            var contextMenuActionTypesToShow = ManipulationEnabled ? ContextMenuActionType.All : ContextMenuActionType.PreviewMesh;
            var contextMenuValueTypesToShow = ManipulationEnabled ? ContextMenuValueType.All : ContextMenuValueType.None;

            if (pointGroup.ArePointsIndependent)
                contextMenuActionTypesToHide |= ContextMenuActionType.PointsIndependent;

            var contextMenu = GetOrCreateContextMenu(
                pointGroup.SupportedGraphDataValueTypes2D,
                pointGroup.SupportedGraphDataValueTypes3D, false, false, false);

            contextMenu.Show(
                pointGroupIndex,
                pointGroup.Name,
                contextMenuValueTypesToShow, contextMenuActionTypesToShow, contextMenuActionTypesToHide, Is2D,
                imageLocation
            );
        }

        public override void UpdateRenderables()
        {
            var primitives = _refDataPx.GetPointGroups();
            var renderables = _trackedDataPxOrMm.GetRenderablePointGroups();

            // Loops over the renderables and reads the reference group at the same index, so the
            // reference list must hold at least as many groups.
            for (var i = 0; i < renderables.Length; i++)
            {
                var pointGroup = primitives[i];
                var renderablePointGroup = renderables[i];
                
                // Select marker and reset probe marker visibility and anchors
                var anchoredMarker = Overlay.AnchoredMarkers.AddOrModify(i);
                
                anchoredMarker.Name = pointGroup.Name;
                anchoredMarker.Position = (PointF)renderablePointGroup.Position;
                
                anchoredMarker.MainMarker.IsEnabled = renderablePointGroup.IsValid;
                // Matches the anchor count to the point count before the anchors are indexed
                // below.
                anchoredMarker.ChangeAnchors(renderablePointGroup.Points.Count);
                
                // Update anchors
                for (var j = 0; j < renderablePointGroup.Points.Count; j++)
                {
                    var anchor = anchoredMarker[j];
                    var anchorData = renderablePointGroup.Points[j];

                    // In 2D or without manipulation every point counts as found; in 3D editing a
                    // point needs a present and valid estimate.
                    var hasBeenFound = Is2D || !ManipulationEnabled || (
                                           pointGroup.Estimates[j].HasValue && pointGroup.Estimates[j].Value.IsValid);

                    anchor.Position = (PointF)anchorData;
                    anchor.IsEnabled = anchorData.IsValid;

                    // Example: a valid group with a missing estimate gives dark red and info text;
                    // an invalid group gives gray for all points, whatever the estimates.
                    anchor.MarkerColor = renderablePointGroup.IsValid ?
                        hasBeenFound ? AnchoredMarker.DefaultMainColor : _notFoundProbeColor :
                        _orphanedProbeColor;

                    // Labels are generated from the point index only when points are independent;
                    // otherwise anchors stay unnamed.
                    anchor.Name =
                        pointGroup.ArePointsIndependent ? StringExtensions.GenerateLabelFromId(j) : string.Empty;

                    anchor.Info = string.Empty;
                    if (!hasBeenFound)
                        anchor.Info = _refDataPx.IsSecondary ? "approx." : "??";
                }

                // The marker info is filled in only if 2D in MM is available
                anchoredMarker.Info = string.Empty;
                // Both the X and Y position values must be present, or the info stays empty.
                if (ManipulationEnabled && Is2D)
                {
                    // Retrieve graph data
                    var xUnit = _graphDataMm.GetPrimitiveGraphDataUnits(pointGroup.Name, GraphDataValueType.PositionX).FirstOrDefault();
                    var yUnit = _graphDataMm.GetPrimitiveGraphDataUnits(pointGroup.Name, GraphDataValueType.PositionY).FirstOrDefault();

                    double? xValue = xUnit?.DataValue;
                    double? yValue = yUnit?.DataValue;

                    if (xValue.HasValue && yValue.HasValue)
                        anchoredMarker.Info = $"{xValue.Value.ToStringInUI()}; {yValue.Value.ToStringInUI()} mm";
                }
            }

            // Drops markers left over from a previous refresh that had more groups.
            Overlay.AnchoredMarkers.TrimExcess(renderables.Length);
        }
    }
}
