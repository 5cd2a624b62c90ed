using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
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
    /// <summary>
    /// Base class for probe-by-probe defined primitives - currently points and neck gauge lines.
    /// </summary>
    public abstract class SingleProbesOverlayBase : PrimitivesOverlayBase<CompositeMarkersOverlay>
    {
        /// <summary>
        /// Color for non-found single probes.
        /// </summary>
        private static readonly Color _notFoundProbeColor = Color.OrangeRed;
        /// <summary>
        /// Width of the line in pixels which is assigned to a newly created referential probe.
        /// </summary>
        protected const int InitialWidthPointsDistance = 30;

        /// <summary>
        /// Default color of tracked probes (e.g. blue).
        /// </summary>
        private readonly Color _defaultProbeColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleProbesOverlayBase"/> class.
        /// </summary>
        /// <param name="glCanvas">GL canvas on which the overlay should be drawn.</param>
        /// <param name="type">Type of the displayed primitive (e.g. <see cref="PrimitiveType.NeckGauge"/>)</param>
        /// <param name="defaultProbeColor">Default color of tracked probes (e.g. blue).</param>
        protected SingleProbesOverlayBase(
            OpenGLCanvas2D glCanvas,
            PrimitiveType type,
            Color defaultProbeColor) 
            : base(glCanvas, type)
        {
            // By this point the base constructor has already created and registered the overlay,
            // so its events can be subscribed here.
            _defaultProbeColor = defaultProbeColor;

            glCanvas.MouseDown += GlCanvas_MouseDown;
            Overlay.MarkerSelected += Overlay_MarkerSelected;
            Overlay.MarkerMoved += Overlay_MarkerMoved;
        }

        #region Context menu
        /// <summary>
        /// Context menu item corresponding to the 2D graph data types.
        /// There are no such types wanted for the particular <see cref="SingleProbesOverlayBase"/>.
        /// </summary>
        protected override ContextMenuValueType ContextMenuValueTypes2D
        {
            get { return ContextMenuValueType.None; }
        }

        /// <summary>
        /// Context menu item corresponding to the 3D graph data types.
        /// There are no such types wanted for the particular <see cref="SingleProbesOverlayBase"/>.
        /// </summary>
        protected override ContextMenuValueType ContextMenuValueTypes3D
        {
            get { return ContextMenuValueType.None; }
        }
        #endregion

        #region Reaction to parameter changes
        /// <summary>
        /// Sets template size.
        /// </summary>
        /// <value>The template size.</value>
        public override Size TemplateSize
        {
            set
            {
                // The size is stored before marker colours are refreshed, because the refresh
                // skips evaluation while the stored size is empty.
                _templateSize = value;
                foreach (var marker in Overlay.CompositeMarkers)
                {
                    marker.TemplateSize = value;
                }

                RefreshTemplateEvalutions(false);
            }
        }
        #endregion
        /// <summary>
        /// Creates concrete overlay for the template class.
        /// </summary>
        /// <param name="glCanvas">GL canvas on which the overlay should be drawn.</param>
        /// <returns>Assigned overlay.</returns>
        protected override CompositeMarkersOverlay CreateOverlay(OpenGLCanvas2D glCanvas)
        {
            return new CompositeMarkersOverlay(glCanvas, false);
        }
        /// <summary>
        /// Refreshes pattern quality evaluation (either width only, or generic markers).
        /// </summary>
        /// <param name="isWidth">Width markers, or generic ones.</param>
        public override void RefreshTemplateEvalutions(bool isWidth)
        {
            // Evaluation is skipped in read-only mode or while the relevant template size is still
            // empty, leaving the existing colours in place.
            if (!ManipulationEnabled || (isWidth ? _widthTemplateSize.IsEmpty : _templateSize.IsEmpty))
            {
                return;
            }

            foreach (var item in Overlay.CompositeMarkers)
            {
                if (isWidth)
                {
                    // Width markers are coloured only on probes with width tracking enabled; the
                    // others keep their current colour.
                    if (item.IsWidthTrackingEnabled)
                    {
                        ((MarkerComponent)item.FirstWidthMarker).TemplateColor = EvaluateMarkerTemplate((DoublePoint)((MarkerComponent) item.FirstWidthMarker).Position, true);
                        ((MarkerComponent) item.SecondWidthMarker).TemplateColor = EvaluateMarkerTemplate((DoublePoint)((MarkerComponent) item.SecondWidthMarker).Position, true);
                    }
                }
                else
                {
                    item.TemplateColor = EvaluateMarkerTemplate((DoublePoint)item.Position, false);
                }
            }
        }

        /// <summary>
        /// Finalizes entering primitive and sets it to the ready position.
        /// </summary>
        public override void FinalizeEnteredPrimitive()
        {
        }
        private void GlCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && PrimitiveEntryActive)
            {
                // The click is turned into image coordinates and converted to pixels when tracked
                // data is in millimetres; the new primitive gets a default second point.
                var position = _glCanvas.ConvertScreenToImagePoint(e.Location.X,e.Location.Y);
                var width = ConvertMmToPxIfNeeded((DoublePoint)position);
                _refDataPx.AddPrimitive(ReferencePrimitiveBase.Create(_primitiveType, width, default(DoublePoint)));
            }
        }

        private void Overlay_MarkerSelected(object sender, MarkerSelectedEventArgs e)
        {
            if (e.Button == MouseButtons.Left && ManipulationEnabled)
            {
                // Shift-click removes the clicked primitive for every type except gauge lines.
                if (Control.ModifierKeys == Keys.Shift
                    && _primitiveType != PrimitiveType.GaugeLine)
                {
                    _refDataPx.RemovePrimitive(_primitiveType, e.MarkerId);
                }
                else if (_refDataPx.IsProbePairingActive
                    && _primitiveType == PrimitiveType.PointProbe)
                {
                    // The first click in pairing stores the probe index; a second click on a
                    // different probe pairs them and resets the index to -1. Clicking the same
                    // probe again just stores it once more.
                    if (_refDataPx.FirstProbeIndexToPair >= 0 
                        && e.MarkerId != _refDataPx.FirstProbeIndexToPair)
                    {
                        // selected markers are supposed to be pairs now
                        _refDataPx.GroupingModifier.PairProbes(_refDataPx.FirstProbeIndexToPair, e.MarkerId);
                        _refDataPx.FirstProbeIndexToPair = -1;
                    }
                    else
                    {
                        _refDataPx.FirstProbeIndexToPair = e.MarkerId;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // The right-click menu opens regardless of the manipulation flag.
                ShowUpdatedContextMenu(e.MarkerId, e.Location);
            }
        }

        private void Overlay_MarkerMoved(object sender, CompositeMarkerChangedEventArgs e)
        {
            // Marker positions come from the canvas and may be in millimetres, so each one is
            // converted before the reference probe is updated.
            _refDataPx.ChangeProbe(_primitiveType, 
                e.MarkerId, 
                ConvertMmToPxIfNeeded((DoublePoint)e.MarkerPosition), 
                ConvertMmToPxIfNeeded((DoublePoint)e.FirstWidthMarkerPosition), 
                ConvertMmToPxIfNeeded((DoublePoint)e.SecondWidthMarkerPosition)
                );
        }

        /// <summary>
        /// Updates actual GL canvas according to the probes tracked or assigned during initialization.
        /// </summary>
        /// <param name="probeInfo">Active static data used during placement of markers.</param>
        /// <param name="probes">Valid probes to display in pixel (or milimeter) units.</param>
        protected void UpdateProbes(
            IReadOnlyList<ReferencePrimitiveBase> probeInfo,
            IPoint[] probes)
        {
            // probeInfo must have at least as many entries as probes, because it is indexed in
            // parallel.
            for (int i = 0; i < probes.Length; i++)
            {
                var neckGaugeInfo = probeInfo[i];
                var probe = probes[i];
                // Markers are reused by index, so marker i always represents probe i; any extra
                // markers are trimmed after the loop.
                var oldMarker = Overlay.CompositeMarkers.AddOrModify<CompositeMarker>(i);

                var maxAllowedDistance = probe as IEstimated;
                // A probe is trustworthy when its first estimate is valid, or in read-only mode
                // when its position is valid; the colour only marks untrustworthy probes in 3D.
                var probeIsTrustworthy = maxAllowedDistance != null && maxAllowedDistance.Estimates[0] != null 
                    && maxAllowedDistance.Estimates[0].Value.IsValid ||
                    !ManipulationEnabled && probe.Position.IsValid;

                // the tracker supplies position. Position should be available in live stream and movie, layout changes should be made there
                oldMarker.Name = neckGaugeInfo.Name;
                oldMarker.IsEnabled = probe.IsValid;
                oldMarker.Position = (PointF)probe.Position;
                oldMarker.Color = Is2D || probeIsTrustworthy ? _defaultProbeColor : _notFoundProbeColor;


                var lineProbe = probe as ISingleWidthLine;
                if (lineProbe != null)
                {
                    // Width markers are shown only in 2D, even when the probe tracks width.
                    oldMarker.IsWidthTrackingEnabled = (lineProbe.IsWidthTracked || lineProbe.WidthLine.IsValid) 
                        && Is2D;
                    if (oldMarker.IsWidthTrackingEnabled)
                    {
                        var width = lineProbe.WidthLine;

                        if (width.IsValid)
                        {
                            oldMarker.ForceWidthPoints((PointF)width.StartPoint, (PointF)width.EndPoint);
                        }
                        else if (ManipulationEnabled)
                        {
                            // Both distances at zero means this is a new width line; it is given
                            // an initial distance of 30 screen pixels converted into image units
                            // and then written back to the reference data.
                            if (Math.Abs(oldMarker.FirstWidthMarkerDistance) < Single.Epsilon && Math.Abs(oldMarker.SecondWidthMarkerDistance) < Single.Epsilon)
                            {
                                var startUiPosition = _glCanvas.ConvertScreenToImagePoint(0, 0);
                                var endUiPosition = _glCanvas.ConvertScreenToImagePoint(InitialWidthPointsDistance, InitialWidthPointsDistance);

                                // Equal corner points mean the screen-to-image mapping is not
                                // ready yet, so nothing is placed and the next update tries again.
                                if (startUiPosition != endUiPosition)
                                {
                                    var uiDistance = Math.Abs(endUiPosition.X - startUiPosition.X);
                                    oldMarker.FirstWidthMarkerDistance = uiDistance;
                                    oldMarker.SecondWidthMarkerDistance = uiDistance;
                                    oldMarker.RepositionWidthMarkers();
                                    _refDataPx.ChangeProbeWidthLine(_primitiveType, i, (DoublePoint)((MarkerComponent)oldMarker.FirstWidthMarker).Position, (DoublePoint)((MarkerComponent)oldMarker.SecondWidthMarker).Position);
                                }
                            }
                            else
                            {
                                // If distances already exist, the markers are moved around the
                                // current position and the reference width line follows them.
                                oldMarker.RepositionWidthMarkers();
                                _refDataPx.ChangeProbeWidthLine(_primitiveType, i, (DoublePoint)((MarkerComponent)oldMarker.FirstWidthMarker).Position, (DoublePoint)((MarkerComponent)oldMarker.SecondWidthMarker).Position);
                            }
                        }
                        else
                        {
                            // In read-only mode a width that is not valid is hidden rather than
                            // estimated.
                            oldMarker.IsWidthTrackingEnabled = false;
                        }
                    }
                }

                var probeVectorInfo = neckGaugeInfo as IVectorSelectionInfo;
                var probeVectorData = probe as IVectorData;

                // it is not visible if no active vector is selected (to save space and be transparent for the user)
                // in 2D and 3D, at least temporary vectors are displayed everywhere

                oldMarker.Vector = (probeVectorInfo == null || probeVectorData == null) ? new PointF() :
                    probeVectorData.Vectors.Get(probeVectorInfo.ShownVectorType).SingleOrDefault().ToPointF();
                // Length change vectors are drawn reversed.
                oldMarker.VectorReversed = probeVectorInfo != null && probeVectorInfo.ShownVectorType == GraphDataValueType.LengthChange;
                // Info is cleared on each update, so stale text never stays when the conditions
                // below are not met.
                oldMarker.Info = string.Empty;

                if (ManipulationEnabled)
                {
                    if (Is2D)
                    {
                        var angle = _graphDataMm.GetPrimitiveGraphDataUnits(
                                neckGaugeInfo.Name,
                                GraphDataValueType.AngleX).SingleOrDefault();
                        var slope = _graphDataMm.GetPrimitiveGraphDataUnits(
                                neckGaugeInfo.Name,
                                GraphDataValueType.AngleY).SingleOrDefault();
                        var angleValue = angle == null ? null : angle.DataValue;
                        var slopeValue = slope == null ? null : slope.DataValue;

                        if (angleValue != null && slopeValue != null)
                        {
                            // In 2D the label shows the X and Y angle values, and only when both
                            // values exist.
                            oldMarker.Info = $"{angleValue.Value.ToStringInUI()}; {slopeValue.Value.ToStringInUI()} mm";
                        }
                    }
                    else if (!probeIsTrustworthy)
                    {
                        // An untrustworthy probe in 3D is labelled approx. on secondary reference
                        // data and ?? otherwise.
                        oldMarker.Info = _refDataPx.IsSecondary ? "approx." : "??";
                    }
                }
            }

            // Markers beyond the current probe count are dropped, so removed probes disappear from
            // the canvas.
            Overlay.CompositeMarkers.TrimExcess(probes.Length);
        }
    }
}
