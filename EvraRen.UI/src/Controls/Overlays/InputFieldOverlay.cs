/*
 * Builds the context menu and the rendering for the PIV-field polygons, on top of
 * AggregatedPolygonsOverlayBase, with PrimitiveType.PivField, green and Color.Empty. Grid spacing
 * is the only value field. On each open, ShowUpdatedContextMenu reads the current PIV field from
 * _refDataPx, marks toggles that are already on, and sets the spacing text and visibility. It then
 * calls Show with masks worked out from ManipulationEnabled. UpdateRenderables passes the same PIV
 * field to the base update.
 */
using System;
using System.Drawing;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;

namespace EvraRen.UI.Controls.Overlays {
    internal sealed class InputFieldOverlay : AggregatedPolygonsOverlayBase {

        public InputFieldOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.PivField, Color.Green, Color.Empty) {
        }

        protected override ContextMenuValueType ContextMenuValueTypes {
            get {
                return ContextMenuValueType.GridSpacing;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes {
            get {
               return ContextMenuActionType.SectorsIndependent |
                      ContextMenuActionType.GridPointsHidden |
                      ContextMenuActionType.VectorsHidden |
                      ContextMenuActionType.FillHoles |
                      ContextMenuActionType.PreviewMesh |
                      ContextMenuActionType.Delete;
            }
        }

        protected override void ShowUpdatedContextMenu(int polygonIndex, PointF imageLocation) {
            ReferencePivField pivField = _refDataPx.GetPivField();
            // The PIV field must already exist in _refDataPx when the menu opens, or this throws.
            if (pivField == null) { 
                throw new InvalidOperationException("PIV field not found!");
            }
            var disabledActions = ContextMenuActionType.None;
            // With manipulation off, both masks are None, so Show gets no actions or value fields;
            // with it on, every bit is set.
            ContextMenuActionType contextMenuActionTypes = ManipulationEnabled ? ~ContextMenuActionType.None : ContextMenuActionType.None;
            ContextMenuValueType contextMenuValueTypes = ManipulationEnabled ? ~ContextMenuValueType.None : ContextMenuValueType.None;
            // Each toggle that is already on in the PIV field is added to disabledActions before
            // the menu is shown.
            if (pivField.SectorsIndependent) {
                disabledActions |= ContextMenuActionType.SectorsIndependent;
            }

            if (pivField.HideGridPoints) {
                disabledActions |= ContextMenuActionType.GridPointsHidden;
            }

            if (pivField.HideVectors) {
                disabledActions |= ContextMenuActionType.VectorsHidden;
            }

            if (pivField.FillHoles) {
                disabledActions |= ContextMenuActionType.FillHoles;
            }
            var contextMenu = GetOrCreateContextMenu(pivField.SupportedGraphDataValueTypes2D, pivField.SupportedGraphDataValueTypes3D, true, true, false);
            // The spacing label and combo are hidden when the field uses user-defined grid points.
            var gridDensityLabel = contextMenu.GetLabelOrNull(ContextMenuValueType.GridSpacing);
            if (gridDensityLabel != null) {
                gridDensityLabel.Visible = !pivField.UserDefinedGridPoints;
            }
            var gridDensityComboBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.GridSpacing);
            if (gridDensityComboBox != null) {
                // The density text comes from GetGridDensity for whichever polygon index was
                // clicked, without regard to SectorsIndependent.
                gridDensityComboBox.Text = pivField.GetGridDensity(polygonIndex).ToString();
                gridDensityComboBox.Visible = !pivField.UserDefinedGridPoints;
            }
            contextMenu.Show(polygonIndex, pivField.Name, contextMenuValueTypes, contextMenuActionTypes, disabledActions, base.Is2D, imageLocation);
        }
        
        public override void UpdateRenderables() {
            // When manipulation is off, transparency is switched on before the redraw and is not
            // reset here.
            if (!ManipulationEnabled) {
                SetTransparency(true);
            }
            UpdateRenderables(_refDataPx.GetPivField(), _refDataPx.GetPivField());
        }
    }
}
