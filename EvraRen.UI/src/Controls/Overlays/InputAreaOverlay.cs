/*
 * Builds the context menu and the rendering for the grid-area polygons, on top of
 * AggregatedPolygonsOverlayBase, with PrimitiveType.GridArea and blue and red colors. The two
 * properties declare the value fields and actions this menu offers. On each open,
 * ShowUpdatedContextMenu reads the current grid area from _refDataPx and fills the fields and
 * visibility from it. It then calls Show with masks worked out from ManipulationEnabled.
 * UpdateRenderables passes that same grid area to the base update.
 */
using System;
using System.Drawing;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;

namespace EvraRen.UI.Controls.Overlays {
    internal sealed class InputAreaOverlay : AggregatedPolygonsOverlayBase {

        public InputAreaOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.GridArea, Color.Blue, Color.Red) {
        }

        protected override ContextMenuValueType ContextMenuValueTypes {
            get {
                return ContextMenuValueType.GridSpacing |
                       ContextMenuValueType.YoungsModulus |
                       ContextMenuValueType.PoissonRatio;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes {
            get {
               return ContextMenuActionType.SectorsIndependent |
                      ContextMenuActionType.GridPointsHidden |
                      ContextMenuActionType.VectorsHidden |
                      ContextMenuActionType.FillHoles |
                      ContextMenuActionType.PreviewMesh |
                      ContextMenuActionType.PreviewMesh |
                      ContextMenuActionType.Delete;
            }
        }

        protected override void ShowUpdatedContextMenu(int polygonIndex, PointF imageLocation) {
            ReferenceGridArea gridArea = _refDataPx.GetGridArea();
            // The grid area must already exist in _refDataPx when the menu opens; otherwise this
            // throws instead of showing an empty menu.
            if (gridArea == null) { 
                throw new InvalidOperationException("Grid area not found!");
            }
            var disabledActions = ContextMenuActionType.None;
            // ~None sets every bit and None sets no bit, so with manipulation off Show gets no
            // actions and no value fields at all.
            ContextMenuActionType contextMenuActionTypes = base.ManipulationEnabled ? ~ContextMenuActionType.None : ContextMenuActionType.None;
            ContextMenuValueType contextMenuValueTypes = ManipulationEnabled ? ~ContextMenuValueType.None : ContextMenuValueType.None;
            // Each toggle that is already on in the grid area goes into disabledActions, so Show
            // learns which of these four actions are in their on state.
            if (gridArea.SectorsIndependent) {
                disabledActions |= ContextMenuActionType.SectorsIndependent;
            }

            if (gridArea.HideGridPoints) {
                disabledActions |= ContextMenuActionType.GridPointsHidden;
            }

            if (gridArea.HideVectors) {
                disabledActions |= ContextMenuActionType.VectorsHidden;
            }

            if (gridArea.FillHoles) {
                disabledActions |= ContextMenuActionType.FillHoles;
            }
            // Example: with SectorsIndependent on and IncludedPolygons.Count 3, a click on polygon
            // 3 gives false, so GridSpacing is cleared from the value mask and its combo text is
            // left empty.
            bool gridDensityEnabled = !gridArea.SectorsIndependent || polygonIndex < gridArea.IncludedPolygons.Count;
            if (!gridDensityEnabled) {
                contextMenuValueTypes &= ~ContextMenuValueType.GridSpacing;
            }
            var contextMenu = GetOrCreateContextMenu(gridArea.SupportedGraphDataValueTypes2D, gridArea.SupportedGraphDataValueTypes3D, true, true, false);
            // The spacing label, the spacing combo and the SectorsIndependent item show only when
            // UserDefinedGridPoints is false, and the PreviewMesh item only when it is true.
            var gridDensityLabel = contextMenu.GetLabelOrNull(ContextMenuValueType.GridSpacing);
            if (gridDensityLabel != null) {
                gridDensityLabel.Visible = !gridArea.UserDefinedGridPoints;
            }
            var gridDensityComboBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.GridSpacing);
            if (gridDensityComboBox != null) {
                // GetGridDensity is called only when density is enabled, that is for an index
                // inside IncludedPolygons or for a shared density.
                gridDensityComboBox.Text = gridDensityEnabled ? gridArea.GetGridDensity(polygonIndex).ToString() : string.Empty;
                gridDensityComboBox.Visible = !gridArea.UserDefinedGridPoints;
            }
            contextMenu.GetComboBoxOrNull(ContextMenuValueType.YoungsModulus).Text = gridArea.YoungsModulusMPa.ToString();
            contextMenu.GetComboBoxOrNull(ContextMenuValueType.PoissonRatio).Text = gridArea.PoissonRatio.ToString();
            contextMenu.GetMenuItemOrNull(ContextMenuActionType.SectorsIndependent).Visible = !gridArea.UserDefinedGridPoints;
            var editGridMenuItem = contextMenu.GetMenuItemOrNull(ContextMenuActionType.PreviewMesh);
            if (editGridMenuItem != null) {
                editGridMenuItem.Visible = gridArea.UserDefinedGridPoints;
            }
            contextMenu.Show(polygonIndex, gridArea.Name, contextMenuValueTypes, contextMenuActionTypes, disabledActions, base.Is2D, imageLocation);
        }

        public override void UpdateRenderables() {
            // With manipulation off, the overlay is made transparent before the redraw; nothing
            // here sets it back to opaque.
            if (!ManipulationEnabled) {
                SetTransparency(true);
            }
            UpdateRenderables(_refDataPx.GetGridArea(), _refDataPx.GetGridArea());
        }
    }
}
