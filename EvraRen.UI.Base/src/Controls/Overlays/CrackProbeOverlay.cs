/*
 * Sets up a line-probe overlay for crack probes: the base class gets the crack-probe primitive
 * type and two colors, and the overrides choose which context-menu values and actions exist in 2D
 * and 3D. When a probe's menu is requested, the menu is filled from that probe's current settings
 * and enabled or disabled as a whole by ManipulationEnabled. Rendering passes the reference probes
 * and the tracked renderable probes to the base's line update.
 */
using System.Drawing;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps;

namespace EvraRen.UI.Base.Controls.Overlays
{
    public sealed class CrackProbeOverlay : LineProbesOverlayBase
    {
        public CrackProbeOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.CrackProbe, Color.BlueViolet, Color.Gray)
        {
        }

        /// <summary>
        /// In 2D the menu offers analyzed width and angle measurement distance plus the
        /// prevent-shortening and delete actions; all the 3D properties return None.
        /// </summary>
        protected override ContextMenuValueType ContextMenuValueTypes2D
        {
            get
            {
                return ContextMenuValueType.AnalyzedWidth | ContextMenuValueType.AngleMeasurementDistance;
            }
        }

        protected override ContextMenuValueType ContextMenuValueTypes3D
        {
            get
            {
                return ContextMenuValueType.None;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes2D
        {
            get
            {
                return ContextMenuActionType.PreventShortening | ContextMenuActionType.Delete;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes3D
        {
            get
            {
                return ContextMenuActionType.None;
            }
        }

        protected override void ShowUpdatedContextMenu(int probeIndex, PointF imageLocation)
        {
            ReferenceCrackProbe[] crackProbes = _refDataPx.GetCrackProbes();
            // An index at or past the end of the probe array is rejected before indexing.
            if (probeIndex >= crackProbes.Length)
                throw new System.ArgumentOutOfRangeException("probeIndex");
            ReferenceCrackProbe selectedProbe = crackProbes[probeIndex];
            var preSelection = ContextMenuActionType.None;
            // Both masks are all-or-nothing: the complement of None when manipulation is allowed,
            // None otherwise.
            var actionsEnabled = ManipulationEnabled ? ~ContextMenuActionType.None : ContextMenuActionType.None;
            var valuesEnabled = ManipulationEnabled ? ~ContextMenuValueType.None : ContextMenuValueType.None;
            // Pre-checks the prevent-shortening action so the menu shows the probe's current
            // state.
            if (selectedProbe.PreventShortening)
                preSelection |= ContextMenuActionType.PreventShortening;

            PrimitivesOverlayContextMenu ctxMenu = GetOrCreateContextMenu(
                selectedProbe.SupportedGraphDataValueTypes2D, selectedProbe.SupportedGraphDataValueTypes3D, false, false, false);

            // Width is shown with plain ToString, while the distance uses the ToStringInUI
            // formatting.
            ctxMenu.GetComboBoxOrNull(ContextMenuValueType.AnalyzedWidth).Text = selectedProbe.AnalyzedAreaWidth.ToString();
            ctxMenu.GetComboBoxOrNull(ContextMenuValueType.AngleMeasurementDistance).Text = selectedProbe.AngleMeasurementDistance.ToStringInUI();

            ctxMenu.Show(probeIndex, selectedProbe.Name, valuesEnabled, actionsEnabled, preSelection, Is2D, imageLocation);
        }

        public override void UpdateRenderables()
        {
            UpdateLines(_refDataPx.GetCrackProbes(), _trackedDataPxOrMm.GetRenderableCrackProbes());
        }
    }
}
