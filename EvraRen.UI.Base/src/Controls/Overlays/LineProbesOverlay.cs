/*
 * Four sealed overlays supply the per-kind details for line probes, chain probes, polyline probes
 * and force gauges on an OpenGL canvas. LineProbesOverlayBase holds the shared state they read:
 * reference data in pixels, graph data in millimetres, and tracked renderables in pixels or
 * millimetres. Each overlay fixes which context-menu values and actions exist in 2D and 3D. Its
 * ShowUpdatedContextMenu looks up the primitive by index, builds the enable masks and state flags,
 * fills the menu's combo boxes and only then shows the menu. UpdateRenderables feeds the matching
 * reference and tracked collections to the base's UpdateLines.
 */
using System;
using System.Drawing;
using System.Linq;

using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;
using EvraRen.UI.Base.Controls.ContextMenus;

namespace EvraRen.UI.Base.Controls.Overlays {
    /// <summary>
    /// Overlay for straight line probes; of the four overlays here, it is the only one that exposes
    /// a tracked width value and pushes a width template size down to its lines' markers.
    /// </summary>
    public sealed class LineProbesOverlay : LineProbesOverlayBase {
        /// <summary>
        /// Registers as the LineProbe primitive kind and hands two colors to the base, which
        /// decides how they are used.
        /// </summary>
        public LineProbesOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.LineProbe, Color.BlueViolet, Color.LimeGreen) {
        }

        /// <summary>
        /// In 2D, length and width come from millimetre graph data, while cross-section area comes
        /// from the reference probe itself.
        /// </summary>
        protected override ContextMenuValueType ContextMenuValueTypes2D {
            get {
                return ContextMenuValueType.Length | ContextMenuValueType.Width | ContextMenuValueType.CrossSectionArea;
            }
        }

        /// <summary>
        /// In 3D only cross-section area remains; ShowUpdatedContextMenu fills length and width
        /// only when Is2D is true.
        /// </summary>
        protected override ContextMenuValueType ContextMenuValueTypes3D {
            get { return ContextMenuValueType.CrossSectionArea; }
        }

        /// <summary>
        /// In 2D the probe offers endpoint fixing, length and rotation locking, axis alignment, and
        /// conversion to points, chain, polyline and neck gauge.
        /// </summary>
        protected override ContextMenuActionType ContextMenuActionTypes2D {
            get {
                return ContextMenuActionType.CrossSectionAreaCalculator | ContextMenuActionType.StartPointFixed |
                    ContextMenuActionType.EndPointFixed | ContextMenuActionType.LengthAndRotationLocked |
                    ContextMenuActionType.AlignWithX | ContextMenuActionType.AlignWithY |
                    ContextMenuActionType.ConvertToPoints | ContextMenuActionType.ConvertToChain |
                    ContextMenuActionType.ConvertToPolyline | ContextMenuActionType.ConvertToNeckGauge |
                    ContextMenuActionType.Delete;
            }
        }

        /// <summary>
        /// In 3D only the calculator, the conversions and delete remain; fixing, locking and
        /// alignment are 2D-only for this kind.
        /// </summary>
        protected override ContextMenuActionType ContextMenuActionTypes3D {
            get {
                return ContextMenuActionType.CrossSectionAreaCalculator | ContextMenuActionType.ConvertToPoints |
                    ContextMenuActionType.ConvertToChain | ContextMenuActionType.ConvertToPolyline |
                    ContextMenuActionType.Delete;
            }
        }

        /// <summary>
        /// The setter stores the size, pushes it to both width markers of each line's middle
        /// marker, and only then calls RefreshTemplateEvalutions(true), so the re-evaluation runs
        /// against the new template size.
        /// </summary>
        public override Size WidthTemplateSize {
            set {
                _widthTemplateSize = value;
                foreach (var line in Overlay.Lines) {
                    line.MiddleMarker.FirstWidthMarker.TemplateSize = value;
                    line.MiddleMarker.SecondWidthMarker.TemplateSize = value;
                }
                RefreshTemplateEvalutions(true);
            }
        }

