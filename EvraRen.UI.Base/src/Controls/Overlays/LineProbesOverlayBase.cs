/*
 * Lets the user draw line probes on an OpenGL canvas with the mouse and keeps the overlay's marker
 * lines in step with the reference model held in _refDataPx. Mouse down starts a probe whose start
 * and end points are equal. Mouse moves drag its end point. The probe is finished either by
 * releasing away from the start point or, after releasing on the start point, by a second click.
 * Drags, selections and divider moves raised by the overlay are turned back into model changes.
 * UpdateLines runs the other way: it rebuilds marker positions, colours, names, width markers,
 * dividers, gauge segments and info texts from the model's primitives. _draggedRelPos carries the
 * grab position along a line from one MarkerMoved event of a drag to the next, and mouse up clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.UI.Base.Services.GeneralServices;
using EvraRen.Utilities;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvas2DProps.Overlays;
using EvraRen.UI.Base.Controls.ContextMenus;
using EvraRen.UI.Base.Properties;

namespace EvraRen.UI.Base.Controls.Overlays
{
    public abstract class LineProbesOverlayBase : PrimitivesOverlayBase<LinesOverlay>
    {
        /// <summary>
        /// Each of these colours also marks a state. Dividers given _orphanedColor are recognised
        /// later only by that colour, in TemplateSize and RefreshTemplateEvalutions, so it must
        /// stay different from the default and not-found colours that dividers can also get.
        /// </summary>
        private static readonly Color _longestLineSegmentColor = Color.OrangeRed;
        private static readonly Color _longestExtendedLineSegmentColor = Color.Blue;
        private static readonly Color _foundFixedColor = Color.DarkGray;
        private static readonly Color _notFoundColor = Color.DarkRed;
        private static readonly Color _notFoundFixedColor = Color.Gray;
        private static readonly Color _orphanedColor = Color.DarkGray;

        /// <summary>
        /// A distance in screen pixels. UpdateLines converts it into image units to place new width
        /// markers apart from the line.
        /// </summary>
        protected const int InitialWidthPointsDistance = 30;
        protected readonly Color _defaultColor;
        protected readonly Color _lineColor;
        /// <summary>
        /// Relative position along the line (0 = start, 1 = end) fixed at the first MarkerMoved of
        /// a drag and reused by later moves. It is cleared on mouse up, or whenever a relative
        /// change cannot be applied.
        /// </summary>
        private double? _draggedRelPos;

        /// <summary>
        /// The handlers stay registered on both the canvas and the overlay, so canvas clicks and
        /// overlay marker events for the same gesture both reach this class.
        /// </summary>
        protected LineProbesOverlayBase(OpenGLCanvas2D glCanvas, PrimitiveType type, Color defaultColor, Color lineColor) : base(glCanvas, type)
        {
            _defaultColor = defaultColor;
            _lineColor = lineColor;

            glCanvas.MouseDown += GlCanvas_MouseDown;
            glCanvas.MouseMove += GlCanvas_MouseMove;
            glCanvas.MouseUp += GlCanvas_MouseUp;

            Overlay.LineSelected += Overlay_LineSelected;
            Overlay.MarkerMoved += Overlay_MarkerMoved;
            Overlay.DividingMarkerMoved += Overlay_DividingMarkerMoved;
        }

        public override Size TemplateSize
        {
            set
            {
                // Start and end markers of circles keep their template size. Orphaned dividers get
                // Size.Empty so they drop out of template matching, which matches the filter in
                // RefreshTemplateEvalutions.
                _templateSize = value;

                // Update existing markers
                foreach (var line in Overlay.Lines)
                {
                    if (_primitiveType != PrimitiveType.Circle)
                    {
                        line.StartMarker.TemplateSize = value;
                        line.EndMarker.TemplateSize = value;
                    }

                    if (line.DividingMarkers != null)
                        foreach (NamedMarker divider in line.DividingMarkers)
                            divider.TemplateSize = divider.MarkerColor != _orphanedColor ? value : Size.Empty;
                }

                // Marker positions are unchanged, but their template colours have to be evaluated
                // again against the new size.
                RefreshTemplateEvalutions(false);
            }
        }

        protected override LinesOverlay CreateOverlay(OpenGLCanvas2D glCanvas)
        {
            return new LinesOverlay(glCanvas, false);
        }

        /// <summary>
        /// Evaluates either the width markers (isWidth true) or the start, end and divider markers
        /// (isWidth false), never both in one call. It does nothing while manipulation is off or
        /// while the template size for the chosen kind is empty.
        /// </summary>
        public override void RefreshTemplateEvalutions(bool isWidth)
        {
            if (!ManipulationEnabled || (isWidth ? _widthTemplateSize.IsEmpty : _templateSize.IsEmpty))
                return;

            foreach (var line in Overlay.Lines)
            {
                if (isWidth)
                {
                    // Only lines with width tracking have meaningful width markers. The continue
                    // keeps width refreshes away from the end markers.
                    if (line.IsWidthTrackingEnabled)
                    {
                        line.MiddleMarker.FirstWidthMarker.TemplateColor = EvaluateMarkerTemplate((DoublePoint)line.MiddleMarker.FirstWidthMarker.Position, isWidth: true);
                        line.MiddleMarker.SecondWidthMarker.TemplateColor = EvaluateMarkerTemplate((DoublePoint)line.MiddleMarker.SecondWidthMarker.Position, isWidth: true);
                    }
                    continue;
                }

                if (_primitiveType != PrimitiveType.Circle)
                {
                    line.StartMarker.TemplateColor = EvaluateMarkerTemplate((DoublePoint)line.StartMarker.Position, isWidth: false);
                    line.EndMarker.TemplateColor = EvaluateMarkerTemplate((DoublePoint)line.EndMarker.Position, isWidth: false);
                }

                if (line.DividingMarkers != null)
                    foreach (NamedMarker marker in line.DividingMarkers.Where(item => item.MarkerColor != _orphanedColor))
                        marker.TemplateColor = EvaluateMarkerTemplate((DoublePoint)marker.Position, isWidth: false);
            }
        }

        public override void FinalizeEnteredPrimitive()
        {
            // Covers a press and release with no move in between: the probe still has start equal
            // to end and is dropped. It uses index -1, the same index the entry handlers use for
            // the probe being entered.
            if (PrimitiveEntryActive)
            {
                // Removes probe if no move event occurs between mouse down and mouse up events
                var lastLine = Overlay.Lines.LastOrDefault();
                if (lastLine != null && lastLine.StartMarker.Position == lastLine.EndMarker.Position)
                {
                    _refDataPx.RemovePrimitive(_primitiveType, -1);
                }
            }
        }

        private void GlCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && PrimitiveEntryActive)
            {
                // The screen position is first mapped into image coordinates. The model point is
                // then converted to pixels where the data needs it, while hit tests keep using the
                // image point.
                PointF physLoc = _glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);
                var physPoint = ConvertMmToPxIfNeeded((DoublePoint)physLoc, null);

                // The first click creates a zero-length probe at the cursor. The second click,
                // made while still entering, ends the entry.
                if (!_refDataPx.EnteringPrimitive)
                {
                    // Create probe and start entering
                    ReferencePrimitiveBase newProbe = ReferencePrimitiveBase.Create(_primitiveType, physPoint, physPoint);

                    _refDataPx.AddPrimitive(newProbe);
                    _refDataPx.EnteringPrimitive = true;
                }
                else
                {
                    // The probe being entered is always the last overlay line. A second click on
                    // its start point removes it rather than leaving a zero-length probe.
                    var currentProbe = Overlay.Lines.Last();
                    var startMarker = currentProbe.StartMarker;

                    // Removes probe if clicked in the same location as start marker
                    if (startMarker.HitTest(physLoc))
                        _refDataPx.RemovePrimitive(_primitiveType, -1);

                    // Entry ends on this click whether or not the probe was removed.
                    _refDataPx.EnteringPrimitive = false;
                }
            }
        }

        private void GlCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (PrimitiveEntryActive && _refDataPx.EnteringPrimitive)
            {
                // The start point is re-read from the overlay marker on every move, so only the
                // end point follows the cursor. The final argument 1 is the same value
                // Overlay_MarkerMoved passes for an end-marker drag.
                var currentProbe = Overlay.Lines.Last();
                PointF physLoc = _glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);
                var physPoint = ConvertMmToPxIfNeeded((DoublePoint)physLoc, null);

                // Moves the end marker and updates the corresponding model
                _refDataPx.ChangeProbe(_primitiveType, -1, ConvertMmToPxIfNeeded((DoublePoint)currentProbe.StartMarker.Position, null), physPoint, 1);
            }
        }

        private void GlCanvas_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing here ends the relative-drag session of Overlay_MarkerMoved on every mouse
            // up, whatever button or mode.
            _draggedRelPos = null;

            if (e.Button == MouseButtons.Left && PrimitiveEntryActive && _refDataPx.EnteringPrimitive)
            {
                var currentProbe = Overlay.Lines.Last();
                // Release away from the start point means the user dragged the probe out, so entry
                // ends at once. Release on the start point leaves entry open for a second click.
                PointF screenPoint = _glCanvas.ConvertScreenToImagePoint(e.Location.X, e.Location.Y);

                if (!currentProbe.StartMarker.HitTest(screenPoint)) // no double-click => end entering (2-clicks method)
                    _refDataPx.EnteringPrimitive = false;
            }
        }

        private void Overlay_LineSelected(object sender, LineSelectedEventArgs e)
        {
            // Shift plus left click deletes the clicked probe, but only while manipulation is on.
            // A right click opens the context menu for that line.
            if (e.Button == MouseButtons.Left && ManipulationEnabled && Control.ModifierKeys == Keys.Shift)
                _refDataPx.RemovePrimitive(_primitiveType, e.LineId);
            else if (e.Button == MouseButtons.Right)
                ShowUpdatedContextMenu(e.LineId, e.Location);
        }

        private void Overlay_MarkerMoved(object sender, LineChangedEventArgs e)
        {
            // The grab position is captured once per drag, so every later move of the same drag
            // keeps it.
            if (!_draggedRelPos.HasValue)
            {
                _draggedRelPos = e.DraggedRelativePosition;

                // For a grab strictly inside the line in 2D, the ratio is recomputed in
                // millimetres unless the data is RealTrackedData. The denominator (start − drag) +
                // (drag − end) equals start − end, so the result is |start − drag| / |start −
                // end|. For example, start (0,0), end (10,0) and grab (4,0) give 4 / 10 = 0.4.
                if (Is2D && !(_trackedDataPxOrMm is RealTrackedData) && _draggedRelPos > 0d && _draggedRelPos < 1d)
                {
                    DoublePoint physStartMarkerPos = _refDataPx.PointConverter.ConvertPxToMm((DoublePoint)e.StartMarkerPosition);
                    DoublePoint physEndMarkerPos = _refDataPx.PointConverter.ConvertPxToMm((DoublePoint)e.EndMarkerPosition);
                    DoublePoint physDraggingPosition = _refDataPx.PointConverter.ConvertPxToMm((DoublePoint)e.Location);
                    _draggedRelPos = (physStartMarkerPos - physDraggingPosition).Length / (physStartMarkerPos - physDraggingPosition + (physDraggingPosition - physEndMarkerPos)).Length;
                }
            }

            var physPoint = ConvertMmToPxIfNeeded((DoublePoint)e.Location, null);

            // Outside 2D, or when the model refuses a relative change, the code falls back to an
            // absolute update. Clearing _draggedRelPos lets the next move try the relative path
            // again with a freshly captured position.
            if (!Is2D || !_refDataPx.LineProbeModifier.ChangeRelativelyIfAble(_primitiveType, e.LineId, _draggedRelPos.Value, physPoint))
            {
                _draggedRelPos = null;

                // Uses the overlay's own ratio: exactly 0 means the start marker was dragged (0),
                // exactly 1 means the end marker (1), and anything else is a whole-line drag (-1).
                int isStartOrEnd = System.Math.Abs(e.DraggedRelativePosition) < double.Epsilon ? 0 : System.Math.Abs(e.DraggedRelativePosition - 1d) < double.Epsilon ? 1 : -1;
                DoublePoint physStart = ConvertMmToPxIfNeeded((DoublePoint)e.StartMarkerPosition, null);
                DoublePoint physEnd = ConvertMmToPxIfNeeded((DoublePoint)e.EndMarkerPosition, null);

                // A whole-line drag of a divided line must move the dividers too, so all divider
                // positions are sent. Every other case sends the end points plus both width-marker
                // positions together with the start/end flag.
                if (isStartOrEnd == -1 && e.DividingMarkerPositions.Any())
                    _refDataPx.LineProbeModifier.ChangeWithDividers(_primitiveType, e.LineId, physStart, physEnd, e.DividingMarkerPositions.Select(item => ConvertMmToPxIfNeeded((DoublePoint)item, null)).ToArray());
                else
                    _refDataPx.ChangeProbe(_primitiveType, e.LineId, physStart, physEnd, ConvertMmToPxIfNeeded((DoublePoint)e.FirstWidthMarkerPosition, null), ConvertMmToPxIfNeeded((DoublePoint)e.SecondWidthMarkerPosition, null), isStartOrEnd);
            }
        }

        private void Overlay_DividingMarkerMoved(object sender, DividingMarkerChangedEventArgs e)
        {
            // Divider moves go to the polyline modifier with the divider's index, not through
            // ChangeProbe.
            _refDataPx.PolylineProbeModifier.ChangeDivider(e.LineId, e.MarkerId, ConvertMmToPxIfNeeded((DoublePoint)e.MarkerPosition, null));
        }

        /// <summary>
        /// lineInfo and lines are parallel: entry i of lineInfo is the model primitive for computed
        /// line i. lineInfo needs at least lines.Length entries. Overlay line i is reused or
        /// created for each index, and surplus overlay lines are trimmed at the end.
        /// </summary>
        protected void UpdateLines(IReadOnlyList<ReferencePrimitiveBase> lineInfo, ILine[] lines)
        {
            for (int i = 0; i < lines.Length; ++i)
            {
                var primitive = lineInfo[i];
                var newLine = lines[i];
                // Read before AddOrModify grows the list. Only newly created lines get _lineColor,
                // and reused lines keep their current colour.
                var isNew = i >= Overlay.Lines.Count;

                // Reuse line header object or create new one
                MarkerLine lineInfo2 = Overlay.Lines.AddOrModify(i);

                if (isNew)
                    lineInfo2.LineColor = _lineColor;

                var estimatedNewLine = newLine as IEstimated;

                // Estimates count only in non-2D manipulation of IEstimated lines. Otherwise every
                // point is treated as found.
                bool estimatesIgnored = Is2D || !ManipulationEnabled || estimatedNewLine == null;
                // True when the point counts as found: either estimates are ignored, or
                // Estimates[0] (start) / Estimates[1] (end) holds a valid value. Divider j uses
                // Estimates[2 + j] further down.
                bool startNotFound = estimatesIgnored || estimatedNewLine.Estimates[0].HasValue && estimatedNewLine.Estimates[0].Value.IsValid;
                bool endNotFound = estimatesIgnored || estimatedNewLine.Estimates[1].HasValue && estimatedNewLine.Estimates[1].Value.IsValid;

                IFixableLine fixablePrimitive = primitive as IFixableLine;
                IReferenceChain primitiveChain = primitive as IReferenceChain;
                IReferencePolyline primitiveForceChain = primitive as IReferencePolyline;
                ISingleWidthLine singleWidthLine = newLine as ISingleWidthLine;
                IDividedLine dividedLine = newLine as IDividedLine;
                IMultiGaugeLine multiGaugeLine = newLine as IMultiGaugeLine;

                // A plain line (valid, not divided, not width-tracked) shows its name in the
                // middle. Any other probe carries the name on a marker instead.
                bool isLine = newLine.Line.IsValid && dividedLine == null && (singleWidthLine == null || !singleWidthLine.IsWidthTracked);

                lineInfo2.MiddleLabel = isLine ? primitive.Name : string.Empty;

                // Update coordinates and colors of both markers
                lineInfo2.StartMarker.Name = !isLine ? primitive.Name : string.Empty;
                lineInfo2.StartMarker.Position = (PointF)newLine.Line.StartPoint;
                lineInfo2.StartMarker.IsEnabled = newLine.Line.StartPoint.IsValid;
                // The end marker gets the name only when the start point is invalid and no divider
                // is valid. If a divider is valid while the start is not, the first valid divider
                // carries the name instead.
                lineInfo2.EndMarker.Name = newLine.Line.StartPoint.IsValid || dividedLine != null && dividedLine.Dividers.Any(item => item.IsValid) ? string.Empty : primitive.Name;
                lineInfo2.EndMarker.Position = (PointF)newLine.Line.EndPoint;
                lineInfo2.EndMarker.IsEnabled = newLine.Line.EndPoint.IsValid;

                // Fixed points use grey shades and free points use the default colour or dark red,
                // each picked by found/not found. When only one end is valid, that end is marked
                // orphaned and the other marker's colour is left unchanged.
                if (newLine.Line.IsValid)
                {
                    lineInfo2.StartMarker.MarkerColor = fixablePrimitive != null && fixablePrimitive.IsStartPointFixed ? startNotFound ? _foundFixedColor : _notFoundFixedColor : startNotFound ? _defaultColor : _notFoundColor;
                    lineInfo2.EndMarker.MarkerColor = fixablePrimitive != null && fixablePrimitive.IsEndPointFixed ? endNotFound ? _foundFixedColor : _notFoundFixedColor : endNotFound ? _defaultColor : _notFoundColor;
                }
                else if (newLine.Line.StartPoint.IsValid)
                    lineInfo2.StartMarker.MarkerColor = _orphanedColor;
                else if (newLine.Line.EndPoint.IsValid)
                    lineInfo2.EndMarker.MarkerColor = _orphanedColor;

                if (singleWidthLine != null)
                {
                    // Width tracking is only shown in 2D, and only when the line requests it or
                    // already has a valid width line.
                    bool isWidthTrackingEnabled = (singleWidthLine.IsWidthTracked || singleWidthLine.WidthLine.IsValid) && Is2D;
                    lineInfo2.IsWidthTrackingEnabled = isWidthTrackingEnabled;
                    lineInfo2.MiddleMarker.MainMarker.IsEnabled = ManipulationEnabled;

                    if (isWidthTrackingEnabled)
                    {
                        var lineWidth = singleWidthLine.WidthLine;

                        // Updates width line when specified
                        if (lineWidth.IsValid)
                        {
                            lineInfo2.ForceWidthPoints((PointF)lineWidth.StartPoint, (PointF)lineWidth.EndPoint);
                        }
                        // Adds default distance between width markers
                        else if (ManipulationEnabled)
                        {
                            // Both distances at zero means the width markers were never placed.
                            // The first placement puts them InitialWidthPointsDistance screen
                            // pixels away, measured in image units along X. For example, if screen
                            // (0,0) maps to (100,50) and (30,30) maps to (115,65), each distance
                            // is 15.
                            if (System.Math.Abs(lineInfo2.MiddleMarker.FirstWidthMarkerDistance) < float.Epsilon && System.Math.Abs(lineInfo2.MiddleMarker.SecondWidthMarkerDistance) < float.Epsilon)
                            {
                                PointF physLoc0 = _glCanvas.ConvertScreenToImagePoint(0, 0);
                                PointF physLoc30 = _glCanvas.ConvertScreenToImagePoint(InitialWidthPointsDistance, InitialWidthPointsDistance);

                                // Equal mapped points would give a zero distance, so placement is
                                // skipped until the canvas maps them apart.
                                if (physLoc0 != physLoc30)
                                {
                                    var distance = System.Math.Abs(physLoc30.X - physLoc0.X);

                                    lineInfo2.MiddleMarker.FirstWidthMarkerDistance = distance;
                                    lineInfo2.MiddleMarker.SecondWidthMarkerDistance = distance;
                                    lineInfo2.RepositionWidthMarkers();
                                    // The new width line is written back into the model for
                                    // primitive i, so it is stored there from then on.
                                    _refDataPx.ChangeProbeWidthLine(_primitiveType, i, (DoublePoint)lineInfo2.MiddleMarker.FirstWidthMarker.Position, (DoublePoint)lineInfo2.MiddleMarker.SecondWidthMarker.Position);
                                }
                            }
                            else
                            {
                                //recompute width line if distance is changed
                                lineInfo2.RepositionWidthMarkers();
                                _refDataPx.ChangeProbeWidthLine(_primitiveType, i, (DoublePoint)lineInfo2.MiddleMarker.FirstWidthMarker.Position, (DoublePoint)lineInfo2.MiddleMarker.SecondWidthMarker.Position);
                            }
                        }
                        else
                        {
                            // With manipulation off and no stored width line, there is nothing to
                            // show.
                            lineInfo2.IsWidthTrackingEnabled = false;
                        }
                    }
                }

                var graphDataLineItems = _graphDataMm.GetPrimitiveGraphDataUnits(primitive.Name, GraphDataValueType.LineItem);

                if (dividedLine != null)
                {
                    // Gauges exist only for chain primitives with multi-gauge lines. Each gauge
                    // spans GaugeSpan segments, and extended gauges, when measured, span twice
                    // that.
                    DoubleLine[] gauges = primitiveChain != null && multiGaugeLine != null ? multiGaugeLine.GetGauges(primitiveChain.GaugeSpan) : null;
                    DoubleLine[] extraGauges = primitiveChain != null && multiGaugeLine != null && primitiveChain.ExtendedGaugeMeasured ? multiGaugeLine.GetGauges(primitiveChain.GaugeSpan * 2) : null;
                    // In the item list, the first item is read as the measured gauge length L and
                    // the second as the extended length L'.
                    var gaugeItems = graphDataLineItems.Where(item => ((PrimitiveGraphDataSeriesIdentifier)item.SeriesIdentifier).SelectorType == GraphDataSelectorType.TotalGaugeValue).ToArray();
                    
                    var dividers = dividedLine.Dividers;

                    // Updates number of specified dividers
                    if (dividers.Length != lineInfo2.DividingMarkers.Length || gauges != null && gauges.Length != lineInfo2.LineSegments.Length)
                        lineInfo2.DivideLine(dividers.Length, primitiveChain != null ? primitiveChain.GaugeSpan : 1);

                    if (extraGauges != null && extraGauges.Length != lineInfo2.ExtraLineSegments.Length)
                        lineInfo2.CreateExtraSegments(primitiveChain.GaugeSpan * 2);

                    int firstValidDivider = dividers.IndexOfFirst(item => item.IsValid);
                    // Loops over the overlay markers while indexing dividers, so this relies on
                    // DivideLine having matched the two counts.
                    for (int j = 0; j < lineInfo2.DividingMarkers.Length; ++j)
                    {
                        var divider = dividers[j];
                        NamedMarker marker = lineInfo2.DividingMarkers[j];

                        bool isPointed = Is2D || !ManipulationEnabled || estimatedNewLine == null || estimatedNewLine.Estimates[2 + j].HasValue && estimatedNewLine.Estimates[2 + j].Value.IsValid;
                        // A divider is isolated when gauges exist but no valid gauge starts or
                        // ends on it. Isolated is checked first, so it wins over found or not
                        // found.
                        bool isIsolated = gauges != null && gauges.All(item => !item.IsValid || !item.StartPoint.Equals(divider) && !item.EndPoint.Equals(divider));

                        marker.Name = !newLine.Line.StartPoint.IsValid && j == firstValidDivider ? primitive.Name : string.Empty;
                        marker.Position = divider.ToPointF();
                        marker.IsEnabled = divider.IsValid;
                        marker.MarkerColor = isIsolated ? _orphanedColor : isPointed ? _defaultColor : _notFoundColor;

                        marker.Info = string.Empty;
                        if (multiGaugeLine != null)
                        {
                            // The label goes on the divider that ends the selected gauge: its
                            // start index plus GaugeSpan. For example, gauge 2 with span 3 labels
                            // divider 5. The extended gauge ends 2 × GaugeSpan further on.
                            int selectedGaugeId = multiGaugeLine.SelectedGaugeId >= 0 ? multiGaugeLine.SelectedGaugeId + primitiveChain.GaugeSpan : -1;
                            int selectedExtendedGaugeId = multiGaugeLine.SelectedExtendedGaugeId >= 0 ? multiGaugeLine.SelectedExtendedGaugeId + primitiveChain.GaugeSpan * 2 : -1;
                            // While editing, the nominal lengths L0 and 2·L0 are shown. Otherwise
                            // the measured L and L' from the graph data are shown, and only when
                            // they have values. "; " separates the two labels only when both fall
                            // on the same divider.
                            if (ManipulationEnabled)
                            {
                                marker.Info = j == selectedGaugeId ? $"L0={primitiveChain.OriginalGaugeLength:0.000} mm" : string.Empty;
                                marker.Info += (j == selectedGaugeId) && (j == selectedExtendedGaugeId) ? "; " : string.Empty;
                                marker.Info += j == selectedExtendedGaugeId ? $"L0'=2*L0={primitiveChain.OriginalGaugeLength * 2:0.000} mm" : string.Empty;
                            }
                            else
                            {
                                bool labelStart = j == selectedGaugeId && gaugeItems.Length >= 1 && gaugeItems[0].DataValue.HasValue;
                                bool labelEnd = j == selectedExtendedGaugeId && gaugeItems.Length >= 2 && gaugeItems[1].DataValue.HasValue;
                                marker.Info = labelStart ? $"L={gaugeItems[0].DataValue.Value:0.000} mm" : string.Empty;
                                marker.Info += labelStart & labelEnd ? "; " : string.Empty;
                                marker.Info += labelEnd ? $"L'={gaugeItems[1].DataValue.Value:0.000} mm" : string.Empty;
                            }
                        }
                        else if (!isPointed)
                        {
                            // Dividers without a valid estimate are flagged "approx." for
                            // secondary reference data and "??" otherwise.
                            marker.Info = _refDataPx.IsSecondary ? "approx." : "??";
                        }
                    }

                    if (multiGaugeLine != null)
                    {
                        var line = multiGaugeLine.Line;
                        // An end point lying one unit or more from the nearest divider is greyed,
                        // overriding the colour set earlier. Only end points lying on a divider
                        // keep their found/not-found colour.
                        if ((line.StartPoint - multiGaugeLine.Dividers.First()).Length >= 1)
                            lineInfo2.StartMarker.MarkerColor = _notFoundFixedColor;
                        if ((line.EndPoint - multiGaugeLine.Dividers.Last()).Length >= 1)
                            lineInfo2.EndMarker.MarkerColor = _notFoundFixedColor;

                        // Only the selected gauge segment is highlighted. The selected extended
                        // segment is also drawn thicker (6 instead of 2).
                        for (int j = 0; j < lineInfo2.LineSegments.Length; ++j)
                            lineInfo2.LineSegments[j].LineColor = j == multiGaugeLine.SelectedGaugeId ? _longestLineSegmentColor : MarkerLine.DefaultLineColor;

                        for (int j = 0; j < lineInfo2.ExtraLineSegments.Length; ++j)
                        {
                            MarkerLine extraLineSegment = lineInfo2.ExtraLineSegments[j];
                            extraLineSegment.LineColor = j == multiGaugeLine.SelectedExtendedGaugeId ? _longestExtendedLineSegmentColor : MarkerLine.DefaultLineColor;
                            extraLineSegment.LineWidth = j == multiGaugeLine.SelectedExtendedGaugeId ? 6f : 2f;
                        }
                    }

                    // Independent segments are labelled from their ids 0 to the number of
                    // dividers, giving one label per segment. Two dividers, for example, give
                    // three labels.
                    lineInfo2.DivisionLabels = (primitiveForceChain != null) && primitiveForceChain.AreSegmentsIndependent ? Enumerable.Range(0, primitiveForceChain.Dividers.Length + 1).Select(StringExtensions.GenerateLabelFromId).ToArray() : null;
                    // && binds before ||. Dividers are editable for free-edit polylines, for
                    // estimated secondary data outside 2D, and whenever manipulation is off.
                    lineInfo2.EditDividingMarkers = (primitiveForceChain != null) && primitiveForceChain.FreeEdit || _refDataPx.IsSecondary && !Is2D && estimatedNewLine != null || !ManipulationEnabled;
                }

                if (primitive is ReferenceForceGauge)
                {
                    // Force gauges always get 20 peaks.
                    lineInfo2.NumberOfPeaks = 20;
                }

                // Populate the line's info area and the ends of the line.
                lineInfo2.StartMarker.Info = string.Empty;
                lineInfo2.EndMarker.Info = string.Empty;
                // Info texts are only filled while manipulation is on. Otherwise both end infos
                // stay empty.
                if (ManipulationEnabled)
                {
                    if (Is2D || estimatedNewLine == null)
                    {
                        if (dividedLine != null)
                        {
                            // The start marker summarises the division as the divider count, plus
                            // the overlay's segment count for chains.
                            lineInfo2.StartMarker.Info = dividedLine.Dividers.Length + " " + UIBaseResources.dividersStr;
                            if (primitiveChain != null)
                                lineInfo2.StartMarker.Info += ", " + lineInfo2.LineSegments.Length + " " + UIBaseResources.segmentsStr;
                        }

                        // Populates the info area of a single-segment line.
                        if (multiGaugeLine == null)
                        {
                            // Prefers the item with the Total selector and falls back to the first
                            // line item. SingleOrDefault expects at most one Total item.
                            var primitiveGraphDataUnit = graphDataLineItems.SingleOrDefault(item => ((PrimitiveGraphDataSeriesIdentifier)item.SeriesIdentifier).SelectorType == GraphDataSelectorType.Total) ?? graphDataLineItems.FirstOrDefault();
                            double? primitiveValue = primitiveGraphDataUnit?.DataValue;
                            if (primitiveValue.HasValue)
                                lineInfo2.EndMarker.Info = $"|{primitive.Name}|={primitiveValue.Value.ToStringInUI()} mm";
                        }
                    }
                    else
                    {
                        // Outside 2D with estimates, each end without a valid estimate gets the
                        // same approx./?? flag that dividers get.
                        if (!startNotFound)
                        {
                            lineInfo2.StartMarker.Info = _refDataPx.IsSecondary ? "approx." : "??";
                        }
                        if (!endNotFound)
                        {
                            lineInfo2.EndMarker.Info = _refDataPx.IsSecondary ? "approx." : "??";
                        }
                    }
                }
            }

            // Overlay lines beyond lines.Length belong to probes no longer in the model.
            Overlay.Lines.TrimExcess(lines.Length); // Removes lines not present in lineInfo
        }

        /// <summary>
        /// Adds AlignWithY when the line is vertical and AlignWithX when it is horizontal,
        /// comparing in millimetres unless the data is RealTrackedData. A zero-length line gets
        /// both flags, and outside 2D the flags are returned unchanged.
        /// </summary>
        protected ContextMenuActionType CheckAlignmentTypes(ContextMenuActionType actionTypes, DoubleLine line)
        {
            if (Is2D)
            {
                if (!(_trackedDataPxOrMm is RealTrackedData))
                {
                    IPxToMmPointConverter converter = _refDataPx.PointConverter;
                    DoublePoint startMm = converter.ConvertPxToMm(line.StartPoint);
                    DoublePoint endMm = converter.ConvertPxToMm(line.EndPoint);
                    line = new DoubleLine(startMm, endMm);
                }

                // Equal X coordinates mean a vertical line, which can be aligned with the Y axis.
                if (Math.Abs(line.StartPoint.X - line.EndPoint.X) < double.Epsilon)
                    actionTypes |= ContextMenuActionType.AlignWithY;
                if (Math.Abs(line.StartPoint.Y - line.EndPoint.Y) < double.Epsilon)
                    actionTypes |= ContextMenuActionType.AlignWithX;
            }

            return actionTypes;
        }
    }
}
