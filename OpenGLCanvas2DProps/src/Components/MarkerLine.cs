using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;
using Point = System.Drawing.Point;

namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// A line between a start and an end marker. It can be rendered as a simple line, as a spring, or divided into segments.
    /// </summary>
    public class MarkerLine : GLComponentBase
    {
        #region Constructor

        /// <summary>
        /// Initializes the composite marker, default rendering color.
        /// </summary>
        public MarkerLine() : this(new CompositeMarker(), new CompositeMarker())
        {
        }

        /// <summary>
        /// Initializes a marker line using the two specified composite markers as point markers.
        /// </summary>
        /// <param name="startMarker">Starting marker of the line.</param>
        /// <param name="endMarker">Ending marker of the line.</param>
        public MarkerLine(CompositeMarker startMarker, CompositeMarker endMarker) : this(startMarker.MainMarker, endMarker.MainMarker)
        {
            // Only the main markers of the composites become the line's end points, and width
            // tracking on the composites is turned off.
            startMarker.IsWidthTrackingEnabled = false;
            endMarker.IsWidthTrackingEnabled = false;
        }

        /// <summary>
        /// Initializes a marker line using the two specified point markers.
        /// </summary>
        /// <param name="startMarker">Starting marker of the line.</param>
        /// <param name="endMarker">Ending marker of the line.</param>
        public MarkerLine(NamedMarker startMarker, NamedMarker endMarker)
        {
            StartMarker = startMarker;
            EndMarker = endMarker;
            LineWidth = DefaultLineWidth;
            SpringWidth = DefaultSpringWidth;
            LineColor = DefaultLineColor;
            TextColor = DefaultTextColor;
            // MiddleMarker must exist before MiddleMarkerRelPos is assigned below, because that
            // setter writes MiddleMarker.IsEnabled.
            MiddleMarker = new CompositeMarker(default(PointF))
            {
                MainMarker =
                {
                    Size = 10f,
                    Width = DefaultWidthMarkerWidth,
                    MarkerColor = DefaultMarkerColor
                },
                IsWidthTrackingEnabled = true
            };
            MiddleMarkerRelPos = 0.5f;
            // The order matters here. Setting MiddleMarkerRelPos to 0.5 just enabled the middle
            // marker, so width tracking is switched off afterwards. Swapping these two lines would
            // leave it on.
            IsWidthTrackingEnabled = false;
            // Places the middle marker at the midpoint between the start and end markers, since
            // the relative position is 0.5.
            RepositionWidthMarkers();
            DividingMarkers = new NamedMarker[0];
            LineSegments = new MarkerLine[0];
        }

        #endregion
        #region Properties

        /// <summary>
        /// Indicates whether the component is enabled or not.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // The line counts as enabled if either end marker or any segment line is enabled.
                // A segment's own IsEnabled checks the dividing markers it shares.
                return StartMarker.IsEnabled
                    || EndMarker.IsEnabled
                    || LineSegments.Any(item => item.IsEnabled);
            }
        }

        /// <summary>
        /// Starting marker.
        /// </summary>
        public NamedMarker StartMarker { get; set; }

        /// <summary>
        /// Ending marker.
        /// </summary>
        public NamedMarker EndMarker { get; set; }

        /// <summary>
        /// Width of the line.
        /// </summary>
        public float LineWidth { get; set; }

        /// <summary>
        /// Spring width of the line.
        /// </summary>
        public float SpringWidth { get; set; }

        /// <summary>
        /// Color of the line.
        /// </summary>
        public Color LineColor { get; set; }

        /// <summary>
        /// Color of the text.
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Indicates whether the starting point marker is shared [by multiple <see cref="MarkerLine"/> instances] or not.
        /// </summary>
        public bool StartMarkerShared { get; internal set; }

        /// <summary>
        /// Indicates whether the ending point marker is shared [by multiple <see cref="MarkerLine"/> instances] or not.
        /// </summary>
        public bool EndMarkerShared { get; internal set; }

        /// <summary>
        /// Number of peaks in the line.
        /// </summary>
        public int NumberOfPeaks { get; set; }

        /// <summary>
        /// Center marker of the line on which the relative width and position could be read.
        /// </summary>
        public CompositeMarker MiddleMarker { get; private set; }

        /// <summary>
        /// Indicates whether the user could track the width of the line using the <see cref="MiddleMarker"/> or not.
        /// </summary>
        public bool IsWidthTrackingEnabled
        {
            // A relative position outside 0..1 hides the width tracking even when the middle
            // marker itself is enabled.
            get { return MiddleMarker.IsEnabled && MiddleMarkerRelPos >= 0f && MiddleMarkerRelPos <= 1f; }
            set { MiddleMarker.IsEnabled = value; }
        }

        /// <summary>
        /// Position of the <see cref="MiddleMarker"/>. Must be between 0 and 1.
        /// </summary>
        public float MiddleMarkerRelPos
        {
            get { return _middleMarkerRelPos; }
            set
            {
                _middleMarkerRelPos = value;
                // Any in-range value turns the middle marker on, even if width tracking was
                // switched off before. An out-of-range value never turns it off; the
                // IsWidthTrackingEnabled getter reports false instead.
                if (value >= 0f && value <= 1f)
                {
                    MiddleMarker.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Indicates whether it is possible to modify the dividing markers (those act as separators inside the line)
        /// or not. Is <c>true</c> during actual point values editing (translation).
        /// </summary>
        public bool EditDividingMarkers { get; set; }

        /// <summary>
        /// Indicates whether the line starts with an arrow head or not.
        /// </summary>
        public bool StartsWithArrow { get; set; }

        /// <summary>
        /// Indicates whether the line ends with an arrow head or not.
        /// </summary>
        public bool EndsWithArrow { get; set; }

        /// <summary>
        /// Collection of dividing markers. Empty if there are not any. Be default, there are not any.
        /// </summary>
        public NamedMarker[] DividingMarkers { get; private set; }

        /// <summary>
        /// Collection of line segments, empty if there are no dividing markers being defined.
        /// </summary>
        public MarkerLine[] LineSegments { get; private set; }

        /// <summary>
        /// Collection of extra line segments, empty if there are no dividing markers being defined.
        /// Extra lines are rendered beneath the normal line segments.
        /// </summary>
        public MarkerLine[] ExtraLineSegments { get; private set; }

        /// <summary>
        /// Label of the middle point of the line. Optional.
        /// </summary>
        public string MiddleLabel { get; set; }

        /// <summary>
        /// Labels of the segments, where the Nth label is applied to the Nth segment. Optional.
        /// </summary>
        public string[] DivisionLabels { get; set; }

        /// <summary>
        /// Set on every render. HitTest uses the zoom from the most recent render, and before the
        /// first render it is 0.
        /// </summary>
        private float Zoom { get; set; }

        private float ActualLineWidth { get { return LineWidth * Zoom; } }

        private float ActualSpringWidth { get { return SpringWidth * Zoom; } }

        #endregion
        #region Public methods

        /// <summary>
        /// Creates dividing point markers inside the line at the given positions and assigned values.
        /// Divides the line into segments and creates the segment lines, based on the existing dividing markers.
        /// </summary>
        /// <param name="dividingMarkerCount">Dividing point marker count.</param>
        /// <param name="segmentSpan">Defines the dividing markers that will be taken into account at segment lines creation. Normally 1.</param>
        public void DivideLine(int dividingMarkerCount, int segmentSpan)
        {
            // Dividing markers are rebuilt only when the count changes. Calling again with the
            // same count keeps their current, possibly user-moved, positions.
            if (DividingMarkers.Length != dividingMarkerCount)
            {
                DividingMarkers = new NamedMarker[dividingMarkerCount];
                var vec = new SizeF(EndMarker.Position.X - StartMarker.Position.X, EndMarker.Position.Y - StartMarker.Position.Y);
                for (int idx = 0; idx < dividingMarkerCount; idx++)
                {
                    // Markers are spaced evenly and exclude both ends. For example, 3 markers get
                    // relative positions 0.25, 0.5 and 0.75.
                    var relDist = (idx + 1f)/(dividingMarkerCount + 1f);
                    DividingMarkers[idx] = new NamedMarker
                    {
                        Position = StartMarker.Position + new SizeF(vec.Width*relDist, vec.Height*relDist),
                        Size = 10f,
                        Width = DefaultWidthMarkerWidth,
                        MarkerColor = DefaultMarkerColor
                    };
                }
            }
            // Segments are rebuilt on every call, and any extra segments are cleared.
            // CreateExtraSegments must therefore be called after DivideLine.
            LineSegments = CreateSegments(segmentSpan);
            ExtraLineSegments = new MarkerLine[0];
        }

        /// <summary>
        /// Creates extra line segments, that will be rendered "beneath" the actual line segments. Indpendent of
        /// <see cref="ExtraLineSegments"/>, its collection will be overwritten to contain the newly created lines.
        /// This method has an effect only if dividing markers have already been defined/created via <see cref="DivideLine"/>.
        /// </summary>
        /// <param name="segmentSpan">Defines the dividing markers that will be taken into account at segment lines creation. Normally 1.</param>
        public void CreateExtraSegments(int segmentSpan)
        {
            // With no dividing markers, CreateSegments returns an empty array.
            ExtraLineSegments = CreateSegments(segmentSpan);
        }

        #region Composite marker specific

        /// <summary>
        /// Repositions the width marker objects to make them hug to the line (Actually, one is strenched out to
        /// the line being orthogonal to the original width-indicating line).
        /// </summary>
        public void RepositionWidthMarkers()
        {
            // The main middle marker is moved and given its reference vector first, so the
            // composite's width markers are placed from the updated values.
            RepositionMiddleMarker();
            MiddleMarker.RepositionWidthMarkers();
        }

        /// <summary>
        /// Relocates the width points accordingly, so that they would be orthogonal to the normal (actual) line.
        /// And at the same time, the <see cref="MiddleMarkerRelPos"/> will be changed since the
        /// first width point coincides with the middle marker's position (which must be on the actual line segment).
        /// </summary>
        /// <param name="firstWidthPoint">First width point [user slided]. The actual first width point is actually forced.</param>
        /// <param name="secondWidthPoint">Second width point [logically inverse the first one]. The actual second width point is actually forced.</param>
        public void ForceWidthPoints(PointF firstWidthPoint, PointF secondWidthPoint)
        {
            // Changing the middle marker's relative position, so that the "new" point will be the center of the line segment(s).

            var fromStart_x = StartMarker.Position.X;
            var fromStart_y = StartMarker.Position.Y;
            var toEnd_x = EndMarker.Position.X;
            var toEnd_y = EndMarker.Position.Y;
            var width_x = firstWidthPoint.X;
            var width_y = firstWidthPoint.Y;
            var toWidth_x = secondWidthPoint.X;
            var toWidth_y = secondWidthPoint.Y;

            // This is the cross product of the line direction and the width direction. It is zero
            // when the two are parallel or a pair of points coincides, and in that case the
            // relative position is left unchanged.
            var det = (toEnd_y - fromStart_y)*(toWidth_x - width_x) - (toEnd_x - fromStart_x)*(toWidth_y - width_y);
            if (Math.Abs(det) > double.Epsilon)
            {
                // This is the parameter t where the width line crosses start + t*(end - start).
                // For example, start (0,0), end (10,0) and width points (4,2), (4,-2) give det 40,
                // numerator 16, and t = 0.4.
                var relPos = Math.Abs(det) > double.Epsilon
                    ? (width_y*(toWidth_x - width_x) + fromStart_x*(toWidth_y - width_y) - width_x*(toWidth_y - width_y) - fromStart_y*(toWidth_x - width_x))/
                      det
                    : MiddleMarkerRelPos;

                // Normalization.
                relPos = Math.Min(Math.Max(relPos, 0f), 1f);

                MiddleMarkerRelPos = relPos;
            }

            // The middle marker is repositioned even when det was zero, so the width points are
            // forced relative to its current place on the line.
            RepositionMiddleMarker();
            MiddleMarker.ForceWidthPoints(firstWidthPoint, secondWidthPoint, false);
        }

        #endregion

        #endregion
        #region Override

        /// <summary>
        /// Renders the component using the specified settings.
        /// </summary>
        /// <param name="renderingSettings">Context rendering settings.</param>
        /// <param name="renderService">Rendering service to use.</param>
        /// <param name="activeShader">The active shader program.</param>
        protected override void DoRender(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, ManagedShader activeShader)
        {
            // Zoom only scales the spring amplitude and the hit-test widths. LineWidth is passed
            // to RenderLine unscaled.
            Zoom = renderingSettings.ZoomFactor;

            #region Render line

            renderService.SetCurrentLayer(LayerType.PrimaryObjectLayer);

            if (StartMarker.IsEnabled && EndMarker.IsEnabled)
            {
                // A plain line is drawn only when there is neither a spring nor any dividing
                // markers. With dividing markers, the pieces are drawn further below.
                if (NumberOfPeaks <= 0 && DividingMarkers.Length == 0)
                {
                    // Simple line.

                    renderService.RenderLine(StartMarker.Position, EndMarker.Position, LineColor, LineWidth, false);
                }

                #region Springs

                if (NumberOfPeaks > 0)
                {
                    // Only one spring.

                    Vector normalVec = new Vector(StartMarker.Position.Y - EndMarker.Position.Y, EndMarker.Position.X - StartMarker.Position.X);
                    // A zero vector (start equals end) is not normalized, which avoids NaN
                    // components. The spring then collapses onto the points.
                    if (Math.Abs(normalVec.X) > double.Epsilon || Math.Abs(normalVec.Y) > double.Epsilon)
                    {
                        normalVec.Normalize();
                    }
                    normalVec *= ActualSpringWidth;

                    // This is the relative step between peaks. For example, NumberOfPeaks 4 gives
                    // a step of 0.25 and peaks at 0.125, 0.375, 0.625 and 0.875.
                    var segmentCount = 1f/NumberOfPeaks;
                    var startOffset = (float) (segmentCount/2f);

                    var prevPoint = GetLinePoint(startOffset);
                    // The first peak lies on the +normal side. Following peaks alternate sides,
                    // and the loop ends strictly before relative position 1.
                    prevPoint.X += (float) normalVec.X;
                    prevPoint.Y += (float) normalVec.Y;
                    renderService.RenderLine(StartMarker.Position, prevPoint, LineColor, LineWidth, false);

                    bool alternation = true;

                    for (float segmentOffset = startOffset + (float) segmentCount; segmentOffset < 1f; segmentOffset += (float) segmentCount)
                    {
                        var position = GetLinePoint(segmentOffset);

                        position.X += alternation
                            ? (float) -normalVec.X
                            : (float) normalVec.X;
                        position.Y += alternation
                            ? (float) -normalVec.Y
                            : (float) normalVec.Y;

                        renderService.RenderLine(prevPoint, position, LineColor, LineWidth, false);

                        prevPoint = position;
                        alternation = !alternation;
                    }

                    renderService.RenderLine(prevPoint, EndMarker.Position, LineColor, LineWidth, false);
                }

                #endregion
            }

            // Only the start-to-first and last-to-end pieces are drawn here. The inner pieces are
            // drawn by the segment lines.
            if (DividingMarkers.Length > 0)
            {
                // Actually only a part of the line will be rendered,

                var firstSegment = DividingMarkers.First();
                if (StartMarker.IsEnabled && firstSegment.IsEnabled)
                {
                    renderService.RenderLine(StartMarker.Position, firstSegment.Position, LineColor, LineWidth, false);
                }
                var lastSegment = DividingMarkers.Last();
                if (lastSegment.IsEnabled && EndMarker.IsEnabled)
                {
                    renderService.RenderLine(lastSegment.Position, EndMarker.Position, LineColor, LineWidth, false);
                }

                // Render first the segments that are in default color: these will be at the very bottom.
                foreach (var lineSegment in ExtraLineSegments.Concat(LineSegments))
                {
                    if (!lineSegment.IsEnabled || lineSegment.LineColor != DefaultLineColor)
                    {
                        continue;
                    }
                    lineSegment.Render(renderingSettings, renderService);
                }

                // Other colors last.
                foreach (var lineSegment in ExtraLineSegments.Concat(LineSegments))
                {
                    if (!lineSegment.IsEnabled || lineSegment.LineColor == DefaultLineColor)
                    {
                        continue;
                    }
                    lineSegment.Render(renderingSettings, renderService);
                }
            }

            // Dividing markers are rendered only here, once each. The segment lines that share
            // them are flagged as shared and skip them.
            foreach (var dividingMarker in DividingMarkers)
            {
                if (dividingMarker.IsEnabled)
                {
                    dividingMarker.Render(renderingSettings, renderService);
                }
            }

            #endregion

            #region Render markers

            // A shared start marker is left for its owner to render.
            if (StartMarker.IsEnabled && !StartMarkerShared)
            {
                if (StartsWithArrow)
                {
                    // The arrow points away from the other end. It has no direction when the other
                    // marker is disabled.
                    StartMarker.ArrowDirectionVector = EndMarker.IsEnabled
                        ? new PointF(StartMarker.Position.X - EndMarker.Position.X, StartMarker.Position.Y - EndMarker.Position.Y)
                        : PointF.Empty;
                }

                StartMarker.Render(renderingSettings, renderService);
            }
            if (EndMarker.IsEnabled && !EndMarkerShared)
            {
                if (EndsWithArrow)
                {
                    EndMarker.ArrowDirectionVector = StartMarker.IsEnabled
                        ? new PointF(EndMarker.Position.X - StartMarker.Position.X, EndMarker.Position.Y - StartMarker.Position.Y)
                        : PointF.Empty;
                }

                EndMarker.Render(renderingSettings, renderService);
            }

            // Width markers.

            if (IsWidthTrackingEnabled)
            {
                MiddleMarker.Render(renderingSettings, renderService);
            }

            #endregion

            #region Render labels

            if (!renderingSettings.HideLabels || AlwaysShowLabels)
            {
                // Middle label.
                if (!string.IsNullOrEmpty(MiddleLabel))
                {
                    // The middle label sits at the geometric midpoint, not at MiddleMarkerRelPos.
                    var middlePos = new PointF((StartMarker.Position.X + EndMarker.Position.X)*0.5f, (StartMarker.Position.Y + EndMarker.Position.Y)*0.5f);
                    var middleTextSize = ((GLRenderingServiceBase) renderService).GetTextSize(FontType, MiddleLabel);
                    var middleTextPos = renderService.PositionTextWithPointAsCenter(renderingSettings, middlePos, middleTextSize);
                    renderService.RenderTextWithBackground(FontType, MiddleLabel, middleTextPos, TextColor, middleTextSize);
                }

                // Division labels.
                // <Fringe case> DivisionLabels is defined, but DividingMarkers is not.
                if (DivisionLabels != null && DividingMarkers.Length != 0)
                {
                    // Label i belongs to the gap between the i-th and (i+1)-th markers, in the
                    // order start, dividers, end. Surplus labels are ignored, and null or empty
                    // ones draw nothing.
                    var allMarkers = new List<NamedMarker> { StartMarker };
                    allMarkers.AddRange(DividingMarkers);
                    allMarkers.Add(EndMarker);
                    for (int i = 0; i < allMarkers.Count - 1 && i < DivisionLabels.Length; i++)
                    {
                        var startMarker = allMarkers[i];
                        var endMarker = allMarkers[i + 1];
                        if (startMarker.IsEnabled && endMarker.IsEnabled)
                        {
                            var label = DivisionLabels[i];
                            if (!string.IsNullOrEmpty(label))
                            {
                                var middlePos = new PointF((startMarker.Position.X + endMarker.Position.X)*0.5f, (startMarker.Position.Y + endMarker.Position.Y)*0.5f);
                                var textSize = ((GLRenderingServiceBase) renderService).GetTextSize(FontType, label);
                                var textPos = renderService.PositionTextWithPointAsCenter(renderingSettings, middlePos, textSize);
                                renderService.RenderTextWithBackground(FontType, label, textPos, TextColor, textSize);
                            }
                        }
                    }
                }
            }

            #endregion
        }

        #endregion
        #region Hit testing

        /// <summary>
        /// Tests whether the specified location is on any of the marker lines.
        /// </summary>
        /// <param name="location">Location to be checked.</param>
        /// <returns>True - on any of the marker lines.</returns>
        internal bool HitTest(PointF location)
        {
            // No dividing markers.
            if (DividingMarkers.Length == 0)
            {
                if (StartMarker.IsEnabled && EndMarker.IsEnabled)
                {
                    // With a spring, the spring width is used as the tolerance, so the whole
                    // zigzag band counts as a hit.
                    return CanvasUtils.PointOnLineTest(
                        location,
                        StartMarker.Position,
                        EndMarker.Position,
                        NumberOfPeaks > 0
                            ? ActualSpringWidth
                            : ActualLineWidth);
                }

                return false;
            }

            // Dividing markers present.
            var firstSegment = DividingMarkers.First();
            if (StartMarker.IsEnabled && firstSegment.IsEnabled
                && CanvasUtils.PointOnLineTest(location, StartMarker.Position, firstSegment.Position, ActualLineWidth))
            {
                return true;
            }
            var lastSegment = DividingMarkers.Last();
            if (lastSegment.IsEnabled && EndMarker.IsEnabled
                && CanvasUtils.PointOnLineTest(location, lastSegment.Position, EndMarker.Position, ActualLineWidth))
            {
                return true;
            }
            // The spring spans the whole start-to-end line, even when dividing markers exist.
            if (NumberOfPeaks > 0
                && StartMarker.IsEnabled && EndMarker.IsEnabled
                && CanvasUtils.PointOnLineTest(location, StartMarker.Position, EndMarker.Position, ActualSpringWidth))
            {
                return true;
            }

            foreach (var lineSegment in LineSegments)
            {
                // A segment has no dividing markers of its own, so its HitTest takes the
                // plain-line branch.
                if (lineSegment.IsEnabled && lineSegment.HitTest(location))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the projected relative position on the line.
        /// </summary>
        /// <param name="location">Projected point to be checked.</param>
        /// <returns>Relative distance of the projected point from the start marker [to the end marker].</returns>
        internal float GetProjectedRelativePosition(PointF location)
        {
            /* Project the location point onto the line itself (the two vectors from and end to the location):
             *              (S - P) * (S - E)
             * Proj_e(s) = —————————————————————
             *              (S - E) * (S - E)
             */

            var locToStart = new Vector(location.X - StartMarker.Position.X, location.Y - StartMarker.Position.Y);
            var startToEnd = new Vector(EndMarker.Position.X - StartMarker.Position.X, EndMarker.Position.Y - StartMarker.Position.Y);
            // WindowsBase Vector * Vector is the dot product. For example, start (0,0), end (10,0)
            // and location (3,5) give 30/100 = 0.3.
            var relDist = (locToStart*startToEnd)/(startToEnd*startToEnd);

            // For the ease of getting position markers to it, normalize the value.
            relDist = relDist < 0d
                ? 0d
                : (relDist > 1d ? 1d : relDist);

            return (float) relDist;
        }

        #endregion
        #region Private section

        /// <summary>
        /// Creates marker lines based on the existing dividing markers.
        /// </summary>
        /// <param name="segmentSpan">Defines the dividing markers that will be taken into account at segment lines creation. Normally 1.</param>
        /// <returns>Array of created marker lines.</returns>
        private MarkerLine[] CreateSegments(int segmentSpan)
        {
            // For example, 5 dividers with span 1 give 4 segments, D0-D1 through D3-D4. Span 2
            // gives 3 segments: D0-D2, D1-D3 and D2-D4. A span of 0 or less, or one at least the
            // marker count, gives none.
            var lineCount = segmentSpan > 0
                ? Math.Max(DividingMarkers.Length - segmentSpan, 0)
                : 0;
            var segments = new MarkerLine[lineCount];
            for (int i = 0; i < lineCount; i++)
            {
                // Segments reuse the same marker instances, so moving a divider moves both
                // adjacent segments. They are flagged as shared so the markers are drawn only
                // once.
                segments[i] = new MarkerLine(DividingMarkers[i], DividingMarkers[i + segmentSpan])
                {
                    StartMarkerShared = true,
                    EndMarkerShared = true
                };
            }

            return segments;
        }

        private void RepositionMiddleMarker()
        {
            var vectorToEnd = new Vector(EndMarker.Position.X - StartMarker.Position.X, EndMarker.Position.Y - StartMarker.Position.Y);
            // Linear placement along start to end. For example, relative position 0.25 on (0,0) to
            // (8,4) gives (2,1).
            MiddleMarker.MainMarker.Position = new PointF(StartMarker.Position.X + (float) vectorToEnd.X*MiddleMarkerRelPos, StartMarker.Position.Y + (float) vectorToEnd.Y*MiddleMarkerRelPos);

            if (Math.Abs(vectorToEnd.X) > double.Epsilon || Math.Abs(vectorToEnd.Y) > double.Epsilon)
            {
                vectorToEnd.Normalize();
            }
            // This is the unit direction from start to end, or a zero vector when the two
            // coincide.
            MiddleMarker.ReferenceVector = vectorToEnd;
        }

        /// <summary>
        /// Linear interpolation with no clamping: 0 gives the start, 1 gives the end, and values
        /// outside that range extrapolate.
        /// </summary>
        private PointF GetLinePoint(float key)
        {
            return new PointF(StartMarker.Position.X + ((EndMarker.Position.X - StartMarker.Position.X)*key),
                StartMarker.Position.Y + ((EndMarker.Position.Y - StartMarker.Position.Y)*key));
        }

        #endregion

        #region Constants

        public const float DefaultLineWidth = 2f;
        public const float DefaultSpringWidth = 10f;
        public const float DefaultWidthMarkerSize = 10f;
        public const float DefaultWidthMarkerWidth = 2.5f;
        public static readonly Color DefaultMarkerColor = Color.BlueViolet;
        public static readonly Color DefaultLineColor = Color.LimeGreen;
        public static readonly Color DefaultTextColor = Color.Gold;
        public static readonly Font FontType = new Font("Verdana", 12f, FontStyle.Bold);

        #endregion

        #region Internals

        private float _middleMarkerRelPos;

        #endregion
    }
}