        /// <summary>
        /// The index must address an entry of the reference line probes in pixel space; the graph
        /// data lookups below are keyed by that probe's Name.
        /// </summary>
        protected override void ShowUpdatedContextMenu(int markerLineIndex, PointF imageLocation) {
            ReferenceLineProbe[] refLineProbes = _refDataPx.GetLineProbes();
            // An index equal to or past the end throws ArgumentOutOfRangeException before any menu
            // work; for example, index 3 with three probes.
            if (markerLineIndex >= refLineProbes.Length)
                throw new ArgumentOutOfRangeException("markerLineIndex");

            ReferenceLineProbe refLineProbe = refLineProbes[markerLineIndex];

            #region overlay menu values and actions
            // flags records the probe's current toggle states, kept apart from the actions mask
            // that says what may be used.
            ContextMenuActionType flags = ContextMenuActionType.None;
            // Casting ~0 sets every bit, so with manipulation enabled every action bit is on, and
            // with it disabled none are.
            var actions = ManipulationEnabled ? (ContextMenuActionType)~0 : ContextMenuActionType.None;

            // Values follow the same all-bits-or-nothing rule as the actions.
            var values = ManipulationEnabled ? (ContextMenuValueType)~0 : ContextMenuValueType.None;

            if (refLineProbe.IsStartPointFixed)
                flags = flags | ContextMenuActionType.StartPointFixed;
            if (refLineProbe.IsEndPointFixed)
                flags = flags | ContextMenuActionType.EndPointFixed;
            if (refLineProbe.IsLengthAndRotationLocked)
                flags = flags | ContextMenuActionType.LengthAndRotationLocked;

            // CheckAlignmentTypes gets the accumulated flags and the probe's line, and its return
            // replaces flags, so any bits it adds reach Show together with the fixed and locked
            // bits.
            flags = CheckAlignmentTypes(flags, refLineProbe.Line);

            // An untracked width clears only the Width bit from values; with manipulation
            // disabled, values is already None and stays so.
            if (!refLineProbe.IsWidthTracked) {
                values &= ~ContextMenuValueType.Width;
            }
            // The menu is fetched or built for the probe's supported 2D and 3D graph data value
            // types before any combo box is filled.
            PrimitivesOverlayContextMenu contextMenu = GetOrCreateContextMenu(
                refLineProbe.SupportedGraphDataValueTypes2D,
                refLineProbe.SupportedGraphDataValueTypes3D);

            if (Is2D) {
                // SingleOrDefault yields null when no length entry exists and throws if there is
                // more than one; a null entry, or one without a value, shows as an empty box.
                var lengthInMm = _graphDataMm.GetPrimitiveGraphDataUnits(refLineProbe.Name, GraphDataValueType.LengthEuclidean)
                    .SingleOrDefault();
                contextMenu.GetComboBoxOrNull(ContextMenuValueType.Length).Text = lengthInMm == null || !lengthInMm.DataValue.HasValue ?
                    string.Empty : lengthInMm.DataValue.Value.ToStringInUI();

                // The width box can be absent, so it is null-checked before its text is set from
                // WidthEuclidean graph data in the same way as length.
                var referenceWidthComboBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.Width);
                if (referenceWidthComboBox != null) {
                    var widthInMmOrNull = _graphDataMm.GetPrimitiveGraphDataUnits(refLineProbe.Name, GraphDataValueType.WidthEuclidean)
                        .SingleOrDefault();
                    referenceWidthComboBox.Text = widthInMmOrNull == null || !widthInMmOrNull.DataValue.HasValue ? string.Empty : widthInMmOrNull.DataValue.Value.ToStringInUI();
                }
            }
            // Cross-section area is filled in both 2D and 3D and is read straight from the
            // reference probe rather than from graph data.
            contextMenu.GetComboBoxOrNull(ContextMenuValueType.CrossSectionArea).Text = refLineProbe.CrossSectionArea.ToStringInUI();
            #endregion

