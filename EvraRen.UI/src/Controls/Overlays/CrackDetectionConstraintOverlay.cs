/*
 * Draws the crack-detection constraint as aggregated polygons on an OpenGL canvas and opens a
 * context menu for a clicked polygon. Both paths read the constraint afresh from the base class's
 * _refDataPx on each call. The base class supplies the menu, the Is2D and ManipulationEnabled
 * state and the rendering update, while this subclass picks the primitive type, colors and menu
 * contents.
 */
using System;
using System.Drawing;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;

namespace EvraRen.UI.Controls.Overlays {
    /// <summary>
    /// Overlay for crack-detection regions; its menu offers only deleting a single grid and has no
    /// values.
    /// </summary>
    internal sealed class CrackDetectionConstraintOverlay : AggregatedPolygonsOverlayBase {

        public CrackDetectionConstraintOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.CrackDetectionConstraint, Color.LightBlue, Color.DarkRed) {
        }

        protected override ContextMenuValueType ContextMenuValueTypes {
            get {
                return ContextMenuValueType.None;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes {
            get {
               return ContextMenuActionType.Delete;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when no constraint exists; no action is ever disabled
        /// here.
        /// </summary>
        protected override void ShowUpdatedContextMenu(int polygonIndex, PointF imageLocation) {
            CrackDetectionConstraint constraint = _refDataPx.GetCrackDetectionConstraint();
            if (constraint == null) { 
                throw new InvalidOperationException("Crack detection constraint not found!");
            }
            // Each mask is either all bits or none, chosen by ManipulationEnabled alone, so in
            // read-only mode the menu opens with every value and action masked out.
            ContextMenuValueType contextMenuValueTypes = ManipulationEnabled ? ~ContextMenuValueType.None : ContextMenuValueType.None;
            ContextMenuActionType contextMenuActionTypes = ManipulationEnabled ? ~ContextMenuActionType.None : ContextMenuActionType.None;

            // The menu is built from the constraint's supported 2D and 3D graph value types, and
            // unlike the input-area and PIV-field overlays it passes false as the second flag.
            var contextMenu = GetOrCreateContextMenu(constraint.SupportedGraphDataValueTypes2D, constraint.SupportedGraphDataValueTypes3D, true, false, false);
            contextMenu.Show( polygonIndex, constraint.Name, contextMenuValueTypes, contextMenuActionTypes, ContextMenuActionType.None, base.Is2D, imageLocation);
        }

        public override void UpdateRenderables() {
            // No grid source is passed, only the constraint polygons.
            UpdateRenderables(null, _refDataPx.GetCrackDetectionConstraint());
        }
    }
}
