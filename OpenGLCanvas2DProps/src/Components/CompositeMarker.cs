/*
 * Combines a named marker with an optional width line whose two end markers sit on opposite sides
 * of it along a rotatable direction. That direction is ReferenceVector rotated by WidthLineAngle,
 * and two distances say how far each end lies from the main marker. RepositionWidthMarkers turns
 * direction and distances into positions and has to be called again after the main marker moves or
 * a distance or the angle changes. ForceWidthPoints works the other way, deriving distances and
 * angle from two given points.
 */
using System;
using System.Drawing;
using System.Windows;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Components
{
    public class CompositeMarker : GLComponentBase
    {
        public static readonly Color DefaultColor = Color.BlueViolet;

        public CompositeMarker() : this(null) { }

        public CompositeMarker(string name) : this(name, null) { }

        public CompositeMarker(PointF position) : this(null, null, position) { }

        public CompositeMarker(string name, PointF position) : this(name, null, position) { }

        public CompositeMarker(string name, PointF position, Color color) : this(name, null, position, color) { }

        public CompositeMarker(string name, string info) : this(name, info, new PointF()) { }

        public CompositeMarker(string name, string info, PointF position) : this(name, info, position, DefaultColor) { }

        public CompositeMarker(string name, string info, PointF position, Color color)
        {
            IsEnabled = true;
            MainMarker = new NamedMarker(name, info, position, color);
            // Width tracking starts off. With both distances still zero, the closing reposition
            // places both width markers on the main marker.
            WidthLine = new SimpleLine { IsEnabled = false };
            // With (1,0) as reference and an angle of pi/2, the initial width direction is
            // perpendicular to it, about (0,1).
            ReferenceVector = new Vector(1,0);
            WidthLineAngle = (float)Math.PI / 2;
            RepositionWidthMarkers();
        }

        public bool IsEnabled { get; set; }

        public NamedMarker MainMarker { get; set; }

        public PointF Position { get { return MainMarker.Position; } set { MainMarker.Position = value; } }
        public Color Color { get { return MainMarker.MarkerColor; } set { MainMarker.MarkerColor = value; } }
        public string Name { get { return MainMarker.Name; } set { MainMarker.Name = value; } }
        public string Info { get { return MainMarker.Info; } set { MainMarker.Info = value; } }

        public SizeF TemplateSize { get { return MainMarker.TemplateSize; } set { MainMarker.TemplateSize = value; } }
        public Color TemplateColor { get { return MainMarker.TemplateColor; } set { MainMarker.TemplateColor = value; } }
        public PointF Vector { get { return MainMarker.Vector; } set { MainMarker.Vector = value; } }
        public Color VectorColor { get { return MainMarker.VectorColor; } set { MainMarker.VectorColor = value; } }
        public float VectorWidth { get { return MainMarker.VectorWidth; } set { MainMarker.VectorWidth = value; } }
        public bool VectorReversed { get { return MainMarker.VectorReversed; } set { MainMarker.VectorReversed = value; } }

        public SimpleLine WidthLine { get; private set; }

        public float FirstWidthMarkerDistance { get; set; }

        public float SecondWidthMarkerDistance { get; set; }

        public bool IsWidthTrackingEnabled { get { return WidthLine.IsEnabled; } set { WidthLine.IsEnabled = value; } }

        public SimpleMarker FirstWidthMarker { get { return WidthLine.StartMarker; } }
        public SimpleMarker SecondWidthMarker { get { return WidthLine.EndMarker; } }

        internal Vector ReferenceVector { get; set; }
        internal float WidthLineAngle { get; set; }

        /// <summary>
        /// Rotates ReferenceVector by WidthLineAngle with the standard 2D rotation matrix. For
        /// reference (1,0), angle 0 gives (1,0) and pi/2 gives about (0,1). The result is a unit
        /// vector only when ReferenceVector is one.
        /// </summary>
        internal Vector WidthLineDirection
        {
            get
            {
                var angleCos = (float)Math.Cos(WidthLineAngle);
                var angleSin = (float)Math.Sin(WidthLineAngle);

                return new Vector(ReferenceVector.X * angleCos - ReferenceVector.Y * angleSin,
                    ReferenceVector.X * angleSin + ReferenceVector.Y * angleCos);
            }
        }

        /// <summary>
        /// Puts the first marker at Position + direction * FirstWidthMarkerDistance and the second
        /// at Position - direction * SecondWidthMarkerDistance. With position (10,10), direction
        /// (0,1) and distances 4 and 6, they land at (10,14) and (10,4).
        /// </summary>
        public void RepositionWidthMarkers()
        {
            var widthLineDirection = WidthLineDirection;

            FirstWidthMarker.Position = new PointF(
                MainMarker.Position.X + (float)widthLineDirection.X * FirstWidthMarkerDistance,
                MainMarker.Position.Y + (float)widthLineDirection.Y * FirstWidthMarkerDistance);

            SecondWidthMarker.Position = new PointF(
                MainMarker.Position.X - (float)widthLineDirection.X * SecondWidthMarkerDistance,
                MainMarker.Position.Y - (float)widthLineDirection.Y * SecondWidthMarkerDistance);
        }

        /// <summary>
        /// Calls ForceWidthPoints with adjustDirection set to true.
        /// </summary>
        public void ForceWidthPoints(PointF widthPoint1, PointF widthPoint2)
        {
            ForceWidthPoints(widthPoint1, widthPoint2, true);
        }

        /// <summary>
        /// Sets first distance and second distance from the specified points
        /// and, if adjustDirection is true, the angle towards the first point,
        /// then repositions the width markers.
        /// </summary>
        /// <param name="firstWidthPoint">Position of the first width point.</param>
        /// <param name="secondWidthPoint">Position of the second width point.</param>
        internal void ForceWidthPoints(PointF firstWidthPoint, PointF secondWidthPoint, bool adjustDirection)
        {
            var firstVector = new Vector(
                firstWidthPoint.X - MainMarker.Position.X,
                firstWidthPoint.Y - MainMarker.Position.Y);

            var secondVector = new Vector(
                secondWidthPoint.X - MainMarker.Position.X,
                secondWidthPoint.Y - MainMarker.Position.Y);
            
            // Only lengths are kept, so the second point's own direction is discarded and that
            // marker is rebuilt opposite the first. For a main marker at (0,0), first point (3,4)
            // and second point (0,-2), the distances become 5 and 2.
            FirstWidthMarkerDistance = (float)firstVector.Length;
            SecondWidthMarkerDistance = (float)secondVector.Length;

            if (adjustDirection)
            {
                var referenceVector = firstVector;

                // Normalizing a zero-length vector would divide by zero, so a first point lying on
                // the main marker leaves the vector at (0,0).
                if (Math.Abs(referenceVector.X) > double.Epsilon ||
                    Math.Abs(referenceVector.Y) > double.Epsilon)
                {
                    referenceVector.Normalize();
                }

                // The angle runs from ReferenceVector to the first point's direction, so
                // afterwards the rotated reference points at the first point. With adjustDirection
                // false, the previous angle is kept and only the distances change.
                WidthLineAngle = CanvasUtils.ComputeOrientedAngle(ReferenceVector, referenceVector);
            }

            RepositionWidthMarkers();
        }

        protected override void DoRender(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, OpenGLCanvasBase.ManagedShader activeShader)
        {
            // The main marker is drawn before the width line, and each one is gated by its own
            // IsEnabled flag.
            if (MainMarker.IsEnabled)
            {
                MainMarker.Render(renderingSettings, renderService);
            }

            if (WidthLine.IsEnabled)
            {
                WidthLine.Render(renderingSettings, renderService);
            }
        }
    }
}
