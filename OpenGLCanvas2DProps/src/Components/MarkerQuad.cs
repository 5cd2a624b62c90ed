/*
 * Holds four NamedMarker corners in a fixed array, indexed 0, X, Y and XY, and draws them as a
 * quadrilateral overlay on a 2D OpenGL canvas. DoRender works through the overlay layers in a
 * fixed order: an optional template rectangle on Overlay1, template markers and the filled quad on
 * Overlay2 in Template mode, link lines and outline markers on Overlay4, scaled vectors on
 * Overlay5, and then the name and axis labels. A single center point, either set through SetCenter
 * or computed from the marker positions, anchors the template rectangle, the vectors and the name
 * label. HitTest walks the corners in the same 0, X, XY, Y order as the filled quad, so the
 * clickable area matches the filled area.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using OpenGLCanvas2DLib;

using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;

using Color = System.Drawing.Color;

#endregion

namespace OpenGLCanvas2DProps.Components
{
    public class MarkerQuad : GLComponentBase, IEnumerable<NamedMarker>
    {
        /// <summary>
        /// Delegates to the four-marker constructor with markers named in the same order as the
        /// index constants, so all other defaults are set in one place.
        /// </summary>
        public MarkerQuad() : this(new NamedMarker("0"), new NamedMarker("X"), new NamedMarker("Y"), new NamedMarker("XY")) { }
        /// <summary>
        /// Always four slots, and every slot must hold a non-null marker, because GetCenter,
        /// DoRender and HitTest read all four.
        /// </summary>
        private readonly NamedMarker[] _markers = new NamedMarker[4];

        public MarkerQuad(NamedMarker firstMarker, NamedMarker secondMarker, NamedMarker thirdMarker, NamedMarker fourthMarker)
        {
            _markers[0] = firstMarker;
            _markers[1] = secondMarker;
            _markers[2] = thirdMarker;
            _markers[3] = fourthMarker;
            IsEnabled = true;
            // Black at alpha 50 of 255, so the filled quad lightly shades what lies beneath it.
            FillColor = Color.FromArgb(50, 0, 0, 0);
            TextColor = Color.Gold;
            LineColor = DefaultLineColor;
            LineWidth = DefaultLineWidth;
            TemplateColor = DefaultTemplateColor;
            VectorColor = DefaultVectorColor;
            VectorWidth = DefaultVectorWidth;
        }

        public const float DefaultLineWidth = 2.0f;
        public static readonly Color DefaultLineColor = Color.Cyan;
        public static readonly Color DefaultTemplateColor = Color.Black;
        public static readonly Color DefaultVectorColor = Color.White;
        public const float DefaultVectorWidth = 1.25f;

        /// <summary>
        /// These indexes match the constructor's parameter order and the Marker0, MarkerX, MarkerY
        /// and MarkerXY properties.
        /// </summary>
        public const int Marker0Index = 0, MarkerXIndex = 1, MarkerYIndex = 2, MarkerXYIndex = 3;

        public bool IsEnabled { get; set; }
        public Color FillColor { get; set; }
        public Color TextColor { get; set; }
        /// <summary>
        /// Setting LineColor overwrites both the primary and the secondary color, but reading it
        /// returns only the primary color, so the two can differ after SecondaryLineColor is set on
        /// its own.
        /// </summary>
        public Color LineColor { get { return PrimaryLineColor; } set { PrimaryLineColor = value; SecondaryLineColor = value; } }
        public Color PrimaryLineColor { get; set; }
        public Color SecondaryLineColor { get; set; }
        public float LineWidth { get; set; }
        public SizeF TemplateSize { get; set; }
        public Color TemplateColor { get; set; }
        public PointF PrimaryVector { get; set; }
        public PointF SecondaryVector { get; set; }
        public Color VectorColor { get; set; }
        public float VectorWidth { get; set; }
        public QuadDisplayType Mode { get; set; }
        public String Name { get; set; }
        public String AxisXLabel { get; set; }
        public String AxisYLabel { get; set; }

        public NamedMarker Marker0
        {
            get { return _markers[0]; }
            set { _markers[0] = value; }
        }
        public NamedMarker MarkerX
        {
            get { return _markers[1]; }
            set { _markers[1] = value; }
        }
        public NamedMarker MarkerY
        {
            get { return _markers[2]; }
            set { _markers[2] = value; }
        }
        public NamedMarker MarkerXY
        {
            get { return _markers[3]; }
            set { _markers[3] = value; }
        }

        /// <summary>
        /// Only 0 to 3 are valid, because any other index throws from the underlying array.
        /// </summary>
        public NamedMarker this[int index]
        {
            get { return _markers[index]; }
            set { _markers[index] = value; }
        }
        /// <summary>
        /// Uses default equality on a copied list, so it returns -1 when the marker is absent and
        /// the first slot when the same marker fills two slots.
        /// </summary>
        public Int32 IndexOf(NamedMarker marker)
        {
            return _markers.ToList().IndexOf(marker);
        }
        
        /// <summary>
        /// Null means no override is set, so GetCenter computes the center from the markers.
        /// </summary>
        private PointF? _centerPosition = null;

        /// <summary>
        /// With an override of (10,20) this returns (10,20) wherever the markers are. Without one,
        /// the center is recomputed from the current marker positions on every call.
        /// </summary>
        public PointF GetCenter()
        {
            return _centerPosition ?? CanvasUtils.ComputePolygonCenter(_markers.Select(item => item.Position).ToArray());
        }

        /// <summary>
        /// Passing null clears the override and brings back the computed center.
        /// </summary>
        public void SetCenter(PointF? position)
        {
            _centerPosition = position;
        }

        /// <summary>
        /// Yields the markers in slot order 0, X, Y, XY.
        /// </summary>
        public IEnumerator<NamedMarker> GetEnumerator()
        {
            return ((IEnumerable<NamedMarker>)_markers).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        protected override void DoRender(GLRenderingSettings renderingSettings, GLRenderingService2D renderService, OpenGLCanvasBase.ManagedShader activeShader)
        {
            // The center is read once, so the template, the vectors and the name label in this
            // pass all share one point even if it is computed.
            var _center = GetCenter();

            renderService.SetCurrentLayer(LayerType.Overlay1);

            // Render the template quad when a template size is set
            if (TemplateSize.IsEmpty == false)
                renderService.RenderOrthoQuad(_center, renderingSettings.TemplateOrientation, TemplateSize, Color.FromArgb(100, TemplateColor));

            // Template mode draws markers through RenderTemplate and then fills the quad, whatever
            // each marker's IsEnabled state.
            if (Mode == QuadDisplayType.Template)
            {
                // Render the markers that are a part of the template definition
                foreach (var marker in _markers)
                    if (marker.IsEnabled)
                        marker.RenderTemplate(renderingSettings, renderService);

                renderService.SetCurrentLayer(LayerType.Overlay2);
                // Corners are passed as 0, X, XY, Y so the fill walks around the edge rather than
                // across the diagonals. HitTest uses the same order.
                renderService.RenderQuad(_markers[Marker0Index].Position, _markers[MarkerXIndex].Position, _markers[MarkerXYIndex].Position, _markers[MarkerYIndex].Position, FillColor);
            }

            // Render the marker link lines and vectors
            renderService.SetCurrentLayer(LayerType.Overlay4);

            // An edge is drawn only when both of its markers are enabled. Edges from 0 to X and
            // from 0 to Y use the primary color, and edges meeting at XY use the secondary color.
            if (_markers[Marker0Index].IsEnabled && _markers[MarkerXIndex].IsEnabled)
                renderService.RenderLine(_markers[Marker0Index].Position, _markers[MarkerXIndex].Position, PrimaryLineColor, LineWidth, false);

            if (_markers[Marker0Index].IsEnabled && _markers[MarkerYIndex].IsEnabled)
                renderService.RenderLine(_markers[Marker0Index].Position, _markers[MarkerYIndex].Position, PrimaryLineColor, LineWidth, false);

            if (_markers[MarkerXIndex].IsEnabled && _markers[MarkerXYIndex].IsEnabled)
                renderService.RenderLine(_markers[MarkerXIndex].Position, _markers[MarkerXYIndex].Position, SecondaryLineColor, LineWidth, false);

            if (_markers[MarkerYIndex].IsEnabled && _markers[MarkerXYIndex].IsEnabled)
                renderService.RenderLine(_markers[MarkerYIndex].Position, _markers[MarkerXYIndex].Position, SecondaryLineColor, LineWidth, false);

            // Markers go through Render only in Outline mode, because Template mode has already
            // drawn them through RenderTemplate.
            if (Mode == QuadDisplayType.Outline)
            {
                // Render the markers themselves (after link lines)
                foreach (var marker in _markers)
                    if (marker.IsEnabled)
                        marker.Render(renderingSettings, renderService);
            }

            // A multiplier of zero or less skips the vectors entirely.
            var vectorMultiplier = renderingSettings.VectorMultiplier;

            if (vectorMultiplier > 0)
            {
                renderService.SetCurrentLayer(LayerType.Overlay5);

                // Both components are scaled, so a PrimaryVector of (3,-4) with a multiplier of 2
                // is drawn from the center as (6,-8).
                var sizeFactoredX = new PointF(PrimaryVector.X * vectorMultiplier, PrimaryVector.Y * vectorMultiplier);
                var sizeFactoredY = new PointF(SecondaryVector.X * vectorMultiplier, SecondaryVector.Y * vectorMultiplier);

                // Construct a vector line
                renderService.RenderVector(_center, sizeFactoredX, VectorColor, VectorWidth, true, 0);
                renderService.RenderVector(_center, sizeFactoredY, VectorColor, VectorWidth, true, 0);
            }

            // Each label is drawn when the settings don't hide labels or when AlwaysShowLabels is
            // set. A null or empty text skips that label.
            if (!renderingSettings.HideLabels || AlwaysShowLabels)
            {
                if (!String.IsNullOrEmpty(Name))
                {
                    // Determine the size of the text to be displayed
                    var markerNameStringSize = renderService.GetTextSize(NamedMarker.FontType, Name);

                    // Position the text centered on the point
                    var markerNameStringPoint = renderService.PositionTextWithPointAsCenter(renderingSettings, _center, markerNameStringSize);

                    // Render the text with a background
                    renderService.RenderTextWithBackground(NamedMarker.FontType, Name, markerNameStringPoint, TextColor, markerNameStringSize);
                }
            }

            if (!renderingSettings.HideLabels || AlwaysShowLabels)
            {
                if (!String.IsNullOrEmpty(AxisXLabel))
                {
                    // The X-axis label sits at the midpoint of the 0 to X edge, so Marker0 at
                    // (0,0) and MarkerX at (100,40) place it at (50,20). This happens even when
                    // those markers are disabled.
                    var centerPoint = new PointF((Marker0.Position.X + MarkerX.Position.X) / 2, (Marker0.Position.Y + MarkerX.Position.Y) / 2);

                    // Determine the size of the text to be displayed
                    var markerNameStringSize = renderService.GetTextSize(NamedMarker.FontType, AxisXLabel);

                    // Position the text centered on the point
                    var markerNameStringPoint = renderService.PositionTextWithPointAsCenter(renderingSettings, centerPoint, markerNameStringSize);

                    // Render the text with a background
                    renderService.RenderTextWithBackground(NamedMarker.FontType, AxisXLabel, markerNameStringPoint, TextColor, markerNameStringSize);
                }
            }

            if (!renderingSettings.HideLabels || AlwaysShowLabels)
            {
                if (!String.IsNullOrEmpty(AxisYLabel))
                {
                    // The Y-axis label is placed the same way, at the midpoint of the 0 to Y edge.
                    var centerPoint = new PointF((Marker0.Position.X + MarkerY.Position.X) / 2, (Marker0.Position.Y + MarkerY.Position.Y) / 2);

                    // Determine the size of the text to be displayed
                    var markerNameStringSize = renderService.GetTextSize(NamedMarker.FontType, AxisYLabel);

                    // Position the text centered on the point
                    var markerNameStringPoint = renderService.PositionTextWithPointAsCenter(renderingSettings, centerPoint, markerNameStringSize);

                    // Render the text with a background
                    renderService.RenderTextWithBackground(NamedMarker.FontType, AxisYLabel, markerNameStringPoint, TextColor, markerNameStringSize);
                }
            }
        }

        /// <summary>
        /// Tests the point against the polygon built from the four marker positions, including
        /// disabled markers, and ignores TemplateSize and any center override.
        /// </summary>
        internal bool HitTest(PointF location)
        {
            var _points = new PointF[] { Marker0.Position, MarkerX.Position, MarkerXY.Position, MarkerY.Position };

            return CanvasUtils.PointInPolygonTest(location, _points);
        }
    }
}