            contextMenu.Show(markerLineIndex, refLineProbe.Name, values, actions, flags, Is2D, imageLocation);
        }

        /// <summary>
        /// Pairs the reference line probes in pixels with the tracked renderables, which may be in
        /// pixels or millimetres, and lets the base rebuild the drawn lines.
        /// </summary>
        public override void UpdateRenderables() {
            UpdateLines(_refDataPx.GetLineProbes(), _trackedDataPxOrMm.GetRenderableLineProbes());
        }
    }




    /// <summary>
    /// Overlay for chain probes; its menu values are the same in 2D and 3D, and it adds an
    /// extended-gauge-measured toggle in place of endpoint fixing.
    /// </summary>
    public sealed class ChainProbesOverlay : LineProbesOverlayBase {
        public ChainProbesOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.ChainProbe, Color.BlueViolet, Color.Gray) {
        }

        protected override ContextMenuValueType ContextMenuValueTypes2D {
            get {
                return ContextMenuValueType.OriginalGaugeLength | ContextMenuValueType.Dividers |
                       ContextMenuValueType.AveragingThreshold | ContextMenuValueType.CrossSectionArea;
            }
        }

        /// <summary>
        /// Reuses the 2D set, so gauge length, dividers, averaging threshold and area appear in
        /// both views.
        /// </summary>
        protected override ContextMenuValueType ContextMenuValueTypes3D {
            get { return ContextMenuValueTypes2D; }
        }

        /// <summary>
        /// Unlike line probes, chain probes offer no endpoint fixing or locking, and they convert
        /// to a line rather than to a chain.
        /// </summary>
        protected override ContextMenuActionType ContextMenuActionTypes2D {
            get {
                return ContextMenuActionType.CrossSectionAreaCalculator |
                    ContextMenuActionType.AlignWithX | ContextMenuActionType.AlignWithY |
                    ContextMenuActionType.ExtendedGaugeMeasured |
                    ContextMenuActionType.ConvertToPoints | ContextMenuActionType.ConvertToLine |
                    ContextMenuActionType.ConvertToPolyline | ContextMenuActionType.Delete;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes3D {
            get {
                return ContextMenuActionType.CrossSectionAreaCalculator | ContextMenuActionType.ExtendedGaugeMeasured |
                    ContextMenuActionType.ConvertToPoints | ContextMenuActionType.ConvertToLine |
                    ContextMenuActionType.ConvertToPolyline | ContextMenuActionType.Delete;
            }
        }

        /// <summary>
        /// Follows the same flow as the line-probe menu, but the chain-specific fields are filled
        /// regardless of Is2D.
        /// </summary>
        protected override void ShowUpdatedContextMenu(int chainProbeIndex, PointF imageLocation) {
            ReferenceChainProbe[] refChainProbes = _refDataPx.GetChainProbes();
            if (chainProbeIndex >= refChainProbes.Length)
                throw new ArgumentOutOfRangeException("chainProbeIndex");

            ReferenceChainProbe refChainProbe = refChainProbes[chainProbeIndex];

            #region overlays menu values, actions and flags
            ContextMenuActionType flags = ContextMenuActionType.None;
            var actions = ManipulationEnabled ? (ContextMenuActionType)~0 : ContextMenuActionType.None;

            var values = ManipulationEnabled ? (ContextMenuValueType)~0 : ContextMenuValueType.None;

            // Only the extended-gauge state and the alignment result feed flags for this kind.
            if (refChainProbe.ExtendedGaugeMeasured)
                flags = flags | ContextMenuActionType.ExtendedGaugeMeasured;
            flags = CheckAlignmentTypes(flags, refChainProbe.Line);

            PrimitivesOverlayContextMenu contextMenu = GetOrCreateContextMenu(
                refChainProbe.SupportedGraphDataValueTypes2D,
                refChainProbe.SupportedGraphDataValueTypes3D);

            contextMenu.GetComboBoxOrNull(ContextMenuValueType.OriginalGaugeLength).Text =
                refChainProbe.OriginalGaugeLength.ToStringInUI();

            // The dividers box is optional; when present it shows the divider count, so four
            // dividers display as 4.
            var chainProbeDividersComboBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.Dividers);
            if (chainProbeDividersComboBox != null)
                chainProbeDividersComboBox.Text = refChainProbe.Dividers.Length.ToString();

            // A missing averaging threshold shows as an empty box instead of a number.
            contextMenu.GetComboBoxOrNull(ContextMenuValueType.AveragingThreshold).Text =
                refChainProbe.AveragingThreshold.HasValue ? refChainProbe.AveragingThreshold.Value.ToStringInUI() : string.Empty;

            contextMenu.GetComboBoxOrNull(ContextMenuValueType.CrossSectionArea).Text =
                refChainProbe.CrossSectionArea.ToStringInUI();
            #endregion

            contextMenu.Show(chainProbeIndex, refChainProbe.Name, values, actions, flags, Is2D, imageLocation);
        }

        /// <summary>
        /// Pairs the chain-probe reference data with its tracked renderables so the base can
        /// rebuild the drawn lines.
        /// </summary>
        public override void UpdateRenderables() {
            UpdateLines(_refDataPx.GetChainProbes(), _trackedDataPxOrMm.GetRenderableChainProbes());
        }
    }





    /// <summary>
    /// Overlay for polyline probes; it has no cross-section area, and it adds segment independence
    /// and free edit to the usual fixing and locking toggles.
    /// </summary>
    public sealed class PolylineProbesOverlay : LineProbesOverlayBase {
        public PolylineProbesOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.PolylineProbe, Color.BlueViolet, Color.LimeGreen) {
        }

        protected override ContextMenuValueType ContextMenuValueTypes2D {
            get {
                return ContextMenuValueType.Length | ContextMenuValueType.Dividers;
            }
        }

        /// <summary>
        /// In 3D only the divider count remains; length is 2D-only, as in the other overlays.
        /// </summary>
        protected override ContextMenuValueType ContextMenuValueTypes3D {
            get { return ContextMenuValueType.Dividers; }
        }

        protected override ContextMenuActionType ContextMenuActionTypes2D {
            get {
                return ContextMenuActionType.StartPointFixed | ContextMenuActionType.EndPointFixed |
                    ContextMenuActionType.LengthAndRotationLocked | ContextMenuActionType.AlignWithX |
                    ContextMenuActionType.AlignWithY | ContextMenuActionType.SectionsIndependent |
                    ContextMenuActionType.FreeEdit | ContextMenuActionType.ConvertToPoints |
                    ContextMenuActionType.ConvertToLine | ContextMenuActionType.ConvertToChain |
                    ContextMenuActionType.Delete;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes3D {
            get {
                return ContextMenuActionType.SectionsIndependent | ContextMenuActionType.FreeEdit |
                    ContextMenuActionType.ConvertToPoints | ContextMenuActionType.ConvertToLine |
                    ContextMenuActionType.ConvertToChain | ContextMenuActionType.Delete;
            }
        }

        /// <summary>
        /// Uses the same lookup-then-fill flow as the other overlays, with five state toggles plus
        /// the alignment result feeding flags.
        /// </summary>
        protected override void ShowUpdatedContextMenu(int polylineProbeIndex, PointF imageLocation) {
            ReferencePolylineProbe[] refPolylineProbes = _refDataPx.GetPolylineProbes();
            if (polylineProbeIndex >= refPolylineProbes.Length)
                throw new ArgumentOutOfRangeException("polylineProbeIndex");

            ReferencePolylineProbe refPolylineProbe = refPolylineProbes[polylineProbeIndex];

            ContextMenuActionType flags = ContextMenuActionType.None;
            // Unlike the other three overlays, disabling manipulation leaves the ContextMenuValues
            // action bit set instead of None.
            var actions = ManipulationEnabled ? (ContextMenuActionType)~0 : ContextMenuActionType.ContextMenuValues;
            var values = ManipulationEnabled ? (ContextMenuValueType)~0 : ContextMenuValueType.None;

            if (refPolylineProbe.IsStartPointFixed)
                flags = flags | ContextMenuActionType.StartPointFixed;
            if (refPolylineProbe.IsEndPointFixed)
                flags = flags | ContextMenuActionType.EndPointFixed;
            if (refPolylineProbe.IsLengthAndRotationLocked)
                flags = flags | ContextMenuActionType.LengthAndRotationLocked;
            if (refPolylineProbe.AreSegmentsIndependent)
                flags = flags | ContextMenuActionType.SectionsIndependent;
            if (refPolylineProbe.FreeEdit)
                flags = flags | ContextMenuActionType.FreeEdit;
            flags = CheckAlignmentTypes(flags, refPolylineProbe.Line);

            PrimitivesOverlayContextMenu contextMenu = GetOrCreateContextMenu(
                refPolylineProbe.SupportedGraphDataValueTypes2D,
                refPolylineProbe.SupportedGraphDataValueTypes3D);

            if (Is2D) {
                // The filter keeps only series whose selector type is Primitive, so length series
                // with other selector types under the same name don't count toward
                // SingleOrDefault, which throws on more than one match; an identifier of another
                // type makes the cast throw.
                var lengthInMm = _graphDataMm.GetPrimitiveGraphDataUnits(refPolylineProbe.Name, GraphDataValueType.LengthEuclidean)
                    .Where(item => ((PrimitiveGraphDataSeriesIdentifier)item.SeriesIdentifier).SelectorType == GraphDataSelectorType.Primitive).SingleOrDefault();
                contextMenu.GetComboBoxOrNull(ContextMenuValueType.Length).Text =
                    lengthInMm == null || !lengthInMm.DataValue.HasValue ? string.Empty : lengthInMm.DataValue.Value.ToStringInUI();
            }

            // Dividers are filled in both 2D and 3D and shown as a count when the box exists.
            var polylineProbeDividersComboBox = contextMenu.GetComboBoxOrNull(ContextMenuValueType.Dividers);
            if (polylineProbeDividersComboBox != null)
                polylineProbeDividersComboBox.Text = refPolylineProbe.Dividers.Length.ToString();

            contextMenu.Show(polylineProbeIndex, refPolylineProbe.Name, values, actions, flags, Is2D, imageLocation);
        }

        /// <summary>
        /// Pairs the polyline reference data with its tracked renderables so the base can rebuild
        /// the drawn lines.
        /// </summary>
        public override void UpdateRenderables() {
            UpdateLines(_refDataPx.GetPolylineProbes(), _trackedDataPxOrMm.GetRenderablePolylineProbes());
        }
    }





    /// <summary>
    /// Overlay for force gauges; it works like line probes but has no width or conversion actions
    /// and adds stiffness.
    /// </summary>
    public sealed class ForceGaugesOverlay : LineProbesOverlayBase {
        public ForceGaugesOverlay(OpenGLCanvas2D glCanvas)
            : base(glCanvas, PrimitiveType.ForceGauge, Color.DarkGreen, Color.LightBlue) {
        }

        protected override ContextMenuValueType ContextMenuValueTypes2D {
            get {
                return ContextMenuValueType.Length | ContextMenuValueType.Stiffness | ContextMenuValueType.CrossSectionArea;
            }
        }

        protected override ContextMenuValueType ContextMenuValueTypes3D {
            get {
                return ContextMenuValueType.Stiffness | ContextMenuValueType.CrossSectionArea;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes2D {
            get {
                return ContextMenuActionType.CrossSectionAreaCalculator | ContextMenuActionType.StartPointFixed |
                    ContextMenuActionType.EndPointFixed | ContextMenuActionType.LengthAndRotationLocked |
                    ContextMenuActionType.AlignWithX | ContextMenuActionType.AlignWithY |
                    ContextMenuActionType.Delete;
            }
        }

        protected override ContextMenuActionType ContextMenuActionTypes3D {
            get {
                return ContextMenuActionType.CrossSectionAreaCalculator | ContextMenuActionType.Delete;
            }
        }

        /// <summary>
        /// An index at or beyond the end of the gauge array throws before anything else; flags get
        /// the same fixed, locked and alignment bits as for line probes.
        /// </summary>
        protected override void ShowUpdatedContextMenu(int forceGaugeIndex, PointF imageLocation) {
            ReferenceForceGauge[] forceGauges = _refDataPx.GetForceGauges();
            if (forceGaugeIndex >= forceGauges.Length)
                throw new ArgumentOutOfRangeException("forceGaugeIndex");

            ReferenceForceGauge refForceGauge = forceGauges[forceGaugeIndex];

            #region overlays values and actions
            ContextMenuActionType flags = ContextMenuActionType.None;
            var actions = ManipulationEnabled ? (ContextMenuActionType)~0 : ContextMenuActionType.None;

            var values = ManipulationEnabled ? (ContextMenuValueType)~0 : ContextMenuValueType.None;

            if (refForceGauge.IsStartPointFixed)
                flags = flags | ContextMenuActionType.StartPointFixed;
            if (refForceGauge.IsEndPointFixed)
                flags = flags | ContextMenuActionType.EndPointFixed;
            if (refForceGauge.IsLengthAndRotationLocked)
                flags = flags | ContextMenuActionType.LengthAndRotationLocked;
            flags = CheckAlignmentTypes(flags, refForceGauge.Line);

            PrimitivesOverlayContextMenu contextMenu = GetOrCreateContextMenu(
                refForceGauge.SupportedGraphDataValueTypes2D,
                refForceGauge.SupportedGraphDataValueTypes3D);

            if (Is2D) {
                var lengthInMm = _graphDataMm.GetPrimitiveGraphDataUnits(refForceGauge.Name, GraphDataValueType.LengthEuclidean)
                    .SingleOrDefault();
                contextMenu.GetComboBoxOrNull(ContextMenuValueType.Length).Text = lengthInMm == null || !lengthInMm.DataValue.HasValue ?
                    string.Empty : lengthInMm.DataValue.Value.ToStringInUI();
            }

            // Stiffness and area come from the reference gauge and are filled in both views.
            contextMenu.GetComboBoxOrNull(ContextMenuValueType.Stiffness).Text = refForceGauge.Stiffness.ToStringInUI();

            contextMenu.GetComboBoxOrNull(ContextMenuValueType.CrossSectionArea).Text = refForceGauge.CrossSectionArea.ToStringInUI();
            #endregion

            contextMenu.Show(forceGaugeIndex, refForceGauge.Name, values, actions, flags, Is2D, imageLocation);
        }

        /// <summary>
        /// Pairs the force-gauge reference data with its tracked renderables so the base can
        /// rebuild the drawn lines.
        /// </summary>
        public override void UpdateRenderables() {
            UpdateLines(_refDataPx.GetForceGauges(), _trackedDataPxOrMm.GetRenderableForceGauges());
        }
    }
}
