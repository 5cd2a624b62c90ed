/*
 * Extends a transparent rectangle with a dividing line whose ends sit on opposite edges, vertical
 * or horizontal according to DividingLineDir. It also holds a list of composite markers whose
 * width lines span the rectangle. The line's placement is stored as two offsets from the rectangle
 * centre: PositionDividingLine turns dragged ends into clamped offsets, and RepositionDividingLine
 * turns offsets back into points, so it must run again after the rectangle moves or resizes.
 * ModifyWidthLineEndpoint keeps a dragged width endpoint inside the rectangle and on its own side
 * of the dividing line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Components
{
    public class CompositeRect : TransparentRect
    {
        public static readonly Color DefaultLineColor = Color.Orange;
        public static readonly float DefaultCircleSize = 7.5f;
        public static readonly Color DefaultCircleColor = Color.Yellow;
        public static readonly float DefaultOutlineWidth = 5f;

        private readonly List<CompositeMarker> _widthMarkers = new List<CompositeMarker>();

        public CompositeRect() : this(new PointF()) { }

        public CompositeRect(PointF position, float width = 100, float height = 100) :
            base(position, width, height)
        {
            // The initial line is vertical through the centre, running from Position.Y - height/2
            // to Position.Y + height/2. For example, position (0,0) with height 100 gives (0,-50)
            // to (0,50).
            var startMarker = new SimpleMarker(new PointF(position.X, position.Y - height / 2));
            var endMarker = new SimpleMarker(new PointF(position.X, position.Y + height / 2));

            DividingLine = new SimpleLine(startMarker, endMarker)
            {
                EndPointStyle = SimpleMarkerStyle.Circle
            };

            // LineColor, CircleSize and CircleColor forward to DividingLine, so these assignments
            // must come after DividingLine is created.
            OutlineWidth = DefaultOutlineWidth;
            LineColor = DefaultLineColor;
            CircleSize = DefaultCircleSize;
            CircleColor = DefaultCircleColor;
        }

        public bool ShowOnlyLines { get; set; }
        public LineDirection DividingLineDir { get; set; }
        public SimpleLine DividingLine { get; set; }
        /// <summary>
        /// Exposes the live list, so callers add and remove composite markers through it directly.
        /// Rendering and ModifyWidthLineEndpoint index into this same list.
        /// </summary>
        public IList<CompositeMarker> WidthMarkers { get { return _widthMarkers; } }

        public Color LineColor { get { return DividingLine.LineColor; } set { DividingLine.LineColor = value; } }
        public float CircleSize { get { return DividingLine.EndPointSize; } set { DividingLine.EndPointSize = value; } }
        public Color CircleColor { get { return DividingLine.EndPointColor; } set { DividingLine.EndPointColor = value; } }

        /// <summary>
        /// Offsets run along X for a vertical line or along Y for a horizontal one, measured from
        /// the rectangle centre.
        /// </summary>
        internal float LineStartMarkerOffset { get; set; }
        internal float LineEndMarkerOffset { get; set; }

        /// <summary>
        /// Calculates the start and the end position of the line
        /// using its offsets.
        /// </summary>
        internal void RepositionDividingLine()
        {
            // A vertical line's ends sit on the edges at Position.Y ∓ Height/2, shifted sideways
            // by their offsets. A horizontal line's ends sit at Position.X ∓ Width/2, shifted by
            // their offsets in Y. Any other direction value leaves the markers where they are.
            if (DividingLineDir == LineDirection.Vertical)
            {
                DividingLine.StartMarker.Position =
                    new PointF(Position.X + LineStartMarkerOffset, Position.Y - Height / 2);

                DividingLine.EndMarker.Position =
                    new PointF(Position.X + LineEndMarkerOffset, Position.Y + Height / 2);

                return;
            }

            if(DividingLineDir == LineDirection.Horizontal)
            {
                DividingLine.StartMarker.Position = 
                    new PointF(Position.X - Width / 2, Position.Y + LineStartMarkerOffset);

                DividingLine.EndMarker.Position =
                    new PointF(Position.X + Width / 2, Position.Y + LineEndMarkerOffset);
            }
        }
        
        /// <summary>
        /// Records a change in the position of the line, as a reaction
        /// to its endpoints' being moved around manually.
        /// </summary>
        /// <param name="startPosition">New position of the start marker.</param>
        /// <param name="endPosition">New position of the end marker.</param>
        public void PositionDividingLine(PointF startPosition, PointF endPosition)
        {
            if (DividingLineDir == LineDirection.Vertical)
            {
                // Only the coordinate across the line's direction is kept, clamped into the
                // rectangle. With Width 100 and Position.X 200, a start dragged to X 280 gives
                // offset 80, which is clamped to 50; RepositionDividingLine then recomputes the
                // edge coordinate.
                LineStartMarkerOffset = Math.Min(Math.Max(startPosition.X - Position.X, -Width / 2), Width / 2);
                LineEndMarkerOffset = Math.Min(Math.Max(endPosition.X - Position.X, -Width / 2), Width / 2);
            }
            else if(DividingLineDir == LineDirection.Horizontal)
            {
                LineStartMarkerOffset = Math.Min(Math.Max(startPosition.Y - Position.Y, -Height / 2), Height / 2);
                LineEndMarkerOffset = Math.Min(Math.Max(endPosition.Y - Position.Y, -Height / 2), Height / 2);
            }

            RepositionDividingLine();
        }
        
        public void NormalizeLineSettings()
        {
            foreach (var widthLine in _widthMarkers)
            {
                // Copies the dividing line's width and color onto every current width line.
                // Markers added afterwards are not affected.
                widthLine.WidthLine.LineWidth = DividingLine.LineWidth;
                widthLine.WidthLine.LineColor = DividingLine.LineColor;
            }
        }

        protected override void RenderName(GLRenderingSettings renderingSettings, GLRenderingService2D renderService)
        {
            if ((renderingSettings.HideLabels && !AlwaysShowLabels) || string.IsNullOrEmpty(Name)) return;

            var labelPosition = Position;

            // With the rectangle body hidden, the label moves to the dividing line's midpoint. For
            // example, ends (0,-50) and (10,50) put it at (5,0).
            if (ShowOnlyLines)
            {
                labelPosition = new PointF(
                    (DividingLine.StartMarker.Position.X + DividingLine.EndMarker.Position.X) / 2,
                    (DividingLine.StartMarker.Position.Y + DividingLine.EndMarker.Position.Y) / 2);
            }

            var textSize = renderService.GetTextSize(FontType, Name);
            var textPosition = renderService.PositionTextWithPointAsCenter(renderingSettings, labelPosition, textSize);

            renderService.RenderTextWithBackground(FontType, Name, textPosition, TextColor, textSize);
        }
        protected override void DoRender(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, OpenGLCanvasBase.ManagedShader activeShader)
        {
            // The rectangle body is drawn only when ShowOnlyLines is false. The dividing line and
            // width markers are drawn in either mode.
            if (!ShowOnlyLines)
            {
                base.DoRender(renderingSettings, renderService, activeShader);
            }

            DividingLine.Render(renderingSettings, renderService);
            
            foreach (var widthLine in _widthMarkers)
            {
                widthLine.Render(renderingSettings, renderService);
            }
            
            // Width-line texts are drawn in a second pass after every marker, so no later marker
            // is drawn over a label.
            foreach (var widthLine in _widthMarkers)
            {
                if (widthLine.WidthLine.IsEnabled)
                {
                    widthLine.WidthLine.RenderOptionalText(renderingSettings, renderService);
                }
            }

            // Consecutive width lines are joined start to start and end to end with thin lines,
            // outlining the band between neighbours. A pair is skipped if either line is disabled,
            // and fewer than two markers draw nothing.
            for (int i = 0; i < _widthMarkers.Count - 1; ++i)
            {
                var widthLine1 = _widthMarkers[i].WidthLine;
                var widthLine2 = _widthMarkers[i + 1].WidthLine;

                if (!widthLine1.IsEnabled || !widthLine2.IsEnabled) continue;

                renderService.SetCurrentLayer(LayerType.AdminLevelLine);

                renderService.RenderLine(
                    widthLine1.StartMarker.Position,
                    widthLine2.StartMarker.Position,
                    LineColor,
                    0.01f,
                    false);

                renderService.RenderLine(
                    widthLine1.EndMarker.Position,
                    widthLine2.EndMarker.Position,
                    LineColor,
                    0.01f,
                    false);
            }

            RenderName(renderingSettings, renderService);
        }

        /// <summary>
        /// Changes endpoint's destination to destination, then adjusts it
        /// so that it stays "aligned" with the rest of the component (not
        /// entering a 'bad' area).
        /// </summary>
        /// <param name="widthLineId">Zero-based index of WidthLine.</param>
        /// <param name="endPoint">Endpoint's marker.</param>
        /// <param name="destination">Destination for the endpoint.</param>
        internal void ModifyWidthLineEndpoint(int widthLineId, SimpleMarker endPoint, PointF destination)
        {
            // force inside outline
            var trimmedDestination = new PointF(
                Math.Min(Math.Max(destination.X, Position.X - Width * 0.5f), Position.X + Width * 0.5f),
                Math.Min(Math.Max(destination.Y, Position.Y - Height * 0.5f), Position.Y + Height * 0.5f));

            if (DividingLineDir == LineDirection.Vertical)
            {
                // ratio is how far along the dividing line's Y span the marker's first width
                // marker lies, and requiredX is the line's X at that height by linear
                // interpolation. For a line from (40,0) to (60,100) and a marker at Y 25, ratio is
                // 0.25 and requiredX is 45.
                var ratio = Math.Abs(DividingLine.StartMarker.Position.Y - WidthMarkers[widthLineId].FirstWidthMarker.Position.Y)
                    / Math.Abs(DividingLine.StartMarker.Position.Y - DividingLine.EndMarker.Position.Y);

                var requiredX = DividingLine.StartMarker.Position.X
                    - ratio * (DividingLine.StartMarker.Position.X - DividingLine.EndMarker.Position.X);

                // trim against bad area
                if (endPoint.Position.X < requiredX && trimmedDestination.X >= requiredX)
                {
                    // A move that would reach or cross the line from the left stops at
                    // Ceiling(requiredX - 1). With requiredX 45, moving from X 30 to 70 ends at
                    // 44.
                    trimmedDestination = new PointF((float)Math.Ceiling(requiredX - 1),
                        trimmedDestination.Y);
                }
                else if (endPoint.Position.X > requiredX && trimmedDestination.X <= requiredX)
                {
                    // From the right, the stop is Floor(requiredX + 1), so moving from 60 to 40
                    // ends at 46. The endpoint can neither cross the line nor land on it.
                    trimmedDestination = new PointF((float)Math.Floor(requiredX + 1),
                        trimmedDestination.Y);
                }

                // In vertical mode only X is taken from the destination; the endpoint's Y stays
                // where it was.
                endPoint.Position = new PointF(trimmedDestination.X, endPoint.Position.Y);
            }
            else if(DividingLineDir == LineDirection.Horizontal)
            {
                // Mirrors the vertical case with the axes swapped: ratio runs along the line's X
                // span, and requiredY is the line's Y at the marker's X.
                var ratio = Math.Abs(DividingLine.StartMarker.Position.X - WidthMarkers[widthLineId].FirstWidthMarker.Position.X)
                    / Math.Abs(DividingLine.StartMarker.Position.X - DividingLine.EndMarker.Position.X);

                var requiredY = DividingLine.StartMarker.Position.Y
                    - ratio * (DividingLine.StartMarker.Position.Y - DividingLine.EndMarker.Position.Y);

                // trim against bad area
                if (endPoint.Position.Y < requiredY && trimmedDestination.Y >= requiredY)
                {
                    trimmedDestination = new PointF(trimmedDestination.X,
                        (float)Math.Ceiling(requiredY - 1));
                }
                else if (endPoint.Position.Y > requiredY && trimmedDestination.Y <= requiredY)
                {
                    trimmedDestination = new PointF(trimmedDestination.X,
                        (float)Math.Floor(requiredY + 1));

                }

                // Horizontal mode changes only Y and keeps X.
                endPoint.Position = new PointF(endPoint.Position.X, trimmedDestination.Y);
            }
        }
    }
}
